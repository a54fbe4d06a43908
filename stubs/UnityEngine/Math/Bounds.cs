// Stand-in for the engine's Bounds: an axis-aligned box given by its center and size (extents are half the size).
using System;

namespace UnityEngine {
	public struct Bounds {
		Vector3 centerValue;
		Vector3 extentsValue;

		public Bounds(Vector3 center, Vector3 size) { centerValue = center; extentsValue = size * 0.5f; }

		public Vector3 center { get { return centerValue; } set { centerValue = value; } }
		public Vector3 size { get { return extentsValue * 2f; } set { extentsValue = value * 0.5f; } }
		public Vector3 extents { get { return extentsValue; } set { extentsValue = value; } }

		public Vector3 min { get { return centerValue - extentsValue; } }
		public Vector3 max { get { return centerValue + extentsValue; } }

		public void Expand(float amount) {
			float h = amount * 0.5f;
			extentsValue = new Vector3(extentsValue.x + h, extentsValue.y + h, extentsValue.z + h);
		}

		// Squared distance from point to the box; 0 inside it.
		public float SqrDistance(Vector3 point) {
			Vector3 lo = min, hi = max;
			float sum = 0f;
			for (int i = 0; i < 3; i++) {
				float d = point[i] < lo[i] ? lo[i] - point[i] : (point[i] > hi[i] ? point[i] - hi[i] : 0f);
				sum += d * d;
			}
			return sum;
		}

		public void Encapsulate(Vector3 point) {
			Vector3 lo = min, hi = max;
			lo = new Vector3(Mathf.Min(lo.x, point.x), Mathf.Min(lo.y, point.y), Mathf.Min(lo.z, point.z));
			hi = new Vector3(Mathf.Max(hi.x, point.x), Mathf.Max(hi.y, point.y), Mathf.Max(hi.z, point.z));
			extentsValue = (hi - lo) * 0.5f;
			centerValue = lo + extentsValue;
		}

		public override string ToString() { return String.Format("Center: {0}, Extents: {1}", centerValue, extentsValue); }
	}
}
