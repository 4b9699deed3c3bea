using UnityEngine;
using Xunit;

namespace Game.Tests;

public class StartTests
{
	[Fact]
	public void SplashLeadsThroughOpeningToTopOnATap()
	{
		Play.Begin("Splash");
		Play.UntilScene("Opening");
		// A press held for one stepped frame and then released is the tap that leaves Opening.
		EngineHost.SetMouse(new Vector3(300, 500, 0), true);
		EngineHost.Step();
		EngineHost.SetMouse(new Vector3(300, 500, 0), false);
		Play.UntilScene("Top");
		Assert.Equal("Ver.1.0.0", Play.Shown("textAppVersion"));
	}

	[Fact]
	public void StartOnANewDeviceReachesRegistration()
	{
		Play.Begin("Top");
		Play.Send("TopManager", "StartButton");
		Play.UntilScene("Resistration");
		Assert.NotEqual("", PlayerPrefs.GetString("deviceToken"));
	}

	[Fact]
	public void RegisteringStoresTheHashAndLoadsTheHomePage()
	{
		Play.Register("Taro");
		Assert.Contains(GameServer.Server.Users.Values, u => u.Name == "Taro" && u.Hash == PlayerPrefs.GetString("userHash"));
	}

	[Fact]
	public void ANameTooLongIsRefusedWithItsWarning()
	{
		Play.Begin("Top");
		Play.Send("TopManager", "StartButton");
		Play.UntilScene("Resistration");
		// This 19-character name is refused: the scene stays and no userHash is stored.
		Play.Send("username", "set_text", "AVeryLongPlayerName");
		Play.Send("ResistrationManager", "ResistrationButton");
		Play.Until(() => Play.Shown("WarningText") == "※お名前が長すぎます");
		Assert.Equal("Resistration", Application.loadedLevelName);
		Assert.Equal("", PlayerPrefs.GetString("userHash"));
	}

	[Fact]
	public void AnErrorCodeFromTheServerShowsTheErrorScreen()
	{
		Play.Begin("Top");
		GameServer.Server.Maintenance = true;
		try
		{
			Play.Send("TopManager", "StartButton");
			Play.UntilScene("Error");
			Play.Until(() => Play.Shown("ErrorText") == "ただいまメンテナンス中です\nしばらくお待ちください\n");
		}
		finally { GameServer.Server.Maintenance = false; }
	}

	[Fact]
	public void AnotherAppVersionOnTheServerShowsTheUpdateScreen()
	{
		// the server stand-in is started before its version is set
		Play.Begin("Top");
		// Registration still reaches Mypage, after which the version differing from the client's
		// sends the game to Error with the version-up button.
		GameServer.Server.AppVersion = "1_0_1";
		try
		{
			Play.Register("Kenta");
			Play.UntilScene("Error");
			Play.Until(() => Play.Shown("ErrorText") == "\n新しいバージョンのアプリが\nリリースされています。");
			Assert.NotNull(EngineHost.FindActive("VersionUpButtonObj"));
		}
		finally { GameServer.Server.AppVersion = "1_0_0"; }
	}
}
