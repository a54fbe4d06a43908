// Stand-in for the engine's WWW and WWWForm: a real HTTP POST on a background task. With GAME_SERVER set, each
// request goes to that base URL with the path and form kept; unset, no request leaves and WWW fails at once.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine {
	public class WWWForm {
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		internal readonly List<(string name, byte[] data, string fileName, string mimeType)> files = new List<(string, byte[], string, string)>();
		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
		public void AddBinaryData(string fieldName, byte[] contents) { AddBinaryData(fieldName, contents, fieldName + ".dat", "application/octet-stream"); }
		public void AddBinaryData(string fieldName, byte[] contents, string fileName) { AddBinaryData(fieldName, contents, fileName, "application/octet-stream"); }
		public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType) { files.Add((fieldName, contents, fileName, mimeType)); }

		internal HttpContent Content() {
			if (files.Count == 0) return new FormUrlEncodedContent(fields);
			MultipartFormDataContent content = new MultipartFormDataContent();
			foreach (KeyValuePair<string, string> f in fields) content.Add(new StringContent(f.Value, Encoding.UTF8), f.Key);
			foreach (var f in files) {
				ByteArrayContent data = new ByteArrayContent(f.data ?? new byte[0]);
				data.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue(f.mimeType);
				content.Add(data, f.name, f.fileName);
			}
			return content;
		}
	}

	public class WWW : IDisposable {
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
		static readonly List<Task> pending = new List<Task>();
		volatile bool done;
		string errorValue, textValue = "";
		byte[] bytesValue = new byte[0];

		public string url { get; private set; }
		public bool isDone { get { return done; } }
		public string error { get { return done ? errorValue : null; } }
		public string text { get { return done ? textValue : ""; } }
		public byte[] bytes { get { return done ? bytesValue : new byte[0]; } }
		/// <summary>
		/// Only 0 or 1 here; Unity reports fractions while the download runs.
		/// </summary>
		public float progress { get { return done ? 1f : 0f; } }

		public WWW(string url) : this(url, (WWWForm)null) { }
		public WWW(string url, WWWForm form) {
			this.url = url;
			string server = Environment.GetEnvironmentVariable("GAME_SERVER");
			if (string.IsNullOrEmpty(server)) {
				errorValue = "Cannot connect to destination host";
				done = true;
				return;
			}
			Uri original = new Uri(url);
			string target = server.TrimEnd('/') + original.PathAndQuery;
			Task task = Task.Run(() => Send(target, form));
			lock (pending) pending.Add(task);
		}

		async Task Send(string target, WWWForm form) {
			try {
				HttpResponseMessage response = form == null ? await client.GetAsync(target) : await client.PostAsync(target, form.Content());
				bytesValue = await response.Content.ReadAsByteArrayAsync();
				textValue = Encoding.UTF8.GetString(bytesValue);
				if (!response.IsSuccessStatusCode) errorValue = (int)response.StatusCode + " " + response.ReasonPhrase;
			} catch (Exception e) {
				errorValue = e.Message;
			}
			done = true;
		}

		/// <summary>Waits for the requests still on their way, as a player lets them leave before it exits.</summary>
		public static void WaitForPending(TimeSpan timeout) {
			Task[] tasks;
			lock (pending) tasks = pending.ToArray();
			Task.WaitAll(tasks, timeout);
		}

		/// <summary>
		/// Empty, so a request that is still running is not stopped, unlike Unity, where disposing
		/// aborts it.
		/// </summary>
		public void Dispose() { }
	}
}
