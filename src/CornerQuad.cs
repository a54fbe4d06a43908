using UnityEngine;

/// <summary>
/// Builds a grid of uDiv by vDiv cells with one corner at the local origin, extending toward +x and
/// +y. In the editor it follows the BoxCollider's size.
/// </summary>
[ExecuteInEditMode()]
public class CornerQuad : MonoBehaviour {

  public float zOffset = 0;
  private BoxCollider boxCollider;
  private bool hasBoxCollider;

  public float width = 1f;
  public float height = 1f;
  public int uDiv = 1;
  public int vDiv = 1;
  public float tilesX = 1;
  public float tilesY = 1;


  // Use this for initialization
  public virtual void Start() {
    GetComponent<MeshFilter>().sharedMesh = new Mesh();
    updateMesh();

    boxCollider = GetComponent<BoxCollider>();
    hasBoxCollider = boxCollider != null;
  }

  public void Update() {
    // Rebuilds only in edit mode, and only when the collider size has changed.
    if (!Application.isPlaying && hasBoxCollider) {
      if (width != boxCollider.size.x || height != boxCollider.size.y) {
        updateMesh();
      }
    }
  }

  public void OnDestroy() {
    DestroyImmediate(GetComponent<MeshFilter>().sharedMesh);
    GetComponent<MeshFilter>().sharedMesh = null;
  }

  public virtual void updateMesh() {
    boxCollider = GetComponent<BoxCollider>();

    // On the call from Start this flag is still false, so the first build uses the stored width
    // and height.
    if (hasBoxCollider) {
      width = boxCollider.size.x;
      height = boxCollider.size.y;
      // Moves the transform by the collider's scaled, rotated centre offset and then zeroes that
      // offset. The collider keeps its world place while the transform takes the shift.
      transform.position += transform.rotation * new Vector3(boxCollider.center.x * transform.localScale.x,
                                                             boxCollider.center.y * transform.localScale.y,
                                                             boxCollider.center.z * transform.localScale.z);
      boxCollider.center = Vector3.zero;
    }
    
    MeshFilter filter = GetComponent("MeshFilter") as MeshFilter;

    // Check for a mesh and instantiate it if there isnt.
    if (filter.sharedMesh == null) {
      filter.sharedMesh = new Mesh();
    }

    // Vertices needed for the quad
    Vector3[] vertices = new Vector3[(uDiv + 1) * (vDiv + 1)];

    // UVs needed for the texture
    Vector2[] uv = new Vector2[(uDiv + 1) * (vDiv + 1)];

    int i = 0;

    // Width and Height divisions for each vert added
    float sepx = width / uDiv;
    // uDiv and vDiv must be at least 1, or the size is divided by zero.
    float sepy = height / vDiv;

    // Probably the hardest part to understand.
    // 1st Y goes from 0 to the total amount of V divisions plus 1(add 1 to make up for the 0 at the first index)
    // 2nd X goes from 0 to the total amount of U divisions plus 1(Also add one here for the reasons above)
    // vertices[i] gets assigned to a new vector3 where teh X value is the X index times 
    // The seperation in X. Then its the same but for the Y.

    for (int y = 0; y < vDiv + 1; y++) {
      for (int x = 0; x < uDiv + 1; x++) {
        vertices[i] = new Vector3(sepx * x, sepy * y, zOffset);
        // UVs equal local positions, so a texture repeats once per unit rather than once per quad.
        uv[i] = new Vector2(sepx * x, sepy * y);
        i++;
      }
    }

    // Initializes the Triangles
    int[] triangles = new int[uDiv * vDiv * 6];

    int t = 0;

    // Does all the hard work for the determination of triangles
    for (int ti = 0; ti < vDiv; ti++) {
      for (int tj = 0; tj < uDiv; tj++) {
        // Row-major: vertex (x, y) sits at y*(uDiv+1)+x, and index+uDiv+1 is the vertex one row up
        // in +y. With uDiv 2, cell 0 gives (0,3,1) and (1,3,4).
        int index = (ti * (uDiv + 1)) + tj;
        int upper = index + (uDiv + 1);

        // The winding is clockwise seen from -z, the side Unity renders as front, facing a camera
        // at z = -10.
        triangles[t] = index;
        t++;

        triangles[t] = upper;
        t++;

        triangles[t] = (index + 1);
        t++;

        triangles[t] = (index + 1);
        t++;

        triangles[t] = upper;
        t++;

        triangles[t] = (upper + 1);
        t++;
      }
    }

    // Clears the old triangles, which may reference more vertices than the new grid has
    filter.sharedMesh.Clear();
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

  public void updateMesh(float w, float h) {
    width = w;
    height = h;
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
