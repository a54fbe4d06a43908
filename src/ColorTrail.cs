/*
 * Gives each object its own Mesh, built from the vertices and triangles of a SharedColorTrailMesh
 * that is cached per source mesh in a static dictionary, and animates its vertex colours. While a
 * trigger collider stays inside, the vertex nearest to it is tinted toward that collider's
 * material colour and has its timer restarted. Update fades the alpha along colorFadeOut and
 * copies the layer-0 alpha to the other layers with falling weights. Update does nothing once no
 * collider is touching and every fade has finished.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class ColorTrail : MonoBehaviour {
	
	public Mesh sourceMesh;
	public int numLayers = 2;
	public float offset;
	public float thickness = 0.5f;
	public Color[] colors;
	static public Dictionary<Mesh, SharedColorTrailMesh> sharedMeshes = new Dictionary<Mesh, SharedColorTrailMesh>();
	public Mesh mesh;
	MeshFilter mf;
	public float[] colorAnimationStartTimes;
	
	public AnimationCurve colorFadeOut;
	public bool isBeingCollidedWith;
	
	float colorAnimationEndTime;
	bool inDefaultState = true;
	
	public SharedColorTrailMesh sharedMesh;
	
	void  Start (){
		mf = GetComponent<MeshFilter>();
		// colorFadeOut needs at least one key: its last key's time marks the end of a fade.
		colorAnimationEndTime = colorFadeOut.keys[colorFadeOut.length-1].time;
		
		buildMesh();
		
	}
	
	void OnTriggerEnter(Collider collider){
		isBeingCollidedWith = true;
	}
	
	void OnTriggerExit(Collider collider){
		isBeingCollidedWith = false;
	}
	
	public void OnTriggerStay(Collider collider){
		
		isBeingCollidedWith = true;
		
		int closestIndex = sharedMesh.getIndexOfNearestVertexTo(transform, collider.transform.position);
		applyColor(collider.renderer.material.color, closestIndex);
	}
	
	public void  Update (){
		
		if(!isBeingCollidedWith && inDefaultState){
			return;
		}
		
		float currentTime = Time.time;
		inDefaultState = true;
		for(int i = 0; i < sharedMesh.verticesPerLayer; i++){
			float deltaTime = currentTime - colorAnimationStartTimes[i];
			colors[i].a = colorFadeOut.Evaluate(deltaTime);
			if(deltaTime < colorAnimationEndTime){
				inDefaultState = false;
			}
		}
		
		for(int layer = 1; layer < numLayers; layer++){
			for(int i = 0; i < sharedMesh.verticesPerLayer; i++){
				int index = i + layer*sharedMesh.verticesPerLayer;
				// Later layers get a shrinking share of the layer-0 alpha. With numLayers 3, layer
				// 1 gets half and layer 2 gets zero.
				colors[index].a = colors[i].a*(numLayers-layer - 1)/(numLayers-1);
			}
		}
		
		
		mesh.colors = colors;
	}
	
	public void  applyColor ( Color color ,   int vertexIndex  ){
		
		float currentTime = Time.time;
		
		for(int layer = 0; layer < numLayers; layer++){
			
			int layerVertexIndex = vertexIndex + layer*sharedMesh.verticesPerLayer;
			
			colorAnimationStartTimes[layerVertexIndex] = currentTime;
			// Each call moves the colour 10% toward the collider's colour, so contact over several
			// frames approaches that colour gradually.
			colors[layerVertexIndex] = colors[layerVertexIndex]*0.9f + color*0.1f;
			colors[layerVertexIndex].a = (float)(numLayers-layer - 1)/(numLayers-1);
		}
		
	}
	
	void  buildMesh (){
		
		// The cache is keyed only by sourceMesh, so the first instance's numLayers, thickness and
		// offset are used by every later instance with the same source mesh.
		sharedMeshes.TryGetValue(sourceMesh, out sharedMesh);
		
		if(sharedMesh == null){
			
			sharedMesh = new SharedColorTrailMesh(sourceMesh, numLayers, thickness, offset);
			sharedMeshes[sourceMesh] = sharedMesh;
		}
		
		colorAnimationStartTimes = new float[sharedMesh.totalVertices];
		colors = new Color[sharedMesh.totalVertices];
		
		// Each instance gets its own Mesh, so its colours stay separate from other instances that
		// share the same geometry.
		mesh = new Mesh();
		mesh.vertices = sharedMesh.vertices;
		mesh.triangles = sharedMesh.triangles;
		mesh.colors = colors;
		
		mf.sharedMesh = mesh;
	}
}
