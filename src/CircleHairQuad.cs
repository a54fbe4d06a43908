using System;
using UnityEngine;

[ExecuteInEditMode]
public class CircleHairQuad : MonoBehaviour
{
	public float width = 1f;

	public float height = 1f;

	public int uDiv = 1;

	public int vDiv = 1;

	public float zOffset;

	public float bufferWidth;

	public float bufferHeight;

	private BoxCollider boxCollider;

	private bool hasBoxCollider;

	/// <summary>
	/// Caches the collider and, if one exists, sizes the quad from its X and Y size plus the buffer
	/// on each side, e.g. size 2 with buffer 0.25 gives width 2.5.
	/// </summary>
	private void Awake()
	{
		this.boxCollider = base.GetComponent<BoxCollider>();
		if (this.boxCollider != null)
		{
			this.hasBoxCollider = true;
			this.width = this.boxCollider.size.x + this.bufferWidth * 2f;
			this.height = this.boxCollider.size.y + this.bufferHeight * 2f;
		}
	}

	public virtual void Start()
	{
		// A fresh mesh must be in place before updateMesh runs, because updateMesh writes into
		// sharedMesh.
		base.GetComponent<MeshFilter>().mesh = new Mesh();
		this.updateMesh();
	}

	public virtual void OnDestroy()
	{
		// Frees the mesh created in Start so it does not linger after the component is gone.
		if (base.GetComponent<MeshFilter>().sharedMesh != null)
		{
			UnityEngine.Object.DestroyImmediate(base.GetComponent<MeshFilter>().sharedMesh);
			base.GetComponent<MeshFilter>().sharedMesh = null;
		}
	}

	public virtual void Update()
	{
		// In the editor only, rebuilds whenever the collider size or buffers no longer match the
		// stored width and height.
		if (!Application.isPlaying && this.hasBoxCollider && (this.width != this.boxCollider.size.x + this.bufferWidth * 2f || this.height != this.boxCollider.size.y + this.bufferHeight * 2f))
		{
			this.updateMesh();
		}
	}

	public virtual void updateMesh()
	{
		if (this.hasBoxCollider)
		{
			this.width = this.boxCollider.size.x + this.bufferWidth * 2f;
			this.height = this.boxCollider.size.y + this.bufferHeight * 2f;
			// Folds the collider's center, scaled and rotated into world space, into the object's
			// position; the center is then zeroed, so later calls do not shift the object again.
			base.transform.position += base.transform.rotation * new Vector3(this.boxCollider.center.x * base.transform.localScale.x, this.boxCollider.center.y * base.transform.localScale.y, this.boxCollider.center.z * base.transform.localScale.z);
			this.boxCollider.center = Vector3.zero;
		}
		MeshFilter meshFilter = base.GetComponent("MeshFilter") as MeshFilter;
		// The grid has one more vertex than cells on each axis, stored row by row.
		Vector3[] vertices = new Vector3[(this.uDiv + 1) * (this.vDiv + 1)];
		Vector2[] uv = new Vector2[(this.uDiv + 1) * (this.vDiv + 1)];
		int vertexIndex = 0;
		// Both divisions must be positive; they divide the size here. With uDiv 2 and width 2,
		// cellWidth is 1 and the x values are -1, 0 and 1.
		float cellWidth = this.width / this.uDiv;
		float cellHeight = this.height / this.vDiv;
		for (int i = 0; i < this.vDiv + 1; i++)
		{
			for (int j = 0; j < this.uDiv + 1; j++)
			{
				// Under this condition, rows vDiv/2 and vDiv/2+1 are pinned to y = ±1e-6. With
				// vDiv 4, rows 2 and 3 are pinned, so row 3 no longer sits at height/4.
				if (SystemInfo.graphicsShaderLevel < 30 && GameController.instance && !GameController.instance.useShitRenderer)
				{
					if (i == this.vDiv / 2)
					{
						vertices[vertexIndex] = new Vector3(cellWidth * j - this.width / 2f, -1E-06f, this.zOffset);
					}
					else if (i == this.vDiv / 2 + 1)
					{
						vertices[vertexIndex] = new Vector3(cellWidth * j - this.width / 2f, 1E-06f, this.zOffset);
					}
					else
					{
						vertices[vertexIndex] = new Vector3(cellWidth * j - this.width / 2f, cellHeight * i - this.height / 2f, this.zOffset);
					}
				}
				else
				{
					vertices[vertexIndex] = new Vector3(cellWidth * j - this.width / 2f, cellHeight * i - this.height / 2f, this.zOffset);
				}
				// UVs copy the local x and y, so they follow the quad's size rather than a 0 to 1
				// range.
				uv[vertexIndex] = vertices[vertexIndex];
				vertexIndex++;
			}
		}
		// Clearing first drops the old triangles, so a smaller vertex array can be assigned.
		meshFilter.sharedMesh.Clear();
		meshFilter.sharedMesh.vertices = vertices;
		meshFilter.sharedMesh.uv = uv;
		int[] triangles = new int[this.uDiv * this.vDiv * 2 * 3];
		int triangleIndex = 0;
		for (int k = 0; k < this.vDiv; k++)
		{
			for (int l = 0; l < this.uDiv; l++)
			{
				// Each cell becomes two triangles. With uDiv 2, cell (0,0) has lower 0 and upper
				// 3, giving triangles 0,3,1 and 1,3,4.
				int lower = k * (this.uDiv + 1) + l;
				int upper = lower + this.uDiv + 1;
				triangles[triangleIndex] = lower;
				triangleIndex++;
				triangles[triangleIndex] = upper;
				triangleIndex++;
				triangles[triangleIndex] = lower + 1;
				triangleIndex++;
				triangles[triangleIndex] = lower + 1;
				triangleIndex++;
				triangles[triangleIndex] = upper;
				triangleIndex++;
				triangles[triangleIndex] = upper + 1;
				triangleIndex++;
			}
		}
		meshFilter.sharedMesh.triangles = triangles;
		meshFilter.sharedMesh.Optimize();
		meshFilter.sharedMesh.RecalculateNormals();
		meshFilter.sharedMesh.RecalculateBounds();
	}

	/// <summary>
	/// If a box collider exists, updateMesh overwrites the given width and height from the
	/// collider.
	/// </summary>
	public void updateMesh(float w, float h)
	{
		this.width = w;
		this.height = h;
		this.updateMesh();
	}

	public void updateMesh(int u, int v)
	{
		this.uDiv = u;
		this.vDiv = v;
		this.updateMesh();
	}

	public void updateMesh(float w, float h, int u, int v)
	{
		this.width = w;
		this.height = h;
		this.uDiv = u;
		this.vDiv = v;
		this.updateMesh();
	}
}
