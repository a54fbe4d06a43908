/*
 * Each frame, places this gun at twice its gun arm's local x and y. Unless useShitRenderer is set,
 * it also builds a blob quad sized from the sphere collider and hands it once to the player's
 * metaball renderer.
 */
using UnityEngine;

public class Gun : MonoBehaviour
{
	public Transform gunArm;

	GameObject blobQuad;
	Player player;

	bool doOnce = true;

	void Start ()
	{
		player = transform.parent.GetComponent<Player> ();
		if (!player.useShitRenderer) {
			blobQuad = Instantiate (
				Resources.Load ("Quad")) as GameObject;
			blobQuad.transform.parent = gameObject.transform;
			blobQuad.transform.localPosition = Vector3.zero;
			float width = gameObject.GetComponent<SphereCollider> ().radius;
			// Both branches size the quad at 2.5 times the radius, so a radius of 0.4 gives 1.0.
			// Below shader level 30 the last two arguments are 15, 15 instead of 1, 1.
			if (SystemInfo.graphicsShaderLevel < 30) {
				(blobQuad.GetComponent ("Quad") as Quad).updateMesh (width * 2.5f, width * 2.5f,
			                                                                        15, 15);
			} else {
				(blobQuad.GetComponent ("Quad") as Quad).updateMesh (width * 2.5f, width * 2.5f,
			                                                                        1, 1);
			}
		}

				
	}

	void Update ()
	{
		// This waits until metaballRenderer exists, then adds the quad a single time.
		if (doOnce && !player.useShitRenderer && player.metaballRenderer) {
			doOnce = false;

			player.metaballRenderer.addQuad (blobQuad);
		}
		
		transform.localPosition =
			new Vector3 (gunArm.localPosition.x * 2,
				gunArm.localPosition.y * 2, gunArm.localPosition.z);
		
	}
}
