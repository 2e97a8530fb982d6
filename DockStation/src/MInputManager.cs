using System.Collections;
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// Класс - модуль агрегации данных любого устройства ввода.
/// </summary>
public class MInputManager : DockStation.Module
{
    /// <summary>
    /// Класс представляет ось.
    /// </summary>
    [System.Serializable]
    public class Axis
    {
        /// <summary>
        /// Имя оси.
        /// </summary>
        public string name;
        /// <summary>
        /// Текущее значение оси.
        /// </summary>
        public float value;
        /// <summary>
        /// Список подписчиков на значение.
        /// </summary>
        public List<MControllerBase> subscribers;

        public List<Object> lstOnBegin;

        public List<Object> lstOnEnd;
        /// <summary>
        /// Список устройств ввода, привязанных к оси.
        /// </summary>
        public List<MInputDeviceBase> inputDevices;

        public Axis(string name)
        {
            Debug.LogFormat("Axis \"{0}\" created!", name);
            this.name = name;
            value = 0;
            subscribers = new List<MControllerBase>();
            lstOnBegin = new List<Object>();
            lstOnEnd = new List<Object>();
            inputDevices = new List<MInputDeviceBase>();
        }
    }

    /// <summary>
    /// Коллекция с осями устройств ввода команд.
    /// </summary>
    private Dictionary<string, Axis> axises;
    /// <summary>
    /// Очередь запросов на регистрацию устройств ввода команд.
    /// </summary>
    private Queue<MInputDeviceBase> qAskRegistrationDevice;
    /// <summary>
    /// Очередь запросов на подписку на значение устройства ввода команд.
    /// </summary>
    private Queue<MControllerBase> qAskRegistrationController;

    protected override void Awake()
    {
        base.Awake();
        qAskRegistrationDevice = new Queue<MInputDeviceBase>();
        qAskRegistrationController = new Queue<MControllerBase>();
    }

    protected override bool Initialization()
    {
        bool result = base.Initialization();
        axises = new Dictionary<string, Axis>();
        return result;
    }

    public override void LaunchModule()
    {
        while (qAskRegistrationDevice.Count > 0)
        {
            DoDeviceRegistration(qAskRegistrationDevice.Dequeue());
        }
        while (qAskRegistrationController.Count > 0)
        {
            DoControllerSubscribe(qAskRegistrationController.Dequeue());
        }

    }

    /// <summary>
    /// Метод регистрации устройства ввода.
    /// </summary>
    /// <param name="inputDevice">Входящее устроство ввода.</param>
    public void RegisterInputDevice(MInputDeviceBase inputDevice)
    {
        if (!bInitialized)
            qAskRegistrationDevice.Enqueue(inputDevice);
        else
            DoDeviceRegistration(inputDevice);
    }

    private void DoDeviceRegistration(MInputDeviceBase inputDevice)
    {
        foreach (var axisName in inputDevice.axies)
        {

            if (!axises.ContainsKey(axisName))
                axises.Add(axisName, new Axis(axisName));
            axises[axisName].inputDevices.Add(inputDevice);
        }
    }

    /// <summary>
    /// Метод подписки контроллера на входные данные.
    /// До тех пор пока не будет запущен модуль, подписка на входные данные будет хранится в очереди.
    /// </summary>
    public void SubscribeController(MControllerBase controller)
    {
        if (!bInitialized)
            qAskRegistrationController.Enqueue(controller);
        else
            DoControllerSubscribe(controller);
    }

    private void DoControllerSubscribe(MControllerBase controller)
    {
        foreach (var axisName in controller.axies)
        {
            if (!axises.ContainsKey(axisName))
                axises.Add(axisName, new Axis(axisName));
            axises[axisName].subscribers.Add(controller);
        }
    }

    public void UnsubscribeController(MControllerBase controller)
    {
        foreach (var axisName in controller.axies)
        {
            axises[axisName].subscribers.Remove(controller);
        }
    }

    /// <summary>
    /// Метод устанавливает значение оси.
    /// </summary>
    /// <param name="axisName"></param>
    /// <param name="value"></param>
    public void SetAxis(string axisName, float value)
    {
        axises[axisName].value = value;
        foreach (var sub in axises[axisName].subscribers)
        {
            sub.SetAxisValue(axisName, value);
        }
    }

    /// <summary>
    /// Метод возвращает значение оси.
    /// </summary>
    /// <param name="axisName">Имя оси.</param>
    /// <returns>Значение оси.</returns>
    public float GetAxis(string axisName)
    {
        if (!axises.ContainsKey(axisName))
            return 0;
        return axises[axisName].value;
    }

    public void SetOnBegin(string axisName)
    {

    }

    public void SetOnEnd(string axisName)
    {

    }
}
