using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class MeshHairNew : MonoBehaviour {

	public Mesh sourceMesh;
	List<Vector2>[] vertices;
	List<float>[] pathDistances;
	float totalDistance;
	
	public int numLayers = 2;
	public float radius = 1f;

	/// <summary>
	/// The arrays must be sized before buildMesh, which fills one list per layer; changing
	/// numLayers later needs a restart.
	/// </summary>
	void Start() {
		vertices = new List<Vector2>[numLayers];
		pathDistances = new List<float>[numLayers];
		buildMesh();
		return;
	}

	/// <summary>
	/// Draws each layer as debug lines tinted by the sine of its path distance, so the distance
	/// spacing can be checked by eye.
	/// </summary>
	void Update() {
		for(int currentLayer = 0; currentLayer < numLayers; currentLayer++) {
			for(int currentVertex = 0; currentVertex < vertices[currentLayer].Count - 1; currentVertex++) {
				Debug.DrawLine(vertices[currentLayer][currentVertex], vertices[currentLayer][currentVertex + 1], new Color(Mathf.Sin(pathDistances[currentLayer][currentVertex + 1] * 2f), 0f, 0f));
			}
		}
		return;
	}

	void buildMesh() {
		MeshFilter meshFilter = GetComponent("MeshFilter") as MeshFilter;
		meshFilter.sharedMesh = new Mesh();
		int currentLayer;
		int currentVertex;
		// The source holds each outline point twice, so halving the count gives one vertex per
		// point, e.g. 40 source vertices give 20 per layer.
		int vertsPerLayer = sourceMesh.vertexCount / 2; // really only need the number of different vertices
		Vector2 v;
		Vector2 lastV = Vector2.zero;
		int totalVertices = 0;
		for(currentLayer = 0; currentLayer < numLayers; currentLayer++) {
			vertices[currentLayer] = new List<Vector2>();
			pathDistances[currentLayer] = new List<float>();
			for(currentVertex = 0; currentVertex < vertsPerLayer; currentVertex++) {
				// calculate the position of the vertex based on its location
				// in the layer relative to the first layer
				if(numLayers == 1) {
					v = sourceMesh.vertices[currentVertex * 2];
				} else {
					// Layers are spread evenly from 0 to radius; with numLayers 3 and radius 1 the
					// offsets are 0, 0.5 and 1 along the normal.
					v = sourceMesh.vertices[currentVertex * 2] 
						+ sourceMesh.normals[currentVertex * 2] * ((radius * currentLayer) / (numLayers - 1));
				}

				vertices[currentLayer].Add(v);

				// Only layer 0 accumulates distance; the other layers copy its values, so all
				// layers share the same running distance at the same index.
				if(currentLayer == 0) {
					// totalDistance can really only be accessed when
					// creating the positions for the first layer, so this is
					// the only place we can add the distance for layer 0
					float distance = 0;
					if(currentVertex != 0) { // skip first vertex so it doesn't have a distance
						distance = Vector2.Distance(lastV, v);
					}
					// totalDistance is never reset here, so a second buildMesh call would keep
					// adding onto the previous total.
					totalDistance += distance;
					pathDistances[currentLayer].Add(totalDistance);
				} else {
					pathDistances[currentLayer].Add(pathDistances[0][currentVertex]);
				}
				
				lastV = v;

				// no intersections if vertices are too close together
				if(currentLayer == 0 || vertices[currentLayer].Count < 4) {
					continue;
				}

				Vector2 startV = vertices[currentLayer][vertices[currentLayer].Count - 2];
				Vector2 endV = vertices[currentLayer][vertices[currentLayer].Count - 1];
				for(int t = 1; t < vertices[currentLayer].Count - 2; t++) {
					// check if v intersects with any other hair on layer currentLayer
					// starting at the second one
					Vector2 firstV = vertices[currentLayer][t - 1];
					Vector2 secondV = vertices[currentLayer][t];
					Vector2 intersection = Vector2.zero;
					if(LineIntersection(startV.x, startV.y, endV.x, endV.y, firstV.x, firstV.y, secondV.x, secondV.y, ref intersection)) {
						// On a crossing, the loop between segment t and the newest point is cut
						// out and replaced by the crossing point, keeping the newest vertex last.
						vertices[currentLayer].RemoveRange(t, vertices[currentLayer].Count - t - 1);
						vertices[currentLayer].Insert(vertices[currentLayer].Count - 1, intersection);

						// also remove pathDistances duplicates
						float newPathDistance = 0;
						for(int j = t; j < pathDistances[currentLayer].Count - 1; j++) {
							newPathDistance += pathDistances[currentLayer][j];
						}
						// The removed points' distances are averaged into the one for the inserted
						// crossing point so the distance list stays the same length as the vertex
						// list.
						newPathDistance = newPathDistance / (pathDistances[currentLayer].Count - t - 1);

						pathDistances[currentLayer].RemoveRange(t, pathDistances[currentLayer].Count - t - 1);
						pathDistances[currentLayer].Insert(pathDistances[currentLayer].Count - 1, newPathDistance);

						break;
					}
				}
			}
			totalVertices += vertices[currentLayer].Count;
		}

		// copy the verts and uvs into an unmanaged array
		Vector3[] unmanagedVertices = new Vector3[totalVertices];
		Vector2[] unmanagedUvs = new Vector2[totalVertices];
		int index = 0;
		for(currentLayer = 0; currentLayer < numLayers; currentLayer++) {
			for(currentVertex = 0; currentVertex < vertices[currentLayer].Count; currentVertex++) {
				unmanagedVertices[index] = vertices[currentLayer][currentVertex];
				// uv.x carries path distance and uv.y the layer fraction from 0 on the first layer
				// to 1 on the last.
				unmanagedUvs[index] = new Vector2(pathDistances[currentLayer][currentVertex], (float)currentLayer / Mathf.Max(numLayers - 1, 1));
				index++;
			}
		}

		meshFilter.sharedMesh.vertices = unmanagedVertices;
		meshFilter.sharedMesh.uv = unmanagedUvs;

		// 3 for the distances, to account for duplicated vertices
		int[] unmanagedTriangles = new int[((totalVertices * 2) - vertices[0].Count - vertices[numLayers - 1].Count) * 3];
		int trianglesIndex = 0;

		int layerStartIndex = 0;
		for(int currentSet = 0; currentSet < numLayers - 1; currentSet++) {
			int t1 = 0;
			int t2 = 0;
			// Walks both neighbouring layers together, always stepping the side whose next vertex
			// is nearer along the path, so trimmed layers with fewer points still stitch up.
			while(t1 < vertices[currentSet].Count - 1 || t2 < vertices[currentSet + 1].Count - 1) {
				int v1 = layerStartIndex + t1;
				int v2 = layerStartIndex + vertices[currentSet].Count + t2;
				int v3;
				if(t1 + 1 < pathDistances[currentSet].Count && (t2 + 1 >= pathDistances[currentSet + 1].Count || pathDistances[currentSet][t1 + 1] < pathDistances[currentSet + 1][t2 + 1])) {
					v3 = v1 + 1;
					t1++;
				} else {
					v3 = v2 + 1;
					t2++;
				}
				unmanagedTriangles[trianglesIndex] = v1;
				unmanagedTriangles[trianglesIndex + 1] = v3;
				unmanagedTriangles[trianglesIndex + 2] = v2;
				trianglesIndex += 3;
			}
			layerStartIndex += vertices[currentSet].Count;
		}

		meshFilter.sharedMesh.triangles = unmanagedTriangles;

		return;
	}

	public static void drawX(Vector2 p, Color color) {
		float s = 0.1f;
		Debug.DrawLine(new Vector3(p.x - s, p.y - s, 0f), new Vector3(p.x + s, p.y + s, 0), color);
		Debug.DrawLine(new Vector3(p.x + s, p.y - s, 0f), new Vector3(p.x - s, p.y + s, 0), color);
		return;
	}

	/// <summary>
	/// Segment p1-p2 against segment p3-p4; returns true and writes the crossing point only when
	/// both segments overlap inside their ends.
	/// </summary>
	public static bool LineIntersection(double p1x, double p1y, double p2x, double p2y, double p3x, double p3y, double p4x, double p4y, ref Vector2 intersection) {
		// single segment line intersection

		double unknownA;
		double unknownB;
		double denominator;
		double alphaNumerator;
		double numerator;
		double minX1;
		double maxX1;
		double minY1;
		double maxY1;
  
		// first, check for bounding collisions
		// because we need to make sure the lines are within the bounds of each other
		
		// these checks check for lines of 0 width that we can use in denominator-based checks later
		if(p2x - p1x < 0f) {
			minX1 = p2x;
			maxX1 = p1x;
		} else {
			maxX1 = p2x;
			minX1 = p1x;
		}

		if(p3x - p4x > 0f) {
			if(maxX1 < p4x || p3x < minX1) {
				return false;
			}
		} else {
			if(maxX1 < p3x || p4x < minX1) {
				return false;
			}
		}

		if(p2y - p1y < 0f) {
			minY1 = p2y;
			maxY1 = p1y;
		} else {
			maxY1 = p2y;
			minY1 = p1y;
		}

		if(p3y - p4y > 0f) {
			if(maxY1 < p4y || p3y < minY1) {
				return false;
			}
		} else {
			if(maxY1 < p3y || p4y < minY1) {
				return false;
			}
		}

		// arbitrary denominator forms
		unknownA = p1x - p3x;
		unknownB = p1y - p3y;
		alphaNumerator = (p3y - p4y) * unknownA - (p3x - p4x) * unknownB;
		denominator = (p2y - p1y) * (p3x - p4x) - (p2x - p1x) * (p3y - p4y);
		// Compares the numerators against the denominator by sign so no division is done until a
		// hit is certain; both ratios must lie in 0 to 1.
		if(denominator > 0f) {
			if(alphaNumerator < 0f || alphaNumerator > denominator) {
				return false;
			}
		} else if(alphaNumerator > 0f || alphaNumerator < denominator) {
			return false;
		}

		numerator = (p2x - p1x) * unknownB - (p2y - p1y) * unknownA;
		if(denominator > 0f) {
			if(numerator < 0f || numerator > denominator) {
				return false;
			}
		} else if(numerator > 0f || numerator < denominator) {
			return false;
		}

		// terminating denominator
		if(denominator == 0f) {
			// illegal line: must be length
			return false;
		}

		double temp = alphaNumerator * (p2x - p1x);
		intersection.x = (float)(p1x + temp / denominator);
		temp = alphaNumerator * (p2y - p1y);
		intersection.y = (float)(p1y + temp / denominator);
		return true;
	}
}
