using UnityEngine;

public class OnlyControllerUsersSeeThisObject : MonoBehaviour {

	// Use this for initialization
	void Start () {
		// Hidden when no joystick is reported at start; plugging one in later does not show it.
		if(Input.GetJoystickNames().Length < 1) {
			gameObject.SetActive(false);
		}
	}

	// Update is called once per frame
	void Update () {
	
	}
}
