/*
 * Opens the options screen by hiding this menu's parent object, showing the options menu's parent,
 * and resetting the options highlight to its startItem.
 */
using UnityEngine;

namespace Whale {
public class MenuItemOptions : MenuItem
{
	public OptionsMenu optionsMenu;

	public override void activated ()
	{
		base.activated ();
			
		menu.transform.parent.gameObject.SetActive(false);
		optionsMenu.gameObject.transform.parent.gameObject.SetActive(true);
		
		if(optionsMenu.menu)
		{
			optionsMenu.menu.currentItem = optionsMenu.menu.startItem;
			optionsMenu.menu.updateTarget();
		}
	}
}
}
