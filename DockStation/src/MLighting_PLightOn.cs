/*
 * Keeps every light steadily on while playing and switches them all off on Stop. Its MainLoop
 * yields once and ends, so nothing repeats.
 */
using UnityEngine;
using System.Collections;

/*
    1. 4 Green Off
*/

public class MLighting_PLightOn : MLighting_Program
{
    public override void Play()
    {
        base.Play();
        // действие однаразовое применяем сразу
        foreach (MLighting_Flashlight cur in lights)
            cur.SetLight(true);
    }
    public override void Stop()
    {
        base.Stop();
        // действие однаразовое применяем сразу
        foreach (MLighting_Flashlight cur in lights)
            cur.SetLight(false);
    }
    protected override IEnumerator MainLoop()
    {
        yield return 0;
    }
}
