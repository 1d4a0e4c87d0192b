// Stand-in for the engine: the input device (state set through public setters, applied at the next frame).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		static readonly HashSet<KeyCode> s_pending = new HashSet<KeyCode>();
		static HashSet<KeyCode> s_current = new HashSet<KeyCode>();
		static HashSet<KeyCode> s_previous = new HashSet<KeyCode>();
		static Vector3 s_pendingMouse, s_mouse;
		static float s_pendingScroll, s_scroll;
		static string s_pendingString = "", s_string = "";

		public static void SetKey(KeyCode k, bool down)
		{
			if (down)
				s_pending.Add(k);
			else
				s_pending.Remove(k);
		}
		public static void SetMouseButton(int button, bool down) => SetKey(KeyCode.Mouse0 + button, down);
		public static void SetMousePosition(Vector3 p) { s_pendingMouse = p; }
		public static void SetScrollWheel(float v) { s_pendingScroll = v; }
		public static void SetInputString(string s) { s_pendingString = s ?? ""; }

		internal static void NextFrame()
		{
			s_previous = s_current;
			s_current = new HashSet<KeyCode>(s_pending);
			s_mouse = s_pendingMouse;
			s_scroll = s_pendingScroll;
			s_pendingScroll = 0f;
			s_string = s_pendingString;
			s_pendingString = "";
		}

		public static bool GetKey(KeyCode key) => s_current.Contains(key);
		public static bool GetKeyDown(KeyCode key) => s_current.Contains(key) && !s_previous.Contains(key);
		public static bool GetKeyUp(KeyCode key) => !s_current.Contains(key) && s_previous.Contains(key);
		public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
		public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
		public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);
		public static Vector3 mousePosition => s_mouse;
		public static string inputString => s_string;
		public static float GetAxis(string axisName)
		{
			if (axisName == "Mouse ScrollWheel")
				return s_scroll;
			return 0f;
		}
	}
}
