/*
 * Saves the options menu's preferences before running the shared go-back sequence.
 */
using UnityEngine;

namespace Whale
{
	public class MenuItemGoBackOptionsMenu : MenuItemGoBack {
		
		public override void goBack ()
		{			
			
			FindObjectOfType<OptionsMenu>().savePrefs();
			
			base.goBack();
		}
	}	
}
