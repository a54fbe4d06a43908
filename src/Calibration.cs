/*
 * Maps named controls to device inputs for one player, or to a raw Unity key for "select". Each
 * instance registers in a static array slot chosen by playerNumber and survives scene loads.
 * Update works out per-frame press edges for raw keys and for the positive and negative buttons.
 * The static *Any helpers scan every slot, and save and load persist each mapping in PlayerPrefs
 * under the player number.
 */
using UnityEngine;
using System.Collections.Generic;
using InControl;

public class Calibration : MonoBehaviour {
	public int playerNumber;
	public Whale.ControllerType controllerType;
	private bool positiveButtonDown;
	private bool negativeButtonDown;
	public bool positiveButtonPressed;
	public bool negativeButtonPressed;
	/// <summary>
	/// There are ten slots indexed by playerNumber, so playerNumber must be 0 to 9 or Start throws.
	/// </summary>
	public static Calibration[] instances = new Calibration[10];
	
	public Dictionary<string, CalibrationThing> buttons = new Dictionary<string, CalibrationThing>();
	public List<string> buttonNames = new List<string>();
	public InputDevice device;

	public bool canControl = true;

	private bool firstUpdate = true;
	private Camera camera;


	private void Start () {
		// Registration happens before the device check. An instance without a device has no
		// entries, so its lookups give false or 0.
		instances[playerNumber] = this;


		// For example, with two devices connected, player number 2 gets no device and no entries.
		if (InputManager.Devices.Count <= playerNumber) {
			return;
		}
		device = InputManager.Devices[playerNumber];
		// Both this object and its parent are kept across scene loads, so this object must have a
		// parent.
		DontDestroyOnLoad(transform.parent.gameObject);
		DontDestroyOnLoad(gameObject);

		// The order of these calls fixes buttonNames, which Update, save and load iterate over.
		addEntry("start",
		         new CalibrationThing("Press              to begin", 
		                              InputControlType.Start,
		                              false));
		// "select" uses the KeyCode constructor, so Update polls it with Input.GetKey instead of
		// the device.
		addEntry("select",
         		new CalibrationThing("Press               button", 
         	                      	KeyCode.JoystickButton6,
         	                      	false));
		addEntry("a",
		         new CalibrationThing("Press the <b>A</b> button", 
		                              InputControlType.Action1,
		                              false));
		addEntry("b",
			     new CalibrationThing("Press the <b>B</b> button", 
		                              InputControlType.Action2,
		                              false));
		addEntry("x",
		         new CalibrationThing("Press the <b>X</b> button", 
		                              InputControlType.Action3,
		                              false));
		addEntry("y",
		         new CalibrationThing("Press the <b>Y</b> button", 
		                              InputControlType.Action4,
		                              false));
		addEntry("dPadVertical",
		         new CalibrationThing("Press           on the d-pad", 
		                              InputControlType.DPadUp,
		                              false));
		addEntry("dPadHorizontal",
		         new CalibrationThing("Press              on the d-pad", 
		                              InputControlType.DPadRight,
		                              false));
		// Stick and trigger entries are flagged as axes; buttons are not.
		addEntry("leftJoystickVertical",
		         new CalibrationThing("Push           on left joystick", 
		                              InputControlType.LeftStickY,
		                              true));
		addEntry("leftJoystickHorizontal",
		         new CalibrationThing("Push              on left joystick", 
		                              InputControlType.LeftStickX,
		                              true));
		addEntry("leftBumper",
			     new CalibrationThing("Press             bumper", 
			                          InputControlType.LeftBumper,
			                          false));
		addEntry("leftTrigger",
		     new CalibrationThing("Pull             trigger", 
		                          InputControlType.LeftTrigger,
		                          true));
		addEntry("rightJoystickVertical",
		         new CalibrationThing("Push           on right joystick", 
		                              InputControlType.RightStickY,
		                              true));
		addEntry("rightJoystickHorizontal",
		         new CalibrationThing("Push              on right joystick", 
		                              InputControlType.RightStickX,
		                              true));
		addEntry("rightBumper",
			     new CalibrationThing("Press              bumper", 
			                          InputControlType.RightBumper,
			                          false));
		addEntry("rightTrigger",
		     new CalibrationThing("Pull              trigger", 
		                          InputControlType.RightTrigger,
		                          true));

		// load replaces each default action with any action saved for this player.
		load ();
	}

