using UnityEngine;
using System.Collections;

/*
l. down up
pri sideTogether sidesInvert
    -vlevo vpravo
    -vpravo vlevo
    odin vpravo
    odin vlevo

    - mojno prosto odin menjat
*/

public class MLighting_P2Col_DownUp : MLighting_Program
{
    private float interval;
    private float lightLife;
    // polovina от lights
    private int half;

    public enum Direction {Down, Up, DownUp, UpDown}
    private Direction direction;

    protected override IEnumerator MainLoop()
    {
        // значения для левой(0) стороны (down)
        int cur = 0;
        int dir = 1;

        if (direction == Direction.Down || direction == Direction.DownUp)
        {
            // значения для левой(0) стороны (down)
            cur = 0;
            dir = 1;
        }
        if (direction == Direction.Up || direction == Direction.UpDown)
        {
            // значения для правой(half) стороны (up)
            cur = half - 1;
            dir = -1;
        }

        while (true)
        {
            // сразу меняем расстояние от краев
            lights[cur].SetLight(lightLife);
            lights[half + cur].SetLight(lightLife);

            // проверка на выбор разнонаправленных сторон
            // проверка на конец массива
            if (cur == (half - 1) && dir == 1)
            {
                if (direction == Direction.Down)
                    cur = -1;
                else if (direction == Direction.DownUp || direction == Direction.UpDown)
                    dir = -1;
            }   // проверка на конец массива
            if (cur == 0 && dir == -1)
            {
                if (direction == Direction.Up)
                    cur = half;
                else if (direction == Direction.DownUp || direction == Direction.UpDown)
                    dir = 1;
            }


            //инкремент или декремент в зависимости
            // от смены направления
            cur += dir;
            yield return new WaitForSeconds(interval * speed);
        }
    }
    public override void SetLights(MLighting_Flashlight[] lights)
    {
        base.SetLights (lights);
        this.half = lights.Length / 2;
    }
    public void CreateProgram(float interval, float lightLife, Direction direction)
    {
        this.interval = interval;
        this.lightLife = lightLife;
        this.direction = direction;
    }
}
