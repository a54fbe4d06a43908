// Stand-in for the engine's physics simulation, run after each FixedUpdate: spring joints, rigidbody integration,
// solid contacts (push out, no bounce, no friction) and the trigger and collision messages.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	static class PhysicsStep {
		const int maxSubsteps = 32;
		const float skin = 0.001f, margin = 0.2f;

		class Body {
			public Rigidbody rb;
			public int depth, index;
			public Vector3 start, pos, velocity, acc, anchor;
			public Quaternion rotation;
			public float inverseMass, stiffness, damping, reach;
		}

		// A collider for this step: a sphere or a world-aligned box that moves with its body.
		class Shape {
			public Collider collider;
			public Body body;
			public bool sphere;
			public Vector3 offset, extents;
			public float radius;
			public Vector3 Center { get { return body == null ? offset : body.pos + offset; } }
		}

		class Spring {
			public SpringJoint joint;
			public Body a, b;
			public Vector3 offsetA, offsetB;
			public Vector3 PointB { get { return b == null ? offsetB : b.pos + offsetB; } }
		}

		// A contact or overlap between two shapes: normal from b toward a, point on the surface between them.
		class Touch {
			public Shape a, b;
			public Vector3 point, normal, relative;
			public float depth;
		}

		static List<Touch> touching = new List<Touch>(), overlapping = new List<Touch>();

		static long Key(Collider a, Collider b) { return a.id < b.id ? ((long)a.id << 32) | (uint)b.id : ((long)b.id << 32) | (uint)a.id; }
		static bool Alive(Collider c) { return !c.destroyed && c.enabled && c.gameObject.activeInHierarchy; }
		static float InverseMass(Body b) { return b == null ? 0f : b.inverseMass; }

		internal static Rigidbody BodyOf(Collider c) {
			for (Transform t = c.transform; t != null; t = t.parent) {
				Rigidbody rb = t.gameObject.GetComponent<Rigidbody>();
				if (rb != null) return rb;
			}
			return null;
		}

		internal static void Simulate(float dt) {
			if (dt <= 0f) return;
			List<GameObject> live = new List<GameObject>();
			foreach (GameObject go in Engine.LiveObjects()) if (go.activeInHierarchy) live.Add(go);
			List<Body> bodies = new List<Body>();
			Dictionary<Rigidbody, Body> byRigidbody = new Dictionary<Rigidbody, Body>(ReferenceEqualityComparer.Instance);
			foreach (GameObject go in live) {
				Rigidbody rb = go.GetComponent<Rigidbody>();
				if (rb == null) continue;
				int depth = 0;
				for (Transform t = go.transform.parent; t != null; t = t.parent) depth++;
				Body b = new Body { rb = rb, depth = depth, index = bodies.Count, start = go.transform.position, rotation = go.transform.rotation, velocity = rb.velocity };
				b.pos = b.start;
				b.inverseMass = rb.isKinematic ? 0f : 1f / Mathf.Max(rb.mass, 1e-6f);
				bodies.Add(b);
				byRigidbody[rb] = b;
			}
			List<Shape> shapes = new List<Shape>();
			List<Spring> springs = new List<Spring>();
			foreach (GameObject go in live) {
				foreach (Component c in go.components) {
					if (c.destroyed) continue;
					if (c is Collider col && col.enabled) shapes.Add(MakeShape(col, byRigidbody));
					else if (c is SpringJoint joint) {
						Spring s = MakeSpring(joint, byRigidbody);
						if (s != null) springs.Add(s);
					}
				}
			}

			int steps = Substeps(dt, bodies, shapes, springs);
			List<(Shape, Shape)> solid = Pairs(shapes, bodies, dt, false);
			float h = dt / steps;
			List<Touch> contacts = new List<Touch>();
			HashSet<long> found = new HashSet<long>();
			for (int s = 0; s < steps; s++) {
				foreach (Spring sp in springs) Pull(sp);
				foreach (Body b in bodies) {
					if (b.inverseMass == 0f) continue;
					Vector3 g = b.rb.useGravity ? Physics.gravity : Vector3.zero;
					b.velocity += (g + b.rb.accumulatedForce + b.acc) * h;
					b.velocity *= Mathf.Clamp01(1f - b.rb.drag * h);
					for (int axis = 0; axis < 3; axis++) if (((int)b.rb.constraints & (2 << axis)) != 0) b.velocity[axis] = 0f;
					b.pos += b.velocity * h;
					b.acc = Vector3.zero;
				}
				foreach (Body b in bodies)
					if ((b.pos - b.anchor).sqrMagnitude > b.reach * b.reach) { solid = Pairs(shapes, bodies, dt, false); break; }
				foreach ((Shape a, Shape b) in solid) {
					if (Gap(a, b) > skin) continue;
					Touch t = Resolve(a, b);
					if (t != null && found.Add(Key(a.collider, b.collider))) contacts.Add(t);
				}
			}

			List<Body> ordered = new List<Body>(bodies);
			ordered.Sort((x, y) => x.depth != y.depth ? x.depth.CompareTo(y.depth) : x.index.CompareTo(y.index));
			foreach (Body b in ordered) {
				b.rb.accumulatedForce = Vector3.zero;
				if (b.inverseMass == 0f) continue;
				Transform t = b.rb.transform;
				Quaternion rotation = b.rotation;
				// Only freezeRotation stops the turn here; the FreezeRotationX, Y and Z bits of
				// constraints are not read, while Unity honours them. Contacts also never change
				// angularVelocity in this stub, whereas Unity's solver can spin a body that is
				// struck away from its centre.
				if (!b.rb.freezeRotation) {
					Vector3 w = b.rb.angularVelocity * Mathf.Clamp01(1f - b.rb.angularDrag * dt);
					b.rb.angularVelocity = w;
					if (w.sqrMagnitude > 0f) rotation = Quaternion.AngleAxis(w.magnitude * dt * Mathf.Rad2Deg, w) * rotation;
				}
				for (int axis = 0; axis < 3; axis++) {
					if (((int)b.rb.constraints & (2 << axis)) == 0) continue;
					b.velocity[axis] = 0f;
					b.pos[axis] = b.start[axis];
				}
				b.rb.velocity = b.velocity;
				t.rotation = rotation;
				t.position = b.pos;
			}

			touching = Report(contacts, touching, "OnCollision");
			List<Touch> overlaps = new List<Touch>();
			foreach ((Shape a, Shape b) in Pairs(shapes, bodies, dt, true)) {
				Touch t = Overlap(a, b);
				if (t != null && t.depth > 0f) overlaps.Add(t);
			}
			overlapping = Report(overlaps, overlapping, "OnTrigger");
		}

		static Shape MakeShape(Collider col, Dictionary<Rigidbody, Body> byRigidbody) {
			Rigidbody rb = BodyOf(col);
			Body body;
			if (rb == null || !byRigidbody.TryGetValue(rb, out body)) body = null;
			Bounds bounds = col.bounds;
			Shape s = new Shape { collider = col, body = body, extents = bounds.extents };
			s.offset = body == null ? bounds.center : bounds.center - body.start;
			if (col is SphereCollider sphere) {
				s.sphere = true;
				s.radius = sphere.WorldRadius;
				s.extents = Vector3.one * s.radius;
			}
			return s;
		}

		static Spring MakeSpring(SpringJoint joint, Dictionary<Rigidbody, Body> byRigidbody) {
			Rigidbody own = joint.gameObject.GetComponent<Rigidbody>(), other = joint.connectedBody;
			Body a, b = null;
			if (own == null || !byRigidbody.TryGetValue(own, out a)) return null;
			if ((object)other != null && (other.destroyed || !byRigidbody.TryGetValue(other, out b))) return null;
			Vector3 pointA = joint.transform.TransformPoint(joint.anchor);
			Vector3 pointB = b == null ? joint.connectedAnchor : other.transform.TransformPoint(joint.connectedAnchor);
			if (!joint.restSet || !ReferenceEquals(joint.restBody, other)) {
				joint.restSet = true;
				joint.restBody = other;
				joint.restLength = (pointB - pointA).magnitude;
			}
			return new Spring { joint = joint, a = a, b = b, offsetA = pointA - a.start, offsetB = b == null ? pointB : pointB - b.start };
		}

		// Enough substeps for the stiffest spring and damper on a body, and for no body to move more than half its size.
		static int Substeps(float dt, List<Body> bodies, List<Shape> shapes, List<Spring> springs) {
			foreach (Spring sp in springs) {
				float inverse = sp.a.inverseMass + InverseMass(sp.b);
				sp.a.stiffness += Mathf.Abs(sp.joint.spring) * inverse;
				sp.a.damping += Mathf.Abs(sp.joint.damper) * inverse;
				if (sp.b == null) continue;
				sp.b.stiffness += Mathf.Abs(sp.joint.spring) * inverse;
				sp.b.damping += Mathf.Abs(sp.joint.damper) * inverse;
			}
			float need = 1f;
			// Semi-implicit Euler is stable while h²k/m + 2hc/m < 4; substeps of h keep that sum at 2 or less.
			foreach (Body b in bodies)
				if (b.inverseMass > 0f) need = Mathf.Max(need, dt * (b.damping + Mathf.Sqrt(b.damping * b.damping + 2f * b.stiffness)) * 0.5f);
			foreach (Shape s in shapes) {
				Body b = s.body;
				if (b == null || b.inverseMass == 0f || s.collider.isTrigger) continue;
				float size = Mathf.Max(Mathf.Min(s.extents.x, Mathf.Min(s.extents.y, s.extents.z)), 0.01f);
				float speed = b.velocity.magnitude + (Physics.gravity.magnitude + b.rb.accumulatedForce.magnitude) * dt;
				need = Mathf.Max(need, speed * dt / (0.5f * size));
			}
			return Math.Min(maxSubsteps, (int)Math.Ceiling(need - 1e-4f));
		}

		static void Pull(Spring sp) {
			SpringJoint j = sp.joint;
			Vector3 d = sp.PointB - (sp.a.pos + sp.offsetA);
			float length = d.magnitude, stretch = length - j.restLength;
			if (length < 1e-6f || (stretch >= j.minDistance && stretch <= j.maxDistance)) return;
			float excess = stretch > j.maxDistance ? stretch - j.maxDistance : stretch - j.minDistance;
			Vector3 axis = d / length;
			Vector3 vb = sp.b == null ? Vector3.zero : sp.b.velocity;
			float force = j.spring * excess + j.damper * Vector3.Dot(vb - sp.a.velocity, axis);
			sp.a.acc += axis * (force * sp.a.inverseMass);
			if (sp.b != null) sp.b.acc -= axis * (force * sp.b.inverseMass);
		}

		// The pairs that may touch: solid ones within reach of this step's motion (a body that moves farther than its reach
		// has them taken again), or the trigger ones that overlap now.
		static List<(Shape, Shape)> Pairs(List<Shape> shapes, List<Body> bodies, float dt, bool triggers) {
			foreach (Body b in bodies) {
				b.anchor = b.pos;
				float speed = b.velocity.magnitude + (Physics.gravity.magnitude + b.rb.accumulatedForce.magnitude) * dt;
				b.reach = b.inverseMass == 0f || triggers ? 0f : speed * dt + margin;
			}
			// Sweep along x, then keep the pairs in the colliders' order.
			int n = shapes.Count;
			float[] low = new float[n];
			int[] order = new int[n];
			for (int i = 0; i < n; i++) { order[i] = i; low[i] = shapes[i].Center.x - shapes[i].extents.x - Reach(shapes[i]); }
			Array.Sort((float[])low.Clone(), order);
			List<long> found = new List<long>();
			for (int oi = 0; oi < n; oi++) {
				Shape a = shapes[order[oi]];
				float high = a.Center.x + a.extents.x + Reach(a) + skin;
				for (int oj = oi + 1; oj < n && low[order[oj]] <= high; oj++) {
					Shape b = shapes[order[oj]];
					if (a.body == b.body || triggers != (a.collider.isTrigger || b.collider.isTrigger)) continue;
					if (!triggers && InverseMass(a.body) == 0f && InverseMass(b.body) == 0f) continue;
					if (Gap(a, b) > Reach(a) + Reach(b) + skin) continue;
					if (Physics.Ignored(a.collider, b.collider) || Physics.LayersIgnored(a.collider.gameObject.layer, b.collider.gameObject.layer)) continue;
					found.Add((long)Math.Min(order[oi], order[oj]) * n + Math.Max(order[oi], order[oj]));
				}
			}
			found.Sort();
			List<(Shape, Shape)> pairs = new List<(Shape, Shape)>();
			foreach (long k in found) pairs.Add((shapes[(int)(k / n)], shapes[(int)(k % n)]));
			return pairs;
		}
		static float Reach(Shape s) { return s.body == null ? 0f : s.body.reach; }

		// The distance between the bounds along the axis that parts them most (negative when they overlap).
		static float Gap(Shape a, Shape b) {
			Vector3 ca = a.Center, cb = b.Center, e = a.extents + b.extents;
			return Math.Max(Math.Abs(ca.x - cb.x) - e.x, Math.Max(Math.Abs(ca.y - cb.y) - e.y, Math.Abs(ca.z - cb.z) - e.z));
		}

		// Depth, normal from b toward a and the point between them; null when apart.
		static Touch Overlap(Shape a, Shape b) {
			Vector3 ca = a.Center, cb = b.Center;
			Touch t = new Touch { a = a, b = b };
			float depth;
			if (a.sphere && b.sphere) {
				Vector3 d = ca - cb;
				float length = d.magnitude;
				t.normal = length > 1e-6f ? d / length : Vector3.up;
				depth = a.radius + b.radius - length;
				t.point = cb + t.normal * b.radius;
			} else if (a.sphere || b.sphere) {
				Shape ball = a.sphere ? a : b, box = a.sphere ? b : a;
				Vector3 c = ball.Center, lo = box.Center - box.extents, hi = box.Center + box.extents;
				Vector3 q = new Vector3(Mathf.Clamp(c.x, lo.x, hi.x), Mathf.Clamp(c.y, lo.y, hi.y), Mathf.Clamp(c.z, lo.z, hi.z));
				Vector3 n = c - q;
				if (n.sqrMagnitude > 1e-12f) {
					float length = n.magnitude;
					n /= length;
					depth = ball.radius - length;
				} else {
					int axis = 0;
					float best = float.MaxValue, side = 1f;
					for (int i = 0; i < 3; i++) {
						if (c[i] - lo[i] < best) { best = c[i] - lo[i]; axis = i; side = -1f; }
						if (hi[i] - c[i] < best) { best = hi[i] - c[i]; axis = i; side = 1f; }
					}
					n = Vector3.zero;
					n[axis] = side;
					q[axis] = side > 0f ? hi[axis] : lo[axis];
					depth = ball.radius + best;
				}
				t.normal = a.sphere ? n : -n;
				t.point = q;
			} else {
				int axis = 0;
				depth = float.MaxValue;
				for (int i = 0; i < 3; i++) {
					float o = a.extents[i] + b.extents[i] - Mathf.Abs(ca[i] - cb[i]);
					if (o < depth) { depth = o; axis = i; }
				}
				Vector3 lo = Vector3.zero, hi = Vector3.zero;
				for (int i = 0; i < 3; i++) {
					lo[i] = Mathf.Max(ca[i] - a.extents[i], cb[i] - b.extents[i]);
					hi[i] = Mathf.Min(ca[i] + a.extents[i], cb[i] + b.extents[i]);
				}
				float side = ca[axis] >= cb[axis] ? 1f : -1f;
				t.normal = Vector3.zero;
				t.normal[axis] = side;
				Vector3 p = (lo + hi) * 0.5f;
				p[axis] = cb[axis] + side * b.extents[axis];
				t.point = p;
			}
			if (depth < -skin) return null;
			t.depth = depth;
			return t;
		}

		// Pushes the dynamic side (or both, by inverse mass) out and removes the approaching velocity.
		static Touch Resolve(Shape a, Shape b) {
			Touch t = Overlap(a, b);
			if (t == null) return null;
			float ia = InverseMass(a.body), ib = InverseMass(b.body), total = ia + ib, depth = t.depth;
			Vector3 va = a.body == null ? Vector3.zero : a.body.velocity, vb = b.body == null ? Vector3.zero : b.body.velocity;
			t.relative = va - vb;
			if (depth > 0f) {
				if (a.body != null) a.body.pos += t.normal * (depth * ia / total);
				if (b.body != null) b.body.pos -= t.normal * (depth * ib / total);
			}
			float approach = Vector3.Dot(t.relative, t.normal);
			if (approach < 0f) {
				if (a.body != null) a.body.velocity -= t.normal * (approach * ia / total);
				if (b.body != null) b.body.velocity += t.normal * (approach * ib / total);
			}
			return t;
		}

		// Enter for new pairs, Stay for continuing ones, Exit for pairs that ended while both colliders live on.
		static List<Touch> Report(List<Touch> now, List<Touch> before, string prefix) {
			HashSet<long> previous = new HashSet<long>(), current = new HashSet<long>();
			foreach (Touch t in before) previous.Add(Key(t.a.collider, t.b.collider));
			foreach (Touch t in now) {
				current.Add(Key(t.a.collider, t.b.collider));
				Notify(t, prefix + (previous.Contains(Key(t.a.collider, t.b.collider)) ? "Stay" : "Enter"));
			}
			foreach (Touch t in before)
				if (!current.Contains(Key(t.a.collider, t.b.collider)) && Alive(t.a.collider) && Alive(t.b.collider)) {
					t.relative = Vector3.zero;
					t.point = t.normal = Vector3.zero;
					Notify(t, prefix + "Exit");
				}
			return now;
		}

		static void Notify(Touch t, string message) {
			bool trigger = message.StartsWith("OnTrigger");
			for (int side = 0; side < 2; side++) {
				Shape self = side == 0 ? t.a : t.b, other = side == 0 ? t.b : t.a;
				if (!Alive(self.collider) || !Alive(other.collider)) return;
				object argument = other.collider;
				if (!trigger) {
					// A collision carries at most one contact point, the first one found for the
					// pair in this step, while Unity can report several points for one collision.
					ContactPoint[] points = t.normal == Vector3.zero ? new ContactPoint[0] : new[] { new ContactPoint { point = t.point, normal = side == 0 ? t.normal : -t.normal } };
					argument = new Collision { collider = other.collider, relativeVelocity = side == 0 ? t.relative : -t.relative, contacts = points };
				}
				Send(self.collider.gameObject, message, argument);
				Rigidbody rb = BodyOf(self.collider);
				if (rb != null && rb.gameObject != self.collider.gameObject) Send(rb.gameObject, message, argument);
			}
		}

		static void Send(GameObject go, string message, object argument) {
			foreach (Component c in go.components.ToArray())
				if (c is MonoBehaviour && !c.destroyed && go.activeInHierarchy) Messages.Send(c, message, argument, true);
		}
	}
}
