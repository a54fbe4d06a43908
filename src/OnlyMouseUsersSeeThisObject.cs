using UnityEngine;

public class OnlyMouseUsersSeeThisObject : MonoBehaviour {

	// Use this for initialization
	void Start () {
		// Hidden as soon as any joystick is reported at start, even if a mouse is used.
		if(Input.GetJoystickNames().Length > 0) {
			gameObject.SetActive(false);
		}
	}

	// Update is called once per frame
	void Update () {
	
	}
}
