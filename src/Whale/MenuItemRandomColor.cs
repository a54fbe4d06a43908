/*
 * Gives the item a random RGB colour, each channel from 0 to 1. In a game, the colour also goes to
 * the only local player, or, when there are several, to the one on the active input device.
 */
using UnityEngine;

namespace Whale {
public class MenuItemRandomColor : MenuItem {
	public override void activated ()
	{
		base.activated ();
		
		renderer.material.color = new Color(Random.Range(0.0f,1.0f), Random.Range(0.0f,1.0f), Random.Range(0.0f,1.0f));
		
		if(GameController.instance != null)
		{
			if(Player.localPlayers.Length == 1)
			{
				Player.localPlayers[0].setColor(renderer.material.color);	
			}
			else{
				
				for(int i = 0; i < Player.localPlayers.Length; i++)
				{
					if(Player.localPlayers[i].controller.device == InControl.InputManager.ActiveDevice)
					{
						Player.localPlayers[i].setColor(renderer.material.color);
						break;
					}
				}
				
			}
		}
		
	}
}
}
