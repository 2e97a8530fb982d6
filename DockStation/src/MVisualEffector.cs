/*
 * Applies effects to any object by copying template effect components that sit on this module's
 * own object. Initialization indexes those templates by idSetting. AddEffect adds a new component
 * of the template's type to the target, registers it under the lowest free positive id and imports
 * the template's settings. Each registered effect gets OnEndEffect_Callback as its end action,
 * which drops it from the running table and destroys the component. Callers keep the returned id
 * to attach end callbacks or to end the effect early.
 */
using System.Collections.Generic;
using UnityEngine;

public class MVisualEffector : DockStation.Module
{
	/// <summary>
	/// Templates on this object keyed by idSetting; any template whose key is already present is
	/// rejected with an error.
	/// </summary>
	Dictionary<string, MVisualEffector_Effect> effectsOnBoardDic;
	/// <summary>
	/// Running effects keyed by their assigned id; an entry lives until its effect ends.
	/// </summary>
	Dictionary<int, MVisualEffector_Effect> effectsOngoingDic;

	protected override void Awake()
	{
		base.Awake();
	}
	protected override bool Initialization()
	{
		bool init = base.Initialization();
		effectsOnBoardDic = new Dictionary<string, MVisualEffector_Effect>();
		foreach (var item in GetComponents<MVisualEffector_Effect>())
		{
			if(effectsOnBoardDic.ContainsKey(item.idSetting))
				Debug.LogErrorFormat("Module {0}: Effet with name {1} alredy exist!", Name, item.idSetting);
			else
				effectsOnBoardDic.Add(item.idSetting, item);
		}

		effectsOngoingDic = new Dictionary<int, MVisualEffector_Effect>();
		return init;
	}
	/// <summary>
	/// функция регестриует эффект и возвращает ее id
	/// </summary>
	/// <param name="effect"></param>
	/// <returns></returns>
	public int RegistrationEffect(MVisualEffector_Effect effect)
	{
		int id = GetFreeID();
		// The id is written even when it is -1, before the early return.
		effect.idEffect = id;
		if(id == -1) return id;
		effect.SetOnEndAction(OnEndEffect_Callback);
		effectsOngoingDic.Add(id, effect);
		return id;
	}

	public int AddEffect(GameObject target, string effectID)
	{
		int id = -1;
		if (!effectsOnBoardDic.ContainsKey(effectID))
		{
			Debug.LogErrorFormat("Module {0}: Effet with name {1} is not exist!", Name, effectID);
			return id;
		}
		// AddComponent runs the new effect's Awake at once, so anything Awake reads comes from
		// field defaults, not from the template imported below.
		MVisualEffector_Effect eff = target.AddComponent(effectsOnBoardDic[effectID].GetType()) as MVisualEffector_Effect;
		id = RegistrationEffect(eff);
		// The component already exists on the target, so a failed registration must destroy it
		// again.
		if(id == -1)
		{
			Destroy(eff);
			return id;
		}
		eff.ImportValues(effectsOnBoardDic[effectID]);
		return id;
	}
	/// <summary>
	/// Добавить к эффекту действия
	/// </summary>
	/// <param name="id"></param>
	/// <param name="callbackMethod"></param>
	public void AddCallbackToEffect(int id, System.Action callbackMethod)
	{
		if (!effectsOngoingDic.ContainsKey(id))
		{
			Debug.LogErrorFormat("Module {0}: Effet with id {1} is not exist!", Name, id);
			return;
		}
		effectsOngoingDic[id].AddOnEndCallback(callbackMethod);
	}

	/// <summary>
	/// удалить эффект
	/// </summary>
	/// <param name="id"></param>
	public void RemoveEffect(int id)
	{

		if (!effectsOngoingDic.ContainsKey(id))
		{
			// -1 is what AddEffect returns on failure, so passing it back is ignored without an
			// error.
			if (id != -1)
				Debug.LogErrorFormat("Module {0}: Effet with id {1} is not exist!", Name, id);
			return;
		}
		// Ending goes through the effect itself, which calls OnEndEffect_Callback to remove and
		// destroy it.
		effectsOngoingDic[id].EndThisEffect();

	}
    /// <summary>
    /// функция возвращает свободный ID
    /// </summary>
    /// <returns></returns>
    private int GetFreeID()
    {
        int id = -1;
        // Scans upward from 1, so ids freed by ended effects are reused and 0 is never handed out;
        // with ids 1 and 3 in use, the result is 2.
        for (int i = 1; i < int.MaxValue; i++)
        {
            if (!effectsOngoingDic.ContainsKey(i))
            {
                id = i;
                break;
            }
        }
        if (id == -1)
        {
            Debug.LogError("Unexpected error with ID");
        }
        return id;
    }
	/// <summary>
	/// действие при окончании эффекта, здесь идет удаление из дикшнари активных эффектов
	/// </summary>
	/// <param name="effect"></param>
	void OnEndEffect_Callback(MVisualEffector_Effect effect)
	{
		effectsOngoingDic.Remove(effect.idEffect);
		Destroy(effect);
	}

	public override void LaunchModule()
	{
		
	}
}
