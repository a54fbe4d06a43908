/*
 * Loads the scene named by value and records the previous and last loaded scene in
 * GlobalPersistent. Additive loads run asynchronously and destroy the whole hierarchy this item
 * belongs to. Otherwise the current scene is replaced.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Whale {
public class MenuItemSceneChange : MenuItem
{
	public bool additive = true;

	public override void activated ()
	{
		// An empty value makes the item do nothing at all, not even base.activated.
		if(value == string.Empty)
			return;
		
			
		base.activated ();
		
		if(additive)
		{
			StartCoroutine(loadLevelAdditiveAsync(value));
		}
		else
		{
			GlobalPersistent.instance.previousScene = GlobalPersistent.instance.lastLoadedScene;
			GlobalPersistent.instance.lastLoadedScene = value;
			Application.LoadLevel(value);
		}
	}
	
	
	IEnumerator loadLevelAdditiveAsync(string level)
	{
		AsyncOperation async = Application.LoadLevelAdditiveAsync(level);
				
		GlobalPersistent.instance.previousScene = GlobalPersistent.instance.lastLoadedScene;
		GlobalPersistent.instance.lastLoadedScene = level;
		
		GameObject topLevelParent = transform.parent.gameObject;
		
		// Climbs to the root so that the whole menu is destroyed, not only this item's parent.
		while(topLevelParent.transform.parent != null)
			topLevelParent = topLevelParent.transform.parent.gameObject;
		
		Object.Destroy(topLevelParent);
		
		yield return async;
	}
}
}
