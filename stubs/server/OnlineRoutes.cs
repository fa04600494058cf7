// Stand-in for the game's web servers: the online-play requests of OnlineMultiplayerManagerScript (accounts,
// registration, sign-in, game lists, search, random opponent, games, turns with moves and tower state, resign,
// friends). Replies: "1,<fields>" or "0,<OnlineMgrErrorCodes number>".
using System;
using System.Collections.Generic;
using System.Linq;

public static class OnlineRoutes
{
	public const int MaxActiveGames = 20;
	public static bool Maintenance;   // every request answers ServerDownForMaintenance

	static readonly string[] RankNames = { "Rookie", "Apprentice", "Builder", "Architect", "Engineer", "Master Builder", "Grand Master" };
	static readonly int[] RankXp = { 0, 100, 250, 500, 1000, 2000, 4000 };

	const string ServerError = "0,1", AccountDoesNotExist = "0,3", InvalidPassword = "0,6", NoSlots = "0,9", NoRandomMatch = "0,10";

	public static void Register()
	{
		Map("checkUsername.php", CheckUsername, false);
		Map("registerAccount.php", RegisterAccount, false);
		Map("connect.php", Connect, false);
		Map("getGames.php", GetGames, true);
		Map("searchUsers.php", SearchUsers, true);
		Map("findRandomOpponent.php", FindRandomOpponent, false);
		Map("checkUser.php", (r, me) => Challenge(me, Store.FindAccount(r.Int("opponentID", -1)), 0), true);
		Map("createGame.php", CreateGame, true);
		Map("postMove.php", PostMove, true);
		Map("getGame.php", GetGame, true);
		Map("gameOverSeen.php", (r, me) => { var g = MyGame(r, me); if (g == null || !g.Ended || g.WinnerId != me.Id) return ServerError; g.Turn = 0; return "1"; }, true);
		Map("resignGame.php", Resign, true);
		Map("addFriend.php", AddFriend, true);
	}

	// Every request is refused on a bad auth block or during maintenance; `signedIn` ones also need the
	// account named by uniqueUserID, on the device it belongs to.
	static void Map(string path, Func<Request, Account, string> handler, bool signedIn)
	{
		Routes.Map(path, r =>
		{
			if (Maintenance) return "0,8";
			string refused = Auth.Check(r);
			if (refused != null) return refused;
			Account me = Store.FindAccount(r.Int("uniqueUserID", -1));
			if (!signedIn) return handler(r, me);
			if (me == null || me.Name != r["userName"]) return AccountDoesNotExist;
			return me.DeviceId != r["encyptID"] ? InvalidPassword : handler(r, me);
		});
	}

	static Account ByName(string name) => string.IsNullOrEmpty(name) ? null : Store.Data.Accounts.Find(a => string.Equals(a.Name, name, StringComparison.OrdinalIgnoreCase));

	static string Display(Account a) => a.Name.StartsWith("gc_") ? a.Name.Substring(3) : a.Name;

	static int RankIndex(int xp) { int i = RankXp.Length - 1; while (xp < RankXp[i]) i--; return i; }

	// id, rank, rank value, wins, losses, XP, previous and next rank XP
	static string Record(Account a)
	{
		int i = RankIndex(a.Xp);
		return string.Join(",", a.Id, a.Rank, a.RankValue, a.Wins, a.Losses, a.Xp, RankXp[i], i + 1 < RankXp.Length ? RankXp[i + 1] : RankXp[i]);
	}

	// Name free: AccountDoesNotExist. Name held by this device or e-mail: AccountAlreadyExists. Otherwise
	// UsernameAlreadyUsed with up to three free names built from it.
	static string CheckUsername(Request r, Account _)
	{
		var a = ByName(r["userName"]);
		if (a == null) return "1,3";
		if (a.DeviceId == r["encyptID"] || (r["userEmail"] != null && a.Email == r["userEmail"])) return "1,2";
		var free = new List<string>();
		for (int n = 1; free.Count < 3 && n < 1000; n++)
			if (ByName(r["userName"] + n) == null) free.Add(r["userName"] + n);
		return "1,4," + string.Join("/", free);
	}

	// An e-mail address added later on the phone is taken on at sign-in, when no one else has it.
	static string Connect(Request r, Account _)
	{
		var a = ByName(r["userName"]);
		if (a == null) return AccountDoesNotExist;
		if (a.DeviceId != r["encyptID"]) return InvalidPassword;
		if (a.Email == null && r["userEmail"] != null && !Store.Data.Accounts.Exists(x => x.Email == r["userEmail"])) a.Email = r["userEmail"];
		KeepSocialIds(a, r);
		return "1," + Record(a);
	}

