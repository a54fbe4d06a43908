/*
 * Builds a soft body from a ring of sub-blobs, spring-linked to each other and to this object's
 * rigidbody. On capable hardware, a metaball renderer draws a surface over Ball snapshots of the
 * core and every sub-blob, and the individual renderers are hidden. init(color) must run before
 * setColor, which relies on the subBlobs it fills. FixedUpdate keeps the renderer centred on the
 * blob, and OnDestroy removes the renderer and quad that init created.
 */
using UnityEngine;

public class Blob : MonoBehaviour {
	public int numSubBlobs = 3;
	public float radius = 0.5f;
	public bool useShitRenderer = false;
	public GameObject subBlobPrefab;
	public GameObject metaballRendererPrefab;
	public MetaballRenderer metaballRenderer;
	public GameObject[] subBlobs;
	public GameObject blobQuad;
	private Vector3 pos;
	
	public virtual void init (Color c) {
		// The metaball path needs graphicsShaderLevel 20 or higher and the flag to be off.
		// Otherwise the sub-blobs stay visible with their own renderers.
		if (SystemInfo.graphicsShaderLevel >= 20 && !useShitRenderer) {
            metaballRenderer = ((GameObject)Instantiate(metaballRendererPrefab, Vector3.zero, Quaternion.identity)).GetComponent<MetaballRenderer>();
            // The first flag is true only for a non-ghost player controlled here, meaning either a
            // local-only game or a network view this client owns.
            metaballRenderer.init(!(this.GetComponent<Player>().isGhostPlayer) && ((GameController.instance && GameController.instance.isLocalOnly) || networkView.isMine), this.GetComponent<Player>().isGhostPlayer);
			blobQuad = (GameObject)Instantiate(Resources.Load("Quad"));
			BlobQuad quadScript = blobQuad.AddComponent<BlobQuad>();
            quadScript.player = this.GetComponent<Player>();
            // The quad's side is ten times the radius; for example, radius 0.5 gives 5 units. The
            // renderer's own flag picks a 28 by 28 grid or a single cell.
            if (metaballRenderer.useShitRenderer) {
			    ((Quad)quadScript.GetComponent("Quad")).updateMesh(radius * 10, radius * 10, 28, 28);
            } else {
                ((Quad)quadScript.GetComponent("Quad")).updateMesh(radius * 10, radius * 10, 1, 1);
            }
			metaballRenderer.addQuad(blobQuad);
			metaballRenderer.addBall(new Ball(gameObject, radius));
		}
		
		subBlobs = new GameObject[numSubBlobs];
		for (int i = 0; i < subBlobs.Length; i++) {
			// The sub-blobs sit evenly on a circle of the blob's radius. With 3 of them, index 0
			// is at (0, 0.5) and the others are 120 degrees apart.
			float x = Mathf.Sin(Mathf.PI * 2 * i / subBlobs.Length) * radius;
			float y = Mathf.Cos(Mathf.PI * 2 * i / subBlobs.Length) * radius;
			subBlobs[i] = (GameObject)Instantiate(subBlobPrefab);
			subBlobs[i].transform.parent = transform;
			subBlobs[i].transform.localPosition = new Vector3(x, y, 0);
			subBlobs[i].GetComponent<SubBlob>().startingLocalPosition = new Vector3(x, y, 0);
			subBlobs[i].GetComponent<SubBlob>().blobIndex = i;
			subBlobs[i].renderer.material.color = c;
			// The prefab needs at least two SpringJoints in its hierarchy. The second one found is
			// anchored to this blob's rigidbody.
			SpringJoint[] springs = subBlobs[i].GetComponentsInChildren<SpringJoint>();
			springs[1].connectedBody = rigidbody;
			// Ghost players, and networked blobs this client does not own, are tagged as another
			// player's body.
			if (GetComponent<Player>().isGhostPlayer || (!(GameController.instance && GameController.instance.isLocalOnly) && !networkView.isMine)) {
				subBlobs[i].tag = "Other Player";
			}
		}
		// The GetComponent spring of each sub-blob joins the next one, and the last joins the
		// first to close the ring. With 3 sub-blobs the links are 0→1, 1→2 and 2→0. numSubBlobs
		// must be at least 1 for the closing index.
		for (int i = 0; i < subBlobs.Length - 1; i++) {
			subBlobs[i].GetComponent<SpringJoint>().connectedBody = subBlobs[i+1].rigidbody;
		}
		subBlobs[subBlobs.Length - 1].GetComponent<SpringJoint>().connectedBody = subBlobs[0].rigidbody;
		
		if (metaballRenderer) {
			for (int i = 0; i < subBlobs.Length; i++) {			
				// Sub-blob Balls exist only on the metaball path, and each sub-blob's own renderer
				// is hidden so only the merged surface shows.
				subBlobs[i].GetComponent<SubBlob>().ball = new Ball(subBlobs[i], subBlobs[i].GetComponent<SubBlob>().radius);
				metaballRenderer.addBall(subBlobs[i].GetComponent<SubBlob>().ball);
				subBlobs[i].renderer.enabled = false;
			}
		}

	}
	
	virtual protected void FixedUpdate () {
		updateMetaballQuadPosition();
	}

	public void updateMetaballQuadPosition() {
		// This local variable shadows the field; the field is reused as the target position to
		// avoid a new vector each step.
		Vector3 pos = transform.position;
		// A blob whose x is exactly -666 leaves the renderer where it was.
		if (metaballRenderer && pos.x != -666f) {
			// The offset centres the renderer on the blob. For example, a blob at (10, 4) with
			// width 8 and height 6 puts the renderer at (6, 1, 1).
			this.pos.Set(pos.x - metaballRenderer.width / 2f, pos.y - metaballRenderer.height / 2f, 1f);
			metaballRenderer.transform.position = this.pos;
		}
	}
	
	virtual public void setColor(Color c) {
		for (int i = 0; i < subBlobs.Length; i++) {
			subBlobs[i].renderer.material.color = c;
			// The Ball is flagged so the color change can be picked up. Only the metaball path
			// creates these Balls, which is why the renderer is checked first.
			if (metaballRenderer) subBlobs[i].GetComponent<SubBlob>().ball.shouldUpdateColor = true;
		}
	}

	virtual public void OnDestroy () {
		// The renderer and quad were created as separate objects in init, so they are destroyed
		// here with the blob.
		if (metaballRenderer) {
			Destroy(metaballRenderer.gameObject);
		}
		if (blobQuad) {
			Destroy(blobQuad);
		}
	}
}
