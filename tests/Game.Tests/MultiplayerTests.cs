using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using Xunit;

// A host process running beside the test; its output is gathered line by line.
sealed class Peer : IDisposable {
	readonly Process process;
	readonly List<string> lines = new List<string>();

	public Peer(string input, string server, int pads = 0, string prefs = null) {
		process = HostRun.Start(input, pads, server, prefs);
		process.OutputDataReceived += (sender, e) => { if (e.Data != null) lock (lines) lines.Add(e.Data); };
		process.BeginOutputReadLine();
	}

	// Waits until a line starting with the text has been printed.
	public void WaitFor(string text) {
		for (int i = 0; i < 600; i++) {
			lock (lines) if (lines.Any(l => l.StartsWith(text))) return;
			Thread.Sleep(50);
		}
		throw new TimeoutException("no \"" + text + "\" in:\n" + Output());
	}

	// The whole output, once the host has quit (the wait without a limit also waits for the last lines to be read).
	public string Output() {
		if (process.WaitForExit(60000)) process.WaitForExit();
		lock (lines) return string.Join("\n", lines);
	}

	public void Dispose() {
		if (!process.HasExited) process.Kill();
		process.Dispose();
	}
}

// The hosts listen on the game's one port, so the networked tests run one at a time.
[CollectionDefinition("Network", DisableParallelization = true)]
public class NetworkCollection { }

[Collection("Network")]
public class MultiplayerTests {
	// From the splash to the multiplayer menu; the options open on the first map (Points) at 2.5 s.
	internal const string ToMultiplayer = "0.5 key Return; 1 key DownArrow; 1.2 key Return; ";
	// On to Start with the options as they are, hosting from about 4.6 s.
	internal const string HostDefaults = ToMultiplayer + "2.5 key Return; 4 key DownArrow; 4.1 key DownArrow; 4.2 key DownArrow; 4.3 key DownArrow; 4.4 key Return; ";

	// Down arrows, n of them a twentieth of a second apart from the time given; the lobby item is 6 down, the campaign 7.
	internal static string Downs(float from, int n) {
		return string.Concat(Enumerable.Range(0, n).Select(i => (from + i * 0.05f).ToString("0.00", System.Globalization.CultureInfo.InvariantCulture) + " key DownArrow; "));
	}

	// From the options menu with the name typed (done by 3.5 s) to the lobby, loaded at 6.2 s.
	internal const string NamedGuestToLobby = "0.5 key Return; 1 key DownArrow; 1.1 key DownArrow; 1.2 key Return; 2.5 mouse 900 360; 2.6 click; " +
		"2.7 type Guest; 2.8 mouse 10 10; 2.9 key Escape; 3.5 key DownArrow; 3.6 key Return; ";

	// The text after "-- show at TIME" up to the next show.
	internal static string Shown(string output, string time) {
		Assert.Contains("-- show at " + time, output);
		string rest = output.Substring(output.IndexOf("-- show at " + time));
		int next = rest.IndexOf("-- show", 5);
		return next < 0 ? rest : rest.Substring(0, next);
	}

	// The x of each player of that name in a show.
	internal static float[] Xs(string shown, string name) {
		string prefix = "Player " + name + ": ";
		return shown.Split('\n').Where(l => l.StartsWith(prefix))
			.Select(l => float.Parse(l.Substring(prefix.Length).Split(' ')[0], System.Globalization.CultureInfo.InvariantCulture)).ToArray();
	}

	static void RegisterHost(GameServerProcess server, string guid, string comment) {
		using (HttpClient client = new HttpClient())
			client.PostAsync(server.Address + "/master/registerHost", new FormUrlEncodedContent(new Dictionary<string, string> {
				{ "gameType", "TwoHooks_Alpha" }, { "gameName", guid }, { "comment", comment }, { "guid", guid }, { "ip", "127.0.0.1" }, { "port", "1" }
			})).Result.EnsureSuccessStatusCode();
	}

