/*
 * Continues to the next single-player level. Start looks up the scene's LevelProperties;
 * activation exits the running game, saves and loads the next level, hides the menu background,
 * disables selection and cleans up the end-of-level menu.
 */
using UnityEngine;

namespace Whale{
	public class MenuItemContinue : MenuItem {

		private LevelProperties levelProperties;

		public override void Start ()
		{
			base.Start ();
			
			if(GameObject.Find("LevelProperties"))
			{
				levelProperties = GameObject.Find("LevelProperties").GetComponent<LevelProperties>();
			}
		}

		public override void activated ()
		{
			base.activated ();
			
	
			GameController.instance.exitGame(true);
			
			string loadThisLevelName;
			// With more than one input device connected, DemoLevel3Final is replaced by BossLevel.
			if(levelProperties.nextLevelName == "DemoLevel3Final" && InControl.InputManager.Devices.Count > 1)
			{
				loadThisLevelName = "BossLevel";
			}else{
				loadThisLevelName = levelProperties.nextLevelName;
			}
			
			
			PlayerPrefs.SetString("selectedLevel", loadThisLevelName);
			
			PlayerPrefs.Save();
			
			Application.LoadLevel(loadThisLevelName);
			GameObject.Find("Menu Background").renderer.enabled = false;
			
			menu.selectEnabled = false;
			
			EndOfSinglePlayerLevelMenu endMenu = FindObjectOfType(typeof(EndOfSinglePlayerLevelMenu)) as EndOfSinglePlayerLevelMenu;
			
			endMenu.cleanUp();

			
		}
		
	}
}
