/*
 * Drives the collection, unit list, gift box and mission screens through the engine host, and
 * checks both what they show and the game server's record of the user. Each test registers a fresh
 * user and marks its tutorial done on the server record. It then works each screen by messages to
 * its manager and waits with Play.Until for the text or record it expects.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests;

public class CollectionTests
{
	/// <summary>The server's record of the user playing now.</summary>
	static GameServer.User Me()
	{
		// Matches the record whose Sid equals the session id the client keeps in PlayerPrefs under
		// "sid", so it follows whichever session this device holds at the moment.
		return GameServer.Server.FindBy(u => u.Sid == PlayerPrefs.GetString("sid"));
	}

	/// <summary>A new user, past the tutorial.</summary>
	static void NewUser(string name)
	{
		Play.Register(name);
		Play.UntilScene("Tutorial");
		// Set straight on the server record, so later screens treat the user as past the tutorial
		// without it being played.
		Me().TutorialEnd = true;
	}

	/// <summary>A gift sent as the game sends one (Access.SendGift), landing in the box.</summary>
	static void SendGift(int type, int no, int num)
	{
		// Counted before sending, so the wait below ends on this gift's arrival and not on one
		// already in the box.
		int count = Me().Gifts.Count;
		new GameObject("Access").AddComponent<Access>().SendGift(2, type, no, num);
		Play.Until(() => Me().Gifts.Count > count);
	}

	[Fact]
	public void TheCollectionShowsAUnitAndMakesItTheLeaderOfTheHomePage()
	{
		NewUser("Kuma");
		EngineHost.LoadScene("KumaList");
		Play.Until(() => Play.Shown("PageText") == "1/2");
		Assert.Equal("Lv 1\nS:100\nC:10", Play.Shown("KumaIcon2/KumaIconButton/KumaIconText"));
		Play.Send("KumaListManager", "KumaIconButton", 2);
		Assert.Equal("トマトくま", Play.Shown("KumaNameText"));
		Play.Send("KumaListManager", "LeaderButton");
		// The leader changes on the server only once the request is answered, so the test waits
		// instead of asserting.
		Play.Until(() => Me().Leader == 2);
		EngineHost.LoadScene("Mypage");
		// The rows are made with the remaining time; the player's own row is in the friend panel, shown or not.
		Play.Until(() => Play.Shown("textRemainTime") != "");
		var ownRow = GameObject.Find("FriendRankingPanel/RankingContent/" + Me().Id).GetComponent<MypageRankingRow>();
		// Ranking rows are named by user id under RankingContent, and leader 2 must give the
		// sprite loaded from KumaList/2.
		Assert.Equal(Resources.Load<Sprite>("KumaList/2"), ownRow.imageLeader.sprite);
	}

	[Fact]
	public void TheUnitGridSelectsAnOwnedUnitAndSetsItAsLeader()
	{
		NewUser("Grid");
		EngineHost.LoadScene("UnitList");
		Play.Until(() => Play.Shown("UnitNameText") == "にんじんくま");
		Play.Send("objUnitGrid(Clone)#1", "Select");
		Play.Until(() => Play.Shown("UnitNameText") == "トマトくま");
		Assert.Equal("1 / 99", Play.Shown("UnitLevelText"));
		Play.Send("UnitListManager", "OnClickSetLeader");
		Play.Until(() => Me().Leader == 2 && UnitListManager.leaderUnitGrid.listUnitKey == 1);
	}

	[Fact]
	public void AUnitGiftLevelsUpAnOwnedUnitAndTakingAllTakesTheRest()
	{
		NewUser("Gifts");
		SendGift(2, 1, 3);
		SendGift(1, 2, 200);
		EngineHost.LoadScene("Gift");
		Play.Until(() => Play.Shown("content/1/Text") == "シェア特典\nにんじんくま×3が届いています");
		// the row's own button, once it has started
		EngineHost.Step();
		EngineHost.FindActive("content/1/Button").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
		// From level 1, the three units sent raise it to 1 + 3 = 4, which Units[1] confirms at the
		// end of the test.
		Assert.Equal("Lv.1 → Lv.4", Play.Shown("CheckPanelLevelText"));
		Play.Send("GiftManager", "CheckYesButton");
		Play.Until(() => Play.Shown("ResultPanelLevelText") == "Lv.1 → Lv.4");
		Play.Send("GiftManager", "ResultCloseButton");
		Play.Until(() => Play.Shown("content/0/Text") == "シェア特典\nくまコイン×200が届いています");
		Play.Send("GiftManager", "CheckAllButton");
		Play.Send("GiftManager", "CheckAllYesButton");
		Play.Until(() => Play.Shown("CoinNumText") == "200");
		Assert.Equal(4, Me().Units[1]);
	}

	[Fact]
	public void AHeartPastTheLimitStaysInTheBox()
	{
		NewUser("Hearts");
		SendGift(1, 1, 95);
		EngineHost.LoadScene("Gift");
		Play.Until(() => Play.Shown("content/0/Text") != null);
		Play.Send("GiftManager", "CheckButton", 0);
		Play.Send("GiftManager", "CheckYesButton");
		Play.Until(() => Play.Shown("HeartNumText") == "100");
		SendGift(1, 1, 1);
		EngineHost.LoadScene("Gift");
		Play.Until(() => Play.Shown("content/0/Text") == "シェア特典\nハート×1が届いています");
		Play.Send("GiftManager", "LimitOverCloseButton");
		Play.Send("GiftManager", "CheckButton", 0);
		Play.Send("GiftManager", "CheckYesButton");
		// With the first 95 hearts taken the count shows 100, so the single heart sent next is
		// refused with the limit-over panel and stays the only gift in the box.
		Play.Until(() => EngineHost.FindActive("LimitOverPanelBase") != null);
		Assert.Single(Me().Gifts);
		Assert.Equal("100", Play.Shown("HeartNumText"));
	}

	[Fact]
	public void TheMissionListShowsEachMissionAndMarksTheAchievedOne()
	{
		NewUser("Missions");
		// Two more owned units bring the collect-five mission on panel 5 to achieved, while panel
		// 4 stays unachieved.
		Me().Units[4] = Me().Units[5] = 1;
		EngineHost.LoadScene("Mission");
		Play.Until(() => Play.Shown("MissionPanel7/Text") == "ベジくまポット購入回数3回\nくま缶×3");
		Assert.Equal("スコアを合計5000稼ぐ\nくまコイン×100", Play.Shown("MissionPanel1/Text"));
		Assert.Equal("ベジくまを5体収集\nかぼちゃくま×1", Play.Shown("MissionPanel5/Text"));
		Assert.Equal("達成", Play.Shown("MissionPanel5/CheckButton/Text"));
		Assert.Null(Play.Shown("MissionPanel4/CheckButton/Text"));
	}
}
