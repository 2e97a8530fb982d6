/*
 * Repeatedly lights one randomly chosen flashlight for a time taken from lightLife, then waits a
 * time taken from interval; both values come from RandomEx.Range and are multiplied by speed.
 */
using UnityEngine;
using System.Collections;

using DockStation;

public class MLighting_PRandom : MLighting_Program
{
    MinMax<float> interval;
    MinMax<float> lightLife;

    protected override IEnumerator MainLoop()
    {
        while (true)
        {
            // The integer Random.Range excludes its maximum, so any index from 0 to Length - 1 can
            // be chosen.
            lights[Random.Range(0, lights.Length)].SetLight(RandomEx.Range (lightLife) * speed);
            yield return new WaitForSeconds(RandomEx.Range(interval) * speed);
        }
    }
    public void CreateProgram(MinMax<float> interval, MinMax<float> lightLife)
    {
        this.interval = interval;
        this.lightLife = lightLife;
    }
}
