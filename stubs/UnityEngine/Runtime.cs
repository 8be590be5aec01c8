// Stand-in for Unity's Time, Input, Application, Screen and Debug. Game time moves only in Host.Frame;
// input is what the host set for the current frame.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Time
	{
		/// Game time in seconds; both it and deltaTime are scaled by timeScale.
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float timeScale = 1;
	}

	public enum KeyCode { Escape = 27 }

	public static class Input
	{
		internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		internal static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();

		/// This frame's movement of the axis ("Mouse X", "Mouse Y").
		public static float GetAxis(string axisName)
		{
			float v;
			return axes.TryGetValue(axisName, out v) ? v : 0;
		}

		public static bool GetKeyDown(KeyCode key) { return pressed.Contains(key); }
		public static int touchCount { get; internal set; }
	}

	public static class Application
	{
		/// A per-user folder that exists.
		public static string persistentDataPath {
			get {
				string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "turret-game");
				Directory.CreateDirectory(path);
				return path;
			}
		}

		public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); }
		public static void Quit() { Host.quitRequested = true; }
	}

	public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight }

	public static class Screen
	{
		public static bool showCursor = true;
		public static ScreenOrientation orientation = ScreenOrientation.LandscapeLeft;
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogException(Exception exception) { Console.Error.WriteLine(exception); }
		public static void DrawRay(Vector3 start, Vector3 dir) { }
	}
}
