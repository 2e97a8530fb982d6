/*
 * Lights one flashlight per tick in turn and wraps around after the last. The lights are first
 * reordered so the first half runs in reverse and the second half in order.
 */
using UnityEngine;
using System.Collections;

/*
	1. 1 1only .................Красный цикл пальцы наружу
*/

public class MLighting_P2Col_ToCycle : MLighting_Program
{
    private float interval;
    private float lightLife;

    protected override IEnumerator MainLoop()
    {
        int cur = 0;
        while (true)
        {
            lights[cur++].SetLight(lightLife);
            if (cur >= lights.Length)
                cur = 0;

            yield return new WaitForSeconds(interval * speed);
        }
    }
    public override void SetLights(MLighting_Flashlight[] lights)
    {
        base.SetLights(lights);

        // поставим в правильном порядке эл-ты
        MLighting_Flashlight[] newLights = new MLighting_Flashlight[lights.Length];
        // With 8 lights half is 4 and the order becomes 3, 2, 1, 0, 4, 5, 6, 7; with 5 lights it
        // becomes 1, 0, 2, 3, 4.
        int half = lights.Length / 2;
        for (int i = 0; i < half; i++)
            newLights[i] = lights[(half-1)-i];
        for (int i = half; i < lights.Length; i++)
            newLights[i] = lights[i];

        // A new array replaces the stored reference, so the group's own elements array keeps its
        // order.
        this.lights = newLights;

        /*	
            Левая сторона		Правая сторона
            0 - 7				0 - 7
            1 - 6				1 - 6
            2 - 5				2 - 5
            3 - 4				3 - 4
        */
    }
    public void CreateProgram(float interval, float lightLife)
    {
        this.interval = interval;
        this.lightLife = lightLife;
    }
}
