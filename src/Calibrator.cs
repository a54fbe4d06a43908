/*
 * Walks the player through mapping each named entry of a stored Calibration to an InControl
 * control, one entry per press. Start picks the Calibration from Calibration.instances by the
 * saved "calibrationController" index, fills the axis table and sets up the prompt texts. Update
 * then polls the device each frame and assigns the first eligible active control to the current
 * entry until every entry is mapped. After that, A or start saves and loads "MenuTemplate", and B
 * restarts from the first entry.
 */
using InControl;
using UnityEngine;

class Calibrator : MonoBehaviour
{
	Calibration calibration;
	string currentCalibrationKey;
	InputControlType lastCalibrationKeyCode;
	int currentCalibrationIndex;
	int lastCalibrationAxisIndex = -1;
	GameObject endOfCalibrationA;
	GameObject endOfCalibrationB;
	/// <summary>
	/// Indexed by the int value of an InputControlType. Only the six stick and trigger types set in
	/// Start are true, so Update can match axis entries to axis controls.
	/// </summary>
	bool[] stupidIsAxisListBecauseInControlIsDumb = new bool[71];
	
	void Start () {
		stupidIsAxisListBecauseInControlIsDumb[(int)InputControlType.LeftStickX] = true;
		stupidIsAxisListBecauseInControlIsDumb[(int)InputControlType.LeftStickY] = true;
		stupidIsAxisListBecauseInControlIsDumb[(int)InputControlType.RightStickX] = true;
		stupidIsAxisListBecauseInControlIsDumb[(int)InputControlType.RightStickY] = true;
		stupidIsAxisListBecauseInControlIsDumb[(int)InputControlType.LeftTrigger] = true;
		stupidIsAxisListBecauseInControlIsDumb[(int)InputControlType.RightTrigger] = true;
		calibration = Calibration.instances[PlayerPrefs.GetInt("calibrationController")];
		currentCalibrationIndex = 0;
		currentCalibrationKey = calibration.buttonNames[currentCalibrationIndex];
		GameObject.Find("SubText").GetComponent<TextMesh>().text = calibration.buttons[currentCalibrationKey].calibrationText;
		// Hides each per-button prompt that exists in the scene, so only ButtonText_start is
		// visible afterwards.
		foreach(string currentCalibrationKey in calibration.buttonNames){
			if(GameObject.Find("ButtonText_" + currentCalibrationKey)){
				GameObject.Find("ButtonText_" + currentCalibrationKey).renderer.enabled = false;
			}
		}
		GameObject.Find("ButtonText_start").renderer.enabled = true;
		endOfCalibrationA = GameObject.Find("ButtonText_endOfCalibrationA");
		endOfCalibrationA.renderer.enabled = false;
		endOfCalibrationB = GameObject.Find("ButtonText_endOfCalibrationB");
		endOfCalibrationB.renderer.enabled = false;
	}
	
