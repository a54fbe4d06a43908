using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// The scoring rules of GameController per game type, on a game hosted in the test process: the pit arena with three
// pads, so three local players (teams: the first and third on team 1, the second on team 0), and the match started; a
// few cases play it on this machine alone, with no server.
[Collection("Network")]
public class ScoringRulesTests : IDisposable {
	static bool registered;

	// The game's port is free again for the tests that host in their own processes, and the objects kept across loads
	// are gone for the next test in this process.
	public void Dispose() {
		Network.Disconnect();
		foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>())
			if (t && t.parent == null) UnityEngine.Object.DestroyImmediate(t.gameObject);
	}

	// local: a game on this machine alone, as single player starts one (a player a pad, no server).
	static GameController Host(GameType type, bool teams, int goal = 5, bool local = false) {
		Environment.SetEnvironmentVariable("GAME_SERVER", null);
		Environment.SetEnvironmentVariable("PLAYER_PREFS", null);
		if (!registered) {
			registered = true;
			Input.SetJoystickNames(new[] { "Pad 1", "Pad 2", "Pad 3" });
			Scenes.Register();
		}
		PlayerPrefs.SetInt("gameType", (int)type);
		PlayerPrefs.SetInt("isTeam", teams ? 1 : 0);
		PlayerPrefs.SetInt("gameGoesUntil", goal);
		PlayerPrefs.SetInt("maxPlayers", 4);
		PlayerPrefs.SetInt("hostMultiplayer", 1);
		PlayerPrefs.DeleteKey("joinMultiplayer");
		if (local) PlayerPrefs.SetInt("isSinglePlayer", 1); else PlayerPrefs.DeleteKey("isSinglePlayer");
		Application.LoadLevel("Cross");
		Engine.Step();
		for (int i = 0; i < 300 && (GameController.instance == null || GameController.instance.players.Count < 3); i++) Engine.Step();
		Assert.Equal(3, GameController.instance.players.Count);
		return GameController.instance;
	}

	static string Text(GameController gc, Player p, string column = "Text") {
		return gc.scoreBoard.playerStats[p.slot].transform.FindChild(column).GetComponent<GUIText>().text;
	}

	// Points and Basketball: goals before the start do not end the match; after it each goal counts for the player (and
	// the team), and the match ends when the player (or the team, adding its players' goals) reaches the goal.
	[Theory]
	[InlineData(GameType.Points, false)]
	[InlineData(GameType.Points, true)]
	[InlineData(GameType.Basketball, false)]
	[InlineData(GameType.Basketball, true)]
	public void GoalsCountAndEndTheMatchAtTheGoal(GameType type, bool teams) {
		GameController gc = Host(type, teams);
		Player a = gc.players[0], other = gc.players[1], mate = gc.players[2];
		for (int i = 0; i < 5; i++) gc.playerScored(a);
		Assert.False(gc.gameOver);
		gc.startGame();
		for (int i = 0; i < 3; i++) gc.playerScored(a);
		gc.playerScored(mate);
		Assert.Equal(new[] { "3", "1" }, new[] { Text(gc, a), Text(gc, mate) });
		Assert.False(gc.gameOver);
		if (teams) {
			Assert.Equal("4", gc.scoreBoard.teamScores[a.team].text);
			gc.playerScored(mate);
		} else {
			gc.playerScored(a);
			gc.playerScored(mate);
			Assert.False(gc.gameOver);
			gc.playerScored(a);
		}
		Assert.True(gc.gameOver);
		Assert.Equal(teams ? mate : a, gc.winnerPlayer);
		Assert.Equal(new[] { "Winner!", "Loser!", teams ? "Winner!" : "Loser!" }, new[] { a.winText.text, other.winText.text, mate.winText.text });
	}

	// A goal's "Scored!" text follows the player who scored.
	[Fact]
	public void ScoredTextFollowsTheScorer() {
		GameController gc = Host(GameType.Points, false);
		gc.startGame();
		for (int i = 0; i < 60; i++) Engine.Step();
		Player first = Player.localPlayers[0], scorer = gc.players.First(p => p != first);
		scorer.transform.position = first.transform.position + Vector3.right * 3f;
		gc.playerScored(scorer);
		for (int i = 0; i < 3; i++) Engine.Step();
		Vector3 above = scorer.transform.position + Vector3.up * 2.5f;
		Assert.True(scorer.scoredText.gameObject.activeSelf);
		Assert.InRange(((Vector2)(scorer.scoredText.transform.position - above)).magnitude, 0f, 0.3f);
	}

	// At the end of a match each player's report and recording go up on their own: one player a request.
	[Fact]
	public void EachUploadAtTheEndCarriesOnePlayer() {
		GameController gc = Host(GameType.Race, false);
		using (RecordingServer server = new RecordingServer()) {
			Environment.SetEnvironmentVariable("GAME_SERVER", server.Url);
			gc.startGame();
			for (int i = 0; i < 30; i++) Engine.Step();
			gc.playerScored(gc.players[0]);
			Func<string, string[]> sent = path => { lock (server.Requests) return server.Requests.Where(r => r.StartsWith("/services/" + path)).ToArray(); };
			for (int i = 0; i < 2000 && sent("storeGameRecording").Length < 3; i++) { Engine.Step(); System.Threading.Thread.Sleep(2); }
			Environment.SetEnvironmentVariable("GAME_SERVER", null);
			Assert.Equal(new[] { 1, 1, 1 }, sent("endMatch").Select(r => r.Split("winner_id=").Length - 1));
			Assert.Equal(new[] { 1, 1, 1 }, sent("storeGameRecording").Select(r => r.Split("filename=").Length - 1));
		}
	}

	// A race won by another player: the time goes into the local table and up to the server under the winner's name,
	// and only the winner's leave report carries it.
	[Fact]
	public void RaceTimeGoesUnderTheWinnersName() {
		GameController gc = Host(GameType.Race, false);
		string[] names = { "Ann", "Bob", "Cy" };
		for (int i = 0; i < 3; i++) gc.players[i].playerName = names[i];
		using (RecordingServer server = new RecordingServer()) {
			Environment.SetEnvironmentVariable("GAME_SERVER", server.Url);
			gc.startGame();
			for (int i = 0; i < 30; i++) Engine.Step();
			gc.playerScored(gc.players[1]);
			Func<string[]> sent = () => { lock (server.Requests) return server.Requests.Where(r => r.StartsWith("/services/leaveMatch")).ToArray(); };
			for (int i = 0; i < 2000 && sent().Length < 3; i++) { Engine.Step(); System.Threading.Thread.Sleep(2); }
			Environment.SetEnvironmentVariable("GAME_SERVER", null);
			Assert.Equal("Bob", PlayerPrefs.GetString("highScoreName" + gc.localPlayerRank + "Cross"));
			Assert.Equal(3, sent().Length);
			Assert.Equal(new[] { "Bob" }, names.Where(n => sent().Any(r => r.Contains("name=" + n + "&") && !r.EndsWith("raceTime=0"))));
		}
	}

	// In a game on this machine alone, with no network to send to: a player who dies just before the countdown's respawn
	// lets go of the hooks on it and is respawned by the countdown.
	[Fact]
	public void LocalGameReleasesHooksAndRespawnsAtTheCountdown() {
		GameController gc = Host(GameType.Kills, false, local: true);
		Player a = gc.players[0], hooker = gc.players[1];
		typeof(GameController).GetMethod("startGameRPC", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(gc, new object[] { false });
		for (int i = 0; i < 60; i++) Engine.Step();
		typeof(Hook).GetMethod("attachToPlayer", BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(Player) }, null)
			.Invoke(hooker.hookScriptRed, new object[] { a });
		a.death(0.5f, null, Vector3.zero);
		Assert.False(hooker.hookScriptRed.isAttachedToPlayer);
		for (int i = 0; i < 70; i++) Engine.Step();
		Assert.InRange(a.transform.position.x, -100f, 100f);
	}

	// Local players initialised one after another in the menu scene each keep their slot.
	[Fact]
	public void MenuPlayersInitialisedInTurnKeepTheirSlots() {
		Host(GameType.Points, false, local: true);
		Application.LoadLevel("MenuTemplate");
		Engine.Step();
		Player first = Player.localPlayers[0];
		Player second = ((GameObject)UnityEngine.Object.Instantiate(Resources.Load("Player"))).GetComponent<Player>();
		second.init(Network.player, NetworkViewID.unassigned, Color.red, NetworkViewID.unassigned, NetworkViewID.unassigned,
			NetworkViewID.unassigned, NetworkViewID.unassigned, NetworkViewID.unassigned, NetworkViewID.unassigned, NetworkViewID.unassigned, 1);
		Assert.Equal(new[] { first, second }, Player.localPlayers.Take(2));
	}

	// Race: the first goal after the start ends the match with that player as the winner; a later goal leaves it.
	[Fact]
	public void RaceEndsAtTheFirstGoalAfterTheStart() {
		GameController gc = Host(GameType.Race, false);
		gc.playerScored(gc.players[0]);
		Assert.False(gc.gameOver);
		gc.startGame();
		gc.playerScored(gc.players[1]);
		Assert.True(gc.gameOver);
		Assert.Equal(gc.players[1], gc.winnerPlayer);
		gc.playerScored(gc.players[0]);
		Assert.Equal(gc.players[1], gc.winnerPlayer);
	}

	// Kills: each kill counts for the killer (and the killer's team) with a streak text, each death for the dead; the
	// match ends at the goal in kills. Deaths: deaths count, and no number of them ends the match.
	[Theory]
	[InlineData(GameType.Kills, false)]
	[InlineData(GameType.Kills, true)]
	[InlineData(GameType.Deaths, false)]
	public void KillsAndDeathsCount(GameType type, bool teams) {
		GameController gc = Host(type, teams);
		Player a = gc.players[0], victim = gc.players[1], mate = gc.players[2];
		gc.startGame();
		gc.playerDied(victim, a);
		Assert.Equal("YEAH!", a.killText.text);
		gc.playerDied(victim, a);
		Assert.Equal("SUPER YEAH!", a.killText.text);
		gc.playerDied(victim, mate);
		Assert.Equal(new[] { "2", "3", "1" }, new[] { Text(gc, a, "Kills"), Text(gc, victim, "Deaths"), Text(gc, mate, "Kills") });
		if (type == GameType.Deaths) {
			for (int i = 0; i < 10; i++) gc.playerDied(a, victim);
			Assert.False(gc.gameOver);
			return;
		}
		Assert.Equal("2", Text(gc, a));
		if (teams) Assert.Equal("3", gc.scoreBoard.teamScores[a.team].text);
		// Two more kills bring the team to 5; alone, the player needs three.
		for (int i = teams ? 1 : 2; i > 0; i--) gc.playerDied(victim, a);
		Assert.False(gc.gameOver);
		gc.playerDied(victim, a);
		Assert.True(gc.gameOver);
		Assert.Equal(a, gc.winnerPlayer);
	}

	// A thrown rock spares the players pulling it and, in team games, their teammates; without teams a player whose
	// team number matches the puller's is killed, the kill going to the puller.
	[Theory]
	[InlineData(false, 1)]
	[InlineData(true, 0)]
	public void RockSparesOnlyItsPullersTeam(bool teams, int deaths) {
		GameController gc = Host(GameType.Kills, teams);
		Player a = gc.players[0], mate = gc.players[2];
		gc.startGame();
		GameObject rock = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Rock"));
		rock.GetComponent<Rock>().whosPullingMe.Add(mate.hookScriptRed);
		a.OnTriggerEnter(rock.transform.Find("Projectile").collider);
		for (int i = 0; i < 3; i++) Engine.Step();
		Assert.Equal(new[] { deaths, deaths }, new[] { a.deaths, mate.kills });
	}

	// In last-touch games a rock keeps its last toucher while that player goes on pulling it, past the kill time.
	[Fact]
	public void RockKeepsItsLastToucherWhileStillPulled() {
		GameController gc = Host(GameType.Kills, false);
		gc.startGame();
		gc.lastTouchRockGame = true;
		Player puller = gc.players[0];
		Rock rock = ((GameObject)UnityEngine.Object.Instantiate(Resources.Load("Rock"), puller.transform.position + new Vector3(20f, 20f, 0f), Quaternion.identity)).GetComponent<Rock>();
		rock.whosPullingMe.Add(puller.hookScriptRed);
		rock.lastPlayerToTouchRock = puller;
		rock.lastPlayerToTouchRockZeroTime = Time.time;
		for (int i = 0; i < 60 * (rock.killTime + 1); i++) Engine.Step();
		Assert.Equal(puller, rock.lastPlayerToTouchRock);
	}

	// A rock that reaches a team's goal with no puller to credit scores for a player of that team.
	[Theory]
	[InlineData("Goal1", 0)]
	[InlineData("Goal2", 1)]
	public void UncreditedRockInAGoalScoresForItsTeam(string goal, int team) {
		GameController gc = Host(GameType.Basketball, true);
		gc.startGame();
		GameObject rock = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Rock"), new Vector3(0f, 30f, 0f), Quaternion.identity);
		GameObject net = new GameObject(goal) { tag = "Score" };
		net.transform.position = rock.transform.position;
		net.AddComponent<BoxCollider>().isTrigger = true;
		for (int i = 0; i < 5; i++) Engine.Step();
		Assert.Equal(1, gc.players.Where(p => p.team == team).Sum(p => p.score));
	}

	// A rock scored in a goal lets go of every hook on it (here two players' two hooks each, both buttons held).
	[Fact]
	public void ScoredRockReturnsEveryHookOnIt() {
		GameController gc = Host(GameType.Basketball, true);
		gc.startGame();
		Player a = gc.players[0], mate = gc.players[2];
		Input.SetKey(KeyCode.LeftControl, true);
		Input.SetKey(KeyCode.RightControl, true);
		try {
			Engine.Step();
			Rock rock = ((GameObject)UnityEngine.Object.Instantiate(Resources.Load("Rock"), new Vector3(0f, 30f, 0f), Quaternion.identity)).GetComponent<Rock>();
			Hook[] hooks = { a.hookScriptRed, a.hookScriptBlue, mate.hookScriptRed, mate.hookScriptBlue };
			foreach (Hook hook in hooks) hook.attachToRock(rock);
			GameObject net = new GameObject(a.team == 0 ? "Goal1" : "Goal2") { tag = "Score" };
			net.transform.position = rock.transform.position;
			net.AddComponent<BoxCollider>().isTrigger = true;
			for (int i = 0; i < 5; i++) Engine.Step();
			Assert.Equal(new bool[4], hooks.Select(h => h.isAttachedToRock));
		} finally {
			Input.SetKey(KeyCode.LeftControl, false);
			Input.SetKey(KeyCode.RightControl, false);
		}
	}

	// A player hooked by an opponent when another kills it gives the hooker an assist, in team games too.
	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void HookingAPlayerThatIsKilledEarnsAnAssist(bool teams) {
		GameController gc = Host(GameType.Kills, teams);
		Player killer = gc.players[0], victim = gc.players[1], hooker = gc.players[2];
		gc.startGame();
		hooker.hookScriptRed.networkView.RPC("attachToPlayer", RPCMode.All, victim.networkView.viewID);
		gc.playerDied(victim, killer);
		Assert.Equal(new[] { 1, 1 }, new[] { killer.kills, hooker.assists });
	}

	// DynamicPoints: 10 a kill, -5 a death (an own death too, counted as a suicide), 2 an assist to a player who pulled
	// the dead one shortly before another killed it; the team shows its players' sum; the match ends at the goal.
	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void DynamicPointsAddUpKillsDeathsAndAssists(bool teams) {
		GameController gc = Host(GameType.DynamicPoints, teams, 25);
		Player a = gc.players[0], victim = gc.players[1], helper = gc.players[2];
		gc.startGame();
		gc.playerDied(a, null);
		Assert.Equal(new[] { 1, 1, -5 }, new[] { a.deaths, a.suicides, a.dynamicPoints });
		victim.addAPullingBody(helper, helper.team);
		gc.playerDied(victim, a);
		Assert.Equal(new[] { 5, 2, -5 }, new[] { a.dynamicPoints, helper.dynamicPoints, victim.dynamicPoints });
		Assert.Equal(new[] { "5", "1" }, new[] { Text(gc, a), Text(gc, helper, "Assists") });
		if (teams) Assert.Equal("7", gc.scoreBoard.teamScores[a.team].text);
		gc.playerDied(victim, a);
		Assert.False(gc.gameOver);
		gc.playerDied(victim, a);
		Assert.True(gc.gameOver);
		Assert.Equal(a, gc.winnerPlayer);
	}
}
