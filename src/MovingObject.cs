using UnityEngine;
using System.Collections.Generic;

public class MovingObject : MonoBehaviour {

	public GameObject point1;
	public GameObject point2;
	public bool isChildObject;
	GameObject parentObject;
	MovingObject parentScript;
	Hook hookScript;
	/// <summary>
	/// Only 1 and 2 are handled; any other value leaves the platform standing still.
	/// </summary>
	public int moveTowardsPoint = 1; //1 is a, 2 is b
	public float speed = 4;

	bool viewIDSet;

	List<Hook> hooksAttached = new List<Hook>();

	// Use this for initialization
	void Start () {
		// Child objects only catch hooks and ride along with the parent; they never move or join
		// the network themselves.
		if(isChildObject) {
			parentObject = transform.parent.gameObject;
			parentScript = parentObject.GetComponent("MovingObject") as MovingObject;
		} else {
			if(gameObject.networkView == null) {
				gameObject.AddComponent("NetworkView");
			}
		}
	}
	
	// Update is called once per frame
	void Update () {
		// In local play the ID is set straight away; online, only the server hands out a buffered
		// ID so clients that join later still get it.
		if(!viewIDSet && !isChildObject) {
			if(GameController.instance && GameController.instance.isLocalOnly) {
				setNetworkID(NetworkViewID.unassigned);
				viewIDSet = true;
			} else {
				if(Network.isServer) {
					networkView.RPC("setNetworkID", RPCMode.AllBuffered, Network.AllocateViewID());
					viewIDSet = true;
				}
			}
		}
	}

	void FixedUpdate() {
		// check if there is a need to move any hooks
		for(int i = 0; i < hooksAttached.Count; i++) {
			if(!hooksAttached[i].isAttachedToMovingPlatform) {
				hooksAttached[i].transform.parent = null; // de-parent that
				hooksAttached.RemoveAt(i); // remove it from the list
				i--;
			}
		}


		// Only the server, local play or the credits scene moves platforms; clients are expected
		// to follow through the network view.
		if(Network.isServer || (GameController.instance && GameController.instance.isLocalOnly) || Application.loadedLevelName == "CreditsScene") {
			if(!isChildObject) {
				// move
				if(moveTowardsPoint == 1) {
					Vector3 direction = Vector3.Normalize(point1.transform.position - transform.position);
					transform.position += direction * speed * Time.fixedDeltaTime;

					// The turn-around distance of 1 must be larger than speed times the fixed
					// timestep, or the platform can step past the point and swing back and forth
					// around it.
					if(Vector2.Distance(transform.position, point1.transform.position) < 1f) {
						moveTowardsPoint = 2;
					}
				} else if(moveTowardsPoint == 2) {
					Vector3 direction = Vector3.Normalize(point2.transform.position - transform.position);
					transform.position += direction * speed * Time.fixedDeltaTime;

					if(Vector2.Distance(transform.position, point2.transform.position) < 1f) {
						moveTowardsPoint = 1;
					}
				}
			}
		}
	}

	public void OnTriggerEnter(Collider collider) {
		if(isChildObject) {
			if(collider.tag == "Hook" || collider.tag == "Other Hook") {
				hookScript = collider.GetComponent("Hook") as Hook;
				hookScript.isAttachedToMovingPlatform = true;
				// Parenting the hook to the moving root makes it move with the platform.
				collider.gameObject.transform.parent = parentObject.transform;
				hooksAttached.Add(hookScript);
			}
		}
	}

	[RPC]
	void setNetworkID(NetworkViewID tempID) {
		// this function is really only called at the very beginning
		// when the host gives this movingobj the ability to be moved by
		// NWViews, since to be owned/controlled (and to subsequently add
		// NetworkView components), you need to have this NWView setting thing
		// occur
		networkView.viewID = tempID;
		viewIDSet = true;
	}

}
