/*
 * Turns finger drags on a UI area into horizontal and vertical virtual input axes. While enabled,
 * it replaces any axes already registered under the same names. Pointer events store the latest
 * drag delta, and Update pushes a tenth of it to the axes every frame.
 */
#pragma warning disable 618,649
using UnityEngine;
using UnityEngine.EventSystems;
using UnityStandardAssets.CrossPlatformInput;

public class TouchPad : MonoBehaviour, IEventSystemHandler, IPointerDownHandler, IPointerUpHandler, IDragHandler
{
    [HideInInspector] public bool NowTouch = false;

    public float x;
    public float y;

    bool drag;
    int lastDragFrameNumber;

    public string horizontalAxisName = "Mouse X";
    public string verticalAxisName = "Mouse Y";

    CrossPlatformInputManager.VirtualAxis m_HorizontalVirtualAxis;
    CrossPlatformInputManager.VirtualAxis m_VerticalVirtualAxis;

    void Start()
    {
    }

    void OnEnable()
    {
        CreateVirtualAxes();
    }

    void OnDisable()
    {
        CrossPlatformInputManager.UnRegisterVirtualAxis(horizontalAxisName);
        CrossPlatformInputManager.UnRegisterVirtualAxis(verticalAxisName);
    }

    void CreateVirtualAxes()
    {
        // Existing axes with these names are removed first so this pad's axes take their place.
        if (CrossPlatformInputManager.AxisExists(horizontalAxisName))
        {
            CrossPlatformInputManager.UnRegisterVirtualAxis(horizontalAxisName);
        }
        if (CrossPlatformInputManager.AxisExists(verticalAxisName))
        {
            CrossPlatformInputManager.UnRegisterVirtualAxis(verticalAxisName);
        }

        m_HorizontalVirtualAxis = new CrossPlatformInputManager.VirtualAxis(horizontalAxisName);
        CrossPlatformInputManager.RegisterVirtualAxis(m_HorizontalVirtualAxis);
        m_VerticalVirtualAxis = new CrossPlatformInputManager.VirtualAxis(verticalAxisName);
        CrossPlatformInputManager.RegisterVirtualAxis(m_VerticalVirtualAxis);
    }

    void UpdateVirtualAxes(Vector2 value)
    {
        // Example: a drag delta of (30, -10) pixels gives axis values (3, -1).
        value *= 0.1f;
        m_HorizontalVirtualAxis.Update(value.x);
        m_VerticalVirtualAxis.Update(value.y);
    }

    public void OnDrag(PointerEventData eventData)
    {
        drag = true;
        x = eventData.delta.x;
        y = eventData.delta.y;
        // The frame number lets Update tell whether the finger has stopped moving.
        lastDragFrameNumber = Time.renderedFrameCount;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        drag = false;
        // Lifting the finger zeroes the values at once.
        x = 0;
        y = 0;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        drag = true;
        OnDrag(eventData);
    }

    void Update()
    {
        // A finger held still sends no drag events, so after more than two frames without one the
        // values go to zero and input stops.
        if (drag && lastDragFrameNumber < Time.renderedFrameCount - 2)
        {
            x = 0;
            y = 0;
        }
        UpdateVirtualAxes(new Vector2(x, y));
    }
}
#pragma warning restore 618,649
