using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Xunit;

public class SinglePlayerTests {
	// Splash, main menu, single player: the maps are up at about 2.2 s; Return at 2.5 starts the first map.
	internal const string ToMaps = "0.5 key Return; 1.5 key Return; ";

	// A run through a story level loaded at `at` s: a hook far up and right, then one lower right past the spikes into
	// the goal at about 4.2 s; the mouse then goes low left, where the free arms hold the next spawn nearly still and no menu item lies.
	internal static string Race(float at) {
		string T(float dt) { return (at + dt).ToString("0.00", CultureInfo.InvariantCulture); }
		return T(0.3f) + " mouse 1280 600; " + T(0.4f) + " hold Mouse0; " + T(2.6f) + " release Mouse0; " + T(2.6f) + " mouse 1280 400; " +
			T(2.7f) + " hold Mouse0; " + T(4.4f) + " release Mouse0; " + T(4.5f) + " mouse 400 250; ";
	}

	// A saved profile: "key type value" each (i, f or s).
	internal static string Profile(params string[] entries) {
		string file = Path.GetTempFileName();
		File.WriteAllLines(file, entries.Select(e => string.Join("\t", e.Split(' '))));
		return file;
	}

	// The blocks that each `show` printed, in order.
	internal static string[] Shows(string output) { return output.Split("-- show at ").Skip(1).ToArray(); }

	internal static string[] Lines(string block, string prefix) {
		return block.Split('\n').Where(l => l.StartsWith(prefix)).Select(l => l.Substring(prefix.Length).Trim()).ToArray();
	}

	static string[] Maps(string block) {
		return Lines(block, "TextMesh Level").Select(l => "Level" + l.Substring(0, l.IndexOf(':'))).ToArray();
	}

	// The rows listed (rank, name, time) with [bold] where the row is marked.
	internal static string[] Rows(string block) {
		string[] ranks = Lines(block, "TextMesh Rank:"), names = Lines(block, "TextMesh Name:");
		return ranks.Select((r, i) => r.Replace(" [bold]", "") + " " + names[i]).ToArray();
	}

	// A fresh profile shows only map 1; its first start waits 5 s on the controls hint; finishing it opens map 2,
	// finishing map 2 (Continue) opens map 4; from the maps again, a start no longer waits.
	[Fact]
	public void FinishedMapsUnlockTheNextAndTheHintShowsOnce() {
		string prefs = Profile();
		string output = HostRun.Run(ToMaps + "2.4 show; 2.5 key Return; 7.5 show; " + Race(8.2f) + "13 key Return; " + Race(13f) +
			"17.6 key DownArrow; 17.7 key DownArrow; 17.8 key Return; 18.8 show; 19 key Return; 19.9 show; 20 quit", prefs: prefs);
		string[] shows = Shows(output);
		Assert.Equal(new[] { "Level1" }, Maps(shows[0]));
		Assert.Equal(new[] { "Level1" }, Maps(shows[1]));
		Assert.Equal(new[] { "Level1", "Level2", "Level4" }, Maps(shows[2]));
		Assert.Contains("Loaded scene StoryLevel2", output);
		Assert.Contains("Loaded scene StoryLevel1", shows[2]);
		Assert.Equal("1", HostRun.Pref(prefs, "levelCompleted_StoryLevel2"));
		File.Delete(prefs);
	}

	// The maps open by completed maps and by the best stars of maps 1, 2 and 4 (8 open the bonus map).
	[Theory]
	[InlineData("levelCompleted_StoryLevel2", "Level1 Level4", "Get 8|more stars")]
	[InlineData("levelCompleted_StoryLevel1 levelCompleted_StoryLevel2 3 3 1", "Level1 Level2 Level4", "Get 1|more star")]
	[InlineData("levelCompleted_StoryLevel1 levelCompleted_StoryLevel2 3 3 2", "Level1 Level2 Level4 Level5", "Bonus|Levels")]
	public void MapsOpenByCompletionAndStars(string saved, string maps, string starsLabel) {
		List<string> profile = saved.Split(' ').Where(w => w.StartsWith("level")).Select(w => w + " i 1").ToList();
		string[] stars = saved.Split(' ').Where(w => char.IsDigit(w[0])).ToArray();
		for (int i = 0; i < stars.Length; i++) profile.Add("topNumStars_StoryLevel" + new[] { 1, 2, 4 }[i] + " i " + stars[i]);
		string prefs = Profile(profile.ToArray());
		string shown = Shows(HostRun.Run(ToMaps + "2.5 show", prefs: prefs))[0];
		Assert.Equal(maps.Split(' '), Maps(shown));
		Assert.Equal(starsLabel, Lines(shown, "TextMesh GetStarsUnlock:")[0] + "|" + Lines(shown, "TextMesh GetStarsUnlock2:")[0]);
		Assert.Equal(stars.Length > 0 ? 3 : 0, Lines(shown, "TextMesh Map1Star").Length);
		File.Delete(prefs);
	}