	void Update () {
		// On the first frame, the current down states are recorded so a button already held is not
		// seen as a fresh press.
		if (firstUpdate) {
			if (GameObject.Find("GUICamera")) {
				camera = GameObject.Find("GUICamera").GetComponent<Camera>();
			}
			positiveButtonDown = isPositiveButtonDown();
			negativeButtonDown = isNegativeButtonDown();
			
			firstUpdate = false;
		}

		
		foreach (string name in buttonNames) {
			CalibrationThing ct = buttons[name];
			if (ct.isUnityButton) {
				bool isDown = Input.GetKey(ct.unityButton);
				// The button counts as pressed only on the frame its key goes from up to down.
				ct.unityButtonPressed = isDown && !ct.unityButtonDown;
				ct.unityButtonDown = isDown;
			}
		}



		// A press is a change from not down last frame to down now. The stored states are then
		// refreshed for the next frame.
		positiveButtonPressed = !positiveButtonDown && isPositiveButtonDown();
		negativeButtonPressed = !negativeButtonDown && isNegativeButtonDown();
		positiveButtonDown = isPositiveButtonDown();
		negativeButtonDown = isNegativeButtonDown();

	}

	// is button down regardless of player number
	public static bool isButtonDownAny (string buttonName) {
		// Returns true at the first registered instance reporting the button; empty slots are
		// skipped.
		for (int i = 0; i < instances.Length; i++) {
			if (instances[i] && instances[i].isButtonDown(buttonName)) {
				return true;
			}
		}
		return false;
	}
	// is button down on this calibration
	public bool isButtonDown (string buttonName) {


		CalibrationThing ct;
		// For an unknown name, TryGetValue leaves ct null, so the result is false.
		buttons.TryGetValue(buttonName, out ct);
		if (ct == null) {
			return false;
		}
		if (ct.isUnityButton) {
			return Input.GetKey(buttons[buttonName].unityButton);
		}
		// The device's control for the mapped action gives the held state.
		return device.GetControl(ct.action).IsPressed;
		
	
	}
	// was button pressed regardless of player number
	public static bool buttonPressedAny (string buttonName) {
		for (int i = 0; i < instances.Length; i++) {
			if (instances[i] && instances[i].buttonPressed(buttonName)) {
				return true;
			}
		}
		return false;
	}
	// was button pressed on this calibration
	public bool buttonPressed (string buttonName) {
	
		CalibrationThing ct;
		buttons.TryGetValue(buttonName, out ct);
		if (ct == null) {
			return false;
		}
		if (!ct.isUnityButton) {
			// Device entries use the device's own pressed flag. Raw keys use the edge computed in
			// Update, so the result depends on Update having already run this frame.
			return device.GetControl(ct.action).WasPressed;
		}
		return ct.unityButtonPressed;
	}
	// does the just get the axis value regardless of the player number
	public static float getValueAny(string buttonName) {
		for (int i = 0; i < instances.Length; i++) {
			// Returns the first non-zero value in slot order. For example, player 0 at 0 and
			// player 1 at -0.7 gives -0.7.
			if (instances[i] && instances[i].getValue(buttonName) != 0f) {
				return instances[i].getValue(buttonName);
			}
		}
		return 0;
	}
	// gets the value on this calibration
	public float getValue(string buttonName) {
		CalibrationThing ct;
		buttons.TryGetValue(buttonName, out ct);
		if (ct == null) {
			return 0;
		} 
		// In the web player, triggers read Unity's raw axes by joystick number; for example,
		// player 0's left trigger reads "joystick 1 analog 8".
		if (Application.isWebPlayer) {
			if (buttonName == "leftTrigger") {
				return Input.GetAxis ("joystick " + (playerNumber + 1) + " analog 8");
			} else if (buttonName == "rightTrigger") {
				return Input.GetAxis ("joystick " + (playerNumber + 1) + " analog 9");
			} 
		}
	 
		return device.GetControl(ct.action).Value;
	}

	private void addEntry (string key, CalibrationThing thing) {
		// The list and dictionary are kept in step. Dictionary.Add throws on a repeated key, so
		// each name can be added only once.
		buttonNames.Add(key);
		buttons.Add(key, thing);
	}

