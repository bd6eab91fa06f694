/*
 * Sways the camera slightly against mouse movement and lets it drift back to its start position
 * when the mouse stops.
 */
using UnityEngine;

public class SmoothCamera : MonoBehaviour 
{
    private Vector3 def, factor;

    public float amount = 0.02f;
    public float maxAmount = 0.03f;  
    public float smooth = 3.0f;        
 
    void Awake() 
    {
        def = transform.localPosition;
    }

    void Update() 
    {
        Vector2 axis = new Vector2(UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager.GetAxis("m_Mouse X"),
                                        -UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager.GetAxis("m_Mouse Y")) * GlobalSettings.sensitivity;
        // Example: with sensitivity 1 and a horizontal axis of 2, -2 × 0.02 = -0.04 is clamped to
        // -0.03, so the offset never exceeds maxAmount.
        factor.x = Mathf.Clamp(-axis.x * amount, -maxAmount, maxAmount);
        factor.y = Mathf.Clamp(axis.y * amount, -maxAmount, maxAmount);

        // Lerping by deltaTime × smooth closes part of the gap each frame, so with no input factor
        // is zero and the position returns to def.
        transform.localPosition = Vector3.Lerp(transform.localPosition, def + factor, Time.deltaTime * smooth);
     }
}
