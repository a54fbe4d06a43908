/*
 * Exits the game and reloads selectedLevel, or MenuTemplate if unset. It then hides the background
 * and cleans up the end-of-level menu.
 */
using UnityEngine;

namespace Whale {
public class MenuItemRetry : MenuItem
{
	public override void activated ()
	{
		base.activated ();
		GameController.instance.exitGame(true);
		Application.LoadLevel(PlayerPrefs.GetString("selectedLevel", "MenuTemplate"));
		
		GameObject.Find("Menu Background").renderer.enabled = false;
		((EndOfSinglePlayerLevelMenu)FindObjectOfType(typeof(EndOfSinglePlayerLevelMenu))).cleanUp();
	}
}
}
