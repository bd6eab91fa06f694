/*
 * Syncs a networked player's camera pitch to remote copies. The owner sends its camera's local X
 * angle on each serialization. Other clients ease their camera toward that angle and apply an
 * Animator look-at toward look_point.
 */
using UnityEngine;

public class PlayerLook : Photon.MonoBehaviour
{

  public Transform camera;
  public Transform look_point;
  public float look_weight = 0.3f;
  Animator animator;
  Vector3 look_vector;

  void Awake()
  {
    animator = GetComponent<Animator>();
  }

  void Update()
  {
    if (!photonView.isMine)
    {
      // The factor Time.deltaTime * 10 smooths the motion between network updates. Only X is ever
      // set, so Y and Z stay zero.
      camera.localRotation = Quaternion.Lerp(camera.localRotation, Quaternion.Euler(look_vector), Time.deltaTime * 10);
    }
  }

  public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
  {
    if (stream.isWriting)
    {
      stream.SendNext(camera.localEulerAngles.x);
    }
    else
    {
      look_vector.x = (float)stream.ReceiveNext();
    }
  }

  void OnAnimatorIK(int layerIndex)
  {
    if (photonView.isMine)
    {
      return;
    }
    animator.SetLookAtPosition(look_point.position);
    animator.SetLookAtWeight(look_weight, 1);
  }
}
