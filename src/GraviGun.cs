/*
 * Lets a player pick up tagged physics objects with a ray from the camera and carry them at a set
 * distance. A grab asks for network ownership first and then parents the object to a hidden pivot
 * transform. Each frame, Update runs the halo pulse, then input, then movement, in that order.
 * Dropping, freezing, or the object vanishing each clear the shared held state (take,
 * current_prop, current_rigidbody).
 */
using System.Collections;
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

public class GraviGun : Photon.MonoBehaviour {
    public bool take;
    public Transform camera;
    public float max_distance;
    float distance;
    /// <summary>
    /// Pivot the held object is parented to; it is created as its own root GameObject in Start, so
    /// OnDestroy has to destroy it separately.
    /// </summary>
    Transform point;
    Rigidbody current_rigidbody;
    Prop current_prop;
    AudioSource audio_source;
    public Light light;
    PlayerControllerRigidbody player_controller;
    GUIManager gui_manager;
    /// <summary>
    /// Set while GetObjectCoroutine waits for ownership; in TTT mode GetObject refuses a new grab
    /// while it is set.
    /// </summary>
    bool take_process;
    public bool rotation { get; private set; }
    void Awake(){
        player_controller = GetComponentInParent<PlayerControllerRigidbody>();
        gui_manager = GetComponentInParent<PlayerManager>().gui_manager;
        audio_source = GetComponent<AudioSource>();
    }
    void Start(){
        take = false;
        point = new GameObject().transform;
        point.name = "GraviGunPoint";
    }
    void UpdateVisualHalo() {
        if (!take)
            return;
        // PingPong returns 0 to 0.03, so the range swings between 0.35 and 0.38; at t = 0.5 s it
        // gives 0.02, so the range is 0.37.
        light.range = Mathf.PingPong(Time.time * 0.04f, 0.03f) + 0.35f;
    }
    void Update(){
        UpdateVisualHalo();
        UpdateInput();
        MoveObject();
    }
    void UpdateInput() {
        if (CrossPlatformInputManager.GetButtonDown("Fire")) {
            if (!take) {
                GetObject();
            } else {
                DropObject();
            }
        }
        // While rotation mode is on, mouse motion turns the object, and MoveObject skips its own
        // yaw follow.
        if (rotation) {
            RotaionObject(new Vector2(CrossPlatformInputManager.GetAxis("m_Mouse X"), CrossPlatformInputManager.GetAxis("m_Mouse Y")));
        }
        // If both buttons are held, Plus wins; each frame shifts the distance by 0.1 within the
        // clamp in DistancePlus.
        if (CrossPlatformInputManager.GetButton("Plus")) {
            DistancePlus(0.1f);
        } else if(CrossPlatformInputManager.GetButton("Minus")) {
            DistancePlus(-0.1f);
        }
    }
    void GetObject(){
        var ray = new Ray(camera.transform.position, camera.transform.forward);
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit, max_distance)) {
            if (hit.transform.tag == "Prop" || hit.transform.tag == "Vehicle" || hit.transform.tag == "Mechanism"){
                var prop = hit.transform.gameObject.GetComponent<Prop>();
                if (prop == null)
                    return;
                // In TTT the prop must pass CanGet; in other modes the local player must already
                // own it, or a warning is posted.
                if (RoomProperties.GetGameMode() == RoomProperties.GameMode.TTT) {
                    if (!prop.CanGet() || take_process)
                        return;
                } else {
                    if (!prop.photonView.isMine) {
                        ChatManager.Instance.PostWarning(Localization.Instance.GetWord("ObjectNotMy"));
                        return;
                    }
                }
                current_prop = prop;
                StartCoroutine(GetObjectCoroutine(hit));
            }
        }
    }
    IEnumerator GetObjectCoroutine(RaycastHit hit) {
        take_process = true;
        current_prop.ChangeOwner();
        float timer = 0;
        // Waits up to about one second of frames for the ownership change to arrive; if it never
        // does, the grab is abandoned.
        while (!current_prop.photonView.isMine && timer <= 1f) {
            timer += Time.deltaTime;
            yield return null;
        }
        if (!current_prop.photonView.isMine) {
            take_process = false;
            yield break;
        }
        gui_manager.ActivePhysicGunButtons(true);
        light.gameObject.SetActive(true);
        take = true;
        current_prop.local_take = true;
        current_prop.SetKinematic(false);
        // Starting the pivot at the hit point at the hit distance keeps the object from jumping
        // when it is parented.
        distance = hit.distance;
        point.position = hit.point;
        point.rotation = transform.rotation;
        current_rigidbody = hit.transform.GetComponent<Rigidbody>();
        // Locally kinematic, so physics does not fight the pivot that now moves it.
        current_rigidbody.isKinematic = true;
        current_rigidbody.transform.parent = point.transform;
        take_process = false;
    }
    void MoveObject(){
        if (!take)
            return;
        // The rigidbody was destroyed while held, so only the state is cleared and the missing
        // object is not touched.
        if(!current_rigidbody) {
            ExtraDrop();
            return;
        }
        // The factor deltaTime * 8 closes about 13% of the remaining gap per frame at 60 fps,
        // which gives eased following.
        point.position = Vector3.Lerp(point.transform.position, camera.position + camera.forward * distance, Time.deltaTime * 8);
        if (rotation == false) {
            // World up is converted into pivot space because Rotate defaults to local axes; mouse
            // X then yaws the object.
            var axis = point.transform.InverseTransformDirection(Vector3.up).normalized;
            point.Rotate(axis, CrossPlatformInputManager.GetAxis("m_Mouse X") * GlobalSettings.sensitivity);
        }
    }
    void DropObject() {
        if (!take)
            return;
        gui_manager.ActivePhysicGunButtons(false);
        rotation = false;
        take = false;
        current_rigidbody.transform.parent = null;
        // Non-kinematic after release, so the object falls freely; FreezeObject instead leaves it
        // kinematic in place.
        current_prop.SetKinematic(false);
        current_prop.local_take = false;
        light.gameObject.SetActive(false);
    }
    void ExtraDrop() {
        gui_manager.ActivePhysicGunButtons(false);
        rotation = false;
        take = false;
        light.gameObject.SetActive(false);
    }
    public void FreezeObject() {
        if (!take)
            return;
        rotation = false;
        take = false;
        current_rigidbody.transform.parent = null;
        current_prop.local_take = false;
        current_prop.SetKinematic(true);
        light.gameObject.SetActive(false);
        gui_manager.ActivePhysicGunButtons(false);
    }
    void RotaionObject(Vector2 rot) {
        if (!take)
            return;
        rot *= GlobalSettings.sensitivity / 2f;
        // The player's right axis pitches with mouse Y and its up axis yaws with negated mouse X,
        // both converted to pivot space.
        var axis = point.InverseTransformDirection(transform.TransformDirection(Vector3.right)).normalized;
        point.Rotate(axis, rot.y);
        var axis1 = point.InverseTransformDirection(transform.TransformDirection(Vector3.up)).normalized;
        point.Rotate(axis1, -rot.x);
    }
    public void SetRotation(bool active) {
        rotation = active;
    }
    void DistancePlus(float d) {
        distance += d;
        // With max_distance 10, a distance of 9.95 plus 0.1 is clamped to 10; the distance never
        // goes below 0.
        distance = Mathf.Clamp(distance, 0f, max_distance);
    }
    void OnDisable() {
        // Releases any held object so it is not left parented to the pivot.
        DropObject();
    }
    void OnDestroy(){
        if (point != null)
            Destroy(point.gameObject);
    }
}
