// Stand-in for the engine's Color32: an RGBA colour of bytes, made from a Color by the implicit conversion.
using System;

namespace UnityEngine {
	public struct Color32 {
		public byte r;
		public byte g;
		public byte b;
		public byte a;

		public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }

		// Each channel is clamped to 0..1 and scaled to 255, dropping the fraction.
		public static implicit operator Color32(Color c) {
			return new Color32((byte)(Mathf.Clamp01(c.r) * 255f), (byte)(Mathf.Clamp01(c.g) * 255f),
				(byte)(Mathf.Clamp01(c.b) * 255f), (byte)(Mathf.Clamp01(c.a) * 255f));
		}

		public override string ToString() { return String.Format("RGBA({0}, {1}, {2}, {3})", r, g, b, a); }
	}
}
