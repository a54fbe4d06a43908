/*
 * Respawns the first local player from the pause menu, then closes the menu, hides its background
 * and disables selection.
 */
using UnityEngine;

namespace Whale{
	public class MenuItemLastCheckpoint : MenuItem {

		public override void activated ()
		{
			base.activated ();
			
			// Acts only once the game has started or while fewer players are ready than the
			// maximum.
			if(GameController.instance.gameStarted || GameController.instance.readyPlayerCount < GameController.instance.maxPlayers)
			{
				
				
				GameController.instance.pauseMenuClosed();
				
				if(GameController.instance.isSinglePlayer)
				{
					Player.localPlayers[0].respawn(Random.value);
				}else{
					// In multiplayer the respawn goes out as an RPC to all, so every peer receives
					// the same random value.
					Player.localPlayers[0].networkView.RPC("respawn", RPCMode.All, Random.value);
				}
				
				GameObject.Find("Menu Background").renderer.enabled = false;
				menu.selectEnabled = false;
			}

		}
	}
}
