/*
 * When an object named GhostPlayer enters, turns off its Player's collider and every sub-blob
 * collider, then turns them back on half a second later. The timer is a coroutine on this trigger,
 * so it stops if this object is disabled or destroyed first; each entry starts its own timer.
 */
using UnityEngine;
using System.Collections;

public class TurnOffGhostCollidersTrigger : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void OnTriggerEnter(Collider collider) {
		if (collider.name == "GhostPlayer"){
			Player player = collider.GetComponent<Player> ();
			for (int i = 0; i < player.numSubBlobs; i++) {
				player.subBlobs [i].collider.enabled = false;
				player.collider.enabled = false;
			}
			StartCoroutine (turnCollidersBackOn (player));
		}
	}

	IEnumerator turnCollidersBackOn(Player ghostPlayer) {
		yield return new WaitForSeconds (.5f);
		for (int i = 0; i < ghostPlayer.numSubBlobs; i++) {
			ghostPlayer.subBlobs [i].collider.enabled = true;
			ghostPlayer.collider.enabled = true;
		}
	}
}
