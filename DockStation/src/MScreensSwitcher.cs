/*
 * Shows one screen object at a time and changes which one in response to Start, Back and Exit
 * clicks from a required MMenu module. During Dock initialization it collects tagged objects named
 * "Screen N" into an array indexed by N. It then subscribes its click handlers through the
 * isDefaultBehavior properties. SetScreen hides every screen, activates the one at the chosen
 * index and raises onScreen_Change with that object and index. Back steps one index down, and at
 * index zero it quits the application.
 */
using UnityEngine;

public class MScreensSwitcher : DockStation.Module
{
	public delegate void MScreensSwitcherScreenChangeEventHandler(ScreenSet screen);
	/// <summary>
	/// Raised at the end of every index-based switch; subscribers get the object in that slot,
	/// which is null if that slot was never filled.
	/// </summary>
	public event MScreensSwitcherScreenChangeEventHandler onScreen_Change;
	/// <summary>
	/// Slot N holds the object named "Screen N"; gaps in the numbering stay null.
	/// </summary>
	public GameObject[] goScreen;

	private bool isDefaultBehavior_OnStart_ = false;
	private bool isDefaultBehavior_OnBack_ = false;
	private bool isDefaultBehavior_OnExit_ = false;
	int currentScreenIndex = 0;
	static MScreensSwitcher inst;

	public bool isDefaultBehavior_OnStart
	{
		get { return isDefaultBehavior_OnStart_; }
		// Must only be set after base Initialization has resolved MMenu, because requiredModule
		// searches only resolved instances and returns null before that.
		set {
			// Subscriptions change only on a real transition, so setting true twice never adds the
			// handler twice and setting false twice never removes it twice.
			if (!isDefaultBehavior_OnStart_ && value)
			{ // Подключить обработку нажатий
				requiredModule<MMenu>().onBtnStart_Click += MenuBtnStart_Click;
			}
			if (isDefaultBehavior_OnStart_ && !value)
			{ // Отключить обработку нажатий
				requiredModule<MMenu>().onBtnStart_Click -= MenuBtnStart_Click;
			}
			isDefaultBehavior_OnStart_ = value;
		}
	}
	public bool isDefaultBehavior_OnBack
	{
		get { return isDefaultBehavior_OnBack_; }
		set
		{
			if (!isDefaultBehavior_OnBack_ && value)
			{ // Подключить обработку нажатий
				requiredModule<MMenu>().onBtnBack_Click += MenuBtnBack_Click;
			}
			if (isDefaultBehavior_OnBack_ && !value)
			{ // Отключить обработку нажатий
				requiredModule<MMenu>().onBtnBack_Click -= MenuBtnBack_Click;
			}
			isDefaultBehavior_OnBack_ = value;
		}
	}
	public bool isDefaultBehavior_OnExit
	{
		get { return isDefaultBehavior_OnExit_; }
		set
		{
			if (!isDefaultBehavior_OnExit_ && value)
				{ // Подключить обработку нажатий
					requiredModule<MMenu>().onBtnExit_Click += MenuBtnExit_Click;
				}
				if (isDefaultBehavior_OnExit_ && !value)
				{ // Отключить обработку нажатий
					requiredModule<MMenu>().onBtnExit_Click -= MenuBtnExit_Click;
				}
				isDefaultBehavior_OnExit_ = value;
			}
		}

	/// <summary>
	/// Количество подключенных Screens
	/// </summary>
	public int getScreensCount
	{
		get { return goScreen.Length; }
	}

	/// <summary>
	/// The current screen.
	/// </summary>
	public GameObject currentScreen
	{
		get { return goScreen[currentScreenIndex]; }
	}

	protected override void Awake()
	{
		base.Awake();
		// Declaring MMenu as required makes base Initialization fail when no MMenu is registered,
		// and lets requiredModule return it.
		lstRequiredModuls.Add(typeof(MMenu));
	}

