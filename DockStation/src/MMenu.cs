/*
 * Turns the main menu's buttons into events that other modules subscribe to. The Start, More Games
 * and Exit buttons are set in the Inspector or found by Reset, using a tag equal to this class
 * name and the exact object name. Initialization forwards their clicks to the matching events. The
 * Back event has no button of its own: BtnBack_Click or the Escape key in Update raises it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;

/*
    Menu
*/

public class MMenu : DockStation.Module
{
    #region Variables

    public delegate void MMenuOnButtonClickEventHandler ();
    /// <summary>
    /// Each event starts with an empty handler, so raising it needs no null check even when no
    /// module has subscribed.
    /// </summary>
    public event MMenuOnButtonClickEventHandler onBtnStart_Click = () => { };
    public event MMenuOnButtonClickEventHandler onBtnMoreGames_Click = () => { };
    public event MMenuOnButtonClickEventHandler onBtnExit_Click = () => { };
    public event MMenuOnButtonClickEventHandler onBtnBack_Click = () => { };

    /// <summary>
    /// Exact GameObject names that Help_FindButton looks for; the missing-button warnings also use
    /// them.
    /// </summary>
    const string BTN_START = "MM btnStart";
    const string BTN_MOREGAMES = "MM btnMoreGames";
    const string BTN_EXIT = "MM btnExit";

    public Button btnStart;
    public Button btnMoreGames;
    public Button btnExit;

    #endregion

    #region MonoBehaviour Functions

    protected override void Awake()
    {
        base.Awake();
    }
    // Установите значения по умолчанию, которые будут использоваться, если конфигурация не выбрана, или при добавлении компонента
    public void Reset()
    {
        // Only empty fields are searched, so buttons already assigned in the Inspector are kept.
        if (btnStart == null)
            Help_FindButton(BTN_START, ref btnStart);
        if (btnMoreGames == null)
            Help_FindButton(BTN_MOREGAMES, ref btnMoreGames);
        if (btnExit == null)
            Help_FindButton(BTN_EXIT, ref btnExit);
    }
    /// <summary>
    /// Stops at the first tagged object with the exact name and assigns its Button component, which
    /// is null if that object has none. When nothing matches, the ref argument is left as it was
    /// and false is returned.
    /// </summary>
    bool Help_FindButton(string name, ref Button button)
    {
        //Tag
        var gObjects = GameObject.FindGameObjectsWithTag(GetType().Name);
        foreach (GameObject cur in gObjects)
        {
            // Name
            if (cur.name == name)
            {
                button = cur.GetComponent<Button>();
                Debug.Log(string.Format("Module {0}: Screen \"{1}\" attached", Name, cur.name));
                return true;
            }
        }
        return false;
    }

    #endregion

    #region Class Functions

    protected override bool Initialization()
    {
        bool result = base.Initialization();

        // A missing button only logs a warning; the result of base.Initialization is returned
        // unchanged either way.
        if (btnStart)
        btnStart.onClick.AddListener(() => {
            this.onBtnStart_Click();} );
        else
            Debug.LogWarning(string.Format("Module {0}: GameObject \"{1}\" is missing.", Name, BTN_START));
        
        if (btnMoreGames)
        btnMoreGames.onClick.AddListener(() => {
            this.onBtnMoreGames_Click();} );
        else
            Debug.LogWarning(string.Format("Module {0}: GameObject \"{1}\" is missing.", Name, BTN_MOREGAMES));
        
        if (btnExit)
        btnExit.onClick.AddListener(() => {
            this.onBtnExit_Click();} );
        else
            Debug.LogWarning(string.Format("Module {0}: GameObject \"{1}\" is missing.", Name, BTN_EXIT));
        
        return result;
    }


    public void BtnBack_Click ()
    {
        onBtnBack_Click ();
    }
    /// <summary>
    /// Escape is polled every frame; Unity also reports the Android back key as Escape.
    /// </summary>
    void Update()
    {
        if (Input.GetKeyDown (KeyCode.Escape))
            onBtnBack_Click ();
    }
}

#endregion
