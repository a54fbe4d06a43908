using InControl;
using UnityEngine;
using Xunit;

public class CalibrationTests {
	// J5: a mapping saved for a pad is loaded by that pad's Calibration, and the remapped button acts as its key.
	[Fact]
	public void SavedMappingIsLoadedAndActsAsItsKey() {
		PlayerPrefs.SetString("button_action_0_a", "Action3");
		Input.SetJoystickNames(new[] { "Pad 1" });
		InputManager.Setup();
		Engine.RegisterScene("CalibrationTest", () => {
			GameObject calibrations = new GameObject("Calibrations");
			GameObject slot = new GameObject("Calibration0");
			slot.transform.parent = calibrations.transform;
			slot.AddComponent<Calibration>().playerNumber = 0;
		});
		Engine.Start("CalibrationTest");
		Engine.Step();

		Calibration calibration = Calibration.instances[0];
		Assert.Equal(InputControlType.Action3, calibration["a"].action);
		Input.SetKey(KeyCode.Joystick1Button2, true);
		Engine.Step();
		InputManager.Update();
		Assert.True(calibration.isButtonDown("a"));
	}
}
