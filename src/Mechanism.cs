/*
 * Toggles an animator's Open flag on a networked object and keeps it matched across clients. In
 * Battle mode any player may toggle: the owner does it locally, and the others send an RPC. In
 * other modes only the owner may toggle, and anyone else gets a chat warning. The owner streams
 * the flag, and the others apply what they read.
 */
using UnityEngine;

public class Mechanism : Photon.MonoBehaviour
{
    private Animator animator;
    private bool active;

    #region MONOBEHAVIOUR METHODS
    void Awake()
    {
        animator = GetComponent<Animator>();
    }
    #endregion

    public void DoAction()
    {
        if (RoomProperties.GetGameMode() == RoomProperties.GameMode.Battle)
        {
            if (photonView.isMine)
            {
                DoActionOwner();
            }
            else
            {
                photonView.RPC("DoActionOwner", PhotonTargets.Others);
            }
        }
        else
        {
            if (photonView.isMine)
            {
                DoActionOwner();
            }
            else
            {
                ChatManager.Instance.PostWarning(Localization.Instance.GetWord("ObjectNotMy"));
            }
        }
    }

    [PunRPC]
    void DoActionOwner()
    {
        active = !active;
        animator.SetBool("Open", active);
    }

    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        // The write side sends one bool and the read side takes one, so the two must stay in the
        // same order.
        if (stream.isWriting)
        {
            stream.SendNext(active);
        }
        else
        {
            active = (bool)stream.ReceiveNext();
            animator.SetBool("Open", active);
        }
    }
}
