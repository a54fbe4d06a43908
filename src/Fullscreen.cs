/*
 * Each mouse press inside this object's collider toggles between fullscreen at native resolution
 * and the windowed size it saved before going fullscreen.
 */
using UnityEngine;

public class Fullscreen : MonoBehaviour {
	private bool isFullScreen = false;
	private int oldWidth;
	private int oldHeight;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		if(Calibration.isMouseDownInCollider(collider)){
			if(!isFullScreen){
				oldWidth = Screen.width;
				oldHeight = Screen.height;
				Screen.SetResolution(Screen.currentResolution.width, Screen.currentResolution.height, true);
				isFullScreen = true;
			}else{
				Screen.SetResolution(oldWidth, oldHeight, false);
				isFullScreen = false;
			}
		}
	}
}