	// Holding B, R and A on the maps writes the unlock keys; back and in again, every map is open.
	[Fact]
	public void HoldingBRAUnlocksEveryMap() {
		string prefs = Profile();
		string output = HostRun.Run(ToMaps + "2.5 hold B; 2.5 hold R; 2.5 hold A; 2.7 release B; 2.7 release R; 2.7 release A; " +
			"2.8 key Escape; 3.5 key Return; 4.5 show", prefs: prefs);
		Assert.Equal(new[] { "Level1", "Level2", "Level4", "Level5" }, Maps(Shows(output)[0]));
		foreach (string level in new[] { "StoryLevel1", "StoryLevel2", "StoryLevel4" }) {
			Assert.Equal("1", HostRun.Pref(prefs, "levelCompleted_" + level));
			Assert.Equal("3", HostRun.Pref(prefs, "topNumStars_" + level));
		}
		File.Delete(prefs);
	}

	// On the race maps (the hard maps) a second pad hides map 1 behind its notice and opens and selects map 2.
	[Theory]
	[InlineData(1, "Level1", false)]
	[InlineData(2, "Level2", true)]
	public void SecondPadHidesTheFirstRaceMap(int pads, string map, bool notice) {
		string down = string.Concat(Enumerable.Range(0, 8).Select(i => (2.6 + i * 0.1).ToString("0.00", CultureInfo.InvariantCulture) + " key DownArrow; "));
		string shown = Shows(HostRun.Run("0.5 key Return; 1 key DownArrow; 1.5 key Return; " + down + "3.6 key Return; 4.6 show", pads: pads))[0];
		Assert.Equal(new[] { map }, Maps(shown));
		Assert.Contains("MenuSelect Selection: " + map, shown);
		Assert.Equal(notice, shown.Contains("TextMesh MultiplePeopleCannotPlayThisMap: One player only"));
	}

	// The map started is the one activated, even when the mouse moves the selection during the controls hint.
	[Fact]
	public void HoverDuringTheHintKeepsTheStartedMap() {
		string prefs = Profile("levelCompleted_StoryLevel1 i 1");
		string output = HostRun.Run(ToMaps + "2.5 key Return; 3 mouse 496 432; 3.5 show; 8.5 quit", prefs: prefs);
		Assert.Contains("MenuSelect Selection: Level2", Shows(output)[0]);
		Assert.Contains("Loaded scene StoryLevel1", output);
		Assert.Equal("StoryLevel1", HostRun.Pref(prefs, "selectedLevel"));
		File.Delete(prefs);
	}