	public void save () {
		foreach (string name in buttonNames) {
			// For example, player 0's "a" is stored under "button_action_0_a" as an enum name such
			// as "Action1".
			PlayerPrefs.SetString("button_action_" + playerNumber + "_" + name, buttons[name].action.ToString ());
		}
		// The controller type is saved, but load restores only the actions.
		PlayerPrefs.SetString("button_controllerType_" + playerNumber, controllerType.ToString());
		PlayerPrefs.Save();
	}

	public void load () {
		foreach (string name in buttonNames) {
			// The current action's name is the default, so a missing key keeps the mapping
			// unchanged. Enum.Parse throws if the stored string is not a member name.
			buttons[name].action = (InputControlType)(int)System.Enum.Parse(typeof(InputControlType), PlayerPrefs.GetString ("button_action_" + playerNumber + "_" + name, buttons[name].action.ToString()));
		}
	}

	public CalibrationThing this[string key] {
		get {
			// Unlike the lookup methods, this indexer throws for an unknown name.
			return buttons[key];
		}
	}
	
	public static bool isPositiveButtonDownAny () {
		for (int i = 0; i < instances.Length; i++) {
			if (instances[i] && instances[i].isPositiveButtonDown()) {
				return true;
			}
			// Enter on the keyboard counts on the frame it is pressed, checked on each pass
			// through the slots.
			if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter)) {
				return true;
			}
		}
		return false;
	}
	
	public bool isPositiveButtonDown () {
		// The keyboard keys use GetKeyDown, so they report only on the pressing frame, while a
		// held A reports every frame.
		return isButtonDown("a") || Input.GetKeyDown(KeyCode.Space) || Input.GetKeyDown(KeyCode.Return);
	}
	
	public static bool isNegativeButtonDownAny () {
		for (int i = 0; i < instances.Length; i++) {
			if (instances[i] && instances[i].isNegativeButtonDown()) {
				return true;
			}
		}
		return false;
	}
	
	public bool isNegativeButtonDown () {
		return isButtonDown("b") || Input.GetKeyDown(KeyCode.Escape);
	}
	
	public static bool isMouseDownInCollider(Collider c) {
		// This needs an object named GUICamera. The mouse ray is tested against the collider up to
		// 100 units away.
		if (Input.GetMouseButtonDown(0) && GameObject.Find ("GUICamera")) {
			Camera camera = GameObject.Find ("GUICamera").GetComponent<Camera>();
			RaycastHit hit;
			if (c.Raycast(camera.ScreenPointToRay(Input.mousePosition), out hit, 100.0f)) {
				return true;
			} else {
				return false;
			}
		} else {
			return false;
		}
	}

	public static bool positiveButtonPressedAny {
		get {
			if (Input.GetKeyDown(KeyCode.Space) || Input.GetKeyDown(KeyCode.Return)) {
				return true;
			}
			// Checks one slot per connected device, reading the pressed flag of that instance's A
			// mapping directly.
			for (int i = 0; i < InputManager.Devices.Count; i++) {
				if (instances[i] && instances[i].device.GetControl(instances[i]["a"].action).WasPressed) {
					return true;
				}
			}
			return false;
		}
	}
	
	public static bool negativeButtonPressedAny {
		get {
			if (Input.GetKeyDown(KeyCode.Escape)) {
				return true;
			}
			for (int i = 0; i < InputManager.Devices.Count; i++) {
				// This mirrors the positive check, using Escape and each instance's B mapping.
				if (instances[i] && instances[i].device.GetControl(instances[i]["b"].action).WasPressed) {
					return true;
				}
			}
			return false;
		}
	}
}


/// <summary>
/// A single mapping entry: either a device action, or a Unity KeyCode when isUnityButton is set.
/// Its pressed and down flags are written each frame by Calibration.Update.
/// </summary>
public class CalibrationThing {
	public InputControlType action;
	public bool isAxis;
	
	//used for the select button
	public bool isUnityButton;
	public bool unityButtonPressed;
	public bool unityButtonDown;
	public KeyCode unityButton;
	
	
	public string calibrationText;
	public CalibrationThing(string calibrationText, InputControlType action, bool isAxis = false) {
		this.calibrationText = calibrationText;
		this.action = action;
		this.isAxis = isAxis;

	}

	/// <summary>
	/// This constructor leaves action at the enum's default value, which save still writes and load
	/// reads back.
	/// </summary>
	public CalibrationThing(string calibrationText, KeyCode button, bool isAxis = false) {
		this.calibrationText = calibrationText;
		this.isAxis = isAxis;
		this.unityButton = button;
		this.isUnityButton = true;
	}
}
