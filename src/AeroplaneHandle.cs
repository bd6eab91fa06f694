using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;

public class AeroplaneHandle : MonoBehaviour {
  private Slider throttle_slider;

  // A variable to store a reference to the virtual axis as it needs to be updated (as it's not self updating like physical axes)
  private CrossPlatformInputManager.VirtualAxis m_ThrottleVirtualAxis;

  public string throttleAxisName = "m_Throttle";

  private void Awake()
  {
    // A Slider on the same GameObject is required; OnEnable writes to it.
    throttle_slider = GetComponent<Slider>();
  }

  private void OnEnable()
  {
    // Create the virtual axis the script will be updating
    CreateVirtualAxes();
    // Slider and axis both start at -1 so they agree when enabled.
    throttle_slider.value = -1f;
    UpdateVirtualAxes(-1f);
  }

  private void OnDisable()
  {
    // When the object is disabled we remove the virtual axes from the CrossPlatformInputManager as now the user doesn't need them
    m_ThrottleVirtualAxis.Remove();
  }

  // This sets up the virtual axes for the joystick so the user can control the aeroplane using whatever naming convention we desire
  // Many games will already have axes set up and so this step will not be neccessary (but will work just the same)
  private void CreateVirtualAxes()
  {
    // Set up the Throttle virtual axis
    if (CrossPlatformInputManager.AxisExists(throttleAxisName)) {
      CrossPlatformInputManager.UnRegisterVirtualAxis(throttleAxisName);
    }
    m_ThrottleVirtualAxis = new CrossPlatformInputManager.VirtualAxis(throttleAxisName);
    CrossPlatformInputManager.RegisterVirtualAxis(m_ThrottleVirtualAxis);
  }

  // Updates the current values of the virtual axes
  private void UpdateVirtualAxes(float value)
  {
    m_ThrottleVirtualAxis.Update(value);
  }

  /// <summary>
  /// Passes the value to the axis unscaled, so the axis follows the slider's own range.
  /// </summary>
  public void SetThrottle(float value) {
    UpdateVirtualAxes(value);
  }
}