	// The goal opens the end menu with the run's time, the best time, "New Fastest Time!" and three stars; progress
	// is saved. Retry replays the level; a slower run earns two stars and no record, keeps the best time and the top
	// star count; Main menu leaves.
	[Fact]
	public void EndMenuShowsTimeAndStarsAndItsItemsLeadOn() {
		string prefs = Profile("firstTimePlayingStoryMode i 1");
		string output = HostRun.Run(ToMaps + "2.5 key Return; " + Race(3.2f) + "9.5 show; 9.6 key DownArrow; 9.8 key Return; " + Race(15.8f) +
			"22.5 show; 22.6 key DownArrow; 22.7 key DownArrow; 22.8 key DownArrow; 23 key Return; 24 show; 24.1 quit", prefs: prefs);
		string[] shows = Shows(output);
		string best = Lines(shows[0], "GUIText BestTimeText:")[0];
		Assert.Matches(@"^0:04\.\d\d$", best);
		Assert.Equal(new[] { best }, Lines(shows[0], "TextMesh FinalTime:"));
		Assert.Equal(new[] { "New Fastest Time!" }, Lines(shows[0], "TextMesh LevelComplete:"));
		Assert.Equal(new[] { "Star1", "Star2", "Star3" }, Lines(shows[0], "TextMesh Star").Select(s => "Star" + s[0]));
		Assert.DoesNotContain("TimeToBeatStatic", shows[0]);
		Assert.Equal(new[] { "Continue", "Retry", "Level Select", "Main Menu" }, Lines(shows[0], "TextMesh MenuItem").Select(l => l.Substring(3)));

		Assert.Equal(2, output.Split("Loaded scene StoryLevel1").Length - 1);
		Assert.Matches(@"^0:1\d\.\d\d$", Lines(shows[1], "TextMesh FinalTime:")[0]);
		Assert.Equal(new[] { best }, Lines(shows[1], "GUIText BestTimeText:"));
		Assert.Equal(new[] { "Level Complete!" }, Lines(shows[1], "TextMesh LevelComplete:"));
		Assert.Equal(new[] { "Star2", "Star3" }, Lines(shows[1], "TextMesh Star").Select(s => "Star" + s[0]));
		Assert.Contains("TextMesh TimeToBeatStatic", shows[1]);
		Assert.Equal(new[] { "2", "3", "1" }, new[] { "numStars_", "topNumStars_", "levelCompleted_" }.Select(k => HostRun.Pref(prefs, k + "StoryLevel1")));
		Assert.Contains("MenuSelect Selection: SinglePlayerItem", shows[2]);
		File.Delete(prefs);
	}

	// A run slower than the level's third time earns no star, whatever an earlier run earned; the top count stays.
	[Fact]
	public void RunSlowerThanEveryTimeEarnsNoStars() {
		string prefs = Profile("firstTimePlayingStoryMode i 1", "numStars_StoryLevel1 i 1", "topNumStars_StoryLevel1 i 3");
		string output = HostRun.Run(ToMaps + "2.5 key Return; " + Race(20.2f) + "26.5 show; 26.6 quit", prefs: prefs);
		string block = Shows(output)[0];
		Assert.Matches(@"^0:2\d\.\d\d$", Lines(block, "TextMesh FinalTime:")[0]);
		Assert.Empty(Lines(block, "TextMesh Star"));
		Assert.Equal("3", HostRun.Pref(prefs, "topNumStars_StoryLevel1"));
		File.Delete(prefs);
	}

	// A run enters the top-100 table in time order under the player's name; the end menu lists the nine rows
	// around it, marking the run; the HighScore screen (by Y on the maps, and by its button) lists the top ten,
	// marking every row under the player's name.
	[Fact]
	public void RunEntersTheTableAndTheHighScoreScreensListIt() {
		string[] names = { "Alice", "Bob", "Cy", "Dee", "Eve", "Fay", "Gus", "Hal", "Ida", "Jo", "Kim", "Lu" };
		float[] times = { 1f, 2f, 2.5f, 3f, 3.5f, 6f, 7f, 8f, 9f, 10f, 11f, 12f };
		string prefs = Profile(new[] { "firstTimePlayingStoryMode i 1", "playerName s Alice" }.Concat(names.SelectMany((n, i) =>
			new[] { "highScore" + i + "StoryLevel1 f " + times[i].ToString(CultureInfo.InvariantCulture), "highScoreName" + i + "StoryLevel1 s " + n })).ToArray());
		string output = HostRun.Run(ToMaps + "2.5 key Return; " + Race(3.2f) + "8 show; 8.1 key DownArrow; 8.2 key DownArrow; 8.3 key Return; " +
			"9.5 key Y; 10.5 show; 10.6 key Escape; 11.5 mouse 208 216; 11.6 click; 12.5 show; 12.6 quit", prefs: prefs);
		string[] shows = Shows(output);
		Assert.Equal(new[] { "Alice", "Bob", "Cy", "Dee", "Eve", "Alice", "Fay" }, Enumerable.Range(0, 7).Select(i => HostRun.Pref(prefs, "highScoreName" + i + "StoryLevel1")));
		float run = float.Parse(HostRun.Pref(prefs, "highScore5StoryLevel1"), CultureInfo.InvariantCulture);
		Assert.InRange(run, 3.5f, 6f);
		Assert.Equal("12", HostRun.Pref(prefs, "highScore12StoryLevel1"));

		Assert.Equal(new[] { "#2 Bob", "#3 Cy", "#4 Dee", "#5 Eve", "#6 Alice [bold]", "#7 Fay", "#8 Gus", "#9 Hal", "#10 Ida" }, Rows(shows[0]));
		string[] top = names.Take(5).Append("Alice").Concat(names.Skip(5).Take(4)).Select((n, i) => "#" + (i + 1) + " " + n + (n == "Alice" ? " [bold]" : "")).ToArray();
		Assert.Equal(top, Rows(shows[1]));
		Assert.Equal(top, Rows(shows[2]));
		File.Delete(prefs);
	}

