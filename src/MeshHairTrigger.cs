using UnityEngine;

/// <summary>
/// Spreads touch effects to every MeshHair under the same parent: touched vertices flatten and take
/// the toucher's color, then animate back.
/// </summary>
public class MeshHairTrigger : MonoBehaviour {

	MeshHair[] meshHairs;

	public ColorTrail colorTrail;

	Transform trans;

	Color lastCollidingColor;
	bool isBeingCollidedWith;

	bool inDefaultState = true;

	void Start() {
		trans = transform;
		meshHairs = trans.parent.gameObject.GetComponentsInChildren<MeshHair>();
	}

	void Update() {
		// Skips all work once nothing touches it and every animation has finished.
		if(!isBeingCollidedWith && inDefaultState) {
			return;
		}
		inDefaultState = true;

		// might as well just use base mesh hair to delegate the work to the others
		float time = Time.time;
		// Only the first MeshHair's timers are evaluated; the rest copy its height and alpha
		// values, so all hairs must share the same vertex layout.
		for(int currentVertex = 0; currentVertex < meshHairs[0].sharedHairMesh.totalVertices; currentVertex++) {
			float heightAnimationElapsedTime = time - meshHairs[0].heightAnimationStartTimes[currentVertex];
			float colorAnimationElapsedTime = time - meshHairs[0].colorAnimationStartTimes[currentVertex];

			if(heightAnimationElapsedTime < meshHairs[0].heightAnimationEndTime || colorAnimationElapsedTime < meshHairs[0].colorAnimationEndTime) {
				meshHairs[0].heightReductions[currentVertex].x = meshHairs[0].collideHeight.Evaluate(heightAnimationElapsedTime);
				meshHairs[0].colorTint[currentVertex].a = meshHairs[0].colorFadeOut.Evaluate(colorAnimationElapsedTime);
				inDefaultState = false;
			}
		}

		if(!inDefaultState) {
			// move the base mesh stuff onto the actual mesh
			// I know that I'm using mesh.uv2 when i should be using mesh.MeshData.heightReductions
			// but for some reason, calling that thing after it's assigned one time doesnt update everything
			meshHairs[0].mesh.uv2 = meshHairs[0].heightReductions; 
			meshHairs[0].mesh.colors = meshHairs[0].colorTint; 

			for(int i = 1; i < meshHairs.Length; i++) {
				// move it so heights are the same
				for(int currentVertex = 0; currentVertex < meshHairs[0].sharedHairMesh.totalVertices; currentVertex++) {
					meshHairs[i].heightReductions[currentVertex].x = meshHairs[0].heightReductions[currentVertex].x; 
					meshHairs[i].colorTint[currentVertex].a = meshHairs[0].colorTint[currentVertex].a;
				}
				// move it onto the mesh
				meshHairs[i].mesh.uv2 = meshHairs[i].heightReductions;
				meshHairs[i].mesh.colors = meshHairs[i].colorTint;
			}
		}

	}

	void OnTriggerEnter(Collider collider) {

		// Hooks take their player's color; anything else must have a renderer, or reading its
		// material fails.
		if(collider.tag == "Hook") {
			lastCollidingColor = collider.GetComponent<Hook>().playerScript.playerColor;
		} else {
			lastCollidingColor = collider.renderer.material.color;
		}
		isBeingCollidedWith = true;
		if(colorTrail) {
			colorTrail.isBeingCollidedWith = true;
		}
	}
	/// <summary>
	/// Any collider leaving clears the touch flag, even if another collider is still inside.
	/// </summary>
	void OnTriggerExit(Collider collider) {
		isBeingCollidedWith = false;
		if(colorTrail) {
			colorTrail.isBeingCollidedWith = false;
		}
	}

	void OnTriggerStay(Collider collider) {
		Color lastCollidingColor = this.lastCollidingColor;

		// figure out which vertex to mess with
		SharedHairMesh sharedHairMesh = meshHairs[0].sharedHairMesh;
		// Returns an index within the first layer; the loop below adds a layer stride to reach the
		// same point on each layer.
		int minVertexIndex = sharedHairMesh.getIndexOfNearestVertexTo(trans, collider.transform.position); 

		if(colorTrail) {
			colorTrail.applyColor(lastCollidingColor, minVertexIndex);
		}

		float time = Time.time;
		for(int i = 0; i < meshHairs.Length; i++) {
			MeshHair meshHair = meshHairs[i];
			// apply this to the nearest vertex
			for(int currentLayer = 0; currentLayer < meshHair.numLayers; currentLayer++) {
				int vertexIndex = minVertexIndex + currentLayer * sharedHairMesh.verticesPerLayer;
				// reset animation timer
				meshHair.heightAnimationStartTimes[vertexIndex] = time;
				meshHair.colorAnimationStartTimes[vertexIndex] = time;

				// set color
				meshHair.colorTint[vertexIndex] = lastCollidingColor;
			}

			meshHair.mesh.colors = meshHair.colorTint;
		}
	}
}
