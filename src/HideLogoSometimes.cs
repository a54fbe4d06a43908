/*
 * Enables this renderer only while the last loaded scene is one of three menu scenes, and rechecks
 * every frame.
 */
using UnityEngine;

public class HideLogoSometimes : MonoBehaviour
{

	// Update is called once per frame
	void Update ()
	{
		if (GlobalPersistent.instance.lastLoadedScene == "MainMenu" || GlobalPersistent.instance.lastLoadedScene == "MultiplayerMenu" 
			|| GlobalPersistent.instance.lastLoadedScene == "MultiplayerGameTypeMenu") {
			renderer.enabled = true;
		} else {
			renderer.enabled = false;
		}
	}
}
