/*
 * Lights all flashlights together for lightLife seconds on each tick, then waits interval seconds;
 * both are multiplied by speed. When lightLife is longer than interval, each new SetLight cancels
 * the pending switch-off, so the lights stay on.
 */
using UnityEngine;
using System.Collections;

/*
    1. 4 Green Off
*/

public class MLighting_Pulse_All : MLighting_Program
{
    private float interval;
    private float lightLife;

    protected override IEnumerator MainLoop()
    {
        while (true)
        {
            foreach (MLighting_Flashlight l in lights)
            l.SetLight(lightLife * speed);
            yield return new WaitForSeconds(interval * speed);
        }
    }
    public void CreateProgram(float interval, float lightLife)
    {
        this.interval = interval;
        this.lightLife = lightLife;
    }
}
