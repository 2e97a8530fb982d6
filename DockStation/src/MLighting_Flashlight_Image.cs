/*
 * Shows a flashlight's state as the color of a UI Image: on fades toward white, off fades toward
 * black, and reset sets black at once. Each change restarts the LightChange coroutine, but only
 * while the object is active in the hierarchy; otherwise the base OnEnable resumes it later if
 * doIt is still set.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

/*
    Lighting
    Image
*/

//COMPONENTS THAT WILL ALWAYS GET ON A GAMEOBJECT
[RequireComponent (typeof (Image))]

public class MLighting_Flashlight_Image : MLighting_Flashlight
{
    #region Variables

    [SerializeField]
    private Image img;

    [SerializeField]
    private Color target;

    #endregion

    #region MonoBehaviour Functions

    protected override void Awake ()
    {
        // Fetched before base.Awake, because that call runs LightReset, which writes img.color.
        if (!img) img = GetComponent<Image>();

        base.Awake ();
    }

    // Установите значения по умолчанию, которые будут использоваться, если конфигурация не выбрана, или при добавлении компонента
    private void Reset()
    {
        img = GetComponent<Image>();
    }

    #endregion

    #region Class Functions

    protected override void LightOn()
    {
        base.LightOn();

        target = Color.white;

        StopCoroutine("LightChange");

        if (gameObject.activeInHierarchy)
            StartCoroutine("LightChange");
    }

    protected override void LightOff()
    {
        base.LightOff();

        target = Color.black;

        StopCoroutine("LightChange");
        
        if (gameObject.activeInHierarchy)
            StartCoroutine("LightChange");
    }

    protected override void LightReset()
    {
        base.LightReset();

        StopCoroutine("LightChange");

        img.color = Color.black;
        target = Color.black;
    }

    protected override void LightResume ()
    {
        base.LightResume();

        StartCoroutine("LightChange");
    }

    #endregion

    #region Coroutines

    IEnumerator LightChange()
    {
        yield return new WaitForEndOfFrame();

        // Each step closes 15% of the remaining gap, so after 100 steps about 0.85^100 (roughly
        // 1e-7) of it is left and the final snap is invisible. WaitForSeconds resumes at most once
        // per frame, so a fade takes at least 100 frames.
        for (int i = 0; i < 100; i++)
        {
            img.color = Color.Lerp(img.color, target, 0.15f);
            yield return new WaitForSeconds(0.01f);
        }

        img.color = target;
        // Clearing doIt when the fade finishes means a later OnEnable does not start it again.
        doIt = false;
    }

    #endregion
}
