using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;

// Receives the online manager's callbacks as the screens on the menu object do.
public class OnlineCallbackLog : MonoBehaviour
{
	public List<string> calls = new List<string>();
	public void OnlineConfirmUserExistCallback(bool found) { calls.Add("ConfirmUserExist:" + found); }
	public void OnlineFindRandomOpponentCallback(bool found) { calls.Add("FindRandom:" + found); }
	public void OnlineCheckRandomOpponentAvailableCallback(bool found) { calls.Add("CheckRandom:" + found); }
	public void OnlineFindSpecifiedOpponentCallback() { calls.Add("FindSpecified"); }
	public void OnlineResumeGameCompletedCallback() { calls.Add("Resume"); }
	public void OnlineDataUpdateCompletedCallback() { calls.Add("DataUpdate"); }
}

public class OnlineTests : IDisposable
{
	readonly string data = Path.Combine(Path.GetTempPath(), "online-" + Guid.NewGuid().ToString("N"));
	OnlineMultiplayerManagerScript mgr;
	OnlineCallbackLog log;

	public OnlineTests()
	{
		EngineHost.Reset();
		Store.Open(null);
		OnlineRoutes.Maintenance = false;
		GameServerHost.Secret = "local-secret";
		EngineHost.Settings["dataDir"] = data;
		EngineHost.Settings["server"] = GameServerHost.Start();
		EngineHost.Settings["secret"] = "local-secret";
		EngineHost.Init();
		NewPhone();
	}

	public void Dispose()
	{
		GameServerHost.Stop();
		OnlineRoutes.Maintenance = false;
		EngineHost.Reset();
		if (Directory.Exists(data)) Directory.Delete(data, true);
	}

	// The persistent object of scene 0 with the manager, and the menu object it calls back.
	void NewPhone()
	{
		EngineHost.Reset();
		GameObject app = new GameObject("ApplicationController");
		mgr = (OnlineMultiplayerManagerScript)app.AddComponent(typeof(OnlineMultiplayerManagerScript));
		GameObject menu = new GameObject("MenuController");
		log = (OnlineCallbackLog)menu.AddComponent(typeof(OnlineCallbackLog));
		mgr.clientGameObject = menu;
	}

	static void Until(Func<bool> done)
	{
		for (int i = 0; i < 500 && !done(); i++) { EngineHost.Frame(); Thread.Sleep(5); }
		Assert.True(done(), "timed out");
	}

	OnlineMgrErrorCodes Check(string name, string email, string device)
	{
		mgr.ClearError();
		mgr.StartCoroutine(mgr.CheckUsernameAvailable(name, email, device));
		Until(() => !mgr.GetRegistrationInProgress());
		return mgr.GetError();
	}

	OnlineMgrErrorCodes Register(string name, string email, string device)
	{
		mgr.ClearError();
		mgr.StartCoroutine(mgr.RegisterAccount(name, email, device));
		Until(() => !mgr.GetRegistrationInProgress());
		return mgr.GetError();
	}

	OnlineMgrErrorCodes Connect(string name, string email, string device)
	{
		mgr.ClearError();
		mgr.StartCoroutine(mgr.ConnectToServer(name, email, device));
		Until(() => (mgr.GetSuccessfullyConneted() || mgr.GetError() != OnlineMgrErrorCodes.None) && !mgr.IsUpdatingGames());
		return mgr.GetError();
	}

	int SignUp(string name, string email, string device)
	{
		NewPhone();
		Assert.Equal(OnlineMgrErrorCodes.None, Register(name, email, device));
		Assert.Equal(OnlineMgrErrorCodes.None, Connect(name, email, device));
		return mgr.GetUserUniqueID();
	}

	string Callback(string prefix)
	{
		Until(() => log.calls.Exists(c => c.StartsWith(prefix)));
		return log.calls.Find(c => c.StartsWith(prefix));
	}

	[Fact]
	public void RegisterThenTakenNameGetsSuggestionsAndTakenEmailIsRefused()
	{
		Assert.Equal(OnlineMgrErrorCodes.AccountDoesNotExist, Connect("ann", "ann@mail", "dev-a"));
		Assert.Equal(OnlineMgrErrorCodes.AccountDoesNotExist, Check("ann", "ann@mail", "dev-a"));
		Assert.Equal(OnlineMgrErrorCodes.None, Register("ann", "ann@mail", "dev-a"));
		Assert.Equal(OnlineMgrErrorCodes.None, Connect("ann", "ann@mail", "dev-a"));
		Assert.True(mgr.GetUserUniqueID() > 0);
		Assert.Equal("Rookie", mgr.GetUserRank());
		Assert.Equal(OnlineMgrErrorCodes.AccountAlreadyExists, Check("ann", "ann@mail", "dev-a"));

		NewPhone();
		Assert.Equal(OnlineMgrErrorCodes.UsernameAlreadyUsed, Check("ann", "bob@mail", "dev-b"));
		Assert.Equal(3, mgr.GetNumberSuggestedUsernames());
		Assert.Equal("ann1", mgr.GetSuggestedUsername(0));
		Assert.Equal(OnlineMgrErrorCodes.EmailAddressAlreadyUsed, Register("bob", "ann@mail", "dev-b"));
		Assert.Equal(OnlineMgrErrorCodes.None, Register(mgr.GetSuggestedUsername(0), "bob@mail", "dev-b"));
	}

