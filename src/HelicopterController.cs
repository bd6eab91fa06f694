using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

/// <summary>
/// Flies the helicopter while its driver sits in it: HelicopterControl's m_Throttle gives lift,
/// the joystick moves it forward and turns it.
/// </summary>
public class HelicopterController : MonoBehaviour
{
    public bool isDriver;
    // Lift at full throttle; half throttle about holds the height under Earth's gravity.
    public float max_lift = 20f;
    public float move_force = 8f;
    public float turn_speed = 60f;
    public bool rotor_on { get; private set; }

    private Rigidbody m_rigidbody;

    void Awake()
    {
        m_rigidbody = GetComponent<Rigidbody>();
    }

    public void Sit()
    {
        rotor_on = true;
    }

    public void Exit()
    {
        rotor_on = false;
    }

    void FixedUpdate()
    {
        if (!isDriver || !rotor_on)
        {
            return;
        }
        float lift = CrossPlatformInputManager.GetAxis("m_Throttle") * max_lift;
        m_rigidbody.AddForce(Vector3.up * lift + transform.forward * CrossPlatformInputManager.GetAxis("m_Vertical") * move_force, ForceMode.Acceleration);
        transform.Rotate(Vector3.up, CrossPlatformInputManager.GetAxis("m_Horizontal") * turn_speed * Time.deltaTime);
    }
}
