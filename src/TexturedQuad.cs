/*
 * Extends Quad with UVs spanning 0 to 1 across its grid, one per vertex in row order, and at play
 * time sets the main texture tiling to tilesX by tilesY. The tiling goes on sharedMaterial, so
 * every object using that material gets it too.
 */
using UnityEngine;

[ExecuteInEditMode]
public class TexturedQuad : Quad {

	public float tilesX = 1;
    public float tilesY = 1;
	private Material originalMaterial;

	public override void Start () {
		base.Start();
		if (Application.isPlaying) {
			
			
			renderer.sharedMaterial.SetTextureScale("_MainTex", new Vector2(tilesX, tilesY));
		}
	}
	
	public override void Update () {
		base.Update();
	}
	
	public override void updateMesh () {
		base.updateMesh();
		if (textureCoords == null || textureCoords.Length != (uDiv + 1)*(vDiv + 1)) {
			textureCoords = new Vector2[(uDiv + 1)*(vDiv + 1)];
		}
		int i = 0;
		for (int j = 0; j < vDiv + 1; j++) {
			for (int k = 0; k < uDiv + 1; k++) {
				// With uDiv 2 and vDiv 1 the six UVs are (0,0), (0.5,0), (1,0), (0,1), (0.5,1),
				// (1,1).
				textureCoords[i] = new Vector2(1f*k / uDiv, 1f*j / vDiv);
				i++;
			}
		}
		GetComponent<MeshFilter>().sharedMesh.uv = textureCoords;
	}
	
	public override void OnDestroy () {
		base.OnDestroy();
		if (Application.isPlaying) {
		}
	}
}
