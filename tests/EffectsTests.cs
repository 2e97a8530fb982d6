/*
 * Drives the slots scene's lighting and visual-effect modules with play.Do waits and direct calls.
 * It then checks which loading lamps play their particles, which effect ids come back, and how
 * targets scale and turn. The helpers turn the lamps into an array and the playing ones into
 * sorted indexes, so each assertion compares an exact set of lamps at a given time. One test
 * builds its own Dock with a rotation template instead of using Slots.
 */
using System.Linq;
using DockStation;
using UnityEngine;
using Xunit;
using static Tests.Play;

namespace Tests
{
	public class EffectsTests
	{
		/// <summary>The loading screen's particle lamps, which light while their particles play.</summary>
		static ParticleSystem[] LoadingLamps()
		{
			return Enumerable.Range(0, 6).Select(i => Find("LLoadingLight " + i).GetComponentInChildren<ParticleSystem>()).ToArray();
		}

		static int[] Lit(ParticleSystem[] lamps)
		{
			// Ascending indexes, so [1, 2] means lamps 1 and 2 play and no others.
			return Enumerable.Range(0, lamps.Length).Where(i => lamps[i].isPlaying).ToArray();
		}

		[Fact]
		public void The_loading_lamps_light_one_after_another_from_the_middle_outwards_on_each_side()
		{
			using (var play = Slots())
			{
				var lamps = LoadingLamps();
				// Two lit lamps walk along 2, 1, 0, 3, 4, 5, one lamp every 0.25: [2], [1, 2], [0,
				// 1], [0, 3], then past [3, 4] to [4, 5].
				Assert.Equal(new[] { 2 }, Lit(lamps));
				play.Do("wait 0.25");
				Assert.Equal(new[] { 1, 2 }, Lit(lamps));
				play.Do("wait 0.25");
				Assert.Equal(new[] { 0, 1 }, Lit(lamps));
				play.Do("wait 0.25");
				Assert.Equal(new[] { 0, 3 }, Lit(lamps));
				play.Do("wait 0.5");
				Assert.Equal(new[] { 4, 5 }, Lit(lamps));
			}
		}

		[Fact]
		public void Lighting_programs_light_their_lamps_in_order_and_restart_from_the_first()
		{
			using (var play = Slots())
			{
				var lamps = LoadingLamps();
				play.Do("wait 7");
				var lighting = Module<MLighting>();
				lighting.CreateProgram_2Col_DownUp("down", 0.1f, 0.05f, MLighting_P2Col_DownUp.Direction.Down);
				lighting.Program_SetToGroup("LLoadingLight", "down");
				// One row of both three-lamp columns per 0.1: row 0 (lamps 0 and 3), row 1, row 2,
				// then row 0 again at 0.3.
				Assert.Equal(new[] { 0, 3 }, Lit(lamps));
				play.Do("wait 0.1");
				Assert.Equal(new[] { 1, 4 }, Lit(lamps));
				play.Do("wait 0.2");
				Assert.Equal(new[] { 0, 3 }, Lit(lamps));

				lighting.CreateProgram_2Col_StepFlash("step", 0.1f, 0.05f);
				lighting.Program_SetToGroup("LLoadingLight", "step");
				Assert.Equal(new[] { 0, 2, 3, 5 }, Lit(lamps));
				play.Do("wait 0.1");
				Assert.Equal(new[] { 1, 4 }, Lit(lamps));

				lighting.CreateProgram_Pulse_All("all", 0.1f, 0.05f);
				lighting.Program_SetToGroup("LLoadingLight", "all");
				Assert.Equal(6, Lit(lamps).Length);
				play.Do("wait 0.05");
				Assert.Empty(Lit(lamps));

				lighting.CreateProgram_LightOn("on");
				// Passing false assigns the program without starting it.
				lighting.Program_SetToGroup("LLoadingLight", "on", false);
				Assert.Empty(Lit(lamps));
				lighting.Program_Play("on");
				Assert.Equal(6, Lit(lamps).Length);
				lighting.Program_Stop("on");
				Assert.Empty(Lit(lamps));

				lighting.Program_SetToGroup("LLoadingLight", "lp_Loading");
				play.Do("wait 0.3");
				// 0.3 lies past the 0.25 step to [1, 2]; after the restart, 0.3 later gives [1, 2]
				// again.
				Assert.Equal(new[] { 1, 2 }, Lit(lamps));
				lighting.Program_Restart("lp_Loading");
				play.Do("wait 0.3");
				Assert.Equal(new[] { 1, 2 }, Lit(lamps));

				int programs = lighting.GetComponents<MLighting_Program>().Length;
				lighting.ReleaseProgram("step");
				play.Do("wait 0.1");
				Assert.Equal(programs - 1, lighting.GetComponents<MLighting_Program>().Length);
				lighting.Program_SetToGroup("nothing", "on");
				Assert.Contains("Error: Module MLighting: Lighting Group with name \"nothing\" is not exist!", play.Log);

				// Added alone, the lamp already has a black Image, and a particle lamp stops
				// particles that were playing.
				var lamp = new GameObject("Lamp").AddComponent<MLighting_Flashlight_Image>();
				Assert.Equal(Color.black, lamp.GetComponent<UnityEngine.UI.Image>().color);
				var particles = new GameObject("Particles").AddComponent<ParticleSystem>();
				particles.Play();
				particles.gameObject.AddComponent<MLighting_Flashlight_ParticleSystem>();
				Assert.False(particles.isPlaying);
			}
		}

