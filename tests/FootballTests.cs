/*
 * Drives the football example through `Play` the way a user would, with typed commands such as
 * click, wait, enter, press, drag and value. Each test then reads the screen name, the texts
 * shown, the log and objects found in the scene. `Started` leaves a test in a running match, and
 * `Near` and `Signed` turn positions and Euler angles into tolerant checks. Every test sits in a
 * `using` block, so disposing quits the player and fails the test if any script logged an
 * exception.
 */
using System.Linq;
using DockStation;
using Example;
using UnityEngine;
using UnityStandardAssets.Vehicles.Car;
using Xunit;
using static Tests.Play;

namespace Tests
{
	public class FootballTests
	{
		/// <summary>
		/// Passes when the straight-line distance between the two vectors is under the tolerance,
		/// and the failure message shows both vectors.
		/// </summary>
		static void Near(Vector3 expected, Vector3 actual, float tolerance = 0.05f)
		{
			Assert.True((expected - actual).magnitude < tolerance, "expected " + expected + ", got " + actual);
		}

		/// <summary>
		/// Maps Unity's 0..360 Euler angle into -180..180, so 240 becomes -120 and can be compared
		/// with a negative expected value.
		/// </summary>
		static float Signed(float angle) { return angle > 180 ? angle - 360 : angle; }

		/// <summary>
		/// Clicking start shows Screen 1, and 2.1 s later the match screen (Screen 2) is up, as the
		/// first test checks step by step.
		/// </summary>
		static Play Started()
		{
			var play = Football();
			play.Do("click MM btnStart", "wait 2.1");
			return play;
		}

		[Fact]
		public void A_match_spawns_both_teams_counts_goals_runs_out_of_time_and_goes_back_to_the_menu()
		{
			using (var play = Football())
			{
				Assert.Equal("Screen 0", play.Screen);
				play.Do("click MM btnStart");
				Assert.Equal("Screen 1", play.Screen);
				play.Do("wait 2.1");
				Assert.Equal("Screen 2", play.Screen);
				Assert.Contains("Log: Advertisement.Show: video (no video is shown)", play.Log);
				Assert.Equal("00 : 59", play.Text("Timer"));

				var cars = Object.FindObjectsOfType<CarController>();
				// Sorting by x and then z makes the spawn points comparable after the goal,
				// whatever order FindObjectsOfType returns.
				var starts = cars.Select(c => c.transform.position).OrderBy(p => p.x).ThenBy(p => p.z).ToArray();
				Assert.Equal(4, cars.Length);
				Assert.Single(cars, c => c.name == "PlayerCar(Clone)");
				foreach (var car in cars)
					Assert.Equal(car.transform.position.z < 0 ? "Red" : "Blue", car.GetComponentInChildren<MeshRenderer>().material.name);
				var player = Find("PlayerCar(Clone)").transform;
				Assert.Same(player.GetComponent<CarController>(), Object.FindObjectOfType<Speedometr>().carSource);
				// The camera sits 6 units behind the player's car and 3 above it.
				Near(player.position - player.forward * 6 + Vector3.up * 3, Find("Main Camera").transform.position);

				var ai = Object.FindObjectsOfType<CarAIControl>().Select(c => c.transform).ToArray();
				var ball = Find("Ball(Clone)").transform;
				var aiStarts = ai.Select(t => t.position).ToArray();
				// The AI cars hold their start positions through the first 3.5 s, and by 4.1 s
				// each is closer to the ball than where it started.
				play.Do("wait 3.5");
				Assert.Equal(aiStarts, ai.Select(t => t.position));
				play.Do("wait 0.6");
				for (int i = 0; i < ai.Length; i++)
					Assert.True((ai[i].position - ball.position).magnitude < (aiStarts[i] - ball.position).magnitude);

				// A ball in Gate 1 scores for blue, which is the left number of the score.
				play.Do("enter Ball(Clone), Gate 1");
				Assert.Equal("<color=blue>Goal!!!</color>", play.Text("GoalText"));
				Assert.Equal("<color=blue>1</color> : <color=red>0</color>", play.Text("Score"));
				play.Do("wait 3.1");
				Assert.Null(play.Text("GoalText"));
				// Once the goal text clears, all four cars are back on their sorted spawn points.
				Assert.Equal(starts, Object.FindObjectsOfType<CarController>().Select(c => c.transform.position).OrderBy(p => p.x).ThenBy(p => p.z));

				// Counting from Screen 2, 3.5 + 0.6 + 3.1 + 53 = 60.2 s have passed, beyond the 59
				// s on the timer.
				play.Do("wait 53");
				Assert.Equal("Screen 3", play.Screen);
				play.Do("wait 2.1");
				Assert.Equal("Screen 2", play.Screen);
				Assert.Equal("00 : 59", play.Text("Timer"));

				play.Do("click BtnBack");
				Assert.Equal("Screen 0", play.Screen);
				// The count covers the whole session, including the one already logged when the
				// first match started.
				Assert.Equal(3, play.Log.Count(l => l.StartsWith("Log: Advertisement.Show")));
				Assert.Empty(Object.FindObjectsOfType<CarController>());
			}
		}

