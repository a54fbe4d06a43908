// The input script's `inspect NAME...`: prints each object of that name (inactive children of active objects too)
// with what the level mechanics change: position, rotation, active state, renderer, collider, body, sprite,
// particles, mesh colours, a camera's size and a player's flow points.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

static class Inspect {
	static string F(float v) { return v.ToString("0.00"); }
	static string C(Color c) { return F(c.r) + " " + F(c.g) + " " + F(c.b) + " " + F(c.a); }

	/// <summary>
	/// Depth-first, the transform itself before its children. Enumerating a Transform yields
	/// inactive children too, so those are reached.
	/// </summary>
	static IEnumerable<Transform> Named(Transform t, string name) {
		if (t.name == name) yield return t;
		foreach (Transform child in t) foreach (Transform found in Named(child, name)) yield return found;
	}

	public static void Print(IEnumerable<string> names) {
		System.Console.WriteLine("-- inspect at " + Time.realtimeSinceStartup.ToString("0.00") + " s");
		// The roots are gathered once for all names. FindObjectsOfType returns only active
		// objects, so an inactive root and everything under it are never found. Inactive children
		// of active roots are still reached through `Named`.
		Transform[] roots = Object.FindObjectsOfType<Transform>().Where(t => t.parent == null).ToArray();
		foreach (string raw in names) {
			string name = raw.Trim();
			// Several objects may share a name. Each one gets its own line, in tree order.
			Transform[] found = roots.SelectMany(r => Named(r, name)).ToArray();
			if (found.Length == 0) System.Console.WriteLine("Object " + name + ": none");
			foreach (Transform t in found) System.Console.WriteLine("Object " + name + ": " + Describe(t.gameObject));
		}
	}

	/// <summary>
	/// Only the position is always printed. Angle, "inactive", "collider off" and "kinematic"
	/// appear only when they differ from the usual state. For example, "at 1.00 2.00, shown, colour
	/// 1.00 1.00 1.00 1.00".
	/// </summary>
	static string Describe(GameObject go) {
		List<string> s = new List<string> { "at " + F(go.transform.position.x) + " " + F(go.transform.position.y) };
		float angle = go.transform.eulerAngles.z;
		if (angle != 0f) s.Add("angle " + F(angle));
		if (!go.activeInHierarchy) s.Add("inactive");
		Renderer r = go.renderer;
		if (r != null) {
			s.Add(r.enabled ? "shown" : "hidden");
			// A sprite renderer prints its sprite and tint. Any other renderer prints its
			// material's colour, plus "fade" only when that value is not zero.
			SpriteRenderer sprite = r as SpriteRenderer;
			if (sprite != null) s.Add("sprite " + (sprite.sprite ? sprite.sprite.name : "none") + " colour " + C(sprite.color));
			else if (r.sharedMaterial != null) {
				s.Add("colour " + C(r.sharedMaterial.color));
				if (r.sharedMaterial.GetFloat("fade") != 0f) s.Add("fade " + F(r.sharedMaterial.GetFloat("fade")));
			}
		}
		Collider c = go.collider;
		if (c != null && !c.enabled) s.Add("collider off");
		Rigidbody b = go.rigidbody;
		if (b != null && b.isKinematic) s.Add("kinematic");
		ParticleSystem p = go.GetComponent<ParticleSystem>();
		if (p != null) s.Add((p.isPlaying ? "playing" : "stopped") + (p.enableEmission ? "" : " no emission") + " colour " + C(p.startColor));
		MeshFilter m = go.GetComponent<MeshFilter>();
		// Only meshes that carry vertex colours print them, one group of four numbers per vertex.
		if (m != null && m.sharedMesh != null && m.sharedMesh.colors.Length > 0) s.Add("mesh colours " + string.Join(", ", m.sharedMesh.colors.Select(C)));
		Camera camera = go.camera;
		if (camera != null) s.Add("size " + F(camera.orthographicSize));
		Player player = go.GetComponent<Player>();
		if (player != null) s.Add("flow points " + player.flowPoints);
		return string.Join(", ", s);
	}
}