	static void KeepSocialIds(Account a, Request r)
	{
		foreach (string network in new[] { "fb", "gc" })
			if (!string.IsNullOrEmpty(r[network + "ID"])) a.Social[network] = r[network + "ID"];
	}

	static string RegisterAccount(Request r, Account _)
	{
		string name = r["userName"];
		if (string.IsNullOrEmpty(name) || name.Contains(',') || name.Contains('/')) return ServerError;
		var a = ByName(name);
		if (a != null) return a.DeviceId == r["encyptID"] ? "0,2" : InvalidPassword;
		if (r["userEmail"] != null && Store.Data.Accounts.Exists(x => x.Email == r["userEmail"])) return "0,5";
		a = new Account { Id = Store.Data.NextId++, Name = name, Email = r["userEmail"], DeviceId = r["encyptID"], Rank = RankNames[0], RankValue = 1 };
		KeepSocialIds(a, r);
		Store.Data.Accounts.Add(a);
		return "1," + a.Id;
	}

	static int Opponent(Game g, int me) => g.PlayerOne == me ? g.PlayerTwo : g.PlayerOne;

	static bool IsOpenRequest(Game g) => g.PlayerTwo == 0 && !g.Ended;

	static int ActiveGames(int id) => Store.Data.Games.Count(g => !g.Ended && !IsOpenRequest(g) && (g.PlayerOne == id || g.PlayerTwo == id));

	// What End awards: a running game is reported as if it ended on its next move (the move count goes up first).
	static int WinnerXp(Game g) => 20 + 2 * (g.MoveCount + (g.Ended ? 0 : 1));

	static int LoserXp(Game g) => 5 + g.MoveCount + (g.Ended ? 0 : 1);

	static int SecondsSince(DateTime t) => (int)(DateTime.UtcNow - t).TotalSeconds;

	// Record first, then the games, most recent first (type 0 my turn, 1 their turn, 2 previous).
	static string GetGames(Request r, Account me)
	{
		var mine = Store.Data.Games.Where(g => !IsOpenRequest(g) && (g.PlayerOne == me.Id || g.PlayerTwo == me.Id)).OrderByDescending(g => g.LastMove).ToList();
		var rows = new List<string>();
		foreach (var g in mine)
		{
			var o = Store.FindAccount(Opponent(g, me.Id));
			int type = g.Turn == me.Id ? 0 : g.Ended ? 2 : 1;
			bool fresh = type == 0 && g.MoveCount == 1 && g.PlayerTwo == me.Id;
			rows.Add(string.Join(",", type, g.Id, o.Id, o.Name, Display(o), o.Rank, o.RankValue, o.Wins, o.Losses, g.TowerHeight, g.WinnerId,
				g.Collapsed ? 1 : 0, SecondsSince(g.LastMove), fresh && !g.Random ? 1 : 0, fresh && g.Random ? 1 : 0, g.Ended && g.Turn == me.Id ? 1 : 0));
		}
		return "1," + Record(me) + "," + rows.Count + (rows.Count > 0 ? "," + string.Join(",", rows) : "");
	}

	// By name (whole or part, also a Game Center name) or by e-mail; at most five.
	static string SearchUsers(Request r, Account me)
	{
		string s = r["searchName"] ?? "";
		var found = Store.Data.Accounts.Where(a => a.Id != me.Id && s.Length > 0 &&
			(Display(a).Contains(s, StringComparison.OrdinalIgnoreCase) || a.Email == r["searchEmail"])).Take(5).ToList();
		return "1," + found.Count + string.Concat(found.Select(a => "," + a.Id + "," + a.Name + "," + Display(a)));
	}

	static string Challenge(Account me, Account opponent, int moveCount)
	{
		if (opponent == null) return AccountDoesNotExist;
		if (opponent.Id == me.Id) return ServerError;
		if (ActiveGames(me.Id) >= MaxActiveGames) return NoSlots;
		if (ActiveGames(opponent.Id) >= MaxActiveGames) return NoSlots + "," + Display(opponent);
		var g = new Game { MoveCount = moveCount };
		return string.Join(",", 1, opponent.Id, opponent.Name, Display(opponent), WinnerXp(g), LoserXp(g));
	}

