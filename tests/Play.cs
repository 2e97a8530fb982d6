/*
 * A scene built by the example's own code and played as a user plays it: typed commands, what
 * show prints, and the log. PlayerPrefs live in a folder of the tests' own. Disposing quits, as
 * closing the player's window does, and checks that no script threw.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Example;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	public sealed class Play : IDisposable
	{
		static readonly string folder = Directory.CreateTempSubdirectory("dockstation-tests").FullName;
		readonly StringWriter output = new StringWriter();
		readonly Host host;
		public readonly List<string> Log = new List<string>();

		/// <param name="prefs">Saved data to start from; null starts with none, unless keepPrefs.</param>
		public Play(Action build, Action prefs = null, bool keepPrefs = false)
		{
			Directory.SetCurrentDirectory(folder);
			if (!keepPrefs)
			{
				PlayerPrefs.DeleteAll();
				if (prefs != null) prefs();
				PlayerPrefs.Save();
			}
			FreshStatics();
			UnityEngine.Random.InitState(7);
			Application.logMessageReceived += OnLog;
			build();
			Player.Play();
			Player.Frame();
			host = new Host(output);
		}

		/// <summary>
		/// The scripts' static fields as a new start of the program has them (the editor reloads
		/// them too when play starts), so no start of play sees what an earlier one left.
		/// </summary>
		static void FreshStatics()
		{
			foreach (Type t in typeof(MGame_Slots).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters))
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsLiteral && !f.IsInitOnly) f.SetValue(null, null);
				if (t.TypeInitializer != null) t.TypeInitializer.Invoke(null, null);
			}
		}

		public static Play Slots(Action prefs = null, bool keepPrefs = false) { return new Play(SlotsScene.Build, prefs, keepPrefs); }
		public static Play Football() { return new Play(FootballScene.Build); }

		void OnLog(string text, string stack, LogType type) { Log.Add(type + ": " + text); }

		/// <summary>Runs typed commands and gives what they printed.</summary>
		public string Do(params string[] commands)
		{
			output.GetStringBuilder().Clear();
			foreach (string c in commands) host.Run(c);
			return output.ToString();
		}

		string[] Shown() { return Do("show").Split('\n').Select(l => l.TrimEnd('\r')).ToArray(); }
		public string Screen { get { return Shown()[0].Substring("screen: ".Length); } }
		/// <summary>The text of the active Text named so, as show prints it, or null.</summary>
		public string Text(string name)
		{
			string line = Shown().FirstOrDefault(l => l.StartsWith(name + ": "));
			return line == null ? null : line.Substring(name.Length + 2);
		}
		public int Money { get { return int.Parse(Text("Money").Replace(".", "")); } }

		/// <summary>Runs frames until the condition holds, at most the given seconds.</summary>
		public void WaitFor(Func<bool> condition, float seconds)
		{
			for (int i = 0; i < seconds * Player.FramesPerSecond && !condition(); i++) Player.Frame();
			Assert.True(condition(), "waited " + seconds + " s in vain");
		}

		public static GameObject Find(string name) { return GameObject.Find(name); }
		public static T Module<T>() { return DockStation.Dock.GetModule<T>(); }

		public void Dispose()
		{
			Player.Quit();
			Application.logMessageReceived -= OnLog;
			Assert.DoesNotContain(Log, l => l.StartsWith("Exception"));
		}
	}
}
