/*
 * Tests the slots example from the lobby to the roulette. The checks cover the bonus timer built
 * from saved prefs, choosing a game set, spins and autospin, the shop and config windows, saving
 * on quit, bet cycling and win payouts. `InRoulette` walks a fresh scene to the roulette screen.
 * `TheRoulette` reaches the module's roulette object so tests can watch spin state and wheels.
 * `Arrange` places pictures on the visible cells and triggers the win calculation directly. The
 * last tests call static rules, experience and formatting without playing.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Tests.Play;
using Roulette = MGame_Slots.Roulette;

namespace Tests
{
	public class SlotsTests
	{
		/// <summary>
		/// Resource prefix for badge sprites, followed by a game set's folder name.
		/// </summary>
		const string Badges = "MGame_Slots/badge sprites/";

		/// <summary>
		/// Reads the module's "roulette" field through `Kit.Get` by name, so a rename of that field
		/// breaks every roulette test.
		/// </summary>
		static Roulette TheRoulette() { return (Roulette)Example.Kit.Get(Module<MGame_Slots>(), "roulette"); }

		/// <summary>
		/// The lobby shows after the 7 s load, and the game set button then needs 4.5 s to reach
		/// the roulette. Prefs are written before the scene builds.
		/// </summary>
		static Play InRoulette(int gameset = 0, Action prefs = null)
		{
			var play = Slots(prefs);
			play.Do("wait 7", "click BtnGameset " + gameset, "wait 4.5");
			Assert.Equal("Screen 2", play.Screen);
			return play;
		}

		[Fact]
		public void The_lobby_loads_with_the_players_money_and_level_and_the_bonus_is_picked_up()
		{
			using (var play = Slots())
			{
				Assert.Equal("Screen 1", play.Screen);
				play.Do("wait 7");
				Assert.Equal("Screen 0", play.Screen);
				// Starting money is 1000, shown with dots as thousands separators.
				Assert.Equal("1.000", play.Text("Money"));
				Assert.Equal("<size=35>1</size> УРОВЕНЬ", play.Text("Level"));
				Assert.False(Find("BonusWait"));
				Assert.Null(play.Text("BonusTime"));
				// Collecting the bonus adds 50 (1000 to 1050) and floats a "+50" text.
				play.Do("click BtnBonus");
				Assert.Equal("1.050", play.Text("Money"));
				Assert.Equal("+50", play.Text("FlowingText(Clone)"));
				play.Do("wait 1");
				Assert.True(Find("BonusWait"));
				Assert.False(Find("BonusReady"));
				// After collecting, the wait starts at about four hours and counts down.
				Assert.StartsWith("03:59:5", play.Text("BonusTime"));
			}
		}

		[Fact]
		public void The_bonus_fills_in_five_steps_over_four_hours_and_the_fifth_gives_more()
		{
			using (var play = Slots(() =>
			{
				// Withdrawn 2 h ago at step 1, the bar fills 0.3 and about 1:59:5x is left.
				PlayerPrefs.SetString("dtLastWithdrawing", DateTime.Now.AddHours(-2).ToString());
				PlayerPrefs.SetInt("lastGetheredBonusStep", 1);
			}))
			{
				play.Do("wait 7");
				Assert.False(Find("BonusReady"));
				Assert.Equal(0.3f, Find("BonusBar").GetComponent<Image>().fillAmount, 2);
				Assert.StartsWith("01:59:5", play.Text("BonusTime"));
			}
			using (var play = Slots(() =>
			{
				// Withdrawn 5 h ago at step 4, the bar is full and the button shows the mega
				// bonus. It pays 150 instead of 50.
				PlayerPrefs.SetString("dtLastWithdrawing", DateTime.Now.AddHours(-5).ToString());
				PlayerPrefs.SetInt("lastGetheredBonusStep", 4);
			}))
			{
				play.Do("wait 7");
				Assert.Equal(1f, Find("BonusBar").GetComponent<Image>().fillAmount);
				Assert.Equal("mega bonus", Find("BtnBonus").GetComponent<Image>().sprite.name);
				play.Do("click BtnBonus");
				Assert.Equal("+150", play.Text("FlowingText(Clone)"));
				Assert.Equal("1.150", play.Text("Money"));
			}
			// Checked after disposal, so the reset step must have been saved on quit. The -1
			// default shows a missing key.
			Assert.Equal(0, PlayerPrefs.GetInt("lastGetheredBonusStep", -1));
		}

		[Fact]
		public void Choosing_a_game_set_plays_its_button_effect_then_loads_the_roulette_with_that_sets_pictures()
		{
			using (var play = Slots())
			{
				play.Do("wait 7", "click BtnGameset 1");
				// The rotate effect is attached on click, while the lobby stays up for about 1.1
				// s, then the loading screen shows, then the roulette.
				Assert.NotNull(Find("BtnGameset 1").GetComponent<MVisualEffector_ERotate>());
				Assert.Equal("Screen 0", play.Screen);
				play.Do("wait 1.1");
				Assert.Equal("Screen 1", play.Screen);
				play.Do("wait 3.1");
				Assert.Equal("Screen 2", play.Screen);
				Assert.True(Find("BtnLobby"));
				var sprites = Resources.LoadAll<Sprite>(Badges + "fruit shoot");
				// The back image and every badge sprite come from the chosen set's folder.
				Assert.Same(Resources.Load<Sprite>(Badges + "fruit shoot/back"), Find("RouletteBack").GetComponent<Image>().sprite);
				var roulette = TheRoulette();
				Assert.All(roulette.wheels.SelectMany(w => w.lstBadges), b => Assert.Contains(b.img.sprite, sprites));
				// Default bet 5 on 9 lines gives a total bet of 45.
				Assert.Equal(("5", "45", "9", "0"), (play.Text("Bet"), play.Text("TotalBet"), play.Text("Lines"), play.Text("Win")));
			}
		}

		[Fact]
		public void A_spin_takes_the_bet_stops_the_wheels_and_pays_the_win_and_experience()
		{
			using (var play = InRoulette())
			{
				play.Do("click BtnSpin");
				// A spin takes the 45 total bet at once: 1000 - 45 = 955.
				Assert.Equal(955, play.Money);
				var roulette = TheRoulette();
				Assert.True(roulette.isSpin);
				play.WaitFor(() => !roulette.isSpin, 120);
				Assert.All(roulette.wheels, w => Assert.Equal(Roulette.Wheel.WheelState.stop, w.state));
				Assert.Equal(955 + int.Parse(play.Text("Win").Replace(".", "")), play.Money);
				// Experience grows by the 45 total bet.
				Assert.Equal(45, Module<MExperience>().GetFullExp());
			}
		}

		[Fact]
		public void Holding_spin_starts_autospin_which_goes_on_until_spin_is_clicked_during_a_spin()
		{
			using (var play = InRoulette())
			{
				var roulette = TheRoulette();
				// Holding spin for over 1 s turns on autospin and swaps the button sprite.
				play.Do("press BtnSpin", "wait 1.1", "release BtnSpin");
				Assert.True(roulette.autoSpinEnabled);
				Assert.Equal("autospin", Find("BtnSpin").GetComponent<Image>().sprite.name);
				play.WaitFor(() => !roulette.isSpin, 120);
				// Under autospin, the next spin starts within 3 s of the last one ending.
				play.WaitFor(() => roulette.isSpin, 3);
				// Clicking spin mid-spin ends autospin, so no new spin follows within 3 s of the
				// current one stopping.
				play.Do("click BtnSpin");
				Assert.False(roulette.autoSpinEnabled);
				play.WaitFor(() => !roulette.isSpin, 120);
				play.Do("wait 3");
				Assert.False(roulette.isSpin);

				play.Do("press BtnSpin", "wait 1.1", "release BtnSpin");
				play.WaitFor(() => !roulette.isSpin, 120);
				// Leaving for the lobby after an autospin has run must stop spinning without an
				// MLighting error in the log.
				play.Do("click BtnLobby", "wait 3");
				Assert.Equal("Screen 0", play.Screen);
				Assert.False(roulette.isSpin);
				Assert.DoesNotContain(play.Log, l => l.StartsWith("Error: Module MLighting"));
			}
		}

		[Fact]
		public void Too_little_money_opens_the_shop_whose_ad_pays_and_ok_or_back_close_it()
		{
			// With 10 money, below the 45 total bet, the spin is refused and the shop opens. Its
			// ad pays 250, giving 260.
			using (var play = InRoulette(0, () => PlayerPrefs.SetInt("money", 10)))
			{
				play.Do("click BtnSpin");
				Assert.Equal(10, play.Money);
				Assert.True(Find("Shop(Clone)"));
				play.Do("click BtnShowAD");
				Assert.Equal(260, play.Money);
				play.Do("wait 0.1");
				Assert.False(Find("Shop(Clone)"));

				play.Do("click BtnShop", "wait 0.1");
				// What the shop shows depends on the test machine's real network state.
				bool online = Application.internetReachability != NetworkReachability.NotReachable;
				Assert.Equal(online, (bool)Find("AdOffer"));
				Assert.Equal(!online, (bool)Find("NoConnection"));
				play.Do("click BtnShopOk", "wait 0.1");
				Assert.False(Find("Shop(Clone)"));
				// Escape closes the shop and the config window. On the roulette, Escape returns to
				// the lobby.
				play.Do("click BtnShop", "key Escape");
				Assert.False(Find("Shop(Clone)"));

				play.Do("click BtnConfig");
				Assert.True(Find("Config"));
				play.Do("key Escape");
				Assert.False(Find("Config"));
				play.Do("click BtnConfig", "click BtnConfigOk");
				Assert.False(Find("Config"));
				Assert.Equal("Screen 2", play.Screen);
				play.Do("key Escape");
				Assert.Equal("Screen 0", play.Screen);
				Assert.False(Find("BtnLobby"));
			}
		}

		[Fact]
		public void Money_experience_bonus_and_sound_are_saved_on_quit_and_restored_unless_cleared()
		{
			using (var play = Slots())
			{
				// Turning music off in config sets the music volume to 0.
				play.Do("wait 7", "click BtnBonus", "click BtnConfig", "value ToggleMusic 0");
				Assert.Equal(0, SoundManager.inst.asMusic.volume);
			}
			// keepPrefs keeps what the first run saved on quit.
			using (var play = Slots(null, true))
			{
				play.Do("wait 7");
				Assert.Equal("1.050", play.Text("Money"));
				Assert.True(Find("BonusWait"));
				Assert.False(SoundManager.inst.tglMusicEnable.isOn);
				Assert.True(SoundManager.inst.tglSoundEnable.isOn);
				Assert.Equal(0, SoundManager.inst.asMusic.volume);
				// With ClearData set, quitting leaves the prefs file as an empty JSON object,
				// checked after disposal.
				Module<MGame_Slots>().ClearData = true;
			}
			Assert.Equal("{}", File.ReadAllText(PlayerPrefs.FileName));
		}

		[Fact]
		public void Bets_cycle_up_to_the_levels_maximum_and_a_level_up_raises_it()
		{
			// At 96 experience on level 1, bets cycle 10, 25, 1, 2, 5, so 25 is the level's top
			// bet.
			using (var play = InRoulette(0, () => PlayerPrefs.SetInt("experience", 96)))
			{
				Assert.Equal(new[] { "10", "25", "1", "2", "5" }, Enumerable.Range(0, 5).Select(i => { play.Do("click BtnBet"); return play.Text("Bet"); }));
				play.Do("click BtnLines");
				// Lines go from 9 to 1, so the total bet is 5 × 1 = 5.
				Assert.Equal(("1", "5"), (play.Text("Lines"), play.Text("TotalBet")));
				// A bet click during a spin is ignored.
				play.Do("click BtnSpin", "click BtnBet");
				Assert.Equal("5", play.Text("Bet"));
				play.WaitFor(() => !TheRoulette().isSpin, 120);
				// The spin's 5 experience makes 101, which is level 2, where bets reach 50.
				Assert.Equal(2, Module<MExperience>().GetLevel());
				Assert.Equal(new[] { "10", "25", "50", "1" }, Enumerable.Range(0, 4).Select(i => { play.Do("click BtnBet"); return play.Text("Bet"); }));
			}
		}

		/// <summary>
		/// Puts pictures on the visible cells, rows from the bottom as "bottom | middle | top", and
		/// computes the win of a 10 bet on the middle and top lines.
		/// </summary>
		static void Arrange(Roulette roulette, string rows)
		{
			// Rows are split on '|' and cells on spaces, so cells[0] is the bottom row and
			// cells[y][x] is wheel x. Each row needs five names.
			string[][] cells = rows.Split('|').Select(r => r.Split(' ', StringSplitOptions.RemoveEmptyEntries)).ToArray();
			for (int y = 0; y < 3; y++)
				for (int x = 0; x < 5; x++)
				{
					// Visible cells start at firstActiveIndex on each wheel's badge list.
					var badge = roulette.wheels[x].lstBadges[roulette.firstActiveIndex + y];
					badge.img.sprite = Resources.Load<Sprite>(Badges + "drunky monkey/" + cells[y][x]);
					// The kind is the name before '_', so "simple_1" gives simple.
					badge.badgeType = (Roulette.BadgeType)Enum.Parse(typeof(Roulette.BadgeType), cells[y][x].Split('_')[0]);
				}
			// Two lines at bet 10 play the middle and top rows.
			roulette.SetLines(2);
			roulette.SetBet(10);
			roulette.CalculateWin();
		}

		/// <summary>
		/// As the top row, this pays nothing, as the first zero-win case below shows.
		/// </summary>
		const string Plain = "good_1 good_2 good_3 good_1 good_2";

		[Fact]
		public void The_red_line_widens_after_a_win_and_the_next_spin_hides_it()
		{
			using (var play = InRoulette())
			{
				var line = Find("RedWinLine").transform;
				Assert.Equal(0, line.localScale.x);
				// Three simple pictures on the middle line win. The line stays wider than 0.6
				// through 0.9 s, and the next spin collapses it to 0.
				Arrange(TheRoulette(), Plain + "| simple_1 simple_1 simple_1 simple_2 simple_3 |" + Plain);
				for (int i = 0; i < 3; i++)
				{
					play.Do("wait 0.3");
					Assert.True(line.localScale.x > 0.6f);
				}
				play.Do("click BtnSpin");
				Assert.Equal(0, line.localScale.x);
			}
		}

		[Fact]
		public void The_win_counts_lines_with_wilds_and_pays_bonus_big_win_five_of_a_kind_and_free_spins()
		{
			using (var play = InRoulette())
			{
				var roulette = TheRoulette();
				Arrange(roulette, Plain + "| simple_1 good_1 simple_1 good_2 simple_3 |" + Plain);
				// Results go to the shown win and straight into money, so money accumulates across
				// cases.
				Assert.Equal(("0", 1000), (play.Text("Win"), play.Money));
				Arrange(roulette, Plain + "| simple_1 simple_1 simple_1 simple_2 simple_3 |" + Plain);
				// Three simple at bet 10 pay 45, matching CalculateCollectionWin(10, 3, simple).
				Assert.Equal(("45", 1045), (play.Text("Win"), play.Money));
				// A leading wild joins two simple_2 into three of a kind, paying 45 again: 1045 +
				// 45 = 1090.
				Arrange(roulette, Plain + "| wild_1 simple_2 simple_2 good_3 simple_3 |" + Plain);
				Assert.Equal(("45", 1090), (play.Text("Win"), play.Money));

				// Three bonus pictures on the top line open a bonus popup of 50 (10 x5). The money
				// is credited only after the popup (1140), and no big win shows.
				Arrange(roulette, Plain + "| simple_1 good_1 simple_1 good_2 simple_3 | bonus_1 bonus_1 bonus_1 good_1 good_2");
				play.WaitFor(() => Find("PopupBonus(Clone)"), 2);
				Assert.Equal(("50", "10 x5", 1090), (play.Text("Value"), play.Text("Value2"), play.Money));
				play.WaitFor(() => play.Money == 1140, 5);
				Assert.DoesNotContain(play.Log, l => l.Contains("Show_BigWin"));

				// Five simple_4 show the five-of-a-kind popup, then the big win, and pay 180 (1140
				// to 1320).
				Arrange(roulette, Plain + "| simple_4 simple_4 simple_4 simple_4 simple_4 |" + Plain);
				play.WaitFor(() => Find("Popup5OfKind(Clone)"), 2);
				play.WaitFor(() => Find("PopupBigWin(Clone)"), 4);
				play.WaitFor(() => play.Money == 1320, 5);

				// Three scatters, on wheels 0, 4 and 1, show 7 in the scatter popup. A spin then
				// starts by itself without taking money, so it stays 1320.
				Arrange(roulette, "scatter_1 good_2 good_3 good_1 scatter_1 | simple_1 good_1 simple_1 good_2 simple_3 | good_3 scatter_1 good_1 good_3 good_2");
				play.WaitFor(() => Find("PopupScatter(Clone)"), 2);
				Assert.Equal("7", play.Text("Value"));
				Assert.False(Find("PopupBigWin(Clone)"));
				play.WaitFor(() => roulette.isSpin, 5);
				Assert.Equal(1320, play.Money);
			}
		}

		[Fact]
		public void Collections_pay_by_length_and_kind_and_the_wheels_draw_only_their_kinds()
		{
			// The rules are static and are set up explicitly here, since no scene is played in
			// this test.
			Roulette.Rules.Initialize();
			Assert.Equal(45, Roulette.Rules.CalculateCollectionWin(10, 3, Roulette.BadgeType.simple));
			Assert.Equal(104, Roulette.Rules.CalculateCollectionWin(10, 4, Roulette.BadgeType.good));
			Assert.Equal(900, Roulette.Rules.CalculateCollectionWin(10, 5, Roulette.BadgeType.wild));
			Assert.Equal(0, Roulette.Rules.CalculateCollectionWin(10, 2, Roulette.BadgeType.simple));
			Assert.Equal(0, Roulette.Rules.CalculateCollectionWin(10, 5, Roulette.BadgeType.scatter));
			for (int wheel = 0; wheel < 5; wheel++)
			{
				// 500 draws per wheel: bonus is never drawn, wild is drawn on every wheel, and
				// scatter only on the first three.
				var kinds = Enumerable.Range(0, 500).Select(i => Roulette.Rules.GenerateBadgeTypeForWheel(wheel)).Distinct().ToArray();
				Assert.DoesNotContain(Roulette.BadgeType.bonus, kinds);
				Assert.Equal(wheel < 3, kinds.Contains(Roulette.BadgeType.scatter));
				Assert.Contains(Roulette.BadgeType.wild, kinds);
			}
		}

		[Fact]
		public void Experience_gives_levels_that_need_more_each_time_and_reports_progress_inside_the_level()
		{
			using (Slots())
			{
				var experience = Module<MExperience>();
				var levels = new System.Collections.Generic.List<int>();
				float progress = -1;
				experience.onLevelUp += levels.Add;
				experience.onChange += p => progress = p;
				experience.SetFullExperience(90);
				Assert.Equal(1, experience.GetLevel());
				// From 90, adding 250 gives 340, passing levels 2 and 3 in order. Progress 40/300
				// means level 3 starts at 300 and spans 300.
				experience.AddExperience(250);
				Assert.Equal(new[] { 2, 3 }, levels);
				Assert.Equal(3, experience.GetLevel());
				Assert.Equal(40f / 300, progress, 4);
				// 340 + 260 = 600 starts level 4 with progress 0.
				experience.AddExperience(260);
				Assert.Equal(4, experience.GetLevel());
				Assert.Equal(0, progress);
			}
		}

		[Fact]
		public void Money_time_and_bonus_time_are_formatted_for_the_screen()
		{
			Assert.Equal(new[] { "0", "999", "1.000", "1.234.567" }, new[] { 0, 999, 1000, 1234567 }.Select(MyExtensions.ToMoneyFormat));
			// Seconds are cut, not rounded: 125.7 gives 02 : 05 and 59.99 gives 00 : 59.
			Assert.Equal("02 : 05", DockStation.GeneralEx.ToTimeFormat(125.7f));
			Assert.Equal("00 : 59", DockStation.GeneralEx.ToTimeFormat(59.99f));
			Assert.Equal("04:00:00", new TimeSpan(4, 0, 0).ToBonusTimeString());
			Assert.Equal("01:02:03", new TimeSpan(1, 2, 3).ToBonusTimeString());
		}
	}
}
