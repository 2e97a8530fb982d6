/*
 * Base for input devices that publish axis values. Subclasses claim axis names in Awake, and Start
 * registers the device with the shared input manager module. SetAxisValue forwards a value to that
 * manager, so it needs the static manager to have been found by this or another device's Start.
 */
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// Класс представляет базовое устройство ввода любой платформы.
/// </summary>
public class MInputDeviceBase : MonoBehaviour
{
    protected static MInputManager inputManager;
    /// <summary>
    /// Список входных данных.
    /// </summary>
    private List<string> axies_;
    public List<string> axies
    {
        // Returns a copy, so callers cannot change the device's claimed list.
        get { return axies_.GetRange(0, axies_.Count); }
    }

    protected virtual void Awake()
    {
        axies_ = new List<string>();
    }

    protected virtual void Start()
    {
        if (!inputManager)
        {
            inputManager = DockStation.Dock.GetModule<MInputManager>();
            if (!inputManager)
            {
                Debug.LogErrorFormat("{0}: The module {1} don't exist!", GetType().Name, typeof(MInputManager).Name);
                return;
            }
        }
        inputManager.RegisterInputDevice(this);
    }

    /// <summary>
    /// Метод добавляет в список агрегатора входные данные.
    /// </summary>
    protected void ClaimAxis(string axisName)
    {
        if (axies_.Contains(axisName))
            Debug.LogWarningFormat("{0}: The axis with name {1} alredy exist!", GetType().Name, axisName);
        else
            axies_.Add(axisName);
    }

    protected void SetAxisValue(string axisName, float value)
    {
        inputManager.SetAxis(axisName, value);
    }

    public virtual void SetDeviceValue(string axisName, float value)
    {

    }
}
