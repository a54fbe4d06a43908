// Stand-in for the engine's Vector2: a 2D float vector, convertible to and from Vector3 (z dropped or 0).
using System;

namespace UnityEngine {
	/// <summary>
	/// Unlike Unity's Vector2, this stub defines no == or != operator.
	/// </summary>
	public struct Vector2 {
		public float x;
		public float y;

		public Vector2(float x, float y) { this.x = x; this.y = y; }

		public void Set(float newX, float newY) { x = newX; y = newY; }

		public static Vector2 zero { get { return new Vector2(0f, 0f); } }
		public static Vector2 right { get { return new Vector2(1f, 0f); } }

		public float magnitude { get { return Mathf.Sqrt(x * x + y * y); } }

		public void Normalize() {
			float mag = magnitude;
			if (mag > 1E-05f) { x /= mag; y /= mag; } else { x = 0f; y = 0f; }
		}

		public static float Dot(Vector2 a, Vector2 b) { return a.x * b.x + a.y * b.y; }
		public static float Distance(Vector2 a, Vector2 b) { return (a - b).magnitude; }
		public static Vector2 Lerp(Vector2 from, Vector2 to, float t) {
			t = Mathf.Clamp01(t);
			return new Vector2(from.x + (to.x - from.x) * t, from.y + (to.y - from.y) * t);
		}

		public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
		public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
		public static Vector2 operator -(Vector2 a) { return new Vector2(-a.x, -a.y); }
		public static Vector2 operator *(Vector2 a, float d) { return new Vector2(a.x * d, a.y * d); }
		public static Vector2 operator *(float d, Vector2 a) { return new Vector2(a.x * d, a.y * d); }
		public static Vector2 operator /(Vector2 a, float d) { return new Vector2(a.x / d, a.y / d); }

		public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
		public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0f); }

		public override string ToString() { return String.Format("({0:F1}, {1:F1})", x, y); }
	}
}
