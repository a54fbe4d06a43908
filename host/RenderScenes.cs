// What the renderer is fed: the second story level gets the level art that the renderer's scripts build and move
// (procedural meshes, hair and colour trails over a small outline mesh, parallax layers, colour pulses, an earthquake)
// and its camera a start zoom; the HighScore screen a pulse from the player's colour; `show` prints what these scripts
// hand the renderer.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

static partial class Scenes {
	const string renderLevel = "StoryLevel2";

	// The Template's camera in the render level: zooms in from 14 to 8 over the first 2 s.
	static void RenderCamera(CameraScrolling c) {
		if (Application.loadedLevelName != renderLevel) return;
		c.shouldDoStartZoom = true;
		c.startZoom = Curve(0f, 14f, 2f, 8f);
	}

	// A straight outline n points long along x, as an edge tool exports it: each point twice, first with its distance
	// along the outline in green (highest first), then its mirror marked red; the normals point up.
	static Mesh Outline(int n, float spacing) {
		Vector3[] vertices = new Vector3[2 * n], normals = new Vector3[2 * n];
		Color[] colors = new Color[2 * n];
		for (int k = 0; k < n; k++) {
			Vector3 p = new Vector3((k - (n - 1) / 2f) * spacing, 0f, 0f);
			vertices[2 * k] = p;
			vertices[2 * k + 1] = p + Vector3.forward;
			normals[2 * k] = normals[2 * k + 1] = Vector3.up;
			colors[2 * k] = new Color(0f, (n - k) / (float)n, 0f, 1f);
			colors[2 * k + 1] = new Color(1f, 0f, 0f, 1f);
		}
		return new Mesh { name = "Outline", vertices = vertices, normals = normals, colors = colors };
	}

	static GameObject Art(string name, GameObject parent, float x, float y, float z) {
		GameObject go = Make(name, parent, x, y, z);
		Visible(go);
		return go;
	}

	static void Trigger(GameObject go, float width, float height) {
		Add<BoxCollider>(go, b => { b.size = new Vector3(width, height, 1f); b.isTrigger = true; });
	}

