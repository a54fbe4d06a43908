using UnityEngine;

namespace Whale {
public class MenuItemOptionsBack : MenuItem {
	public void Update(){
		if(Calibration.negativeButtonPressedAny) {goBack();}//allows B button to replace esc button
	}

	public override void activated () {
		// Outside a game nothing happens here; only the B or escape path in Update closes the
		// options.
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
