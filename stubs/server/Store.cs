// Stand-in for the game's web servers: what they keep (accounts, friends, games, scores, retention
// uploads, the word list), in memory and, when a file is given, saved as JSON after every request.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

public class Account
{
	public int Id;
	public string Name;
	public string Email;                 // as the client sends it (EncryptString of the address)
	public string DeviceId;              // as the client sends it (EncryptString of the hardware id)
	public string Rank = "Rookie";
	public int RankValue, Wins, Losses, Xp;
	public Dictionary<string, string> Social = new Dictionary<string, string>();   // network ("fb"/"gc") -> id there
}

public class Score
{
	public string DeviceId, Type, Name;  // Type "classic" / "arcade"
	public int Value;
	public float Time;
	public DateTime When;
}

public class Store
{
	public static readonly object Lock = new object();
	public static Store Data = new Store();
	static string file;

	public int NextId = 1;
	public List<Account> Accounts = new List<Account>();
	public Dictionary<int, List<int>> Friends = new Dictionary<int, List<int>>();
	public List<Game> Games = new List<Game>();
	public List<Score> Scores = new List<Score>();
	public Dictionary<string, Dictionary<string, string>> Retention = new Dictionary<string, Dictionary<string, string>>();  // by deviceID
	public List<string> Profanity = new List<string> { "darn", "heck", "stupid", "idiot", "l#ser", "*" };

	static readonly JsonSerializerOptions json = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true };

	// Starts from the file when it exists (null: memory only, a fresh store).
	public static void Open(string path)
	{
		lock (Lock)
		{
			file = string.IsNullOrEmpty(path) ? null : path;
			Data = file != null && File.Exists(file) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(file), json) : new Store();
		}
	}

	public static void Save()
	{
		if (file != null) File.WriteAllText(file, JsonSerializer.Serialize(Data, json));
	}

	public static Account FindAccount(int id) => Data.Accounts.Find(a => a.Id == id);
}
