using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Xunit;
using static SinglePlayerTests;

// Each test class has its own server stand-in on a free loopback port.
public class RecordingUploadTests : IClassFixture<GameServerProcess> {
	readonly GameServerProcess server;
	public RecordingUploadTests(GameServerProcess server) { this.server = server; }

	// A finished run reports the match on the level and the race time, and uploads the recording packed as
	// colour, player frames (up to the goal) and hook frames (both shots).
	[Fact]
	public void FinishedRunIsReportedAndItsRecordingUploaded() {
		string prefs = Profile("firstTimePlayingStoryMode i 1", "playerName s Zed", "colorR f 0.25", "colorG f 0.5", "colorB f 0.75");
		string output = HostRun.Run(ToMaps + "2.5 key Return; " + Race(3.2f) + "9 show; 12 quit", server: server.Address, prefs: prefs);
		File.Delete(prefs);
		string[] row = server.Rows("getHighScoreList", "name=Zed&level=StoryLevel1")[1].Split(',');
		Assert.Equal(new[] { "Zed", "1" }, new[] { row[2], row[4] });
		double time = Math.Floor(double.Parse(row[3], CultureInfo.InvariantCulture) * 100) / 100;
		Assert.Equal(Lines(Shows(output)[0], "TextMesh FinalTime:")[0], "0:" + time.ToString("00.00", CultureInfo.InvariantCulture));
		Assert.Contains("End of game data sent\nok", output);

		byte[] rec = server.Post("getRecording", "player_id=" + row[0] + "&match_id=" + row[1]);
		Assert.Equal(new[] { 0.25f, 0.5f, 0.75f }, Enumerable.Range(0, 3).Select(i => BitConverter.ToSingle(rec, 4 * i)));
		int frames = BitConverter.ToInt32(rec, 12), hooksAt = 16 + PlayerFrame.BYTE_SIZE * frames, hooks = BitConverter.ToInt32(rec, hooksAt);
		Assert.Equal(rec.Length, hooksAt + 4 + HookFrame.BYTE_SIZE * hooks);
		Assert.InRange(frames, 20, 40);
		Assert.True(new PlayerFrame(rec, 16 + PlayerFrame.BYTE_SIZE * (frames - 1)).x > 25f);
		Assert.Equal(2, Enumerable.Range(0, hooks).Select(i => new HookFrame(rec, hooksAt + 4 + HookFrame.BYTE_SIZE * i)).Count(h => h.vx != 0f && h.x != 0f));
	}
}

public class GlobalHighScoreTests : IClassFixture<GameServerProcess> {
	readonly GameServerProcess server;
	public GlobalHighScoreTests(GameServerProcess server) { this.server = server; }

	// Ann races map 1 in 3.2 s; then Bob's input runs from the splash. Returns what Bob's run printed.
	internal static string AfterAnnsRun(GameServerProcess server, string bobInput) {
		string ann = Profile("firstTimePlayingStoryMode i 1", "playerName s Ann"), bob = Profile("firstTimePlayingStoryMode i 1", "playerName s Bob");
		HostRun.Run(ToMaps + "2.5 key Return; " + Race(3.2f) + "12 quit", server: server.Address, prefs: ann);
		string output = HostRun.Run(bobInput, server: server.Address, prefs: bob);
		File.Delete(ann);
		File.Delete(bob);
		return output;
	}

	// After Ann's run and Bob's slower one, Bob's end menu shows his local row, then the global rows around his run;
	// the HighScore screen lists both globally in time order, Bob's row marked. Picking Ann's row downloads her run,
	// loads the level, and a ghost replays it (moving, hooking) and leaves when done.
	[Fact]
	public void GlobalListShowsBothRunsAndAPickedRunReplaysAsAGhost() {
		string output = AfterAnnsRun(server, ToMaps + "2.5 key Return; 2.6 mouse 400 250; " + Race(9.2f) + "16 show; 16.1 key DownArrow; 16.2 key DownArrow; " +
			"16.3 key Return; 17.5 key Y; 19 show; 19.1 key Return; 20.5 show; 21.5 show; 22.5 show; 23.5 show; 26 show; 26.1 quit");
		string[] shows = Shows(output);
		Assert.Equal(new[] { "#1 Bob [bold]", "#1 Ann", "#2 Bob [bold]" }, Rows(shows[0]));
		Assert.Equal(new[] { "#1 Bob [bold]", "#1 Ann", "#2 Bob [bold]" }, Rows(shows[1]));
		Assert.Contains("MenuSelect Selection: GlobalHighScoreRow(Clone)", shows[1]);

		Assert.Contains("Setting high score recording\nLoaded scene StoryLevel1", shows[1]);
		string[] replay = shows.Skip(2).ToArray();
		float[] ghostX = replay.SelectMany(b => Lines(b, "Player :")).Select(l => float.Parse(l.Split(' ')[0], CultureInfo.InvariantCulture)).ToArray();
		Assert.True(ghostX.Length >= 3 && ghostX.Max() > 15f, string.Join(" ", ghostX));
		Assert.Equal(ghostX.OrderBy(x => x), ghostX);
		Assert.Contains(replay, b => b.Contains("Hooks : red attached"));
		Assert.DoesNotContain("Player :", replay.Last());
	}
}

