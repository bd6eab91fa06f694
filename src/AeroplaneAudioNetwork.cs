using System;
using UnityEngine;
using Photon;

/// <summary>
/// Produces the sound of an aircraft and changes pitch in response to throttle
/// </summary>
/// Notes:
/// The basic throttle implementation, here, uses just ForwardSpeed and EnginePower variables.
public class AeroplaneAudioNetwork : Photon.MonoBehaviour {
  // We keep track if we've started the audio so we only do it once
  private bool m_StartedSound;

  [SerializeField]
  private AudioClip m_EngineSound; // Drag the aircraft loop clip here

  private AudioSource m_EngineSoundSource; // Reference to the AudioSource for the aircraft loop

  // Use the AircraftController you may already have rather than doing redundant Rigidbody stuff
  private UnityStandardAssets.Vehicles.Aeroplane.AeroplaneController m_Plane;

  // The Rigidbody on the GameObject is fetched as well
  private Rigidbody m_Rigidbody;

  [SerializeField]
  private float m_EngineMinThrottlePitch = 0.4f; // Lowest pitch in the engine loop

  [SerializeField]
  private float m_EngineMaxThrottlePitch = 2f; // Highest pitch in the engine loop

  [SerializeField]
  private float m_EngineFwdSpeedMultiplier = 0.002f; // Reach the maximum pitch when going at max speed * this value

  [SerializeField]
  private AdvancedSetttings m_AdvancedSetttings = new AdvancedSetttings(); // Container for further adjustable parameters

  /// <summary>
  /// Smoothed copies used only on remote instances; each frame they ease toward the last received
  /// values.
  /// </summary>
  private float engine_power;
  private float forward_speed;

  /// <summary>
  /// Latest values from the owner, written in OnPhotonSerializeView.
  /// </summary>
  private float engine_power_network;
  private float forward_speed_network;

  private void Awake() {
    // Initialize variables
    m_Plane = GetComponent<UnityStandardAssets.Vehicles.Aeroplane.AeroplaneController>();
    m_Rigidbody = GetComponent<Rigidbody>();
  }

  /// <summary>
  /// The flag makes repeated calls add only one AudioSource.
  /// </summary>
  public void StartSound() {
    if (!m_StartedSound) {
      SetUpEngineAudioSource();

      m_StartedSound = true;
    }
  }

  public void StopSound() {
    if (m_StartedSound) {
      // Clearing the flag keeps Update from using the removed source; a later StartSound adds a
      // fresh one.
      Destroy(m_EngineSoundSource);

      m_StartedSound = false;
    }
  }

