/*
 * Builds layered trail geometry from a source mesh whose vertex colors mark which vertices to keep
 * and their order along the trail. The constructor sorts the kept vertices, stacks numLayers
 * copies offset along their normals layer by layer, and stitches neighbouring layers with
 * triangles. getIndexOfNearestVertexTo searches layer 0 only, so the same vertex in layer k is its
 * result plus k * verticesPerLayer.
 */
using UnityEngine;
using System.Collections.Generic;

public class SharedColorTrailMesh {

	public Vector3[] vertices;
	public int[] triangles;
	public int totalVertices;
	public int verticesPerLayer;
	public int numLayers;

	public SharedColorTrailMesh(Mesh sourceMesh, int numLayers, float thickness, float offset) {
		Vector3[] sourceVertices = sourceMesh.vertices;
		Color[] sourceColors = sourceMesh.colors;
		Vector3[] sourceNormals = sourceMesh.normals;
		this.numLayers = numLayers;

		verticesPerLayer =  sourceVertices.Length / 2;
		totalVertices = verticesPerLayer * numLayers;

		// populate list of normals, ordered by length
		List<Vector3> normals = new List<Vector3>(totalVertices);
		List<Vector3> vertices = new List<Vector3>(totalVertices);
		List<float> distances = new List<float>(totalVertices);
		for(int i = 0; i < sourceVertices.Length; i++) {
			// only store the important ones, not the mirror ones, and skip the collider ones
			if(sourceColors[i].g == 0f && (sourceColors[i].r != 0f || sourceColors[i].b != 0f)) {
				continue;
			}

			// Insertion sort by green, largest first: a vertex goes before the first entry with
			// smaller green, so equal greens keep source order.
			int j = 0;
			for(; j < vertices.Count; j++) {
				if(distances[j] < sourceColors[i].g) {
					break;
				}
			}

			if(j == vertices.Count) {
				vertices.Add(sourceVertices[i]);
				distances.Add(sourceColors[i].g);
				normals.Add(sourceNormals[i]);
			} else {
				vertices.Insert(j, sourceVertices[i]);
				distances.Insert(j, sourceColors[i].g);
				normals.Insert(j, sourceNormals[i]);
			}
		}
		// Each layer holds the vertices kept, which are fewer than half when collider ones are skipped.
		verticesPerLayer = vertices.Count;
		totalVertices = verticesPerLayer * numLayers;

		this.vertices = new Vector3[totalVertices];
		for(int i = 0; i < numLayers; i++) {
			for(int j = 0; j < verticesPerLayer; j++) {
				// Layer 0 sits at +thickness/2 + offset along the normal and the last at
				// -thickness/2 + offset; e.g. thickness 1, offset 0 and three layers give +0.5, 0,
				// -0.5.
				Vector2 v = vertices[j] - normals[j] * (thickness * i / (numLayers - 1)) + 0.5f * thickness * normals[j] + offset * normals[j];
				this.vertices[j + i * verticesPerLayer].Set(v.x, v.y, -0.2f);
			}
		}

		triangles = new int[(verticesPerLayer * numLayers) * 6];

		int index = 0;
		for(int i = 0; i < numLayers - 1; i++) {
			for(int j = 0; j < verticesPerLayer - 1; j++) {
				int otherIndex = j + verticesPerLayer + verticesPerLayer * i;
				triangles[index] =  (j + verticesPerLayer * i); 		index++; 	// first set of verts starts at 0
				triangles[index] =  otherIndex;										  index++;
				triangles[index] =  (j + verticesPerLayer * i + 1); 		index++;
				
				triangles[index] =  (j + verticesPerLayer * i + 1);			index++;
				triangles[index] =  otherIndex;										  index++;
				triangles[index] =  otherIndex + 1;								index++;
			}
		}
	}

	public int getIndexOfNearestVertexTo(Transform transform, Vector3 point) {
		point = transform.InverseTransformPoint(point);

		float minDist = float.PositiveInfinity;
		int minVertexIndex = 0;
		// The point is compared in the transform's local space, and ties keep the lower index.
		for(int j = 0; j < verticesPerLayer; j++) {
			Vector3 currentVertex = vertices[j];
			Vector3 vectorTo = point - currentVertex;
			float dist = vectorTo.sqrMagnitude;

			if(dist < minDist) {
				minDist = dist;
				minVertexIndex = j;
			}
		}

		return minVertexIndex;
	}
}
