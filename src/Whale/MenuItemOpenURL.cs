/*
 * Opens value as a link and then resets the menu so it can be used again.
 */
using UnityEngine;

namespace Whale{
	public class MenuItemOpenURL : MenuItem {
		public bool additive = true;
		
		public override void activated ()
		{
			Debug.Log("happening:??");
			// An empty value returns before the sound plays.
			if(value == string.Empty)
			{
				return;
			}
			
			base.activated ();
			
			if(Application.platform == RuntimePlatform.WindowsWebPlayer || Application.platform == RuntimePlatform.OSXWebPlayer)
			{
				// Backslashes and single quotes are escaped so the link cannot break out of the
				// quoted string in the script.
				string escapedValue = value == null ? value : value.Replace("\\", "\\\\").Replace("'", "\\'");
				Application.ExternalEval("window.open('"+escapedValue+"', '_top');");
			}else{
				Application.OpenURL(value);	
			}
			
			
			Player.localPlayers[0].respawn(Random.value);
			menu.selectEnabled = true;
			// Clearing the shared hook flag re-enables aiming and firing, and clearing isSelected
			// makes the next LateUpdate run justBecameSelected again.
			menu.menuPlayerAlreadyShotHook = false;
			isSelected = false;
		}
	}
}
