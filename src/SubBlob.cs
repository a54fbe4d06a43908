/*
 * A satellite physics body of the Player that is its parent, found at Start. Trigger and collision
 * events are passed to that Player when the game is local only or the player's network view is
 * owned here. Each frame, straying more than 2 units from the player resets all its blobs, and
 * while blackHole is set the blob is pulled toward blackHolePosition.
 */
using UnityEngine;

public class SubBlob : MonoBehaviour
{

		Player player;
		public Vector3 startingLocalPosition;
		public float radius;
		public Ball ball;
		public int blobIndex;
		public SpringJoint spring1;
		public SpringJoint spring2;

		void Start ()
		{
				player = transform.parent.GetComponent<Player> ();
		}

		void OnTriggerEnter (Collider collider)
		{
				if (player && player.networkView != null) {
						// && binds tighter than ||, so this reads (instance exists and
						// isLocalOnly) or isMine.
						if (GameController.instance && GameController.instance.isLocalOnly || player.networkView.isMine) {
								player.OnTriggerEnter (collider);
						}
				}
		}

		void Update ()
		{
				// Squared distance against 2 * 2 avoids a square root.
				if (Vector3.SqrMagnitude (this.transform.position - player.transform.position) > 2 * 2) {
						player.resetSubBlobs ();
				}

				if (player.blackHole) {
						// A constant pull of magnitude 19.6 toward blackHolePosition, whatever the
						// distance.
						this.rigidbody.AddForce (Vector3.Normalize (transform.position - player.blackHolePosition) * -9.8f * 2);
				}
		}

		void OnCollisionEnter (Collision collision)
		{
				if (player && player.networkView != null) {
						if (GameController.instance && GameController.instance.isLocalOnly || player.networkView.isMine) {
								player.subBlobCollided (collision);
						}
				}
		}
}
