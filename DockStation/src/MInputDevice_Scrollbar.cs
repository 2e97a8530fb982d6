/*
 * Maps a UI Scrollbar's 0..1 position onto an axis range and publishes it, with InputHandler doing
 * the mapping. On release with autoback, the bar returns to axisBackToValue, either at once or
 * eased in Update.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
[RequireComponent(typeof(Scrollbar))]
public class MInputDevice_Scrollbar : MInputDeviceBase, IPointerDownHandler, IPointerUpHandler
{
    [Header("Axis Name:")]
    public string axisName = "vertical";
    public float axisUpperValue = 1;
    public float axisLowwerValue = -1;
    public bool autoback = false;
    public float axisBackToValue = 0;
    public bool smoothMove = true;
    public float returnToCentreSpeed = 0.2f;
    public KeyCode kCode = KeyCode.Escape;
    Scrollbar scroll;

    bool smoothGo;
    float value;
    private bool down = false;
    protected override void Awake()
    {
        base.Awake();
        scroll = GetComponent<Scrollbar>();
        // Clamped so that the return position lies inside the axis range.
        axisBackToValue = Mathf.Clamp(axisBackToValue, axisLowwerValue, axisUpperValue);
        ClaimAxis(axisName);
    }

    public void InputHandler(float val)
    {
        // Example: with lower -1 and upper 1, val 0.75 gives -1 + 0.75 * 2 = 0.5.
        value = axisLowwerValue + val * (axisUpperValue - axisLowwerValue);
        SetAxisValue(axisName, value);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        smoothGo = false;
        down = true;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (autoback)
        {
            // Converts the return value back into a bar position; for example, 0 in the range
            // -1..1 gives 0.5.
            float back = (axisBackToValue - axisLowwerValue) / (axisUpperValue - axisLowwerValue);
            down = false;
            if (smoothMove)
            {
                smoothGo = true;
                target = back;
            }
            else
            {
                scroll.value = back;
                InputHandler(back);
            }
        }
    }

    private float velocity;
    private float target;
    void Update()
    {
        if (autoback && smoothMove && smoothGo)
        {
            // A mismatch means another source set the axis after this bar did, so the bar jumps
            // straight to its target instead of easing.
            if (!down && inputManager.GetAxis(axisName) != value)
            {
                smoothGo = false;
                scroll.value = target;
                InputHandler(scroll.value);
                return;
            }
            // Each easing step moves the bar and republishes its mapped value.
            scroll.value = Mathf.SmoothDamp(scroll.value, target, ref velocity, returnToCentreSpeed);
            InputHandler(scroll.value);
            if (Mathf.Abs(scroll.value - target) < 0.01f)
            {
                scroll.value = target;
                InputHandler(scroll.value);
                smoothGo = false;
            }
        }
    }
}
