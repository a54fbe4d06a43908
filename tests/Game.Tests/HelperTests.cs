using System.Globalization;
using System.IO;
using System.Linq;
using Xunit;

// The menu and scene helpers, in the main menu, the menu template and the third story level.
public class HelperTests {
	// The third story level started with --scene from a single-player profile.
	static string Level(string input) {
		string prefs = SinglePlayerTests.Profile("isSinglePlayer i 1", "gameType i 3");
		try { return HostRun.Run(input, prefs: prefs, extraArgs: "--scene StoryLevel3"); } finally { File.Delete(prefs); }
	}

	static string[] Shows(string output) { return SinglePlayerTests.Shows(output); }

	// The inspect line of an object at that time.
	static string Inspected(string output, string time, string name) {
		string block = output.Substring(output.IndexOf("-- inspect at " + time + " s"));
		return block.Split('\n').First(l => l.StartsWith("Object " + name + ":")).TrimEnd();
	}

	static float[] Numbers(string line, string after) {
		string[] words = line.Substring(line.IndexOf(after) + after.Length).Split(' ', ',');
		return words.Take(2).Select(w => float.Parse(w, CultureInfo.InvariantCulture)).ToArray();
	}

	// The link item below Options opens its URL, the menu player respawns and the menu moves on; the exit item stays.
	[Fact]
	public void LinkItemOpensItsUrlAndTheMenuTakesInputAgain() {
		string output = HostRun.Run("0.5 key Return; 1 key DownArrow; 1.1 key DownArrow; 1.2 key DownArrow; 1.3 show; 1.4 key Return; " +
			"2.5 key DownArrow; 2.6 key DownArrow; 2.7 show; 2.8 quit");
		Assert.Equal(new[] { "LinkItem", "ExitItem" }, HostRun.Selections(output));
		string after = output.Substring(output.IndexOf("-- show at 1.30"));
		Assert.Matches("OpenURL http://games.example/vote\r?\nrespawn", after);
		Assert.Contains("TextMesh ExitItem: Exit", Shows(output)[1]);
	}

	// A pad's trigger held on the link item opens the URL once, and the menu still moves from the item afterwards.
	[Fact]
	public void HeldTriggerActivatesTheItemOnce() {
		string output = HostRun.Run("0.5 button 1 0; 1 key DownArrow; 1.1 key DownArrow; 1.2 key DownArrow; 1.5 axis 1 10 1; 1.8 axis 1 10 0; " +
			"3 key DownArrow; 3.2 show; 3.3 quit", 1);
		Assert.Single(output.Split('\n'), l => l.StartsWith("OpenURL"));
		Assert.Equal(new[] { "CalibrationItem" }, HostRun.Selections(output));
	}

	// The end menu's link opens its URL, loads no scene, and the menu still moves.
	[Fact]
	public void EndMenuLinkOpensItsUrl() {
		string output = Level(SinglePlayerTests.Race(0.5f) + "7 key DownArrow; 7.1 key DownArrow; 7.2 key DownArrow; 7.3 key DownArrow; 7.4 show; " +
			"7.5 key Return; 8.4 key UpArrow; 8.5 show; 8.6 quit");
		Assert.Equal(new[] { "KickstarterButton", "MenuItem3" }, HostRun.Selections(output));
		string after = output.Substring(output.IndexOf("-- show at 7.40"));
		Assert.Single(after.Split('\n'), l => l.StartsWith("OpenURL http://games.example/back"));
		Assert.DoesNotContain("Loaded scene", after);
	}

	// A click on the corner button goes full screen and a second, on the bigger screen, back; the button keeps its corner.
	[Fact]
	public void FullscreenButtonTogglesTheScreenFromItsCorner() {
		string output = HostRun.Run("0.5 key Return; 1.2 mouse 1172 36; 1.3 click; 1.4 show; 1.5 inspect FullscreenButton; " +
			"1.6 mouse 1758 54; 1.7 click; 1.8 show; 1.9 quit");
		string[] shows = Shows(output);
		Assert.Contains("Screen 1920x1080 full screen", shows[0]);
		Assert.Contains("Screen 1280x720 windowed", shows[1]);
		Assert.StartsWith("Object FullscreenButton: at 7.39 -4.50", Inspected(output, "1.50", "FullscreenButton"));
		Assert.Equal(new[] { "SinglePlayerItem", "SinglePlayerItem" }, HostRun.Selections(output));
	}

