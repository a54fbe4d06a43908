/*
 * Builds a flat grid mesh of (uDiv+1)×(vDiv+1) vertices in the local XY plane at depth zOffset,
 * centred on the object, and writes it into the MeshFilter's shared mesh. When a BoxCollider is
 * present, Awake and updateMesh size the grid to the collider plus bufferWidth and bufferHeight on
 * each side. updateMesh also moves the transform onto the collider's centre. Start gives the
 * filter a new Mesh before the first build, and OnDestroy destroys that mesh. Outside play mode,
 * Update rebuilds whenever the collider size no longer matches, skipping its first call.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CircleHairQuadInstance : MonoBehaviour {
	
	public float zOffset;
	public float width = 1;
	public float height = 1;
	
	public int uDiv = 1;
	public int vDiv = 1;
	
	//in case the hair object needs to be slightly wider/longer than the floor it's attached to
	public float bufferWidth;
	public float bufferHeight;
	
	BoxCollider boxCollider;
	bool hasBoxCollider;
	bool firstUpdate = true;



	float lastDataSendTime;
	
	void  Awake (){
		boxCollider = GetComponent<BoxCollider>();
		if(boxCollider != null){
			hasBoxCollider = true;
			// The buffer is added on both sides: a collider size.x of 4 with bufferWidth 0.5 gives
			// a width of 5.
			width = boxCollider.size.x + bufferWidth*2;
			height = boxCollider.size.y + bufferHeight*2;
		}
	}
	public virtual void Start (){
		// updateMesh writes into sharedMesh and needs a mesh to be there, so this assignment must
		// come before it.
		GetComponent<MeshFilter>().sharedMesh = new Mesh();
		
		updateMesh();

	}
	
	public virtual void OnDestroy (){ 
		if(GetComponent<MeshFilter>().sharedMesh != null){
			DestroyImmediate(GetComponent<MeshFilter>().sharedMesh);
			
			GetComponent<MeshFilter>().sharedMesh = null;
		}
	}
	
	public virtual void Update (){
		
		if(firstUpdate){
			
			firstUpdate = false;
			
			return;
		}
		
		if(!Application.isPlaying){

			if(hasBoxCollider){
				// This is an exact float comparison against the same sum updateMesh stores, so it
				// matches until the collider size or buffers change.
				if(width != boxCollider.size.x+bufferWidth*2 || height != boxCollider.size.y+bufferHeight*2){
					updateMesh();
				}
			}
			
		}
		
	}
	
	
	public virtual void updateMesh (){

		if(hasBoxCollider){
			width = boxCollider.size.x+bufferWidth*2;
			height = boxCollider.size.y+bufferHeight*2;
			
			// The collider centre is scaled by localScale and rotated into world space before it
			// is added to the position. The centre is then zeroed, so the grid, centred on the
			// origin, lines up with where the collider was, and a second call moves nothing.
			transform.position += transform.rotation*new Vector3(boxCollider.center.x*transform.localScale.x, boxCollider.center.y*transform.localScale.y, boxCollider.center.z*transform.localScale.z);
			boxCollider.center = Vector3.zero;
		}

		MeshFilter thisMesh = GetComponent("MeshFilter") as MeshFilter;
		
		Vector3[] vertices = new Vector3[(uDiv+1)*(vDiv+1)];
		Vector2[] uvs = new Vector2[(uDiv+1)*(vDiv+1)];
		
		int count = 0;
		// Example: width 5 and uDiv 2 give uInc 2.5, so the columns sit at x = -2.5, 0 and 2.5.
		float uInc = width/uDiv;
		float vInc = height/vDiv;
		
		for(int i = 0; i < vDiv+1; i++){
			for(int j = 0; j < uDiv+1; j++){
				
				// When the shader level is below 30 and GameController.instance.useShitRenderer is
				// false, rows vDiv/2 and vDiv/2+1 are pinned to y = ±0.000001. With vDiv 4, rows 2
				// and 3 land at about 0 instead of 0 and vInc.
				if(SystemInfo.graphicsShaderLevel < 30 && !GameController.instance.useShitRenderer){
							
							if(i == vDiv/2){
								vertices[count] = new Vector3(uInc*j - width/2, -0.000001f, zOffset);
							} else if(i == vDiv/2+1){
						
							    vertices[count] = new Vector3(uInc*j - width/2, 0.000001f, zOffset);
							}else{
							
							    vertices[count] = new Vector3(uInc*j - width/2, vInc*i - height/2, zOffset);
							}
				
				} else {
					vertices[count] = new Vector3(uInc*j - width/2, vInc*i - height/2, zOffset);
				}
				
						
				// The Vector3 converts to a Vector2 by dropping z, so the UVs are local x,y
				// positions in mesh units rather than a 0–1 range.
				uvs[count] = vertices[count];
				
				count++;
			}
		}
		
		// Clearing first removes the old triangles, so they cannot index past the end of a smaller
		// vertex array while the new vertices are assigned.
		thisMesh.sharedMesh.Clear();
		thisMesh.sharedMesh.vertices = vertices;
		thisMesh.sharedMesh.uv = uvs;
		
		// Each cell gives two triangles of three indices each.
		int[] triangles = new int[uDiv*vDiv*6];
		
		int t = 0;
		for(int i = 0; i < vDiv; i++){
			
			for(int j = 0; j < uDiv; j++){
				
				int lower = i*(uDiv+1) + j;
				// upper is the same column on the next row, one row of uDiv+1 vertices further on.
				// Each cell becomes two triangles.
				int upper = lower+uDiv+1;
				
				// Example with uDiv 2: the cell at i=0, j=0 has lower 0 and upper 3, giving
				// triangles 0,3,1 and 1,3,4.
				triangles[t] = lower;
				t++;
				triangles[t] = upper;
				t++;
				triangles[t] = lower+1;
				t++;
				
				triangles[t] = lower+1;
				t++;
				triangles[t] = upper;
				t++;
				triangles[t] = upper+1;
				t++;
				
			}
			
		}
		
		thisMesh.sharedMesh.triangles = triangles;
		
		thisMesh.sharedMesh.Optimize();
		thisMesh.sharedMesh.RecalculateNormals();
		thisMesh.sharedMesh.RecalculateBounds();
		
	}
	
	/// <summary>
	/// When a BoxCollider is present, updateMesh replaces width and height with the collider-based
	/// values, so w and h only take effect without a collider.
	/// </summary>
	public void updateMesh (float w, float h){
		width = w;
		height = h;
		updateMesh();
	}
	
	public void updateMesh (int u, int v){
		uDiv = u;
		vDiv = v;
		updateMesh();
	}
	
	public void updateMesh (float w, float h, int u, int v){
		width = w;
		height = h;
		uDiv = u;
		vDiv = v;
		updateMesh();
	}
}
