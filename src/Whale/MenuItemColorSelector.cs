/*
 * While this item is current, copies the material color of the color menu's current item onto a
 * local player every frame. With one local player that player gets it; otherwise only the first
 * player whose controller is the active InControl device does.
 */
using UnityEngine;

namespace Whale{
	public class MenuItemColorSelector : MenuItem {

		public MenuSelect colorMenu;

		public override void selected ()
		{
			base.selected ();
			
			if(GameController.instance)
			{
				if(Player.localPlayers.Length == 1)
				{
					Player.localPlayers[0].setColor(colorMenu.currentItem.renderer.material.color);
				}else{
					for(int i=0;i<Player.localPlayers.Length;i++)
					{
						if(Player.localPlayers[i].controller.device == InControl.InputManager.ActiveDevice)
						{
							Player.localPlayers[i].setColor(colorMenu.currentItem.renderer.material.color);
							break;
						}
					}
				}
			}
		}
	}
}
