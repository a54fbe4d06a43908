// Stand-in for the engine's AnimationCurve and Keyframe: Hermite curves through keys, held at the end values outside them.
using System;

namespace UnityEngine {
	public struct Keyframe {
		public float time;
		public float value;
		public float inTangent;
		public float outTangent;

		public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = 0f; outTangent = 0f; }
		public Keyframe(float time, float value, float inTangent, float outTangent) {
			this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent;
		}
	}

	[Serializable]
	public class AnimationCurve {
		Keyframe[] keyframes;

		public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

		// Like the engine, the getter hands out a copy and the setter keeps the keys sorted by time.
		public Keyframe[] keys {
			get { return (Keyframe[])keyframes.Clone(); }
			set {
				keyframes = value == null ? new Keyframe[0] : (Keyframe[])value.Clone();
				for (int i = 1; i < keyframes.Length; i++) {
					Keyframe k = keyframes[i];
					int j = i - 1;
					for (; j >= 0 && keyframes[j].time > k.time; j--) keyframes[j + 1] = keyframes[j];
					keyframes[j + 1] = k;
				}
			}
		}

		public int length { get { return keyframes.Length; } }

		public float Evaluate(float time) {
			int n = keyframes.Length;
			if (n == 0) return 0f;
			if (time <= keyframes[0].time) return keyframes[0].value;
			if (time >= keyframes[n - 1].time) return keyframes[n - 1].value;
			int i = 1;
			while (keyframes[i].time < time) i++;
			Keyframe k0 = keyframes[i - 1], k1 = keyframes[i];
			float dt = k1.time - k0.time;
			if (dt <= 0f) return k1.value;
			// An infinite tangent marks a stepped key: the value holds until the next key.
			if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent)) return k0.value;
			float s = (time - k0.time) / dt;
			float s2 = s * s, s3 = s2 * s;
			return (2f * s3 - 3f * s2 + 1f) * k0.value + (s3 - 2f * s2 + s) * dt * k0.outTangent
				+ (-2f * s3 + 3f * s2) * k1.value + (s3 - s2) * dt * k1.inTangent;
		}
	}
}
