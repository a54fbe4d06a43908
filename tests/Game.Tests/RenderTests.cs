using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

// What the scripts hand the renderer, read from `show`. The prefs unlock the second map, whose level holds the
// render art (grass of hair and a colour trail under the spawn, procedural meshes, parallax layers, colour pulses and
// an earthquake) and zooms its camera in at the start; the player's colour is red.
public class RenderTests {
	const string ToLevel1 = "0.5 key Return; 1.5 key Return; 2.5 key Return; ";
	const string ToLevel2 = "0.5 key Return; 1.5 key Return; 2.3 key RightArrow; 2.5 key Return; ";

	// One run in the render level serves the tests that only look: the player lands on the grass, is pulled away at 4.2.
	static readonly Lazy<string> level2 = new Lazy<string>(() =>
		Run(ToLevel2 + "3.6 show; 3.8 mouse 800 600; 4.2 hold Mouse0; 4.6 show; 6 release Mouse0; 9 show"));

	static string Run(string input, int pads = 0) {
		string prefs = Path.GetTempFileName();
		File.WriteAllText(prefs, "firstTimePlayingStoryMode\ti\t1\nlevelCompleted_StoryLevel1\ti\t1\ncolorR\tf\t1\ncolorG\tf\t0\ncolorB\tf\t0\n");
		string output = HostRun.Run(input, pads, prefs: prefs);
		File.Delete(prefs);
		return output;
	}

	// The lines starting so, in order, without the start; and the numbers in a text.
	static List<string> Lines(string output, string start) {
		return output.Split('\n').Where(l => l.StartsWith(start)).Select(l => l.Substring(start.Length).Trim()).ToList();
	}

	static float[] Numbers(string text) {
		return Regex.Matches(text, @"-?\d+(\.\d+)?").Select(m => float.Parse(m.Value, CultureInfo.InvariantCulture)).ToArray();
	}

	static float[] After(string line, string word) { return Numbers(line.Substring(line.IndexOf(word) + word.Length)); }

	static void Near(float expected, float actual, float tolerance, string what) {
		Assert.True(Math.Abs(expected - actual) <= tolerance, what + ": expected " + expected + ", got " + actual);
	}

	// The player's body, drawn first, decodes from the data texture at the player with its radius and colour; fired,
	// the hook's line runs from the player to the hook, whose ball is drawn in place of the gun's, and the hook's quad
	// spans the line, 2 wide and 5 longer, turned along it; the line is off once the hook is back.
	[Fact]
	public void MetaballDataFollowsThePlayerAndItsHook() {
		string output = Run(ToLevel1 + "3.6 show; 3.8 mouse 800 600; 4.2 hold Mouse0; 5.2 show; 6 release Mouse0; 6.5 show");
		List<string> balls = Lines(output, "Metaballs J. Doe: "), quads = Lines(output, "MetaQuads J. Doe: ");
		List<float[]> player = Lines(output, "Player J. Doe: ").Select(Numbers).ToList();
		float[] body = After(balls[0], "first ");
		Near(player[0][0], body[0], 0.011f, "body x");
		Near(player[0][1], body[1], 0.011f, "body y");
		Assert.Equal(new[] { 0.5f, 1f, 0f, 0f }, body.Skip(2).Take(4));
		Assert.StartsWith("drawn 21 of 23;", balls[0]);
		Assert.EndsWith("line1 off; line2 off", balls[0]);

		float[] line = After(balls[1], "line1 "), hook = After(balls[1], "last ");
		Assert.StartsWith("drawn 21 of 23;", balls[1]);
		Assert.Equal(new[] { player[1][0], player[1][1] }, line.Take(2));
		Near(line[2], hook[0], 0.011f, "hook ball x");
		Near(line[3], hook[1], 0.011f, "hook ball y");
		Assert.Equal(0.3f, hook[2]);
		float dx = line[2] - line[0], dy = line[3] - line[1], length = (float)Math.Sqrt(dx * dx + dy * dy);
		Near(length, line[4], 0.02f, "line length");
		float[] quad = Numbers(quads[1].Split(';')[1]);
		Near((line[0] + line[2]) / 2f, quad[0], 0.3f, "quad x");
		Near((line[1] + line[3]) / 2f, quad[1], 0.3f, "quad y");
		Assert.Equal(2f, quad[3]);
		Near(length + 5f, quad[4], 0.5f, "quad length");
		Near(360f - (float)(Math.Atan2(dx, dy) * 180 / Math.PI), quad[5], 3f, "quad turn");
		Assert.EndsWith("line1 off; line2 off", balls[2]);
	}

