/*
 * Returns from a finished single-player level to the single-player map list. It stores
 * SinglePlayerMaps as the menu to open, clears the high-score recording, exits the game, hides the
 * background, cleans up the end menu and loads MenuTemplate.
 */
using UnityEngine;

namespace Whale
{
	public class MenuItemLevelSelect : MenuItem {

		public override void activated ()
		{
			base.activated ();
			menu.selectEnabled = false;

			PlayerPrefs.SetString("loadMenu", "SinglePlayerMaps");
			PlayerPrefs.Save();

			GlobalPersistent.instance.highScoreRecording = null;
			GameController.instance.exitGame(true);
			GameObject.Find("Menu Background").renderer.enabled = false;

			EndOfSinglePlayerLevelMenu endMenu = FindObjectOfType(typeof(EndOfSinglePlayerLevelMenu)) as EndOfSinglePlayerLevelMenu;
			endMenu.cleanUp();

			Application.LoadLevel("MenuTemplate");
		}
	}
}