	static void RenderParts(string level) {
		if (level != renderLevel) return;
		GameObject root = Make("RenderParts");
		Mesh outline = Outline(13, 0.5f);

		// Grass on the floor under the spawn: two hairs and a colour trail, bent and tinted by what touches the trigger.
		GameObject grass = Make("Grass", root, 0f, -2f, 0f);
		for (int i = 1; i <= 2; i++)
			Add<MeshHair>(Art("Hair" + i, grass, 0f, 0f, 0f), h => {
				h.sourceMesh = outline; h.numLayers = 3; h.radius = 0.6f;
				h.collideHeight = Curve(0f, 1f, 1f, 0f); h.colorFadeOut = Curve(0f, 1f, 2f, 0f);
			});
		ColorTrail trail = Add<ColorTrail>(Art("GrassTrail", grass, 0f, 0f, 0f), t => {
			t.sourceMesh = outline; t.numLayers = 3; t.thickness = 0.3f; t.colorFadeOut = Curve(0f, 1f, 3f, 0f);
		});
		GameObject trigger = Make("HairTrigger", grass, 0f, 0f, 0f);
		Add<BoxCollider>(trigger, b => { b.size = new Vector3(6.5f, 1.2f, 2f); b.center = new Vector3(0f, 0.6f, 0f); b.isTrigger = true; });
		Add<MeshHairTrigger>(trigger, t => t.colorTrail = trail);
		Add<MeshHairCollider>(trigger);

		// Procedural meshes behind the play, sized by their fields or colliders.
		Add<Quad>(Art("PlainQuad", root, -3f, 3f, 10f), q => { q.width = 4f; q.height = 2f; q.uDiv = 4; q.vDiv = 2; });
		GameObject textured = Art("TexturedQuad", root, 4f, 3f, 10f);
		Add<BoxCollider>(textured, b => { b.size = new Vector3(3f, 1f, 1f); b.center = new Vector3(0.5f, 0f, 0f); b.isTrigger = true; });
		Add<TexturedQuad>(textured, q => { q.bufferWidth = 0.5f; q.bufferHeight = 0.25f; q.uDiv = 3; q.vDiv = 1; q.tilesX = 2f; });
		Add<FixedAspectTexturedQuad>(Art("FixedAspectQuad", root, 10f, 3f, 10f), q => { q.width = 5f; q.height = 2.5f; q.uDiv = 2; q.vDiv = 2; });
		GameObject ledge = Art("Ledge", root, 16f, 3f, 10f);
		Trigger(ledge, 4f, 1f);
		Add<Quad>(ledge, q => q.bufferWidth = 0.4f);
		GameObject ledgeHair = Art("LedgeHair", ledge, -2.1f, 0.5f, -0.1f);
		Add<Hair>(ledgeHair);
		Add<CornerQuad>(ledgeHair, q => { q.height = 0.5f; q.uDiv = 4; });
		GameObject circle = Art("Circle", root, 22f, 3f, 10f);
		Add<SphereCollider>(circle, c => { c.radius = 1.5f; c.isTrigger = true; });
		Add<CircleMesh>(circle, c => c.rDiv = 12);
		GameObject circleHair = Art("CircleHair", root, -3f, 0f, 10f);
		Trigger(circleHair, 3f, 0.5f);
		Add<CircleHairQuad>(circleHair, q => { q.bufferWidth = 0.25f; q.bufferHeight = 0.25f; q.uDiv = 6; q.vDiv = 4; });
		GameObject circleHairInstance = Art("CircleHairInstance", root, 4f, 0f, 10f);
		Trigger(circleHairInstance, 2f, 0.4f);
		Add<CircleHairQuadInstance>(circleHairInstance, q => { q.uDiv = 5; q.vDiv = 2; });
		Add<MeshHairNew>(Art("HairNew", root, 10f, 0f, 10f), h => { h.sourceMesh = outline; h.numLayers = 3; h.radius = 0.6f; });

		// Parallax layers.
		Add<Parallax>(Art("FarHills", root, 0f, 1f, 30f), p => p.amount = 0.5f);
		GameObject clouds = Make("Clouds", root, 0f, 0f, 25f);
		for (int i = 0; i < 3; i++) Art("Cloud" + (i + 1), clouds, -5f + 10f * i, 4f, 0f);
		Add<ParallaxWithVariation>(clouds, p => { p.amount = 0.3f; p.variation = 0.05f; });

		// Colour pulses, from white and from the player's current colour (the HighScore screen has the one that keeps the
		// colour its player had when it was made).
		Add<ColorPulse>(Art("Pulse", root, -4f, 4f, 10f), p => p.duration = 2f);
		GameObject playerPulse = Art("PlayerPulse", root, 0f, 4f, 10f);
		Add<ParticleSystem>(playerPulse);
		Add<ColorPulse>(playerPulse, p => { p.usePlayerColor = true; p.duration = 2f; });

		Add<Earthquake>(Make("Earthquake"), e => e.delay = 3f);
	}

	// A pulse from the first local player's colour to black. playerColorPulse takes that colour in its first frame with
	// that player and keeps it; it stands on the HighScore screen, opened from the maps over the menu template, whose
	// player has run by then however the menus were reached (boot, a level's Main Menu or Quit Map).
	static void PlayerColourPulse(GameObject parent, float x, float y) {
		Add<playerColorPulse>(Art("PlayerColourPulse", parent, x, y, 10f), p => { p.colorEnd = Color.black; p.duration = 2f; });
	}
}

// The `show` lines of what the renderer is fed: the main camera; per player its metaball data as the shader reads it
// (the balls decoded from the data texture, the lines) and its quads; the level art of the render level; the splats.
static class RenderShow {
	static string F(float v) { return v.ToString("0.00", CultureInfo.InvariantCulture); }
	static string F(Color c) { return F(c.r) + " " + F(c.g) + " " + F(c.b) + " " + F(c.a); }

	// A value in one texel: base-255 digits in the four channels.
	static float Texel(Texture2D data, int i) {
		Color c = data.GetPixel(i, 0);
		return c.r + c.g / 255f + c.b / 65025f + c.a / 16581375f;
	}

	static string Ball(Texture2D data, Vector4 origin, float scale, int k) {
		return F(origin.x + Texel(data, 4 * k) * scale) + " " + F(origin.y + Texel(data, 4 * k + 1) * scale) + " r " +
			(Texel(data, 4 * k + 2) * scale).ToString("0.000", CultureInfo.InvariantCulture);
	}

	static string Line(Material m, int i) {
		if (m.GetFloat("_DrawLine" + i) != 1f) return "off";
		Vector4 p = m.GetVector("_LinePoints" + i);
		return F(p.x) + " " + F(p.y) + " " + F(p.z) + " " + F(p.w) + " length " + F(m.GetVector("_LineFactors" + i).w);
	}

