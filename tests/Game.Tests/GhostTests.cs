using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static SinglePlayerTests;

// The level TutorialAgain, started with --scene from a single-player profile (player Rec), aiming with a
// pad's left stick and hooking with the left Ctrl key; the GhostMenu, loaded by the menu template from the profile.
public class GhostTests {
	static string Level(string input, string extraArgs = "", string workDir = null) {
		string prefs = Profile("isSinglePlayer i 1", "gameType i 3", "selectedLevel s TutorialAgain", "playerName s Rec", "colorR f 0.2", "colorG f 0.6", "colorB f 1");
		try { return HostRun.Run(input, pads: 1, prefs: prefs, extraArgs: "--scene TutorialAgain " + extraArgs, workDir: workDir); } finally { File.Delete(prefs); }
	}

	// A player's x and y at a `show`.
	static float[] At(string show, string name) {
		return Lines(show, "Player " + name + ":")[0].Split(' ').Take(2).Select(v => float.Parse(v, CultureInfo.InvariantCulture)).ToArray();
	}

	// Up right from the spawn through the second trigger; the arm that aims moves at 1 s.
	const string UpRight = "1 axis 1 1 0.5; 1 axis 1 2 0.86; 1.1 hold LeftControl; 2.3 release LeftControl; 2.3 axis 1 1 0; 2.3 axis 1 2 0; ";

	// The spawn's trigger queues the first run (up left, hooking), which the ghost plays; the second trigger queues
	// the next run (from the left wall to the right), played once the first ends, when the player takes the ghost's place.
	// The tutorial's ghost starts hooking up by the left wall a second after the arm moved. A restart queues the spawn's
	// run again, and the tutorial ghost waits.
	[Fact]
	public void TriggersQueueRunsForTheGhostAndTheTutorialGhostStartsAfterTheArmMoves() {
		string[] shows = Shows(Level(UpRight + "1.9 show; 2.6 show; 3.5 show; 5 show; 7 show; 7.1 key Escape; 7.3 key DownArrow; " +
			"7.5 key Return; 9.5 show; 9.6 quit"));
		Assert.Contains("Queue NPC: NPCTrigger1 played\n", shows[0]);
		Assert.True(At(shows[0], "NPC")[0] < -1f);
		Assert.Contains("Hooks NPC: red attached", shows[0]);
		Assert.Equal(new[] { -6f, 5f }, At(shows[0], "Tutorial"));
		Assert.Contains("Queue NPC: NPCTrigger1 played, NPCTrigger2\n", shows[1]);
		Assert.True(At(shows[1], "Tutorial")[1] < 0f);
		Assert.Contains("Queue NPC: NPCTrigger2 played\n", shows[2]);
		Assert.True(At(shows[2], "Rec")[0] < -5f);
		Assert.Contains("Hooks Tutorial: red attached", shows[2]);
		Assert.Contains("Hooks NPC: red attached", shows[3]);
		Assert.True(At(shows[4], "NPC")[0] > 5f);
		Assert.Contains("Queue NPC: NPCTrigger1 played\n", shows[5]);
		Assert.True(At(shows[5], "NPC")[0] < -1f);
		Assert.Equal(new[] { -6f, 5f }, At(shows[5], "Tutorial"));
	}

	// A level start queues the run of the trigger that the player stands in and parks its ghost at the run's first frame;
	// the scene's ghosts leave the local player in place.
	[Fact]
	public void StartParksTheGhostAtItsRunsFirstFrame() {
		string output = Level("0.05 inspect NPCGhost; 0.1 quit");
		Assert.Contains("Object NPCGhost: at 0.00 0.00", output);
		Assert.DoesNotContain("Exception", output);
	}

	// The tutorial's run (about 4.3 s) is queued once and loops: its ghost is still there after the first pass,
	// back by the left wall.
	[Fact]
	public void TutorialGhostLoops() {
		string[] shows = Shows(Level(UpRight + "7 show; 7.5 show; 7.6 quit"));
		Assert.DoesNotContain("(gone)", shows[0]);
		Assert.DoesNotMatch(@"Queue Tutorial: .* x\d", shows[0]);
		Assert.True(At(shows[1], "Tutorial")[0] < -5f);
	}

