using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

// Runs the start (the host) as a player would: a fresh process with an input script; returns what it printed.
static class HostRun {
	public static string Run(string input, int pads = 0, string server = null, string prefs = null, string extraArgs = "", string workDir = null) {
		using (Process p = Start(input, pads, server, prefs, extraArgs, workDir)) {
			string output = p.StandardOutput.ReadToEnd();
			p.WaitForExit();
			return output;
		}
	}

	// Starts the host with the input script and leaves it running; its output is redirected.
	public static Process Start(string input, int pads = 0, string server = null, string prefs = null, string extraArgs = "", string workDir = null) {
		string inputFile = Path.GetTempFileName();
		File.WriteAllText(inputFile, input.Replace("; ", "\n"));
		ProcessStartInfo start = new ProcessStartInfo("dotnet") {
			RedirectStandardOutput = true,
			UseShellExecute = false,
			WorkingDirectory = workDir ?? ""
		};
		start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Host.dll"));
		foreach (string arg in ("--input " + inputFile + " --pads " + pads + " " + extraArgs).Split(' ', StringSplitOptions.RemoveEmptyEntries)) start.ArgumentList.Add(arg);
		start.Environment.Remove("GAME_SERVER");
		start.Environment.Remove("PLAYER_PREFS");
		if (server != null) start.Environment["GAME_SERVER"] = server;
		if (prefs != null) start.Environment["PLAYER_PREFS"] = prefs;
		Process p = Process.Start(start);
		p.Exited += (sender, e) => File.Delete(inputFile);
		p.EnableRaisingEvents = true;
		return p;
	}

	// A value that the host saved in a PLAYER_PREFS file, or null.
	public static string Pref(string file, string key) {
		string line = File.ReadAllLines(file).FirstOrDefault(l => l.StartsWith(key + "\t"));
		return line == null ? null : Uri.UnescapeDataString(line.Split('\t')[2]);
	}

	// The current item of the menu's Selection at each `show`, in order.
	public static List<string> Selections(string output) {
		List<string> found = new List<string>();
		foreach (string line in output.Split('\n'))
			if (line.StartsWith("MenuSelect Selection: ")) found.Add(line.Substring(line.IndexOf(": ") + 2).Trim());
		return found;
	}
}

// A loopback web server that records the paths and bodies posted to it, answering each with an empty page.
sealed class RecordingServer : IDisposable {
	readonly HttpListener listener = new HttpListener();
	public readonly List<string> Requests = new List<string>();
	public string Url { get; private set; }

	public RecordingServer() {
		for (int port = 18090 + new Random().Next(2000); ; port++) {
			try {
				listener.Prefixes.Clear();
				listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
				listener.Start();
				Url = "http://127.0.0.1:" + port;
				break;
			} catch (HttpListenerException) { }
		}
		Task.Run(Serve);
	}

	async Task Serve() {
		while (listener.IsListening) {
			HttpListenerContext context;
			try { context = await listener.GetContextAsync(); } catch (Exception) { return; }
			string body = new StreamReader(context.Request.InputStream).ReadToEnd();
			lock (Requests) Requests.Add(context.Request.Url.AbsolutePath + "?" + WebUtility.UrlDecode(body));
			context.Response.Close();
		}
	}

	public void Dispose() { listener.Stop(); }
}
