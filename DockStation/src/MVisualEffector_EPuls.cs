/*
 * Pulses an object's local scale between zeroSize and the scale it had at Awake, following
 * curveSize over each cycle. A cycle lasts timeOneCycle plus timePause. During the pause t runs
 * past 1, so the curve's behavior beyond its last key shapes the pause. The effect stops after
 * timeCount cycles or seconds, depending on showType, and then restores the original scale.
 */
using UnityEngine;

public class MVisualEffector_EPuls : MVisualEffector_Effect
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
	/// Кривая размера
	/// </summary>
	[SerializeField] AnimationCurve curveSize = null;
	[SerializeField] Vector3 zeroSize = Vector3.zero;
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
	[SerializeField, Header("время на паузу между итерациями")]
	float timePause;

	/// <summary>
	/// Captured in Awake before any pulsing, and restored by LastAction.
	/// </summary>
	Vector3 normlSize;
	float time;
	float t;

	public override void ImportValues(MVisualEffector_Effect effect)
	{
		base.ImportValues(effect);
		MVisualEffector_EPuls ePuls = null;
		if (ePuls = effect as MVisualEffector_EPuls)
		{
			CopyValues(ePuls);
		}
		else
		{
			Debug.LogError("Cast Error!");
			return;
		}
	}
	void CopyValues(MVisualEffector_EPuls ePuls)
	{
		curveSize = ePuls.curveSize;    
		zeroSize = ePuls.zeroSize;   
		showType = ePuls.showType;
		timeCount = ePuls.timeCount;
		timeOneCycle = ePuls.timeOneCycle;
		timePause = ePuls.timePause;
	}
	protected override void Awake()
	{
		base.Awake();
		normlSize = transform.localScale;
	}
	protected override void EffectUpdate()
	{
		time += Time.deltaTime;
		t = time / timeOneCycle;
		if (time >= timeOneCycle + timePause)
		{
			// Subtracting instead of zeroing keeps the overshoot: with a 1 s cycle, a 0.5 s pause
			// and time at 1.52, the next cycle starts at 0.02.
			time -= timeOneCycle + timePause;
			t = time / timeOneCycle;
			if (showType == ShowType.count)
				timeCount--;
		}
		if (showType == ShowType.time) timeCount -= Time.deltaTime;
		if (showType != ShowType.infinity  && timeCount <= 0)
		{
			EndThisEffect();
			return;
		}
		// LerpUnclamped lets curve values above 1 or below 0 go past normlSize or zeroSize.
		transform.localScale = Vector3.LerpUnclamped(zeroSize, normlSize, curveSize.Evaluate(t));
	}
	protected override void LastAction()
	{
		base.LastAction();
		transform.localScale = normlSize;
	}
}
