// Part of the stand-in for the Unity engine: Application, Time, Debug, Screen, Input, PlayerPrefs and small platform classes.
// Environment: PERSISTENT_DATA_PATH (default <temp>/persistent), SYSTEM_LANGUAGE (a SystemLanguage name, default English).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public enum RuntimePlatform { Android = 11 }
	public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }
	public enum SystemLanguage { English = 10, Indonesian = 20, Korean = 23, Thai = 36 }
	public enum KeyCode { Escape = 27, Menu = 319 }

	public static class Application
	{
		static string dataPath_;
		// The repository's Assets folder: searched upward from the current directory, then from the program's folder.
		public static string dataPath
		{
			get
			{
				if (dataPath_ != null) return dataPath_;
				foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
					for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
						if (Directory.Exists(Path.Combine(d.FullName, "Assets"))) return dataPath_ = Path.Combine(d.FullName, "Assets");
				return dataPath_ = Path.Combine(Directory.GetCurrentDirectory(), "Assets");
			}
		}
		public static string persistentDataPath
		{
			get
			{
				string p = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
				if (string.IsNullOrEmpty(p)) p = Path.Combine(Path.GetTempPath(), "persistent");
				Directory.CreateDirectory(p);
				return p;
			}
		}
		/// <summary>
		/// Always Android here, whatever the host; Unity reports the platform it actually runs on.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		/// <summary>
		/// Fixed as reachable over a local network; Unity reports the device's current connection.
		/// </summary>
		public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
		public static SystemLanguage systemLanguage
		{
			get { return Enum.TryParse(Environment.GetEnvironmentVariable("SYSTEM_LANGUAGE"), true, out SystemLanguage l) ? l : SystemLanguage.English; }
		}
		public static bool HasProLicense() { return false; }
		public static void LoadLevel(string name) { Engine.LoadLevel(name, null); }
		public static AsyncOperation LoadLevelAsync(string levelName) { var op = new AsyncOperation(); Engine.LoadLevel(levelName, op); return op; }
		/// <summary>
		/// Only prints the address; Unity opens it in the browser or the app that handles it.
		/// </summary>
		public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); }
		/// <summary>
		/// Only sets Engine.QuitRequested and prints, rather than closing the player as Unity does.
		/// </summary>
		public static void Quit() { Engine.QuitRequested = true; Console.WriteLine("Application.Quit"); }
		public static void CaptureScreenshot(string filename)
		{
			// Writes a blank 1x1 PNG, not a picture of the screen as Unity does.
			File.WriteAllBytes(Path.Combine(persistentDataPath, filename), new Texture2D(1, 1).EncodeToPNG());
		}
	}

	public class AsyncOperation : YieldInstruction
	{
		internal bool done;
		public bool isDone { get { return done; } }
		/// <summary>
		/// Jumps from 0 straight to 1, whereas Unity's progress rises gradually while loading.
		/// </summary>
		public float progress { get { return done ? 1f : 0f; } }
	}

	public static class Time
	{
		public static float time { get; private set; }
		static float delta;
		internal static bool inFixed;
		public static float deltaTime { get { return inFixed ? fixedDeltaTime : delta; } }   // fixedDeltaTime inside FixedUpdate, as in Unity
		public static float smoothDeltaTime { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static int frameCount { get; private set; }
		public static float timeScale { get; set; } = 1;
		public static float fixedDeltaTime { get; set; } = 0.02f;

		// Game time only moves with the frame loop (Engine.Step), so tests can run faster than real time.
		internal static void Advance(float dt)
		{
			frameCount++;
			unscaledDeltaTime = dt;
			delta = dt * timeScale;
			time += delta;
			unscaledTime += dt;
			realtimeSinceStartup += dt;
			smoothDeltaTime = frameCount == 1 ? delta : smoothDeltaTime + (delta - smoothDeltaTime) * 0.2f;
		}
		internal static void Reset() { time = delta = smoothDeltaTime = unscaledTime = unscaledDeltaTime = realtimeSinceStartup = 0; frameCount = 0; timeScale = 1; }
	}

	public static class Debug
	{
		/// <summary>
		/// Line breaks become a literal \n so each message stays on one console line; Unity keeps
		/// them.
		/// </summary>
		static string Line(object m) { return (m == null ? "Null" : m.ToString()).Replace("\r", "").Replace("\n", "\\n"); }
		public static void Log(object message) { Console.WriteLine("Log: " + Line(message)); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + Line(message)); }
		public static void LogError(object message) { Console.Error.WriteLine("Error: " + Line(message)); }
		public static void LogException(Exception exception) { Console.Error.WriteLine("Exception: " + exception); }
	}

	public struct Resolution
	{
		public int width { get; set; }
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed at 1280 by 720, unlike Unity, which gives the real screen size.
		/// </summary>
		public static int width { get { return 1280; } }
		public static int height { get { return 720; } }
		public static Resolution currentResolution { get { return new Resolution { width = width }; } }
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> queued = new HashSet<KeyCode>(), held = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
		public static Vector3 mousePosition { get; set; }
		public static bool GetKey(KeyCode key) { return held.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }

		// Stand-in API: the key goes down on the next frame and comes up on the frame after.
		public static void SimulateKeyDown(KeyCode key) { lock (queued) queued.Add(key); }

		internal static void Clear() { lock (queued) queued.Clear(); held.Clear(); up.Clear(); }
		internal static void NewFrame()
		{
			up.Clear(); up.UnionWith(held); held.Clear();
			lock (queued) { held.UnionWith(queued); queued.Clear(); }
		}
	}

	public static class SystemInfo
	{
		// A random id made once and kept in persistentDataPath.
		public static string deviceUniqueIdentifier
		{
			get
			{
				string f = Path.Combine(Application.persistentDataPath, "device_id");
				if (!File.Exists(f)) File.WriteAllText(f, Guid.NewGuid().ToString("N"));
				return File.ReadAllText(f).Trim();
			}
		}
	}

	public static class Handheld
	{
		public static void Vibrate() { }   // no vibration motor here
	}

	public static class PlayerPrefs
	{
		class Store { public Dictionary<string, int> ints = new(); public Dictionary<string, float> floats = new(); public Dictionary<string, string> strings = new(); }
		static readonly JsonSerializerOptions opts = new JsonSerializerOptions { IncludeFields = true };
		internal static object prefs;
		static string file;

		// Kept in <persistentDataPath>/PlayerPrefs.json, read on first use and written on every change.
		static Store S
		{
			get
			{
				string f = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
				if (prefs == null || f != file)
				{
					file = f;
					prefs = File.Exists(f) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(f), opts) ?? new Store() : new Store();
				}
				return (Store)prefs;
			}
		}
		static void Remove(string key) { S.ints.Remove(key); S.floats.Remove(key); S.strings.Remove(key); }
		public static bool HasKey(string key) { return S.ints.ContainsKey(key) || S.floats.ContainsKey(key) || S.strings.ContainsKey(key); }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { return S.ints.TryGetValue(key, out int v) ? v : defaultValue; }
		public static float GetFloat(string key, float defaultValue) { return S.floats.TryGetValue(key, out float v) ? v : defaultValue; }
		public static string GetString(string key) { return S.strings.TryGetValue(key, out string v) ? v : ""; }
		public static void SetInt(string key, int value) { Remove(key); S.ints[key] = value; Save(); }
		public static void SetFloat(string key, float value) { Remove(key); S.floats[key] = value; Save(); }
		public static void SetString(string key, string value) { Remove(key); S.strings[key] = value ?? ""; Save(); }
		public static void DeleteKey(string key) { Remove(key); Save(); }
		public static void DeleteAll() { prefs = new Store(); file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); Save(); }
		public static void Save() { File.WriteAllText(file ?? Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"), JsonSerializer.Serialize(S, opts)); }
	}

	public class AndroidJavaObject : IDisposable
	{
		internal readonly string className;
		public AndroidJavaObject(string className, params object[] args) { this.className = className; }
		// There is no Java VM: static object fields come back as handles, other calls do nothing but the activity's
		// updateIconBadge, which sets the number on the app's launcher icon (printed when it changes).
		public static int IconBadge { get; private set; }
		public FieldType GetStatic<FieldType>(string fieldName)
		{
			if (typeof(FieldType) == typeof(AndroidJavaObject)) return (FieldType)(object)new AndroidJavaObject(className + "." + fieldName);
			return default(FieldType);
		}
		public void CallStatic(string methodName, params object[] args)
		{
			if (methodName == "updateIconBadge" && (int)args[0] != IconBadge) Console.WriteLine("icon badge: " + (IconBadge = (int)args[0]));
		}
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}

	public static class GUI
	{
		/// <summary>
		/// Never reports a click and draws nothing, whereas Unity's immediate-mode GUI does both.
		/// </summary>
		public static bool Button(Rect position, string text, GUIStyle style) { return false; }
		public static void DrawTexture(Rect position, Texture image) { }
	}
	public class GUIStyle
	{
		public GUIStyleState normal { get; set; } = new GUIStyleState();
		public GUIStyleState hover { get; set; } = new GUIStyleState();
		public GUIStyleState active { get; set; } = new GUIStyleState();
	}
	public class GUIStyleState
	{
		public Texture2D background { get; set; }
	}
	public class GUIUtility
	{
		// src reads this non-public static property by reflection (the clipboard).
		static string systemCopyBuffer { get; set; } = "";
	}
}
