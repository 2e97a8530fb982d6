/*
 * Checks the Dock and the menu modules by building each scene in the setup lambda of a Play,
 * driving it with play.Do commands, Player.Frame and direct calls, and reading the results from
 * play.Log, Find and the statically imported Module<T>. MenuScene is the shared setup for the menu
 * tests. The two helper modules give the Dock a user of optional modules and a subclass that its
 * exact-type lookups must not mistake for MSimple.
 */
using System.Linq;
using DockStation;
using Example;
using UnityEngine;
using Xunit;
using static Tests.Play;

namespace Tests
{
	/// <summary>A module that counts on one module being aboard and may use two others.</summary>
	class MWithOptions : Module
	{
		/// <summary>
		/// Once base.Awake has run, adds MSimple and MMenu to lstOptionalModuls; the tests expect
		/// the module to initialize without MMenu.
		/// </summary>
		protected override void Awake()
		{
			base.Awake();
			lstOptionalModuls.Add(typeof(MSimple));
			lstOptionalModuls.Add(typeof(MMenu));
		}
		public bool Has<T>() { T found; return optionalModule(out found); }
	}

	/// <summary>Not an MSimple for the Dock, whose lookups compare exact types.</summary>
	class MSimpleKind : MSimple { }

	public class DockTests
	{
		[Fact]
		public void Dock_initializes_then_launches_modules_and_fails_the_one_missing_a_required_module()
		{
			using (var play = new Play(() =>
			{
				new GameObject("Dock").AddComponent<Dock>();
				Kit.Module<MMoreGames>();
				Kit.Module<MInputManager>();
				Kit.Module<MSimple>();
				// A second Dock added after the modules is expected to be gone by the end, leaving
				// only the first.
				new GameObject("Dock 2").AddComponent<Dock>();
			}))
			{
				// MMoreGames needs MMenu, which is never added, so it is expected to warn and then
				// fail while the other two complete.
				Assert.Contains("Warning: Module MMoreGames: Required module \"MMenu\" is missing in DockStation.", play.Log);
				Assert.Contains("Error: Module MMoreGames: Initialization Failed.", play.Log);
				Assert.Contains("Log: Module MInputManager: Initialization Completed!", play.Log);
				Assert.Contains("Log: Module MSimple: Initialization Completed!", play.Log);
				int initialized = play.Log.FindIndex(l => l.StartsWith("Log: DockStation: Modules initialazed."));
				Assert.True(initialized < play.Log.FindIndex(l => l.StartsWith("Log: DockStation: Modules launched.")));
				Assert.Equal("MInputManager", Module<MInputManager>().name);
				Assert.Null(Module<MMenu>());
				Assert.False(Find("Dock 2"));
				Assert.True(Find("Dock"));
			}
		}

		[Fact]
		public void Modules_that_register_after_the_dock_started_are_initialized_next_frame_and_replace_destroyed_ones()
		{
			using (new Play(() =>
			{
				new GameObject("Dock").AddComponent<Dock>();
				Kit.Module<MSimple>();
			}))
			{
				// The new MSimple is returned at once, but MWithOptions, registered after the Dock
				// started, sees it only after the next frame.
				Object.Destroy(Module<MSimple>().gameObject);
				Player.Frame();
				var simple = Kit.Module<MSimple>();
				var late = Kit.Module<MWithOptions>();
				Assert.Same(simple, Module<MSimple>());
				Player.Frame();
				Assert.True(late.Has<MSimple>());
			}
		}

		[Fact]
		public void Optional_modules_never_fail_initialization_and_lookups_take_exact_types()
		{
			MWithOptions module = null;
			using (new Play(() =>
			{
				new GameObject("Dock").AddComponent<Dock>();
				// Module<MSimple> gives the later, real MSimple, while CheckModuleOnBoard counts
				// MSimpleKind under its own type.
				Kit.Module<MSimpleKind>();
				module = Kit.Module<MWithOptions>();
				Kit.Module<MSimple>();
			}))
			{
				Assert.Equal("MSimple", Module<MSimple>().name);
				Assert.True(Dock.CheckModuleOnBoard(typeof(MSimpleKind)));
				Assert.False(Dock.CheckModuleOnBoard(typeof(MMenu)));
				Assert.True(module.Has<MSimple>());
				Assert.False(module.Has<MMenu>());
			}
		}

