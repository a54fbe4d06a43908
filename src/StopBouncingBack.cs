/*
 * Enables the assigned collider whenever anything enters this trigger; nothing here disables it
 * again.
 */
using UnityEngine;

public class StopBouncingBack : MonoBehaviour {

	public Collider theCollider;
	
	void OnTriggerEnter(Collider collider) {
		theCollider.enabled = true;
	}
}
