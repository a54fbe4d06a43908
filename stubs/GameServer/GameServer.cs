// Stand-in for the game's web services and the master server: keeps in memory what is posted (sessions, matches,
// race times, recordings, hosts) and answers from it in the layouts that the game's scripts parse.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

static class GameServer {
	class Field { public string name, value, fileName; public byte[] data; }
	class Game { public int id; public string level; }
	class Result { public int seq, playerId, matchId; public string level; public float time; }

	// Every request's path and fields (files left out): the reports that no endpoint reads back stay here.
	static readonly List<(string path, List<Field> form)> posted = new List<(string, List<Field>)>();
	static readonly List<string> names = new List<string>();	// player id - 1 -> name
	static readonly List<Game> matches = new List<Game>();	// match id - 1 -> match
	static readonly Dictionary<string, Game> matchOfGuid = new Dictionary<string, Game>();	// the host's latest match
	static readonly List<Result> results = new List<Result>();
	static readonly Dictionary<(int player, int match), byte[]> recordings = new Dictionary<(int, int), byte[]>();
	static readonly List<(int player, int match)> recordingOrder = new List<(int, int)>();
	static readonly List<(string gameType, string[] line)> hosts = new List<(string, string[])>();

	static void Main(string[] args) {
		int port = args.Length > 0 ? int.Parse(args[0]) : 8090;
		HttpListener listener = new HttpListener();
		listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		listener.Start();
		Console.WriteLine("GameServer listening on http://127.0.0.1:" + port);
		while (true) {
			HttpListenerContext context = listener.GetContext();
			try {
				Serve(context);
			} catch (Exception e) {
				Console.Error.WriteLine(context.Request.Url.AbsolutePath + ": " + e);
				context.Response.Abort();
			}
		}
	}

	// One request at a time, so the stores need no locks.
	static void Serve(HttpListenerContext context) {
		string path = context.Request.Url.AbsolutePath;
		List<Field> form = Form(context.Request);
		posted.Add((path, form.Where(f => f.data == null).ToList()));
		byte[] answer = Answer(path, form);
		context.Response.StatusCode = answer == null ? 404 : 200;
		answer = answer ?? Encoding.UTF8.GetBytes("not found");
		context.Response.ContentLength64 = answer.Length;
		context.Response.OutputStream.Write(answer);
		context.Response.Close();
	}

	// The answer to one request, or null for an unknown path or recording.
	static byte[] Answer(string path, List<Field> form) {
		string text = "ok", guid = Get(form, "guid"), level = Get(form, "level");
		switch (path) {
			case "/services/startSession.php":
			case "/services/endSession.php":
			case "/services/joinMatch.php":
			case "/services/startMatch.php":
			case "/services/endMatch.php":
				break;
			case "/services/hostMatch.php":
				matches.Add(new Game { id = matches.Count + 1, level = level });
				matchOfGuid[guid] = matches[matches.Count - 1];
				break;
			case "/services/leaveMatch.php":
				float time = Time(Get(form, "raceTime"));
				if (time > 0f) {
					Game match = MatchOf(guid);
					results.Add(new Result { seq = results.Count, playerId = PlayerId(Get(form, "name")), matchId = match.id, level = match.level, time = time });
				}
				break;
			case "/services/storeGameRecording.php":
				StoreRecordings(form);
				break;
			case "/services/getRecording.php":
				int.TryParse(Get(form, "player_id"), out int playerId);
				int.TryParse(Get(form, "match_id"), out int matchId);
				return recordings.TryGetValue((playerId, matchId), out byte[] data) ? data : null;
			case "/services/getRecentMatches.php":
				text = string.Join("\n", recordingOrder.AsEnumerable().Reverse().Where(k => matches[k.match - 1].level == level)
					.Take(Count(form, "count", 20)).Select(k => k.player + "," + k.match));
				break;
			case "/services/getHighScoreList.php":
				text = HighScoreList(level, Get(form, "name"));
				break;
			case "/services/getMiniHighScoreList.php":
				text = MiniHighScoreList(form, level);
				break;
			case "/master/registerHost":
				hosts.RemoveAll(h => h.line[0] == guid);
				hosts.Add((Get(form, "gameType"), new[] { "guid", "gameName", "comment", "ip", "port", "connectedPlayers", "playerLimit" }.Select(f => Get(form, f)).ToArray()));
				break;
			case "/master/unregisterHost":
				hosts.RemoveAll(h => h.line[0] == guid);
				break;
			case "/master/hostList":
				string gameType = Get(form, "gameType");
				text = string.Join("\n", hosts.Where(h => h.gameType == gameType).Select(h => string.Join("\t", h.line.Select(Uri.EscapeDataString))));
				break;
			default:
				return null;
		}
		return Encoding.UTF8.GetBytes(text);
	}

