/*
 * Base for effects that act either as settings templates or as running effects. A component that
 * shares its object with MVisualEffector is a template and does nothing per frame. Elsewhere,
 * Update calls EffectUpdate through the onUpdate delegate, which subclasses may swap out to pause.
 * EndThisEffect runs LastAction if enabled, then the owner's end action, then any added callbacks.
 */
using UnityEngine;

public class MVisualEffector_Effect : MonoBehaviour
{
	public string idSetting;
	protected enum EffectState
	{
		setting,
		effect
	}
	[SerializeField]
	protected EffectState state;
    /// <summary>
    /// The id Effect
    /// </summary>
    public int idEffect { get; set; }
    /// <summary>
    /// Метод действия при окончании эффекта
    /// </summary>
    private System.Action<MVisualEffector_Effect> onEndEffect;
	/// <summary>
	/// Dо действия при окончании эффекта
	/// </summary>
	private event System.Action onEnd_Callback = () => { };
	/// <summary>
	/// эффект, сужествующий на стадии обновления, в Update он выполняется
	/// </summary>
	protected System.Action onUpdate;

	[SerializeField, Header("Активировать действие при завершении эффекта")]
	protected bool enableLastAction = true;

	public void SetOnEndAction(System.Action<MVisualEffector_Effect> action)
	{
		onEndEffect = action;
	}

	public void AddOnEndCallback(System.Action action)
	{
		onEnd_Callback += action;
		
	}

    /// <summary>
    /// Оргнизация эффекта
    /// </summary>
	protected virtual void Awake()
	{
        Reset();
	}

    private void Reset()
    {
        // The state depends only on whether the same object carries MVisualEffector.
        state = GetComponent<MVisualEffector>() ? EffectState.setting : EffectState.effect;
        onUpdate = state == EffectState.effect ? EffectUpdate : new System.Action(() => { });
    }

    private void Start()
    {
       
        // Effects added through AddEffect already hold a nonzero id by Start, so only unregistered
        // effects register here; if no MVisualEffector is registered, the effect still runs but is
        // never tracked.
        if (idEffect == 0 && state == EffectState.effect)
        {
            MVisualEffector effector = DockStation.Dock.GetModule<MVisualEffector>();
            if (effector != null )
            {
                effector.RegistrationEffect(this);
            }
        }

    }

	private void Update()
	{
		onUpdate();
	}

	protected virtual void EffectUpdate()
	{

	}
	/// <summary>
	/// метод окончания эффекта
	/// </summary>
	public void EndThisEffect()
	{
		// Order matters: first state is restored, then the owner removes and destroys this
		// component, and callers are notified last.
		if(enableLastAction)
			LastAction();
		if (onEndEffect != null)
		{
			onEndEffect(this);
		}
		onEnd_Callback();
	}
	/// <summary>
	/// Метод действия при окончании эффекта
	/// </summary>
	protected virtual void LastAction()
	{

	}
	/// <summary>
	/// Копировать настройки эффекта
	/// </summary>
	/// <param name="effect"></param>
	public virtual void ImportValues(MVisualEffector_Effect effect)
	{
		enableLastAction = effect.enableLastAction;
	}
}