	// With the recorder's debug switch on, pad X stops the run's recording and writes it as text files (colour, then
	// the frames) in a folder per run, named by its time, under GameRecorder's Windows path, which here is a folder of
	// that name in the working folder; X again starts a new recording. Without the switch X does nothing. The ghost menu
	// lists the run with its player and map, and A on its row stores the run's folder as ghostFile.
	[Fact]
	public void DebugRecorderWritesTheRunAndTheGhostMenuListsIt() {
		string dir = Directory.CreateTempSubdirectory().FullName;
		try {
			string output = Level("1.5 button 1 2; 2 button 1 2; 2.5 quit", "--recorder-debug on", dir);
			Assert.Contains("startRecording\nstopRecording\nstartRecording\n", string.Join("\n", output.Split('\n').Where(l => l.EndsWith("Recording"))) + "\n");
			string folder = Directory.GetDirectories(Path.Combine(dir, "c:\\ropeHookPlaybacks\\")).Single();
			string[] files = Directory.GetFiles(folder).Select(Path.GetFileName).ToArray();
			Assert.Equal(2, files.Length);
			string player = Path.GetFileName(folder) + "-Rec-Race-TutorialAgain-player.txt";
			Assert.Matches(@"^\d\d_\d\d_\d\d__\d\d_\d\d_\d\d-", player);
			Assert.Contains(player, files);
			Assert.Contains(player.Replace("player", "hooks"), files);
			string[] run = File.ReadAllLines(Path.Combine(folder, player));
			Assert.Equal("0.2,0.6,1", run[0]);
			Assert.InRange(run.Length, 9, 12);
			Assert.True(float.Parse(run[^1].Split(',')[0], CultureInfo.InvariantCulture) < 1.5f);

			Assert.DoesNotContain("stopRecording", Level("1.5 button 1 2; 2 quit"));
			string prefs = Profile("loadMenu s GhostMenu");
			output = HostRun.Run("0.5 key Return; 1.5 key DownArrow; 1.7 show; 1.8 button 1 0; 2 quit", pads: 1, prefs: prefs, workDir: dir);
			string ghostFile = HostRun.Pref(prefs, "ghostFile");
			File.Delete(prefs);
			Assert.Contains("Loaded scene GhostMenu\n", output);
			string show = Shows(output)[0];
			Assert.Equal(new[] { "Rec" }, Lines(show, "TextMesh Name:"));
			Assert.Equal(new[] { "TutorialAgain" }, Lines(show, "TextMesh Map:"));
			Assert.Contains("MenuSelect Selection: GhostRow(Clone)", show);
			Assert.Equal(Path.Combine("c:\\ropeHookPlaybacks\\", Path.GetFileName(folder)), ghostFile);
		} finally {
			Directory.Delete(dir, true);
		}
	}

	// Without the runs' folder (no run saved yet) the ghost menu still opens and B goes back; a run's folder without
	// its player file keeps a blank row, and the other runs are listed.
	[Fact]
	public void GhostMenuOpensWithoutRunsAndListsRunsBesideAFolderWithoutItsFile() {
		string dir = Directory.CreateTempSubdirectory().FullName, prefs = Profile("loadMenu s GhostMenu");
		const string input = "0.5 key Return; 1.5 show; 1.7 button 1 1; 2 quit";
		try {
			Assert.Contains("Loaded scene MainMenu\n", HostRun.Run(input, pads: 1, prefs: prefs, workDir: dir));
			File.WriteAllText(prefs, "loadMenu\ts\tGhostMenu\n");
			string runs = Path.Combine(dir, "c:\\ropeHookPlaybacks\\"), run = Path.Combine(runs, "12_01_26__10_00_00");
			Directory.CreateDirectory(Path.Combine(runs, "empty"));
			Directory.CreateDirectory(run);
			File.WriteAllText(Path.Combine(run, "12_01_26__10_00_00-Ann-Race-StoryLevel1-player.txt"), "0.2,0.6,1\n");
			string output = HostRun.Run(input, pads: 1, prefs: prefs, workDir: dir);
			Assert.DoesNotContain("Exception", output);
			Assert.Contains("Ann", Lines(Shows(output)[0], "TextMesh Name:"));
			Assert.Contains("Loaded scene MainMenu\n", output);
		} finally {
			File.Delete(prefs);
			Directory.Delete(dir, true);
		}
	}
}

// The host's scenes in this process, one test at a time, from an empty profile and no pads; what a test leaves (also
// what is kept across loads) goes at its end.
[Collection("Engine")]
public class GhostEngineTests : System.IDisposable {
	public GhostEngineTests() {
		System.Environment.SetEnvironmentVariable("GAME_SERVER", null);
		System.Environment.SetEnvironmentVariable("PLAYER_PREFS", null);
		PlayerPrefs.Reload();
		Input.SetJoystickNames(new string[0]);
		InControl.InputManager.Setup();
		Scenes.Register();
		Engine.RegisterScene("Empty", () => { });
		Engine.Start("Empty");
	}

