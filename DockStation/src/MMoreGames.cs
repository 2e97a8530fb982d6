using UnityEngine;
using UnityEngine.Analytics;

using DockStation;

/*
    More Games
*/

public class MMoreGames : Module
{
    #region Variables

    [Header ("ACCOUNT NAME")]
    public string account;

    [Header ("MARKET URL")]
    public string url = "https://play.google.com/store/apps/developer?id=";

    #endregion

    #region MonoBehaviour Functions

    protected override void Awake ()
    {
        base.Awake ();

        lstRequiredModuls.Add (typeof (MMenu));

        // ever will be, so it is here no problem
        account = account.Replace (" ", "+");
    }
    protected override bool Initialization ()
    {
        // Download
        bool result = base.Initialization ();

        // если модуль загружен, то подпишемся на его событие
        if (result)
            requiredModule<MMenu> ().onBtnMoreGames_Click += MoreGames_Show;  

        return result;
    }

    #endregion

    #region Class Functions

    public void MoreGames_Show ()
    {
        // Record analytics
        Analytics.CustomEvent ("MoreGames_Click");

        // Прямая ссылка в приложение
        Application.OpenURL (url + account);
    }

    #endregion
}
