using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Xunit;

// Play and the pause menu in the first story level: a corridor with a floor (top at y -2), a sticky ceiling (bottom at y 5), the
// checkpoint at x 8 (respawn at 8, 0.5), spikes at x 14-18 and the goal at x 30.
public class PlayTests {
	// Main menu, single player, the first map; the prefs say the controls hint was seen, so the level loads at 3.3 s.
	const string ToLevel = "0.5 key Return; 1.5 key Return; 2.5 key Return; ";

	static string Run(string input, int pads = 0) {
		string prefs = Path.GetTempFileName();
		File.WriteAllText(prefs, "firstTimePlayingStoryMode\ti\t1\n");
		string output = HostRun.Run(input, pads, prefs: prefs);
		File.Delete(prefs);
		return output;
	}

	// The player's position and death at each `show`, in order.
	static List<(float x, float y, bool dead)> Player(string output) {
		List<(float, float, bool)> found = new List<(float, float, bool)>();
		foreach (string line in output.Split('\n')) {
			if (!line.StartsWith("Player ")) continue;
			string[] w = line.Substring(line.IndexOf(": ") + 2).Trim().Split(' ');
			found.Add((float.Parse(w[0], CultureInfo.InvariantCulture), float.Parse(w[1], CultureInfo.InvariantCulture), w.Length > 2));
		}
		return found;
	}

	static List<string> Lines(string output, string start) {
		return output.Split('\n').Where(l => l.StartsWith(start)).Select(l => l.Trim()).ToList();
	}

	// The mouse aims, the left button fires a hook that sticks to the ceiling and pulls; the player comes to rest on
	// the floor, dies on the spikes after the checkpoint, respawns there, and the hooks take it to the goal, which ends
	// the race and shows its time.
	[Fact]
	public void HooksCarryThePlayerPastCheckpointAndSpikesToTheGoal() {
		string output = Run(ToLevel + "3.8 mouse 800 600; 4.2 hold Mouse0; 6 release Mouse0; 6.1 mouse 1200 360; 6.5 show; " +
			"9 show; 10.5 mouse 640 700; 11 show; 12 show; 13 mouse 1100 480; 13.1 hold Mouse0; 14.5 release Mouse0; " +
			"14.6 hold Mouse0; 15.5 release Mouse0; 15.6 hold Mouse0; 16.5 release Mouse0; 17 show; 17.5 show");
		var p = Player(output);
		Assert.True(p[0].x > 8f && p[0].y > 1f, "pulled up and right: " + p[0]);
		Assert.True(p[1].dead);
		Assert.True(!p[2].dead && p[2].x > 7.5f && p[2].x < 8.5f && p[2].y > -0.5f, "respawned at the checkpoint: " + p[2]);
		Assert.InRange(p[3].y, -1.6f, -1.4f);
		Assert.True(p[4].x > 29f);
		Assert.Contains("stopRecording", output);
		Assert.Matches(@"TextMesh FinalTime: +0:1\d\.\d\d", output);
	}

	// With a pad: the left stick aims the red gun and the left trigger fires and pulls.
	[Fact]
	public void PadStickAndTriggerFireAndPull() {
		string output = Run("0.5 button 1 0; 1.5 button 1 0; 2.5 button 1 0; 3.8 axis 1 1 0.8; 3.8 axis 1 2 0.6; 4 show; " +
			"4.2 axis 1 9 1; 5.5 show", 1);
		var p = Player(output);
		Assert.InRange(p[0].y, -1.55f, -1.45f);
		Assert.True(p[1].x > p[0].x + 3f && p[1].y > 0f, "pulled: " + p[1]);
	}

	// Swinging on either hook with the arm held well across the hook's line plays the swing sound.
	[Theory]
	[InlineData("Mouse0")]
	[InlineData("Mouse1")]
	public void SwingingAcrossTheHookLinePlaysTheSwingSound(string button) {
		string output = Run(ToLevel + "3.8 mouse 800 600; 4.2 hold " + button + "; 4.6 mouse 1200 360; 4.8 show; 5 show; 5.2 show; 5.4 show");
		Assert.Contains("Sound Attempting to swing well", output);
	}

	// Esc opens the pause menu and time stops; Esc resumes; after the checkpoint, "last checkpoint" respawns the
	// player there; options opens the in-game options and Esc returns to the pause menu; restart reloads the level;
	// quit returns to the maps.
	[Fact]
	public void PauseMenuStopsTimeAndItsItemsAct() {
		string output = Run(ToLevel + "4 key Escape; 5.2 show; 5.7 show; 6 key Escape; 6.5 show; 6.6 mouse 800 600; 7 hold Mouse0; " +
			"8.8 release Mouse0; 8.9 mouse 640 700; 9.9 show; 10 key Escape; 10.5 key Return; 10.6 show; 11 key Escape; " +
			"11.3 key DownArrow; 11.5 key DownArrow; 11.7 key Return; 12 show; 12.3 key Escape; 12.8 show; 13 key UpArrow; " +
			"13.3 key Return; 14.5 key Escape; 14.7 key DownArrow; 14.9 key DownArrow; 15.1 key DownArrow; 15.5 key Return; 17 show");
		List<string> times = Lines(output, "GUIText RaceTime:");
		Assert.Equal(times[0], times[1]);
		Assert.NotEqual(times[1], times[2]);
		Assert.Equal(new[] { "MenuItem0", "MenuItem0", "MusicVolume", "MenuItem2", "Level1" }, HostRun.Selections(output));
		var p = Player(output);
		Assert.True(System.Math.Abs(p[3].x - 8f) > 1f);
		Assert.True(p[4].x > 7.9f && p[4].x < 8.1f && p[4].y > 0.3f, "at the checkpoint: " + p[4]);
		Assert.Equal(2, Lines(output, "Loaded scene StoryLevel1").Count);
		Assert.EndsWith("Loaded scene SinglePlayerMaps", Lines(output, "Loaded scene").Last());
	}

	// In a single-player level of a type other than Race: without Restart, the arrows go round Last Checkpoint
	// (selected first), Options and Quit Map.
	[Fact]
	public void PauseMenuWithoutRestartKeepsLastCheckpoint() {
		string prefs = Path.GetTempFileName();
		File.WriteAllText(prefs, "isSinglePlayer\ti\t1\ngameType\ti\t0\n");
		string output = HostRun.Run("1 key Escape; 1.5 show; 1.7 key DownArrow; 2 show; 2.2 key DownArrow; 2.5 show; 2.7 key DownArrow; 3 show",
			prefs: prefs, extraArgs: "--scene StoryLevel1");
		File.Delete(prefs);
		Assert.Equal(new[] { "MenuItem0", "MenuItem2", "MenuItem3", "MenuItem0" }, HostRun.Selections(output));
	}
}