	// A player waiting for a random game is an open request (a game without a second player). `checkOnly`
	// tells whether one is waiting; otherwise the oldest is taken, or the asker starts waiting.
	static string FindRandomOpponent(Request r, Account me)
	{
		int myId = me?.Id ?? -1;
		var open = Store.Data.Games.FirstOrDefault(g => IsOpenRequest(g) && g.PlayerOne != myId && ActiveGames(g.PlayerOne) < MaxActiveGames
			&& !Store.Data.Games.Any(x => !x.Ended && !IsOpenRequest(x) && ((x.PlayerOne == myId && x.PlayerTwo == g.PlayerOne) || (x.PlayerTwo == myId && x.PlayerOne == g.PlayerOne))));
		if (r["checkOnly"] == "1") return open != null ? "1,1" : NoRandomMatch;
		if (me == null || me.Name != r["userName"]) return AccountDoesNotExist;
		if (me.DeviceId != r["encyptID"]) return InvalidPassword;
		if (ActiveGames(me.Id) >= MaxActiveGames) return NoSlots;
		if (open == null)
		{
			if (!Store.Data.Games.Exists(g => IsOpenRequest(g) && g.PlayerOne == me.Id))
				Store.Data.Games.Add(new Game { Id = NextGameId(), PlayerOne = me.Id, Random = true, LastMove = DateTime.UtcNow });
			return NoRandomMatch;
		}
		Store.Data.Games.Remove(open);
		return Challenge(me, Store.FindAccount(open.PlayerOne), 0);
	}

	static int NextGameId() => Store.Data.Games.Count == 0 ? 1 : Store.Data.Games.Max(g => g.Id) + 1;

	// The first move of a new game.
	static string CreateGame(Request r, Account me)
	{
		string refused = Challenge(me, Store.FindAccount(r.Int("opponentID", -1)), 0);
		if (refused[0] == '0') return refused;
		var g = new Game { Id = NextGameId(), PlayerOne = me.Id, PlayerTwo = r.Int("opponentID"), Turn = me.Id, Random = r["random"] == "1" };
		Store.Data.Games.Add(g);
		Store.Data.Games.RemoveAll(x => IsOpenRequest(x) && x.PlayerOne == me.Id);
		TakeTurn(g, me, r);
		return "1," + g.Id;
	}

	static Game MyGame(Request r, Account me)
	{
		var g = Store.Data.Games.Find(x => x.Id == r.Int("gameID", -1));
		return g != null && !IsOpenRequest(g) && (g.PlayerOne == me.Id || g.PlayerTwo == me.Id) ? g : null;
	}

	static string PostMove(Request r, Account me)
	{
		var g = MyGame(r, me);
		if (g == null || g.Ended || g.Turn != me.Id) return ServerError;
		TakeTurn(g, me, r);
		return "1";
	}

	// The move (the client's recorded move and tower state) and message are kept for the opponent, whose
	// turn it is next, also to watch a collapse that ends the game.
	static void TakeTurn(Game g, Account me, Request r)
	{
		g.MoveCount++;
		g.Tower = r["move"] ?? "";
		g.Message = (r["message"] ?? "").Replace(",", "%2C");
		g.TowerHeight = r.Int("height");
		g.LastMove = DateTime.UtcNow;
		g.Turn = Opponent(g, me.Id);
		if (r["collapsed"] == "1") { g.Collapsed = true; End(g, Store.FindAccount(g.Turn), me); }
	}

	static void End(Game g, Account winner, Account loser)
	{
		g.Ended = true;
		g.WinnerId = winner.Id;
		winner.Wins++;
		loser.Losses++;
		winner.Xp += WinnerXp(g);
		loser.Xp += LoserXp(g);
		foreach (var a in new[] { winner, loser }) { a.RankValue = RankIndex(a.Xp) + 1; a.Rank = RankNames[a.RankValue - 1]; }
	}

	static string GetGame(Request r, Account me)
	{
		var g = MyGame(r, me);
		if (g == null) return ServerError;
		var o = Store.FindAccount(Opponent(g, me.Id));
		return string.Join(",", 1, g.MoveCount, g.Collapsed ? 1 : 0, g.WinnerId, g.TowerHeight, WinnerXp(g), LoserXp(g), o.Id, o.Name, Display(o), g.Message, g.Tower);
	}

	static string Resign(Request r, Account me)
	{
		var g = MyGame(r, me);
		if (g == null || g.Ended) return ServerError;
		End(g, Store.FindAccount(Opponent(g, me.Id)), me);
		g.Turn = 0;
		g.LastMove = DateTime.UtcNow;
		return "1";
	}

	static string AddFriend(Request r, Account me)
	{
		var friend = Store.FindAccount(r.Int("friendID", -1));
		if (friend == null) return AccountDoesNotExist;
		if (!Store.Data.Friends.TryGetValue(me.Id, out var list)) Store.Data.Friends[me.Id] = list = new List<int>();
		if (!list.Contains(friend.Id)) list.Add(friend.Id);
		return "1";
	}
}