	// A map, then the game name typed, fewer players, a higher goal and teams; Start saves them and hosts the map.
	[Fact]
	public void OptionsAreSavedAndStartHostsTheMap() {
		string prefs = Path.GetTempFileName();
		File.Delete(prefs);
		string output = HostRun.Run(ToMultiplayer + "2.5 key Return; 4 mouse 928 533; 4.1 click; 4.2 type  Arena; 4.3 key DownArrow; " +
			"4.4 key LeftArrow; 4.5 key DownArrow; 4.6 key RightArrow; 4.7 key RightArrow; 4.8 key DownArrow; 4.9 key RightArrow; " +
			"5 show; 5.1 key DownArrow; 5.2 key Return; 6 quit", prefs: prefs);
		Assert.Contains("TextMesh MapName: Climb", Shown(output, "5.00"));
		Assert.Contains("MenuSelect TeamSelection: Teams", Shown(output, "5.00"));
		Assert.Equal(new[] { "J. Doe's Game Arena", "3", "7", "1", "0", "Battle", "1" },
			new[] { "multiplayerGameName", "maxPlayers", "gameGoesUntil", "isTeam", "gameType", "selectedLevel", "hostMultiplayer" }.Select(k => HostRun.Pref(prefs, k)));
		Assert.Contains("Loaded scene Battle", output);
		Assert.Contains("Server initialized", output);
		File.Delete(prefs);
	}

	// In campaign mode a single-player map opens the options for a race (no goal row); Back returns without hosting.
	[Fact]
	public void CampaignPickOpensRaceOptionsAndBackDoesNotHost() {
		string prefs = Path.GetTempFileName();
		File.Delete(prefs);
		string output = HostRun.Run(ToMultiplayer + Downs(2.5f, 7) + "2.9 key Return; 4 key Return; 10.5 show; 10.6 key Escape; 11.5 quit", prefs: prefs);
		string options = Shown(output, "10.50");
		Assert.Contains("TextMesh MapName: StoryLevel1", options);
		Assert.DoesNotContain("TextMesh MenuItem3", options);
		Assert.Equal(new[] { "3", "StoryLevel1" }, new[] { HostRun.Pref(prefs, "gameType"), HostRun.Pref(prefs, "selectedLevel") });
		Assert.Equal("Loaded scene SinglePlayerMaps", output.Split('\n').Last(l => l.StartsWith("Loaded scene")).Trim());
		Assert.DoesNotContain("Server initialized", output);
		File.Delete(prefs);
	}

	// With two pads the host's server starts, registers under the comment map-type-goal-team-max-players-version,
	// spawns a player per pad and reports the hosted match with the host's red packed as RGBA bytes.
	[Fact]
	public void HostRegistersSpawnsAPlayerPerPadAndReportsTheMatch() {
		string prefs = Path.GetTempFileName();
		File.WriteAllText(prefs, "colorR\tf\t1\ncolorG\tf\t0\ncolorB\tf\t0\n");
		using (RecordingServer server = new RecordingServer()) {
			string output = HostRun.Run(HostDefaults + "6 show; 6.1 quit", pads: 2, server: server.Url, prefs: prefs);
			Assert.Contains(server.Requests, r => r.StartsWith("/services/hostMatch.php?") && r.Contains("hostColor=4278190335"));
			Assert.Contains("Server initialized", output);
			Assert.Equal(2, Xs(Shown(output, "6.00"), "J. Doe").Length);
			Assert.Contains(server.Requests, r => r.StartsWith("/master/registerHost?") && r.Contains("gameName=J. Doe's Game&comment=Battle-0-5-0-4-2-3"));
			Assert.Contains(server.Requests, r => r.StartsWith("/services/hostMatch.php?") && r.Contains("level=Battle"));
		}
		File.Delete(prefs);
	}

