using System.Globalization;
using System.IO;
using System.Linq;
using Xunit;

// Each mechanic in a level of its own, started with --scene from a profile that plays single-player, the
// player aiming with a pad's left stick and hooking with the left Ctrl key.
public class MechanicRoomTests {
	static string Level(string scene, string input, int pads = 1) {
		string prefs = Path.GetTempFileName();
		File.WriteAllText(prefs, "isSinglePlayer\ti\t1\ngameType\ti\t3\ncolorR\tf\t1\ncolorG\tf\t0\ncolorB\tf\t0.5\n");
		try { return HostRun.Run(input, pads: pads, prefs: prefs, extraArgs: "--scene " + scene); } finally { File.Delete(prefs); }
	}

	// Aims at (x, y) from t, hooks from t + 0.1 until `release`, then lets the stick go.
	static string Hook(float t, float x, float y, float release) {
		return string.Format(CultureInfo.InvariantCulture,
			"{0} axis 1 1 {1}; {0} axis 1 2 {2}; {3:0.##} hold LeftControl; {4} release LeftControl; {4} axis 1 1 0; {4} axis 1 2 0; ", t, x, y, t + 0.1f, release);
	}

	// What `inspect` printed at that time, one line per object found.
	static string[] At(string output, string time) {
		string block = output.Substring(output.IndexOf("-- inspect at " + time + " s"));
		return block.Split('\n').Skip(1).TakeWhile(l => l.StartsWith("Object ")).Select(l => l.TrimEnd()).ToArray();
	}

	static string[] Of(string[] lines, string name) { return lines.Where(l => l.StartsWith("Object " + name + ":")).ToArray(); }

	// The x and y that an `inspect` line gives.
	static float[] Pos(string line) {
		string[] words = line.Substring(line.IndexOf(": at ") + 5).Split(' ', ',');
		return new[] { float.Parse(words[0], CultureInfo.InvariantCulture), float.Parse(words[1], CultureInfo.InvariantCulture) };
	}

	// Hooking a node wakes its whole cluster (eyes open, sleep particles stop) and pulls it; hair lengths set the fade.
	[Fact]
	public void HookedNodeWakesItsClusterAndHairLengthsApply() {
		string output = Level("StickyCircles", Hook(1f, 0.86f, 0.5f, 2.2f) +
			"1.5 inspect Node1,SleepParticles; 2.5 inspect Left Eye,Node1,CircleHair2,PassthroughCircleHair2");
		string[] hooked = At(output, "1.50"), later = At(output, "2.50");
		Assert.True(Pos(hooked[0])[0] < 5.9f);
		Assert.Equal(3, Of(hooked, "SleepParticles").Count(l => l.Contains("no emission")));
		Assert.Equal(new[] { "Touched Eyes", "Awake Eye", "Awake Eye" }, Of(later, "Left Eye").Select(l => l.Contains("Touched") ? "Touched Eyes" : l.Contains("Awake") ? "Awake Eye" : "asleep"));
		Assert.EndsWith("fade 0.20", Of(later, "CircleHair2")[0]);
		Assert.Contains("inactive", Of(later, "CircleHair2")[1]);
		Assert.EndsWith("fade 0.80", Of(later, "PassthroughCircleHair2")[0]);
	}

	// A mushroom fades while hooked, vanishes with the hook returned, and comes back without its collider while the
	// player is near, which returns once the player has gone; one that nobody is near comes back whole. A second pad's
	// player, idle at the spawn far from the mushroom, does not bring the collider back while the first is near.
	[Theory]
	[InlineData(1)]
	[InlineData(2)]
	public void MushroomsFadeVanishAndComeBackWhenNobodyIsInside(int pads) {
		string output = Level("Mushrooms", Hook(1f, -0.95f, 0.31f, 2.2f) + Hook(3.9f, 0.83f, 0.56f, 5.2f) +
			"1.5 inspect DisappearStickyCircle; 2 inspect DisappearStickyCircle,Hook(Clone); 3.9 inspect DisappearStickyCircle; " +
			"5.3 inspect DisappearStickyCircle; 7.5 inspect DisappearStickyCircle", pads);
		Assert.Matches(@"at -4.50 0.00, shown, colour 1.00 1.00 1.00 0\.[0-8]", At(output, "1.50")[0]);
		Assert.Contains("at 999.00 666.00, hidden", At(output, "2.00")[0]);
		Assert.All(Of(At(output, "2.00"), "Hook(Clone)"), l => Assert.Contains("at -666.00 -666.00", l));
		Assert.Matches("at -4.50 0.00, shown, .*, collider off", At(output, "3.90")[0]);
		Assert.DoesNotContain("collider off", At(output, "5.30")[0]);
		Assert.Contains("at 999.00 666.00, hidden", At(output, "5.30")[1]);
		Assert.Contains("at 4.00 4.00, shown", At(output, "7.50")[1]);
		Assert.DoesNotContain("collider off", At(output, "7.50")[1]);
	}

