/*
 * Like retry, it exits the game and reloads selectedLevel, then disables menu selection, with no
 * end-of-level cleanup.
 */
using UnityEngine;

namespace Whale {
public class MenuItemStartOver : MenuItem
{
	public override void activated ()
	{
		base.activated ();
		GameController.instance.exitGame(true);
		Application.LoadLevel(PlayerPrefs.GetString("selectedLevel", "MenuTemplate"));
		
		GameObject.Find("Menu Background").renderer.enabled = false;
		menu.selectEnabled = false;
	}
}
}
