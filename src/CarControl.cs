/*
 * Turns button press and release calls into two named virtual input axes that other code can read
 * through CrossPlatformInputManager. The button methods set turn flags or the vertical value
 * directly. Each frame, Update eases the horizontal value toward -1, 1 or 0 and pushes both values
 * into the registered axes. The axes are created on enable and removed on disable, so Update
 * relies on OnEnable having run first.
 */
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

public class CarControl : MonoBehaviour {
	private CrossPlatformInputManager.VirtualAxis m_HorizontalVirtualAxis;
	private CrossPlatformInputManager.VirtualAxis m_VerticalVirtualAxis;
	public string horizontalAxisName = "Horizontal";
	public string verticalAxisName = "Vertical";
	public float x;
	public float y;
	private bool left;
	private bool right;
	/// <summary>
	/// Units of x change per second while a turn button is held.
	/// </summary>
	public float turn_speed = 7f;
	
	private void OnEnable()
	{
		CreateVirtualAxes();
	}
	
	private void OnDisable()
	{
		m_HorizontalVirtualAxis.Remove();
		m_VerticalVirtualAxis.Remove();
	}
	
	private void CreateVirtualAxes()
	{
		// Any axis already registered under the same name is dropped, so this component's axes
		// replace it.
		if (CrossPlatformInputManager.AxisExists(horizontalAxisName))
		{
			CrossPlatformInputManager.UnRegisterVirtualAxis(horizontalAxisName);
		}
		
		if (CrossPlatformInputManager.AxisExists(verticalAxisName))
		{
			CrossPlatformInputManager.UnRegisterVirtualAxis(verticalAxisName);
		}
		
		// create new axes based on axes names
		m_HorizontalVirtualAxis = new CrossPlatformInputManager.VirtualAxis(horizontalAxisName);
		
		// register the axes
		CrossPlatformInputManager.RegisterVirtualAxis(m_HorizontalVirtualAxis);
		
		m_VerticalVirtualAxis = new CrossPlatformInputManager.VirtualAxis(verticalAxisName);
		CrossPlatformInputManager.RegisterVirtualAxis(m_VerticalVirtualAxis); 
	}
	
	private void UpdateVirtualAxes(Vector2 value)
	{
		m_HorizontalVirtualAxis.Update(value.x);
		m_VerticalVirtualAxis.Update(value.y);

	}
	// Update is called once per frame
	void Update () {
		// If both flags are set, the two moves in one frame cancel, so x stays where it was.
		if (left == true) {
			x = Mathf.MoveTowards(x, -1f, Time.deltaTime * (turn_speed));
		}

		if (right == true) {
			x = Mathf.MoveTowards(x, 1f, Time.deltaTime * (turn_speed));
		}

		if (left == false && right == false) {
			// Centring is faster than turning: with turn_speed 7 at 60 fps, x drops by 0.15 a
			// frame and goes from 1 to 0 in about 7 frames.
			x = Mathf.MoveTowards(x, 0f, Time.deltaTime * (turn_speed + 2f));
		}

		UpdateVirtualAxes(new Vector2(x,y));
	}

	public void DownLeft()
	{
		left = true;
	}
	
	public void UpLeft()
	{
		left = false;
	}
	public void DownRight()
	{
		right = true;
	}
	
	public void UpRight()
	{
		right = false;
	}
	public void DownForward()
	{
		// y is set directly with no easing, and pressing back while forward is held overwrites it.
		y = 1f;
	}
	
	public void UpForward()
	{
		y = 0f;
	}
	public void DownBack()
	{
		y = -1f;
	}
	
	public void UpBack()
	{
		y = 0f;
	}
}