  // Update is called once per frame
  private void Update() {
    // The owner reads the controller directly; every other copy plays from network values.
    if (photonView.isMine) {
      if (m_StartedSound) {
        // InverseLerp clamps to 0..1, so power above MaxEnginePower still gives
        // m_EngineMaxThrottlePitch before the speed term is added.
        float enginePowerPercent = Mathf.InverseLerp(0f, m_Plane.MaxEnginePower, m_Plane.EnginePower);

        // We use enginePowerPercent value (normalized between 0 for no thrust and 1 for max thrust) to smoothly control the sound of our plane
        // We set the audioSource pitch based on the current throttle power up to the max pitch we decided in the inspector so 'm_EngineMaxThrottlePitch'
        // We also use the ForwardSpeed to increase the audioSource pitch value when the aircraft goes faster (such as flying downwards)
        m_EngineSoundSource.pitch = Mathf.Lerp(m_EngineMinThrottlePitch, m_EngineMaxThrottlePitch, enginePowerPercent);
        m_EngineSoundSource.pitch += m_Plane.ForwardSpeed * m_EngineFwdSpeedMultiplier; // example addition value: max aircT add 2 * 0.002 = add 0.004 pitch

        // We use the enginePowerPercent value (normalized between 0 for no thrust and 1 for max thrust) to smoothly control the sound of our plane
        // We set the audioSource volume based on how much throttle power there's currently being applied to the plane until a roof we decided in m_AdvancedSetttings.engineMasterVolume
        m_EngineSoundSource.volume = Mathf.InverseLerp(0f, m_Plane.MaxEnginePower * m_AdvancedSetttings.engineMasterVolume, m_Plane.EnginePower);
      }
    }

    else
    {
      // Update values from internet
      engine_power = Mathf.Lerp(engine_power, engine_power_network, Time.deltaTime * 9f);
      // Each frame closes Time.deltaTime * 9 of the gap, about 15% at 60 fps. Below 9 fps the
      // factor reaches 1 and the value jumps straight to the target.
      forward_speed = Mathf.Lerp(forward_speed, forward_speed_network, Time.deltaTime * 9f);

      if (m_StartedSound) {
        // Same mapping as the owner branch, so remote players hear the pitch and volume the owner
        // hears, after smoothing.
        float enginePowerPercent = Mathf.InverseLerp(0f, m_Plane.MaxEnginePower, engine_power);

        m_EngineSoundSource.pitch = Mathf.Lerp(m_EngineMinThrottlePitch, m_EngineMaxThrottlePitch, enginePowerPercent);
        m_EngineSoundSource.pitch += forward_speed * m_EngineFwdSpeedMultiplier;

        // With engineMasterVolume 0.5, volume reaches 1 at half of MaxEnginePower and stays there
        // above it.
        m_EngineSoundSource.volume = Mathf.InverseLerp(0f, m_Plane.MaxEnginePower * m_AdvancedSetttings.engineMasterVolume, engine_power);
      }
    }
  }

  private void SetUpEngineAudioSource() {
    // Set up the AudioSource for the plane loop
    m_EngineSoundSource = gameObject.AddComponent<AudioSource>();
    m_EngineSoundSource.spatialBlend = 1f; // Note: We are setting this in code to make it quicker to try different setups but we could tick the 3D button in the inspector and forgo this line of code
    m_EngineSoundSource.clip = m_EngineSound;
    // Starts silent; Update sets the real volume on the next frame.
    m_EngineSoundSource.volume = 0f;
    m_EngineSoundSource.loop = true;
    m_EngineSoundSource.playOnAwake = false;
    m_EngineSoundSource.Play();

    // Further setting we made accessible via m_AdvancedSetttings variable
    m_EngineSoundSource.minDistance = m_AdvancedSetttings.engineMinDistance;
    m_EngineSoundSource.maxDistance = m_AdvancedSetttings.engineMaxDistance;
    m_EngineSoundSource.dopplerLevel = m_AdvancedSetttings.engineDopplerLevel;
  }

  // Container for further controls managed by AdvancedSetttings foldout in inspector
  [Serializable]
  public class AdvancedSetttings {
    public float engineMinDistance = 50f; // Min distance param on the plane AudioSource
    public float engineMaxDistance = 1000f; // Max distance param on the plane AudioSource
    public float engineDopplerLevel = 1f; // Doppler param on the plane AudioSource
    [Range(0f, 1f)]
    public float engineMasterVolume = 0.5f; // Controls the overall plane volume
  }

  public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info) {
    // Read order must match write order: engine power first, then forward speed.
    if (stream.isWriting) {
      // Write
      stream.SendNext(m_Plane.EnginePower);
      stream.SendNext(m_Plane.ForwardSpeed);
    }

    else {
      // Read
      engine_power_network = (float)stream.ReceiveNext();
      forward_speed_network = (float)stream.ReceiveNext();

      // Remote copies start the loop on the first positive engine power and stop it only when
      // power is exactly 0.
      if (!m_StartedSound) {
        if (engine_power_network > 0) {
          StartSound();
        }
      }

      else {
        if (engine_power_network == 0) {
          StopSound();
        }
      }
    }
  }
}
