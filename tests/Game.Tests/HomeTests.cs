/*
 * Tests the home page and the screens it opens. Users are prepared partly through the game client
 * and partly by calling the server's PHP endpoints over HTTP with a user's session id. Player
 * registers and ends the tutorial, Score posts normal and maniac scores, and Friends makes two
 * users offer to each other. After Home loads the page, tests message MypageManager and check
 * texts, button state, the web views, the ad clients and console output.
 */
using System.Reflection;
using GameServer;
using GoogleMobileAds.Android;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests;

public class HomeTests
{
	static readonly HttpClient Http = new HttpClient();

	/// <summary>A user registered on a new device, past the tutorial the server sends a new user to.</summary>
	static User Player(string name)
	{
		Play.Register(name);
		Play.UntilScene("Tutorial");
		// The record whose Sid matches the session just stored, so the returned user is the one
		// this device now plays.
		var user = Server.FindBy(u => u.Sid == PlayerPrefs.GetString("sid"));
		Call(user, "set_tutorial_end.php");
		return user;
	}

	/// <summary>An endpoint called through the server with the user's session, as another device would.</summary>
	static string Call(User user, string php, string query = "", string param = null)
	{
		// The query is appended after an &, which is left trailing when the query is empty.
		var url = "http://game-server.example/app/" + php + "?sid=" + user.Sid + "&" + query;
		var form = new FormUrlEncodedContent(new Dictionary<string, string> { { "param", param ?? "" } });
		// Uses GET when no param is given and otherwise POSTs param as a form field; .Result
		// blocks until the answer arrives.
		return (param == null ? Http.GetAsync(url) : Http.PostAsync(url, form)).Result.Content.ReadAsStringAsync().Result;
	}

	static void Score(User user, int score, int maniac, int coin = 0)
	{
		// The first post sets the normal score and coins with maniac 0, and the second the maniac
		// score with maniac 1 and no coins; values go as JSON strings.
		Call(user, "set_user_score.php", "", "{\"score\":\"" + score + "\",\"coin\":\"" + coin + "\",\"maniac\":\"0\"}");
		Call(user, "set_user_score.php", "", "{\"score\":\"" + maniac + "\",\"coin\":\"0\",\"maniac\":\"1\"}");
	}

	/// <summary>Hanako, then Taro on this device, friends (each offered to the other), with scores.</summary>
	static (User taro, User hanako) Friends()
	{
		var hanako = Player("Hanako");
		// Taro registers last, so the device plays as Taro.
		var taro = Player("Taro");
		Score(hanako, 8000, 5000);
		Score(taro, 12000, 3000, 300);
		Call(hanako, "friend_search.php", "offer=1&target_id=" + taro.Id, "{\"comment\":\"\"}");
		Call(taro, "friend_search.php", "offer=1&target_id=" + hanako.Id, "{\"comment\":\"\"}");
		return (taro, hanako);
	}

	static void Home()
	{
		Application.LoadLevel("Mypage");
		EngineHost.Step();
		Play.Until(() => Play.Shown("textRemainTime")?.StartsWith("残り") == true);
	}

	static string Row(string panel, User user, string child)
	{
		return panel + "/RankingContent/" + user.Id + "/" + child;
	}

