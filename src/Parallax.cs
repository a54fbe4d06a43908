/*
 * Offsets each object from its start position by the main camera's position scaled by amount,
 * keeping the object's own z.
 */
using UnityEngine;

public class Parallax : MonoBehaviour {

	public float amount = 0.1f;
	
	private Vector3 startingPosition;
	static Transform mainCameraTransform;

	static bool didStaticUpdate = false;
	static bool didStaticStart = false;

	static Vector3 lastCameraPos = Vector3.zero;

	// Use this for initialization
	void Start () {
		startingPosition = transform.position;

		if (!didStaticStart) {
			staticStart();
		}
	}

	static void staticStart () {
		didStaticStart = true;
		mainCameraTransform = Camera.main.transform;
	}
	
	// Update is called once per frame
	void Update () {
		// Every instance clears the shared flag in Update, so the first LateUpdate of each frame
		// samples the camera once for all instances.
		didStaticUpdate = false;
	}
	
	void LateUpdate () {
		if (!didStaticUpdate) {
			staticUpdate();
		}

		// Example: start (2,0,3), camera (10,5,-10) and amount 0.1 give (3,0.5,3) after z is
		// restored.
		Vector3 targetPosition = startingPosition + lastCameraPos * amount;
		targetPosition.z = startingPosition.z;
		transform.position = targetPosition;
	}

	static void staticUpdate () {
		didStaticUpdate = true;

		if (mainCameraTransform) {
			lastCameraPos = mainCameraTransform.position;
		}
	}

	void OnLevelWasLoaded(int level) {
		// Lets the next Start look up the new scene's main camera.
		didStaticStart = false;
	}
}
