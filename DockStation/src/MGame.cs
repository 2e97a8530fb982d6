/*
 * Base for game modules that sit on a menu with switched screens. It requires MMenu,
 * MScreensSwitcher and MAdController, hands every screen change of the switcher to ScreenSwiched
 * and the menu's Back to BtnBack_Click, turns off the switcher's default Back so the game decides
 * where Back leads, and shows screen 0 at launch.
 */
using UnityEngine;

public class MGame : DockStation.Module
{
	/// <summary>
	/// Экран с самой игрой
	/// </summary>
	[SerializeField]
	public GameObject screenGame;

	protected override void Awake()
	{
		base.Awake();
		lstRequiredModuls.Add(typeof(MMenu));
		lstRequiredModuls.Add(typeof(MScreensSwitcher));
		lstRequiredModuls.Add(typeof(MAdController));
	}

	protected override bool Initialization()
	{
		bool init = base.Initialization();
		if (init)
		{
			requiredModule<MScreensSwitcher>().onScreen_Change += ScreenSwiched;
			requiredModule<MMenu>().onBtnBack_Click += BtnBack_Click;
		}
		return init;
	}

	public override void LaunchModule()
	{
		requiredModule<MScreensSwitcher>().isDefaultBehavior_OnBack = false;
		requiredModule<MScreensSwitcher>().SetScreen(0);
	}

	/// <summary>
	/// Экран переключён
	/// </summary>
	protected virtual void ScreenSwiched(MScreensSwitcher.ScreenSet screen)
	{
	}

	/// <summary>
	/// Нажата кнопка "Назад"
	/// </summary>
	protected virtual void BtnBack_Click()
	{
	}
}
