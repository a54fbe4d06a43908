/*
 * Plays the exit sound event and quits the application, skipping the base activation sound.
 */
using UnityEngine;

namespace Whale
{
	public class MenuItemExitGame : MenuItem {

		public override void activated ()
		{
			MasterAudio.FireCustomEvent("Exit to desktop");
			Application.Quit();
		}
		
	}
}
