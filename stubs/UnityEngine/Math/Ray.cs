// Stand-in for the engine's Ray: an origin and a direction that is normalized when set.
using System;

namespace UnityEngine {
	public struct Ray {
		Vector3 originValue;
		Vector3 directionValue;

		public Ray(Vector3 origin, Vector3 direction) { originValue = origin; directionValue = direction.normalized; }

		public Vector3 origin { get { return originValue; } set { originValue = value; } }
		public Vector3 direction { get { return directionValue; } set { directionValue = value.normalized; } }

		public Vector3 GetPoint(float distance) { return originValue + directionValue * distance; }

		public override string ToString() { return String.Format("Origin: {0}, Dir: {1}", originValue, directionValue); }
	}
}
