// Stand-in for the game's web servers: the requests the present code makes (retention upload, word list,
// metric ping, friends-list look-ups, leaderboard fetch and score submit).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

public static class PlatformRoutes
{
	public static void Register()
	{
		Routes.Map("submitRetentionData*.php", r => { Store.Data.Retention[r["deviceID"] ?? ""] = new Dictionary<string, string>(r.Form); return "1"; });
		Routes.Map("profanity", r => string.Join("\r\n", Store.Data.Profanity));
		Routes.Map("metricTest.php", r => "1");
		Routes.Map("getUserIDsFromSocialIDs.php", SocialIds);
		Routes.Map("getUserDetails.php", r => Auth.Check(r) ?? (Store.FindAccount(r.Int("searchUserID", -1)) is Account a ? "1," + a.Name : "0,3"));
		Routes.Map("get*Leaderboard.php", Leaderboard);
		Routes.Map("submitLeaderboardScore.php", SubmitScore);
	}

	// One game user id per social id sent, in order, -1 for none: "1,1,7/-1/9"; "1,0" when none has an account.
	static string SocialIds(Request r)
	{
		string bad = Auth.Check(r);
		if (bad != null) return bad;
		string net = r["network"] ?? "";
		var ids = (r["searchSocialIDs"] ?? "").Split('/').Select(id => Store.Data.Accounts.Find(a => a.Social.TryGetValue(net, out var s) && s == id)?.Id ?? -1).ToList();
		return ids.Any(i => i != -1) ? "1,1," + string.Join("/", ids) : "1,0";
	}

	static string Num(float f) => f.ToString(CultureInfo.InvariantCulture);

	// "0" when the board is empty; else "1,<my rank>,<my name>,<my score>,<my time>," (or "1,0," when the device has
	// no entry) then "rank,name,score,time," for each row from startIndex, endIndex rows at most (25).
	static string Leaderboard(Request r)
	{
		string type = r["type"] ?? "arcade";
		bool weekly = type.EndsWith("weekly");
		string board = weekly ? type.Substring(0, type.Length - 6) : type;
		DateTime now = DateTime.UtcNow, since = weekly ? now.Date.AddDays(-(((int)now.DayOfWeek + 6) % 7)) : DateTime.MinValue;
		var best = Store.Data.Scores.Where(s => s.Type == board && s.When >= since).GroupBy(s => s.DeviceId)
			.Select(g => g.OrderByDescending(s => s.Value).ThenBy(s => s.Time).First())
			.OrderByDescending(s => s.Value).ThenBy(s => s.Time).ToList();
		if (best.Count == 0) return "0";
		var sb = new StringBuilder("1,");
		int mine = best.FindIndex(s => s.DeviceId == r["deviceID"]);
		sb.Append(mine < 0 ? "0," : (mine + 1) + "," + best[mine].Name + "," + best[mine].Value + "," + Num(best[mine].Time) + ",");
		int start = Math.Max(0, r.Int("startIndex")), end = Math.Min(best.Count, start + Math.Min(25, r.Int("endIndex", 25)));
		for (int i = start; i < end; i++) sb.Append(i + 1).Append(',').Append(best[i].Name).Append(',').Append(best[i].Value).Append(',').Append(Num(best[i].Time)).Append(',');
		return sb.ToString();
	}

	// type classic|arcade, deviceID, name, score, time, hash = Encrypt(deviceID + name + score + time + secret): "1" kept, "0" refused.
	static string SubmitScore(Request r)
	{
		if (r["hash"] != Auth.Encrypt(r["deviceID"] + r["name"] + r["score"] + r["time"] + GameServerHost.Secret)) return "0";
		if ((r["type"] != "classic" && r["type"] != "arcade") || string.IsNullOrEmpty(r["deviceID"]) || !int.TryParse(r["score"], out int score)
			|| !float.TryParse(r["time"], NumberStyles.Float, CultureInfo.InvariantCulture, out float time)) return "0";
		Store.Data.Scores.Add(new Score { DeviceId = r["deviceID"], Type = r["type"], Name = (r["name"] ?? "").Replace(",", " "), Value = score, Time = time, When = DateTime.UtcNow });
		return "1";
	}
}
