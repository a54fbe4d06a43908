// Stand-in for the engine's physics: rigidbodies, colliders (box, sphere, capsule as world-aligned shapes), joints,
// layer masks, the layer collision matrix and the ray and overlap queries (which hit triggers too); PhysicsStep simulates.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

	// The position axes that the simulation leaves alone (a 2D game's bodies keep their z).
	[Flags]
	public enum RigidbodyConstraints { None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8 }

	public class Rigidbody : Component {
		public RigidbodyConstraints constraints { get; set; }
		public Vector3 velocity { get; set; }
		public Vector3 angularVelocity { get; set; }
		public float mass { get; set; } = 1f;
		public float drag { get; set; }
		public float angularDrag { get; set; } = 0.05f;
		public bool useGravity { get; set; } = true;
		public bool isKinematic { get; set; }
		public bool freezeRotation { get; set; }
		internal Vector3 accumulatedForce;
		public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }
		public void AddForce(Vector3 force, ForceMode mode) {
			switch (mode) {
				case ForceMode.Force: accumulatedForce += force / mass; break;
				case ForceMode.Acceleration: accumulatedForce += force; break;
				case ForceMode.Impulse: velocity += force / mass; break;
				default: velocity += force; break;
			}
		}
		/// <summary>
		/// Has an empty body and does nothing in this stub, unlike the engine, where WakeUp forces
		/// a sleeping rigidbody to wake.
		/// </summary>
		public void WakeUp() { }
	}

	public class Collider : Component {
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

		public bool Raycast(Ray ray, out RaycastHit hitInfo, float distance) { return Cast(ray, 0f, out hitInfo, distance); }

		// A sphere of radius swept along the ray (a plain ray for 0); the point is on this collider's surface. As in the
		// engine, a collider that the ray or sphere starts inside is not hit.
		internal bool Cast(Ray ray, float radius, out RaycastHit hitInfo, float distance) {
			hitInfo = new RaycastHit();
			float d;
			Vector3 normal;
			if (!IntersectRay(ray, radius, out d, out normal) || d > distance) return false;
			hitInfo = new RaycastHit { collider = this, distance = d, point = ray.GetPoint(d) - normal * radius, normal = normal };
			return true;
		}
		internal virtual bool IntersectRay(Ray ray, float radius, out float distance, out Vector3 normal) {
			Bounds b = bounds;
			b.Expand(radius * 2f);
			return Physics.RayBox(ray, b, out distance, out normal);
		}
	}

	public class BoxCollider : Collider {
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
		public override Bounds bounds {
			get {
				Vector3 s = transform.lossyScale;
				return new Bounds(transform.TransformPoint(center), new Vector3(Mathf.Abs(size.x * s.x), Mathf.Abs(size.y * s.y), Mathf.Abs(size.z * s.z)));
			}
		}
	}

	public class SphereCollider : Collider {
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		internal float WorldRadius { get { Vector3 s = transform.lossyScale; return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z))); } }
		public override Bounds bounds { get { return new Bounds(transform.TransformPoint(center), Vector3.one * WorldRadius * 2f); } }
		internal override bool IntersectRay(Ray ray, float radius, out float distance, out Vector3 normal) {
			Vector3 centre = bounds.center, oc = ray.origin - centre;
			float r = WorldRadius + radius, b = Vector3.Dot(oc, ray.direction), c = oc.sqrMagnitude - r * r;
			float disc = b * b - c;
			distance = 0f;
			normal = -ray.direction;
			if (disc < 0f || c < 0f) return false;
			distance = -b - Mathf.Sqrt(disc);
			if (distance < 0f) return false;
			Vector3 n = ray.GetPoint(distance) - centre;
			if (n.sqrMagnitude > 1e-12f) normal = n.normalized;
			return true;
		}
	}

	public class CapsuleCollider : Collider {
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;
		public override Bounds bounds {
			get {
				Vector3 s = transform.lossyScale;
				return new Bounds(transform.TransformPoint(center), new Vector3(radius * 2f * Mathf.Abs(s.x), Mathf.Max(height, radius * 2f) * Mathf.Abs(s.y), radius * 2f * Mathf.Abs(s.z)));
			}
		}
	}


	public struct RaycastHit {
		public Collider collider { get; set; }
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
	}

	public struct ContactPoint {
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
	}

	public class Collision {
		public Collider collider { get; internal set; }
		public Vector3 relativeVelocity { get; internal set; }
		public ContactPoint[] contacts { get; internal set; } = new ContactPoint[0];
		public GameObject gameObject { get { return collider != null ? collider.gameObject : null; } }
	}

	public struct LayerMask {
		static readonly List<string> names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };
		public int value { get; set; }
		public static implicit operator int(LayerMask mask) { return mask.value; }
		public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }
		/// <summary>
		/// A name that matches no layer is appended as a new layer, and its index is returned,
		/// while there are fewer than 32 entries; only after that does it give -1. The engine
		/// returns -1 for any name not defined in the project's layer settings. An empty string is
		/// never matched to an unnamed slot but always gets a new index.
		/// </summary>
		public static int NameToLayer(string layerName) {
			int i = names.IndexOf(layerName);
			if (i >= 0 && layerName != "") return i;
			if (names.Count >= 32) return -1;
			names.Add(layerName);
			return names.Count - 1;
		}
	}

	public static class Physics {
		public const int DefaultRaycastLayers = ~4;
		public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);
		static readonly HashSet<(Collider, Collider)> ignored = new HashSet<(Collider, Collider)>();
		static readonly uint[] layerIgnored = new uint[32];

		public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true) {
			if (ignore) { ignored.Add((collider1, collider2)); ignored.Add((collider2, collider1)); }
			else { ignored.Remove((collider1, collider2)); ignored.Remove((collider2, collider1)); }
		}
		internal static bool Ignored(Collider a, Collider b) { return ignored.Contains((a, b)); }

		/// <summary>The layer collision matrix: colliders on these two layers pass through each other and send no messages.</summary>
		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true) {
			if (layer1 < 0 || layer1 > 31 || layer2 < 0 || layer2 > 31) { Debug.LogError("layer numbers must be between 0 and 31"); return; }
			if (ignore) { layerIgnored[layer1] |= 1u << layer2; layerIgnored[layer2] |= 1u << layer1; }
			else { layerIgnored[layer1] &= ~(1u << layer2); layerIgnored[layer2] &= ~(1u << layer1); }
		}
		internal static bool LayersIgnored(int layer1, int layer2) { return (layerIgnored[layer1 & 31] & (1u << (layer2 & 31))) != 0; }

		internal static IEnumerable<Collider> Colliders(int layerMask) {
			foreach (GameObject go in Engine.LiveObjects()) {
				if (!go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0) continue;
				foreach (Component c in go.components)
					if (c is Collider col && col.enabled && !col.destroyed) yield return col;
			}
		}

		// The normal is that of the face the ray enters by; a ray that starts inside does not hit.
		internal static bool RayBox(Ray ray, Bounds b, out float distance, out Vector3 normal) {
			float tMin = 0f, tMax = float.MaxValue;
			bool enters = false;
			distance = 0f;
			normal = -ray.direction;
			Vector3 min = b.min, max = b.max;
			for (int i = 0; i < 3; i++) {
				float o = ray.origin[i], d = ray.direction[i], lo = min[i], hi = max[i];
				if (Mathf.Abs(d) < 1e-8f) { if (o < lo || o > hi) return false; continue; }
				float t1 = (lo - o) / d, t2 = (hi - o) / d;
				if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
				if (t1 > tMin) { tMin = t1; enters = true; normal = Vector3.zero; normal[i] = d > 0f ? -1f : 1f; }
				tMax = Mathf.Min(tMax, t2);
				if (tMin > tMax) return false;
			}
			distance = tMin;
			return enters;
		}

		public static RaycastHit[] RaycastAll(Ray ray, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) {
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach (Collider c in Colliders(layerMask).ToArray()) {
				RaycastHit hit;
				if (c.Raycast(ray, out hit, distance)) hits.Add(hit);
			}
			return hits.ToArray();
		}
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) {
			return Nearest(RaycastAll(ray, distance, layerMask), out hitInfo);
		}
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) {
			return Raycast(new Ray(origin, direction), out hitInfo, distance, layerMask);
		}
		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers) {
			return Raycast(new Ray(start, end - start), out hitInfo, (end - start).magnitude, layerMask);
		}
		public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) {
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach (Collider c in Colliders(layerMask).ToArray()) {
				RaycastHit hit;
				if (c.Cast(ray, radius, out hit, distance)) hits.Add(hit);
			}
			return Nearest(hits.ToArray(), out hitInfo);
		}
		static bool Nearest(RaycastHit[] hits, out RaycastHit hitInfo) {
			hitInfo = new RaycastHit();
			if (hits.Length == 0) return false;
			hitInfo = hits.OrderBy(h => h.distance).First();
			return true;
		}
		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = -1) {
			return Colliders(layerMask).Where(c => Overlaps(c, position, radius)).ToArray();
		}
		public static bool CheckSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers) {
			return Colliders(layerMask).Any(c => Overlaps(c, position, radius));
		}
		internal static bool Overlaps(Collider c, Vector3 position, float radius) {
			if (c is SphereCollider s) return (s.bounds.center - position).sqrMagnitude <= (s.WorldRadius + radius) * (s.WorldRadius + radius);
			return c.bounds.SqrDistance(position) <= radius * radius;
		}
	}

	public class Joint : Component {
		public Rigidbody connectedBody { get; set; }
		public Vector3 anchor { get; set; }
		public Vector3 connectedAnchor { get; set; }
		public Vector3 axis { get; set; } = Vector3.right;
		public float breakForce { get; set; } = Mathf.Infinity;
		public float breakTorque { get; set; } = Mathf.Infinity;
	}

	public class SpringJoint : Joint {
		public float spring { get; set; } = 2f;
		public float damper { get; set; } = 0.2f;
		public float minDistance { get; set; }
		public float maxDistance { get; set; }
		// The rest length, taken the first time the joint is simulated with its connected body.
		internal bool restSet;
		internal Rigidbody restBody;
		internal float restLength;
	}

	public class HingeJoint : Joint {
		public bool useLimits { get; set; }
		public bool useSpring { get; set; }
		public bool useMotor { get; set; }
		public JointSpring spring { get; set; }
		public JointMotor motor { get; set; }
	}

	public struct JointSpring {
		public float spring { get; set; }
		public float damper { get; set; }
		public float targetPosition { get; set; }
	}

	public struct JointMotor {
		public float targetVelocity { get; set; }
		public float force { get; set; }
		public bool freeSpin { get; set; }
	}

	public struct JointDrive {
		public float positionSpring { get; set; }
		public float positionDamper { get; set; }
		public float maximumForce { get; set; }
	}

	public struct SoftJointLimit {
		public float limit { get; set; }
		public float spring { get; set; }
		public float damper { get; set; }
		public float bounciness { get; set; }
	}

	public class ConfigurableJoint : Joint {
		public Quaternion targetRotation { get; set; } = Quaternion.identity;
		public SoftJointLimit angularZLimit { get; set; }
		public JointDrive angularYZDrive { get; set; }
	}
}
