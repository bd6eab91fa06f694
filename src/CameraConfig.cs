using System;
using UnityEngine;

/// <summary>
/// Per-vehicle settings for the camera VehicleManager switches on when the player sits down.
/// </summary>
public class CameraConfig : MonoBehaviour
{
    [Serializable]
    public class FollowConfig
    {
        public float distance = 6f;
        public float height = 2f;
    }

    [Serializable]
    public class FreeLookConfig
    {
        public Vector3 pivot = new Vector3(0f, 1.5f, 0f);
        public float distance = 5f;
    }

    public FollowConfig car_config = new FollowConfig();
    public FollowConfig aeroplane_config = new FollowConfig();
    public FreeLookConfig free_look_config = new FreeLookConfig();
}