	// A hook caught by the platform's underside rides with it, and the player hanging from it is carried along.
	[Fact]
	public void MovingPlatformCarriesTheHookAndThePlayer() {
		string output = Level("Platforms", Hook(1f, 0f, 1f, 4.1f) + "1.5 inspect MovingPlatform,Hook(Clone),Player(Clone); 4 inspect MovingPlatform,Hook(Clone),Player(Clone)");
		Assert.Equal("Object MovingPlatform: at 0.96 4.00, shown, colour 1.00 1.00 1.00 1.00", At(output, "1.50")[0]);
		Assert.StartsWith("Object Hook(Clone): at 0.60 3.74", At(output, "1.50")[1]);
		Assert.Equal("Object MovingPlatform: at 5.96 4.00, shown, colour 1.00 1.00 1.00 1.00", At(output, "4.00")[0]);
		Assert.StartsWith("Object Hook(Clone): at 5.60 3.74", At(output, "4.00")[1]);
		Assert.StartsWith("Object Player(Clone): at 5.", Of(At(output, "4.00"), "Player(Clone)")[0]);
	}

	// On the way up the player takes three flow coins and lights the particle checkpoint in its colour; killed on the
	// spikes, it comes back at the checkpoint with a new burst.
	[Fact]
	public void FlowCoinsAndParticleCheckpoint() {
		string output = Level("Checkpoints", Hook(1f, 0.7f, 0.7f, 2.3f) +
			"2.5 inspect FlowCoin1,FlowCoin2,FlowCoin3,BeforeTexture,AfterTexture,DefaultParticles,AfterContactParticles,Player(Clone); " +
			"3.8 inspect BurstParticles; 6 inspect Player(Clone),BurstParticles");
		string[] lit = At(output, "2.50");
		Assert.All(lit.Take(4), l => Assert.Contains("inactive", l));
		Assert.DoesNotContain("inactive", lit[4]);
		Assert.Contains("stopped", lit[5]);
		Assert.Contains("playing colour 1.00 0.50 0.00", lit[6]);
		Assert.EndsWith("flow points 3", lit[7]);
		Assert.Contains("stopped", At(output, "3.80")[0]);
		Assert.StartsWith("Object Player(Clone): at 4.00", At(output, "6.00")[0]);
		Assert.Contains("playing", At(output, "6.00")[1]);
	}

	// Each rock the player touches lights in the player's colour; the final burst waits for the last one.
	[Fact]
	public void WallRocksLightUpAndTheFinalBurstFollowsTheLast() {
		string output = Level("WallRocks", Hook(1f, 0.7f, 0.7f, 2.3f) +
			"1.95 inspect WallRock1,WallRock2,FinalBurstParticles0; 2.4 inspect WallRock3,FinalBurstParticles0,FinalBurstParticles1");
		string[] first = At(output, "1.95"), all = At(output, "2.40");
		Assert.Contains("shown, sprite Rock Glow colour 1.00 0.00 0.50 1.00", first[0]);
		Assert.Contains("hidden", first[1]);
		Assert.Contains("stopped", first[2]);
		Assert.Contains("shown, sprite Rock Glow colour 1.00 0.00 0.50 1.00", all[0]);
		Assert.All(all.Skip(1), l => Assert.Contains("playing", l));
	}

	// The particle checkpoint and the wall rocks take the Player from the collider that enters them, so their layers
	// meet the player's body only: the 16 sub-blobs (on another layer) pass through them without a throw, and the
	// body still lights the checkpoint and each rock on its way up.
	[Fact]
	public void CheckpointAndWallRocksMeetOnlyThePlayersBody() {
		string checkpoint = Level("Checkpoints", Hook(1f, 0.7f, 0.7f, 2.3f) + "2.5 inspect AfterTexture; 2.6 quit");
		string rocks = Level("WallRocks", Hook(1f, 0.7f, 0.7f, 2.3f) + "2.4 inspect WallRock1,WallRock2,WallRock3; 2.5 quit");
		Assert.DoesNotContain("Exception", checkpoint + rocks);
		Assert.DoesNotContain("inactive", At(checkpoint, "2.50")[0]);
		Assert.Equal(3, At(rocks, "2.40").Count(l => l.Contains("shown, sprite Rock Glow colour 1.00 0.00 0.50 1.00")));
	}

