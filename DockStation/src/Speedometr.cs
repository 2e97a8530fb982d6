/*
 * Sets a needle angle from a car's current speed on each physics step, mapping zero to MaxSpeed
 * onto angleMin to angleMax about arrowRotationAxis.
 */
using UnityEngine;
using UnityStandardAssets.Vehicles.Car;

public class Speedometr : MonoBehaviour {

    public CarController carSource;

    [SerializeField] Transform arrow;

    [SerializeField] float angleMin;
	[SerializeField] float angleMax;
	[SerializeField] Vector3 arrowRotationAxis = Vector3.forward;

	private void FixedUpdate()
    {
        if (carSource == null || arrow == null)
        {
            return;
        }

        // InverseLerp clamps, so speeds above MaxSpeed hold the needle at angleMax.
        float normlizedSpeed = Mathf.InverseLerp(0, carSource.MaxSpeed, carSource.CurrentSpeed);
		float angle = Mathf.Lerp(angleMin, angleMax, normlizedSpeed);

		arrow.localEulerAngles = arrowRotationAxis * angle;
    }
}
