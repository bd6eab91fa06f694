/*
 * Drives a networked player body through a Rigidbody. Update reads input for the animation flag
 * and mouse look, and records jump requests; FixedUpdate then turns the input into velocity
 * changes and applies its own gravity. On clients that don't own the photon view, the body is made
 * kinematic and the script disables itself. When Physics.gravity is zero the scene is treated as
 * space: movement follows the camera and jumps need no ground contact. Fly mode sets velocity
 * directly and makes the collider a trigger. A serializable holder of car component references is
 * declared alongside.
 */
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

[RequireComponent(typeof(Rigidbody), typeof(CapsuleCollider))]
public class PlayerControllerRigidbody : Photon.MonoBehaviour
{
    [Header("Player Parametr")]
    public Transform camera;
    public float playerSpeed;
    public float camSpeed;
    public float smooth_time;
    [Header("Fly")]
    public float fly_speed;
    [Header("Gravi gun")]
    public GraviGun gravi_gun;
    [HideInInspector]
    public bool grounded;
    [HideInInspector]
    public bool move;
    bool jump, rotate, fly, space;
    CapsuleCollider collider;
    Rigidbody m_rigidbody;
    AnimSync animSync;

    /// <summary>
    /// Replaced by Physics.gravity in Start for the owner. It is applied by hand in Move because
    /// useGravity is turned off, and its direction also aims the ground raycast.
    /// </summary>
    Vector3 Gravity = Vector3.down * 9.81f;

    // Distance to the ground from the player
    public float GroundHeight = 1.1f;

    // How fast the controller can change direction while on ground
    public float GroundControl = 1f;

    // Fraction of 'GroundControl' when in air (0 = no control, 1 = full control)
    public float AirControl = 0.2f;

    // Force given to jump
    public float JumpVelocity = 5f;

    public MouseLook mouseLook = new MouseLook();

    Vector3 rotation;

    void Start() {
        // Remote copies are made kinematic so local physics doesn't push them. The Rigidbody is
        // fetched first so OnDisable, which runs when the script disables itself, can use it.
        if(!photonView.isMine) {
            m_rigidbody = base.gameObject.GetComponent<Rigidbody>();
            m_rigidbody.isKinematic = true;
            // Disable Script
            this.enabled = false;
            return;
        }

        Gravity = Physics.gravity;
        if (Gravity == Vector3.zero) {
            space = true;
        }

        camera.gameObject.SetActive(true);
        mouseLook.Init(transform, camera);
        rotate = true;
        
        animSync = GetComponent<AnimSync>();

        collider = base.gameObject.GetComponent<CapsuleCollider>();
        m_rigidbody = base.gameObject.GetComponent<Rigidbody>();
        m_rigidbody.freezeRotation = true;
        m_rigidbody.useGravity = false;
    }

    void Camera() {
        // Mouse look is paused while the gravi gun reports rotation, presumably so the mouse can
        // drive that instead.
        if (gravi_gun.rotation) {
            return;
        }
        mouseLook.LookRotation(transform, camera);
    }

    void Update() {
        AnimatorUpdate();
        Camera();
        if (CrossPlatformInputManager.GetButtonDown("Jump")) {
            Jump();
        }
    }
    
    void FixedUpdate() {
        Move();
    }

    void Move() {
        // Grounded only if something lies within GroundHeight of the pivot along the gravity
        // direction.
        grounded = Physics.Raycast(transform.position, Gravity.normalized, GroundHeight);
        Vector2 mouve = new Vector2(CrossPlatformInputManager.GetAxisRaw("m_Horizontal"), CrossPlatformInputManager.GetAxisRaw("m_Vertical")).normalized;
        //Direction relative to the player or relative to the camera on the fly 
        Vector3 dir = ((space ? camera.TransformDirection(new Vector3(mouve.x, 0, mouve.y)).normalized : transform.TransformDirection(new Vector3(mouve.x, 0, mouve.y))) * playerSpeed);

        dir = fly ? camera.TransformDirection(new Vector3(mouve.x, 0, mouve.y)).normalized : dir;
        if (fly) {
            // Fly replaces velocity each step with fly_speed along the camera's view of the input,
            // then returns early, so no control clamp or gravity applies.
            m_rigidbody.velocity = Vector3.zero;
            dir *= fly_speed;
            m_rigidbody.velocity += dir;
            return;
        }

        // Velocity in local space
        Vector3 velocity = transform.InverseTransformDirection(m_rigidbody.velocity);
        // Direction in local space
        Vector3 localDir = transform.InverseTransformDirection(dir) - velocity;

        // localDir is the velocity change needed to reach the target, capped per fixed step. For
        // example, a target of 5 forward from rest asks for 5, which is clamped to 1 on ground
        // (GroundControl) or 0.2 in air.
        localDir = Vector3.ClampMagnitude(localDir, grounded ? GroundControl : AirControl);

        // Jump
        if (!space) {
            // A jump cancels the current vertical speed and sets it to JumpVelocity. Otherwise y
            // is zeroed, so steering never alters vertical speed. In space the clamped y is kept,
            // so looking up or down moves the body vertically.
            localDir.y = jump && grounded ? -velocity.y + JumpVelocity : 0;
        } else {
            localDir.y = jump ? -velocity.y + JumpVelocity : localDir.y;
        }

        // Back to global space
        localDir = transform.TransformDirection(localDir);

        //Move
        m_rigidbody.AddForce(localDir, ForceMode.VelocityChange);

        // With the default force mode, gravity times mass gives an acceleration equal to Gravity.
        m_rigidbody.AddForce(Gravity * m_rigidbody.mass);

        // The jump flag set in Update is consumed by the next physics step even when not grounded,
        // so a press made in the air is dropped.
        jump = false;
    }

    void AnimatorUpdate () {
        Vector2 mouve = new Vector2(CrossPlatformInputManager.GetAxisRaw("m_Horizontal"), CrossPlatformInputManager.GetAxisRaw("m_Vertical"));
        if (mouve.x != 0 || mouve.y != 0) {
            animSync.move = true;
            move = true;
        }else {
            animSync.move = false;
            move = false;
        }
    }

    public void Jump () {
        jump = true;
    }

    public void Fly () {
        fly = !fly;
        // While flying the collider becomes a trigger, letting the body pass through geometry.
        collider.isTrigger = fly;
    }

    void OnDisable() {
        // Hands gravity back to the engine when the script stops.
        m_rigidbody.useGravity = true;
        m_rigidbody.velocity = Vector3.zero;
    }
}

[System.Serializable]
public class CarSetup {
    //setup 
    public UnityStandardAssets.Vehicles.Car.CarController car_controller;
    public UnityStandardAssets.Vehicles.Car.CarUserControl car_user_control;
    public UnityStandardAssets.Vehicles.Car.CarAudio car_audio;
}
