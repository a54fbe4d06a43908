/*
 * Same teardown as the level-select item, but it stores MainMenu as the menu MenuTemplate should
 * open.
 */
using UnityEngine;

namespace Whale{
	public class MenuItemMainMenu : MenuItem {

		public override void activated ()
		{
			base.activated ();
			menu.selectEnabled = false;

			PlayerPrefs.SetString("loadMenu", "MainMenu");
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
