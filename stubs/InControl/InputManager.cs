// Replacement for the InControl input plug-in: one InputDevice per engine joystick name, each control read every
// Update() from the engine's joystick buttons and axes through one fixed pad layout (buttons 0-3 Action1-4, 4/5
// bumpers, 6 back, 7 start; axes 1/2 left stick, 4/5 right stick, 6/7 d-pad, 9/10 triggers; up and right positive). A d-pad
// control reads its axis signed (DPadUp is +1 up and -1 down), so a calibrated d-pad entry works as an axis.
using System.Collections.Generic;
using UnityEngine;

namespace InControl {
	public enum InputControlType {
		None = 0,
		LeftStickX, LeftStickY, RightStickX, RightStickY,
		DPadUp, DPadDown, DPadLeft, DPadRight,
		LeftTrigger, RightTrigger, LeftBumper, RightBumper,
		Action1, Action2, Action3, Action4,
		Back, Start
	}

	public class InputControl {
		float value, lastValue;
		bool pressed, wasPressed;

		public float Value { get { return value; } }
		public bool IsPressed { get { return pressed; } }
		public bool WasPressed { get { return wasPressed; } }
		public bool WasReleased { get { return !pressed && lastValue != 0f; } }

		// A stick counts as pressed when pushed either way; a d-pad direction, trigger or button only
		// when its value is positive.
		internal void Set(float newValue, bool stick) {
			lastValue = value;
			bool wasDown = pressed;
			value = newValue;
			pressed = (stick ? Mathf.Abs(newValue) : newValue) > 0.5f;
			wasPressed = pressed && !wasDown;
		}

		public static implicit operator bool(InputControl control) { return control.IsPressed; }
		public static implicit operator float(InputControl control) { return control.Value; }
	}

	public class InputDevice {
		readonly int joystick;
		readonly Dictionary<int, InputControl> controls = new Dictionary<int, InputControl>();

		public string Name { get; private set; }

		public InputDevice(string name, int joystick) {
			Name = name;
			this.joystick = joystick;
		}

		public InputControl GetControl(InputControlType type) {
			InputControl control;
			if (!controls.TryGetValue((int)type, out control)) {
				controls[(int)type] = control = new InputControl();
			}
			return control;
		}

		float Axis(int axis) { return Input.GetAxisRaw("joystick " + joystick + " axis " + axis); }
		float Button(int button) { return Input.GetKey((KeyCode)((int)KeyCode.Joystick1Button0 + (joystick - 1) * 20 + button)) ? 1f : 0f; }

		internal bool Update() {
			float[] values = {
				0f, Axis(1), Axis(2), Axis(4), Axis(5),
				Axis(7), -Axis(7), -Axis(6), Axis(6),
				Axis(9), Axis(10), Button(4), Button(5),
				Button(0), Button(1), Button(2), Button(3),
				Button(6), Button(7)
			};
			bool active = false;
			for (int i = 1; i < values.Length; i++) {
				GetControl((InputControlType)i).Set(values[i], i <= (int)InputControlType.RightStickY);
			}
			foreach (KeyValuePair<int, InputControl> kv in controls) {
				if (kv.Key >= values.Length) {
					kv.Value.Set(0f, false);
				}
				active |= kv.Value.WasPressed;
			}
			return active;
		}
	}

	public static class InputManager {
		public static List<InputDevice> Devices { get; private set; } = new List<InputDevice>();
		public static InputDevice ActiveDevice { get; private set; }
		public static bool EnableXInput { get; set; }

		public static void Setup() {
			Devices = new List<InputDevice>();
			string[] names = Input.GetJoystickNames();
			for (int i = 0; i < names.Length; i++) {
				Devices.Add(new InputDevice(names[i], i + 1));
			}
			ActiveDevice = Devices.Count > 0 ? Devices[0] : null;
		}

		public static void Update() {
			foreach (InputDevice device in Devices) {
				if (device.Update()) {
					ActiveDevice = device;
				}
			}
		}
	}
}
