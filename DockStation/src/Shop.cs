/*
 * A panel that switches between two child objects every frame according to network reachability
 * and runs caller-supplied actions from its buttons.
 */
using UnityEngine;
using System;

public class Shop : MonoBehaviour
{
    public GameObject[] pnlShow; // 0 - NO SHOW; 1 - SHOW
    private Ping ping;
    Action action, back;

    /// <summary>
    /// Either action may be null, in which case the button does nothing beyond the click sound.
    /// </summary>
    public void SetActions(Action action, Action back)
    {
        this.action = action;
        this.back = back;
    }

    void Update()
    {
        // Any value other than NotReachable counts as online.
        bool show = Application.internetReachability != NetworkReachability.NotReachable;

        pnlShow[0].SetActive(!show);
        pnlShow[1].SetActive(show);
    }

    public void BtnShowAD_Click()
    {
        if (action != null) action();
    }

    public void BtnOk_Click()
    {
        SoundManager.inst.Lobby_Click();
        if (back != null) back();
    }

}