		/// <summary>
		/// Screens are made in the order given, not sorted, and Player.Call then runs the menu's
		/// Reset by name.
		/// </summary>
		static void MenuScene(params int[] screens)
		{
			new GameObject("Dock").AddComponent<Dock>();
			var menu = Kit.Module<MMenu>();
			Kit.Module<MScreensSwitcher>();
			var canvas = Kit.Node("Canvas", null).transform;
			foreach (int n in screens) Kit.Screen(canvas, n);
			foreach (string name in new[] { "MM btnStart", "MM btnExit" }) Kit.Tagged(Kit.Btn(canvas, name, null).gameObject, "MMenu");
			Player.Call(menu, "Reset");
		}

		[Fact]
		public void Menu_start_goes_to_screen_one_back_steps_down_and_quits_at_screen_zero()
		{
			using (var play = new Play(() => MenuScene(0, 1, 2)))
			{
				// Start moves from screen 0 to 1 and hides the others; Escape steps back to 0
				// without quitting, and going back from 0 asks to quit.
				play.Do("click MM btnStart");
				Assert.Equal("Screen 1", play.Screen);
				Assert.False(Find("Screen 0"));
				Assert.False(Find("Screen 2"));
				play.Do("key Escape");
				Assert.Equal("Screen 0", play.Screen);
				Assert.False(Player.QuitRequested);
				Module<MMenu>().BtnBack_Click();
				Assert.True(Player.QuitRequested);
			}
			using (var play = new Play(() => MenuScene(0, 1)))
			{
				play.Do("click MM btnExit");
				Assert.True(Player.QuitRequested);
			}
			using (var play = new Play(() => MenuScene(0)))
			{
				// With only screen 0, start still moves to index 1, so onScreen_Change receives
				// index 1 with a null object.
				var shown = new MScreensSwitcher.ScreenSet(Find("Screen 0"), 0);
				Module<MScreensSwitcher>().onScreen_Change += s => shown = s;
				play.Do("click MM btnStart");
				Assert.Equal(1, shown.index);
				Assert.Null(shown.gameObject);
			}
		}

		[Fact]
		public void Screens_are_collected_by_their_number_and_a_gap_stays_empty()
		{
			using (var play = new Play(() => MenuScene(2, 0)))
			{
				var switcher = Module<MScreensSwitcher>();
				// Made as 2 then 0, the screens land at their own indexes, leaving { Screen 0,
				// null, Screen 2 }; Escape from 2 reaches the empty index 1, so no screen shows.
				Assert.Equal(new[] { "Screen 0", null, "Screen 2" }, switcher.goScreen.Select(s => s ? s.name : null));
				switcher.SetScreen(2);
				play.Do("key Escape");
				Assert.Equal("none", play.Screen);
				Assert.False(Find("Screen 0"));
				Assert.False(Find("Screen 2"));
			}
		}

		[Fact]
		public void More_games_sends_an_event_and_opens_the_market_page_of_the_account()
		{
			using (var play = Slots())
			{
				play.Do("wait 7", "click MM btnMoreGames");
				// Both lines come through the log, since the OpenURL stub only logs the address.
				Assert.Contains("Log: Analytics.CustomEvent: MoreGames_Click {}", play.Log);
				Assert.Contains("Log: Application.OpenURL: https://play.google.com/store/apps/developer?id=Example+Studio", play.Log);
			}
		}

		[Fact]
		public void Reset_and_context_menus_fill_the_scene_references_as_the_editor_does()
		{
			// Built without a Play, so the finally calls Player.Quit itself, even when an
			// assertion throws.
			SlotsScene.Build();
			try
			{
				var menu = Object.FindObjectOfType<MMenu>();
				Assert.Null(menu.btnStart);
				Assert.Equal("MM btnMoreGames", menu.btnMoreGames.name);
				Assert.Equal("MM btnExit", menu.btnExit.name);
				Assert.Equal(new[] { "Screen 0", "Screen 1", "Screen 2" }, Object.FindObjectOfType<MScreensSwitcher>().goScreen.Select(s => s.name));
				var groups = Object.FindObjectOfType<MLighting>().lightingGroup.ToDictionary(g => g.groupName, g => g.elements.Select(e => e.name).ToArray());
				Assert.Equal(new[] { "LLoadingLight", "LMovingLight", "LRouletteLight" }, groups.Keys.OrderBy(k => k));
				Assert.Equal(Enumerable.Range(0, 12).Select(i => "LRouletteLight " + i), groups["LRouletteLight"]);
				Assert.Equal(Enumerable.Range(0, 6).Select(i => "LLoadingLight " + i), groups["LLoadingLight"]);
				Assert.Equal(3, Find("LMovingLight 0").GetComponentsInChildren<RectTransform>().Count(t => t.name == "point"));
			}
			finally
			{
				Player.Quit();
			}
		}
	}
}
