/*
 * Starts the hosted game only when the connected input devices do not outnumber the max-players
 * slider. It then saves the options, removes the menu music and loads selectedLevel.
 */
using UnityEngine;

namespace Whale {
public class MenuItemStartMultiplayerGame : MenuItem {
	public override void activated () {
		if(InControl.InputManager.Devices.Count
			<= GameObject.Find("MultiplayerGameOptionsMenu").GetComponent<MultiplayerGameOptionsMenu>().slider1.value){
			Debug.Log("YESO");
			// This check reads the stored value before savePrefs overwrites it just below, and
			// only logs.
			if(PlayerPrefs.GetInt("maxPlayers") == 0)
			{
				Debug.Log("max players not set bad");
			}
			Object.FindObjectOfType<MultiplayerGameOptionsMenu>().savePrefs();
			
			if(GameObject.Find("MenuMusic") != null)
			{
				Destroy(GameObject.Find("MenuMusic"));
			}
					
			Application.LoadLevel(PlayerPrefs.GetString("selectedLevel"));
		}
	}
}
}
