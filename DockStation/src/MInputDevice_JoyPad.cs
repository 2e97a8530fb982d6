/*
 * Turns dragging a UI knob into two axis values. A press records the knob's position, and each
 * drag moves the knob by the pointer's travel from the press point, clamped to a circle of the
 * given radius. The knob position divided by radius is then published to both axes. On release the
 * knob either stays put, jumps to the centre, or eases back in Update while the values keep being
 * published.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class MInputDevice_JoyPad : MInputDeviceBase, IPointerDownHandler, IPointerUpHandler, IDragHandler
{
    [Header("X-Axis Name:")]
    public string axisX = "horizontal";
    [Header("Y-Axis Name:")]
    public string axisY = "vertical";
    public float radius = 75;
    public bool autoback = false;
    public bool smoothback = true;
    public float smoothSpeed = 0.2f;
    public bool horizontal = true, vertical = true;

    bool smoothGo;
    RectTransform rect;
    Vector2 offset;
    private bool down = false;

    public void OnDrag(PointerEventData eventData)
    {
        // Adding the press-time offset lets a new drag continue from where the knob was, instead
        // of jumping to the pointer.
        Vector2 pos = offset + eventData.position - eventData.pressPosition;
        // Clamps to the circle: with radius 75, pos (90,120) has length 150, so it becomes (45,60)
        // and publishes (0.6,0.8).
        if (pos.sqrMagnitude > radius * radius)
            pos = pos.normalized * radius;

        // Disabled axes are zeroed after the clamp, so (45,60) becomes (0,60) and still publishes
        // y 0.8.
        if (!horizontal) pos.x = 0;
        if (!vertical) pos.y = 0;
        rect.anchoredPosition = pos;
        Vector2 value = new Vector2(pos.x / radius, pos.y / radius);
        onMove(value);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        down = true;
        // Reading the current position lets a drag resume a knob that was left off-centre.
        offset = rect.anchoredPosition;
        onBegin();
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        down = false;
        if (autoback)
        {
            if (smoothback)
            {
                smoothGo = true;
            }
            else
            {
                rect.anchoredPosition = Vector2.zero;
                onMove(Vector2.zero);
            }
        }
        else onEnd();
    }

    protected override void Awake()
    {
        base.Awake();
        ClaimAxis(axisX);
        ClaimAxis(axisY);
        rect = GetComponent<RectTransform>();
        target = Vector2.zero;
    }

    private Vector2 velocity;
    private Vector2 target;
    void Update()
    {
        // Because this is gated on down, a new press pauses the easing.
        if (!down && autoback && smoothback && smoothGo)
        {
            rect.anchoredPosition = Vector2.SmoothDamp(rect.anchoredPosition, target, ref velocity, smoothSpeed);
            Vector2 value = new Vector2(rect.anchoredPosition.x / radius, rect.anchoredPosition.y / radius);
            onMove(value);
            // Within 0.01 units of the centre, the knob snaps there and publishes zero on both
            // axes.
            if (Vector2.Distance(rect.anchoredPosition, target) < 0.01f)
            {
                rect.anchoredPosition = target;
                onMove(target / radius);
                smoothGo = false;
                onEnd();
            }
        }
    }

    private void onMove(Vector2 value)
    {
        SetAxisValue(axisX, value.x);
        SetAxisValue(axisY, value.y);
    }

    private void onBegin()
    {

    }
    private void onEnd()
    {

    }
}