	// A run that ties the best time goes in below it under its own name, and its end menu marks it.
	[Fact]
	public void TyingRunGoesInBelowTheEqualTime() {
		string prefs = Profile("isSinglePlayer i 1", "gameType i 3", "playerName s Ann");
		HostRun.Run(Race(0f) + "5 quit", prefs: prefs, extraArgs: "--scene StoryLevel1");
		File.AppendAllText(prefs, "playerName\ts\tBob\n");
		string output = HostRun.Run(Race(0f) + "5 show", prefs: prefs, extraArgs: "--scene StoryLevel1");
		File.Delete(prefs);
		Assert.Equal(new[] { "#1 Ann", "#2 Bob [bold]" }, Rows(Shows(output)[0]));
	}

	// The bonus map (the boss level) is entered without choosing a level (the last chosen is map 1); its end menu still
	// lists the run's rows, and Retry replays it.
	[Fact]
	public void BossLevelRunIsListedAtTheEndAndRetried() {
		string prefs = Profile("firstTimePlayingStoryMode i 1", "selectedLevel s StoryLevel1", "levelCompleted_StoryLevel1 i 1", "levelCompleted_StoryLevel2 i 1",
			"topNumStars_StoryLevel1 i 3", "topNumStars_StoryLevel2 i 3", "topNumStars_StoryLevel4 i 2");
		// The pad aims up and right (the mouse's aim would move with the camera's shake) and the trigger hooks seven times.
		string hooks = string.Join("; ", Enumerable.Range(0, 7).Select(i => (3.4 + 1.1 * i).ToString(CultureInfo.InvariantCulture) + " axis 1 9 1; " +
			(4.4 + 1.1 * i).ToString(CultureInfo.InvariantCulture) + " axis 1 9 0"));
		string output = HostRun.Run("0.5 key Return; 1 key Return; 2 key RightArrow; 2.2 key RightArrow; 2.4 key RightArrow; 2.6 key Return; " +
			"3.3 axis 1 1 0.855; 3.3 axis 1 2 0.519; " + hooks + "; 12 show; 12.5 key Return; 12.6 quit", 1, prefs: prefs);
		string block = Shows(output)[0];
		Assert.Equal(new[] { "You win!!!" }, Lines(block, "TextMesh EndTitle:"));
		Assert.Equal(new[] { "#1 J. Doe [bold]" }, Rows(block));
		Assert.Contains("Loaded scene BossLevel", block);
		File.Delete(prefs);
	}

	static float ArmRise(string block) {
		string[] player = Lines(block, "Player J. Doe:")[0].Split(' '), arm = Lines(block, "Arms J. Doe:")[0].Split(' ');
		return float.Parse(arm[1].TrimEnd(','), CultureInfo.InvariantCulture) - float.Parse(player[1], CultureInfo.InvariantCulture);
	}

	// The menu player: its arms turn toward the selected item (up to the top item, level with a low one), and
	// activating an item fires both hooks.
	[Fact]
	public void MenuPlayerAimsAtTheSelectedItemAndShootsOnActivation() {
		string[] shows = Shows(HostRun.Run("0.5 key Return; 1.2 show; 1.3 key DownArrow; 1.4 key DownArrow; 1.5 key DownArrow; 2.2 show; 2.3 key Return; 2.32 show; 2.4 quit"));
		Assert.True(ArmRise(shows[0]) > ArmRise(shows[1]) + 0.3f);
		Assert.Contains("Hooks J. Doe: red ready, blue ready", shows[1]);
		Assert.Contains("Hooks J. Doe: red shooting, blue shooting", shows[2]);
	}
}