	// Each uploaded file goes under the host's match and the player named at the end of its file name
	// (level_MM_dd_yy__HH_mm_ss_player); a reused form repeats earlier files, which are then stored again.
	// A text upload is the player file, a blank line, then the hooks file, as the text reader expects.
	static void StoreRecordings(List<Field> form) {
		Game match = MatchOf(Get(form, "guid"));
		foreach (Field f in form.Where(f => f.data != null)) {
			string fileName = f.name == "recording" ? f.fileName : Regex.Replace(f.fileName ?? "", "-(player|hooks)$", "");
			Match player = Regex.Match(fileName ?? "", @"_\d\d_\d\d_\d\d__\d\d_\d\d_\d\d_(.*)$");
			(int, int) key = (PlayerId(player.Success ? player.Groups[1].Value : Get(form, "name")), match.id);
			byte[] data = f.data;
			if (f.name == "player") data = data.Append((byte)'\n').ToArray();
			if (f.name == "hooks" && recordings.TryGetValue(key, out byte[] stored)) data = stored.Concat(data).ToArray();
			if (!recordings.ContainsKey(key)) recordingOrder.Add(key);
			recordings[key] = data;
		}
	}

	// Line 0 the row above the player's, line 1 the player's row, line 2 the row below (empty when none), then the top ten.
	static string HighScoreList(string level, string name) {
		List<Result> ranked = Ranking(level, null);
		int id = names.IndexOf(name) + 1;
		int me = ranked.FindIndex(r => r.playerId == id);
		List<string> lines = new List<string> { Row(ranked, me - 1), Row(ranked, me), me < 0 ? "" : Row(ranked, me + 1) };
		for (int i = 0; i < Math.Min(10, ranked.Count); i++) lines.Add(Row(ranked, i));
		return string.Join("\n", lines);
	}

	// Line 0 the player's rank counting the posted raceTime (0 without one), then numBetterPlayers lines above the
	// player's row, the row, numWorsePlayers lines below (empty where there is none), then the numTopScores best.
	static string MiniHighScoreList(List<Field> form, string level) {
		int id = PlayerId(Get(form, "name"));
		float time = Time(Get(form, "raceTime"));
		List<Result> ranked = Ranking(level, time > 0f ? new Result { seq = int.MaxValue, playerId = id, level = level, time = time } : null);
		int me = time > 0f ? ranked.FindIndex(r => r.playerId == id) : -1;
		List<string> lines = new List<string> { (me + 1).ToString() };
		for (int i = me - Count(form, "numBetterPlayers", 4); i <= me + Count(form, "numWorsePlayers", 4); i++) lines.Add(me < 0 ? "" : Row(ranked, i));
		for (int i = 0; i < Math.Min(Count(form, "numTopScores", 5), ranked.Count); i++) lines.Add(Row(ranked, i));
		return string.Join("\n", lines);
	}

	// Each player's best time on the level, fastest first; of equal times the one posted first ranks higher.
	static List<Result> Ranking(string level, Result extra) {
		IEnumerable<Result> all = results.Where(r => r.level == level);
		if (extra != null) all = all.Append(extra);
		return all.OrderBy(r => r.time).ThenBy(r => r.seq).GroupBy(r => r.playerId).Select(g => g.First()).ToList();
	}

