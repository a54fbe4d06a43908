/*
 * A coroutine that keeps the loading screen up until the first local player and its blob material
 * exist. It then fades the screen's alpha along LevelProperties.fadeIn and deactivates the object.
 * Each wait gives up after 800 steps, deactivating the object early and logging a message.
 */
using UnityEngine;
using System.Collections;

public class LoadingScreen : MonoBehaviour
{
	public IEnumerator hideLoadingScreen(){
		// Taken before the waits, so waiting time counts toward the curve. After a 0.5 s wait, the
		// fade is first sampled near t = 0.5.
		float startTime = Time.time;
		int sanityCount = 0;
		while(Player.localPlayers == null && sanityCount < 800){
			yield return new WaitForFixedUpdate();
			++sanityCount;
		}
		if(sanityCount == 800){
			gameObject.SetActive(false);
			Debug.Log("Bad something, disabling loading screen");
			yield break;
		}
		sanityCount = 0;
		while(Player.localPlayers[0] == null && sanityCount < 800){
			yield return new WaitForFixedUpdate();
			++sanityCount;
		}
		if(sanityCount == 800){
			gameObject.SetActive(false);
			Debug.Log("Bad something, disabling loading screen 2");
			yield break;
		}
		sanityCount = 0;
		while(!Player.localPlayers[0].blobQuad.renderer.sharedMaterial && sanityCount < 800){
			yield return new WaitForFixedUpdate();
			++sanityCount;
		}
		if(sanityCount == 800){
			gameObject.SetActive(false);
			Debug.Log("Bad something, disabling loading screen 3");
			yield break;
		}
		Color c = renderer.material.color;
		sanityCount = 0;
		LevelProperties levelProperties = FindObjectOfType<LevelProperties>();
		if(levelProperties && levelProperties.fadeIn != null){
			// Each frame applies the previous alpha and then samples the curve, and the loop ends
			// once alpha reaches 0.
			while(c.a > 0 && sanityCount < 800){
				yield return new WaitForEndOfFrame();
				renderer.material.color = c;
				c.a = levelProperties.fadeIn.Evaluate(Time.time - startTime);
				++sanityCount;
			}
			if(sanityCount == 800){
				gameObject.SetActive(false);
				Debug.Log("Bad something, disabling loading screen 4");
				yield break;
			}
		}
		gameObject.SetActive(false);
	}
}
