using System;
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

/// <summary>
/// Standard Assets' mouse look, reading the touch pad's m_Mouse axes: X turns the body, Y tilts
/// the camera, both scaled by the sensitivity setting.
/// </summary>
[Serializable]
public class MouseLook
{
    public float XSensitivity = 2f;
    public float YSensitivity = 2f;
    public float MinimumX = -90f;
    public float MaximumX = 90f;

    private float m_Pitch;

    public void Init(Transform character, Transform camera)
    {
        float x = camera.localEulerAngles.x;
        m_Pitch = x > 180f ? x - 360f : x;
    }

    public void LookRotation(Transform character, Transform camera)
    {
        float yRot = CrossPlatformInputManager.GetAxis("m_Mouse X") * XSensitivity * GlobalSettings.sensitivity;
        float xRot = CrossPlatformInputManager.GetAxis("m_Mouse Y") * YSensitivity * GlobalSettings.sensitivity;
        character.localRotation = character.localRotation * Quaternion.Euler(0f, yRot, 0f);
        m_Pitch = Mathf.Clamp(m_Pitch - xRot, MinimumX, MaximumX);
        camera.localRotation = Quaternion.Euler(m_Pitch, 0f, 0f);
    }
}