		[Fact]
		public void A_goal_just_before_the_time_runs_out_leaves_one_ball_and_one_team_set_after_the_timeout()
		{
			using (var play = Started())
			{
				// The goal lands at 58 s, and 4.1 s later the timeout and the 2.1 s Screen 3 are
				// both over. A new match must then hold exactly one ball and four cars.
				play.Do("wait 58", "enter Ball(Clone), Gate 1", "wait 4.1");
				Assert.Equal("Screen 2", play.Screen);
				Assert.Null(play.Text("GoalText"));
				Assert.Equal(4, Object.FindObjectsOfType<CarController>().Length);
				Assert.Single(Object.FindObjectsOfType<Game_CarsFootball.Ball>());
			}
		}

		[Fact]
		public void The_ball_reports_the_index_of_the_gate_it_enters_and_nothing_else()
		{
			using (var play = Started())
			{
				// Touching anything other than a gate must not score.
				play.Do("enter Ball(Clone), AICar(Clone)");
				Assert.Null(play.Text("GoalText"));
				play.Do("enter Ball(Clone), Gate 0");
				Assert.Equal("<color=red>Goal!!!</color>", play.Text("GoalText"));
				Assert.Equal("<color=blue>0</color> : <color=red>1</color>", play.Text("Score"));
			}
		}

		[Fact]
		public void Joystick_gas_button_and_throttle_drive_the_players_car_through_the_input_manager()
		{
			using (var play = Started())
			{
				var car = Find("PlayerCar(Clone)").transform;
				Vector3 start = car.position, forward = car.forward;
				// Full throttle for 1 s moves the car 10 units along its forward.
				play.Do("value Throttle 1", "wait 1");
				Near(start + forward * 10, car.position);

				float yaw = car.eulerAngles.y;
				// Half throttle with the knob dragged 150 px right leaves the knob at x 75 and
				// turns the car 50 degrees in 0.5 s.
				play.Do("value Throttle 0.5", "press Joystick", "drag Joystick 150 0", "wait 0.5", "release Joystick");
				Assert.Equal(75, Find("Joystick").GetComponent<RectTransform>().anchoredPosition.x);
				Assert.Equal((yaw + 50) % 360, car.eulerAngles.y, 1);
				play.Do("wait 2");
				// With smoothback on, the knob returns to 0 within 2 s, and the yaw then holds
				// still.
				Assert.Equal(0, Find("Joystick").GetComponent<RectTransform>().anchoredPosition.x);
				yaw = car.eulerAngles.y;
				play.Do("wait 1");
				Assert.Equal(yaw, car.eulerAngles.y);
				// With smoothback off, the yaw axis reads 0 right after release.
				Find("Joystick").GetComponent<MInputDevice_JoyPad>().smoothback = false;
				play.Do("press Joystick", "drag Joystick 150 0", "release Joystick");
				Assert.Equal(0, Module<MInputManager>().GetAxis("yaw"));

				start = car.position;
				forward = car.forward;
				play.Do("press BtnGas", "wait 1");
				Assert.Equal(1, Module<MInputManager>().GetAxis("deep"));
				play.Do("release BtnGas", "wait 1");
				Assert.Equal(0, Module<MInputManager>().GetAxis("deep"));
				// The position must lie on the start forward line at the distance travelled, which
				// holds only if the car went straight.
				Near(start + forward * (car.position - start).magnitude, car.position);
				Assert.True((car.position - start).magnitude > 5);
			}
		}

