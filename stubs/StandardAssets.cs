/*
 * Stand-in for the Standard Assets' vehicles and camera: CarController measures the car's speed
 * from its own motion, CarAIControl drives straight at its target, SmoothCameraWithBumper follows
 * its target from behind and above. No physics runs.
 */
using UnityEngine;

namespace UnityStandardAssets.Vehicles.Car
{
	public class CarController : MonoBehaviour
	{
		[SerializeField] float m_Topspeed = 20;
		Vector3 lastPosition;
		bool measured;

		public float MaxSpeed { get { return m_Topspeed; } }
		/// <summary>Distance moved since the last physics step, per second.</summary>
		public float CurrentSpeed { get; private set; }

		void FixedUpdate()
		{
			if (measured) CurrentSpeed = (transform.position - lastPosition).magnitude / Time.fixedDeltaTime;
			lastPosition = transform.position;
			measured = true;
		}
	}

	[RequireComponent(typeof(CarController))]
	public class CarAIControl : MonoBehaviour
	{
		[SerializeField] float m_Speed = 8;
		Transform m_Target;

		public void SetTarget(Transform target) { m_Target = target; }

		void FixedUpdate()
		{
			if (!m_Target) return;
			Vector3 way = m_Target.position - transform.position;
			way.y = 0;
			if (way.magnitude < 0.01f) return;
			transform.rotation = Quaternion.LookRotation(way);
			transform.position += way.normalized * Mathf.Min(m_Speed * Time.fixedDeltaTime, way.magnitude);
		}
	}
}

public class SmoothCameraWithBumper : MonoBehaviour
{
	public Transform target;
	[SerializeField] float distance = 6, height = 3;

	void LateUpdate()
	{
		if (!target) return;
		transform.position = target.position - target.forward * distance + Vector3.up * height;
		transform.rotation = Quaternion.LookRotation(target.position - transform.position);
	}
}
