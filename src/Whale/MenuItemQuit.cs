/*
 * Quits from the pause menu: it closes the pause menu, clears any high-score recording, and exits
 * the game. It then hides the background and disables selection so this menu stops reacting.
 */
using UnityEngine;

namespace Whale {
public class MenuItemQuit : MenuItem
{
	public override void activated ()
	{
		MasterAudio.FireCustomEvent("Exit Game");
		GameController.instance.pauseMenuClosed();
		
		if(GlobalPersistent.instance != null)
		{
			GlobalPersistent.instance.highScoreRecording = null;
		}
		
		GameController.instance.exitGame(false);	
		
		GameObject.Find("Menu Background").renderer.enabled = false;
		menu.selectEnabled = false;
	}
}
}
