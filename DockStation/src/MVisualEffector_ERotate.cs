/*
 * Spins an object through full turns about rotateAxis, one turn per timeOneCycle, with a pause of
 * timePause seconds after each turn and optionally before the first. A pause swaps onUpdate for an
 * empty action and schedules PauseEnd through Invoke, which restores EffectUpdate. The effect
 * stops after timeCount turns or seconds, depending on showType, and resets the local rotation.
 */
using UnityEngine;

public class MVisualEffector_ERotate : MVisualEffector_Effect
{
	private enum ShowType
	{
		infinity,
		/// <summary>
		/// время через которое закончится эффект
		/// </summary>
		time,
		/// <summary>
		/// количество повторений
		/// </summary>
		count
	}
	/// <summary>
	/// Ось вращения
	/// </summary>
	[SerializeField, Header("Ось вращения")] Vector3 rotateAxis = Vector3.zero;
	/// <summary>
	/// тип показа
	/// </summary>
	[SerializeField] ShowType showType = ShowType.infinity;
	/// <summary>
	/// выбирается в зависимости от типа показа. Либо сколько раз повторить, либо на сколько сек хватит эффекта
	/// </summary>
	[SerializeField, Header("сколько раз повторять процедуру")]
	float timeCount;
	/// <summary>
	/// время за одну итерацию
	/// </summary>
	[Header("время на одну итерацию"), SerializeField]
	float timeOneCycle;
	
	/// <summary>
	/// время на паузу между итерациями
	/// </summary>
	[SerializeField, Header("время на паузу между итерациями (сек.)")]
	float timePause;
	/// <summary>
	/// Включать паузу на старте
	/// </summary>
	[SerializeField, Header("пауза перед запуском")]
	bool pauseOnStart = false;

	float time;
	float t;

	public override void ImportValues(MVisualEffector_Effect effect)
	{
		base.ImportValues(effect);
		MVisualEffector_ERotate erotate = null;
		if (erotate = effect as MVisualEffector_ERotate)
		{
			CopyValues(erotate);
		}
		else
		{
			Debug.LogError("Cast Error!");
			return;
		}
	}

	void CopyValues(MVisualEffector_ERotate erotate)
	{
		rotateAxis = erotate.rotateAxis;
		showType = erotate.showType;
		timeCount = erotate.timeCount;
		timeOneCycle = erotate.timeOneCycle;
		timePause = erotate.timePause;
		pauseOnStart = erotate.pauseOnStart;
		// Awake ran before the import, so the template's pause before the first turn starts here.
		if (pauseOnStart) InitiatePause();
	}

	protected override void Awake()
	{
		base.Awake();
		if (pauseOnStart && state == EffectState.effect)
		{
			InitiatePause();
		}
	}

	void InitiatePause()
	{
		// Replacing onUpdate freezes the rotation and all time and count bookkeeping, since
		// nothing else advances them.
		onUpdate = () => { };
		Invoke("PauseEnd", timePause);
	}

	protected override void EffectUpdate()
	{
		time += Time.deltaTime;
		t = time / timeOneCycle;
		// Example: with a 2 s cycle and time reaching 2.05, 0.05 is left, so the next turn resumes
		// just past zero once the pause ends.
		if(t >= 1f)
		{
			time -= timeOneCycle;
			t = time / timeOneCycle;
			if (showType == ShowType.count)
				timeCount--;
			InitiatePause();
		}
		// Angles grow linearly with t, so an axis of (0,0,1) at t of 0.25 gives 90 degrees around
		// Z.
		transform.localEulerAngles = rotateAxis * 360f * t;
		// In time mode only frames spent turning count down, because EffectUpdate is not called
		// during a pause.
		if (showType == ShowType.time) timeCount -= Time.deltaTime;
		if (showType != ShowType.infinity && timeCount <= 0)
		{
			EndThisEffect();
			return;
		}
	}

	void PauseEnd()
	{
		onUpdate = EffectUpdate;
	}

	protected override void LastAction()
	{
		base.LastAction();
		transform.localRotation = Quaternion.identity;
	}
}