	// The lobby lists the open game (not the closed, full or other-version ones), Refresh lists a game hosted
	// since; picking it joins: the joiner's two players spawn on both peers, the host sees them move and re-registers.
	[Fact]
	public void LobbyListsOpenGamesRefreshesAndJoins() {
		using (GameServerProcess server = new GameServerProcess())
		using (Peer host = new Peer(HostDefaults + "9 show; 10 show; 11 show; 12 show; 13 show; 14 show; 14.5 quit", server.Address)) {
			host.WaitFor("Server initialized");
			RegisterHost(server, "closed", "Closed");
			RegisterHost(server, "full", "Battle-0-5-0-2-2-3");
			RegisterHost(server, "old", "Battle-0-5-0-4-1-2");
			using (Peer guest = new Peer(NamedGuestToLobby + Downs(5, 6) + "5.5 key Return; 7 wait 0.5; 7.1 show; 7.2 wait 1; 7.3 key UpArrow; " +
				"7.4 key Return; 7.5 wait 0.5; 7.6 show; 7.7 key Return; 8.5 axis 1 4 1; 10 show; 13 quit", server.Address, pads: 2)) {
				guest.WaitFor("-- show at 7.1");
				RegisterHost(server, "court", "RealTwoFootballs-4-9-1-6-1-3");
				string listed = Shown(guest.Output(), "7.1"), refreshed = Shown(guest.Output(), "7.6");
				foreach (string column in new[] { "Name: J. Doe's Game", "Map: Climb", "Type: 5 Points", "Team: No", "Players: 1/4" })
					Assert.Contains("TextMesh " + column, listed);
				Assert.Single(listed.Split('\n'), l => l.StartsWith("TextMesh Players: "));
				Assert.Contains("TextMesh Map: Left and Right", refreshed);
				// The host's player and the guest's two: "Guest" and its second player, named as the options left it.
				Assert.Equal(new[] { 1, 2 }, new[] { Xs(Shown(guest.Output(), "10.00"), "Guest").Length, Xs(Shown(guest.Output(), "10.00"), "J. Doe").Length });
				string output = host.Output();
				Assert.Contains("Battle-0-5-0-4-3-3", output);
				// The host's shows that list all three players: the guest's pad 1 player moved between the first and the last.
				List<string> seen = new[] { "9.00", "10.00", "11.00", "12.00", "13.00", "14.00" }.Select(t => Shown(output, t)).Where(x => x.Split("\nPlayer ").Length == 4).ToList();
				Assert.True(seen.Count >= 2);
				Assert.NotEqual(Xs(seen[0], "Guest")[0], Xs(seen[^1], "Guest")[0]);
			}
		}
	}

	// The lobby labels each listed game by what its goal counts: a Kills game by its kills.
	[Fact]
	public void LobbyLabelsAKillsGameByItsKills() {
		using (GameServerProcess server = new GameServerProcess()) {
			RegisterHost(server, "kills", "Cross-2-7-0-4-1-3");
			string output = HostRun.Run(ToMultiplayer + Downs(2.5f, 6) + "2.8 key Return; 4 wait 0.5; 4.1 show; 4.2 quit", server: server.Address);
			Assert.Contains("TextMesh Type: 7 Kills", Shown(output, "4.1"));
		}
	}

	// From the splash to the lobby, where the list is shown at 4.1 s; the first game is picked after holding the given seconds.
	static string PickAfter(float seconds) {
		return ToMultiplayer + Downs(2.5f, 6) + "2.8 key Return; " +
			"4 wait 0.5; 4.1 show; 4.2 wait " + seconds + "; 4.3 key Return; 5 show; 9.5 show; 10 quit";
	}

	// A game that started its countdown after the joiner listed it closes the joiner's connection; the joiner sees
	// the error and is back in the multiplayer menu.
	[Fact]
	public void StartedGameRefusesTheJoiner() {
		using (GameServerProcess server = new GameServerProcess())
		using (Peer host = new Peer(HostDefaults + "9 key Y; 14.5 quit", server.Address, pads: 2)) {
			host.WaitFor("Server initialized");
			using (Peer guest = new Peer(PickAfter(5), server.Address)) {
				string output = guest.Output();
				Assert.Contains("TextMesh Players: 2/4", Shown(output, "4.10"));
				Assert.Contains("GUIText ErrorText: Server disconnected", Shown(output, "5.00"));
				Assert.Contains("MenuSelect Selection: PointsMap", Shown(output, "9.50"));
			}
			Assert.Contains("game start", host.Output());
		}
	}

	// A guest who leaves is removed on the host and on the other guest.
	[Fact]
	public void GuestWhoLeavesIsRemovedOnEveryPeer() {
		using (GameServerProcess server = new GameServerProcess())
		using (Peer host = new Peer(HostDefaults + "30 quit", server.Address)) {
			host.WaitFor("Server initialized");
			using (Peer stay = new Peer(ToMultiplayer + Downs(2.5f, 6) + "2.8 key Return; 4 wait 0.5; 4.3 key Return; 6 wait 3; 6.1 show; " +
				"9 wait 5; 9.1 show; 10 quit", server.Address)) {
				stay.WaitFor("Connected to server");
				using (Peer leave = new Peer(PickAfter(0), server.Address)) leave.Output();
				string output = stay.Output();
				Assert.Equal(3, Shown(output, "6.1").Split("\nPlayer ").Length - 1);
				Assert.Equal(2, Shown(output, "9.1").Split("\nPlayer ").Length - 1);
				Assert.DoesNotContain("Exception", output);
			}
		}
	}

