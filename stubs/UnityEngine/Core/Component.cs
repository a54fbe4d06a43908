// Stand-in for the engine's Component, Behaviour and MonoBehaviour: the shortcut properties, messages, coroutines and Invoke.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	public class Component : Object {
		internal GameObject owner;
		internal bool awoken, started;
		internal List<Coroutine> coroutines;

		public GameObject gameObject { get { return owner; } internal set { owner = value; } }
		public Transform transform { get { return owner.transform; } }
		public override string name { get { return owner != null ? owner.name : base.name; } set { if (owner != null) owner.name = value; else base.name = value; } }
		public string tag { get { return owner.tag; } set { owner.tag = value; } }

		public Rigidbody rigidbody { get { return owner.rigidbody; } }
		public Collider collider { get { return owner.collider; } }
		public Renderer renderer { get { return owner.renderer; } }
		public NetworkView networkView { get { return owner.networkView; } }
		public Camera camera { get { return owner.camera; } }
		public GUIText guiText { get { return owner.guiText; } }
		public AudioSource audio { get { return owner.audio; } }
		public HingeJoint hingeJoint { get { return owner.hingeJoint; } }

		public Component GetComponent(Type type) { return owner.GetComponent(type); }
		public T GetComponent<T>() where T : Component { return owner.GetComponent<T>(); }
		public Component GetComponent(string type) { return owner.GetComponent(type); }
		public T[] GetComponents<T>() where T : Component { return owner.GetComponents<T>(); }
		public Component[] GetComponents(Type type) { return owner.GetComponents(type); }
		public T GetComponentInChildren<T>() where T : Component { return owner.GetComponentInChildren<T>(); }
		public Component GetComponentInChildren(Type type) { return owner.GetComponentInChildren(type); }
		public T[] GetComponentsInChildren<T>() where T : Component { return owner.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component { return owner.GetComponentsInChildren<T>(includeInactive); }

	}

	public class Behaviour : Component {
		internal bool enabledValue = true;
		public bool enabled {
			get { return enabledValue; }
			set {
				if (enabledValue == value) return;
				enabledValue = value;
				Engine.EnabledChanged(this);
			}
		}
		internal bool enabledRaw { get { return enabledValue; } }
	}

	public class MonoBehaviour : Behaviour {
		public bool useGUILayout { get; set; }

		public static void print(object message) { Debug.Log(message); }

		/// <summary>
		/// Unity logs an error and starts nothing on an inactive game object; this stub starts the
		/// coroutine and runs it to its first yield, and the coroutine is finished at its next
		/// resume if the object is still inactive.
		/// </summary>
		public Coroutine StartCoroutine(IEnumerator routine) { return Coroutines.Start(this, routine, null); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value) {
			object result = Messages.Call(this, methodName, value);
			IEnumerator routine = result as IEnumerator;
			if (routine == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			return Coroutines.Start(this, routine, methodName);
		}
		public void StopCoroutine(string methodName) { Coroutines.Stop(this, c => c.methodName == methodName); }

		public void InvokeRepeating(string methodName, float time, float repeatRate) {
			Engine.invokes.Add(new Engine.Invocation { target = this, methodName = methodName, time = Time.time + time, repeatRate = repeatRate });
		}
	}
}
