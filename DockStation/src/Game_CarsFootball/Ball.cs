/*
 * The football. When it enters a trigger named "Gate N" it calls back with N, the index of the
 * gate it went into.
 */
using UnityEngine;

namespace Game_CarsFootball
{
	public class Ball : MonoBehaviour
	{
		System.Action<int> onGoal;

		public void SetGoalCallback(System.Action<int> callback)
		{
			onGoal = callback;
		}

		void OnTriggerEnter(Collider other)
		{
			string[] str = other.name.Split(' ');
			if (str[0] == "Gate" && onGoal != null)
				onGoal(int.Parse(str[1]));
		}
	}
}
