using UnityEngine;

public class PutOnBlackHoleGravity : MonoBehaviour {

	public bool blackHole;
	Vector3 blackHolePosition;

	// Use this for initialization
	void Start () {
		// With a BlackHole object in the scene, global gravity is switched off for every body, not
		// just this one.
		if(GameObject.Find("BlackHole") != null) {
			blackHole = true;
			blackHolePosition = GameObject.Find("BlackHole").transform.position;
			Physics.gravity = Vector3.zero;
		} else {
			blackHole = false;
		}
	}
	
	// FixedUpdate is called once per physics step, so the pull does not depend on the frame rate
	void FixedUpdate () {
		if(blackHole) {
			// Pulls toward the black hole with a fixed force of 2 × 9.8, whatever the distance.
			rigidbody.AddForce(Vector3.Normalize(transform.position - blackHolePosition) * -9.8f * 2f);
		}
	}
}
