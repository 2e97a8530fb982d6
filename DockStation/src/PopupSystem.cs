/*
 * Queues popup animations and plays them one after another. Each Show_ method marks the system
 * busy and enqueues a function that plays a sound, creates the popup under the given parent, runs
 * the caller's extra action and returns how long to wait. The CheckList coroutine, started in
 * Awake, runs those functions in order and waits the returned time after each one. When the queue
 * is empty it fires onDone once, resets it and clears the busy flag. The static members depend on
 * the single instance stored in Awake.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class PopupSystem : MonoBehaviour
{
    /// <summary>
    /// Listeners are called once after the queue empties and are then all dropped by replacing the
    /// delegate; the empty starting lambda allows calling it without a null check.
    /// </summary>
    public static event Action onDone = () => { };
    public FlowingText prefFlowingText;
    public FlowingText prefFlowingTextSpins;
    public PulsShow pref5OfKind;
    public PulsShow prefBigWin;
    public PulsShow prefScater;
    public PulsShow prefBonus;
    /// <summary>
    /// Each entry creates its popup and returns the seconds to wait before the next one.
    /// </summary>
    private Queue<Func<float>> lstToDo;
    public ParticleSystem psCashFlow;

    public static bool isShowing = false;
    private static PopupSystem inst;

    /// <summary>
    /// Every popup and floating text created is recorded here so that DisableAll can destroy it.
    /// </summary>
    private static List<GameObject> lstGO2Destroy;
    private static Action ct;

    void Awake()
    {
        inst = this;
        lstToDo = new Queue<Func<float>>();
        lstGO2Destroy = new List<GameObject>();

        StartCoroutine("CheckList");
    }

    IEnumerator CheckList()
    {
        while (true)
        {
            if (lstToDo.Count > 0)
            {
                // Dequeue shrinks the queue while i grows, so a pass can stop early, but the outer
                // loop starts another pass at once, so entries still run one by one in order.
                for (int i = 0; i < lstToDo.Count; i++)
                {
                    isShowing = true; // Мы только получили команду, ящике говорим, что занято, чтобы не было совпадений

                    yield return new WaitForSeconds(lstToDo.Dequeue().Invoke());

                    // If DisableAll ran during the wait, the flag is false and the pass ends.
                    if (!isShowing) break;

                    SetCashFlow(false);
                    print("PopupSystem. Count less: " + lstToDo.Count);
                }
            }
            else
            {
                // After DisableAll the flag is already false, so onDone is not fired for the
                // cancelled popups.
                if (isShowing)
                {
                    onDone();
                    onDone = () => { };
                    isShowing = false;
                }
                // An idle queue is checked once a second, so a new request can wait up to a second
                // before it starts.
                yield return new WaitForSeconds(1f);
            }
        }
    }

    public static void DisableAll()
    {
        isShowing = false;

        foreach (var go in lstGO2Destroy)
        {
            Destroy(go);
        }
        lstGO2Destroy.Clear();
        SetCashFlow(false);
        inst.lstToDo.Clear();
    }

    /// <summary>
    /// Floating texts appear at once instead of being queued, but DisableAll still removes them.
    /// </summary>
    public static void FlowingText(Transform parent, string text)
    {
        var go = Instantiate(inst.prefFlowingText);
        go.transform.SetParent(parent, false);
        go.txt.text = text;
        lstGO2Destroy.Add(go.gameObject);
    }

    public static void FlowingSpins(Transform parent, string text)
    {
        var go = Instantiate(inst.prefFlowingTextSpins);
        go.transform.SetParent(parent, false);
        go.txt.text = text;
        lstGO2Destroy.Add(go.gameObject);
    }

    public static void Show_5OfKind(Transform parent, Action dopAction)
    {
        Debug.Log("ask ====> Show_5OfKind");
        // The flag is set when the request is made, so the system counts as busy even while the
        // entry waits in the queue.
        isShowing = true;
        inst.lstToDo.Enqueue(() =>
        {
            Debug.Log("====> Show_5OfKind");
            SoundManager.inst.Music_Stop();
            SoundManager.inst.FiveOfKind_Popup();
            var go = Instantiate(inst.pref5OfKind);
            go.transform.SetParent(parent, false);
            dopAction();
            lstGO2Destroy.Add(go.gameObject);
            return go.totalTime;
        });
    }

    public static void Show_BigWin(Transform parent, Action dopAction)
    {
        Debug.Log("ask ====> Show_BigWin");
        isShowing = true;
        inst.lstToDo.Enqueue(() =>
        {
            Debug.Log("====> Show_BigWin");
            // Only the big win starts the cash flow particles, and CheckList stops them after the
            // wait.
            SetCashFlow(true);
            SoundManager.inst.Music_Stop();
            SoundManager.inst.BigWin_Popup();
            var go = Instantiate(inst.prefBigWin);
            go.transform.SetParent(parent, false);
            dopAction();
            lstGO2Destroy.Add(go.gameObject);
            return go.totalTime;
        });
    }

    public static void Show_Scater(Transform parent, int value, Action dopAction)
    {
        Debug.Log("ask ====> Show_Scater");
        isShowing = true;
        inst.lstToDo.Enqueue(() =>
        {
            Debug.Log("====> Show_Scater");
            SoundManager.inst.Music_Stop();
            SoundManager.inst.Scatter_Popup();
            var go = Instantiate(inst.prefScater);
            go.transform.SetParent(parent, false);
            go.txtValue.text = value.ToString();
            dopAction();
            lstGO2Destroy.Add(go.gameObject);
            return go.totalTime;
        });
    }

    public static void Show_Bonus(Transform parent, int value, int bet, int x, Action dopAction)
    {
        Debug.Log("ask ====> Show_Bonus");
        isShowing = true;
        inst.lstToDo.Enqueue(() =>
        {
            Debug.Log("====> Show_Bonus");
            SoundManager.inst.Music_Stop();
            SoundManager.inst.Bonus_Popup();
            var go = Instantiate(inst.prefBonus);
            go.transform.SetParent(parent, false);
            // Example: value 1500000 shows as 1.500.000, and bet 250 with x 3 shows as 250 x3.
            go.txtValue.text = value.ToMoneyFormat();
            go.txtValue_2.text = bet.ToMoneyFormat() + " x" + x;
            dopAction();
            lstGO2Destroy.Add(go.gameObject);
            return go.totalTime;
        });
    }

    public static void SetCashFlow(bool value)
    {
        if (value)
        {
            inst.psCashFlow.Play();
        }
        else
        {
            inst.psCashFlow.Stop();
        }
    }
}