		[Fact]
		public void Effects_are_copied_from_templates_end_early_on_request_and_free_ids_are_reused()
		{
			using (var play = Slots())
			{
				play.Do("wait 7");
				var effector = Module<MVisualEffector>();
				GameObject first = Find("BonusInfo"), second = Find("ExpBar");
				int a = effector.AddEffect(first, "win");
				int b = effector.AddEffect(second, "win");
				// Ids start at 1, and an unknown template gives -1.
				Assert.Equal(new[] { 1, 2 }, new[] { a, b });
				Assert.Equal(-1, effector.AddEffect(first, "nothing"));
				play.Do("wait 0.3");
				Assert.True(first.transform.localScale.x > 1.1f);

				bool ended = false;
				effector.AddCallbackToEffect(a, () => ended = true);
				// The callback runs before RemoveEffect returns, and 0.1 later id 1 is free to
				// reuse.
				effector.RemoveEffect(a);
				Assert.True(ended);
				Assert.Equal(Vector3.one, first.transform.localScale);
				play.Do("wait 0.1");
				Assert.Null(first.GetComponent<MVisualEffector_EPuls>());
				Assert.Equal(1, effector.AddEffect(first, "redline_hide"));

				ended = false;
				effector.AddCallbackToEffect(1, () => ended = true);
				play.Do("wait 0.25");
				// redline_hide ends between 0.25 and 0.35, when its callback fires.
				Assert.False(ended);
				play.Do("wait 0.1");
				Assert.True(ended);
				Assert.Equal(Vector3.one, first.transform.localScale);
			}
		}

		static float Turned(Transform t)
		{
			float y = t.localEulerAngles.y;
			// The y angle lies in 0 to 360, so this gives the distance from zero either way: 359
			// gives 1, 10 gives 10.
			return Mathf.Min(y, 360 - y);
		}

		[Fact]
		public void A_rotation_template_that_pauses_on_start_stays_still_and_its_copies_pause_before_turning()
		{
			GameObject effects = null, target = null;
			using (var play = new Play(() =>
			{
				new GameObject("Dock").AddComponent<Dock>();
				effects = Example.Kit.Module<MVisualEffector>().gameObject;
				var rotate = Example.Kit.Add<MVisualEffector_ERotate>(effects);
				rotate.idSetting = "turn";
				Example.Kit.Set(rotate, "rotateAxis", Vector3.up);
				Example.Kit.Set(rotate, "timeOneCycle", 0.4f);
				Example.Kit.Set(rotate, "timePause", 0.5f);
				Example.Kit.Set(rotate, "pauseOnStart", true);
				target = new GameObject("Target");
			}))
			{
				play.Do("wait 1");
				// The copy stays still at 0.3, inside its 0.5 pause, and has turned by 0.7, 0.2
				// into its first 0.4 cycle.
				Assert.Equal(Quaternion.identity, effects.transform.localRotation);
				Module<MVisualEffector>().AddEffect(target, "turn");
				play.Do("wait 0.3");
				Assert.True(Turned(target.transform) < 0.01f);
				play.Do("wait 0.4");
				Assert.True(Turned(target.transform) > 1);
			}
		}

		[Fact]
		public void A_rotation_effect_pauses_between_turns_as_its_template_says()
		{
			using (var play = Slots())
			{
				play.Do("wait 7");
				var target = Find("BonusInfo").transform;
				Module<MVisualEffector>().AddEffect(target.gameObject, "launch");
				play.Do("wait 0.2");
				// Launch turns first, then pauses: turned at 0.2, at rest near zero at 0.45,
				// turning again at 0.7.
				Assert.True(Turned(target) > 1);
				play.Do("wait 0.25");
				Assert.True(Turned(target) < 0.01f);
				play.Do("wait 0.25");
				Assert.True(Turned(target) > 1);
			}
		}
	}
}