	[Fact]
	public void AccountOnAnotherDeviceIsRefused()
	{
		SignUp("ann", "ann@mail", "dev-a");
		NewPhone();
		Assert.Equal(OnlineMgrErrorCodes.InvalidPassword, Connect("ann", "ann@mail", "dev-b"));
		Assert.False(mgr.GetSuccessfullyConneted());
		Assert.Equal(OnlineMgrErrorCodes.AccountAlreadyExists, Check("ann", "ann@mail", "dev-b"));
		Assert.Equal(OnlineMgrErrorCodes.InvalidPassword, Register("ann", "ann@mail", "dev-b"));
		// a Game Center name held by another device is just taken
		Assert.Equal(OnlineMgrErrorCodes.None, Register("gc_Cy", null, "dev-c"));
		Assert.Equal(OnlineMgrErrorCodes.UsernameAlreadyUsed, Check("gc_Cy", null, "dev-b"));
		Assert.Equal("Cy", mgr.GetCleanedGCUserName("gc_Cy"));
	}

	[Fact]
	public void BadHashMaintenanceAndLostServerAreReported()
	{
		EngineHost.Settings["secret"] = "not-the-server-secret";
		Assert.Equal(OnlineMgrErrorCodes.ServerError, Check("ann", "", "dev-a"));
		EngineHost.Settings["secret"] = "local-secret";
		OnlineRoutes.Maintenance = true;
		Assert.Equal(OnlineMgrErrorCodes.ServerDownForMaintenance, Connect("ann", "", "dev-a"));
		OnlineRoutes.Maintenance = false;
		GameServerHost.Stop();
		Assert.Equal(OnlineMgrErrorCodes.ServerError, Register("ann", "", "dev-a"));
	}

	[Fact]
	public void RandomOpponentIsFoundOnlyWhenSomeoneWaits()
	{
		int ann = SignUp("ann", "", "dev-a");
		mgr.SetState(OnlineMgrState.CheckRandomOpponentAvailable);
		Assert.Equal("CheckRandom:False", Callback("CheckRandom"));
		Assert.Equal(OnlineMgrErrorCodes.RandomMatchNotFound, mgr.GetError());
		mgr.FindRandomOpponent();
		Assert.Equal("FindRandom:False", Callback("FindRandom"));
		Assert.Equal(OnlineMgrErrorCodes.RandomMatchNotFound, mgr.GetError());

		SignUp("bob", "", "dev-b");
		mgr.SetState(OnlineMgrState.CheckRandomOpponentAvailable);
		Assert.Equal("CheckRandom:True", Callback("CheckRandom"));
		mgr.FindRandomOpponent();
		Assert.Equal("FindRandom:True", Callback("FindRandom"));
		Assert.Equal(ann, mgr.userOnlineGames.m_currentGameOpponentID);
		Assert.Equal("ann", mgr.GetCurrentGameOpponentDisplayName());
		Assert.True(mgr.userOnlineGames.m_createNewGame && mgr.userOnlineGames.m_newGameIsRandomGame);
		Assert.Equal(OnlineMgrState.Process, mgr.onlineCurrentState);
	}

	[Fact]
	public void SearchFindsByNameAndEmailAndChallengeChecksTheUser()
	{
		int ann = SignUp("gc_Ann", "", "dev-a");
		SignUp("bob", "bob@mail", "dev-b");
		mgr.FindSpecifiedOpponent("an");
		Callback("FindSpecified");
		Assert.Equal(1, mgr.GetNumberUsersFound());
		Assert.Equal("gc_Ann", mgr.GetSearchResultUsername(0));
		Assert.Equal("Ann", mgr.GetSearchResultUserDisplayName(0));
		Assert.True(mgr.GetUserNameHasGameCentre(mgr.GetSearchResultUsername(0)));
		log.calls.Clear();
		mgr.FindSpecifiedOpponent("nobody");
		Callback("FindSpecified");
		Assert.Equal(0, mgr.GetNumberUsersFound());

		mgr.StartGameAgainstUser(999);
		Assert.Equal("ConfirmUserExist:False", Callback("ConfirmUserExist"));
		Assert.Equal(OnlineMgrErrorCodes.AccountDoesNotExist, mgr.GetError());
		log.calls.Clear();
		mgr.StartGameAgainstUser(ann);
		Assert.Equal("ConfirmUserExist:True", Callback("ConfirmUserExist"));
		Assert.Equal("Ann", mgr.GetCurrentGameOpponentDisplayName());
		Assert.Equal(20f, mgr.GetEarnedXpForWinner());
	}

	[Fact]
	public void OpponentWithoutFreeSlotsIsRefused()
	{
		int ann = SignUp("ann", "", "dev-a");
		SignUp("bob", "", "dev-b");
		lock (Store.Lock)
			for (int i = 0; i < OnlineRoutes.MaxActiveGames; i++)
				Store.Data.Games.Add(new Game { Id = 100 + i, PlayerOne = ann, PlayerTwo = 1000 + i, Turn = ann, LastMove = DateTime.UtcNow });
		mgr.StartGameAgainstUser(ann);
		Assert.Equal("ConfirmUserExist:False", Callback("ConfirmUserExist"));
		Assert.Equal(OnlineMgrErrorCodes.UserMaxNumberGamesReached, mgr.GetError());
		Assert.Equal("ann", mgr.GetCurrentGameOpponentDisplayName());
	}
}
