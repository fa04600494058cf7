// Stand-in for the game's web servers (game, leaderboard and retention hosts): plain HTTP on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;

public class Request
{
	public string Path;
	public string Method;
	public Dictionary<string, string> Form = new Dictionary<string, string>();
	public string this[string key] => Form.TryGetValue(key, out var v) ? v : null;
	public int Int(string key, int fallback = 0) => int.TryParse(this[key], out var v) ? v : fallback;
}

public static class GameServerHost
{
	public static string Secret = "local-secret";
	public static readonly List<Request> Received = new List<Request>();
	static HttpListener listener;

	// Starts listening (port 0 = a free port) and returns the base URL, e.g. "http://127.0.0.1:8642/".
	public static string Start(int port = 0)
	{
		Stop();
		if (port == 0) { var probe = new TcpListener(IPAddress.Loopback, 0); probe.Start(); port = ((IPEndPoint)probe.LocalEndpoint).Port; probe.Stop(); }
		Routes.RegisterAll();
		string url = "http://127.0.0.1:" + port + "/";
		listener = new HttpListener();
		listener.Prefixes.Add(url);
		listener.Start();
		var l = listener;
		new Thread(() => Serve(l)) { IsBackground = true }.Start();
		return url;
	}

	public static void Stop()
	{
		if (listener == null) return;
		try { listener.Close(); } catch (Exception) { }
		listener = null;
	}

	static void Serve(HttpListener l)
	{
		while (l.IsListening)
		{
			HttpListenerContext ctx;
			try { ctx = l.GetContext(); } catch (Exception) { return; }
			try { Answer(ctx); } catch (Exception e) { Console.Error.WriteLine("server: " + e.Message); }
		}
	}

	static void Answer(HttpListenerContext ctx)
	{
		var req = new Request { Path = ctx.Request.Url.AbsolutePath.TrimStart('/'), Method = ctx.Request.HttpMethod };
		Parse(ctx.Request.Url.Query.TrimStart('?'), req.Form);
		string body = new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd();
		string type = ctx.Request.ContentType ?? "";
		if (type.StartsWith("multipart/form-data")) ParseMultipart(body, type, req.Form); else Parse(body, req.Form);
		string reply;
		int status = 200;
		lock (Store.Lock)
		{
			Received.Add(req);
			if (Received.Count > 1000) Received.RemoveAt(0);
			var handler = Routes.Find(req.Path);
			if (handler == null) { status = 404; reply = "not found"; }
			else { reply = handler(req) ?? ""; Store.Save(); }
		}
		byte[] bytes = Encoding.UTF8.GetBytes(reply);
		ctx.Response.StatusCode = status;
		ctx.Response.ContentType = "text/plain; charset=utf-8";
		ctx.Response.ContentLength64 = bytes.Length;
		ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
		ctx.Response.Close();
	}

	static void Parse(string s, Dictionary<string, string> form)
	{
		foreach (var pair in s.Split('&', StringSplitOptions.RemoveEmptyEntries))
		{
			int eq = pair.IndexOf('=');
			string k = WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq));
			form[k] = eq < 0 ? "" : WebUtility.UrlDecode(pair.Substring(eq + 1));
		}
	}

	static void ParseMultipart(string body, string type, Dictionary<string, string> form)
	{
		string boundary = "--" + type.Substring(type.IndexOf("boundary=") + 9).Trim('"');
		foreach (var part in body.Split(boundary))
		{
			int nameAt = part.IndexOf("name=\""), split = part.IndexOf("\r\n\r\n");
			if (nameAt < 0 || split < 0) continue;
			string name = part.Substring(nameAt + 6, part.IndexOf('"', nameAt + 6) - nameAt - 6);
			string value = part.Substring(split + 4);
			form[name] = value.EndsWith("\r\n") ? value.Substring(0, value.Length - 2) : value;
		}
	}
}

// Route registry: a path (may hold '*' wildcards) and a handler returning the reply text. Every static class
// of this assembly with a `public static void Register()` adds its routes when the server starts.
public static class Routes
{
	static readonly List<KeyValuePair<string, Func<Request, string>>> map = new List<KeyValuePair<string, Func<Request, string>>>();

	public static void Map(string path, Func<Request, string> handler)
	{
		map.RemoveAll(r => r.Key == path);
		map.Add(new KeyValuePair<string, Func<Request, string>>(path, handler));
	}

	public static Func<Request, string> Find(string path)
	{
		foreach (var r in map) if (Matches(r.Key, path)) return r.Value;
		return null;
	}

	static bool Matches(string pattern, string path)
	{
		if (!pattern.Contains('*')) return pattern == path;
		string[] parts = pattern.Split('*');
		if (!path.StartsWith(parts[0]) || !path.EndsWith(parts[^1]) || path.Length < parts[0].Length + parts[^1].Length) return false;
		int at = parts[0].Length;
		for (int i = 1; i < parts.Length - 1; i++) { at = path.IndexOf(parts[i], at); if (at < 0) return false; at += parts[i].Length; }
		return at <= path.Length - parts[^1].Length;
	}

	internal static void RegisterAll()
	{
		foreach (var t in typeof(Routes).Assembly.GetTypes())
			if (t.IsAbstract && t.IsSealed && t.GetMethod("Register", BindingFlags.Public | BindingFlags.Static, Type.EmptyTypes) is MethodInfo m) m.Invoke(null, null);
	}
}