	public void Dispose() {
		foreach (Transform t in Object.FindObjectsOfType<Transform>())
			if (t && t.parent == null) Object.DestroyImmediate(t.gameObject);
		Player.localPlayers = null;
		GlobalPersistent.instance = null;
	}

	internal static void Run(float seconds) { for (int i = 0; i < seconds * 60; i++) Engine.Step(); }

	static Player Ghost() { return Object.FindObjectsOfType<Player>().FirstOrDefault(p => p.isGhostPlayer); }

	// A high-score run whose first frame is 0.5 s in: its ghost waits for it, replays from x 1 to 3 and leaves; a
	// restart from the pause panel after that brings it back to replay the run again.
	[Fact]
	public void HighScoreGhostWaitsForItsFirstFrameAndComesBackOnRestart() {
		Recording run = new Recording();
		for (int i = 0; i < 3; i++) run.playerFrames.Add(new PlayerFrame { t = 0.5f + 0.2f * i, x = 1 + i, rotation = Quaternion.identity });
		PlayerPrefs.SetInt("isSinglePlayer", 1);
		PlayerPrefs.SetInt("gameType", 3);
		Engine.Start("StoryLevel1");
		Object.FindObjectOfType<GlobalPersistent>().highScoreRecording = run;
		for (int i = 0; i < 300 && !Ghost(); i++) Engine.Step();
		Run(0.3f);
		Assert.True(Ghost());
		Run(0.35f);
		Assert.InRange(Ghost().transform.position.x, 1.1f, 2.9f);
		Run(1f);
		Assert.False(Ghost());
		Object.FindObjectOfType<GhostController>().restartHighScoreRecording();
		Run(0.1f);
		Assert.Equal(1f, Ghost().transform.position.x, 2);
	}

	// A playback trigger without a ghost player takes a player's entry, with nothing queued.
	[Fact]
	public void TriggerWithoutAGhostTakesAnEntry() {
		NPCTrigger trigger = new GameObject("Trigger").AddComponent<NPCTrigger>();
		trigger.player = new TextAsset { text = "0.2,0.6,1\n0,0,0,0,1,0,0,0,0,0,0,0,0\n" };
		trigger.hooks = new TextAsset();
		NPCController controller = new GameObject("NPCController").AddComponent<NPCController>();
		controller.onTriggerEnter(trigger);
		Assert.Empty(controller.ghostPlayerRecordingQueue);
	}

	// On a machine whose locale writes decimal commas, the recorder's colour and frame lines keep their values
	// apart, and read back as written.
	[Fact]
	public void RecorderWritesTheColourLineWithDotsUnderACommaLocale() {
		Player player = new GameObject("Rec").AddComponent<Player>();
		player.playerName = "Rec";
		player.playerColor = new Color(0.2f, 0.6f, 1f);
		GameRecorder recorder = new GameObject("PositionRecorder").AddComponent<GameRecorder>();
		recorder.recordings[player] = new Recording();
		string frame = "0.5,1.5,-2.25,0,1,0,0,0,0,0,0,0,0", hook = "0.5,1.5,-2.25,3,4,1";
		recorder.recordings[player].playerFrames.Add(new PlayerFrame(frame));
		recorder.recordings[player].hookFrames.Add(new HookFrame(hook));
		string dir = Directory.CreateTempSubdirectory().FullName, cwd = System.Environment.CurrentDirectory;
		CultureInfo culture = CultureInfo.CurrentCulture;
		try {
			System.Environment.CurrentDirectory = dir;
			CultureInfo.CurrentCulture = new CultureInfo("de-DE");
			Assert.Equal("0,2", 0.2f.ToString());
			recorder.writeRecordingsToDisk();
			Assert.Equal(frame, new PlayerFrame(frame).ToString());
			Assert.Equal(hook, new HookFrame(hook).ToString());
		} finally {
			CultureInfo.CurrentCulture = culture;
			System.Environment.CurrentDirectory = cwd;
		}
		string file = Directory.GetFiles(dir, "*-player.txt", SearchOption.AllDirectories).Single();
		Assert.Equal(new[] { "0.2,0.6,1", frame }, File.ReadAllLines(file));
		Assert.Equal(hook, File.ReadAllLines(file.Replace("-player.txt", "-hooks.txt")).Single());
		Directory.Delete(dir, true);
	}
}
