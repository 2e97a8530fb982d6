/*
 * Drives one axis from a UI button. Pressing moves the axis toward axisValue and releasing moves
 * it toward zero, either at once or eased with SmoothDamp in Update.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class MInputDevice_Button : MInputDeviceBase, IPointerDownHandler, IPointerUpHandler
{
    [Header("Axis Name:")]
    public string axisName = "horizontal";

    public float axisValue = 1;
    public bool smoothMove = true;
    public float responseSpeed = 0.2f;
    public float returnToCentreSpeed = 0.2f;

    bool smoothGo;
    float value;
    private bool down = false;

    protected override void Awake()
    {
        base.Awake();
        ClaimAxis(axisName);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        down = true;

        if (smoothMove)
        {
            smoothGo = true;
            target = axisValue;
            // Easing starts from the axis's current value, so a press continues from wherever
            // another device left it.
            value = inputManager.GetAxis(axisName);
        }
        else
        {
            value = axisValue;
            SetAxisValue(axisName, value);
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        down = false;
        if (smoothMove)
        {
            smoothGo = true;
            target = 0;
        }
        else
        {
            value = 0;
            SetAxisValue(axisName, value);
        }
    }
    private float velocity;
    private float target;
    void Update()
    {
        if (smoothMove && smoothGo)
        {
            // After release, a mismatch means another source has written the axis since this
            // button did, so easing stops and leaves that value in place.
            if (!down && inputManager.GetAxis(axisName) != value)
            {
                smoothGo = false;
                value = 0;
                return;
            }
            // The smooth time is responseSpeed while the button is held and returnToCentreSpeed
            // after release.
            value = Mathf.SmoothDamp(value, target, ref velocity, down ? responseSpeed : returnToCentreSpeed);
            // Snaps once within 0.01 of the target and ends easing; for example, with target 1 a
            // value of 0.995 becomes 1.
            if (Mathf.Abs(value - target) < 0.01f)
            {
                value = target;
                smoothGo = false;
            }
            SetAxisValue(axisName, value);
        }
    }
}
