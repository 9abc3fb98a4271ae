// Stand-in engine (not the real engine): keys, named buttons and axes, mouse and touches, set by the host for the next frame.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, Backslash = 92,
		A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108, M = 109,
		N = 110, O = 111, P = 112, Q = 113, R = 114, S = 115, T = 116, U = 117, V = 118, W = 119, X = 120, Y = 121, Z = 122,
		UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
		RightAlt = 307, LeftAlt = 308, Menu = 319,
		Mouse0 = 323, Mouse1 = 324, Mouse2 = 325
	}
	public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		// The buttons and axes set up for the game (its input settings); asking for another name is an error, as in the engine.
		static readonly string[] sButtons = { "Select", "Back", "Start", "SpecialModifier", "EvadeModifier", "NrmAttack", "StrAttack", "YKey",
			"Special0", "Special1", "Special2", "Special3", "Special4" };
		static readonly string[] sAxes = { "Horizontal", "Vertical" };

		static readonly HashSet<string> sHeld = new HashSet<string>(), sDown = new HashSet<string>(), sUp = new HashSet<string>();
		static readonly HashSet<string> sPressOnce = new HashSet<string>(), sRelease = new HashSet<string>();
		static readonly Dictionary<string, float> sAxisValues = new Dictionary<string, float>();
		static readonly Dictionary<string, float> sNextAxisValues = new Dictionary<string, float>();
		static Touch[] sTouches = new Touch[0], sNextTouches;
		static string[] sJoysticks = new string[0];
		static bool sAxesReset;

		// Host side: what the device reports for the next frame.
		public static void PressKey(KeyCode key) { sPressOnce.Add(key.ToString()); }
		public static void SetKey(KeyCode key, bool held) { (held ? sHeld : sRelease).Add(key.ToString()); if (held) sDown.Add(key.ToString()); }
		public static void PressButton(string name) { CheckButton(name); sPressOnce.Add("button:" + name); }
		public static void SetButton(string name, bool held) { CheckButton(name); string k = "button:" + name; (held ? sHeld : sRelease).Add(k); if (held) sDown.Add(k); }
		public static void SetMouse(Vector2 screenPosition, bool button0) { mousePosition = new Vector3(screenPosition.x, screenPosition.y, 0f); SetKey(KeyCode.Mouse0, button0); }
		public static void SetTouches(params Touch[] touches) { sNextTouches = touches; }
		public static void SetJoystickNames(params string[] names) { sJoysticks = names ?? new string[0]; }

		internal static void BeginFrame()
		{
			foreach (string k in sPressOnce) { sHeld.Add(k); sDown.Add(k); sRelease.Add(k); }
			sPressOnce.Clear();
			foreach (var p in sNextAxisValues) sAxisValues[p.Key] = p.Value;
			sNextAxisValues.Clear();
			if (sNextTouches != null) { sTouches = sNextTouches; sNextTouches = null; }
			sAxesReset = false;
		}
		internal static void EndFrame()
		{
			sDown.Clear(); sUp.Clear();
			// A key or button released by the host is taken out of the held set only here, so
			// GetKey still gives true until EndFrame runs, and GetKeyUp gives true only after it.
			// In Unity, GetKey is already false, and GetKeyUp true, in the frame of the release.
			foreach (string k in sRelease) if (sHeld.Remove(k)) sUp.Add(k);
			sRelease.Clear();
			sTouches = sTouches.Where(t => t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled)
				.Select(t => { if (t.phase == TouchPhase.Began || t.phase == TouchPhase.Moved) t.phase = TouchPhase.Stationary; t.deltaPosition = Vector2.zero; return t; }).ToArray();
		}
		internal static void ResetAll()
		{
			sHeld.Clear(); sDown.Clear(); sUp.Clear(); sPressOnce.Clear(); sRelease.Clear();
			sAxisValues.Clear(); sNextAxisValues.Clear(); sTouches = new Touch[0]; sNextTouches = null; sJoysticks = new string[0];
			mousePosition = Vector3.zero;
		}

		static void CheckButton(string name) { if (!sButtons.Contains(name)) throw new ArgumentException("Input Button " + name + " is not setup."); }
		static void CheckAxis(string name) { if (!sAxes.Contains(name)) throw new ArgumentException("Input Axis " + name + " is not setup."); }

		// Script side.
		public static bool GetKey(KeyCode key) { return !sAxesReset && sHeld.Contains(key.ToString()); }
		public static bool GetKeyDown(KeyCode key) { return !sAxesReset && sDown.Contains(key.ToString()); }
		public static bool GetKeyUp(KeyCode key) { return !sAxesReset && sUp.Contains(key.ToString()); }
		public static bool GetButton(string name) { CheckButton(name); return !sAxesReset && sHeld.Contains("button:" + name); }
		public static bool GetButtonDown(string name) { CheckButton(name); return !sAxesReset && sDown.Contains("button:" + name); }
		/// <summary>
		/// No code in this stub ever fills sNextAxisValues, so GetAxis always gives 0 for a set-up
		/// axis, unlike Unity, where the axis follows the keys and sticks mapped to it and eases
		/// towards them.
		/// </summary>
		public static float GetAxis(string name) { CheckAxis(name); float v; return !sAxesReset && sAxisValues.TryGetValue(name, out v) ? v : 0f; }
		public static void ResetInputAxes() { sAxesReset = true; }
		public static string[] GetJoystickNames() { return (string[])sJoysticks.Clone(); }

		public static Vector3 mousePosition { get; private set; }
		public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }

		public static int touchCount { get { return sTouches.Length; } }
		public static Touch[] touches { get { return (Touch[])sTouches.Clone(); } }
		public static Touch GetTouch(int index) { return sTouches[index]; }
	}
}
