/*
 * Starts a story-mode level, or in campaign mode opens the multiplayer options screen set up for
 * this level. On the first story play, if TeachControls exists, the coroutine shows it and waits 5
 * seconds before loading. activatedSecondary opens the high-score scene for the selected level.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Whale {
public class MenuItemSinglePlayerMap : MenuItem
{
	IEnumerator waitATadIfFirstTime()
	{
		if(GameObject.Find("TeachControls") != null && PlayerPrefs.GetInt("firstTimePlayingStoryMode", 0) == 0)
		{
			// The flag is saved before the wait, so the tutorial is shown only once.
			PlayerPrefs.SetInt("firstTimePlayingStoryMode", 1);
			// MenuSelect moves through these links, so clearing them stops stick and key
			// navigation from leaving this item during the wait.
			up = null;
			down = null;
			left = null;
			right = null;

			GameObject teachControls = GameObject.Find("TeachControls").gameObject;
			teachControls.transform.position = new Vector3(teachControls.transform.position.x, teachControls.transform.position.y, -6);
			yield return new WaitForSeconds(5);
		}
	
		// CampaignMode 0 or unset loads the level directly. Otherwise the flag is deleted so it
		// applies to one choice only, and the level is set up as a non-team Race.
		if(PlayerPrefs.GetInt("CampaignMode") == 0){		
			PlayerPrefs.SetInt("isSinglePlayer", 1);
			
			if(GameObject.Find("MenuMusic") != null)
			{
				Destroy(GameObject.Find("MenuMusic"));
			}
			
			PlayerPrefs.SetString("selectedLevel", value);
			PlayerPrefs.Save();
			GlobalPersistent.instance.previousScene = GlobalPersistent.instance.lastLoadedScene;
			GlobalPersistent.instance.lastLoadedScene = value;
			
			Application.LoadLevel(value);

		}else{
            PlayerPrefs.DeleteKey("CampaignMode");
			PlayerPrefs.SetString("selectedLevel", value);
			PlayerPrefs.SetInt("gameType", (int)GameType.Race);
			PlayerPrefs.SetInt("isTeamOnly", 0);
			PlayerPrefs.Save();
				
			Destroy(transform.parent.gameObject);
			
			GlobalPersistent.instance.previousScene = GlobalPersistent.instance.lastLoadedScene;
			GlobalPersistent.instance.lastLoadedScene = "MultiplayerGameOptionsMenu";			
			Application.LoadLevelAdditive("MultiplayerGameOptionsMenu");
		}
	}
	
	public override void activated ()
	{
		StartCoroutine(waitATadIfFirstTime());
	}
	
	public override void activatedSecondary ()
	{
		// Uses the menu's current item, not this one, and does nothing in campaign mode.
		if(PlayerPrefs.GetInt("CampaignMode") == 0){
			PlayerPrefs.SetString("selectedLevel", menu.currentItem.value);
			Destroy(GameObject.Find("SinglePlayerMaps"));
			PlayerPrefs.Save();
			GlobalPersistent.instance.previousScene = GlobalPersistent.instance.lastLoadedScene;
			GlobalPersistent.instance.lastLoadedScene = "HighScore";
			Application.LoadLevelAdditive ("HighScore");
		}
	}
}
}
