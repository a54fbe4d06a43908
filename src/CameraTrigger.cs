using UnityEngine;

/// <summary>
/// A camera influence zone on layer "CameraTrigger": while a local player (tag "Player") is inside, the main camera's
/// CameraScrolling eases towards this offset and these limits.
/// </summary>
public class CameraTrigger : MonoBehaviour {
	public float top;
	public float bottom;
	public float left;
	public float right;
	public Vector3 influenceDirection;
	public float lerpSpeed;
	public float limitsLerpSpeed;

	void Awake() {
		gameObject.layer = LayerMask.NameToLayer("CameraTrigger");
	}

	void OnTriggerEnter(Collider other) {
		CameraScrolling cameraScrolling = PlayerCamera(other);
		if (cameraScrolling) {
			cameraScrolling.AddTriggerInfluence(this);
		}
	}

	void OnTriggerExit(Collider other) {
		CameraScrolling cameraScrolling = PlayerCamera(other);
		if (cameraScrolling) {
			cameraScrolling.RemoveTriggerInfluence(this);
		}
	}

	CameraScrolling PlayerCamera(Collider other) {
		if (other.tag != "Player" || !Camera.main) {
			return null;
		}
		return Camera.main.GetComponent<CameraScrolling>();
	}
}
