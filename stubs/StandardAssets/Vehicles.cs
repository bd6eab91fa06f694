// Stand-ins for Unity Standard Assets' vehicles, plain: the car is driven along its forward axis
// from the Horizontal/Vertical axes, the aeroplane's engine power follows the m_Throttle axis.
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

namespace UnityStandardAssets.Vehicles.Car
{
    public class CarController : MonoBehaviour
    {
        public GameObject[] m_WheelMeshes = new GameObject[4];
        public WheelCollider[] m_WheelColliders = new WheelCollider[4];
        public bool back_two_wheel;
        public float m_Acceleration = 10f;
        public float m_SteerSpeed = 60f;
        public float Steering { get; private set; }
        public float AccelInput { get; private set; }

        /// <summary>
        /// Unlike the Standard Assets car, which drives its wheel colliders with torque and brakes,
        /// this stub ignores footbrake, handbrake and the wheel arrays.
        /// </summary>
        public void Move(float steering, float accel, float footbrake, float handbrake)
        {
            Steering = Mathf.Clamp(steering, -1f, 1f);
            AccelInput = Mathf.Clamp(accel, -1f, 1f);
            var body = GetComponent<Rigidbody>();
            if (body == null || body.isKinematic) return;
            transform.Rotate(Vector3.up, Steering * m_SteerSpeed * Time.deltaTime);
            body.AddForce(transform.forward * AccelInput * m_Acceleration, ForceMode.Acceleration);
        }
    }

    public class CarUserControl : MonoBehaviour
    {
        private void FixedUpdate()
        {
            float v = CrossPlatformInputManager.GetAxis("Vertical");
            GetComponent<CarController>().Move(CrossPlatformInputManager.GetAxis("Horizontal"), v, v, 0f);
        }
    }

    public class CarAudio : MonoBehaviour
    {
        public bool sound_playing { get; private set; }
        private void OnEnable() { sound_playing = true; }
        public void StopSound() { sound_playing = false; }
    }
}

namespace UnityStandardAssets.Vehicles.Aeroplane
{
    public class AeroplaneController : MonoBehaviour
    {
        public float m_MaxEnginePower = 40f;
        public float MaxEnginePower { get { return m_MaxEnginePower; } }
        public float EnginePower { get; private set; }
        public float ForwardSpeed
        {
            get { var body = GetComponent<Rigidbody>(); return body == null ? 0f : System.Math.Max(0f, Vector3.Dot(body.velocity, transform.forward)); }
        }

        /// <summary>
        /// The Standard Assets Move also takes roll, pitch, yaw and air brakes and eases the
        /// throttle toward the input; this stub sets EnginePower at once.
        /// </summary>
        public void Move(float throttle)
        {
            EnginePower = Mathf.Clamp01(throttle) * MaxEnginePower;
            var body = GetComponent<Rigidbody>();
            if (body != null) body.AddForce(transform.forward * EnginePower, ForceMode.Acceleration);
        }

        public void ResetEngine() { EnginePower = 0f; }
    }

    public class AeroplaneUserControl2Axis : MonoBehaviour
    {
        private void FixedUpdate()
        {
            // The throttle axis runs from -1 (idle) to 1 (full power).
            GetComponent<AeroplaneController>().Move((CrossPlatformInputManager.GetAxis("m_Throttle") + 1f) / 2f);
        }
    }
}
