using UnityEngine;

public class TrackRigidbody : MonoBehaviour {

	public Rigidbody rigidbody;
	private Vector3 startingRelativePosition;
	
	// Use this for initialization
	void Start () {
		// Keeps the world-space offset from Start; the rigidbody's rotation does not change it.
		startingRelativePosition = transform.position - rigidbody.transform.position;
	}
	
	// Update is called once per frame
	void LateUpdate () {
		transform.position = startingRelativePosition + rigidbody.transform.position;
	}
}