	// "player_id,match_id,name,time,rank", or empty outside the list.
	static string Row(List<Result> ranked, int i) {
		if (i < 0 || i >= ranked.Count) return "";
		Result r = ranked[i];
		return r.playerId + "," + r.matchId + "," + Regex.Replace(names[r.playerId - 1], "[,\r\n]", " ") + "," + r.time.ToString(CultureInfo.InvariantCulture) + "," + (i + 1);
	}

	static int PlayerId(string name) {
		if (!names.Contains(name)) names.Add(name);
		return names.IndexOf(name) + 1;
	}

	// The latest match hosted under the guid; one with no level when none was reported.
	static Game MatchOf(string guid) {
		if (!matchOfGuid.TryGetValue(guid, out Game match)) {
			matches.Add(match = new Game { id = matches.Count + 1, level = "" });
			matchOfGuid[guid] = match;
		}
		return match;
	}

	static float Time(string value) {
		return float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out float time) ? time : 0f;
	}

	static int Count(List<Field> form, string name, int fallback) {
		return int.TryParse(Get(form, name), out int count) ? Math.Max(count, 0) : fallback;
	}

	// The last value posted under the name (a reused form repeats its fields), or "".
	static string Get(List<Field> form, string name) {
		return form.LastOrDefault(f => f.name == name && f.data == null)?.value ?? "";
	}

	// The posted fields, from a form-urlencoded body or a multipart one with files.
	static List<Field> Form(HttpListenerRequest request) {
		MemoryStream body = new MemoryStream();
		request.InputStream.CopyTo(body);
		List<Field> form = new List<Field>();
		Match boundary = Regex.Match(request.ContentType ?? "", @"^multipart/form-data;.*boundary=""?([^"";]+)""?");
		if (!boundary.Success) {
			foreach (string pair in Encoding.UTF8.GetString(body.ToArray()).Split('&', StringSplitOptions.RemoveEmptyEntries)) {
				string[] parts = pair.Split('=', 2);
				form.Add(new Field { name = WebUtility.UrlDecode(parts[0]), value = parts.Length > 1 ? WebUtility.UrlDecode(parts[1]) : "" });
			}
			return form;
		}
		byte[] delimiter = Encoding.ASCII.GetBytes("\r\n--" + boundary.Groups[1].Value);
		byte[] data = new byte[] { (byte)'\r', (byte)'\n' }.Concat(body.ToArray()).ToArray();
		int at = data.AsSpan().IndexOf(delimiter);
		while (at >= 0) {
			int start = at + delimiter.Length + 2;
			int length = start > data.Length ? -1 : data.AsSpan(start).IndexOf(delimiter);
			int headerLength = length < 0 ? -1 : data.AsSpan(start, length).IndexOf("\r\n\r\n"u8);
			if (headerLength < 0) break;
			string headers = Encoding.UTF8.GetString(data, start, headerLength);
			byte[] content = data.AsSpan(start + headerLength + 4, length - headerLength - 4).ToArray();
			string encoded = Param(headers, @"filename\*");
			string fileName = encoded != null ? Uri.UnescapeDataString(Regex.Replace(encoded, "^[^']*'[^']*'", "")) : Param(headers, "filename");
			if (fileName == null) form.Add(new Field { name = Param(headers, "name"), value = Encoding.UTF8.GetString(content) });
			else form.Add(new Field { name = Param(headers, "name"), fileName = fileName, data = content });
			at = start + length;
		}
		return form;
	}

	// A parameter of a part's Content-Disposition, quoted or not; null when absent.
	static string Param(string headers, string key) {
		Match m = Regex.Match(headers, ";\\s*" + key + "=(\"([^\"]*)\"|[^;\r\n]*)", RegexOptions.IgnoreCase);
		return !m.Success ? null : m.Groups[2].Success ? m.Groups[2].Value : m.Groups[1].Value.Trim();
	}
}
