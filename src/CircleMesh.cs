using UnityEngine;

/// <summary>
/// Builds a flat triangle-fan disc of rDiv segments that follows the SphereCollider's radius, also
/// in the editor.
/// </summary>
[ExecuteInEditMode()]
public class CircleMesh : MonoBehaviour {
	
	public float zOffset = 0;
	private SphereCollider collider;
	public float radius = 1f;
	public int rDiv = 10;

	// Use this for initialization
	void Start () {
		// A fresh mesh per instance, so rebuilding never edits a mesh asset shared with other
		// objects.
		GetComponent<MeshFilter>().sharedMesh = new Mesh();

		updateMesh();

		collider = GetComponent<SphereCollider>();
	}
	
	// Update is called once per frame
	public void Update () {
    
		// Rebuilds only when the collider radius has changed.
		if (collider && radius != collider.radius) {
			radius = collider.radius;
			updateMesh();
		}
	}
	
	private void OnDestroy() {
            DestroyImmediate(GetComponent<MeshFilter>().sharedMesh);
		GetComponent<MeshFilter>().sharedMesh = null;
	}



	public void updateMesh() {
		// Checks for the Sphere Collider and applies the radius
		if (GetComponent<SphereCollider>() != null) {
			radius = GetComponent<SphereCollider>().radius;
		}
		MeshFilter filter = GetComponent("MeshFilter") as MeshFilter;
		
		// Check for a mesh and instantiate it if there isnt.
		if (filter.sharedMesh == null) {
			filter.sharedMesh = new Mesh();
		}
		// Clearing the indices first lets the vertex count change without old triangles pointing
		// past the new array.
		filter.sharedMesh.triangles = null;

		// Vertices needed for the circle
		Vector3[] vertices = new Vector3[rDiv + 1];

		// UVs needed for the texture
		Vector2[] uv = new Vector2[rDiv + 1];
		
		// Vertex 0 is the centre. Vertices 1..rDiv form the rim, starting at the top (0, r) and
		// running clockwise.
		int i = 1;
		// Puts 1 vertice at the center (This is 2d)
		vertices[0] = new Vector3(0, 0, zOffset);
		// Rim UVs span -1..1 around a centre of 0.
		uv[0] = new Vector2(0, 0);
		
		// Puts the rest of the vertices around
		for (int d = 0; d < rDiv; d++) {
			// The X coordinate of the vertice
			float x = radius * Mathf.Sin(2 * Mathf.PI * d / rDiv);
			// The Y coordinate of the vertice
			float y = radius * Mathf.Cos(2 * Mathf.PI * d / rDiv);
			
			// Sets the vertice in the vertice array
			vertices[i] = new Vector3(x, y, zOffset);
			
			// Sets the UV in the UV array
			uv[i] = new Vector2(Mathf.Sin(2 * Mathf.PI * d / rDiv), Mathf.Cos(2 * Mathf.PI * d / rDiv));
			
			// Increments i
			i++;
		}
		
		// Initializes the Triangles
		int[] triangles = new int[rDiv * 3];
		
		i = 0;

		// Sets up the triangles
		for (int g = 0; g < rDiv; g++) {
			// First triangle point
			triangles[i] = 0;
			i++;

			// Second triangle point
			triangles[i] = g + 1;
			i++;
			
			// Checks if its the last point
			if (g == rDiv - 1) {
				// The last segment closes the fan back to vertex 1. rDiv 4 gives
				// (0,1,2)(0,2,3)(0,3,4)(0,4,1). Below 3 the disc has no area.
				triangles[i] = 1;
			}
			else {
				triangles[i] = g + 2;
			}
			i++;
		}
		
		// Assigns the vertices to the mesh verts
		filter.sharedMesh.vertices = vertices;
		// Assignes the UVs to the mesh UVs
		filter.sharedMesh.uv = uv;
		// Assigns the triangles to the mesh triangles
		filter.sharedMesh.triangles = triangles;
		
		// Optimizes the mesh
		filter.sharedMesh.Optimize();
		// Recalculates the normals
		filter.sharedMesh.RecalculateNormals();
		// Recalculates the bounds
		filter.sharedMesh.RecalculateBounds();
	}
	
	public void updateMesh(float r) {
		radius = r;
		updateMesh();
	}
	
	public void updateMesh(int rd) {
		rDiv = rd;
		updateMesh();
	}
	
	public void updateMesh(float r, int rd) {
		radius = r;
		rDiv = rd;
		
		updateMesh();
	}
}
