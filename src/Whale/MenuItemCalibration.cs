/*
 * Saves the index of the InControl device currently active as the calibration controller, then
 * loads the scene named by the current item's value.
 */
using UnityEngine;

namespace Whale{
	public class MenuItemCalibration : MenuItem {

		public override void activated ()
		{
			base.activated ();
			
			for(int i=0;i<InControl.InputManager.Devices.Count;i++)
			{
				if(InControl.InputManager.Devices[i] == InControl.InputManager.ActiveDevice)
				{
					PlayerPrefs.SetInt("calibrationController", i);
					PlayerPrefs.Save();
					Debug.Log("setting calibration controller to: "+i);
				}
			}
			
			Application.LoadLevel(menu.currentItem.value);
		}
	}
}
