// Stand-in for the game's web servers: the client's EncryptString (lowercase hex SHA-1 of the UTF-8 text)
// and the check of the auth block the game-server requests carry.
using System;
using System.Security.Cryptography;
using System.Text;

public static class Auth
{
	public static string ProtocolVersion = "2.2";

	public static string Encrypt(string s) => Convert.ToHexStringLower(SHA1.HashData(Encoding.UTF8.GetBytes(s ?? "")));

	// Null when the block is good, else the error reply: "0,7" (AppVersionOutdated) or "0,1" (ServerError).
	public static string Check(Request r)
	{
		if (r["protocolVersion"] != ProtocolVersion) return "0,7";
		return r["hash"] == Encrypt(r["uniqueUserID"] + r["userName"] + r["encyptID"] + GameServerHost.Secret) ? null : "0,1";
	}
}
