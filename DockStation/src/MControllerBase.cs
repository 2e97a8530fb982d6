/*
 * Base for components that react to input axes. A subclass claims axis names in Awake. Start then
 * subscribes it to the shared input manager module, which pushes new values in through
 * SetAxisValue. Awake has to run before Start because the claimed list is built there, and
 * OnDestroy removes the subscription again.
 */
using System.Collections.Generic;
using UnityEngine;

public class MControllerBase : MonoBehaviour
{
    /// <summary>
    /// Shared by every controller, so only the first successful Start looks the module up and later
    /// ones reuse it.
    /// </summary>
    protected static MInputManager mInputManager;
    /// <summary>
    /// Список входных данных.
    /// </summary>
    private List<string> axies_;
    public List<string> axies
    {
        get { return axies_; }
    }

    protected virtual void Awake()
    {
        axies_ = new List<string>();
    }

	/// <summary>
	/// Метод добавляет в список контроллера входные данные.
	/// </summary>
	/// <param name="axisName"></param>
	protected void ClaimAxis(string axisName)
    {
        // Duplicates are logged and dropped, so each name is listed once and the manager
        // subscribes the controller once per axis.
        if (axies_.Contains(axisName))
            Debug.LogWarningFormat("{0}: The axis with name {1} alredy exist!", GetType().Name, axisName);
        else
            axies_.Add(axisName);
    }

    protected virtual void Start()
    {
        if (!mInputManager)
        {
            mInputManager = DockStation.Dock.GetModule<MInputManager>();
            if (!mInputManager)
            {
                Debug.LogErrorFormat("{0}: The module {1} don't exist!", GetType().Name, typeof(MInputManager).Name);
                return;
            }
        }
        mInputManager.SubscribeController(this);
    }

    /// <summary>
    /// Метод устанавливает значение входных данных контролера.
    /// </summary>
    public virtual void SetAxisValue(string axisName, float value)
    {

    }

	private void OnDestroy()
	{
		if (mInputManager)
			mInputManager.UnsubscribeController(this);
	}
}
