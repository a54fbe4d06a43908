/*
 * Keeps an asteroid circling its parent's origin: each physics step aims its velocity along the
 * circle, and each late update snaps it back onto its radius.
 */
using UnityEngine;

public class Asteroid : MonoBehaviour {
	public float targetVelocityMagnitude;
	public float radius;

	private void FixedUpdate () {
		// (-y, x) is the local position turned 90 degrees counterclockwise, so the motion is
		// tangent to the circle.
		rigidbody.velocity = new Vector3(-transform.localPosition.y, transform.localPosition.x, 0f).normalized;
		rigidbody.velocity *= targetVelocityMagnitude;
	}

	private void LateUpdate () {
		transform.localPosition = transform.localPosition.normalized * radius;
	}
}