	// Each mesh script builds its grid, fan or hair strip from its sizes (or its collider's, with the buffers) and divisions.
	[Fact]
	public void ProceduralMeshesHaveTheirSizesAndDivisions() {
		string output = level2.Value;
		Dictionary<string, string> parts = Lines(output.Substring(0, output.IndexOf("-- show at 4.60")), "Part ").ToDictionary(l => l.Substring(0, l.IndexOf(':')), l => l.Substring(l.IndexOf(':') + 2));
		Assert.EndsWith("mesh 15 16 size 4.00x2.00", parts["PlainQuad"]);
		Assert.Equal("4.50 3.00 10.00 mesh 8 6 size 4.00x1.50", parts["TexturedQuad"]);
		Assert.EndsWith("mesh 9 8 size 5.00x2.50", parts["FixedAspectQuad"]);
		Assert.EndsWith("mesh 4 2 size 4.80x1.00", parts["Ledge"]);
		Assert.EndsWith("mesh 10 8 size 4.20x0.50", parts["LedgeHair"]);
		Assert.EndsWith("mesh 13 12 size 3.00x3.00", parts["Circle"]);
		Assert.EndsWith("mesh 35 48 size 3.50x1.00", parts["CircleHair"]);
		Assert.EndsWith("mesh 18 20 size 2.00x0.40", parts["CircleHairInstance"]);
		Assert.EndsWith("mesh 39 52 size 6.00x0.60", parts["HairNew"]);
	}

	// The player lands on the grass: the hairs under the trigger bend flat where it touches and take its colour, the
	// trail's touched vertices move towards its colour; pulled away, the hairs rise and the tints fade.
	[Fact]
	public void HairAndTrailReactToTheTouchAndRecover() {
		string output = level2.Value;
		List<string> hair1 = Lines(output, "Part Hair1: "), hair2 = Lines(output, "Part Hair2: "), trail = Lines(output, "Part GrassTrail: ");
		Assert.Equal(hair1[0], hair2[0]);
		Assert.True(After(hair1[0], "bent ")[0] >= 3f, hair1[0]);
		Assert.EndsWith("1.00 tint 1.00 0.00 0.00 1.00", hair1[0]);
		float[] tinted = After(trail[0], "tinted ");
		Assert.True(tinted[0] >= 1f && tinted[2] > 0.05f && tinted[3] == 0f && tinted[4] == 0f && tinted[5] == 1f, trail[0]);
		Assert.Contains("bent 0 ", hair1[2]);
		Assert.EndsWith("tinted 0", trail[2]);
	}

	// The level's start zoom takes the camera from 14 to 8 in 2 s; at rest it keeps to the limits (left edge at -10,
	// bottom at -8); the earthquake 3 s in shakes it away and it settles back.
	[Fact]
	public void CameraZoomsInAtTheStartAndShakes() {
		string output = Run(ToLevel2 + "3.5 show; 4.5 show; 5.6 show; 6.2 show; 6.8 show; 7.2 show; 7.6 show; 8 show; 10 show");
		List<float[]> camera = Lines(output, "Camera Main Camera: ").Select(Numbers).ToList();
		Assert.True(camera[0][2] < 14f && camera[0][2] > camera[1][2] && camera[1][2] > 8f, "zooming in: " + camera[0][2] + ", " + camera[1][2]);
		Assert.Equal(8f, camera[2][2]);
		float Off(float[] c) { return (float)Math.Sqrt(Math.Pow(c[0] - (-10f + 8f * 16f / 9f), 2) + c[1] * c[1]); }
		Assert.True(Off(camera[3]) < 0.05f, "at rest: " + string.Join(" ", camera[3]));
		Assert.True(camera.Skip(4).Take(4).Max(Off) > 0.2f, "shaken");
		Assert.True(Off(camera[8]) < 0.05f, "settled: " + string.Join(" ", camera[8]));
	}

	// Two pads, two players: the camera takes the smallest size that holds more than one (20), centred between them
	// along x and, taller than the limits, midway between them along y.
	[Fact]
	public void CameraKeepsTwoPlayersInView() {
		string output = Run("0.5 button 1 0; 1.5 button 1 0; 2.5 button 1 0; 4 show; 4.2 axis 2 1 0.8; 4.2 axis 2 2 0.6; 4.4 axis 2 9 1; 6.5 show", 2);
		List<float[]> camera = Lines(output, "Camera Main Camera: ").Select(Numbers).ToList();
		List<float[]> players = Lines(output, "Player J. Doe: ").Select(Numbers).ToList();
		Assert.Equal(new[] { 20f, 20f }, camera.Select(c => c[2]));
		Assert.Equal(2f, camera[1][1]);
		Assert.True(players[3][0] > 5f, "the second player moved off");
		Near((players[2][0] + players[3][0]) / 2f, camera[1][0], 0.2f, "centred");
	}

