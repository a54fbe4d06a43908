using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Xunit;

// The level mechanics in the levels that hold them, reached through the single-player maps with the
// progress that unlocks them saved from earlier play.
public class MechanicsTests {
	const string ToMaps = "0.5 key Return; 1 key Return; ";
	const string Level2 = ToMaps + "2 key RightArrow; 2.5 key Return; ";
	const string Level4 = ToMaps + "2 key RightArrow; 2.3 key RightArrow; 2.6 key Return; ";
	const string Boss = ToMaps + "2 key RightArrow; 2.2 key RightArrow; 2.4 key RightArrow; 2.6 key Return; ";

	// Saved progress: maps 1 and 2 completed, the stars that open the bonus map, the controls hint seen.
	static string Progress() {
		string file = Path.GetTempFileName();
		File.WriteAllLines(file, new[] { "levelCompleted_StoryLevel1", "levelCompleted_StoryLevel2", "firstTimePlayingStoryMode" }.Select(k => k + "\ti\t1")
			.Concat(new[] { "StoryLevel1\t3", "StoryLevel2\t3", "StoryLevel4\t2" }.Select(s => "topNumStars_" + s.Replace("\t", "\ti\t"))));
		return file;
	}

	static string Play(string input, int pads = 0) {
		string prefs = Progress();
		try { return HostRun.Run(input, pads, prefs: prefs); } finally { File.Delete(prefs); }
	}

	// Each `show` as its time and lines.
	static List<(float time, string[] lines)> Shows(string output) {
		return output.Split("-- show at ").Skip(1).Select(b => {
			string[] lines = b.Split('\n');
			return (float.Parse(lines[0].Split(' ')[0], CultureInfo.InvariantCulture), lines.Skip(1).Select(l => l.Trim()).ToArray());
		}).ToList();
	}

	static string Line(string[] lines, string start) { return lines.FirstOrDefault(l => l.StartsWith(start)); }

	// The x and y that a line ends its name with ("Rock Rock: -2.80 2.22, pulled").
	static (float x, float y) At(string line) {
		string[] w = line.Substring(line.IndexOf(": ") + 2).Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
		return (float.Parse(w[0], CultureInfo.InvariantCulture), float.Parse(w[1], CultureInfo.InvariantCulture));
	}

	static string Every(float from, float to, float step) {
		string s = "";
		for (float t = from; t <= to + 1e-4f; t += step) s += t.ToString("0.####", CultureInfo.InvariantCulture) + " show; ";
		return s;
	}

	// Rocks: pad 1 hooks the spawned rock above the start and it is pulled in; let go near the puller, it flies on into
	// player 2, who dies, the kill going to its last toucher; it then breaks on the neutral platform, and the spawner
	// brings a new one. Quit Map then leaves the level with the rocks in it, and nothing throws.
	[Fact]
	public void ThrownRockKillsForItsLastToucherAndBreaksOnTheNeutralPlatform() {
		string output = Play(Level2 + "3.9 axis 1 1 -0.6; 3.9 axis 1 2 0.8; 4 axis 1 9 1; 4.2 show; 4.6 show; 5.2 show; " +
			"5.3 axis 1 1 0; 5.3 axis 1 2 0; 5.3 axis 1 9 0; 5.4 key Escape; 5.6 key DownArrow; 5.8 key DownArrow; 6 key DownArrow; 6.2 key Return; 7 show", 2);
		var shows = Shows(output);
		string pulled = Line(shows[0].lines, "Rock Rock");
		Assert.EndsWith(", pulled, last touch 1", pulled);
		Assert.True(At(pulled).x > -2.9f && At(pulled).y < 2.4f);
		Assert.Contains("hit by not my rock", output);
		Assert.Contains("Record J. Doe 1: kills 1, deaths 0, suicides 0", shows[1].lines);
		Assert.Contains("Record J. Doe 2: kills 0, deaths 1, suicides 0", shows[1].lines);
		Assert.Contains("destroy rock", output);
		string respawned = Line(shows[2].lines, "Rock Rock");
		Assert.Equal((-3f, 2.5f), At(respawned));
		Assert.DoesNotContain("pulled", respawned);
		Assert.EndsWith("Loaded scene SinglePlayerMaps", output.Split('\n').Last(l => l.StartsWith("Loaded scene")));
		Assert.DoesNotContain("Exception", output);
	}

