using UnityEngine;

namespace Whale {
	
	public class MenuItemGoBackMultiplayerOptionsMenu : MenuItemGoBack {
		//Always goes back to the "backwards" scene.
		
		public void Awake()
		{
			// Read in Awake so the target is set before the base methods use it.
			sceneName = GlobalPersistent.instance.previousScene;
		}
		
		public override void goBack ()
		{			
			
			// Settings are saved before leaving.
			FindObjectOfType<MultiplayerGameOptionsMenu>().savePrefs();
			
			base.goBack();
		}
	}	
}
