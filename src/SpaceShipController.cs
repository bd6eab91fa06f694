using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

/// <summary>
/// Flies the spaceship while its driver sits in it: the joystick thrusts along the nose and
/// turns it; the engine stops when the driver leaves.
/// </summary>
public class SpaceShipController : MonoBehaviour
{
    public bool isDriver;
    public float thrust = 15f;
    public float turn_speed = 45f;
    public bool engine_on { get; private set; }

    private Rigidbody m_rigidbody;

    void Awake()
    {
        m_rigidbody = GetComponent<Rigidbody>();
    }

    public void Sit()
    {
        engine_on = true;
    }

    public void Exit()
    {
        engine_on = false;
    }

    void FixedUpdate()
    {
        if (!isDriver || !engine_on)
        {
            return;
        }
        m_rigidbody.AddForce(transform.forward * CrossPlatformInputManager.GetAxis("m_Vertical") * thrust, ForceMode.Acceleration);
        transform.Rotate(Vector3.up, CrossPlatformInputManager.GetAxis("m_Horizontal") * turn_speed * Time.deltaTime);
    }
}