	// A guest whose frames stall for 2 s of real time, then hooks the ceiling and swings up to it, is followed on the
	// host: the host's last sight of him is where he hangs.
	[Fact]
	public void GuestIsFollowedAfterAStall() {
		string prefs = Path.GetTempFileName();
		File.WriteAllText(prefs, "playerName\ts\tGuest\n");
		using (GameServerProcess server = new GameServerProcess())
		using (Peer host = new Peer(HostDefaults + string.Concat(Enumerable.Range(9, 14).Select(t => t + " show; ")) + "24 quit", server.Address)) {
			host.WaitFor("Server initialized");
			using (Peer guest = new Peer(ToMultiplayer + Downs(2.5f, 6) + "2.8 key Return; 4 wait 0.5; 4.3 key Return; 7 wait 2; " +
				"7.1 axis 1 4 -1; 7.1 axis 1 5 1; 7.2 hold Joystick1Button5; 16 show; 16.1 quit", server.Address, 1, prefs)) {
				float hangs = Xs(Shown(guest.Output(), "16.0"), "Guest")[0];
				string seen = host.Output().Split("-- show").Last(s => s.Contains("Player Guest"));
				Assert.InRange(Xs(seen, "Guest")[0], hangs - 1, hangs + 1);
			}
		}
		File.Delete(prefs);
	}

	// A game that filled up after the joiner listed it refuses the connection: "Game is full", then the menu.
	[Fact]
	public void FullGameRefusesTheJoiner() {
		string twoPlayers = ToMultiplayer + "2.5 key Return; 4 key DownArrow; 4.1 key LeftArrow; 4.2 key LeftArrow; 4.3 key DownArrow; " +
			"4.4 key DownArrow; 4.5 key DownArrow; 4.6 key Return; 14 quit";
		using (GameServerProcess server = new GameServerProcess())
		using (Peer host = new Peer(twoPlayers, server.Address)) {
			host.WaitFor("Server initialized");
			using (Peer late = new Peer(PickAfter(5), server.Address)) {
				late.WaitFor("-- show at 4.1");
				using (Peer first = new Peer(PickAfter(0), server.Address)) {
					first.WaitFor("Connected to server");
					string output = late.Output();
					Assert.Contains("TextMesh Players: 1/2", Shown(output, "4.10"));
					Assert.Contains("GUIText ErrorText: Game is full", Shown(output, "5.00"));
					Assert.Contains("MenuSelect Selection: PointsMap", Shown(output, "9.50"));
				}
			}
		}
	}
}

[Collection("Network")]
public class MatchTests {
	// Hosts a DynamicPoints game on the pit arena (Cross) with the options as they are (goal 5, no teams).
	const string HostDynamic = MultiplayerTests.ToMultiplayer + "2.5 key DownArrow; 2.6 key DownArrow; 2.7 key DownArrow; 2.8 key Return; " +
		"4 key DownArrow; 4.1 key DownArrow; 4.2 key DownArrow; 4.3 key DownArrow; 4.4 key Return; ";

	// Pad 1's player, from the right ledge at Go (G): hooks the far wall a little high (right stick), drops to the floor,
	// anchors there, then fires the other hook (left stick) along the floor at the player standing on the right ledge and
	// lets go over the pit.
	internal static string PullIntoThePit(float g) {
		string[] steps = { "0.1 axis 1 4 -1", "0.1 axis 1 5 0.1", "0.2 hold Joystick1Button5", "2.2 release Joystick1Button5", "2.2 axis 1 5 0",
			"3.8 hold Joystick1Button5", "4 axis 1 1 1", "4.1 hold Joystick1Button4", "5.5 release Joystick1Button4" };
		return string.Join("", steps.Select(s => (g + float.Parse(s.Split(' ')[0], System.Globalization.CultureInfo.InvariantCulture)).ToString(System.Globalization.CultureInfo.InvariantCulture) + s.Substring(s.IndexOf(' ')) + "; "));
	}

