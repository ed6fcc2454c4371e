// Stand-in for Unity's Input: the host (or a test) sets keys, mouse and touches for the coming
// frame; the game reads them as Unity's Input API. Axes follow a fixed input-manager table.
// Not Unity's code.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127,
		Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
		KeypadPeriod = 266, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
		F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
		RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
		Mouse0 = 323, Mouse1, Mouse2,
		JoystickButton0 = 330, JoystickButton1, JoystickButton2, JoystickButton3, JoystickButton4, JoystickButton5, JoystickButton6, JoystickButton7, JoystickButton8, JoystickButton9,
		JoystickButton10, JoystickButton11, JoystickButton12, JoystickButton13, JoystickButton14, JoystickButton15, JoystickButton16, JoystickButton17, JoystickButton18, JoystickButton19,
		Joystick1Button0 = 350, Joystick1Button1, Joystick1Button2, Joystick1Button3, Joystick1Button4, Joystick1Button5, Joystick1Button6, Joystick1Button7, Joystick1Button8, Joystick1Button9,
		Joystick1Button10, Joystick1Button11, Joystick1Button12, Joystick1Button13, Joystick1Button14, Joystick1Button15, Joystick1Button16, Joystick1Button17, Joystick1Button18, Joystick1Button19,
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
		static HashSet<KeyCode> heldBefore = new HashSet<KeyCode>();
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		/// <summary>The input manager's keyboard axes: name -> (negative key, positive key).</summary>
		static readonly Dictionary<string, KeyCode[]> keyAxes = new Dictionary<string, KeyCode[]>
		{
			{ "Horizontal", new[] { KeyCode.LeftArrow, KeyCode.RightArrow } },
			{ "Vertical", new[] { KeyCode.DownArrow, KeyCode.UpArrow } },
			{ "PC_Horizontal", new[] { KeyCode.LeftArrow, KeyCode.RightArrow } },
			{ "PC_Vertical", new[] { KeyCode.DownArrow, KeyCode.UpArrow } },
		};

		/// <summary>
		/// Stored but never read here: the touches the host sets are reported as given even when
		/// this is false, whereas Unity then reports at most one touch.
		/// </summary>
		public static bool multiTouchEnabled { get; set; } = true;
		public static Vector3 mousePosition { get; set; }
		public static Vector2 mouseScrollDelta { get; private set; }
		public static Touch[] touches { get; private set; } = new Touch[0];
		public static int touchCount { get { return touches.Length; } }
		public static Touch GetTouch(int index) { return touches[index]; }

		// ---- host hooks ----
		/// <summary>Holds or releases a key (KeyCode name or Unity key name) from the next frame on.</summary>
		public static void SetKey(string name, bool down) { SetKey(ParseKey(name), down); }
		public static void SetKey(KeyCode key, bool down) { if (down) held.Add(key); else held.Remove(key); }
		public static void SetAxis(string name, float value) { axes[name] = value; }
		/// <summary>Sets the wheel for the coming frame; it returns to zero after it.</summary>
		public static void SetWheel(float y) { mouseScrollDelta = new Vector2(0, y); }
		/// <summary>Sets the touches for the coming frame (a tap is one Began touch for one frame).</summary>
		public static void SetTouches(params Touch[] list) { touches = list; }

		internal static void EndFrame()
		{
			heldBefore = new HashSet<KeyCode>(held);
			mouseScrollDelta = Vector2.zero;
		}

		public static KeyCode ParseKey(string name)
		{
			if (Enum.TryParse(name, true, out KeyCode code) && !name.All(char.IsDigit)) return code;
			string n = name.ToLowerInvariant();
			switch (n)
			{
				case "up": return KeyCode.UpArrow;
				case "down": return KeyCode.DownArrow;
				case "left": return KeyCode.LeftArrow;
				case "right": return KeyCode.RightArrow;
				case "enter": return KeyCode.KeypadEnter;
				case "[+]": return KeyCode.KeypadPlus;
				case "[-]": return KeyCode.KeypadMinus;
				case "left shift": return KeyCode.LeftShift;
				case "right shift": return KeyCode.RightShift;
				case "left ctrl": return KeyCode.LeftControl;
				case "right ctrl": return KeyCode.RightControl;
				case "left alt": return KeyCode.LeftAlt;
				case "right alt": return KeyCode.RightAlt;
				case "page up": return KeyCode.PageUp;
				case "page down": return KeyCode.PageDown;
			}
			if (n.Length == 1 && char.IsDigit(n[0])) return KeyCode.Alpha0 + (n[0] - '0');
			if (n.StartsWith("mouse ")) return KeyCode.Mouse0 + int.Parse(n.Substring(6));
			if (n.StartsWith("joystick button ")) return KeyCode.JoystickButton0 + int.Parse(n.Substring(16));
			if (n.StartsWith("joystick 1 button ")) return KeyCode.Joystick1Button0 + int.Parse(n.Substring(18));
			if (Enum.TryParse(n.Replace(" ", ""), true, out code)) return code;
			throw new ArgumentException("Input Key named: " + name + " is unknown");
		}

		public static bool GetKey(KeyCode key) { return held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return held.Contains(key) && !heldBefore.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return !held.Contains(key) && heldBefore.Contains(key); }
		public static bool GetKey(string name) { return GetKey(ParseKey(name)); }
		public static bool GetKeyDown(string name) { return GetKeyDown(ParseKey(name)); }
		public static bool GetKeyUp(string name) { return GetKeyUp(ParseKey(name)); }
		public static bool anyKey { get { return held.Count > 0; } }
		public static bool anyKeyDown { get { return held.Any(k => !heldBefore.Contains(k)); } }

		public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }

		public static float GetAxisRaw(string name)
		{
			// An axis name that is neither set nor in the key table reads as 0 in this stub,
			// unlike Unity, which throws an ArgumentException for an axis that is not set up.
			float v = axes.TryGetValue(name, out float a) ? a : 0f;
			if (keyAxes.TryGetValue(name, out KeyCode[] keys))
				v += (GetKey(keys[1]) ? 1f : 0f) - (GetKey(keys[0]) ? 1f : 0f);
			if (name == "Mouse ScrollWheel") v += mouseScrollDelta.y;
			return Mathf.Clamp(v, -1f, 1f);
		}
		/// <summary>
		/// No smoothing here: the raw value is returned, so a held key gives 1 on its first frame,
		/// whereas Unity's GetAxis moves keyboard axes toward the target over time by the axis's
		/// sensitivity and gravity.
		/// </summary>
		public static float GetAxis(string name) { return GetAxisRaw(name); }
	}
}
