/*
 * Runs in the editor as well as in play mode. After the base quad rebuilds its mesh, it sets one
 * UV per grid vertex to that vertex's x and y divided by ten.
 */
using UnityEngine;

[ExecuteInEditMode]
public class FixedAspectTexturedQuad : Quad {
	private Material originalMaterial;
	public float tilesPerX = 1f;
	public float tilePerY = 1f;
	// Use this for initialization
	override public void Start () {
		base.Start();
		if (Application.isPlaying) {
		}
	}
	
	// Update is called once per frame
	override public void Update () {
		base.Update();
	}
	
	override public void updateMesh () {

		base.updateMesh();
		// UV i comes from vertex i, so the array needs (uDiv+1)*(vDiv+1) entries.
		Vector2[] uv = new Vector2[(uDiv + 1)*(vDiv + 1)];
		int uvIndex = 0;
		
		for(int v = 0; v < vDiv + 1; v++) {
			for(int u = 0; u < uDiv + 1; u++) {
				// Assign ratios to uv set
				uv[uvIndex] = vertices[uvIndex] / 10f;
				uvIndex++;
			}
		}
		
		GetComponent<MeshFilter>().sharedMesh.uv = uv;
	}
	
	override public void OnDestroy () {
		base.OnDestroy();
		if (Application.isPlaying) {
		}
	}
}
