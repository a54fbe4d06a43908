// The engine stand-in's own loop, for the host program: object registry, lifecycle messages, the frame
// (input, network messages, fixed steps with the physics, Update, coroutines, LateUpdate, OnGUI, end of frame), scenes and
// resources that the host registers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public static class Engine {
		internal struct Timed { public float time; public Action action; }
		internal class Invocation { public MonoBehaviour target; public string methodName; public float time; public float repeatRate; }

		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<Component> pendingStart = new List<Component>();
		internal static readonly List<Object> pendingDestroy = new List<Object>();
		internal static readonly List<Timed> timed = new List<Timed>();
		internal static readonly List<Invocation> invokes = new List<Invocation>();
		static readonly List<string> sceneNames = new List<string>();
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly Dictionary<string, Func<Object>> resourceBuilders = new Dictionary<string, Func<Object>>();
		static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
		static readonly List<(string name, bool additive, AsyncOperation op)> pendingLoads = new List<(string, bool, AsyncOperation)>();
		internal static bool building, buildingTemplate, quitRequested;
		static bool quitSent;

		/// <summary>Called after each scene has been built and woken, with its name.</summary>
		public static event Action<string> SceneLoaded;
		/// <summary>Called at the start of each frame, before the game's scripts run: the host sets input here.</summary>
		public static event Action BeforeFrame;

		public static bool QuitRequested { get { return quitSent; } }

		public static void RegisterScene(string name, Action build) {
			if (!scenes.ContainsKey(name)) sceneNames.Add(name);
			scenes[name] = build;
		}
		public static void RegisterResource(string name, Func<Object> build) { resourceBuilders[name] = build; }

		/// <summary>Builds a prefab: objects made by <paramref name="build"/> stay out of the scene until instantiated.</summary>
		public static T Template<T>(Func<T> build) where T : Object {
			bool was = buildingTemplate;
			buildingTemplate = true;
			try { return build(); } finally { buildingTemplate = was; }
		}

		internal static Object LoadResource(string name) {
			Object found;
			if (resources.TryGetValue(name, out found)) return found;
			Func<Object> build;
			if (!resourceBuilders.TryGetValue(name, out build)) return null;
			return resources[name] = Template(build);
		}

		internal static string SceneName(int index) { return index >= 0 && index < sceneNames.Count ? sceneNames[index] : null; }

		internal static Type FindType(string name) {
			foreach (System.Reflection.Assembly a in AppDomain.CurrentDomain.GetAssemblies()) {
				Type t = a.GetType(name) ?? a.GetType("UnityEngine." + name);
				if (t != null && typeof(Component).IsAssignableFrom(t)) return t;
			}
			return null;
		}

		// A script whose field initializers throw is made all the same, as the engine does: the exception is logged and
		// its own fields stay unset until the scene's or prefab's values are put in.
		internal static Component NewComponent(Type type) {
			try {
				return (Component)Activator.CreateInstance(type, true);
			} catch (System.Reflection.TargetInvocationException e) when (typeof(MonoBehaviour).IsAssignableFrom(type)) {
				Debug.LogException(e.InnerException);
				object c = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
				typeof(MonoBehaviour).GetConstructor(Type.EmptyTypes).Invoke(c, null);
				return (Component)c;
			}
		}

		internal static void Register(GameObject go) { if (!go.isTemplate) objects.Add(go); }
		internal static IEnumerable<GameObject> LiveObjects() { return objects.Where(g => !g.destroyed).ToArray(); }

		static IEnumerable<GameObject> Hierarchy(GameObject go) {
			yield return go;
			foreach (Transform child in go.transform.children.ToArray())
				foreach (GameObject g in Hierarchy(child.gameObject)) yield return g;
		}

		// Awake and OnEnable for every component of an active hierarchy that has not had them.
		internal static void Activate(GameObject root) {
			if (building || root.isTemplate || !root.activeInHierarchy) return;
			foreach (GameObject go in Hierarchy(root).ToArray()) {
				if (!go.activeInHierarchy) continue;
				foreach (Component c in go.components.ToArray()) {
					if (!c.awoken) Awaken(c);
					else if (c is Behaviour b && b.enabledRaw) Enable(b);
				}
			}
		}

		internal static void Awaken(Component c) {
			if (c.awoken || c.destroyed) return;
			c.awoken = true;
			if (c is MonoBehaviour) Messages.Send(c, "Awake", null, false);
			else if (c is ParticleSystem p && p.playOnAwake) p.Begin();
			if (c is Behaviour b && b.enabledRaw && !c.destroyed && c.gameObject.activeInHierarchy) Enable(b);
		}

		static void Enable(Behaviour b) {
			if (b is MonoBehaviour) {
				Messages.Send(b, "OnEnable", null, false);
				if (!b.started && !pendingStart.Contains(b)) pendingStart.Add(b);
			}
		}

		static void Disable(Behaviour b) {
			if (b is MonoBehaviour) Messages.Send(b, "OnDisable", null, false);
		}

		internal static void ActiveChanged(GameObject go, bool wasActive) {
			if (go.isTemplate || building) return;
			bool now = go.activeInHierarchy;
			if (now == wasActive) return;
			if (now) { Activate(go); return; }
			foreach (GameObject g in Hierarchy(go).ToArray()) {
				if (!g.activeSelf && g != go) continue;
				foreach (Component c in g.components.ToArray()) {
					if (c is Behaviour b && b.awoken && b.enabledRaw) Disable(b);
					Coroutines.StopAll(c);
				}
			}
		}

		internal static void EnabledChanged(Behaviour b) {
			if (b.gameObject == null || b.gameObject.isTemplate || building || !b.awoken || !b.gameObject.activeInHierarchy) return;
			if (b.enabledRaw) Enable(b); else Disable(b);
		}

		internal static void DestroyNow(Object obj) {
			if (obj == null) return;
			if (obj is GameObject go) {
				foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
				bool active = go.activeInHierarchy;
				Component[] all = go.components.ToArray();
				foreach (Component c in all) Notify(c, active);
				foreach (Component c in all) Forget(c);
				if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
				go.destroyed = true;
				objects.Remove(go);
			} else if (obj is Component c) {
				// Destroying a Transform destroys its whole game object here, whereas Unity
				// refuses with an error and leaves both in place.
				if (c is Transform) { DestroyNow(c.gameObject); return; }
				Notify(c, c.gameObject.activeInHierarchy);
				Forget(c);
				c.gameObject.components.Remove(c);
			} else {
				obj.destroyed = true;
			}
		}

		// OnDisable and OnDestroy while the object's other components are still there.
		static void Notify(Component c, bool active) {
			if (c.destroyed) return;
			if (active && c is Behaviour b && b.awoken && b.enabledRaw) Disable(b);
			if (c.awoken && c is MonoBehaviour) Messages.Send(c, "OnDestroy", null, false);
		}

		static void Forget(Component c) {
			Coroutines.StopAll(c);
			invokes.RemoveAll(i => i.target == (object)c);
			pendingStart.Remove(c);
			c.destroyed = true;
		}

		static IEnumerable<MonoBehaviour> Running() {
			foreach (GameObject go in LiveObjects()) {
				if (!go.activeInHierarchy) continue;
				foreach (Component c in go.components.ToArray())
					if (c is MonoBehaviour mb && mb.enabledRaw && mb.awoken && !mb.destroyed) yield return mb;
			}
		}

		internal static void Broadcast(string message, object value = null) {
			foreach (MonoBehaviour mb in Running().ToArray())
				if (!mb.destroyed && mb.gameObject.activeInHierarchy && mb.enabledRaw && Messages.Has(mb, message))
					Messages.Send(mb, message, value, false);
		}

		static void RunStarts() {
			while (pendingStart.Count > 0) {
				Component c = pendingStart[0];
				pendingStart.RemoveAt(0);
				if (c.destroyed || c.started || !c.gameObject.activeInHierarchy || !((Behaviour)c).enabledRaw) {
					continue;
				}
				c.started = true;
				Messages.Send(c, "Start", null, true);
			}
		}

		/// <summary>Builds the first scene.</summary>
		public static void Start(string scene) {
			LoadScene(scene, false, null);
			LoadPending();
		}

		/// <summary>Runs one frame of 1/60 s.</summary>
		public static void Step() {
			Time.BeginFrame();
			Input.BeginFrame();
			BeforeFrame?.Invoke();
			NetworkTransport.Update();
			RunStarts();
			while (Time.fixedTime + Time.fixedDeltaTime <= Time.time && Time.fixedDeltaTime > 0f) {
				Time.BeginFixed();
				Broadcast("FixedUpdate");
				PhysicsStep.Simulate(Time.fixedDeltaTime);
				Coroutines.Resume(Phase.Fixed);
				Time.EndFixed();
			}
			RunStarts();
			Broadcast("Update");
			RunTimed();
			Coroutines.Resume(Phase.Update);
			RunStarts();
			Broadcast("LateUpdate");
			RunStarts();
			GUI.BeginFrame();
			// OnGUI is sent once a frame here; Unity calls it several times a frame, once for each
			// GUI event, such as layout, repaint and each input event.
			Broadcast("OnGUI");
			Coroutines.Resume(Phase.EndOfFrame);
			EndOfFrame();
		}

		static void RunTimed() {
			foreach (Invocation i in invokes.ToArray()) {
				if (i.time > Time.time || !invokes.Contains(i)) continue;
				if (i.repeatRate > 0f) i.time += i.repeatRate; else invokes.Remove(i);
				if (!i.target.destroyed) Messages.Send(i.target, i.methodName, null, true);
			}
			foreach (Timed t in timed.ToArray()) {
				if (t.time > Time.time) continue;
				timed.Remove(t);
				t.action();
			}
		}

		static void EndOfFrame() {
			while (pendingDestroy.Count > 0) {
				Object o = pendingDestroy[0];
				pendingDestroy.RemoveAt(0);
				DestroyNow(o);
			}
			LoadPending();
			if (quitRequested && !quitSent) {
				quitSent = true;
				Broadcast("OnApplicationQuit");
			}
		}

		// The loads asked for while this frame ran, or while the first scene was built.
		static void LoadPending() {
			while (pendingLoads.Count > 0) {
				var load = pendingLoads[0];
				pendingLoads.RemoveAt(0);
				LoadScene(load.name, load.additive, load.op);
			}
		}

		internal static AsyncOperation QueueLoad(string name, bool additive) {
			AsyncOperation op = new AsyncOperation();
			if (name == null || !scenes.ContainsKey(name)) {
				Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
				op.isDone = true;
				return op;
			}
			pendingLoads.Add((name, additive, op));
			return op;
		}

		static void LoadScene(string name, bool additive, AsyncOperation op) {
			Action build;
			if (!scenes.TryGetValue(name, out build)) {
				Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			if (!additive) {
				foreach (GameObject go in LiveObjects())
					if (go.transform.parent == null && !go.keepOnLoad) DestroyNow(go);
				Application.loadedLevelNameValue = name;
				Application.loadedLevelValue = sceneNames.IndexOf(name);
				Time.LevelLoaded();
			}
			int before = objects.Count;
			building = true;
			try { build(); } finally { building = false; }
			NetworkTransport.SceneBuilt(objects.Skip(before).ToArray(), additive);
			GameObject[] made = objects.Skip(before).Where(g => g.transform.parent == null && !g.destroyed).ToArray();
			foreach (GameObject go in made) Activate(go);
			if (op != null) { op.progress = 1f; op.isDone = true; }
			SceneLoaded?.Invoke(name);
			if (!additive)
				foreach (MonoBehaviour mb in Running().ToArray())
					if (Messages.Has(mb, "OnLevelWasLoaded")) Messages.Send(mb, "OnLevelWasLoaded", Application.loadedLevelValue, false);
		}
	}
}