public class HighScoreGhostCameraTests : IClassFixture<GameServerProcess> {
	readonly GameServerProcess server;
	public HighScoreGhostCameraTests(GameServerProcess server) { this.server = server; }

	// Ann's run is the only row. Bob opens the high scores from the maps (Y) and picks her row; her ghost replays
	// beside him while he sets off a second behind it, and the camera follows Bob during the ghost's run and after it.
	// The waits (real time, no frames) let the list, then her run, arrive on a known frame: Return at 3.1 s activates the
	// row at 3.82 s.
	[Fact]
	public void CameraFollowsThePlayerDuringAndAfterAPickedGhostsRun() {
		string output = GlobalHighScoreTests.AfterAnnsRun(server, ToMaps + "2.5 key Y; 2.6 wait 1; 3.1 key Return; 3.82 wait 1; 3.84 wait 1; " + Race(4.9f) +
			"6.99 inspect Player Camera Target; 7 show; 9.49 inspect Player Camera Target; 9.5 show; 9.6 quit");
		Assert.DoesNotContain("Exception", output);
		// Each inspect comes in the frame of the show after it.
		string[] shows = Shows(output), targets = Lines(output, "Object Player Camera Target: at");
		float X(string line) { return float.Parse(line.Split(' ')[0], CultureInfo.InvariantCulture); }
		float Of(string block, string prefix) { return X(Lines(block, prefix)[0]); }
		for (int i = 0; i < 2; i++) {
			float player = Of(shows[i], "Player Bob:");
			Assert.InRange(X(targets[i]), player - 0.5f, player + 0.5f);
			Assert.InRange(Of(shows[i], "Camera Main Camera:"), player - 3f, player);
		}
		Assert.True(Of(shows[0], "Player :") > Of(shows[0], "Player Bob:") + 5f);
		Assert.True(Of(shows[0], "Player Bob:") > 8f);
		Assert.Empty(Lines(shows[1], "Player :"));
		Assert.True(Of(shows[1], "Player Bob:") > 25f);
	}
}

// In this process, on a machine whose locale writes decimal commas: from the main menu, the HighScore screen reads
// the times that the server sends with a dot.
[Collection("Engine")]
public class GlobalListLocaleTests : IClassFixture<GameServerProcess>, IDisposable {
	readonly GameServerProcess server;
	readonly GhostEngineTests engine = new GhostEngineTests();
	public GlobalListLocaleTests(GameServerProcess server) { this.server = server; }
	public void Dispose() { engine.Dispose(); }

	[Fact]
	public void HighScoreScreenShowsTheServersTimeUnderACommaLocale() {
		server.Race("StoryLevel1", "Ann", 3.25f);
		UnityEngine.PlayerPrefs.SetString("selectedLevel", "StoryLevel1");
		UnityEngine.GameObject row = null;
		CultureInfo culture = CultureInfo.CurrentCulture;
		try {
			Environment.SetEnvironmentVariable("GAME_SERVER", server.Address);
			CultureInfo.CurrentCulture = new CultureInfo("de-DE");
			UnityEngine.Engine.Start("Splash");
			GhostEngineTests.Run(2.5f);
			UnityEngine.Application.LoadLevelAdditive("HighScore");
			for (int i = 0; i < 500 && !(row = UnityEngine.GameObject.Find("GlobalHighScoreRow(Clone)")); i++) {
				UnityEngine.Engine.Step();
				System.Threading.Thread.Sleep(10);
			}
		} finally {
			CultureInfo.CurrentCulture = culture;
			Environment.SetEnvironmentVariable("GAME_SERVER", null);
		}
		Assert.Equal("0:03.25", row.transform.FindChild("Time").GetComponent<UnityEngine.TextMesh>().text.Trim());
	}
}
