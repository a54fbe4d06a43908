/*
 * Builds a per-object Mesh from geometry in a SharedHairMesh, which is cached per source mesh in a
 * static dictionary. Per-vertex arrays for animation start times, height reductions (written to
 * uv2) and colour tint (written to colors) are all sized to the shared mesh's totalVertices. Start
 * reads each animation curve's end time when that curve has keys, then calls buildMesh.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class MeshHair : MonoBehaviour {
	
	public Mesh sourceMesh;
	public bool isClosedMesh = false;
	public int numLayers = 2;
	public float radius = 1.0f;
	public Mesh mesh;
	
	public float[] heightAnimationStartTimes;
	public float[] colorAnimationStartTimes;
	
	public Color[] colorTint;
	
	public Vector2[] heightReductions;
	
	
	public AnimationCurve collideHeight;
	public AnimationCurve colorFadeOut;
	
	MeshFilter mf;
	Material material;
	
	static public Dictionary<Mesh, SharedHairMesh> sharedMeshes = new Dictionary<Mesh, SharedHairMesh>();
	public SharedHairMesh sharedHairMesh;
	public float colorAnimationEndTime;
	public float heightAnimationEndTime;
	
	void  Start (){
		
		mf = GetComponent<MeshFilter>();
		material = renderer.sharedMaterial;
		
		if(colorFadeOut.length != 0){
			colorAnimationEndTime = colorFadeOut.keys[colorFadeOut.length-1].time;
		}
		
		if(collideHeight.length != 0){
			heightAnimationEndTime = collideHeight.keys[collideHeight.length-1].time;
		}
		
		
		buildMesh();
	}

	void  Update (){
		
	}
	
	void  buildMesh (){
		
		// The first instance for a given sourceMesh sets numLayers, radius and isClosedMesh for
		// every later instance that uses it.
		sharedMeshes.TryGetValue(sourceMesh, out sharedHairMesh);
		
		if(sharedHairMesh == null){
			
			sharedHairMesh = new SharedHairMesh(sourceMesh, numLayers, radius, isClosedMesh);
			sharedMeshes[sourceMesh] = sharedHairMesh;
		}
		
		heightAnimationStartTimes = new float[sharedHairMesh.totalVertices];
		colorAnimationStartTimes = new float[sharedHairMesh.totalVertices];
		heightReductions = new Vector2[sharedHairMesh.totalVertices];
		colorTint = new Color[sharedHairMesh.totalVertices];
 		
		mesh = new Mesh();
		mesh.vertices = sharedHairMesh.vertices;
		mesh.uv = sharedHairMesh.texCoords;
		mesh.triangles = sharedHairMesh.triangles;
		// uv2 and colors start at all zeros, matching the new arrays.
		mesh.uv2 = heightReductions;
		mesh.colors = colorTint;
		
		mf.sharedMesh = mesh;
	}
}
