/*
 * Sets the refresh flag on the Lobby component of the GameList object.
 */
using UnityEngine;

namespace Whale {
public class MenuItemRefresh : MenuItem
{
	public override void activated ()
	{
		base.activated ();
		GameObject.Find("GameList").GetComponent<Lobby>().refresh = true;
	}
}
}
