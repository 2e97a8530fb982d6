/*
 * Stand-in for Unity's MonoBehaviour with its coroutines (started from an IEnumerator or by method
 * name, stopped by name or all at once; WaitForSeconds, WaitForEndOfFrame, null or 0 for the next
 * frame) and invokes by method name on simulated time.
 */
using System.Collections;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine) { return World.StartCoroutine(this, () => routine, null); }
		public Coroutine StartCoroutine(string methodName)
		{
			return World.StartCoroutine(this, () => Messages.Send(this, methodName) as IEnumerator, methodName);
		}
		public void StopCoroutine(string methodName) { World.StopCoroutines(this, methodName); }
		public void StopAllCoroutines() { World.StopCoroutines(this, null); }
		public void Invoke(string methodName, float time) { World.Invoke(this, methodName, time); }
		public void CancelInvoke(string methodName) { World.CancelInvoke(this, methodName); }
		public void CancelInvoke() { World.CancelInvoke(this, null); }
		public static void print(object message) { Debug.Log(message); }
	}

	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal string methodName;
		internal IEnumerator routine;
		internal int wakeFrame;
		internal double wakeTime;
		internal bool done;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }
}
