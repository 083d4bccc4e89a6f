// Stand-in for the Unity engine's runtime services: Time, Input, Screen, PlayerPrefs, Debug,
// Application, Resources, SystemInfo and Handheld. The host sets time, input and screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Engine services as static state the host drives: Time moves through Advance, keys and the
	/// mouse arrive through PressKey and Mouse with the per-frame flags cleared at EndFrame, and
	/// PlayerPrefs sits in a dictionary that Load and Save copy to a file.
	/// </summary>
	public static class Time
	{
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		/// <summary>
		/// Unity reads the device clock; here it grows only by the unscaled steps passed to
		/// Advance.
		/// </summary>
		public static float realtimeSinceStartup { get; private set; }
		public static float timeScale { get; set; } = 1f;
		public static float timeSinceLevelLoad => time - levelLoadTime;
		internal static float levelLoadTime, unscaledDeltaTime;
		internal static void Advance(float dt)
		{
			unscaledDeltaTime = dt;
			deltaTime = dt * timeScale;
			time += deltaTime;
			realtimeSinceStartup += dt;
		}
		internal static void Reset() { time = deltaTime = realtimeSinceStartup = levelLoadTime = unscaledDeltaTime = 0; timeScale = 1f; }
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		static bool mouseDown, mouseUp;
		internal static bool mouseHeld;
		public static Vector3 mousePosition { get; internal set; }
		public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
		/// <summary>
		/// Only button 0 can be down here; Unity also reports the other mouse buttons.
		/// </summary>
		public static bool GetMouseButtonDown(int button) => button == 0 && mouseDown;
		public static bool GetMouseButtonUp(int button) => button == 0 && mouseUp;
		public static bool anyKey => keysDown.Count > 0 || mouseHeld;
		public static bool anyKeyDown => keysDown.Count > 0 || mouseDown;
		/// <summary>
		/// Unity counts screen touches and gives none for a mouse; here a held mouse counts as one
		/// touch.
		/// </summary>
		public static int touchCount => mouseHeld ? 1 : 0;

		/// <summary>Host side: a key goes down for the next frame.</summary>
		internal static void PressKey(KeyCode key) => keysDown.Add(key);
		/// <summary>Host side: the mouse (one finger) goes down, moves or goes up for the next frame.</summary>
		internal static void Mouse(Vector3 position, bool held)
		{
			mousePosition = position;
			if (held && !mouseHeld) mouseDown = true;
			if (!held && mouseHeld) mouseUp = true;
			mouseHeld = held;
		}
		internal static void EndFrame() { keysDown.Clear(); mouseDown = mouseUp = false; }
	}

	public static class Screen
	{
		public static int width { get; internal set; } = 1280;
		public static int height { get; internal set; } = 720;
		public static float dpi { get; internal set; } = 320f;
		public static int sleepTimeout { get; set; }
	}

	public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

	public static class PlayerPrefs
	{
		internal static readonly Dictionary<string, object> prefs = new Dictionary<string, object>();
		public static int GetInt(string key, int defaultValue) => prefs.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
		public static int GetInt(string key) => GetInt(key, 0);
		public static float GetFloat(string key, float defaultValue) => prefs.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
		public static string GetString(string key, string defaultValue) => prefs.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
		public static void SetInt(string key, int value) => prefs[key] = value;
		public static void SetFloat(string key, float value) => prefs[key] = value;
		public static void SetString(string key, string value) => prefs[key] = value;
		public static void DeleteAll() => prefs.Clear();

		/// <summary>Host side: the device keeps prefs between runs in a file of "key TAB type TAB value" lines.</summary>
		internal static void Load(string file)
		{
			if (!File.Exists(file)) return;
			foreach (string line in File.ReadAllLines(file))
			{
				string[] p = line.Split('\t');
				if (p.Length < 3) continue;
				string value = string.Join("\t", p.Skip(2)).Replace("\\n", "\n");
				prefs[p[0]] = p[1] == "int" ? int.Parse(value, CultureInfo.InvariantCulture)
					: p[1] == "float" ? float.Parse(value, CultureInfo.InvariantCulture) : (object)value;
			}
		}
		internal static void Save(string file) =>
			File.WriteAllLines(file, prefs.OrderBy(p => p.Key, StringComparer.Ordinal).Select(p => p.Key + "\t" + Describe(p.Value)));
		static string Describe(object v) => v switch
		{
			int i => "int\t" + i.ToString(CultureInfo.InvariantCulture),
			float f => "float\t" + f.ToString(CultureInfo.InvariantCulture),
			_ => "string\t" + v.ToString().Replace("\n", "\\n"),
		};
	}

	public static class Debug
	{
		public static bool isDebugBuild => false;
		public static void Log(object message) => Engine.log.Add(message?.ToString());
		public static void LogWarning(object message) => Engine.log.Add("Warning: " + message);
		public static void LogError(object message) { Engine.log.Add("Error: " + message); Engine.errors.Add(message?.ToString()); }
	}

	public static class Application
	{
		internal static readonly List<string> openedUrls = new List<string>();
		internal static bool quitRequested;
		public static int loadedLevel { get; internal set; } = -1;
		public static string loadedLevelName { get; internal set; } = "";
		public static int levelCount => Engine.sceneOrder.Count;
		public static int targetFrameRate { get; set; }
		public static void LoadLevel(string name) => Engine.RequestLoad(name);
		public static void LoadLevel(int index) => Engine.RequestLoad(index >= 0 && index < levelCount ? Engine.sceneOrder[index] : null);
		public static AsyncOperation LoadLevelAsync(string name)
		{
			var op = new AsyncOperation { scene = name };
			if (Engine.scenes.ContainsKey(name)) Engine.loads.Add(op);
			else Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
			return op;
		}
		public static void OpenURL(string url) => openedUrls.Add(url);
		public static void Quit() => quitRequested = true;
		/// <summary>Screenshots belong to the renderer: nothing is written.</summary>
		public static void CaptureScreenshot(string filename, int superSize) { }
	}

	public static class Resources
	{
		internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
		public static Object Load(string path) => assets.TryGetValue(path, out Object o) ? o : null;
		public static Object Load(string path, Type type) => Load(path) is Object o && type.IsInstanceOfType(o) ? o : null;
		public static T[] LoadAll<T>(string path) where T : Object =>
			assets.Where(a => a.Key.StartsWith(path + "/") && a.Value is T).OrderBy(a => a.Key, StringComparer.Ordinal).Select(a => (T)a.Value).ToArray();
		/// <summary>
		/// Unity's request finishes over later frames; this one is already done.
		/// </summary>
		public static ResourceRequest LoadAsync(string path) => new ResourceRequest { asset = Load(path), isDone = true, progress = 1f };
	}

	public static class SystemInfo
	{
		public static string deviceUniqueIdentifier => "0123456789abcdef";
	}

	public static class Handheld
	{
		/// <summary>Movies belong to the device: nothing plays.</summary>
		public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode) => true;
	}

	public enum FullScreenMovieControlMode { CancelOnInput, Hidden }
	public enum FullScreenMovieScalingMode { AspectFill }
	public enum KeyCode { A, B, D, N, S, W, Escape }
	public enum SendMessageOptions { RequireReceiver }
}
