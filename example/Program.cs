/*
 * The example host: plays the part of the editor that fills a scene and of the player that loads
 * and runs it. It builds the scene named by its argument, starts play and reads commands from
 * standard input, one a line, once the first frame has run; end of input quits. Log lines go to standard error, show to
 * standard output.
 *   wait S                 run S seconds of frames
 *   click NAME             pointer down, up and click on the active object NAME
 *   press NAME             pointer down alone
 *   release NAME           pointer up, then the click if NAME was pressed
 *   drag NAME DX DY        drag the pressed object by DX, DY pixels from where it was pressed
 *   value NAME V           set a Toggle (0 or 1) or Scrollbar (0..1) as a hand would
 *   key KEY                the key (a KeyCode name) is down during the next frame, which runs
 *   enter NAME, TRIGGER    NAME enters TRIGGER's collider
 *   show [PREFIX]          the active screen and every active text, or the objects named PREFIX...
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
	public class Host
	{
		readonly TextWriter output;

		public Host(TextWriter output)
		{
			this.output = output;
		}

		public static int Main(string[] args)
		{
			if (args.Length != 1 || args[0] != "slots" && args[0] != "football")
			{
				Console.Error.WriteLine("usage: Example slots|football < commands");
				return 2;
			}
			if (args[0] == "slots") SlotsScene.Build(); else FootballScene.Build();
			Player.Play();
			// The first frame runs before a user can act: the Dock initializes and launches its modules.
			Player.Frame();
			var host = new Host(Console.Out);
			string line;
			while (!Player.QuitRequested && (line = Console.ReadLine()) != null)
			{
				try { host.Run(line); }
				catch (ArgumentException e) { Console.Error.WriteLine("error: " + e.Message); }
			}
			Player.Quit();
			return 0;
		}

		/// <summary>Runs one command line; a wrong command or name throws ArgumentException.</summary>
		public void Run(string line)
		{
			string[] parts = line.Trim().Split(new[] { ' ' }, 2);
			string arg = parts.Length > 1 ? parts[1].Trim() : "";
			string[] words = arg.Split(' ');
			switch (parts[0])
			{
				case "":
					break;
				case "wait":
					Player.Run(Number(arg));
					break;
				case "click":
					Player.Click(Find(arg));
					break;
				case "press":
					Player.PointerDown(Find(arg));
					break;
				case "release":
					Player.PointerUp(Find(arg));
					break;
				case "drag":
					Player.Drag(FindBefore(words, 2, "drag NAME DX DY"), new Vector2(Number(words[words.Length - 2]), Number(words[words.Length - 1])));
					break;
				case "value":
					SetValue(FindBefore(words, 1, "value NAME V"), Number(words[words.Length - 1]));
					break;
				case "key":
					KeyCode key;
					if (!Enum.TryParse(arg, out key)) throw new ArgumentException("no key " + arg);
					Player.PressKey(key);
					Player.Frame();
					break;
				case "enter":
					string[] names = arg.Split(',');
					Player.TriggerEnter(Find(names[0].Trim()), Find(names[names.Length - 1].Trim()));
					break;
				case "show":
					Show(arg);
					break;
				default:
					throw new ArgumentException("unknown command " + parts[0]);
			}
		}

		static float Number(string s)
		{
			float v;
			if (!float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out v)) throw new ArgumentException("not a number: " + s);
			return v;
		}

		static GameObject Find(string name)
		{
			GameObject go = GameObject.Find(name);
			if (!go) throw new ArgumentException("no active object named " + name);
			return go;
		}

		/// <summary>The object named by the words before the last count ones, which are numbers.</summary>
		static GameObject FindBefore(string[] words, int count, string usage)
		{
			if (words.Length <= count) throw new ArgumentException("usage: " + usage);
			return Find(string.Join(" ", words.Take(words.Length - count)));
		}

		static void SetValue(GameObject go, float value)
		{
			Toggle toggle = go.GetComponent<Toggle>();
			Scrollbar scrollbar = go.GetComponent<Scrollbar>();
			if (!toggle && !scrollbar) throw new ArgumentException(go.name + " is neither a toggle nor a scrollbar");
			Player.Deliver(() =>
			{
				try
				{
					if (toggle) toggle.isOn = value != 0;
					else scrollbar.value = value;
				}
				catch (Exception e) { Debug.LogException(e); }
			});
		}

		void Show(string prefix)
		{
			if (prefix.Length == 0)
			{
				MScreensSwitcher switcher = DockStation.Dock.GetModule<MScreensSwitcher>();
				output.WriteLine("screen: " + (switcher && switcher.currentScreen ? switcher.currentScreen.name : "none"));
				foreach (Text t in UnityEngine.Object.FindObjectsOfType<Text>())
					output.WriteLine(t.name + ": " + t.text);
				return;
			}
			foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.name.StartsWith(prefix)))
			{
				string line = t.name + " position " + t.position + " rotation " + t.eulerAngles + " scale " + t.localScale;
				Text text = t.GetComponent<Text>();
				Image image = t.GetComponent<Image>();
				Toggle toggle = t.GetComponent<Toggle>();
				Scrollbar scrollbar = t.GetComponent<Scrollbar>();
				if (text) line += " text \"" + text.text + "\"";
				if (image) line += " color " + image.color + " fill " + image.fillAmount.ToString("0.00", CultureInfo.InvariantCulture) + " sprite " + (image.sprite ? image.sprite.name : "none");
				if (toggle) line += " on " + toggle.isOn;
				if (scrollbar) line += " value " + scrollbar.value.ToString("0.00", CultureInfo.InvariantCulture);
				output.WriteLine(line);
			}
		}
	}
}
