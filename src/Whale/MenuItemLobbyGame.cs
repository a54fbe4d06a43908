/*
 * Joins a listed multiplayer game. value is split on dashes: part 0 is the level, parts 1 to 4 are
 * the game type, goal, team flag and player cap, and part 7 is the game GUID. Host and
 * single-player flags are cleared before the level loads.
 */
using UnityEngine;

namespace Whale{
	public class MenuItemLobbyGame : MenuItem {

		public override void activated ()
		{
			base.activated ();
			Debug.Log("Join game");
			PlayerPrefs.SetInt("joinMultiplayer", 1);
				
			PlayerPrefs.DeleteKey("hostMultiplayer");
			PlayerPrefs.DeleteKey("isSinglePlayer");
				
			// Fewer than eight parts throws IndexOutOfRangeException, and a non-numeric part in 1
			// to 4 makes int.Parse throw.
			string[] keyValues = value.Split('-');
				
			PlayerPrefs.SetString("selectedLevel", keyValues[0]);
			PlayerPrefs.SetInt("gameType", int.Parse(keyValues[1]));
			PlayerPrefs.SetInt("gameGoesUntil", int.Parse(keyValues[2]));
			PlayerPrefs.SetInt("isTeam", int.Parse(keyValues[3]));
			PlayerPrefs.SetInt("maxPlayers", int.Parse(keyValues[4]));
				
			PlayerPrefs.SetString("currentGameGUID", keyValues[7]);

			PlayerPrefs.Save();
				
			if(GameObject.Find("MenuMusic"))
			{
				Destroy(GameObject.Find("MenuMusic"));
			}
				
				
			Application.LoadLevel(keyValues[0]);
		}

	}
}