	static WebViewObject View(string obj, Type script)
	{
		var display = EngineHost.FindActive(obj).GetComponent(script);
		// The view is a private field of the display script, read by reflection from the component
		// found for the given type.
		return (WebViewObject)script.GetField("webViewObject", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(display);
	}

	[Fact]
	public void TheHomePageShowsTheCountsBadgesAndTheScoreStillNeededForManiac()
	{
		var taro = Player("Taro");
		var jiro = Player("Jiro");
		Score(jiro, 9500, 0, 40);
		Call(taro, "friend_search.php", "offer=1&target_id=" + jiro.Id, "{\"comment\":\"\"}");
		Home();
		// Each count and badge comes with its own request.
		Play.Until(() => Play.Shown("CoinNumText") == "40" && Play.Shown("FriendBikkuriImage/FriendBikkuriText") != null
			&& Play.Shown("GiftBikkuriImage/GiftBikkuriText") != null && Play.Shown("OshiraseBikkuriImage/OshiraseBikkuriText") != null
			&& Play.Shown("ForUnlockManiac/textForUnlockManiac") == "マニアック解禁まであと500点");
		// Jiro registered last and the page is his: 40 coins from his score post, 9500 points with
		// 500 still wanted, and a new user's heart and can counts.
		Assert.Equal("5", Play.Shown("HeartNumText"));
		Assert.Equal("0", Play.Shown("KumakanNumText"));
	}

	[Fact]
	public void HeartsSpentShowTheirCountAndTheNextHeartsTimer()
	{
		var taro = Player("Taro");
		Call(taro, "game_play.php");
		Call(taro, "game_play.php");
		Home();
		// Two plays take two of the five hearts, leaving 3, and start the recovery timer.
		Play.Until(() => Play.Shown("HeartNumText") == "3" && Play.Shown("RecoverTimeText")?.StartsWith("14:") == true);
		Application.LoadLevel("HeartBuy");
		Play.UntilScene("HeartBuy");
		Play.Until(() => Play.Shown("HeartNumText") == "3");
	}

	[Fact]
	public void RankingsShowFriendsAroundAndTopForBothModesWithTheOwnRowMarked()
	{
		var (taro, hanako) = Friends();
		Home();
		Play.Until(() => Play.Shown(Row("FriendRankingPanel", hanako, "textScore")) == "8000");
		Assert.Equal("Taro", Play.Shown(Row("FriendRankingPanel", taro, "textName")));
		// The player's own row is marked by a red name.
		Assert.Equal(Color.red, EngineHost.FindActive(Row("FriendRankingPanel", taro, "textName")).GetComponent<Text>().color);
		Assert.StartsWith("残り", Play.Shown("textRemainTime"));
		Play.Send("MypageManager", "ChangeShowRanking");
		// ChangeShowRanking switches to the ranking around the player, where Taro's 12000 shows.
		Assert.Equal("12000", Play.Shown(Row("AroundRankingPanel", taro, "textScore")));
		Play.Send("MypageManager", "ChangeShowGameMode");
		Assert.Equal("マニアック", Play.Shown("textBtnChangeRankingGameMode"));
		// ChangeShowGameMode switches to maniac, where Taro's maniac score of 3000 shows.
		Assert.Equal("3000", Play.Shown(Row("AroundRankingManiacPanel", taro, "textScore")));
	}

	[Fact]
	public void AHeartSentFromTheManiacRankingGreysTheFriendsButtonAndCountsDown()
	{
		var (taro, hanako) = Friends();
		Home();
		Play.Send("MypageManager", "ChangeShowGameMode");
		Play.Send("MypageManager", "HeartButtonCheck", hanako.Id);
		Assert.Equal("Hanakoさんに\nハートをプレゼントします", Play.Shown("HeartSendCheckBase/HeartSendCheckPanel/HeartSendCheckText"));
		Play.Send("MypageManager", "HeartButtonCheckOK");
		var limit = Row("FriendRankingManiacPanel", hanako, "LimitPanel/LimitTime");
		Play.Until(() => Play.Shown(limit) != null);
		for (int i = 0; i < 10; i++) EngineHost.Step();
		// The limit must outlast ten more frames, not vanish once drawn.
		Assert.NotNull(Play.Shown(limit));
		Assert.False(EngineHost.FindActive(Row("FriendRankingManiacPanel", hanako, "HeartButton")).GetComponent<Button>().interactable);
		// The heart reaches Hanako's box on the server, marked as from Taro.
		Assert.Contains(hanako.Gifts, g => g.From == "Taro");
	}

	[Fact]
	public void AHeartSentTwiceToTheSameFriendInADayIsRefused()
	{
		var (taro, hanako) = Friends();
		// The day's heart is sent directly, so the page already shows the limit, and a second send
		// through it ends on the error screen.
		Call(taro, "heart_send.php", "target=" + hanako.Id);
		Home();
		Play.Until(() => Play.Shown(Row("FriendRankingPanel", hanako, "LimitPanel/LimitTime")) != null);
		Play.Send("MypageManager", "HeartButtonCheck", hanako.Id);
		Play.Send("MypageManager", "HeartButtonCheckOK");
		Play.UntilScene("Error");
		Play.Until(() => Play.Shown("ErrorText")?.StartsWith("エラーコード：200") == true);
	}

	[Fact]
	public void ARankingRowOpensTheOwnCommentOrAnotherPlayersDetail()
	{
		// Jiro scores 9000 but is no friend of Taro, who registers after him.
		var jiro = Player("Jiro");
		Score(jiro, 9000, 0);
		var (taro, _) = Friends();
		Home();
		// Taro's own row opens the comment change screen.
		Play.Send("MypageManager", "DetailButtonCheck", taro.Id);
		Play.UntilScene("MyCommentChange");
		Home();
		Play.Send("MypageManager", "ChangeShowRanking");
		Play.Send("MypageManager", "ChangeShowRanking");
		// Another player's row opens the search screen as a detail view of that player.
		Play.Send("MypageManager", "DetailButtonCheck", jiro.Id);
		Play.UntilScene("FriendSearch");
		Play.Until(() => Play.Shown("FriendDetail/NameText") == "Jiro");
		Assert.Equal("プレイヤーの詳細", Play.Shown("FriendOfferPanel/TitleText"));
	}

	[Fact]
	public void TheFriendListShowsTheListItWasOpenedForWithThePlayersDetail()
	{
		var jiro = Player("Jiro");
		var (taro, hanako) = Friends();
		// Jiro now has an open offer to Taro, making him one of those asking Taro.
		Call(jiro, "friend_search.php", "offer=1&target_id=" + taro.Id, "{\"comment\":\"\"}");
		Home();
		Play.Send("MypageManager", "DetailButtonCheck", hanako.Id);
		Play.Until(() => Play.Shown("FriendDetail/NameText") == "Hanako");
		Assert.Equal("Hanako", Play.Shown("FriendListContent/" + hanako.Id + "/NameText"));
		// the search screen on a player asking me opens the list of those asking me
		GlobalParam.GetInstance().FriendListJump = 2;
		GlobalParam.GetInstance().FriendListJumpID = jiro.Id;
		Application.LoadLevel("FriendSearch");
		Play.Until(() => Application.loadedLevelName == "FriendList" && Play.Shown("FriendDetail/NameText") == "Jiro");
		Assert.Null(Play.Shown("FriendListContent/" + hanako.Id + "/NameText"));
	}

	[Fact]
	public void PopupsAndNoticesOpenInTheWebViewAndCloseOnItsMessage()
	{
		Player("Taro");
		Home();
		Play.Until(() => View("PopupInfoPanelBase", typeof(OshiraseWebviewDisplay))?.isVisible == true);
		Assert.Contains("/app/html/popup1.html?t=", View("PopupInfoPanelBase", typeof(OshiraseWebviewDisplay)).url);
		Play.Send("MypageManager", "PopupInfoClose");
		Play.Until(() => View("OshirasePanelBase", typeof(OshiraseWebviewDisplay))?.isVisible == true);
		Play.Send("OshirasePanelBase", "HandleMessage", "close");
		Assert.False(View("OshirasePanelBase", typeof(OshiraseWebviewDisplay)).isVisible);
		Play.Send("MypageManager", "OshiraseClose");
		EngineHost.FindActive("WebviewDisplay").GetComponent<Button>().onClick.Invoke();
		Assert.True(View("WebviewDisplay", typeof(WebviewDisplay)).isVisible);
		Play.Send("WebviewDisplay", "HandleMessage", "close");
		Assert.False(View("WebviewDisplay", typeof(WebviewDisplay)).isVisible);
		// pressed again: a new view, the closed one destroyed
		var closed = View("WebviewDisplay", typeof(WebviewDisplay));
		EngineHost.FindActive("WebviewDisplay").GetComponent<Button>().onClick.Invoke();
		EngineHost.Step();
		Assert.True(closed == null);
		Assert.True(View("WebviewDisplay", typeof(WebviewDisplay)).isVisible);
	}

	[Fact]
	public void MissionRewardsShowTheirPanelsThenTheManiacUnlockedPopup()
	{
		var taro = Player("Taro");
		Score(taro, 12000, 0, 300);
		// Three play_gacha calls meet the three-purchase mission checked below.
		for (int i = 0; i < 3; i++) Call(taro, "play_gacha.php");
		Home();
		Play.Until(() => View("PopupInfoPanelBase", typeof(OshiraseWebviewDisplay))?.isVisible == true);
		Play.Send("MypageManager", "PopupInfoClose");
		Play.Until(() => View("OshirasePanelBase", typeof(OshiraseWebviewDisplay))?.isVisible == true);
		Play.Send("MypageManager", "OshiraseClose");
		var missions = new List<string>();
		// Each mission panel's text is collected and the panel passed on with OtherMissionCheck
		// until the maniac unlock popup appears.
		Play.Until(() =>
		{
			var mission = Play.Shown("BackPanel/MissionAchievementPanel(Clone)/MissionAchievementText3");
			if (mission != null)
			{
				missions.Add(mission);
				Play.Send("MypageManager", "OtherMissionCheck");
			}
			return Play.Shown("PopUpUnlockManiac/PopUpUnlockManiacText") != null;
		});
		Assert.Contains("ベジくまポット購入回数3回", missions);
	}

	[Fact]
	public void PlayTakesAHeartAndLoadsMainOrHeartBuyWhenNoneAreLeft()
	{
		var taro = Player("Taro");
		Home();
		Play.Send("MypageManager", "Play", 0);
		Play.UntilScene("Main");
		// Playing from home took one of the five hearts.
		Assert.Equal(4, taro.Hearts());
		// These four calls spend the remaining four hearts, so the next Play loads HeartBuy
		// instead of Main.
		for (int i = 0; i < 4; i++) Call(taro, "game_play.php");
		Home();
		Play.Send("MypageManager", "Play", 1);
		Play.UntilScene("HeartBuy");
	}

	[Fact]
	public void TheHomePageShowsAnInterstitialAndThenTheBanner()
	{
		// The banner from earlier tests, kept so the wait needs a new one shown.
		var banner = AndroidBannerClient.Last;
		Player("Taro");
		Home();
		Play.Until(() => AndroidBannerClient.Last != banner && AndroidBannerClient.Last.IsShown);
		Assert.True(AndroidInterstitialClient.Last.IsShown);
	}

	[Fact]
	public void GoingToTheBackgroundSchedulesTheFullHeartsNoticeUnlessPushIsOff()
	{
		var taro = Player("Taro");
		Call(taro, "game_play.php");
		Home();
		// Runs OnApplicationPause and returns what it printed, restoring the console even if the
		// send throws.
		string Pause(bool pause)
		{
			var log = new StringWriter();
			var console = Console.Out;
			Console.SetOut(log);
			try { Play.Send("MypageManager", "OnApplicationPause", pause); }
			finally { Console.SetOut(console); }
			return log.ToString();
		}
		var sid = taro.Sid;
		Assert.Contains("LocalNotification.sendNotification", Pause(true));
		Assert.Contains("LocalNotification.cancelNotification", Pause(false));
		// Resuming ends with a new session on the server record, which the test waits for before
		// going on.
		Play.Until(() => taro.Sid != sid);
		// With push turned off in the settings, going to the background schedules no notice.
		PlayerPrefs.SetInt(Const.dicSettingName[SETTING_TYPE.PUSH_OFF], 1);
		Assert.DoesNotContain("sendNotification", Pause(true));
	}
}
