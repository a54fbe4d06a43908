/*
 * While selected, copies the slider's value into the master playlist volume each frame and tells
 * every playlist controller to apply it.
 */
using UnityEngine;

namespace Whale{
	public class MenuItemMusicVolume : MenuItem {
		public Slider slider;
		public override void selected ()
		{
			base.selected ();
			MasterAudio.Instance.masterPlaylistVolume = slider.value;
			foreach(PlaylistController playlistController in PlaylistController.Instances)
			{
				playlistController.UpdateMasterVolume();
			}
		}
	}
}
