using UnityEngine;

namespace Whale{
	/// <summary>
	/// Stores the CampaignMode flag before handing off to the base activation.
	/// </summary>
	public class MenuItemCampaign : MenuItemSceneChange {
		public override void activated ()
		{
			PlayerPrefs.SetInt("CampaignMode", 1);
			
			base.activated ();
		}
	}
}
