// Engine stand-in: UnityEngine.WWW and WWWForm — real HTTP with System.Net.Http. Settings["hostMap"]
// ("host=addr:port;...", default: the retention hosts onto Settings["server"]) points the game's fixed hosts here.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public sealed class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
		public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());
	}

	public sealed class WWW
	{
		static readonly HttpClient http = new HttpClient(new SocketsHttpHandler { UseProxy = false }) { Timeout = TimeSpan.FromSeconds(20) };
		static readonly List<Task> pending = new List<Task>();
		volatile bool done;
		string m_error;
		byte[] m_bytes = new byte[0];

		public string url { get; }
		public bool isDone => done;
		public string error => done ? m_error : null;
		public byte[] bytes => done ? m_bytes : new byte[0];
		public string text => done ? Encoding.UTF8.GetString(m_bytes) : "";

		public WWW(string url) : this(url, null) { }
		public WWW(string url, WWWForm form)
		{
			this.url = url;
			Task t;
			try
			{
				var req = new HttpRequestMessage(form == null ? HttpMethod.Get : HttpMethod.Post, MapHost(url));
				if (form != null) req.Content = new FormUrlEncodedContent(form.fields);
				t = Run(req);
			}
			catch (Exception e) { m_error = e.Message; done = true; return; }
			lock (pending) pending.Add(t);
		}

		async Task Run(HttpRequestMessage req)
		{
			try
			{
				using HttpResponseMessage resp = await http.SendAsync(req).ConfigureAwait(false);
				m_bytes = await resp.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
				if (!resp.IsSuccessStatusCode) m_error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
			}
			catch (Exception e) { m_error = e is TaskCanceledException ? "Timed out" : "Couldn't connect to host (" + e.Message + ")"; }
			done = true;
		}

		static Uri MapHost(string url)
		{
			var u = new Uri(url);
			string map = EngineHost.Settings.TryGetValue("hostMap", out string m) ? m : null;
			if (map == null)
			{
				var s = new Uri(EngineHost.Settings["server"]);
				map = "retention.example=" + s.Host + ":" + s.Port + ";retention-test.example=" + s.Host + ":" + s.Port;
			}
			foreach (string entry in map.Split(';', StringSplitOptions.RemoveEmptyEntries))
			{
				string[] kv = entry.Split('=', 2);
				if (kv.Length != 2 || !string.Equals(kv[0].Trim(), u.Host, StringComparison.OrdinalIgnoreCase)) continue;
				string[] hp = kv[1].Trim().Split(':');
				// An entry without ":port" goes to port 80; a port that is not a number makes
				// int.Parse throw, which the constructor catches, so the request is done at once
				// with that message as its error.
				return new UriBuilder(u) { Host = hp[0], Port = hp.Length > 1 ? int.Parse(hp[1]) : 80 }.Uri;
			}
			return u;
		}

		// The frame loop lets requests started before a frame finish first, so runs repeat.
		internal static void WaitPending()
		{
			Task[] ts;
			lock (pending) { ts = pending.ToArray(); pending.Clear(); }
			if (ts.Length > 0) Task.WaitAll(ts, TimeSpan.FromSeconds(25));
		}

		public static string EscapeURL(string s) => WebUtility.UrlEncode(s);
		public static string UnEscapeURL(string s) => WebUtility.UrlDecode(s);
	}
}
