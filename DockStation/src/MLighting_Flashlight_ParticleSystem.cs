/*
 * Shows a flashlight's state with the first ParticleSystem found on this object or its children:
 * on plays it, and off and reset stop it. A timed SetLight therefore plays it for the given time.
 * A context menu copies target into the system's startColor.
 */
using UnityEngine;

/*
    Lighting
    ParticleSystem
*/

public class MLighting_Flashlight_ParticleSystem : MLighting_Flashlight
{
    #region Variables

    [SerializeField]
    private ParticleSystem ps;

    [SerializeField, ContextMenuItem("Set color to Particle System startColor", "SetStartColor")]
    private Color target = Color.white;

    #endregion

    #region MonoBehaviour Functions

    void SetStartColor()
    {
        if (!ps)
            ps = GetComponentInChildren<ParticleSystem>();

        ps.startColor = target;
    }

    protected override void Awake()
    {
        // Fetched before base.Awake, because that call runs LightReset, which stops ps.
        if (!ps)
            ps = GetComponentInChildren<ParticleSystem>();

        base.Awake();
    }

    // Установите значения по умолчанию, которые будут использоваться, если конфигурация не выбрана, или при добавлении компонента
    private void Reset()
    {
        ps = GetComponentInChildren<ParticleSystem>();
    }

    #endregion

    #region Class Functions

    protected override void LightOn()
    {
        base.LightOn();

        ps.Play();
    }

    protected override void LightOff()
    {
        base.LightOff();

        ps.Stop();
    }

    protected override void LightReset()
    {
        base.LightReset();

        ps.Stop();
    }

    #endregion
}
