// Stand-in for the engine's master server client: hosts register and lists come from the server stand-in at
// GAME_SERVER (POST /master/registerHost, /master/unregisterHost, /master/hostList), never from MasterServer.ipAddress.
// Unset GAME_SERVER: no host is listed and a registration does nothing. Requests run on background tasks; their
// answers are taken in on the main thread at the start of a frame.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine {
	public class HostData {
		internal string ip = "";
		internal int port;
		public string gameName { get; set; } = "";
		public string comment { get; set; } = "";
		public string guid { get; set; } = "";
	}

	public static class MasterServer {
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
		static HostData[] hosts = new HostData[0];
		static string gameType = "";
		static string[] registered;

		/// <summary>Kept for the scripts that set it; no request goes there.</summary>
		public static string ipAddress { get; set; } = "";

		/// <summary>Registers the running server (or registers it again with new values); does nothing elsewhere.</summary>
		public static void RegisterHost(string gameTypeName, string gameName, string comment = "") {
			gameType = gameTypeName;
			if (!Network.isServer) return;
			registered = new[] { gameTypeName, gameName, comment ?? "" };
			SendRegistration();
		}
		public static void RequestHostList(string gameTypeName) {
			gameType = gameTypeName;
			Post("hostList", new Dictionary<string, string> { { "gameType", gameTypeName } }, text => hosts = Parse(text));
		}
		/// <summary>The last list received, as fresh copies.</summary>
		public static HostData[] PollHostList() {
			return Array.ConvertAll(hosts, h => new HostData { gameName = h.gameName, comment = h.comment, guid = h.guid, ip = h.ip, port = h.port });
		}
		public static void ClearHostList() { hosts = new HostData[0]; }

		internal static void SendRegistration() {
			if (registered == null || !Network.isServer) return;
			Post("registerHost", new Dictionary<string, string> {
				{ "gameType", registered[0] }, { "gameName", registered[1] }, { "comment", registered[2] },
				{ "guid", Network.player.guid }, { "ip", Network.player.ipAddress }, { "port", NetworkTransport.port.ToString() },
				{ "connectedPlayers", (NetworkTransport.PlayerCount() + 1).ToString() }, { "playerLimit", (Network.maxConnections + 1).ToString() }
			}, null);
		}
		internal static void Unregister() {
			if (registered == null) return;
			registered = null;
			Post("unregisterHost", new Dictionary<string, string> { { "guid", Network.player.guid } }, null);
		}

		// Asks for the hosts of the last game type requested or registered; found gets the host or null (main thread).
		internal static void FindHost(string guid, Action<HostData> found) {
			bool asked = Post("hostList", new Dictionary<string, string> { { "gameType", gameType } },
				text => found(Array.Find(Parse(text), h => h.guid == guid)), () => found(null));
			if (!asked) NetworkTransport.Post(() => found(null));
		}

		static HostData[] Parse(string text) {
			List<HostData> list = new List<HostData>();
			foreach (string line in text.Split('\n')) {
				string[] f = line.TrimEnd('\r').Split('\t');
				if (f.Length < 7) continue;
				for (int i = 0; i < f.Length; i++) f[i] = Uri.UnescapeDataString(f[i]);
				int port;
				int.TryParse(f[4], out port);
				list.Add(new HostData { guid = f[0], gameName = f[1], comment = f[2], ip = f[3], port = port });
			}
			return list.ToArray();
		}

		// Posts the form to GAME_SERVER/master/path; done gets the answer's text, failed is called on an error.
		static bool Post(string path, Dictionary<string, string> fields, Action<string> done, Action failed = null) {
			string server = Environment.GetEnvironmentVariable("GAME_SERVER");
			if (string.IsNullOrEmpty(server)) return false;
			string url = server.TrimEnd('/') + "/master/" + path;
			Task.Run(async () => {
				try {
					HttpResponseMessage response = await client.PostAsync(url, new FormUrlEncodedContent(fields));
					string text = await response.Content.ReadAsStringAsync();
					response.EnsureSuccessStatusCode();
					if (done != null) NetworkTransport.Post(() => done(text));
				} catch (Exception e) {
					NetworkTransport.Post(() => {
						Debug.Log("Master server: " + path + " failed: " + e.Message);
						failed?.Invoke();
					});
				}
			});
			return true;
		}
	}
}
