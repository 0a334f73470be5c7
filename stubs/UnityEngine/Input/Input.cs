// Stand-in for Unity's UnityEngine.Input: the host or a test sets keys, mouse, touches, axes and joysticks
// (SetKey, SetMouseButton, mousePosition, touches, SetAxis, SetJoystickNames); a press or release set
// between frames is the "Down"/"Up" of the next frame only, as Unity samples input at the frame's start.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		private static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>();
		private static readonly Dictionary<KeyCode, int> s_DownFrame = new Dictionary<KeyCode, int>();
		private static readonly Dictionary<KeyCode, int> s_UpFrame = new Dictionary<KeyCode, int>();
		private static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();
		private static string[] s_Joysticks = new string[0];

		public static Vector3 mousePosition { get; set; }
		public static Touch[] touches { get; set; } = new Touch[0];
		public static int touchCount { get { return touches.Length; } }

		internal static void Reset()
		{
			s_Held.Clear();
			s_DownFrame.Clear();
			s_UpFrame.Clear();
			s_Axes.Clear();
			s_Joysticks = new string[0];
			touches = new Touch[0];
		}

		public static void SetKey(KeyCode key, bool pressed)
		{
			if (pressed == s_Held.Contains(key))
				return;
			if (pressed)
				s_Held.Add(key);
			else
				s_Held.Remove(key);
			(pressed ? s_DownFrame : s_UpFrame)[key] = Time.frameCount + 1;
		}

		public static void SetMouseButton(int button, bool pressed) { SetKey(KeyCode.Mouse0 + button, pressed); }
		public static void SetAxis(string axisName, float value) { s_Axes[axisName] = value; }
		public static void SetJoystickNames(params string[] names) { s_Joysticks = names; }

		public static bool GetKey(KeyCode key) { return s_Held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { int f; return s_DownFrame.TryGetValue(key, out f) && f == Time.frameCount; }
		public static bool GetKeyUp(KeyCode key) { int f; return s_UpFrame.TryGetValue(key, out f) && f == Time.frameCount; }
		public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }
		public static Touch GetTouch(int index) { return touches[index]; }
		/// <summary>
		/// An axis never set gives 0 in this stub, unlike Unity, which throws for an axis not
		/// defined in the input settings; the value is also returned as set, without Unity's
		/// smoothing.
		/// </summary>
		public static float GetAxis(string axisName) { float v; s_Axes.TryGetValue(axisName, out v); return v; }
		public static string[] GetJoystickNames() { return (string[])s_Joysticks.Clone(); }
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public TouchPhase phase { get; set; }
		public float deltaTime { get; set; }
	}
}