	public struct ScreenSet
	{
		public GameObject gameObject;
		public int index;
		public ScreenSet(GameObject gameObject, int index)
		{
			this.gameObject = gameObject;
			this.index = index;
		}
	}
	#region Reset in Editor
	public void Reset()
	{
		if (goScreen == null) goScreen = new GameObject[0];
		// Editor-side variant of the runtime scan; it only fills empty slots, so screens assigned
		// by hand are kept.
		GameObject[] tmp = GameObject.FindGameObjectsWithTag(GetType().Name);
		foreach (GameObject item in tmp)
		{
			string[] str = item.name.Split(' ');
			if(str[0] == "Screen")
			{
				// Example: an object named "Screen 3" grows a two-slot array to four slots and
				// lands at index 3.
				int number = int.Parse(str[1]);
				if (goScreen.Length < number+1) System.Array.Resize(ref goScreen, number + 1);
				if (goScreen[number] == null)
				{
					goScreen[number] = item;
					Debug.Log(string.Format("Module {0}: Screen \"{1}\" attached", Name, item.name));
				}
			}
		}
	}
	#endregion
	protected override bool Initialization()
	{
		bool init = base.Initialization();
		// Default click handling is wired only when the required modules were found, but the
		// screen scan below runs either way and overwrites filled slots.
		if (init)
		{
			isDefaultBehavior_OnStart = true;
			isDefaultBehavior_OnBack = true;
			isDefaultBehavior_OnExit = true;
		}
		GameObject[] tmp = GameObject.FindGameObjectsWithTag(Name);
		foreach (GameObject item in tmp)
		{
			string[] str = item.name.Split(' ');
			if(str[0] == "Screen")
			{
				int number = int.Parse(str[1]);
				if (goScreen.Length < number+1) System.Array.Resize(ref goScreen, number + 1);
				goScreen[number] = item;
			}
		}
		if(goScreen.Length == 0)
		{
			Debug.LogWarning(string.Format("Module {0}: There is no screens for switching!", Name));
		}

		return init;
	}

	
	/// <summary>
	/// Start button has been clicked. Switch screen to index 1
	/// </summary>
	public void MenuBtnStart_Click()
	{
		SetScreen(1);
	}
	/// <summary>
	/// Back button has been clicked. Switch to the previous screen, or exit from the first one
	/// </summary>
	public void MenuBtnBack_Click()
	{
		// The index is decremented before SetScreen reads it, so from index 2 the switch goes to
		// 1, while from index 0 the Exit handler quits.
		if (currentScreenIndex > 0)
			SetScreen(currentScreenIndex -= 1);
		else if (currentScreenIndex == 0)
			MenuBtnExit_Click();
	}
	/// <summary>
	/// Exit button has been clicked. Close the game
	/// </summary>
	public void MenuBtnExit_Click()
	{
		Application.Quit();
	}

	/// <summary>
	/// Set screen by object, not index
	/// </summary>
	/// <param name="screen"></param>
	public void SetScreen(GameObject screen)
	{
		// Matches by reference and switches to the first slot holding that object; an object that
		// is not in the array changes nothing.
		for (int i = 0; i < goScreen.Length; i++)
		{
			if (goScreen[i] == screen)
			{
				SetScreen(i);
				return;
			}
		}
	}

	/// <summary>
	/// Set screen by index
	/// </summary>
	public void SetScreen(int number)
	{
		// The index is recorded first, so currentScreen and the Back handler use it even when that
		// slot has no object.
		currentScreenIndex = number;
		// Every screen is hidden first, so at most one remains active after the call.
		foreach (var i in goScreen)
		{
			if(i != null)
				i.SetActive(false);
		}
		if (goScreen.Length > number && goScreen[number] != null)
			goScreen[number].SetActive(true);

		if (onScreen_Change != null) 
			onScreen_Change(new ScreenSet(goScreen.Length > number ? goScreen[number] : null, number));
	}
}
