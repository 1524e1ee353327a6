// Stand-in for Unity's engine (not Unity's code): time, input, screen, application, saved
// preferences and the log. The host sets input and screen each frame; time runs on a fixed clock.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
	public static class Time
	{
		static float scaledDelta, realTime;
		internal static bool inFixed;
		public static float time { get; private set; }
		public static float fixedTime { get; internal set; }
		public static int frameCount { get; private set; }
		public static float timeScale = 1;
		public static float fixedDeltaTime = 0.02f;
		public static float deltaTime { get { return inFixed ? fixedDeltaTime : scaledDelta; } }
		public static float realtimeSinceStartup { get { return realTime; } }

		internal static void Reset() { time = 0; fixedTime = 0; frameCount = 0; timeScale = 1; realTime = 0; scaledDelta = 0; inFixed = false; }
		internal static void BeginFrame(float dt)
		{
			frameCount++;
			realTime += dt;
			scaledDelta = dt * timeScale;
			time += scaledDelta;
		}
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public struct Touch
	{
		public Vector2 position, deltaPosition;
		public float deltaTime;
		public TouchPhase phase;
	}

	public static class Input
	{
		static readonly bool[] buttons = new bool[3], before = new bool[3];
		static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>(), keysBefore = new HashSet<KeyCode>();
		/// <summary>Set by the host: the pointer in screen pixels, origin bottom-left.</summary>
		public static Vector3 mousePosition { get; set; }
		/// <summary>Set by the host; empty on the desktop.</summary>
		public static List<Touch> touches = new List<Touch>();
		public static int touchCount { get { return touches.Count; } }
		public static Touch GetTouch(int i) { return touches[i]; }

		/// <summary>Host: holds or releases a mouse button from this frame on.</summary>
		public static void SetMouseButton(int button, bool held) { buttons[button] = held; }
		/// <summary>Host: holds or releases a key from this frame on.</summary>
		public static void SetKey(KeyCode key, bool held) { if (held) keys.Add(key); else keys.Remove(key); }

		public static bool GetMouseButton(int b) { return buttons[b]; }
		public static bool GetMouseButtonDown(int b) { return buttons[b] && !before[b]; }
		public static bool GetMouseButtonUp(int b) { return !buttons[b] && before[b]; }
		public static bool GetKey(KeyCode k) { return keys.Contains(k); }
		public static bool GetKeyDown(KeyCode k) { return keys.Contains(k) && !keysBefore.Contains(k); }
		/// <summary>
		/// Names are parsed as enum member names, ignoring case, so "space" and "a" work but Unity
		/// key names such as "up" do not; an unknown name gives KeyCode.None and so false, where
		/// Unity's GetKey(string) throws an ArgumentException.
		/// </summary>
		public static bool GetKey(string name) { return GetKey(KeyByName(name)); }
		public static bool GetKeyDown(string name) { return GetKeyDown(KeyByName(name)); }
		public static KeyCode KeyByName(string name)
		{
			return Enum.TryParse(name, true, out KeyCode k) ? k : KeyCode.None;
		}

		internal static void EndFrame()
		{
			Array.Copy(buttons, before, 3);
			keysBefore.Clear(); keysBefore.UnionWith(keys);
		}
		internal static void Reset()
		{
			Array.Clear(buttons, 0, 3); Array.Clear(before, 0, 3); keys.Clear(); keysBefore.Clear(); touches.Clear();
			mousePosition = Vector3.zero;
		}
	}

	public enum KeyCode
	{
		None, Backspace, Tab, Return, Escape, Space, Menu,
		A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		UpArrow, DownArrow, RightArrow, LeftArrow
	}

	public static class Screen
	{
		public static int width = 1280;
		public static int height = 720;
		public static float dpi = 96;
		public static int sleepTimeout;
	}

	public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, OSXWebPlayer, WindowsWebPlayer, WindowsEditor, IPhonePlayer, Android }

	public static class Application
	{
		/// <summary>
		/// Always WindowsPlayer, whatever machine runs it, unlike Unity, which reports the actual
		/// platform.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.WindowsPlayer; } }
		public static int loadedLevel { get; internal set; }
		public static void LoadLevel(int index) { Engine.pendingLevel = index; }
		public static void Quit() { Engine.quit = true; PlayerPrefs.Save(); Debug.Log("Application.Quit"); }
		/// <summary>
		/// Only logs the address, where Unity opens it in the browser.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("Application.OpenURL " + url); }
	}

	public static class PlayerPrefs
	{
		static readonly SortedDictionary<string, object> values = new SortedDictionary<string, object>(StringComparer.Ordinal);
		static string file;

		/// <summary>Host: names the file that Save writes, and reads it if it is there (null: memory only).</summary>
		public static void Open(string path)
		{
			file = path;
			values.Clear();
			if (path == null || !File.Exists(path)) return;
			foreach (string line in File.ReadAllLines(path))
			{
				string[] p = line.Split(new[] { '\t' }, 3);
				if (p.Length < 3) continue;
				if (p[1] == "int") values[p[0]] = int.Parse(p[2], CultureInfo.InvariantCulture);
				else if (p[1] == "float") values[p[0]] = float.Parse(p[2], CultureInfo.InvariantCulture);
				else values[p[0]] = p[2];
			}
		}

		/// <summary>Host: every key with its type and value, one a line, as the file holds them.</summary>
		public static string Dump()
		{
			var w = new StringWriter(CultureInfo.InvariantCulture);
			foreach (var kv in values)
				w.WriteLine(kv.Key + "\t" + (kv.Value is int ? "int" : kv.Value is float ? "float" : "string") + "\t" + Convert.ToString(kv.Value, CultureInfo.InvariantCulture));
			return w.ToString();
		}

		public static void Save() { if (file != null) File.WriteAllText(file, Dump()); }
		public static bool HasKey(string key) { return values.ContainsKey(key); }
		public static void DeleteKey(string key) { values.Remove(key); }
		public static void DeleteAll() { values.Clear(); }
		public static void SetInt(string key, int v) { values[key] = v; }
		public static void SetFloat(string key, float v) { values[key] = v; }
		public static void SetString(string key, string v) { values[key] = v; }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int d) { return values.TryGetValue(key, out object v) && v is int i ? i : d; }
		public static float GetFloat(string key) { return GetFloat(key, 0); }
		public static float GetFloat(string key, float d) { return values.TryGetValue(key, out object v) && v is float f ? f : d; }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string d) { return values.TryGetValue(key, out object v) && v is string s ? s : d; }
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			string line = message == null ? "Null" : message.ToString();
			Engine.log.Add(line);
			Console.WriteLine(line);
		}
		/// <summary>
		/// Unity logs the message unchanged with error severity; here it becomes an ordinary log
		/// line with an "Error: " prefix.
		/// </summary>
		public static void LogError(object message) { Log("Error: " + message); }
	}
}
