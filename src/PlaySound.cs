/*
 * Checks whether each collider entering this trigger is tagged Player.
 */
using UnityEngine;

public class PlaySound : MonoBehaviour {

	void OnTriggerEnter(Collider collider) {
		if(collider.tag == "Player") {
		}
	}
}
