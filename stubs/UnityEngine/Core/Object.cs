// Stand-in for the engine's Object: a name, a destroyed state that compares equal to null, Instantiate and Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	public class Object {
		static int nextId;
		internal int id = ++nextId;
		internal bool destroyed;
		string objectName = "";

		public virtual string name { get { return objectName; } set { objectName = value; } }
		public HideFlags hideFlags { get; set; }

		public override string ToString() { return name + " (" + GetType().FullName + ")"; }
		public override bool Equals(object other) { return (other == null || other is Object) && this == (Object)other; }
		public override int GetHashCode() { return id; }

		static bool IsNull(Object o) { return (object)o == null || o.destroyed; }
		public static bool operator ==(Object a, Object b) {
			if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }

		public static Object Instantiate(Object original) {
			return Cloner.Clone(original, null, null);
		}
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
			return Cloner.Clone(original, position, rotation);
		}

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t) {
			if (IsNull(obj)) return;
			if (t <= 0f) Engine.pendingDestroy.Add(obj);
			else Engine.timed.Add(new Engine.Timed { time = Time.time + t, action = () => Destroy(obj) });
		}
		public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) { Engine.DestroyNow(obj); }
		public static void DontDestroyOnLoad(Object target) {
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null) go.transform.root.gameObject.keepOnLoad = true;
		}

		public static Object FindObjectOfType(Type type) {
			Object[] found = FindObjectsOfType(type);
			return found.Length > 0 ? found[0] : null;
		}
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static Object[] FindObjectsOfType(Type type) {
			List<Object> found = new List<Object>();
			foreach (GameObject go in Engine.LiveObjects()) {
				if (!go.activeInHierarchy) continue;
				if (type.IsAssignableFrom(typeof(GameObject))) found.Add(go);
				foreach (Component c in go.components)
					if (type.IsInstanceOfType(c) && (!(c is Behaviour) || ((Behaviour)c).enabled)) found.Add(c);
			}
			Array typed = Array.CreateInstance(type, found.Count);
			Array.Copy(found.ToArray(), typed, found.Count);
			return (Object[])typed;
		}
		public static T[] FindObjectsOfType<T>() where T : Object {
			return Array.ConvertAll(FindObjectsOfType(typeof(T)), o => (T)o);
		}
	}

	public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSave = 4, NotEditable = 8, HideAndDontSave = 13 }

	// Copies a hierarchy as the engine's serialisation would: engine components whole, scripts with their public
	// fields (deep for arrays, lists and serializable classes) and fresh defaults for the rest; references to objects
	// inside the copied hierarchy point at the copies.
	static class Cloner {
		static int idSource = 1 << 24;

		public static Object Clone(Object original, Vector3? position, Quaternion? rotation) {
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject sourceRoot = original as GameObject ?? (original as Component)?.gameObject;
			if (sourceRoot == null) return CopyAsset(original);
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject copy = CopyTree(sourceRoot, null, map);
			copy.name = sourceRoot.name + "(Clone)";
			foreach (KeyValuePair<object, object> pair in map)
				if (pair.Key is MonoBehaviour) CopyFields(pair.Key, pair.Value, map);
				else if (pair.Value is NetworkView view && view.observed != null && map.TryGetValue(view.observed, out object observed)) view.observed = (Component)observed;
			if (position.HasValue) copy.transform.position = position.Value;
			if (rotation.HasValue) copy.transform.rotation = rotation.Value;
			Engine.Activate(copy);
			return original is GameObject ? copy : (Object)map[original];
		}

		static Object CopyAsset(Object original) {
			Object copy = (Object)ShallowCopy(original);
			copy.id = ++idSource;
			copy.name = original.name + "(Clone)";
			return copy;
		}

		static GameObject CopyTree(GameObject source, Transform parent, Dictionary<object, object> map) {
			GameObject go = new GameObject(source.name);
			go.tag = source.tag;
			go.layer = source.layer;
			go.activeSelfValue = source.activeSelfValue;
			map[source] = go;
			Transform t = go.transform;
			Transform st = source.transform;
			t.localPositionValue = st.localPositionValue;
			t.localRotationValue = st.localRotationValue;
			t.localScaleValue = st.localScaleValue;
			map[st] = t;
			foreach (Component c in source.components) {
				if (c is Transform) continue;
				Component cc = c is MonoBehaviour ? Engine.NewComponent(c.GetType()) : (Component)ShallowCopy(c);
				if (c is MonoBehaviour) ((Behaviour)cc).enabledValue = ((Behaviour)c).enabledValue;
				cc.id = ++idSource;
				cc.destroyed = false;
				cc.gameObject = go;
				cc.started = false;
				cc.awoken = false;
				cc.coroutines = null;
				go.components.Add(cc);
				map[c] = cc;
			}
			if (parent != null) t.SetParentInternal(parent);
			foreach (Transform child in st.children.ToArray()) CopyTree(child.gameObject, t, map);
			return go;
		}

		static object ShallowCopy(object o) {
			return typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(o, null);
		}

		static void CopyFields(object source, object target, Dictionary<object, object> map) {
			for (Type type = source.GetType(); type != null && type != typeof(MonoBehaviour) && type != typeof(object); type = type.BaseType) {
				foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly)) {
					if (f.IsNotSerialized || f.IsInitOnly || !Serialized(f.FieldType)) continue;
					f.SetValue(target, CopyValue(f.GetValue(source), map));
				}
			}
		}

		static bool Serialized(Type t) {
			if (t.IsArray) return Serialized(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serialized(t.GetGenericArguments()[0]);
			return t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType || typeof(Object).IsAssignableFrom(t) || (t.IsClass && t.IsSerializable && !typeof(Delegate).IsAssignableFrom(t));
		}

		static object CopyValue(object value, Dictionary<object, object> map) {
			if (value == null || value is string || value.GetType().IsValueType) return value;
			object mapped;
			if (value is Object) return map.TryGetValue(value, out mapped) ? mapped : value;
			if (value is Array array) {
				Array copy = (Array)array.Clone();
				for (int i = 0; i < copy.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map), i);
				return copy;
			}
			if (value is IList list) {
				IList copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in list) copy.Add(CopyValue(item, map));
				return copy;
			}
			object clone = ShallowCopy(value);
			CopyFields(value, clone, map);
			return clone;
		}
	}
}
