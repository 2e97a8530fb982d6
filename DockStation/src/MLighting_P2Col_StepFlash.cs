/*
 * Treats the lights as two equal halves. On each tick it flashes every second light of the first
 * half together with the light at the same offset in the second half, alternating between even and
 * odd offsets.
 */
using UnityEngine;
using System.Collections;

// an event with red and blue have odd and even
public class MLighting_P2Col_StepFlash : MLighting_Program
{
    private float interval;
    private float lightLife;
    private int half;

    protected override IEnumerator MainLoop()
    {
        // начинаем с 0 элемента
        int shift = 0;
        int step = 2;

        while (true)
        {
            // With 8 lights half is 4: one tick flashes 0, 2, 4, 6 and the next flashes 1, 3, 5,
            // 7. With an odd count, the last light is never used.
            for (int i = shift; i < half; i += step)
            {
                lights[i].SetLight(lightLife);
                lights[half + i].SetLight(lightLife);
            }

            if (shift == 0)
                shift = 1;
            else
                shift = 0;

            yield return new WaitForSeconds(interval * speed);
        }
    }

    public override void SetLights(MLighting_Flashlight[] lights)
    {
        base.SetLights (lights);
        this.half = lights.Length / 2;
    }
    public void CreateProgram(float interval, float lightLife)
    {
        this.interval = interval;
        this.lightLife = lightLife;
    }
}
