/*
 * Base class for light programs. It holds the flashlights and a speed factor, and each subclass
 * supplies MainLoop, which Play and Stop start and stop by name.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

abstract public class MLighting_Program : MonoBehaviour
{
    [SerializeField]
    protected MLighting_Flashlight[] lights = new MLighting_Flashlight[0];
    /// <summary>
    /// Subclasses multiply their waits by speed, so values above 1 slow a program down.
    /// </summary>
    [SerializeField]
    protected float speed = 1;

    protected abstract IEnumerator MainLoop();

    public virtual void SetLights(MLighting_Flashlight[] lights)
    {
        // Resetting first puts the previously held lights back into their reset state and speed
        // back to 1, before the new array is taken.
        ReSet();
        this.lights = lights;
    }
    public virtual void Play()
    {
        StartCoroutine("MainLoop");
    }
    public virtual void Stop()
    {
        StopCoroutine("MainLoop");
    }
    public virtual void ReSet()
    {
        speed = 1;
        foreach (MLighting_Flashlight cur in lights)
            cur.ResetLight();
    }
    public virtual void Close()
    {
    }
}
