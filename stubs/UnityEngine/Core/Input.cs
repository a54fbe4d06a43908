// Stand-in for the engine's Input: keys, mouse, joysticks and typed text, set each frame by the host from its input script.
using System.Collections.Generic;

namespace UnityEngine {
	public static class Input {
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), previous = new HashSet<KeyCode>();
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		static string[] joystickNames = new string[0];
		static string typed = "", typedNext = "";

		public static Vector3 mousePosition { get; private set; }
		public static string inputString { get { return typed; } }
		public static Touch[] touches { get { return new Touch[0]; } }
		public static int touchCount { get { return 0; } }
		public static Touch GetTouch(int index) { return touches[index]; }

		public static bool GetKey(KeyCode key) { return Held(held, key); }
		public static bool GetKeyDown(KeyCode key) { return Held(held, key) && !Held(previous, key); }
		// JoystickButtonN is button N of any pad.
		static bool Held(HashSet<KeyCode> keys, KeyCode key) {
			if (key >= KeyCode.JoystickButton0 && key <= KeyCode.JoystickButton19)
				for (int pad = 1; pad <= joystickNames.Length; pad++) if (keys.Contains(key + 20 * pad)) return true;
			return keys.Contains(key);
		}
		public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
		/// <summary>
		/// Unity's GetAxis smooths key-driven axes by their sensitivity and gravity; here it is the
		/// raw value.
		/// </summary>
		public static float GetAxis(string axisName) { return GetAxisRaw(axisName); }
		public static float GetAxisRaw(string axisName) {
			float v;
			// An axis name that was never set gives 0 here, where Unity throws for an axis not set
			// up in the input manager.
			return axes.TryGetValue(axisName, out v) ? v : 0f;
		}
		public static string[] GetJoystickNames() { return (string[])joystickNames.Clone(); }

		// What the host sets from its input script.
		public static void SetKey(KeyCode key, bool down) {
			if (down && held.Add(key) && (key == KeyCode.Backspace || key == KeyCode.Return)) typedNext += key == KeyCode.Backspace ? "\b" : "\n";
			if (!down) held.Remove(key);
		}
		public static void SetAxis(string axisName, float value) { axes[axisName] = value; }
		public static void SetMousePosition(float x, float y) { mousePosition = new Vector3(x, y, 0f); }
		public static void SetJoystickNames(string[] names) { joystickNames = names; }
		public static void Type(string text) { typedNext += text; }

		internal static void BeginFrame() {
			previous.Clear();
			previous.UnionWith(held);
			typed = typedNext;
			typedNext = "";
		}
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch {
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public enum KeyCode {
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, Delete = 127,
		KeypadEnter = 271, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
		RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308,
		Mouse0 = 323, Mouse1, Mouse2,
		JoystickButton0 = 330, JoystickButton1 = 331, JoystickButton2 = 332, JoystickButton3 = 333, JoystickButton4 = 334, JoystickButton5 = 335, JoystickButton6 = 336, JoystickButton7 = 337, JoystickButton8 = 338, JoystickButton9 = 339, JoystickButton10 = 340, JoystickButton11 = 341, JoystickButton12 = 342, JoystickButton13 = 343, JoystickButton14 = 344, JoystickButton15 = 345, JoystickButton16 = 346, JoystickButton17 = 347, JoystickButton18 = 348, JoystickButton19 = 349,
		Joystick1Button0 = 350, Joystick1Button1 = 351, Joystick1Button2 = 352, Joystick1Button3 = 353, Joystick1Button4 = 354, Joystick1Button5 = 355, Joystick1Button6 = 356, Joystick1Button7 = 357, Joystick1Button8 = 358, Joystick1Button9 = 359, Joystick1Button10 = 360, Joystick1Button11 = 361, Joystick1Button12 = 362, Joystick1Button13 = 363, Joystick1Button14 = 364, Joystick1Button15 = 365, Joystick1Button16 = 366, Joystick1Button17 = 367, Joystick1Button18 = 368, Joystick1Button19 = 369,
		Joystick2Button0 = 370, Joystick2Button1 = 371, Joystick2Button2 = 372, Joystick2Button3 = 373, Joystick2Button4 = 374, Joystick2Button5 = 375, Joystick2Button6 = 376, Joystick2Button7 = 377, Joystick2Button8 = 378, Joystick2Button9 = 379, Joystick2Button10 = 380, Joystick2Button11 = 381, Joystick2Button12 = 382, Joystick2Button13 = 383, Joystick2Button14 = 384, Joystick2Button15 = 385, Joystick2Button16 = 386, Joystick2Button17 = 387, Joystick2Button18 = 388, Joystick2Button19 = 389,
		Joystick3Button0 = 390, Joystick3Button1 = 391, Joystick3Button2 = 392, Joystick3Button3 = 393, Joystick3Button4 = 394, Joystick3Button5 = 395, Joystick3Button6 = 396, Joystick3Button7 = 397, Joystick3Button8 = 398, Joystick3Button9 = 399, Joystick3Button10 = 400, Joystick3Button11 = 401, Joystick3Button12 = 402, Joystick3Button13 = 403, Joystick3Button14 = 404, Joystick3Button15 = 405, Joystick3Button16 = 406, Joystick3Button17 = 407, Joystick3Button18 = 408, Joystick3Button19 = 409,
		Joystick4Button0 = 410, Joystick4Button1 = 411, Joystick4Button2 = 412, Joystick4Button3 = 413, Joystick4Button4 = 414, Joystick4Button5 = 415, Joystick4Button6 = 416, Joystick4Button7 = 417, Joystick4Button8 = 418, Joystick4Button9 = 419, Joystick4Button10 = 420, Joystick4Button11 = 421, Joystick4Button12 = 422, Joystick4Button13 = 423, Joystick4Button14 = 424, Joystick4Button15 = 425, Joystick4Button16 = 426, Joystick4Button17 = 427, Joystick4Button18 = 428, Joystick4Button19 = 429,
	}
}