	// Each layer sits at its start plus the camera's position times its amount (z kept); the variation spreads the
	// clouds' amounts by up to 0.05 and moves each cloud back by its own share.
	[Fact]
	public void ParallaxLayersFollowTheCamera() {
		string output = level2.Value;
		List<float[]> camera = Lines(output, "Camera Main Camera: ").Select(Numbers).ToList();
		for (int s = 0; s < 2; s++) {
			float[] hills = Numbers(Lines(output, "Part FarHills: ")[s]);
			Near(0.5f * camera[s][0], hills[0], 0.02f, "hills x");
			Near(1f + 0.5f * camera[s][1], hills[1], 0.02f, "hills y");
			Assert.Equal(30f, hills[2]);
			for (int i = 0; i < 3; i++) {
				float[] cloud = Numbers(Lines(output, "Part Cloud" + (i + 1) + ": ")[s]);
				float amount = (cloud[0] - (-5f + 10f * i)) / camera[s][0];
				Assert.InRange(amount, 0.245f, 0.355f);
				Near(amount, (cloud[1] - 4f) / camera[s][1], 0.02f, "cloud amount along y");
				Near(amount - 0.3f, cloud[2] - 25f, 0.01f, "cloud moved back by its variation");
			}
		}
	}

	// Landing on the floor and hitting the ceiling each take a pair of small splats from the pool: one 11 in front of
	// the contact and one half a unit behind it, both turned from up to the surface's normal.
	[Fact]
	public void PlayerHittingWallsLeavesSplats() {
		string output = Run(ToLevel1 + "3.8 mouse 437 600; 4.2 hold Mouse0; 5.6 show");
		string[] splats = Lines(output, "Splats: ")[0].Split("; ");
		Assert.All(splats, s => Assert.StartsWith("Splat3 ", s));
		Assert.Contains(splats, s => s.EndsWith(" -2.00 11.00 rot 0.00"));
		Assert.Contains(splats, s => s.EndsWith(" -2.50 -0.20 rot 0.00"));
		Assert.Contains(splats, s => s.EndsWith(" 5.00 11.00 rot 180.00"));
		Assert.Contains(splats, s => s.EndsWith(" 5.50 -0.20 rot 180.00"));
		Assert.Equal(0, splats.Length % 2);
	}

	// The pulses go from their start colour to black and back every 4 s (from white, from the player's colour).
	[Fact]
	public void ColourPulsesSwingToBlackAndBack() {
		string output = level2.Value;
		List<string> pulse = Lines(output, "Part Pulse: "), player = Lines(output, "Part PlayerPulse: ");
		float[] shows = { 3.6f, 4.6f };
		for (int s = 0; s < 2; s++) {
			float t = shows[s] - 1f / 60f, toBlack = (2f - Math.Abs(t % 4f - 2f)) / 2f;
			Near(1f - toBlack, After(pulse[s], "colour ")[0], 0.01f, "pulse");
			float[] p = After(player[s], "colour ");
			Near(1f - toBlack, p[0], 0.01f, "player pulse");
			Assert.Equal(new[] { 0f, 0f, 1f, 1f, 0f, 0f, 1f }, p.Skip(1));
		}
		Assert.Empty(Lines(output, "Part PlayerColourPulse: "));
	}

	// The pulse that keeps the colour of the first local player as it is made is the HighScore screen's, built over the
	// menu template once its player has started, however the maps were reached: here at boot, and by Quit Map from a
	// level (which empties the local players). Each time it swings from the menu player's colour toward black and back,
	// and nothing throws.
	[Fact]
	public void HighScorePulseSwingsFromTheMenuPlayersColour() {
		string output = Run(ToLevel1.Replace("2.5 key Return", "2.5 key Y") + "3 show; 3.4 show; 3.8 show; 4 key Return; 5.5 key Return; " +
			"7.5 key Escape; 8 key DownArrow; 8.2 key DownArrow; 8.4 key DownArrow; 8.6 key Return; 10.5 key Y; 11 show; 11.4 show; 11.8 show");
		Assert.DoesNotContain("Exception", output);
		Assert.Equal(2, Regex.Matches(output, "Loaded scene HighScore").Count);
		string[] shows = output.Split("-- show at ").Skip(1).ToArray();
		for (int visit = 0; visit < 2; visit++) {
			List<float> toward = new List<float>();
			foreach (string show in shows.Skip(3 * visit).Take(3)) {
				float[] player = Numbers(Lines(show, "Colour J. Doe: ")[0]), pulse = After(Lines(show, "Part PlayerColourPulse: ")[0], "colour ");
				int top = Array.IndexOf(player, player.Max());
				float share = pulse[top] / player[top];
				for (int c = 0; c < 3; c++) Near(share * player[c], pulse[c], 0.02f, "pulse channel " + c);
				toward.Add(share);
			}
			Assert.All(toward, share => Assert.InRange(share, 0f, 1.01f));
			Assert.True(toward.Max() - toward.Min() > 0.1f, string.Join(" ", toward));
		}
	}
}
