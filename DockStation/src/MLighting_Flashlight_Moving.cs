/*
 * Moves movingObj along a path of local 2D points at moveSpeed units per second. At each loop back
 * to the first point it hides the object for timeBreak seconds, and with pauseOnStart it also does
 * so before the first run. In the editor the path is edited as child RectTransform markers in
 * objPoints, and two context menus convert between the markers and the point list. At Start the
 * markers are copied into point and destroyed, so at run time only point is used. Switching on or
 * off both restart movement from the current segment; resume restarts it from the first point.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/*
    Lighting
    Moving
*/

public class MLighting_Flashlight_Moving : MLighting_Flashlight
{
    #region Variables

    [SerializeField]
    private Transform movingObj;

    [SerializeField, ContextMenuItem("Create from points", "DoCreateFromPointsToObjPoints"), ContextMenuItem("Copy to points", "DoCopyToPoints"), Header("Массив объектов, носителей координат")]
    private List<RectTransform> objPoints;

    [SerializeField]
    private Color pathColor;

    [SerializeField]
    private bool drawGizmos;

    [SerializeField]
    private List<Vector2> point;

    // Внутренняя переменная для отслеживания того, к какой точке мы идем
    int curPoint = 0;

    // Скорость перемещения
    [SerializeField]
    private float moveSpeed;

    [SerializeField]
    private float timeBreak;

    // Пауза в начале воспроизведения
    [SerializeField]
    private bool pauseOnStart;

    #endregion
    void DoLoopPath()
    {
    }
    // Создать из точек, полученных из objPoints
    void DoCreateFromPointsToObjPoints()
    {
        // Replaces all markers. Old marker objects are destroyed immediately, which also works
        // outside play mode, then one child RectTransform named "point" is created for each entry
        // at that local position.
        foreach (RectTransform obj in objPoints)
        {
            if (obj)
            {
                DestroyImmediate(obj.gameObject);
            }
        }
        objPoints.Clear();
        RectTransform cur = null;
        foreach (Vector2 p in point)
        {
            cur = new GameObject("point").AddComponent<RectTransform>();
            cur.SetParent(transform, false);
            cur.localPosition = p;
            objPoints.Add(cur);
        }
    }
    // Копировать в точки из строения
    void DoCopyToPoints()
    {
        // Overwrites point entries pairwise with the marker positions and appends any extra
        // markers; point entries beyond the marker count are kept.
        for (int i = 0; i < objPoints.Count; i++)
        {
            if (i < point.Count) point[i] = objPoints[i].localPosition;
            else point.Add(objPoints[i].localPosition);
        }
    }

    #region MonoBehaviour Functions

    void OnDrawGizmos()
    {
        if (drawGizmos)
        {
            Gizmos.color = pathColor;
            // Draws the open polyline between consecutive markers in world space; the last marker
            // is not joined back to the first.
            for (int i = 0; i < objPoints.Count - 1; i++)
            {
                Gizmos.DrawLine(objPoints[i].position, objPoints[i + 1].position);
            }
        }
    }

    protected override void Awake ()
    {
        base.Awake ();
    }

    void Start()
    {
        // Runs after every Awake. The markers are copied into point and then destroyed, so the
        // runtime path never depends on scene objects.
        DoCopyToPoints();

        drawGizmos = false;

        foreach (RectTransform obj in objPoints)
        {
            if (obj)
            {
                Destroy(obj.gameObject);
            }
        }
    }

    // Установите значения по умолчанию, которые будут использоваться, если конфигурация не выбрана, или при добавлении компонента
    void Reset()
    {
        // An existing path is kept; the markers are copied only when point has no entries.
        if (point == null || point.Count == 0)
        {
            DoCopyToPoints();
        }

        LightReset();
    }

    #endregion

    #region Class Functions

    /// <summary>
    /// On and off both restart the coroutine instead of stopping it; only LightReset halts
    /// movement.
    /// </summary>
    protected override void LightOn()
    {
        base.LightOn();

        StopCoroutine("LightMoving");

        if (gameObject.activeInHierarchy)
            StartCoroutine("LightMoving");
    }

    protected override void LightOff()
    {
        base.LightOff();

        StopCoroutine("LightMoving");

        if (gameObject.activeInHierarchy)
            StartCoroutine("LightMoving");
    }

    protected override void LightReset ()
    {
        base.LightReset();

        StopCoroutine("LightMoving");

        curPoint = 0;
    }

    protected override void LightResume()
    {
        base.LightResume();

        // Resume always starts from the first point rather than where movement stopped, because
        // LightReset zeroes curPoint.
        LightReset();
        LightOn();
    }

    #endregion

    #region Coroutines

    /// <summary>
    /// cStep is progress along the segment from point[curPoint] to point[curPoint + 1] as a
    /// fraction of its length, and step is that fraction per second. With moveSpeed 100 and a
    /// 200-unit segment, step is 0.5, so at 0.02 s per frame cStep grows by 0.01. Since
    /// point[curPoint + 1] is always read, the path needs at least two points.
    /// </summary>
    IEnumerator LightMoving()
    {
        // Быстро переход к первой точке
        movingObj.localPosition = new Vector3(point[curPoint].x, point[curPoint].y, movingObj.localPosition.z);

        // Индикатор длины текущего пути
        float pathDist = Vector2.Distance(point[curPoint], point[curPoint + 1]);
        // Шаг
        float step = moveSpeed / pathDist;
        // Индикатор пути
        float cStep = ((Vector2)movingObj.localPosition - point[curPoint]).magnitude / pathDist + step * Time.deltaTime;

        if (pauseOnStart)
        {
            movingObj.gameObject.SetActive(false);
            yield return new WaitForSeconds(timeBreak);
        }

        movingObj.gameObject.SetActive(true);

        while (true)
        {
            // Overshoot carries into the next segment as distance: cStep 1.02 on a 200-unit
            // segment leaves 4 units, which on a following 100-unit segment becomes cStep 0.04.
            if (cStep >= 1)
            {
                cStep--;

                // запоминаем остаток прогресса
                float cStepDist = cStep * pathDist;

                // Переключаемся на следующую точку
                if (++curPoint == point.Count - 1)
                {
                    // The last segment starts at index Count - 2, so reaching Count - 1 means the
                    // path is done; movement restarts at point 0 after a hidden pause.
                    curPoint = 0;
                    movingObj.gameObject.SetActive(false);
                    yield return new WaitForSeconds(timeBreak);
                    movingObj.gameObject.SetActive(true);
                }

                // Быстро переход к точке
                movingObj.localPosition = new Vector3(point[curPoint].x, point[curPoint].y, movingObj.localPosition.z);

                // Length and rate are recomputed for each segment, so speed in units per second is
                // the same on short and long segments.
                pathDist = Vector2.Distance(point[curPoint], point[curPoint + 1]);
                // прогоняем остаток

                cStep = cStepDist / pathDist;
                step = moveSpeed / pathDist;
            }
            else
            {
                // After the frame, progress is rebuilt from the actual distance to the segment
                // start, plus this frame's share of step.
                movingObj.localPosition = Vector2.Lerp(point[curPoint], point[curPoint + 1], cStep);
                yield return new WaitForEndOfFrame();

                // Пересчитать шаг по истечению времени
                cStep = ((Vector2)movingObj.localPosition - point[curPoint]).magnitude / pathDist
                    + step * Time.deltaTime;
            }
        }
    }

    #endregion
}
