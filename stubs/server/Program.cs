// Stand-in for the game's web servers: runs the server on 127.0.0.1 until killed.
// Usage: GameServer [port] [store file]; env TOWER_SERVER (base URL, its port is used), TOWER_SERVER_STORE.
using System;
using System.Threading;

static class Program
{
	public static void Main(string[] args)
	{
		int port = 8642;
		string env = Environment.GetEnvironmentVariable("TOWER_SERVER");
		if (args.Length > 0) port = int.Parse(args[0]);
		else if (!string.IsNullOrEmpty(env)) port = new Uri(env).Port;
		Store.Open(args.Length > 1 ? args[1] : Environment.GetEnvironmentVariable("TOWER_SERVER_STORE"));
		Console.WriteLine("server stand-in listening on " + GameServerHost.Start(port));
		Thread.Sleep(Timeout.Infinite);
	}
}
