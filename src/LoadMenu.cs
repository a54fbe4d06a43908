/*
 * Sets up the menu scene: resets gravity, switches music to the Menu playlist and loads additively
 * the scene named in the one-shot loadMenu preference. That preference is deleted, so later loads
 * fall back to MainMenu.
 */
using UnityEngine;

public class LoadMenu : MonoBehaviour {
	
	// Use this for initialization
	void Awake () {
		Physics.gravity = new Vector3(0, -9.8f, 0);
		PlaylistController.Instances[0].ChangePlaylist("Menu", true);
		
		string levelToLoad = PlayerPrefs.GetString("loadMenu", "MainMenu");
		PlayerPrefs.DeleteKey("loadMenu");
		PlayerPrefs.Save();
		print(levelToLoad);
		GlobalPersistent.instance.lastLoadedScene = levelToLoad;
		Application.LoadLevelAdditive(levelToLoad);
		
	}
}