	// Pulled along the floor to the goal, the player passes each helper: the zone it leaves goes, crates drop, the
	// hanging block goes, the cover clears as the ground pieces fall, the gate behind closes, the empty zone does nothing,
	// and the goal spins faster; the links dropped one after another, and the ghost lost its colliders for a while.
	[Fact]
	public void TriggerHelpersAlongTheWayToTheGoal() {
		string output = Level("Triggers", Hook(1f, 1f, 0f, 4.5f) +
			"0.7 inspect Link1,Link2,Link3; 1.8 inspect GhostPlayer; 2.4 inspect GhostPlayer,GoalSprite; 3.85 inspect GoalSprite; " +
			"4 inspect StartZone,Crate1,HangingBlock,Cover,GroundPiece1,OneWayGate,Child,GoalSprite");
		Assert.Equal(new[] { false, false, true }, At(output, "0.70").Select(l => l.Contains("kinematic")));
		Assert.Contains("collider off", At(output, "1.80")[0]);
		Assert.DoesNotContain("collider off", At(output, "2.40")[0]);
		Assert.Contains("End of game data sent", output);
		string[] end = At(output, "4.00");
		Assert.Contains("inactive", end[0]);
		Assert.DoesNotContain("at 3.00 5.00", end[1]);
		Assert.Contains("inactive", end[2]);
		Assert.EndsWith("mesh colours 0.00 0.00 0.00 0.00, 0.00 0.00 0.00 0.00, 0.00 0.00 0.00 0.00, 0.00 0.00 0.00 0.00", end[3]);
		Assert.DoesNotContain("kinematic", end[4]);
		Assert.DoesNotContain("collider off", end[5]);
		Assert.Contains("inactive", end[6]);
		float Angle(string line) { return float.Parse(line.Substring(line.IndexOf("angle ") + 6), CultureInfo.InvariantCulture); }
		// Before the goal: 0.5 degrees a step; after it, up to 31 times that.
		Assert.True(Angle(At(output, "3.85")[0]) - Angle(At(output, "2.40")[1]) < 50f);
		Assert.True(Angle(end[7]) - Angle(At(output, "3.85")[0]) > 20f);
	}

	// In the zone by the wall the camera's view is lifted by 3 and kept left of its limit; leaving, it follows again.
	[Fact]
	public void CameraZoneOffsetsAndLimitsTheCamera() {
		string output = Level("CameraZones", Hook(1f, 1f, 0f, 4.95f) + Hook(5f, -0.8f, 0.6f, 7.1f) +
			"5 inspect Player(Clone),Main Camera; 7 inspect Player(Clone),Main Camera");
		float[] player = Pos(At(output, "5.00")[0]), camera = Pos(At(output, "5.00")[1]);
		Assert.True(player[0] > 24f);
		Assert.Equal(17.8f, camera[0], 1);
		Assert.Equal(player[1] + 3f, camera[1], 0.1f);
		player = Pos(At(output, "7.00")[0]);
		camera = Pos(At(output, "7.00")[1]);
		Assert.True(player[0] < 14f && camera[0] < 16f && camera[0] > player[0]);
	}

	// The audio demo: the ship comes in a second after the start, lasers destroy falling enemies and themselves, each
	// collision leaves an explosion that is removed once it has finished.
	[Fact]
	public void AudioDemoShooter() {
		string output = HostRun.Run("0.9 inspect PlayerShip,Laser; 1.1 inspect PlayerShip,Explosion(Clone); 1.5 inspect Explosion(Clone); " +
			"2.5 inspect Laser,Explosion(Clone); 4 inspect Laser,Explosion(Clone)", extraArgs: "--scene AudioDemo");
		Assert.Contains("inactive", At(output, "0.90")[0]);
		Assert.Equal(3, Of(At(output, "0.90"), "Laser").Length);
		Assert.DoesNotContain("inactive", At(output, "1.10")[0]);
		string first = Of(At(output, "1.10"), "Explosion(Clone)")[0];
		Assert.Contains("playing", first);
		Assert.Contains(first.Replace("playing", "stopped"), At(output, "1.50"));
		Assert.DoesNotContain(first.Replace("playing", "stopped"), At(output, "2.50"));
		Assert.True(Of(At(output, "2.50"), "Laser").Length < 3);
		Assert.Equal(new[] { "Object Laser: none", "Object Explosion(Clone): none" }, At(output, "4.00"));
	}
}
