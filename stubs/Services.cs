/*
 * Stand-in for Unity's engine services: Time (simulated), Input (keys the host presses), Debug
 * (written to standard error with its level), Gizmos (draws nothing), Application (Quit ends the
 * host after the frame, OpenURL is logged, internetReachability asks this machine), PlayerPrefs
 * (kept in a file in the current folder, written by Save), Resources (PNG files below the
 * Resources folder beside the program, named with '/' as players on every system take them) and
 * the script attributes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Text.Json;

namespace UnityEngine
{
	public static class Time
	{
		public static float time { get { return (float)World.time; } }
		/// <summary>
		/// Every frame here lasts exactly 1 / Player.FramesPerSecond, so deltaTime never varies and
		/// fixedDeltaTime equals it and cannot be set, whereas Unity measures each frame and keeps
		/// a separate, settable fixed step (0.02 by default).
		/// </summary>
		public static float deltaTime { get { return 1f / Player.FramesPerSecond; } }
		public static float fixedDeltaTime { get { return 1f / Player.FramesPerSecond; } }
	}

	public enum KeyCode { None = 0, Escape = 27 }

	public static class Input
	{
		public static bool GetKeyDown(KeyCode key) { return World.keys.Contains(key); }
	}

	public enum LogType { Error, Assert, Warning, Log, Exception }

	public static class Debug
	{
		public static void Log(object message) { Write(LogType.Log, message); }
		/// <summary>
		/// The context object is ignored, where Unity uses it to highlight that object in the
		/// editor when the message is selected.
		/// </summary>
		public static void Log(object message, Object context) { Write(LogType.Log, message); }
		public static void LogWarning(object message) { Write(LogType.Warning, message); }
		public static void LogWarning(object message, Object context) { Write(LogType.Warning, message); }
		public static void LogError(object message) { Write(LogType.Error, message); }
		public static void LogError(object message, Object context) { Write(LogType.Error, message); }
		public static void LogFormat(string format, params object[] args) { Write(LogType.Log, string.Format(format, args)); }
		public static void LogWarningFormat(string format, params object[] args) { Write(LogType.Warning, string.Format(format, args)); }
		public static void LogErrorFormat(string format, params object[] args) { Write(LogType.Error, string.Format(format, args)); }
		public static void LogException(Exception exception) { Write(LogType.Exception, exception); }
		/// <summary>
		/// Draws nothing, where Unity draws the line in the Scene view for the given duration.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }

		static void Write(LogType type, object message)
		{
			string text = message == null ? "Null" : message.ToString();
			Console.Error.WriteLine("[" + type + "] " + text);
			Application.Report(text, type);
		}
	}

	public static class Gizmos
	{
		public static Color color { get; set; }
		public static void DrawLine(Vector3 from, Vector3 to) { }
	}

	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	/// <summary>Declared by the shop's fields; nothing pings.</summary>
	public sealed class Ping { }

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		public static event LogCallback logMessageReceived;
		/// <summary>
		/// The stack trace passed on is always empty, where Unity passes the one recorded with the
		/// message.
		/// </summary>
		internal static void Report(string text, LogType type) { if (logMessageReceived != null) logMessageReceived(text, "", type); }

		public static void Quit() { Player.QuitRequested = true; }
		public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }
		public static NetworkReachability internetReachability
		{
			get { return NetworkInterface.GetIsNetworkAvailable() ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable; }
		}
	}

	public static class PlayerPrefs
	{
		/// <summary>In the current folder, as a program's own settings are.</summary>
		public const string FileName = "PlayerPrefs.json";
		static Dictionary<string, string> values;

		static Dictionary<string, string> Values
		{
			get
			{
				if (values == null)
					values = File.Exists(FileName) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FileName)) : new Dictionary<string, string>();
				return values;
			}
		}
		/// <summary>A new start of play reads the file again, as a new process would.</summary>
		internal static void Reload() { values = null; }

		static string Get(string key, string kind)
		{
			string v;
			return Values.TryGetValue(key, out v) && v.StartsWith(kind) ? v.Substring(kind.Length) : null;
		}
		public static int GetInt(string key, int defaultValue = 0)
		{
			string v = Get(key, "i:");
			return v == null ? defaultValue : int.Parse(v, CultureInfo.InvariantCulture);
		}
		public static float GetFloat(string key, float defaultValue = 0)
		{
			string v = Get(key, "f:");
			return v == null ? defaultValue : float.Parse(v, CultureInfo.InvariantCulture);
		}
		public static string GetString(string key, string defaultValue = "") { return Get(key, "s:") ?? defaultValue; }
		public static void SetInt(string key, int value) { Values[key] = "i:" + value.ToString(CultureInfo.InvariantCulture); }
		public static void SetFloat(string key, float value) { Values[key] = "f:" + value.ToString("R", CultureInfo.InvariantCulture); }
		public static void SetString(string key, string value) { Values[key] = "s:" + value; }
		public static void DeleteAll() { Values.Clear(); }
		public static void Save() { File.WriteAllText(FileName, JsonSerializer.Serialize(Values)); }
	}

	public static class Resources
	{
		static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

		static string PathOf(string path)
		{
			return Path.Combine(AppContext.BaseDirectory, "Resources", path);
		}
		/// <summary>The same file gives the same asset, as the engine's loaded assets do.</summary>
		static Object LoadFile(string file)
		{
			Object asset;
			if (!loaded.TryGetValue(file, out asset)) loaded[file] = asset = Sprite.FromPng(file);
			return asset;
		}
		public static T Load<T>(string path) where T : Object
		{
			string file = PathOf(path) + ".png";
			return File.Exists(file) ? LoadFile(file) as T : null;
		}
		public static T[] LoadAll<T>(string path) where T : Object
		{
			string folder = PathOf(path);
			if (!Directory.Exists(folder)) return new T[0];
			return Directory.GetFiles(folder, "*.png", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal)
				.Select(LoadFile).OfType<T>().ToArray();
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute { }

	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public class ContextMenuItemAttribute : Attribute { public ContextMenuItemAttribute(string name, string function) { } }

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	public sealed class RequireComponent : Attribute
	{
		internal readonly Type[] types;
		public RequireComponent(Type requiredComponent) { types = new[] { requiredComponent }; }
	}
}
