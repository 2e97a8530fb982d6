/*
 * Moves and turns its own transform from six input axes. Awake claims the six names, and the input
 * manager calls SetAxisValue with each new value, which stores it in one component of velocity or
 * torque. Update then applies both every frame, scaled by frame time and speed.
 */
using UnityEngine;

public class MController_Simple : MControllerBase
{
    /// <summary>
    /// These hold the latest axis values, not physical rates, and each component keeps its value
    /// until that axis is set again.
    /// </summary>
    private Vector3 velocity;
    private Vector3 torque;

    public string axis_MoveLeftRightl = "horizontal";
    public string axis_MoveForwardBackward = "deep";
    public string axis_MoveUpDown = "vertical";
    public string axis_RotateYaw = "yaw";
    public string axis_RotateRoll = "roll";
    public string axis_RotatePitch = "pitch";
    public float speedMove = 10;
    public float speedRotate = 100;

    protected override void Awake()
    {
        base.Awake();
        ClaimAxis(axis_MoveLeftRightl);
        ClaimAxis(axis_MoveForwardBackward);
        ClaimAxis(axis_MoveUpDown);
        ClaimAxis(axis_RotateYaw);
        ClaimAxis(axis_RotateRoll);
        ClaimAxis(axis_RotatePitch);
    }

    /// <summary>
    /// Names matching none of the six fields are ignored; if two fields share a name, only the
    /// first matching branch is updated.
    /// </summary>
    public override void SetAxisValue(string axisName, float value)
    {
        if (axisName == axis_MoveLeftRightl)
            velocity.x = value;
        else
        if (axisName == axis_MoveForwardBackward)
            velocity.z = value;
        else
        if (axisName == axis_MoveUpDown)
            velocity.y = value;
        else
        if (axisName == axis_RotateYaw)
            torque.y = value;
        else
        if (axisName == axis_RotateRoll)
            torque.z = value;
        else
        if (axisName == axis_RotatePitch)
            torque.x = value;
    }

    void Update()
    {
        // Example: velocity.z 1, speedMove 10 and a 0.02 s frame move 0.2 units along the local z
        // axis.
        transform.Translate(velocity * Time.deltaTime * speedMove);
        transform.Rotate(torque * Time.deltaTime * speedRotate);
    }
}
