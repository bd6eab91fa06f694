using UnityEngine;

/// <summary>
/// Carries the owner's animation state (moving, dead) to the remote copies' Animator.
/// </summary>
public class AnimSync : Photon.MonoBehaviour
{
    public bool move;
    public bool death;

    private Animator animator;

    void Awake()
    {
        animator = GetComponent<Animator>();
    }

    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if (stream.isWriting)
        {
            stream.SendNext(move);
            stream.SendNext(death);
        }
        else
        {
            move = (bool)stream.ReceiveNext();
            death = (bool)stream.ReceiveNext();
            animator.SetBool("Move", move);
            animator.SetBool("Death", death);
        }
    }
}
