/*
 * On the first entry by a collider tagged Player or Other Player, makes every listed rigidbody
 * dynamic and wakes it; later entries do nothing.
 */
using UnityEngine;

public class ToggleRigidbodyKinematic : MonoBehaviour {

	public Rigidbody[] rigidbodies;
	private bool alreadyDone;

	void OnTriggerEnter(Collider collider) {
		if (collider.tag != "Player" && collider.tag != "Other Player") {
			return;
		}

		if (!alreadyDone) {
			alreadyDone = true;
			for (int i = 0; i < rigidbodies.Length; i++) {
				rigidbodies[i].isKinematic = false;
				rigidbodies[i].WakeUp();
			}
		}
	}
}
