using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

public class PlatformTests : GameTest
{
	readonly string data = Path.Combine(Path.GetTempPath(), "platform-" + Guid.NewGuid().ToString("N"));
	readonly string today = DateTime.UtcNow.Year + "-" + DateTime.UtcNow.Month + "-" + DateTime.UtcNow.Day;

	// A fresh phone (data folder, device) and web server on a free port, the retention hosts mapped onto it.
	public PlatformTests()
	{
		string url = GameServerHost.Start();
		string host = new Uri(url).Authority;
		EngineHost.Settings["server"] = url;
		EngineHost.Settings["hostMap"] = "retention.example=" + host + ";retention-test.example=" + host;
		EngineHost.Settings["deviceId"] = "test-device";
		Launch(data);
	}

	static List<Request> Received(string prefix)
	{
		lock (Store.Lock) return GameServerHost.Received.Where(r => r.Path.StartsWith(prefix)).ToList();
	}

	static bool Until(Func<bool> done)
	{
		for (int i = 0; i < 500; i++) { EngineHost.Frame(); if (done()) return true; Thread.Sleep(10); }
		return false;
	}

	static void Boot()
	{
		Scenes.Register();
		Application.LoadLevel(Scenes.Boot);
		EngineHost.Frames(2);
	}

	// The game counts a launch each time it comes back to the front; the upload is fire and forget, so wait for the posts expected.
	static List<Request> Resume(int times, int posts)
	{
		for (int i = 0; i < times; i++) { EngineHost.Pause(true); EngineHost.Pause(false); }
		Until(() => Received("submitRetentionData").Count >= posts);
		return Received("submitRetentionData");
	}

	[Fact]
	public void RetentionCountsLaunchesInTheFileAndPostsTheHistory()
	{
		Boot();
		var posts = Resume(1, 1);
		Assert.True(File.Exists(Path.Combine(data, "Documents", "Retention.bin")));
		Assert.Single(posts);
		var first = posts[0].Form;
		Assert.Equal(Auth.Encrypt("test-device"), first["deviceID"]);
		Assert.Equal("iPhone3,1", first["hardware"]);
		Assert.Equal(SysInfoLibPlugin.SI_GetAppVersion(), first["appVersion"]);
		Assert.Equal(today, first["firstRun"]);
		Assert.Equal(today, first["startDay1"]);
		Assert.Equal("1", first["startCount1"]);
		Assert.False(first.ContainsKey("startDay2"));

		// launches 2 to 4 only count; the 5th of the day posts again, read back from the file
		posts = Resume(4, 2);
		Assert.Equal(2, posts.Count);
		Assert.Equal("5", posts[1]["startCount1"]);
		Assert.Equal(today, posts[1]["firstRun"]);
	}

	[Fact]
	public void RetentionFileWithBrokenCrcStartsAfresh()
	{
		Boot();
		Resume(2, 1);
		string file = Path.Combine(data, "Documents", "Retention.bin");
		byte[] bytes = File.ReadAllBytes(file);
		bytes[bytes.Length - 1] ^= 0x55;
		File.WriteAllBytes(file, bytes);

		var posts = Resume(1, 2);
		Assert.Equal(2, posts.Count);
		Assert.Equal("1", posts[1]["startCount1"]);
	}

	[Fact]
	public void WordFilterFetchesTheListCachesItAndStarsListedWords()
	{
		const string line = "you Stupid l0ser, hello";
		Assert.Equal(line, CommonUtils.FilterStringForProfanity(line));

		Boot();
		Assert.True(Until(() => CommonUtils.FilterStringForProfanity(line) != line));
		Assert.Equal("you ****** *****, hello", CommonUtils.FilterStringForProfanity(line));
		Assert.Single(Received("profanity"));
		Assert.True(File.Exists(Path.Combine(data, "Documents", "Profanity")));

		// next launch: the list comes from the cached file, the server is not asked again
		NewProcess();
		EngineHost.Frame();
		Assert.Equal("you ****** *****, hello", CommonUtils.FilterStringForProfanity(line));
		Assert.Single(Received("profanity"));
	}
}