	// A guest joins, the host starts with Y, the countdown runs on both; the host pulls the guest into the pit: the
	// kill counts on both peers and ends the match; the end menu names the winner and the loser, the stats list both,
	// the results are posted; the guest leaves from the end menu and is removed at the host.
	[Fact]
	public void KillByPullIntoThePitEndsTheMatchOnBothPeers() {
		using (GameServerProcess server = new GameServerProcess())
		using (Peer host = new Peer(HostDynamic + "10 key Y; 12 show; " + PullIntoThePit(15) + "21.5 hold Joystick1Button6; 21.6 show; " +
			"21.7 release Joystick1Button6; 23 show; 27 show; 27.5 quit", server.Address, pads: 1)) {
			host.WaitFor("Server initialized");
			using (Peer guest = new Peer(MultiplayerTests.NamedGuestToLobby + MultiplayerTests.Downs(5, 6) + "5.5 key Return; 7 wait 0.5; " +
				"7.1 key Return; 24 show; 24.5 quit", server.Address, pads: 1)) {
				string g = guest.Output(), h = host.Output();
				Assert.Contains("GUIText TitleText: Game Starting", MultiplayerTests.Shown(h, "12.00"));
				Assert.Contains("game start", g);
				string select = MultiplayerTests.Shown(h, "21.6"), won = MultiplayerTests.Shown(h, "23.0"), lost = MultiplayerTests.Shown(g, "24.0");
				foreach (string line in new[] { "TextMesh AboveHeadText(Clone): YEAH!", "GUIText KDSLabel: K / D / A", "GUIText Kills: 1" })
					Assert.Contains(line, select);
				foreach (string line in new[] { "TextMesh EndTitle: You Win!", "Winner!", "GUIText Text: 10", "GUIText Text: -5",
					"TextMesh Name: J. Doe\nTextMesh Points: \nTextMesh Kills: 1\nTextMesh Deaths: 0", "TextMesh Name: Guest\nTextMesh Points: \nTextMesh Kills: 0\nTextMesh Deaths: 1" })
					Assert.Contains(line, won);
				foreach (string line in new[] { "TextMesh EndTitle: You Lose!", "Loser!", "GUIText Text: 10", "GUIText Text: -5", "TextMesh Name: Guest" })
					Assert.Contains(line, lost);
				Assert.Contains("End of game data sent", h);
				Assert.Equal(2, server.Rows("getRecentMatches", "level=Cross&count=20").Length);
				Assert.Contains("Player J. Doe", MultiplayerTests.Shown(h, "27.0"));
				Assert.DoesNotContain("Player Guest", MultiplayerTests.Shown(h, "27.0"));
			}
		}
	}

	// With two pads, pad 2 names its player and picks red in the in-game options; after quitting the map and hosting
	// again the two local players carry their own names and colours, and each moves by its own pad in the match.
	[Fact]
	public void TwoPadsPlayTwoLocalPlayersWithTheirOwnNamesAndColours() {
		string prefs = Path.GetTempFileName();
		File.Delete(prefs);
		string options = "5.5 button 2 7; 6 button 2 0; 6.5 mouse 900 360; 6.6 click; " + string.Concat(Enumerable.Range(0, 6).Select(i => (6.7 + i * 0.05).ToString("0.00", System.Globalization.CultureInfo.InvariantCulture) + " key Backspace; ")) +
			"7 type Pad Two; 7.1 key DownArrow; " + string.Concat(Enumerable.Range(0, 6).Select(i => (7.2 + i * 0.1).ToString("0.0", System.Globalization.CultureInfo.InvariantCulture) + " key RightArrow; ")) +
			"8 button 2 1; 8.8 mouse 10 10; 9 key DownArrow; 9.2 key Return; ";
		string again = "11 key DownArrow; 11.05 key DownArrow; 11.1 key DownArrow; 11.2 key Return; 12.5 key DownArrow; 12.6 key DownArrow; " +
			"12.7 key DownArrow; 12.8 key DownArrow; 12.9 key Return; 14 show; 14.5 key Y; 19.6 axis 1 4 -1; 19.6 axis 2 4 1; " +
			"19.7 hold Joystick1Button5; 19.7 hold Joystick2Button5; 21.5 show; 22 quit";
		string output = HostRun.Run(HostDynamic + options + again, pads: 2, prefs: prefs);
		string spawned = MultiplayerTests.Shown(output, "14.00"), moved = MultiplayerTests.Shown(output, "21.5");
		Assert.Contains("Colour Pad Two: 1.00 0.00 0.00", spawned);
		Assert.Single(MultiplayerTests.Xs(spawned, "J. Doe"));
		Assert.Contains("game start", output);
		Assert.True(MultiplayerTests.Xs(moved, "J. Doe")[0] < 0f);
		Assert.True(MultiplayerTests.Xs(moved, "Pad Two")[0] > 10f);
		File.Delete(prefs);
	}
}
