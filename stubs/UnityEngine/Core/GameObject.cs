// Stand-in for the engine's GameObject: components, active state, tag, layer, Find and messages.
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
		public GameObject(string name) : this(name, false) {
			if (!isTemplate && !Engine.building) Engine.Activate(this);
		}
		public GameObject(string name, params Type[] components) : this(name, true) {
			foreach (Type t in components) AddComponent(t);
			if (!isTemplate && !Engine.building) Engine.Activate(this);
		}
		internal GameObject(string name, bool deferred) {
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
		public string tag { get { return tagValue; } set { tagValue = value; } }
		public bool CompareTag(string tag) { return tagValue == tag; }

		public bool activeSelf { get { return activeSelfValue; } }
		public bool activeInHierarchy {
			get { return activeSelfValue && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}
		[Obsolete("Use activeSelf, activeInHierarchy or SetActive")]
		public bool active { get { return activeInHierarchy; } set { SetActive(value); } }
		public void SetActive(bool value) {
			if (activeSelfValue == value) return;
			bool wasActive = activeInHierarchy;
			activeSelfValue = value;
			Engine.ActiveChanged(this, wasActive);
		}
		public void SetActiveRecursively(bool state) {
			foreach (Transform t in transform.children.ToArray()) t.gameObject.SetActiveRecursively(state);
			SetActive(state);
		}

		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public NetworkView networkView { get { return GetComponent<NetworkView>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public GUIText guiText { get { return GetComponent<GUIText>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }
		public HingeJoint hingeJoint { get { return GetComponent<HingeJoint>(); } }

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(string className) {
			Type type = Engine.FindType(className);
			if (type == null) { Debug.LogError("AddComponent: class '" + className + "' not found"); return null; }
			return AddComponent(type);
		}
		public Component AddComponent(Type componentType) {
			if (componentType == typeof(Transform)) return transform;
			Component c = (Component)Activator.CreateInstance(componentType, true);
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

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) {
			bool received = false;
			foreach (Component c in components.ToArray())
				if (c is MonoBehaviour && !c.destroyed) received |= Messages.Send(c, methodName, value, true);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) {
			foreach (Transform child in transform.children.ToArray())
				if (child.gameObject.activeInHierarchy) child.gameObject.BroadcastMessage(methodName, parameter, SendMessageOptions.DontRequireReceiver);
			SendMessage(methodName, parameter, SendMessageOptions.DontRequireReceiver);
		}

		public static GameObject Find(string name) {
			if (name.Contains("/")) {
				string[] parts = name.Trim('/').Split('/');
				foreach (GameObject root in Engine.LiveObjects().Where(g => g.transform.parent == null && g.activeInHierarchy && g.name == parts[0])) {
					Transform t = root.transform.Find(string.Join("/", parts.Skip(1)));
					if (parts.Length == 1) return root;
					if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
				}
				return null;
			}
			foreach (GameObject go in Engine.LiveObjects()) if (go.name == name && go.activeInHierarchy) return go;
			return null;
		}
		public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
		public static GameObject FindGameObjectWithTag(string tag) {
			GameObject[] found = FindGameObjectsWithTag(tag);
			return found.Length > 0 ? found[0] : null;
		}
		public static GameObject[] FindGameObjectsWithTag(string tag) {
			return Engine.LiveObjects().Where(g => g.tagValue == tag && g.activeInHierarchy).ToArray();
		}
	}

	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }
}