	// The outlined logo shows on the main and multiplayer menus only; its eight outline copies hide and show with it.
	[Fact]
	public void LogoShowsOnlyOnTheMainAndMultiplayerMenus() {
		string output = HostRun.Run("0.5 key Return; 1.2 show; 1.3 key DownArrow; 1.4 key DownArrow; 1.5 key Return; 2.5 show; " +
			"2.6 key Escape; 3.4 show; 3.5 key DownArrow; 3.7 key Return; 4.7 show; 4.8 quit");
		string[] shows = Shows(output);
		int[] logos = shows.Select(s => SinglePlayerTests.Lines(s, "TextMesh Logo:").Length).ToArray();
		int[] copies = shows.Select(s => SinglePlayerTests.Lines(s, "TextMesh New Game Object: Logo").Length).ToArray();
		Assert.Equal(new[] { 1, 0, 1, 1 }, logos);
		Assert.Equal(new[] { 8, 0, 8, 8 }, copies);
		Assert.Contains("Loaded scene OptionsMenu", output);
		Assert.Contains("Loaded scene MultiplayerMenu", output);
	}

	// Pad users see the pad hint, mouse users the mouse hint, as the devices were at start.
	[Theory]
	[InlineData(0, "MouseHint")]
	[InlineData(1, "ControllerHint")]
	public void HintsFitTheDevicesAtStart(int pads, string hint) {
		string shown = Shows(HostRun.Run("0.5 key Return; 1.2 show; 1.3 quit", pads: pads))[0];
		Assert.Equal(new[] { hint }, SinglePlayerTests.Lines(shown, "TextMesh ").Where(l => l.Contains("Hint:")).Select(l => l.Substring(0, l.IndexOf(':'))).ToArray());
	}

	// At the level's start: the bars slide 10 apart after their delay, the story text fades, the camera keeps to the
	// player, the falling crate sets the grass crunch by its speed and its marker keeps its place over it; the
	// transform timings are logged.
	[Fact]
	public void LevelStartHelpersDoTheirJobs() {
		string output = Level("0.5 inspect TopBar,BottomBar,StoryText,Crate,CrateMarker; 0.6 show; 1.8 inspect StoryText; " +
			"3.5 inspect TopBar,BottomBar,Crate,CrateMarker; 3.6 show; 3.7 quit");
		Assert.Equal(new[] { 0f, 7f }, Numbers(Inspected(output, "0.50", "TopBar"), "at "));
		float[] top = Numbers(Inspected(output, "3.50", "TopBar"), "at "), bottom = Numbers(Inspected(output, "3.50", "BottomBar"), "at ");
		Assert.InRange(top[1], 17f, 17.2f);
		Assert.InRange(bottom[1], -17.2f, -17f);
		Assert.InRange(Numbers(Inspected(output, "0.50", "StoryText"), "colour ")[0], 0.45f, 0.55f);
		Assert.InRange(Numbers(Inspected(output, "1.80", "StoryText"), "colour ")[0], 0.75f, 0.85f);
		foreach (string time in new[] { "0.50", "3.50" }) {
			float[] crate = Numbers(Inspected(output, time, "Crate"), "at "), marker = Numbers(Inspected(output, time, "CrateMarker"), "at ");
			Assert.Equal(crate[0], marker[0], 2);
			Assert.Equal(crate[1] + 1.5f, marker[1], 2);
		}
		Assert.Contains("Sound GrassCrunch2: volume 1.00", Shows(output)[0]);
		Assert.Matches("Sound GrassCrunch2: volume 0\\.3", Shows(output)[1]);
		foreach (string shown in Shows(output)) {
			float[] player = Numbers(SinglePlayerTests.Lines(shown, "Player J. Doe:")[0], ""), camera = Numbers(SinglePlayerTests.Lines(shown, "Camera Main Camera:")[0], "");
			Assert.InRange(camera[0] - player[0], -0.5f, 0.5f);
		}
		string start = output.Substring(output.IndexOf("Loaded scene Template"));
		Assert.Matches("\n[0-9.E-]+\r?\n[0-9.E-]+\r?\n", start.Substring(0, start.IndexOf("-- inspect")));
	}

	// The goal's debug script logs when the player's body reaches the goal, through the message without its collider.
	[Fact]
	public void GoalTriggerLogsOnEntry() {
		string output = Level(SinglePlayerTests.Race(0.5f) + "2.5 show; 5.5 show; 5.6 quit");
		string[] shows = Shows(output);
		Assert.DoesNotContain("whats this?", output.Substring(0, output.IndexOf("-- show at 2.50")));
		Assert.Contains("whats this?", shows[0] + shows[1]);
		Assert.Contains("TextMesh LevelComplete: New Fastest Time!", shows[1]);
	}
}
