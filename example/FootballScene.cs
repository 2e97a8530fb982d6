/*
 * The car football's scene, built as the editor would fill it: the Dock and its modules, the
 * camera, the field with two gates and both teams' start positions, the menu, loading, game and
 * timeout screens (timer, score, goal text, joystick, gas button, throttle scrollbar, speedometer)
 * and the prefabs of the ball, the player's car and the AI car.
 */
using System.Linq;
using DockStation;
using Game_CarsFootball;
using UnityEngine;
using UnityStandardAssets.Vehicles.Car;

namespace Example
{
	public static class FootballScene
	{
		public static void Build()
		{
			new GameObject("Dock").AddComponent<Dock>();
			var menu = Kit.Module<MMenu>();
			var switcher = Kit.Module<MScreensSwitcher>();
			Kit.Module<MAdController>();
			Kit.Module<MInputManager>();
			var game = Kit.Module<MGame_CarsFootball>();
			Kit.Module<MMoreGames>().account = "Example Studio";

			Kit.Add<SmoothCameraWithBumper>(new GameObject("Main Camera"));
			for (int i = 0; i < 2; i++)
				Place(new GameObject("Gate " + i), new Vector3(0, 0, i == 0 ? -30 : 30), 0).AddComponent<BoxCollider>();
			Kit.Set(game, "teamPositions", Enumerable.Range(0, 2).Select(t => new MGame_CarsFootball.TeamPosition
			{
				startPosition = Enumerable.Range(0, 2).Select(p =>
					Place(new GameObject("Start " + t + " " + p), new Vector3(p == 0 ? -4 : 4, 0, t == 0 ? -10 : 10), t == 0 ? 0 : 180).transform).ToArray()
			}).ToArray());
			Kit.Set(game, "posStartBall", Place(new GameObject("BallStart"), new Vector3(0, 0.5f, 0), 0).transform);
			Kit.Set(game, "teamAtribute", new[] { new Material("Red"), new Material("Blue") });

			var canvas = Kit.Node("Canvas", null).transform;
			var screenMenu = Kit.Screen(canvas, 0);
			foreach (string button in new[] { "MM btnStart", "MM btnMoreGames", "MM btnExit" })
				Kit.Tagged(Kit.Btn(screenMenu, button, null).gameObject, "MMenu");
			var screenLoading = Kit.Screen(canvas, 1);
			Kit.Label(screenLoading, "LoadingText", "Loading...");
			var screenGame = Kit.Screen(canvas, 2);
			Kit.Set(game, "txtTimer", Kit.Label(screenGame, "Timer"));
			Kit.Set(game, "txtScore", Kit.Label(screenGame, "Score"));
			Kit.Set(game, "txtGoal", Kit.Label(screenGame, "GoalText"));
			var joystick = Kit.Add<MInputDevice_JoyPad>(Kit.Picture(screenGame, "Joystick").gameObject);
			joystick.axisX = "yaw";
			joystick.vertical = false;
			joystick.autoback = true;
			Kit.Add<MInputDevice_Button>(Kit.Picture(screenGame, "BtnGas").gameObject).axisName = "deep";
			var throttle = Kit.Add<MInputDevice_Scrollbar>(Kit.Node("Throttle", screenGame));
			throttle.axisName = "deep";
			var scrollbar = throttle.GetComponent<UnityEngine.UI.Scrollbar>();
			scrollbar.value = 0.5f;
			scrollbar.onValueChanged.AddListener(throttle.InputHandler);
			var speedometer = Kit.Add<Speedometr>(Kit.Node("Speedometer", screenGame));
			Kit.Set(speedometer, "arrow", Kit.Node("Arrow", speedometer.transform).transform);
			Kit.Set(speedometer, "angleMin", 120f);
			Kit.Set(speedometer, "angleMax", -120f);
			Kit.Set(game, "speedometr", speedometer);
			Kit.Btn(screenGame, "BtnBack", menu.BtnBack_Click);
			var screenTimeout = Kit.Screen(canvas, 3);
			Kit.Label(screenTimeout, "TimeoutText", "Time is out!");
			game.screenGame = screenGame.gameObject;
			game.screenLoading = screenLoading.gameObject;
			game.screenTimeout = screenTimeout.gameObject;

			var prefabs = new GameObject("Prefabs");
			prefabs.SetActive(false);
			var ball = Kit.Node("Ball", prefabs.transform, false);
			Kit.Add<Ball>(ball);
			ball.AddComponent<BoxCollider>();
			var player = Car(prefabs, "PlayerCar");
			Kit.Add<MController_Simple>(player);
			var shadow = Kit.Node("Shadow", player.transform, false);
			shadow.transform.localPosition = new Vector3(0, 0.05f, 0);
			Kit.Add<ShadowProjector>(shadow);
			var ai = Car(prefabs, "AICar");
			Kit.Add<CarAIControl>(ai);
			Kit.Set(game, "prefBall", ball);
			Kit.Set(game, "prefCarPlayer", player);
			Kit.Set(game, "prefCarAI", ai);

			Kit.Set(game, "timeout", 60f);
			Kit.Set(game, "asMusic", Kit.Add<AudioSource>(new GameObject("Music")));
			Kit.Set(game, "acWhistle", AudioClip.Create("whistle", 44100, 1, 44100, false));
			Kit.Set(game, "acCrowd", AudioClip.Create("crowd", 44100, 1, 44100, false));
			Kit.Set(game, "acGoal", new[] { AudioClip.Create("goal red", 44100, 1, 44100, false), AudioClip.Create("goal blue", 44100, 1, 44100, false) });

			// The editor's Reset fills the modules' references from the scene.
			Player.Call(menu, "Reset");
			Player.Call(switcher, "Reset");
		}

		static GameObject Place(GameObject go, Vector3 position, float yaw)
		{
			go.transform.position = position;
			go.transform.eulerAngles = new Vector3(0, yaw, 0);
			return go;
		}

		static GameObject Car(GameObject prefabs, string name)
		{
			var car = Kit.Node(name, prefabs.transform, false);
			Kit.Add<CarController>(car);
			var body = Kit.Add<MeshRenderer>(Kit.Node("Body", car.transform, false));
			Kit.Set(Kit.Add<MGame_CarsFootball_TeamUnit>(car), "bodyPartsForPainting", new[] { body });
			car.AddComponent<BoxCollider>();
			return car;
		}
	}
}
