/*
 * Stand-in for the Unity engine's runtime services: Time, Debug, Application, Screen, SystemInfo
 * and Input. Time moves only when EngineHost steps a frame, and input is what the host feeds, so
 * every run repeats. Debug prints to standard output; nothing is drawn.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; internal set; }
		/// The frame's duration scaled by timeScale.
		public static float deltaTime { get; internal set; }
		/// Unscaled: it runs on while the game is paused.
		public static float realtimeSinceStartup { get; internal set; }
		public static int frameCount { get; internal set; }
		public static float timeScale = 1f;
	}

	public static class Debug
	{
		public static bool isDebugBuild { get { return true; } }

		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f) { }
	}

	public static class Application
	{
		/// A folder on this machine, created when missing; EngineHost.dataPath points it elsewhere.
		public static string persistentDataPath {
			get {
				Directory.CreateDirectory(EngineHost.dataPath);
				return EngineHost.dataPath;
			}
		}

		public static bool isPlaying { get { return true; } }
		public static int targetFrameRate { get; set; }
		public static int loadedLevel { get { return EngineHost.loadedLevel; } }

		public static void OpenURL(string url) { Console.WriteLine("Open URL: " + url); }

		/// Writes a blank PNG placeholder into the data folder at the end of the frame.
		public static void CaptureScreenshot(string filename) { EngineHost.screenshots.Add(filename); }

		/// Destroys the scene and builds the level again at the end of the frame.
		public static void LoadLevel(int index) { EngineHost.pendingLevel = index; }
	}

	public static class Screen
	{
		public static int width { get; internal set; } = 1280;
		public static int height { get; internal set; } = 720;
		public static float dpi { get; internal set; } = 160f;
	}

	public static class SystemInfo
	{
		public static string deviceModel { get { return "stand-in device"; } }
		public static string operatingSystem { get { return System.Runtime.InteropServices.RuntimeInformation.OSDescription; } }
	}

	public enum KeyCode { None = 0, Escape = 27 }

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public Vector2 deltaPosition;
		public float deltaTime;
		public int tapCount;
		public TouchPhase phase;
	}

	/// What the host feeds: the mouse buttons held, the mouse position, keys pressed for one frame
	/// and the touches. A button's Down and Up hold for the one frame after it changed.
	public static class Input
	{
		internal static readonly bool[] held = new bool[3];
		static readonly bool[] current = new bool[3];
		static readonly bool[] previous = new bool[3];
		internal static readonly HashSet<KeyCode> keysPressed = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		internal static readonly List<Touch> touches = new List<Touch>();

		public static Vector3 mousePosition { get; internal set; }
		public static int touchCount { get { return touches.Count; } }

		public static Touch GetTouch(int index) { return touches[index]; }
		public static bool GetMouseButton(int button) { return current[button]; }
		public static bool GetMouseButtonDown(int button) { return current[button] && !previous[button]; }
		public static bool GetMouseButtonUp(int button) { return !current[button] && previous[button]; }
		public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }

		internal static void BeginFrame()
		{
			for (int i = 0; i < held.Length; i++) {
				previous[i] = current[i];
				current[i] = held[i];
			}
			keysDown.Clear();
			keysDown.UnionWith(keysPressed);
			keysPressed.Clear();
		}

		internal static void Clear()
		{
			Array.Clear(held, 0, 3);
			Array.Clear(current, 0, 3);
			Array.Clear(previous, 0, 3);
			keysPressed.Clear();
			keysDown.Clear();
			touches.Clear();
			mousePosition = Vector3.zero;
		}
	}
}
