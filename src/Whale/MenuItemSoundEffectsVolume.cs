/*
 * Whenever this item is selected, copies the slider value into the volume of every MasterAudio
 * group bus.
 */
using UnityEngine;

namespace Whale {
public class MenuItemSoundEffectsVolume : MenuItem
{
	public Slider slider;

	public override void selected ()
	{
		base.selected ();
		
		foreach(GroupBus group in MasterAudio.Instance.groupBuses)
		{
			group.volume = slider.value;
		}
		

	}
}
}
