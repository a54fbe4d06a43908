using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using Xunit;

// The server stand-in as its own process on a free loopback port, shared by the tests of a class.
public sealed class GameServerProcess : IDisposable {
	readonly Process process;
	readonly HttpClient client = new HttpClient();
	readonly string url;
	public readonly string Address;	// the base URL to give the host as GAME_SERVER

	public GameServerProcess() {
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		ProcessStartInfo start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, UseShellExecute = false };
		start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "GameServer.dll"));
		start.ArgumentList.Add(port.ToString());
		process = Process.Start(start);
		Assert.StartsWith("GameServer listening on", process.StandardOutput.ReadLine());
		Address = "http://127.0.0.1:" + port;
		url = Address + "/services/";
	}

	// Posts "a=1&b=2" as the game's WWWForm does (multipart when it carries a file); returns the answer.
	public byte[] Post(string service, string fields, string fileName = null, byte[] file = null) {
		var pairs = fields.Split('&').Select(p => p.Split('=')).Select(p => new System.Collections.Generic.KeyValuePair<string, string>(p[0], p[1]));
		HttpContent content = new FormUrlEncodedContent(pairs);
		if (file != null) {
			MultipartFormDataContent multipart = new MultipartFormDataContent();
			foreach (var p in pairs) multipart.Add(new StringContent(p.Value, Encoding.UTF8), p.Key);
			multipart.Add(new ByteArrayContent(file), "recording", fileName);
			content = multipart;
		}
		return client.PostAsync(url + service + ".php", content).Result.Content.ReadAsByteArrayAsync().Result;
	}

	public string[] Rows(string service, string fields) { return Encoding.UTF8.GetString(Post(service, fields)).Split('\n'); }

	// A race as the game reports it: the match hosted on the level, then the player's time on leaving.
	public void Race(string level, string name, float time) {
		Post("hostMatch", "guid=" + name + "&name=" + name + "&level=" + level + "&gameType=Race");
		Post("leaveMatch", "guid=" + name + "&name=" + name + "&raceTime=" + time.ToString(CultureInfo.InvariantCulture));
	}

	public void Dispose() { process.Kill(); process.WaitForExit(); }
}

public class ServerTests : IClassFixture<GameServerProcess> {
	readonly GameServerProcess server;
	public ServerTests(GameServerProcess server) { this.server = server; }

	static string NameRank(string row) { string[] f = row.Split(','); return f.Length < 5 ? row : f[2] + "#" + f[4]; }

	// One row per player (the best time), ranked fastest first; the player's row and neighbours, then the top ten.
	[Fact]
	public void HighScoreListRanksBestTimesAroundThePlayer() {
		for (int i = 0; i < 14; i++) server.Race("Ranks", "P" + (i * 5 % 14 + 1), 10f + (i * 5 % 14 + 1) * 1.25f);
		server.Race("Ranks", "P2", 24f);
		string[] rows = server.Rows("getHighScoreList", "name=P12&level=Ranks&ip=127.0.0.1");
		Assert.Equal(new[] { "P11#11", "P12#12", "P13#13" }, rows.Take(3).Select(NameRank));
		Assert.Equal(Enumerable.Range(1, 10).Select(i => "P" + i + "#" + i), rows.Skip(3).Select(NameRank));
		Assert.Equal(25f, float.Parse(rows[1].Split(',')[3], CultureInfo.InvariantCulture));
	}

	// The end-of-race window counts the finished time once: rank, 4 better rows, the player, 4 worse, the top 5.
	[Fact]
	public void MiniListCentresTheFinishedRace() {
		for (int i = 1; i <= 12; i++) server.Race("Mini", "Q" + i, 10f + i);
		server.Race("Mini", "Me", 16.5f);
		string[] rows = server.Rows("getMiniHighScoreList", "name=Me&level=Mini&raceTime=16.5&numTopScores=5&numWorsePlayers=4&numBetterPlayers=4");
		Assert.Equal(new[] { "7", "Q3#3", "Q4#4", "Q5#5", "Q6#6", "Me#7", "Q7#8", "Q8#9", "Q9#10", "Q10#11", "Q1#1", "Q2#2", "Q3#3", "Q4#4", "Q5#5" }, rows.Select(NameRank));
		rows = server.Rows("getMiniHighScoreList", "name=Last&level=Mini&raceTime=99&numTopScores=5&numWorsePlayers=4&numBetterPlayers=4");
		Assert.Equal(new[] { "14", "Q11#12", "Q12#13", "Last#14", "", "" }, rows.Take(1).Concat(rows.Skip(3).Take(5)).Select(NameRank));
	}

	// An uploaded run comes back byte for byte under the ids of its high-score row; the run's player is the one
	// at the end of the file name, as the host posts its own name with every player's recording.
	[Fact]
	public void RecordingRoundTripsUnderTheListedIds() {
		byte[] ann = Enumerable.Range(0, 600).Select(i => (byte)(i * 7)).ToArray(), bob = Encoding.ASCII.GetBytes("\r\n--\r\n\r\n").Concat(ann.Reverse()).ToArray();
		server.Post("hostMatch", "guid=h&name=Ann&level=Rec");
		server.Post("storeGameRecording", "name=Ann&guid=h", "Rec_01_02_03__04_05_06_Ann", ann);
		server.Post("storeGameRecording", "name=Ann&guid=h", "Rec_01_02_03__04_05_06_Bob", bob);
		server.Post("leaveMatch", "guid=h&name=Bob&raceTime=12.5");
		string[] row = server.Rows("getHighScoreList", "name=Bob&level=Rec")[1].Split(',');
		Assert.Equal(bob, server.Post("getRecording", "player_id=" + row[0] + "&match_id=" + row[1]));
		Assert.Contains(row[0] + "," + row[1], server.Rows("getRecentMatches", "level=Rec&count=20"));
	}
}
