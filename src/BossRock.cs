/*
 * Switches the rock to physics-driven movement on its first collision by turning off kinematic
 * mode.
 */
using UnityEngine;

public class BossRock : MonoBehaviour {

	private void OnCollisionEnter(Collision c){
		rigidbody.isKinematic = false;
	}
}
