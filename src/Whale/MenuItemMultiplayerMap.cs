/*
 * Picks a multiplayer map: saves the map, game type and team-only flags, destroys the current menu
 * and loads the multiplayer options menu additively. The previous scene is recorded so that menu's
 * back item can return to it.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Whale{
	public class MenuItemMultiplayerMap : MenuItem {

		public GameType gameType;
			
		private static List<string> teamOnlyMaps = new List<string>();
		public bool isTeamOnly;

		public override void activated ()
		{
			
			
			PlayerPrefs.SetString("selectedLevel", value);
			PlayerPrefs.SetInt("gameType", (int)gameType);
			
			// A team-only map also forces isTeam to 1, while any other map leaves the stored
			// isTeam value unchanged.
			if(isTeamOnly)
			{
				PlayerPrefs.SetInt("isTeamOnly", 1);
				PlayerPrefs.SetInt("isTeam", 1);
			}else{
				PlayerPrefs.SetInt("isTeamOnly", 0);
			}
			
			
			PlayerPrefs.Save();
			Destroy(transform.parent.gameObject);
			GlobalPersistent.instance.previousScene = GlobalPersistent.instance.lastLoadedScene;
			GlobalPersistent.instance.lastLoadedScene = "MultiplayerGameOptionsMenu";
			Application.LoadLevelAdditive("MultiplayerGameOptionsMenu");

		}
		
	}
}
