/*
 * The slot machine's scene, built as the editor would fill it: the Dock and its modules, the sound
 * manager with its toggles, the popup system with its prefabs, the lobby, loading and roulette
 * screens with their buttons and lamp groups, the top panel, the config panel and the shop prefab.
 */
using System.Linq;
using DockStation;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
	public static class SlotsScene
	{
		public static void Build()
		{
			new GameObject("Dock").AddComponent<Dock>();
			var menu = Kit.Module<MMenu>();
			var switcher = Kit.Module<MScreensSwitcher>();
			Kit.Module<MAdController>();
			var lighting = Kit.Module<MLighting>();
			var effector = Kit.Module<MVisualEffector>();
			Kit.Module<MExperience>();
			var slots = Kit.Module<MGame_Slots>();
			Kit.Module<MMoreGames>().account = "Example Studio";
			Kit.Module<MSimple>();

			Effect<MVisualEffector_ERotate>(effector, "launch", "rotateAxis", new Vector3(0, 1, 0), "showType", 2, "timeCount", 2f, "timeOneCycle", 0.4f, "timePause", 0.1f);
			Effect<MVisualEffector_EPuls>(effector, "win", "curveSize", Kit.Curve(0, 1, 0.5f, 1.15f, 1, 1), "timeOneCycle", 0.6f, "timePause", 0.2f);
			// The red line waits at width 0; while shown it pulses between full width (zeroSize) and 0.7 of it.
			Effect<MVisualEffector_EPuls>(effector, "redline_show", "curveSize", Kit.Curve(0, 0, 0.5f, 0.3f, 1, 0), "zeroSize", Vector3.one, "timeOneCycle", 0.8f);
			Effect<MVisualEffector_EPuls>(effector, "redline_hide", "curveSize", Kit.Curve(0, 1, 1, 0), "showType", 2, "timeCount", 1f, "timeOneCycle", 0.3f);

			var sound = Kit.Add<SoundManager>(new GameObject("SoundManager"));
			sound.asMusic = Kit.Add<AudioSource>(Kit.Node("Music", sound.transform, false));
			foreach (var f in typeof(SoundManager).GetFields().Where(f => f.FieldType == typeof(AudioClip)))
				f.SetValue(sound, AudioClip.Create(f.Name, 44100, 1, 44100, false));

			var prefabs = new GameObject("Prefabs");
			prefabs.SetActive(false);
			var popups = Kit.Add<PopupSystem>(new GameObject("PopupSystem"));
			popups.psCashFlow = Kit.Add<ParticleSystem>(Kit.Node("CashFlow", popups.transform, false));
			popups.prefFlowingText = Flowing(prefabs, "FlowingText");
			popups.prefFlowingTextSpins = Flowing(prefabs, "FlowingSpins");
			popups.pref5OfKind = Popup(prefabs, "Popup5OfKind", "FIVE OF A KIND");
			popups.prefBigWin = Popup(prefabs, "PopupBigWin", "BIG WIN");
			popups.prefScater = Popup(prefabs, "PopupScatter", "FREE SPINS", "Value");
			popups.prefBonus = Popup(prefabs, "PopupBonus", "BONUS", "Value", "Value2");

			var shopNode = Kit.Node("Shop", prefabs.transform);
			var shop = Kit.Add<Shop>(shopNode);
			var noConnection = Kit.Label(shopNode.transform, "NoConnection", "No connection").gameObject;
			var offer = Kit.Node("AdOffer", shopNode.transform);
			Kit.Label(offer.transform, "ShopOffer", "Watch a video: +250");
			Kit.Btn(offer.transform, "BtnShowAD", shop.BtnShowAD_Click);
			Kit.Btn(shopNode.transform, "BtnShopOk", shop.BtnOk_Click);
			shop.pnlShow = new[] { noConnection, offer };
			slots.prefShop = shop;

			var canvas = Kit.Node("Canvas", null).transform;
			var lobby = Kit.Screen(canvas, 0);
			var loading = Kit.Screen(canvas, 1);
			var roulScreen = Kit.Screen(canvas, 2);
			slots.screenLobby = lobby.gameObject;
			slots.screenLoad = loading.gameObject;
			slots.screenRoulete = roulScreen.gameObject;
			object parameters = Kit.Get(slots, "parameters");

			// Lobby
			MovingLamp(lobby, "LMovingLight 0", new Vector2(-200, 150), new Vector2(200, 150), new Vector2(200, -150));
			MovingLamp(lobby, "LMovingLight 1", new Vector2(200, -150), new Vector2(-200, -150), new Vector2(-200, 150));
			Kit.Set(parameters, "btnLaunchGame", new[]
			{
				Kit.Btn(lobby, "BtnGameset 0", () => slots.BtnChoiseGameinLobby_Click(0)).gameObject,
				Kit.Btn(lobby, "BtnGameset 1", () => slots.BtnChoiseGameinLobby_Click(1)).gameObject
			});
			slots.imgBonusBar = Kit.Picture(lobby, "BonusBar");
			var bonusWait = Kit.Label(lobby, "BonusWait", "Next bonus soon").gameObject;
			slots.txtBonusLastTime = Kit.Label(bonusWait.transform, "BonusTime");
			var bonusReady = Kit.Node("BonusReady", lobby);
			slots.btnGetBonus = Kit.Btn(bonusReady.transform, "BtnBonus", slots.PickUpBonus);
			slots.goBonus = new[] { bonusWait, bonusReady };
			slots.tsmBonusInfo = Kit.Node("BonusInfo", lobby).transform;
			slots.sBtnGetBonusImg = new[] { Kit.Art("bonus", 120, 60), Kit.Art("mega bonus", 160, 80) };
			Kit.Set(parameters, "txtCurrentLevel", Kit.Label(lobby, "Level"));
			Kit.Set(parameters, "imgExpBar", Kit.Picture(lobby, "ExpBar"));
			Kit.Set(parameters, "txtExperienceValue", Kit.Label(lobby, "Experience"));
			Kit.Tagged(Kit.Btn(lobby, "MM btnMoreGames", null).gameObject, "MMenu");
			Kit.Tagged(Kit.Btn(lobby, "MM btnExit", null).gameObject, "MMenu");

			// Loading
			Kit.Label(loading, "LoadingText", "Loading...");
			for (int i = 0; i < 6; i++)
			{
				var lamp = Kit.Node("LLoadingLight " + i, loading);
				Kit.Add<ParticleSystem>(Kit.Node("Particles", lamp.transform, false));
				Player.Call(Kit.Add<MLighting_Flashlight_ParticleSystem>(lamp), "SetStartColor");
			}
			Kit.Set(parameters, "loadingLightGroupName", "LLoadingLight");
			Kit.Set(parameters, "loadingLightProgrammID", "lp_Loading");

			// Roulette
			var roulette = (MGame_Slots.Roulette)Kit.Get(slots, "roulette");
			roulette.imgRouletteBack = Kit.Picture(roulScreen, "RouletteBack");
			var wheels = Kit.Node("Wheels", roulScreen).transform;
			roulette.wheels = Enumerable.Range(0, 5).Select(i =>
			{
				var start = (RectTransform)Kit.Node("Wheel " + i, wheels).transform;
				start.anchoredPosition = new Vector2((i - 2) * 110, -110);
				return new MGame_Slots.Roulette.Wheel { startPosition = start };
			}).ToArray();
			roulette.imgRouletteSticks = Kit.Picture(roulScreen, "Sticks");
			roulette.tz = (RectTransform)Kit.Node("Cell", roulScreen).transform;
			roulette.tz.sizeDelta = new Vector2(100, 100);
			roulette.spaceBetween = 10;
			roulette.firstActiveIndex = 1;
			roulette.countActiveCells = 3;
			roulette.countCellsInRow = 5;
			roulette.timeIncrese = roulette.timeSpin = roulette.timeDecrese = 1;
			roulette.speedMax = 60;
			roulette.speedMin = 3;
			roulette.speedIncrese = Kit.Curve(0, 0, 1, 1);
			roulette.speedDecrese = Kit.Curve(0, 0, 1, 1);
			roulette.betType = MGame_Slots.Roulette.BetType.BetPerLine;
			roulette.prefBadge = Kit.Picture(prefabs.transform, "Badge").rectTransform;
			roulette.prefDrawingLine = Kit.Node("DrawingLine", prefabs.transform);
			roulette.prefDrawingLine.AddComponent<LineRenderer>();
			roulette.btnSpin = Kit.Btn(roulScreen, "BtnSpin", slots.TryBtnSpinRoulette_Click);
			roulette.sBtnSpin = new[] { Kit.Art("spin", 160, 80), Kit.Art("autospin", 160, 80) };
			roulette.tsmRouletteFX = Kit.Node("RouletteFX", roulScreen).transform;
			roulette.tsmFreeSpinsFX = Kit.Node("FreeSpinsFX", roulScreen).transform;
			Kit.Btn(roulScreen, "BtnBet", slots.btnNextBet_Click);
			Kit.Btn(roulScreen, "BtnLines", slots.IncreaseLines);
			slots.txtBetOut = Kit.Label(roulScreen, "Bet");
			slots.txtTotalBetOut = Kit.Label(roulScreen, "TotalBet");
			slots.txtLines = Kit.Label(roulScreen, "Lines");
			slots.txtWin = Kit.Label(roulScreen, "Win");
			Kit.Set(parameters, "tsmRedWinLine", Kit.Picture(roulScreen, "RedWinLine").transform);
			for (int i = 0; i < 12; i++)
				Kit.Add<MLighting_Flashlight_Image>(Kit.Node("LRouletteLight " + i, roulScreen));

			// Top panel and config panel
			var top = Kit.Node("TopPanel", canvas).transform;
			slots.txtMoneyOut = new[] { Kit.Label(top, "Money") };
			Kit.Set(parameters, "btnLobby", Kit.Btn(top, "BtnLobby", menu.BtnBack_Click).image);
			Kit.Btn(top, "BtnShop", slots.BtnShop_Click);
			Kit.Btn(top, "BtnConfig", slots.BtnConfig_Click);
			var config = Kit.Node("Config", canvas);
			slots.pnlConfig = config;
			sound.tglMusicEnable = Kit.Switch(config.transform, "ToggleMusic", sound.SetEnable_Music);
			sound.tglSoundEnable = Kit.Switch(config.transform, "ToggleSound", sound.SetEnable_Sound);
			Kit.Btn(config.transform, "BtnConfigOk", slots.OnBtnBack_Click);

			Kit.Set(parameters, "goCameraFX", new GameObject("CameraFX"));
			Kit.Set(parameters, "launchGamesetAnimationEffect", "launch");
			Kit.Set(parameters, "winCollectionsAnimationEffect", "win");
			Kit.Set(parameters, "redWinLineShowAnimationEffect", "redline_show");
			Kit.Set(parameters, "redWinLineHideAnimationEffect", "redline_hide");

			// The editor's Reset and context menu fill the modules' references from the scene.
			Player.Call(menu, "Reset");
			Player.Call(switcher, "Reset");
			Player.Call(lighting, "Reset");
			Player.Call(lighting, "findElementsByName");
		}

		/// <summary>A template effect on the effector's object, with its settings as name and value pairs.</summary>
		static void Effect<T>(MVisualEffector effector, string id, params object[] settings) where T : MVisualEffector_Effect
		{
			T effect = Kit.Add<T>(effector.gameObject);
			effect.idSetting = id;
			for (int i = 0; i < settings.Length; i += 2)
				Kit.Set(effect, (string)settings[i], settings[i + 1]);
		}

		static void MovingLamp(Transform parent, string name, params Vector2[] points)
		{
			var node = Kit.Node(name, parent);
			var light = Kit.Picture(node.transform, "Light");
			var lamp = Kit.Add<MLighting_Flashlight_Moving>(node);
			Kit.Set(lamp, "movingObj", light.transform);
			Kit.Set(lamp, "point", points.ToList());
			Kit.Set(lamp, "moveSpeed", 200f);
			Kit.Set(lamp, "timeBreak", 0.5f);
			Player.Call(lamp, "DoCreateFromPointsToObjPoints");
		}

		static FlowingText Flowing(GameObject prefabs, string name)
		{
			var text = Kit.Add<FlowingText>(Kit.Node(name, prefabs.transform));
			text.curvUp = Kit.Curve(0, 0, 1, 1);
			text.curvHide = Kit.Curve(0, 1, 1, 0);
			return text;
		}

		static PulsShow Popup(GameObject prefabs, string name, string title, params string[] values)
		{
			var node = Kit.Node(name, prefabs.transform);
			Kit.Add<Image>(node);
			Kit.Label(node.transform, "Title", title);
			var popup = Kit.Add<PulsShow>(node);
			popup.curveUp = Kit.Curve(0, 0, 1, 1);
			popup.timeShow = 0.5f;
			popup.timeStay = 1.5f;
			popup.timeHide = 1;
			if (values.Length > 0) popup.txtValue = Kit.Label(node.transform, values[0]);
			if (values.Length > 1) popup.txtValue_2 = Kit.Label(node.transform, values[1]);
			return popup;
		}
	}
}
