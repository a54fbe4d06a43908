using UnityEngine;
using System.Collections.Generic;

// contains a shared mesh that only keeps track of the geometry
// forked off of MeshHairNew
public class SharedHairMesh {

	public Vector3[] vertices;
	public Vector2[] texCoords;
	public int[] triangles;
	public int totalVertices;
	public int verticesPerLayer;

	public SharedHairMesh(Mesh sourceMesh, int numLayers, float radius, bool isClosedMesh = false) {
		// extract normals/verts from the source mesh

		List<Vector3> normals = new List<Vector3>();
		List<Vector3> vertices = new List<Vector3>();
		List<float> distances = new List<float>();
		Vector3[] sourceVertices = sourceMesh.vertices;
		Color[] sourceColors = sourceMesh.colors;
		Vector3[] sourceNormals = sourceMesh.normals;
		for(int i = 0; i < sourceVertices.Length; i++) {
			// only store the important ones, not the mirror ones, and skip the collider ones
			if(sourceColors[i].g == 0f && (sourceColors[i].r != 0f || sourceColors[i].b != 0f)) {
				continue;
			}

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

		verticesPerLayer =  vertices.Count;
		if(isClosedMesh) {
			// A closed outline gets one extra vertex copying vertex 0, so the last strip closes
			// the loop with its own texture coordinate.
			verticesPerLayer++; // stop repeated verts
		} 
		totalVertices = verticesPerLayer * numLayers;
		int totalTriangles = (verticesPerLayer * numLayers) * 6;

		this.vertices = new Vector3[totalVertices];
		texCoords = new Vector2[totalVertices];
		triangles = new int[totalTriangles];
		float[] distancesByLayer = new float[verticesPerLayer];
		for(int i = 0; i < numLayers; i++) {
			float distance = 0;
			Vector2 v;
			Vector2 oldV = Vector2.zero;
			for(int j = 0; j < verticesPerLayer; j++) {
				if(j == verticesPerLayer - 1 && isClosedMesh) {
					v = vertices[0] + normals[0] * ((radius * i) / (numLayers - 1));
				} else {
					v = vertices[j] + normals[j] * ((radius * i) / (numLayers - 1));
				}
				if(j != 0) {
					distance += Vector2.Distance(oldV, v);
					// Adds the running total, not the step, into each slot across layers; after
					// division by numLayers each slot holds the average path distance of that
					// vertex.
					distancesByLayer[j] += distance;
				}

				this.vertices[j + i * verticesPerLayer] = new Vector3(v.x, v.y, 0f);
				// uv.y is the layer fraction; with a single layer this divides by zero.
				texCoords[j + i * verticesPerLayer] = new Vector2(0, (float)i / (numLayers - 1));

				oldV = v;
			}
		}
		// under the assumption that the meshes are the same shape, just different scales, we can
		// now normalize the distances so that the fragment shader (gradient shader), has a
		// legit gradient of 0 to 1, with equal spacing. If we didn't do this whoa boy ahhh
		// we'd have no meshes that are the same shape. The uv.y = 1f / currentLayer and uv.x = (0f, totalDistance)
		// the plan is to, since we know the layer, to calculate the distance ourselves and multiply it
		// by 1 / totalDistance to get the fraction of the distance. We could just pass the uv.y's quotient
		// to the shader and have the shader make the connections, but I'd rather leave the shader generic and portable
		// by not doing that.
		for(int z = 0; z < verticesPerLayer; z++) {
			// Averaged so every layer shares the same uv.x at the same index, e.g. running totals
			// of 2 and 4 over two layers give 3.
			distancesByLayer[z] /= numLayers; // average all the distances, good enough
		}
		for(int z = numLayers - 1; z >= 0; z--) {
			for(int j = 0; j < verticesPerLayer; j++) {
				texCoords[j + z * verticesPerLayer].x = distancesByLayer[j];
			}
		}

		int index = 0;
		for(int currentLayer = 0; currentLayer < numLayers - 1; currentLayer++) {
			for(int j = 0; j < verticesPerLayer - 1; j++) {
				int otherIndex = j + verticesPerLayer + verticesPerLayer * currentLayer;
				// Wound opposite to the trail mesh, so the two face the other way.
				triangles[index] =  (j + verticesPerLayer * currentLayer); 			index++; 	// first set of verts starts at 0
				triangles[index] =  (j + verticesPerLayer * currentLayer + 1); 		index++;
				triangles[index] =  otherIndex;										  index++;
				
				triangles[index] =  (j + verticesPerLayer * currentLayer + 1);		index++;
				triangles[index] =  otherIndex + 1;									index++;
				triangles[index] =  otherIndex;										  index++;
			}
		}
	}

	public int getIndexOfNearestVertexTo(Transform transform, Vector3 point) {
		point = transform.InverseTransformPoint(point);

		float minDist = float.PositiveInfinity;
		int minVertexIndex = 0;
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
