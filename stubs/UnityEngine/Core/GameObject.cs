// Stand-in for the engine's GameObject: components, active state, tag, layer, Find by name and tag.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public sealed class GameObject : Object {
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfValue = true;
		internal bool keepOnLoad;
		internal bool isTemplate;
		Transform transformValue;
		string tagValue = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) {
			this.name = name;
			isTemplate = Engine.buildingTemplate;
			transformValue = new Transform();
			transformValue.gameObject = this;
			components.Add(transformValue);
			Engine.Register(this);
		}

		public GameObject gameObject { get { return this; } }
		public Transform transform { get { return transformValue; } }
		public int layer { get; set; }
		/// <summary>
		/// Any string is taken as a tag here, while Unity throws for a tag not defined in the
		/// project.
		/// </summary>
		public string tag { get { return tagValue; } set { tagValue = value; } }

		public bool activeSelf { get { return activeSelfValue; } }
		public bool activeInHierarchy {
			get { return activeSelfValue && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}
		public void SetActive(bool value) {
			if (activeSelfValue == value) return;
			bool wasActive = activeInHierarchy;
			activeSelfValue = value;
			Engine.ActiveChanged(this, wasActive);
		}

		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public NetworkView networkView { get { return GetComponent<NetworkView>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public GUIText guiText { get { return GetComponent<GUIText>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public HingeJoint hingeJoint { get { return GetComponent<HingeJoint>(); } }

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(string className) {
			Type type = Engine.FindType(className);
			if (type == null) { Debug.LogError("AddComponent: class '" + className + "' not found"); return null; }
			return AddComponent(type);
		}
		public Component AddComponent(Type componentType) {
			if (componentType == typeof(Transform)) return transform;
			// A text mesh is drawn by the mesh renderer that it brings along.
			if (componentType == typeof(TextMesh) && GetComponent(typeof(Renderer)) == null) AddComponent(typeof(MeshRenderer));
			// A second component of any type is added here, while Unity refuses a second of kinds
			// that allow only one, such as Rigidbody, and returns null.
			Component c = Engine.NewComponent(componentType);
			c.gameObject = this;
			components.Add(c);
			if (!isTemplate && !Engine.building && activeInHierarchy) Engine.Awaken(c);
			return c;
		}

		public Component GetComponent(Type type) {
			foreach (Component c in components) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
			return null;
		}
		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }
		public Component GetComponent(string type) {
			foreach (Component c in components) if (c.GetType().Name == type && !c.destroyed) return c;
			return null;
		}
		public Component[] GetComponents(Type type) {
			return components.Where(c => type.IsInstanceOfType(c) && !c.destroyed).ToArray();
		}
		public T[] GetComponents<T>() where T : Component { return GetComponents(typeof(T)).Cast<T>().ToArray(); }
		public Component GetComponentInChildren(Type type) {
			if (!activeInHierarchy) return null;
			Component c = GetComponent(type);
			if (c != null) return c;
			foreach (Transform child in transform.children) {
				c = child.gameObject.GetComponentInChildren(type);
				if (c != null) return c;
			}
			return null;
		}
		public T GetComponentInChildren<T>() where T : Component { return (T)GetComponentInChildren(typeof(T)); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) {
			List<Component> found = new List<Component>();
			CollectInChildren(type, includeInactive, found);
			return found.ToArray();
		}
		public T[] GetComponentsInChildren<T>() where T : Component { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component {
			return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
		}
		void CollectInChildren(Type type, bool includeInactive, List<Component> found) {
			if (!includeInactive && !activeInHierarchy) return;
			found.AddRange(GetComponents(type));
			foreach (Transform child in transform.children) child.gameObject.CollectInChildren(type, includeInactive, found);
		}

		public static GameObject Find(string name) {
			// A name with slashes is compared whole with each object's name here, whereas Unity
			// reads it as a path through the hierarchy.
			foreach (GameObject go in Engine.LiveObjects()) if (go.name == name && go.activeInHierarchy) return go;
			return null;
		}
		public static GameObject FindGameObjectWithTag(string tag) {
			GameObject[] found = FindGameObjectsWithTag(tag);
			return found.Length > 0 ? found[0] : null;
		}
		/// <summary>
		/// A tag that is not defined gives an empty array here, unlike Unity, which throws.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag) {
			return Engine.LiveObjects().Where(g => g.tagValue == tag && g.activeInHierarchy).ToArray();
		}
	}
}
