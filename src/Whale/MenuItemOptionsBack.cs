using UnityEngine;

namespace Whale {
public class MenuItemOptionsBack : MenuItem {
	public void Update(){
		if(Calibration.negativeButtonPressedAny && GameObject.Find("GameController") != null) {goBack();}//allows B button to replace esc button, in game only as activated
	}

	public override void activated () {
		// Outside a game nothing happens here, nor on B or escape in Update: there is no pause
		// menu to go back to.
		if(GameObject.Find("GameController") != null)//if in game
		{
			goBack();
		}
	}
	private void goBack(){
		// Prefs are saved before the options object is deactivated, while its sliders and fields
		// can still be read.
		Object.FindObjectOfType<OptionsMenu>().savePrefs();
		MasterAudio.FireCustomEvent("Menu Back");
		GameObject.Find("OptionsMenu").SetActive(false);
		GameController.instance.activatePauseMenuNextFrame();
	}
}
}
