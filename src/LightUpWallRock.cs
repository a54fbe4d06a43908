/*
 * Hides its sprite at start. On any trigger entry it tints the sprite with the entering object's
 * Player colour, shows it and fires a sound event.
 */
using UnityEngine;

public class LightUpWallRock : MonoBehaviour {
	
	SpriteRenderer spriteRenderer;
	
	// Use this for initialization
	void Start () {
		spriteRenderer = GetComponent<SpriteRenderer>();
		spriteRenderer.enabled = false;
	}
	
	void OnTriggerEnter(Collider collider){
		spriteRenderer.color = collider.transform.GetComponent<Player>().playerColor;
		spriteRenderer.enabled = true;
		MasterAudio.FireCustomEvent("Light up rock");
	}
}
