/*
 * Drives an on-screen joystick that feeds two CrossPlatformInput virtual axes from pointer events.
 * A press shows the knob, a drag clamps the knob to a circle around a start point and pushes a
 * unit direction into the axes, and a release zeroes the axes. The next Update then hides or
 * recenters the visuals. The axes are registered while the component is enabled and removed when
 * it is disabled.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityStandardAssets.CrossPlatformInput;

[RequireComponent(typeof(RectTransform))]
public class Joystick : MonoBehaviour, IEventSystemHandler, IPointerDownHandler, IPointerUpHandler, IDragHandler
{
	private RectTransform joystick;
	public bool auto;
	public float radius;
	public GameObject joy_model;
	public GameObject joy_sphere;
	/// <summary>
	/// Unit-length direction of the knob from the start point, or zero; the screen x offset is
	/// stored in x and the screen y offset in z.
	/// </summary>
	[HideInInspector]public Vector3 joydelta;
	[HideInInspector]public Vector3 lastDelta;
	public Vector2 currpos;
	[HideInInspector]public float dist;
	private bool touch;
	/// <summary>
	/// Centre of the clamp circle. In auto mode each press sets it to the touch point; otherwise it
	/// keeps the position read in Start.
	/// </summary>
	private Vector3 startpos;
	/// <summary>
	/// Set on release and consumed in the next Update, so the visual reset happens once per
	/// release.
	/// </summary>
	private bool returnJoystick;
	private CrossPlatformInputManager.VirtualAxis m_HorizontalVirtualAxis;
	private CrossPlatformInputManager.VirtualAxis m_VerticalVirtualAxis;
	public string horizontalAxisName = "Horizontal";
	public string verticalAxisName = "Vertical";

	/// <summary>
	/// Auto mode shows both knob and sphere at the touch point. Fixed mode only shows the knob,
	/// which moves to the touch even if that lies outside the radius until the first drag clamps
	/// it.
	/// </summary>
	public void OnPointerDown(PointerEventData eventData)
	{
		if (this.auto)
		{
			this.startpos = eventData.position;
			this.joy_sphere.transform.position = this.startpos;
			this.joy_model.SetActive(true);
			this.joy_sphere.SetActive(true);
		}
		else
		{
			this.joy_model.SetActive(true);
		}
		this.joy_model.transform.position = eventData.position;
		this.currpos = Vector3.zero;
		this.returnJoystick = false;
		this.touch = true;
	}

	public void OnDrag(PointerEventData eventData)
	{
		this.joy_model.transform.position = Pos(eventData.position);
		// The joydelta z component is passed as the vertical axis because it holds the screen y
		// offset.
		this.UpdateVirtualAxes(new Vector2 (joydelta.x, joydelta.z));
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		this.returnJoystick = true;
		this.joydelta = Vector3.zero;
		this.currpos = Vector2.zero;
		this.touch = false;
		this.UpdateVirtualAxes(new Vector2 (0, 0));
	}

	private void Start()
	{
		this.startpos = this.transform.position;
	}

	private void OnEnable()
	{
		this.CreateVirtualAxes();
	}

	/// <summary>
	/// Removal pairs with the registration in OnEnable, so a re-enable can register the same names
	/// again.
	/// </summary>
	private void OnDisable()
	{
		this.m_HorizontalVirtualAxis.Remove();
		this.m_VerticalVirtualAxis.Remove();
	}

	private void CreateVirtualAxes()
	{
		// An axis already registered under either name is unregistered first, so this joystick's
		// new axis replaces it.
		if (CrossPlatformInputManager.AxisExists(this.horizontalAxisName))
		{
			CrossPlatformInputManager.UnRegisterVirtualAxis(this.horizontalAxisName);
		}
		if (CrossPlatformInputManager.AxisExists(this.verticalAxisName))
		{
			CrossPlatformInputManager.UnRegisterVirtualAxis(this.verticalAxisName);
		}
		this.m_HorizontalVirtualAxis = new CrossPlatformInputManager.VirtualAxis(horizontalAxisName);
		CrossPlatformInputManager.RegisterVirtualAxis(m_HorizontalVirtualAxis);
		this.m_VerticalVirtualAxis = new CrossPlatformInputManager.VirtualAxis(verticalAxisName);
		CrossPlatformInputManager.RegisterVirtualAxis(m_VerticalVirtualAxis);
	}

	private void UpdateVirtualAxes(Vector2 value)
	{
		this.m_HorizontalVirtualAxis.Update(value.x);
		this.m_VerticalVirtualAxis.Update(value.y);
	}

	/// <summary>
	/// In auto mode the visuals are hidden; in fixed mode only the knob snaps back, because the
	/// sphere is never shown in that mode.
	/// </summary>
	private void Update()
	{
		if (this.returnJoystick)
		{
			if (this.auto)
			{
				this.joy_model.SetActive(false);
				this.joy_sphere.SetActive(false);
			}
			else
			{
				this.joy_model.transform.position = this.startpos;
			}
			this.returnJoystick = false;
		}
	}

	private Vector2 Pos(Vector2 postouch)
	{
		// Example: startpos (100,100), radius 50, touch (200,100) gives offset (100,0) clamped to
		// (50,0), so currpos is (150,100).
		this.currpos = Vector2.ClampMagnitude(postouch - (Vector2)this.startpos, this.radius) + (Vector2)this.startpos;
		// In that example the result is (1,0,0). Normalizing drops the magnitude, so the axes read
		// full strength anywhere off centre; a zero offset stays zero.
		this.joydelta = new Vector3(this.currpos.x - this.startpos.x, 0f, this.currpos.y - this.startpos.y).normalized;
		this.lastDelta = this.joydelta;
		return currpos;
	}

	/// <summary>
	/// Clears the direction fields and startpos but leaves the registered axes untouched.
	/// </summary>
	public void Reset()
	{
		joy_model.SetActive(false);
		this.joydelta = Vector3.zero;
		this.lastDelta = Vector3.zero;
		this.touch = false;
		this.startpos = Vector3.zero;
	}
}
