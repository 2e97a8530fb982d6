using UnityEngine;

/*
    Lighting
*/

public class MLighting_Flashlight : MonoBehaviour
{
    #region Variables

    protected bool doIt;

    #endregion

    #region MonoBehaviour Functions

    protected virtual void Awake()
    {
        // Проверка
        LightReset();
    }

    #endregion

    #region Class Functions

    // Способ, который должен быть использован другими классами для включения / выключения 
    // свет
    // value -- true == light on, false == light off

    // Функции, которые должны быть реализованы в наследуемых типах
    protected virtual void LightOn()
    {
    }
    protected virtual void LightOff()
    {
    }
    protected virtual void LightReset()
    {
    }
    protected virtual void LightResume()
    {
    }


    // Постоянный режим
    public void SetLight(bool value)
    {
        CancelInvoke("DoLightOff");
        if (value) { doIt = true; LightOn(); }
        else { doIt = false; LightOff(); }
    }
    // Счетчик
    public void SetLight(float time)
    {
        CancelInvoke("DoLightOff");
        LightOn();
        Invoke("DoLightOff", time);
    }
    // Прерывание времени
    void DoLightOff()
    {
        doIt = false;
        LightOff();
    }

    #endregion

    #region MonoBehaviour

    // if enabled remember the state and resume
    protected void OnEnable()
    {
        if (doIt)
            LightResume();
    }

    #endregion


    public void ResetLight()
    {
        doIt = false;
        LightReset();
    }
}
