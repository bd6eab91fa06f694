// Stand-ins for the vehicle camera rigs of the asset packs the game uses (RCCCarCamera, CarCamera,
// FreeLookCamera, FollowTargetCamera, SpaceShipCamera): they keep their target and settings and
// follow the target in LateUpdate.
using UnityEngine;

public class FollowRig : MonoBehaviour
{
    public Transform target;
    public float distance = 6f;
    public float height = 2f;

    public void SetTarget(Transform new_target) { target = new_target; }

    private void LateUpdate()
    {
        if (target == null) return;
        transform.position = target.position - target.forward * distance + Vector3.up * height;
        transform.LookAt(target);
    }
}

public class RCCCarCamera : FollowRig { }
public class FollowTargetCamera : FollowRig { }
public class SpaceShipCamera : FollowRig { }

public class CarCamera : FollowRig
{
    public void SetConfig(float new_distance, float new_height)
    {
        distance = new_distance;
        height = new_height;
    }
}

public class FreeLookCamera : FollowRig
{
    public Vector3 pivot;
    public void SetConfig(Vector3 new_pivot, float new_distance)
    {
        pivot = new_pivot;
        distance = new_distance;
        height = new_pivot.y;
    }
}
