using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;

public class PlatformTests : IDisposable
{
	readonly string data = Path.Combine(Path.GetTempPath(), "platform-" + Guid.NewGuid().ToString("N"));
	readonly string today = DateTime.UtcNow.Year + "-" + DateTime.UtcNow.Month + "-" + DateTime.UtcNow.Day;
	readonly Dictionary<string, string> settings = new Dictionary<string, string>(EngineHost.Settings);

	// A fresh phone (data folder, device) and web server on a free port, the retention hosts mapped onto it.
	public PlatformTests()
	{
		EngineHost.Reset();
		Store.Open(null);
		string url = GameServerHost.Start();
		string host = new Uri(url).Authority;
		lock (Store.Lock) GameServerHost.Received.Clear();
		EngineHost.Settings["dataDir"] = data;
		EngineHost.Settings["server"] = url;
		EngineHost.Settings["hostMap"] = "retention.example=" + host + ";retention-test.example=" + host;
		EngineHost.Settings["deviceId"] = "test-device";
		EngineHost.Init();
	}

	public void Dispose()
	{
		GameServerHost.Stop();
		EngineHost.Reset();
		EngineHost.Settings = settings;
		for (int i = 0; i < utils.Length; i++) UtilsField(utilsFields[i]).SetValue(null, utils[i]);
		if (Directory.Exists(data)) Directory.Delete(data, true);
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
		FreshCommonUtils();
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

	// CommonUtils keeps its list and the path of its cached copy in statics for the whole process: a test starts them as at a fresh
	// launch and gives them back as it found them, so later tests don't use a deleted data folder.
	static readonly string[] utilsFields = { "pProfanityFilterGrabberWWW", "aProfanityList", "iProfanityListItems", "bHaveProfanityList", "bProfanityListOutDated", "sProfanityFile" };
	static FieldInfo UtilsField(string name) => typeof(CommonUtils).GetField(name, BindingFlags.NonPublic | BindingFlags.Static);
	readonly object[] utils = utilsFields.Select(f => UtilsField(f).GetValue(null)).ToArray();

	static void FreshCommonUtils()
	{
		object[] fresh = { null, null, 0, false, false, System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + "/Documents/Profanity" };
		for (int i = 0; i < fresh.Length; i++) UtilsField(utilsFields[i]).SetValue(null, fresh[i]);
	}

	[Fact]
	public void WordFilterFetchesTheListCachesItAndStarsListedWords()
	{
		const string line = "you Stupid l0ser, hello";
		FreshCommonUtils();
		Assert.Equal(line, CommonUtils.FilterStringForProfanity(line));

		Boot();
		Assert.True(Until(() => CommonUtils.FilterStringForProfanity(line) != line));
		Assert.Equal("you ****** *****, hello", CommonUtils.FilterStringForProfanity(line));
		Assert.Single(Received("profanity"));
		Assert.True(File.Exists(Path.Combine(data, "Documents", "Profanity")));

		// next launch: the list comes from the cached file, the server is not asked again
		FreshCommonUtils();
		EngineHost.Frame();
		Assert.Equal("you ****** *****, hello", CommonUtils.FilterStringForProfanity(line));
		Assert.Single(Received("profanity"));
	}

	[Fact]
	public void IOUtilReadsBackWhatItWroteAndTakesCrcOfAByteRange()
	{
		Directory.CreateDirectory(data);
		string path = Path.Combine(data, "io.bin");
		IOUtil.IOU_OpenFile(path, EIOUMode.IOUMODE_WRITE);
		IOUtil.IOU_WriteString("123456789");
		IOUtil.IOU_WriteInt(-7);
		IOUtil.IOU_WriteFloat(3.25f);
		IOUtil.IOU_WriteString("tower é");
		IOUtil.IOU_CloseFile();
		Assert.Equal(4 + 9 + 4 + 4 + 4 + 8, IOUtil.IOU_FileSize(path));

		IOUtil.IOU_OpenFile(path, EIOUMode.IOUMODE_READ);
		Assert.Equal(0xCBF43926u, IOUtil.IOU_GetCRCForFileSection(4, 13));
		Assert.Equal("123456789", IOUtil.IOU_ReadString());
		Assert.Equal(-7, IOUtil.IOU_ReadInt());
		Assert.Equal(3.25f, IOUtil.IOU_ReadFloat());
		Assert.Equal("tower é", IOUtil.IOU_ReadString());
		Assert.Equal(IOUtil.IOU_FileSize(path), IOUtil.IOU_FileTell());
		Assert.Equal(0, IOUtil.IOU_ReadInt());
		IOUtil.IOU_FileSeekFromStart(0);
		Assert.Equal(9, IOUtil.IOU_ReadInt());
		IOUtil.IOU_CloseFile();

		IOUtil.IOU_OpenMemoryFile(System.Text.Encoding.ASCII.GetBytes("00002\r\nab"), EIOUMode.INPUT);
		Assert.Equal("00002", System.Text.Encoding.ASCII.GetString(IOUtil.IOU_ReadBytes(5)));
		Assert.Equal(2, IOUtil.IOU_ReadBytes(2).Length);
		Assert.Equal("ab", System.Text.Encoding.ASCII.GetString(IOUtil.IOU_ReadBytes(10)));
		IOUtil.IOU_CloseFile();
	}
}