	void Update () {
		if(currentCalibrationIndex < calibration.buttonNames.Count){
			CalibrationThing calibrationThing = calibration.buttons[currentCalibrationKey];
			bool mappedSomething = false;
			// Scans control types from LeftStickX up to 69 and stops at the first one that passes
			// every check, so at most one entry is mapped per frame.
			for(int currentCalibrationKeyCode = (int)InputControlType.LeftStickX; currentCalibrationKeyCode < 70; ++currentCalibrationKeyCode){
				// Skips the most recently mapped control. This matters after a restart, when it
				// holds B's control and checkIfCalibrationButtonAlreadyUsed covers no entries yet.
				if(lastCalibrationKeyCode == (InputControlType)currentCalibrationKeyCode){
					continue;
				}
				if(checkIfCalibrationButtonAlreadyUsed((InputControlType)currentCalibrationKeyCode)){
					continue;
				}
				// An axis entry accepts only controls flagged in the axis table, and a button
				// entry accepts only controls that are not flagged.
				if(calibrationThing.isAxis != stupidIsAxisListBecauseInControlIsDumb[currentCalibrationKeyCode]){
					continue;
				}
				if(calibration.device.GetControl((InputControlType)currentCalibrationKeyCode)){
					calibrationThing.action = (InputControlType)currentCalibrationKeyCode;
					lastCalibrationKeyCode = calibrationThing.action;
					mappedSomething = true;
					Debug.Log("Mapped button " + (InputControlType)currentCalibrationKeyCode);
					break;
				}
			}
			if(mappedSomething){
				++currentCalibrationIndex;
				if(currentCalibrationIndex < calibration.buttonNames.Count){
					MasterAudio.FireCustomEvent("Calibration button accepted");
					GameObject.Find("ButtonText_" + currentCalibrationKey).renderer.enabled = false;
					currentCalibrationKey = calibration.buttonNames[currentCalibrationIndex];
					calibrationThing = calibration.buttons[currentCalibrationKey];
					GameObject.Find("SubText").GetComponent<TextMesh>().text = calibrationThing.calibrationText;
					GameObject.Find("ButtonText_" + currentCalibrationKey).renderer.enabled = true;
				}else{
					MasterAudio.FireCustomEvent("Calibration finished");
					GameObject.Find("ButtonText_rightTrigger").renderer.enabled = false;
					GameObject.Find("TitleText2").GetComponent<TextMesh>().text = string.Empty;
					GameObject.Find("TitleText3").GetComponent<TextMesh>().text = string.Empty;
					GameObject.Find("SubText").GetComponent<TextMesh>().text = "Press <b>A</b> to continue game";
					GameObject.Find("SubText2").GetComponent<TextMesh>().text = "or";
					GameObject.Find("ButtonText_endOfCalibrationA").renderer.enabled = true;
					GameObject.Find("SubText3").GetComponent<TextMesh>().text = "Press <b>B</b> to start over";
					GameObject.Find("ButtonText_endOfCalibrationB").renderer.enabled = true;
				}
			}
		}
		else if(calibration.device.GetControl(calibration.buttons["a"].action) || calibration.device.GetControl(calibration.buttons["start"].action))
		{
			// Reached only once every entry is mapped. A and start are read through their newly
			// mapped actions, and this branch wins if B is also down.
			Network.Disconnect();
			calibration.save();
			Application.LoadLevel("MenuTemplate");
		}
		else if(calibration.device.GetControl(calibration.buttons["b"].action))
		{
			// With the index back at 0, checkIfCalibrationButtonAlreadyUsed ignores the old
			// mappings, which are overwritten as entries are mapped again.
			GameObject.Find("ButtonText_endOfCalibrationA").renderer.enabled = false;
			GameObject.Find("ButtonText_endOfCalibrationB").renderer.enabled = false;
			GameObject.Find("ButtonText_start").renderer.enabled = true;
			currentCalibrationIndex = 0;
			currentCalibrationKey = calibration.buttonNames[currentCalibrationIndex];
			CalibrationThing calibrationThing = calibration.buttons[currentCalibrationKey];
			// Keeps the B press that triggered the restart from being mapped to the first entry.
			lastCalibrationKeyCode = calibration.buttons["b"].action;
			GameObject.Find("SubText").GetComponent<TextMesh>().text = calibrationThing.calibrationText;
			GameObject.Find("SubText2").GetComponent<TextMesh>().text = string.Empty;
			GameObject.Find("SubText3").GetComponent<TextMesh>().text = string.Empty;
		}
	}
	
	/// <summary>
	/// Reports whether key is already the action of an entry before the current one. With
	/// currentCalibrationIndex 2, only entries 0 and 1 are checked.
	/// </summary>
	bool checkIfCalibrationButtonAlreadyUsed(InputControlType key){
		for(int i = 0; i < currentCalibrationIndex; ++i){
			CalibrationThing calibrationThing = calibration.buttons[calibration.buttonNames[i]];
			if(calibrationThing.action == key){
				return true;
			}
		}
		return false;
	}
}
