/*
 * Builds a flat grid mesh of width × height split into uDiv × vDiv cells, both in play and in the
 * editor. When a BoxCollider is present and useBoxCollider is set, the size comes from the first
 * collider plus a buffer on each side, and any further BoxColliders are given its size. Start
 * gives the MeshFilter a new mesh and fills it through updateMesh, OnDestroy destroys it, and in
 * edit mode Update rebuilds only when the collider size has changed.
 */
using UnityEngine;

[ExecuteInEditMode]
public class Quad : MonoBehaviour {
	
	public float width=1;
	public float height=1;
	public int uDiv=1;
	public int vDiv=1;
	public float zOffset;
	public float bufferWidth;
	public float bufferHeight;
	/// <summary>
	/// Update does nothing on its first call and clears this flag then.
	/// </summary>
	private bool firstUpdate = true;
	public bool useBoxCollider = true;
	BoxCollider[] boxColliders;
	bool hasBoxCollider;
	protected Vector3[] vertices = null;
    protected Vector2[] textureCoords = null;
    protected int[] tri = null;
	/// <summary>
	/// Example: collider size.x 3 with bufferWidth 0.5 gives width 4, as the buffer is added on
	/// both sides.
	/// </summary>
	void Awake(){
		boxColliders  = GetComponents<BoxCollider>();
		hasBoxCollider = boxColliders.Length == 0 ? false : true;
		if(hasBoxCollider && useBoxCollider){
			width = boxColliders[0].size.x + bufferWidth*2;
			height = boxColliders[0].size.y + bufferHeight*2;
		}
		for(int i=1; i<boxColliders.Length; ++i){
			boxColliders[i].size = boxColliders[0].size;	
		}
	}
	
    virtual public void Start() {
		GetComponent<MeshFilter>().sharedMesh = new Mesh();
        updateMesh();
    }

    virtual public void Update(){
        if(firstUpdate){
            firstUpdate = false;
            return;
        }
		if(Application.isPlaying == false){
			if(hasBoxCollider && useBoxCollider){
				Vector3 size = boxColliders[0].size;
				// A resized collider causes one rebuild; updateMesh then sets width and height to
				// match, so the test stays false until the next change.
				if(width != size.x + bufferWidth*2 || height != size.y + bufferHeight*2){
					updateMesh();
				}
			}
		}
	}

    /// <summary>
    /// DestroyImmediate works in edit mode as well as in play, which this ExecuteInEditMode
    /// component needs.
    /// </summary>
    virtual public void OnDestroy() {
        if (GetComponent<MeshFilter>().sharedMesh != null) {
            DestroyImmediate(GetComponent<MeshFilter>().sharedMesh);
            GetComponent<MeshFilter>().sharedMesh = null;
        }
    }

    virtual public void updateMesh() {
		
		if(hasBoxCollider && useBoxCollider){
			width = boxColliders[0].size.x + bufferWidth*2;
			height = boxColliders[0].size.y + bufferHeight*2;
			// Moves the object by the collider's center, scaled and rotated into world space, then
			// zeroes the center, so the collider and the mesh built around the origin line up.
			transform.position += (transform.rotation* new Vector3(boxColliders[0].center.x * transform.localScale.x,
														boxColliders[0].center.y * transform.localScale.y,
														boxColliders[0].center.z * transform.localScale.z));
			boxColliders[0].center = Vector3.zero;
		}
        
        MeshFilter filter = this.GetComponent("MeshFilter") as MeshFilter;

        if (filter.sharedMesh == null) {
			filter.sharedMesh = new Mesh();
        }

        // Buffers are reallocated only when the grid vertex or triangle count changes, e.g. uDiv 2
        // and vDiv 3 give 12 vertices and 36 triangle indices.
        if (vertices == null || vertices.Length != (uDiv + 1) * (vDiv + 1) || tri.Length != uDiv * vDiv * 6) {
            vertices = new Vector3[(uDiv + 1) * (vDiv + 1)];
            textureCoords = new Vector2[(uDiv + 1) * (vDiv + 1)];
            tri = new int[uDiv * vDiv * 6];
        }


        int i = 0;
        // Example: width 4 and uDiv 2 give stepU 2, so vertex x runs -2, 0, 2, centring the grid
        // on the origin.
        float stepU = width / uDiv;
        float stepV = height / vDiv;
        for (int v = 0; v < (vDiv + 1); v++) {
            for (int u = 0; u < (uDiv + 1); ++u) {
                vertices[i].Set(stepU * u - width / 2, stepV * v - height  / 2, zOffset);
                // UVs are the vertex x and y themselves rather than 0 to 1, so texture coordinates
                // grow with the mesh size.
                textureCoords[i].Set(vertices[i].x, vertices[i].y);
                ++i;
            }
        }


		filter.sharedMesh.Clear();
		filter.sharedMesh.vertices = vertices;
		filter.sharedMesh.uv = textureCoords;


        int tC = 0;
        for (int v = 0; v < vDiv; ++v) {
            for (int u = 0; u < uDiv; ++u) {
                // start is a cell's lower-left vertex in the row-major grid and start2 the one
                // above it; with uDiv 2, cell (0,0) gives triangles 0,3,1 and 1,3,4.
                int start = v * (uDiv + 1) + u;
                int start2 = start + uDiv + 1;

                tri[tC] = start;
                ++tC;
                tri[tC] = start2;
                ++tC;
                tri[tC] = start + 1;
                ++tC;

                tri[tC] = start + 1;
                ++tC;
                tri[tC] = start2;
                ++tC;
                tri[tC] = start2 + 1;
                ++tC;
            }
        }

		
		filter.sharedMesh.triangles = tri;
        filter.sharedMesh.Optimize();
		filter.sharedMesh.RecalculateNormals();
		filter.sharedMesh.RecalculateBounds();
    }

    /// <summary>
    /// Each overload sets size, divisions or both and rebuilds; with a used BoxCollider, updateMesh
    /// overwrites width and height from the collider again.
    /// </summary>
    public void updateMesh(float w, float h) {
        this.width = w;
        this.height = h;
        updateMesh();
    }
    
    public void updateMesh(int u, int v) {
        uDiv = u;
        vDiv = v;
        updateMesh();
    }

    public void updateMesh(float w, float h, int u, int v) {
        width = w;
        height = h;
        uDiv = u;
        vDiv = v;
        updateMesh();
    }

}