	static string Size(GameObject go) {
		MeshFilter f = go.GetComponent<MeshFilter>();
		Vector3 s = f != null && f.sharedMesh != null ? Vector3.Scale(f.sharedMesh.bounds.size, go.transform.lossyScale) : Vector3.zero;
		return F(s.x) + "x" + F(s.y);
	}

	public static void Print() {
		Camera camera = Camera.main;
		if (camera) Console.WriteLine("Camera " + camera.name + ": " + F(camera.transform.position.x) + " " + F(camera.transform.position.y) + " size " + F(camera.orthographicSize));
		foreach (Player p in UnityEngine.Object.FindObjectsOfType<Player>()) {
			MetaballRenderer m = p.metaballRenderer;
			if (!m || m.quads.Count == 0) continue;
			Material bin = m.quads[0].renderer.sharedMaterial;
			Texture2D data = bin.GetTexture("_Data") as Texture2D;
			int drawn = (int)bin.GetFloat("_BatchSize") / 4;
			if (data == null || drawn == 0) continue;
			Vector4 origin = bin.GetVector("_Origin");
			float scale = bin.GetColor("_MetaData").a;
			Color colour = data.GetPixel(3, 0);
			Console.WriteLine("Metaballs " + p.playerName + ": drawn " + drawn + " of " + m.particleCount + "; first " + Ball(data, origin, scale, 0) +
				" colour " + F(colour.r) + " " + F(colour.g) + " " + F(colour.b) + "; last " + Ball(data, origin, scale, drawn - 1) +
				"; line1 " + Line(bin, 1) + "; line2 " + Line(bin, 2));
			Console.WriteLine("MetaQuads " + p.playerName + ": " + string.Join("; ", m.quads.Where(q => q).Select(q =>
				F(q.transform.position.x) + " " + F(q.transform.position.y) + " " + F(q.transform.position.z) + " " + Size(q) + " rot " + F(q.transform.eulerAngles.z))));
		}
		GameObject parts = GameObject.Find("RenderParts");
		if (parts) foreach (MeshFilter f in parts.GetComponentsInChildren<MeshFilter>()) Part(f);
		foreach (playerColorPulse p in UnityEngine.Object.FindObjectsOfType<playerColorPulse>()) Part(p.GetComponent<MeshFilter>());
		string[] splats = UnityEngine.Object.FindObjectsOfType<GameObject>().Where(s => s.transform.parent != null && s.transform.parent.name == "SplatPool")
			.Select(s => s.name.Replace("(Clone)", "") + " " + F(s.transform.position.x) + " " + F(s.transform.position.y) + " " + F(s.transform.position.z) + " rot " + F(s.transform.eulerAngles.z)).ToArray();
		if (splats.Length > 0) Console.WriteLine("Splats: " + string.Join("; ", splats));
	}

	static void Part(MeshFilter f) {
		GameObject go = f.gameObject;
		Mesh mesh = f.sharedMesh;
		string line = "Part " + go.name + ": " + F(go.transform.position.x) + " " + F(go.transform.position.y) + " " + F(go.transform.position.z);
		if (mesh != null) line += " mesh " + mesh.vertexCount + " " + mesh.triangles.Length / 3 + " size " + Size(go);
		if (go.GetComponent<ColorPulse>() || go.GetComponent<playerColorPulse>()) line += " colour " + F(go.renderer.sharedMaterial.color);
		if (go.GetComponent<ParticleSystem>()) line += " particles " + F(go.GetComponent<ParticleSystem>().startColor);
		// Hair: the vertices bent (uv2.x above 0), the most bent one and its tint; trail: the tinted vertices and the first.
		if (go.GetComponent<MeshHair>() && mesh != null) {
			Vector2[] bend = mesh.uv2;
			Color[] tint = mesh.colors;
			int most = 0;
			for (int i = 0; i < bend.Length; i++) if (bend[i].x > bend[most].x) most = i;
			line += " bent " + bend.Count(b => b.x > 0f) + (bend.Length > 0 ? " most " + most + " " + F(bend[most].x) + " tint " + F(tint[most]) : "");
		}
		if (go.GetComponent<ColorTrail>() && mesh != null) {
			Color[] colours = mesh.colors;
			int first = System.Array.FindIndex(colours, c => c.a > 0f);
			line += " tinted " + colours.Count(c => c.a > 0f) + (first >= 0 ? " first " + first + " " + F(colours[first]) : "");
		}
		Console.WriteLine(line);
	}
}