		[Fact]
		public void Devices_and_controllers_that_start_before_the_manager_launches_are_queued_then_routed()
		{
			using (var play = new Play(() =>
			{
				// The pedal and the mover are added before the Dock and the manager exist, so they
				// must be picked up late. With smoothMove off, the axis drops to 0 on release.
				var pedal = Kit.Add<MInputDevice_Button>(Kit.Node("Pedal", null));
				pedal.axisName = "deep";
				pedal.smoothMove = false;
				Kit.Add<MController_Simple>(new GameObject("Mover"));
				new GameObject("Dock").AddComponent<Dock>();
				Kit.Module<MInputManager>();
			}))
			{
				play.Do("press Pedal", "wait 1");
				// One second of pedal moves the mover 10 units along z, and an unknown axis reads
				// 0.
				Near(new Vector3(0, 0, 10), Find("Mover").transform.position);
				Assert.Equal(0, Module<MInputManager>().GetAxis("nothing"));
				play.Do("release Pedal", "wait 1");
				Near(new Vector3(0, 0, 10), Find("Mover").transform.position);
			}
		}

		[Fact]
		public void Pressing_a_button_shrinks_it_and_releasing_restores_it_and_clicks()
		{
			using (var play = Football())
			{
				var button = Find("MM btnStart").transform;
				play.Do("press MM btnStart");
				// Only x and y shrink, to 0.8; z stays 1.
				Assert.Equal(new Vector3(0.8f, 0.8f, 1), button.localScale);
				play.Do("release MM btnStart");
				Assert.Equal(Vector3.one, button.localScale);
				// The release counts as a click and opens Screen 1.
				Assert.Equal("Screen 1", play.Screen);
			}
		}

		[Fact]
		public void The_shadow_keeps_its_height_under_the_car_and_turns_with_its_yaw()
		{
			using (var play = Started())
			{
				var car = Find("PlayerCar(Clone)").transform;
				play.Do("press Joystick", "drag Joystick 75 0", "value Throttle 1", "wait 0.7");
				var shadow = Find("Shadow").transform;
				// The shadow sits 0.05 above the car's position, checked to within 0.001.
				Near(car.position + Vector3.up * 0.05f, shadow.position, 0.001f);
				// The shadow lies flat at x 90 and takes the car's yaw plus 90, wrapped at 360.
				Near(new Vector3(90, (car.eulerAngles.y + 90) % 360, 0), shadow.eulerAngles, 0.1f);
			}
		}

		[Fact]
		public void The_speedometer_needle_follows_the_speed_and_stops_at_its_ends()
		{
			using (var play = Started())
			{
				var arrow = Find("Arrow").transform;
				play.Do("wait 0.1");
				// The needle reads 120 at rest and 0 at full throttle.
				Assert.Equal(120, arrow.localEulerAngles.z, 1);
				play.Do("value Throttle 1", "wait 0.1");
				Assert.Equal(0, Signed(arrow.localEulerAngles.z), 1);
				// A speed beyond the dial's range pins the needle at its end, -120.
				Find("PlayerCar(Clone)").GetComponent<MController_Simple>().speedMove = 40;
				play.Do("wait 0.1");
				Assert.Equal(-120, Signed(arrow.localEulerAngles.z), 1);
			}
		}
	}
}