	// The boss level: the boss rock drops once touched; the Hydra takes its snakes in turn through their states;
	// a snake kills the player, the boss laughs and every snake is reset to rest.
	[Fact]
	public void SnakesCycleKillAndTheBossLaughs() {
		string output = Play(Boss + "3.5 axis 1 1 -0.3; 3.5 axis 1 2 0.95; 3.6 axis 1 9 1; 4.4 axis 1 9 0; 4.4 axis 1 1 0.95; 4.4 axis 1 2 0.3; " +
			"4.5 axis 1 9 1; 5.1 axis 1 9 0; 5.2 axis 1 9 1; 5.8 axis 1 9 0; 5.9 axis 1 9 1; 6.5 axis 1 9 0; 6.6 axis 1 9 1; " + Every(3.5f, 10.75f, 0.25f), 1);
		var shows = Shows(output);
		Assert.EndsWith(", held", Line(shows[0].lines, "BossRock"));
		Assert.EndsWith(", loose", Line(shows.Last().lines, "BossRock"));
		Assert.True(At(Line(shows.Last().lines, "BossRock")).y < -1f);
		int death = shows.FindIndex(s => Line(s.lines, "Player").EndsWith("dead"));
		var alive = shows.Take(death).ToList();
		Assert.Contains(alive, s => s.lines.Contains("Snake Snake1: ABOUT_TO_ATTACK, drive 300"));
		Assert.Contains(alive, s => s.lines.Contains("Snake Snake1: ATTACKING, drive 1000"));
		Assert.DoesNotContain("RESTING", Line(alive.Last().lines, "Snake Snake1"));
		Assert.Contains("Boss: laughing", shows[death].lines);
		Assert.Contains("Sound Killed by boss", shows[death].lines);
		Assert.Contains("Snake Snake1: RESTING, drive 100", shows[death].lines);
		Assert.Contains("Snake Snake2: RESTING, drive 100", shows[death].lines);
		Assert.Contains("Snake Snake2: ABOUT_TO_ATTACK, drive 300", shows.Last().lines);
	}

	// The snakes' zone switches them off when the player swings out of it, so a state change waits; coming back
	// switches them on with their joints set for the state.
	[Fact]
	public void SnakeZoneSwitchesTheSnakesOffAndOn() {
		var shows = Shows(Play(Boss + Swing + "8.8 release Mouse0; 8.9 mouse 80 700; 9 hold Mouse0; 10 release Mouse0; 10.1 hold Mouse0; " + Every(8.25f, 10f, 0.25f)));
		Assert.Equal("Snake Snake1: RESTING, drive 1000, off", Line(shows[1].lines, "Snake Snake1"));
		Assert.True(At(Line(shows[1].lines, "Player")).x > 21.5f);
		Assert.Equal("Snake Snake1: RESTING, drive 100", Line(shows.Last().lines, "Snake Snake1"));
		Assert.True(At(Line(shows.Last().lines, "Player")).x < 20.5f);
	}

	// The snakes keep their wiggle's pace when the player enters their zone: one wiggle per snake, however many of the
	// player's colliders enter.
	[Fact]
	public void SnakesKeepTheirWigglePaceInTheirZone() {
		var shows = Shows(Play(Boss + Swing + Every(3.4f, 8.5f, 1f / 60f)));
		int entry = shows.FindIndex(s => At(Line(s.lines, "Player")).x > 10f);
		List<string> wiggle = shows.Skip(entry).Where(s => s.time < 8.3f).Select(s => Line(s.lines, "Wiggle Snake1")).ToList();
		Assert.InRange(wiggle.Zip(wiggle.Skip(1), (a, b) => a != b ? 1 : 0).Sum(), 0, 5);
	}

	static readonly string Swing = "3.3 mouse 1200 700; 3.4 hold Mouse0; 4.4 release Mouse0; 4.5 hold Mouse0; 5.5 release Mouse0; 5.6 hold Mouse0; " +
		"6.6 release Mouse0; 6.7 hold Mouse0; 7.7 release Mouse0; 7.8 hold Mouse0; ";

