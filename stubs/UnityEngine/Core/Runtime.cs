// Stand-in for the engine's runtime services: simulated Time, Debug, Application, PlayerPrefs (PLAYER_PREFS file),
// Resources (the host's registry), Screen (1280x720), SystemInfo, AsyncOperation and the script attributes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine {
	public static class Time {
		const float frameSeconds = 1f / 60f;
		static float timeValue, fixedTimeValue, realtime, levelLoadTime, scaleValue = 1f;
		static bool inFixed;
		public static float time { get { return inFixed ? fixedTimeValue : timeValue; } }
		public static float fixedTime { get { return fixedTimeValue; } }
		public static float deltaTime { get { return inFixed ? fixedDeltaTime : frameSeconds * scaleValue; } }
		static float fixedDeltaTimeValue = 0.02f;
		// The engine keeps the fixed step at 0.0001 s at least.
		public static float fixedDeltaTime { get { return fixedDeltaTimeValue; } set { fixedDeltaTimeValue = Math.Max(0.0001f, value); } }
		public static float timeScale { get { return scaleValue; } set { scaleValue = Math.Max(0f, value); } }
		public static float realtimeSinceStartup { get { return realtime; } }
		public static float timeSinceLevelLoad { get { return time - levelLoadTime; } }
		public static int frameCount { get; private set; }

		internal static void BeginFrame() {
			frameCount++;
			timeValue += frameSeconds * scaleValue;
			realtime += frameSeconds;
		}
		internal static void BeginFixed() { fixedTimeValue += fixedDeltaTime; inFixed = true; }
		internal static void EndFixed() { inFixed = false; }
		internal static void LevelLoaded() { levelLoadTime = timeValue; }
	}

	public static class Debug {
		/// <summary>Where log lines go; the host prints them.</summary>
		public static Action<string> sink = Console.WriteLine;
		public static void Log(object message) { sink(message == null ? "Null" : message.ToString()); }
		public static void LogError(object message) { Log(message); }
		public static void LogException(Exception exception) {
			string trace = exception.StackTrace ?? "";
			int end = trace.IndexOf('\n');
			Log(exception.GetType().Name + ": " + exception.Message + "\n" + (end < 0 ? trace : trace.Substring(0, end)).TrimEnd());
		}
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
	}

	public enum RuntimePlatform {
		OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, OSXWebPlayer = 3, OSXDashboardPlayer = 4, WindowsWebPlayer = 5,
		WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13
	}

	public static class Application {
		internal static string loadedLevelNameValue = "";
		internal static int loadedLevelValue = -1;
		public static string loadedLevelName { get { return loadedLevelNameValue; } }
		public static int loadedLevel { get { return loadedLevelValue; } }
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
		public static bool isPlaying { get { return true; } }
		public static bool isWebPlayer { get { return false; } }

		public static void LoadLevel(string name) { Engine.QueueLoad(name, false); }
		public static void LoadLevel(int index) { Engine.QueueLoad(Engine.SceneName(index), false); }
		public static void LoadLevelAdditive(string name) { Engine.QueueLoad(name, true); }
		public static AsyncOperation LoadLevelAdditiveAsync(string name) { return Engine.QueueLoad(name, true); }
		public static void Quit() { Engine.quitRequested = true; }
		public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }
		public static void ExternalEval(string script) { }
	}

	public class AsyncOperation : YieldInstruction {
		public bool isDone { get; internal set; }
		public float progress { get; internal set; }
	}

	public static class PlayerPrefs {
		static Dictionary<string, object> values;

		static Dictionary<string, object> Values {
			get {
				if (values != null) return values;
				values = new Dictionary<string, object>();
				string file = Environment.GetEnvironmentVariable("PLAYER_PREFS");
				if (string.IsNullOrEmpty(file) || !File.Exists(file)) return values;
				foreach (string line in File.ReadAllLines(file)) {
					string[] parts = line.Split('\t');
					if (parts.Length < 3) continue;
					string key = Uri.UnescapeDataString(parts[0]), text = Uri.UnescapeDataString(parts[2]);
					if (parts[1] == "i") values[key] = int.Parse(text, CultureInfo.InvariantCulture);
					else if (parts[1] == "f") values[key] = float.Parse(text, CultureInfo.InvariantCulture);
					else values[key] = text;
				}
				return values;
			}
		}

		/// <summary>Forgets what is in memory, so the next read loads PLAYER_PREFS again (a new run).</summary>
		public static void Reload() { values = null; }

		static T Get<T>(string key, T defaultValue) {
			object v;
			return Values.TryGetValue(key, out v) && v is T ? (T)v : defaultValue;
		}
		public static int GetInt(string key) { return Get(key, 0); }
		public static int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }
		public static float GetFloat(string key) { return Get(key, 0f); }
		public static float GetFloat(string key, float defaultValue) { return Get(key, defaultValue); }
		public static string GetString(string key) { return Get(key, ""); }
		public static string GetString(string key, string defaultValue) { return Get(key, defaultValue); }
		public static void SetInt(string key, int value) { Values[key] = value; }
		public static void SetFloat(string key, float value) { Values[key] = value; }
		public static void SetString(string key, string value) { Values[key] = value; }
		public static void DeleteKey(string key) { Values.Remove(key); }

		public static void Save() {
			string file = Environment.GetEnvironmentVariable("PLAYER_PREFS");
			if (string.IsNullOrEmpty(file)) return;
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, object> kv in Values) {
				string kind = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
				string text = Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
				lines.Add(Uri.EscapeDataString(kv.Key) + "\t" + kind + "\t" + Uri.EscapeDataString(text));
			}
			File.WriteAllLines(file, lines);
		}
	}

	public static class Resources {
		public static Object Load(string path) { return Engine.LoadResource(path); }
		public static Object Load(string path, Type systemTypeInstance) {
			Object o = Engine.LoadResource(path);
			return systemTypeInstance.IsInstanceOfType(o) ? o : null;
		}
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
	}

	public struct Resolution {
		public int width, height, refreshRate;
	}

	public static class Screen {
		public static int width { get; private set; } = 1280;
		public static int height { get; private set; } = 720;
		public static bool fullScreen { get; set; }
		public static Resolution currentResolution { get { return new Resolution { width = 1920, height = 1080, refreshRate = 60 }; } }
		public static void SetResolution(int width, int height, bool fullscreen) {
			Screen.width = width;
			Screen.height = height;
			fullScreen = fullscreen;
		}
	}

	public static class SystemInfo {
		public static int graphicsShaderLevel { get { return 50; } }
	}

	[AttributeUsage(AttributeTargets.Method)]
	public sealed class RPC : Attribute { }
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute { }
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute { }
}
