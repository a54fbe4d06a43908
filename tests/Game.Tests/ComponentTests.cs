using System.Linq;
using UnityEngine;
using Xunit;

// Scripts called in this process on plain objects of an empty scene: the drawing ones on meshes, texts and
// sub-blobs, and the in-game options' back item with no game.
[Collection("Engine")]
public class ComponentTests {
	static GameObject Make(string name) {
		GameObject go = new GameObject(name);
		go.AddComponent<MeshFilter>();
		go.AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null);
		return go;
	}

	static void EmptyScene() {
		Engine.RegisterScene("Empty", () => { });
		Engine.Start("Empty");
		Engine.Step();
	}

	// A grid rebuilt with other divisions of the same vertex count, and then with fewer, has that grid's vertices and
	// triangles, in each of the four grid scripts.
	[Fact]
	public void GridsTakeNewDivisions() {
		EmptyScene();
		Quad quad = Make("Quad").AddComponent<Quad>();
		CircleHairQuad hair = Make("Hair").AddComponent<CircleHairQuad>();
		CircleHairQuadInstance instance = Make("Instance").AddComponent<CircleHairQuadInstance>();
		CornerQuad corner = Make("Corner").AddComponent<CornerQuad>();
		Engine.Step();
		quad.updateMesh(1, 5);
		quad.updateMesh(2, 3);
		Assert.Equal(36, quad.GetComponent<MeshFilter>().sharedMesh.triangles.Length);
		quad.updateMesh(1, 1);
		hair.updateMesh(7, 7);
		hair.updateMesh(1, 1);
		instance.updateMesh(7, 7);
		instance.updateMesh(1, 1);
		corner.updateMesh(7, 7);
		corner.updateMesh(1, 1);
		foreach (Component c in new Component[] { quad, hair, instance, corner }) {
			Mesh mesh = c.GetComponent<MeshFilter>().sharedMesh;
			Assert.Equal(4, mesh.vertexCount);
			Assert.Equal(new[] { 0, 2, 1, 1, 2, 3 }, mesh.triangles);
		}
	}

	// Mesh hair of two layers of three points stitches the whole strip (four triangles, every vertex used); of one layer
	// its uv.y are 0. A colour trail keeps only the outline's vertices that are neither mirror nor collider ones.
	[Fact]
	public void HairAndTrailMeshesCoverTheirOutline() {
		EmptyScene();
		Mesh source = new Mesh();
		source.vertices = new[] { 0, 0, 1, 1, 2, 2 }.Select(x => new Vector3(x, 0f, 0f)).ToArray();
		source.normals = Enumerable.Repeat(Vector3.up, 6).ToArray();
		MeshHairNew two = Make("Two").AddComponent<MeshHairNew>();
		MeshHairNew one = Make("One").AddComponent<MeshHairNew>();
		two.sourceMesh = one.sourceMesh = source;
		one.numLayers = 1;
		Engine.Step();
		int[] t = two.GetComponent<MeshFilter>().sharedMesh.triangles;
		Assert.Equal(4, Enumerable.Range(0, t.Length / 3).Count(i => t[3 * i] != t[3 * i + 1]));
		Assert.Equal(Enumerable.Range(0, 6), t.Distinct().OrderBy(i => i));
		Assert.All(one.GetComponent<MeshFilter>().sharedMesh.uv, uv => Assert.Equal(0f, uv.y));

		// Three outline vertices (green) of eight; the other five, red or blue without green, are skipped.
		Mesh outline = new Mesh();
		outline.vertices = Enumerable.Range(0, 8).Select(x => new Vector3(x, 0f, 0f)).ToArray();
		outline.normals = Enumerable.Repeat(Vector3.up, 8).ToArray();
		outline.colors = new[] { 0.3f, 0.2f, 0.1f }.Select(g => new Color(0f, g, 0f)).Concat(new[] { Color.red, Color.red, Color.blue, Color.blue, Color.blue }).ToArray();
		SharedColorTrailMesh trail = new SharedColorTrailMesh(outline, 2, 1f, 0f);
		Assert.Equal(3, trail.verticesPerLayer);
		Assert.Equal(new[] { 0f, 1f, 2f, 0f, 1f, 2f }, trail.vertices.Select(v => v.x));
	}

	// Without a metaball renderer: a blob's colour reaches its sub-blobs and a sticky circle goes away without a ball.
	// A player-colour pulse made before any local player takes the first one's colour once it exists. A text's outline
	// copies stay hidden with a text hidden from the start.
	[Fact]
	public void ColoursAndOutlinesWithoutTheirRenderersOrPlayers() {
		EmptyScene();
		Player.localPlayers = null;
		Blob blob = new GameObject("Blob").AddComponent<Blob>();
		GameObject sub = Make("SubBlob");
		sub.AddComponent<SubBlob>();
		sub.transform.parent = blob.transform;
		blob.subBlobs = new[] { sub };
		blob.setColor(Color.green);
		Assert.Equal(Color.green, sub.renderer.sharedMaterial.color);
		new GameObject("Circle").AddComponent<StickyCirclePassthrough>().goAway();

		playerColorPulse pulse = Make("Pulse").AddComponent<playerColorPulse>();
		pulse.duration = 100000f;
		Engine.Step();
		GameObject playerObject = new GameObject("Player");
		playerObject.SetActive(false);
		Player player = playerObject.AddComponent<Player>();
		player.playerColor = Color.red;
		Player.localPlayers = new[] { player };
		Engine.Step();
		Player.localPlayers = null;
		Color c = pulse.renderer.sharedMaterial.color;
		Assert.True(c.r > 0.8f && c.g == 0f, "pulse from red: " + c);

		GameObject title = new GameObject("Title");
		title.AddComponent<GUIText>().enabled = false;
		title.AddComponent<GuiTextOutline>();
		Engine.Step();
		Assert.Equal(8, title.GetComponentsInChildren<GUIText>().Count(g => g.gameObject != title && !g.enabled));
	}

	// Outside a game, Esc leaves the in-game options' back item alone: the options stay open, nothing goes back to a
	// pause menu that is not there.
	[Fact]
	public void OptionsBackOutsideAGameLeavesTheOptionsOpen() {
		EmptyScene();
		GameObject options = Make("OptionsMenu");
		OptionsMenu menu = options.AddComponent<OptionsMenu>();
		menu.slider1 = menu.slider2 = options.AddComponent<Slider>();
		menu.nameField = options.AddComponent<TextField>();
		menu.colorSelector = options.AddComponent<MenuSelect>();
		Whale.MenuItem back = options.AddComponent<Whale.MenuItemOptionsBack>();
		Engine.Step();
		menu.colorSelector.currentItem = back;
		System.Action escape = () => Input.SetKey(KeyCode.Escape, true);
		Engine.BeforeFrame += escape;
		Engine.Step();
		Engine.BeforeFrame -= escape;
		Input.SetKey(KeyCode.Escape, false);
		Assert.True(options.activeSelf);
	}
}
