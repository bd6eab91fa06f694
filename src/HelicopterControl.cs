using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

public class HelicopterControl : MonoBehaviour
{
  // Note: in a real game the throttile presse would be tied to a positionable slider object similar to Unity's car tutorial offroad rig controls but this demonstates how to use pressable buttons to then move that sort of object

  // A variable to store a reference to the virtual axis as it needs to be updated (as it's not self updating like physical axes)
  private CrossPlatformInputManager.VirtualAxis m_ThrottleVirtualAxis;

  private float power;

  private bool up;
  private bool down;

  // This is our joystick axis created below
  public string throttleAxisName = "m_Throttle";

  private void OnEnable()
  {
    // Create the virtual axis the script will be updating
    CreateVirtualAxes();
    // power keeps its old value, so the first press after re-enabling jumps the axis from 0 back
    // near that value.
    UpdateVirtualAxes(0f);
  }

  private void OnDisable()
  {
    // When the object is disabled we remove the virtual axes from the CrossPlatformInputManager as now the user doesn't need them
    m_ThrottleVirtualAxis.Remove();
  }

  // This sets up the virtual axes for the joystick so the user can control the helicopter using whatever naming convention we desire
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

  private void Update() {
    if (up) {
      // Steps are per frame: 0 to 1 takes 200 frames going up and about 84 going down (about 3.3 s
      // and 1.4 s at 60 fps). Holding both nets -0.007 per frame.
      power = Mathf.Clamp(power + 0.005f, 0f, 1f);
      UpdateVirtualAxes(power);
    }

    if (down) {
      power = Mathf.Clamp(power - 0.012f, 0f, 1f);
      UpdateVirtualAxes(power);
    }
  }

  public void UpPressed() {
    up = true;
  }

  public void UpNoPressed() {
    up = false;
  }

  public void DownPressed() {
    down = true;
  }

  public void DownNoPressed() {
    down = false;
  }


}