	// The dog mouth faces the player, turning as the player swings past it, and its jaw opens on the spring and
	// snaps shut on the motor.
	[Fact]
	public void DogMouthFacesThePlayerAndSnaps() {
		var shows = Shows(Play(Level2 + Swing + Every(4f, 6.5f, 0.05f)));
		Assert.Equal("DogMouth DogMouthBottom: turned 180, motor 0", Line(shows[0].lines, "DogMouth"));
		Assert.Contains(shows, s => Line(s.lines, "DogMouth").EndsWith(", spring"));
		Assert.Contains(shows, s => Line(s.lines, "DogMouth").EndsWith(", motor -6000"));
		var past = shows.Where(s => At(Line(s.lines, "Player")).x > 12.5f).ToList();
		Assert.NotEmpty(past);
		Assert.All(past, s => Assert.StartsWith("DogMouth DogMouthBottom: turned 0", Line(s.lines, "DogMouth")));
	}

	// Earthquakes: the level's quake comes 3 s in, and a zone quakes when the player enters it; each sounds and
	// shakes the camera, which otherwise follows the player smoothly.
	[Fact]
	public void EarthquakesSoundAndShakeTheCamera() {
		var shows = Shows(Play(Level2 + Swing + Every(4f, 8.7f, 1f / 60f)));
		float Jumps(IEnumerable<(float time, string[] lines)> part) {
			var cams = part.Select(s => At(Line(s.lines, "Camera Main Camera:"))).ToList();
			return cams.Zip(cams.Skip(1), (a, b) => (float)Math.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y))).Max();
		}
		int timed = shows.FindIndex(s => s.lines.Contains("Sound Earthquake"));
		Assert.InRange(shows[timed].time, 6f, 6.7f);
		Assert.True(Jumps(shows.Take(timed)) < 0.2f);
		Assert.True(Jumps(shows.Skip(timed).Take(30)) > 0.3f);
		int zone = shows.FindIndex(timed + 60, s => s.lines.Contains("Sound Earthquake"));
		Assert.InRange(At(Line(shows[zone].lines, "Player")).x, 19.5f, 23f);
		Assert.True(Jumps(shows.Skip(zone).Take(30)) > 0.3f);
	}

	// The black hole of map 4, beyond its goal.
	const float HoleX = 40f, HoleY = 1.5f;

	static float ToHole((float x, float y) p) { return (float)Math.Sqrt((p.x - HoleX) * (p.x - HoleX) + (p.y - HoleY) * (p.y - HoleY)); }

	// Map 4 from the maps (the level starts at about 3.4 s): the hole's pull carries the blob to the wall short of the
	// goal by 4 s; a hook to the ceiling above (from 5.1 s) lifts it over.
	const string OverTheWall = "5 mouse 700 700; 5.1 hold Mouse0; ";

	// Black-hole gravity: with a BlackHole in the level, gravity turns toward it for the player's blobs, for a body
	// that carries PutOnBlackHoleGravity and for a rock once it has been hooked (the blue hook, fired down at the rock
	// past the wall as the blob comes over it, then let go).
	[Fact]
	public void BlackHoleDrawsBlobsRocksAndDebris() {
		var shows = Shows(Play(Level4 + OverTheWall + "5.75 release Mouse0; 5.75 mouse 900 100; 5.75 hold Mouse1; 6.05 release Mouse1; " + Every(3.5f, 9f, 0.25f)));
		foreach (string name in new[] { "Player", "Falling Debris", "Rock Rock" }) {
			var distances = shows.Select(s => ToHole(At(Line(s.lines, name)))).ToList();
			Assert.True(distances[0] > 8f, name);
			Assert.True(distances.Min() < 3.5f, name);
		}
		Assert.Contains(shows, s => Line(s.lines, "Rock Rock").EndsWith(", pulled, last touch 1"));
	}

	// The debris's pull is a force of 2 x 9.8 toward the hole at each physics step, not at each frame: from rest its speed
	// grows by about 19.6 a second. The samples are 15 physics steps (0.3 s) apart.
	[Fact]
	public void DebrisIsPulledAtEachPhysicsStep() {
		string prefs = SinglePlayerTests.Profile("isSinglePlayer i 1", "gameType i 3");
		string output = HostRun.Run("0.1417 inspect Debris; 0.4417 inspect Debris; 0.7417 inspect Debris; 0.75 quit", prefs: prefs, extraArgs: "--scene StoryLevel4");
		File.Delete(prefs);
		float[] x = output.Split('\n').Where(l => l.StartsWith("Object Debris: at ")).Select(l => float.Parse(l.Split(' ')[3], CultureInfo.InvariantCulture)).ToArray();
		Assert.InRange((x[2] - 2 * x[1] + x[0]) / 0.09f, 18.5f, 20.5f);
	}

	// Map 4 can be finished. The pull holds the blob against the wall, level with the hole; hooked up over it, the
	// blob is taken on through the goal, and the level's stars are saved (3 for the fast run, over the 2 saved before).
	[Fact]
	public void Map4IsFinishedOverTheWallAndItsStarsSaved() {
		string prefs = Progress();
		string output = HostRun.Run(Level4 + "4.6 show; 5 show; " + OverTheWall + "6.5 show; 6.6 quit", prefs: prefs);
		var shows = Shows(output);
		Assert.All(shows.Take(2), s => Assert.InRange(At(Line(s.lines, "Player")).x, 20f, 21.5f));
		Assert.Null(Line(shows[1].lines, "TextMesh LevelComplete"));
		Assert.NotNull(Line(shows[2].lines, "TextMesh LevelComplete"));
		Assert.DoesNotContain("Exception", output);
		Assert.Equal("1", HostRun.Pref(prefs, "levelCompleted_StoryLevel4"));
		Assert.Equal("3", HostRun.Pref(prefs, "topNumStars_StoryLevel4"));
		File.Delete(prefs);
	}

	// The belt sets its asteroids out evenly round the ring, each at a radius within the belt's thickness.
	[Fact]
	public void AsteroidsStartSpreadEvenlyRoundTheRing() {
		var first = Shows(Play(Level4 + Every(3.2f, 3.6f, 1f / 60f))).First(s => s.lines.Any(l => l.StartsWith("Asteroid")));
		List<string> belt = first.lines.Where(l => l.StartsWith("Asteroid")).ToList();
		List<double> angles = belt.Select(l => { var p = At(l); return (Math.Atan2(p.x - HoleX, p.y - HoleY) * 180 / Math.PI + 360) % 360; }).OrderBy(a => a).ToList();
		for (int i = 0; i < angles.Count; i++)
			Assert.InRange(((i + 1 < angles.Count ? angles[i + 1] : angles[0] + 360) - angles[i]), 80, 100);
		List<float> radii = belt.Select(l => float.Parse(l.Substring(l.LastIndexOf(' ') + 1), CultureInfo.InvariantCulture)).ToList();
		Assert.All(radii, r => Assert.InRange(r, 2f, 4f));
		Assert.Contains(radii, r => Math.Abs(r - Math.Round(r)) > 0.01f);
	}

	// The asteroid belt: each asteroid circles the belt's centre, counterclockwise, on its own ring.
	[Fact]
	public void AsteroidsCircleOnTheirRings() {
		var shows = Shows(Play(Level4 + "4 show; 5 show"));
		List<string> before = shows[0].lines.Where(l => l.StartsWith("Asteroid")).ToList(), after = shows[1].lines.Where(l => l.StartsWith("Asteroid")).ToList();
		Assert.Equal(4, before.Count);
		for (int i = 0; i < before.Count; i++) {
			float radius = float.Parse(before[i].Substring(before[i].LastIndexOf(' ') + 1), CultureInfo.InvariantCulture);
			Assert.InRange(radius, 2f, 4f);
			(float x, float y) a = At(before[i]), b = At(after[i]);
			Assert.InRange(ToHole(a), radius - 0.05f, radius + 0.05f);
			Assert.InRange(ToHole(b), radius - 0.05f, radius + 0.05f);
			double turn = Math.Atan2(b.y - HoleY, b.x - HoleX) - Math.Atan2(a.y - HoleY, a.x - HoleX);
			Assert.InRange((turn + 4 * Math.PI) % (2 * Math.PI), 0.2, 2.0);
		}
	}
}
