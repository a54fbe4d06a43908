// Stand-in for the engine's Transform: a real hierarchy with local and world position, rotation and scale.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	public class Transform : Component, IEnumerable {
		internal Vector3 localPositionValue = Vector3.zero;
		internal Quaternion localRotationValue = Quaternion.identity;
		internal Vector3 localScaleValue = Vector3.one;
		internal readonly List<Transform> children = new List<Transform>();
		Transform parentValue;

		public Transform parent {
			get { return parentValue; }
			set {
				Vector3 p = position;
				Quaternion r = rotation;
				Vector3 s = lossyScale;
				SetParentInternal(value);
				position = p;
				rotation = r;
				Vector3 ps = parentValue != null ? parentValue.lossyScale : Vector3.one;
				localScaleValue = new Vector3(Divide(s.x, ps.x), Divide(s.y, ps.y), Divide(s.z, ps.z));
			}
		}
		static float Divide(float a, float b) { return b == 0f ? a : a / b; }

		internal void SetParentInternal(Transform value) {
			bool wasActive = gameObject.activeInHierarchy;
			if (parentValue != null) parentValue.children.Remove(this);
			parentValue = value;
			if (value != null) value.children.Add(this);
			if (wasActive != gameObject.activeInHierarchy) Engine.ActiveChanged(gameObject, wasActive);
		}

		public Transform root { get { return parentValue == null ? this : parentValue.root; } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
		public Transform Find(string name) {
			Transform current = this;
			foreach (string part in name.Split('/')) {
				Transform next = null;
				foreach (Transform child in current.children) if (child.gameObject.name == part) { next = child; break; }
				if (next == null) return null;
				current = next;
			}
			return current;
		}
		public Transform FindChild(string name) { return Find(name); }

		public Vector3 localPosition { get { return localPositionValue; } set { localPositionValue = value; } }
		public Quaternion localRotation { get { return localRotationValue; } set { localRotationValue = value; } }
		public Vector3 localScale { get { return localScaleValue; } set { localScaleValue = value; } }

		public Vector3 position {
			get { return parentValue == null ? localPositionValue : parentValue.TransformPoint(localPositionValue); }
			set { localPositionValue = parentValue == null ? value : parentValue.InverseTransformPoint(value); }
		}
		public Quaternion rotation {
			get { return parentValue == null ? localRotationValue : parentValue.rotation * localRotationValue; }
			set { localRotationValue = parentValue == null ? value : Quaternion.Inverse(parentValue.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 lossyScale {
			get { return parentValue == null ? localScaleValue : Vector3.Scale(parentValue.lossyScale, localScaleValue); }
		}

		public Vector3 up { get { return rotation * Vector3.up; } }

		public Vector3 TransformPoint(Vector3 point) {
			Vector3 p = localRotationValue * Vector3.Scale(localScaleValue, point) + localPositionValue;
			return parentValue == null ? p : parentValue.TransformPoint(p);
		}
		public Vector3 InverseTransformPoint(Vector3 point) {
			Vector3 p = parentValue == null ? point : parentValue.InverseTransformPoint(point);
			p = Quaternion.Inverse(localRotationValue) * (p - localPositionValue);
			return new Vector3(Divide(p.x, localScaleValue.x), Divide(p.y, localScaleValue.y), Divide(p.z, localScaleValue.z));
		}

		public void Rotate(Vector3 eulerAngles) { Rotate(eulerAngles, Space.Self); }
		public void Rotate(Vector3 eulerAngles, Space relativeTo) {
			Quaternion q = Quaternion.Euler(eulerAngles);
			if (relativeTo == Space.Self) localRotationValue = localRotationValue * q;
			else rotation = q * rotation;
		}
	}

	public enum Space { World = 0, Self = 1 }
}
