/*
 * Leaves for the menu scene when Escape is pressed, this object's collider is clicked, or a
 * negative button is pressed in CreditsScene: it disconnects from the network, stores
 * "OptionsMenu" under loadMenu and loads MenuTemplate.
 */
using UnityEngine;

public class ExitCalibration : MonoBehaviour
{
	private Calibration input;
	// Use this for initialization
	void Start ()
	{
		input = FindObjectOfType(typeof(Calibration)) as Calibration;	
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(Input.GetKeyDown(KeyCode.Escape) || Calibration.isMouseDownInCollider(collider) || (Application.loadedLevelName == "CreditsScene" && Calibration.isNegativeButtonDownAny()))
		{
			Network.Disconnect();
			PlayerPrefs.SetString("loadMenu","OptionsMenu");
			Application.LoadLevel("MenuTemplate");
		}
	}
}
