using UnityEngine;
using Xunit;

namespace Game.Tests;

public class ShopTests
{
	/// <summary>The signed-in user as the server stand-in stores them.</summary>
	static GameServer.User Me => GameServer.Server.Users[PlayerPrefs.GetString("uuid")];

	/// <summary>A new user, past the tutorial, holding these kuma cans (given ones) and coins, on the shop screen.</summary>
	static void Open(string scene, int cans = 0, int gold = 0)
	{
		Play.Register("Shopper");
		Play.UntilScene("Tutorial");
		// Written onto the server record only once registration has landed in Tutorial; the shop
		// then shows these values, which the tests wait for.
		Me.CoinIncentive = cans;
		Me.Gold = gold;
		Application.LoadLevel(scene);
		Play.UntilScene(scene);
	}

	/// <summary>
	/// Row 2 with five cans: hearts end at 17 with 3 cans left, so that row costs 2, while coins
	/// end at 6000 with none left, so it costs all 5.
	/// </summary>
	[Theory]
	[InlineData("HeartBuy", "HeartNumText", "17", "3")]
	[InlineData("CoinBuy", "CoinNumText", "6000", "0")]
	public void RowTwoBoughtWithKumaCansShowsOnTheHckPanel(string scene, string counter, string count, string cansLeft)
	{
		Open(scene, cans: 5);
		// Waiting for both the count and row 2's price makes sure the server data is drawn before
		// the press.
		Play.Until(() => Play.Shown("KumakanNumText") == "5" && Play.Shown("ContentPanel/2/KumakanBuyText") != null);
		Play.Send(scene + "Manager", "ExchangeButton", 2);
		Play.Send(scene + "Manager", "CheckYesButton");
		Play.Until(() => Play.Shown(counter) == count);
		Assert.Equal(cansLeft, Play.Shown("KumakanNumText"));
	}

	[Fact]
	public void HeartsWithTooFewKumaCansOpenTheShortPanelAndBuyNothing()
	{
		// One can against a row priced ×5: the short panel opens instead of the confirm panel, and
		// the server count stays at 1.
		Open("HeartBuy", cans: 1);
		Play.Until(() => Play.Shown("KumakanNumText") == "1" && Play.Shown("ContentPanel/3/KumakanBuyText") == "×5");
		Play.Send("HeartBuyManager", "ExchangeButton", 3);
		Assert.NotNull(EngineHost.FindActive("BackPanel/KumakanShortPanelBase(Clone)"));
		Assert.Null(EngineHost.FindActive("BackPanel/CheckPanelBase(Clone)"));
		Assert.Equal(1, Me.CoinIncentive);
	}

	[Fact]
	public void TheKumaCanShopOpensOverARoundAndStoppedSalesShowTheirMessage()
	{
		Open("HeartBuy");
		// What the round's continue panel does to buy kuma cans (MainManager.OnClickContinueBuy).
		GlobalParam.GetInstance().ClickKumakanBuy(false, true);
		Play.Until(() => Play.Shown("KumakanBuyText2_1") == "×12");
		Assert.Equal("HeartBuy", Application.loadedLevelName);
		// With sales stopped, the kuma-can button shows the purchase-disabled canvas instead of
		// the shop.
		GameServer.Server.NoPurchase = true;
		try
		{
			Play.Send("HCKPanelManager", "ClickKumakanBuy");
			Play.Until(() => Play.Shown("CanvasPurchaseDisabled(Clone)/textCaption") == "現在、くま缶の販売を停止しております");
			Play.Send("CanvasPurchaseDisabled(Clone)", "Close");
			Play.Until(() => EngineHost.FindActive("CanvasPurchaseDisabled(Clone)") == null);
		}
		finally { GameServer.Server.NoPurchase = false; }
	}

	/// <summary>The kuma-can shop reached from the HCK panel, its rows shown.</summary>
	static void OpenKumakanBuy()
	{
		Open("HeartBuy");
		Play.Send("HCKPanelManager", "ClickKumakanBuy");
		Play.UntilScene("KumakanBuy");
		Play.Until(() => Play.Shown("KumakanBuyText2_3") == "￥240");
	}

	[Fact]
	public void AMoneyPurchaseLeftUnpaidIsCancelledAndGrantsNothing()
	{
		OpenKumakanBuy();
		// No payment is armed, so the purchase ends cancelled and the record's Coin stays 0.
		Play.Send("KumakanBuyManager", "ExchangeButton3");
		Play.Send("KumakanBuyManager", "CheckYesButton");
		Play.Until(() => Play.Shown("OkPanel/Text") == "キャンセルされました");
		Assert.Equal(0, Me.Coin);
	}

	[Fact]
	public void AMoneyPurchasePaidHandsTheReceiptToTheServerAndAddsKumaCans()
	{
		OpenKumakanBuy();
		// Arms the next purchase to succeed with this receipt; row 2 then gives 5 cans, seen both
		// on screen and in the record's Coin.
		AndroidJavaClass.PayNextPurchase("receipt-1");
		Play.Send("KumakanBuyManager", "ExchangeButton2");
		Play.Send("KumakanBuyManager", "CheckYesButton");
		Play.Until(() => Play.Shown("KumakanNumText") == "5");
		Assert.NotNull(EngineHost.FindActive("BackPanel/ResultPanelBase(Clone)"));
		Assert.Equal(5, Me.Coin);
	}

	[Fact]
	public void AGachaDrawShowsTheUnitWithItsLevelNewMarkAndStars()
	{
		Open("GachaBuy", gold: 100);
		// Taken before the draw, so a unit missing from this list counts as new.
		var owned = Me.Units.Keys.ToList();
		Play.Until(() => Play.Shown("CoinNumText") == "100" && Play.Shown("GachaPriceText") == "×100");
		Play.Send("GachaBuyManager", "ExchangeButton");
		Play.Send("GachaBuyManager", "CheckYesButton");
		Play.Until(() => Application.loadedLevelName != "GachaBuy" && Play.Shown("text_Level")?.StartsWith("Lv") == true);
		// Single fails the test unless exactly one unit in the server's list has the shown name.
		var unit = GameServer.Server.Units.Single(u => u.Name == Play.Shown("text_Name"));
		bool isNew = !owned.Contains(unit.No);
		Assert.Equal("Lv " + Me.Units[unit.No], Play.Shown("text_Level"));
		Assert.Equal(isNew, EngineHost.FindActive("text_New") != null);
		Play.Send("gachaAnime", "Tap");
		Play.Send("gachaAnime", "GetKuma");	// the clip's event
		// A new unit's stars are looked for in btn1 and an owned one's in btn2; the white stars
		// among StarImage1 to 3 must equal the rarity.
		string window = isNew ? "btn1" : "btn2";
		Play.Until(() => Enumerable.Range(1, 3).Count(i => EngineHost.FindActive(window + "/window_base/StarImage" + i)
			.GetComponent<UnityEngine.UI.Image>().color == Color.white) == unit.Rarity && EngineHost.FindActive("btn0") == null);
	}
}
