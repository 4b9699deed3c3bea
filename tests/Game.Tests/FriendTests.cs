/*
 * Covers friend search and offers, name and comment changes, account transfer, serial codes,
 * settings and the guide. Each scene is driven through its manager and judged by the texts it
 * shows. Several tests register two users in turn on one device, reading the first one's friend ID
 * before the second registers so the second can find or ask the first. Each step that needs a
 * server answer is followed by a wait on a text, a scene, or the decide button going inactive.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests;

public class FriendTests
{
	// A new user on a new device, past the home page (which sends a new user to the tutorial).
	static void NewUser(string name)
	{
		Play.Register(name);
		Play.UntilScene("Tutorial");
	}

	// The user's own friend ID, as the friend search screen shows it.
	static string MyId()
	{
		Open("FriendSearch");
		Play.Until(() => Play.Shown("MYIDText") != null);
		return Play.Shown("MYIDText");
	}

	static void Open(string scene)
	{
		EngineHost.LoadScene(scene);
	}

	static void Type(string field, string text)
	{
		// set_text is the setter of the field's text property, so the text is written as if typed.
		Play.Send(field, "set_text", text);
	}

	// Steps frames for a second of real time: the screen's own request has its answer.
	static void Wait()
	{
		var end = DateTime.Now.AddSeconds(1);
		// Real clock time, not frames, so the wait lasts a second however fast frames are stepped.
		Play.Until(() => DateTime.Now > end);
	}

	static string Search(string id)
	{
		Open("FriendSearch");
		Type("SearchID", id);
		Play.Send("FriendSearchManager", "FriendSearchButton");
		// Either the found player's name or a warning ends the wait, so an unknown ID returns null
		// instead of waiting forever.
		Play.Until(() => Play.Shown("FriendDetail/NameText") != null || Play.Shown("WarningText") != null);
		return Play.Shown("FriendDetail/NameText");
	}

	[Fact]
	public void AFriendFoundByIdIsShownAndAsked()
	{
		NewUser("Ichiro");
		var id = MyId();
		NewUser("Jiro");
		Assert.Equal("Ichiro", Search(id));
		Play.Send("FriendSearchManager", "FriendOfferButton");
		Play.Until(() => Play.Shown("ResultText") == "フレンド申請しました。");
	}

	[Fact]
	public void AnUnknownFriendIdIsNotFound()
	{
		NewUser("Saburo");
		Assert.Null(Search("1"));
		Assert.Equal("ユーザーが見つかりません。", Play.Shown("WarningText"));
	}

	[Fact]
	public void ARankingRowOfAPlayerAlreadyAskedJumpsToTheFriendList()
	{
		NewUser("Shiro");
		// Shiro's user id from the client's user data, read before Goro registers and used later
		// as the player to jump to.
		var shiro = GlobalParam.GetInstance().GetUserData()["user_id"].ToString();
		var id = MyId();
		NewUser("Goro");
		Search(id);
		Play.Send("FriendSearchManager", "FriendOfferButton");
		Play.Until(() => Play.Shown("ResultText") != null);
		// what the home page's ranking row does for a player who is not a friend
		GlobalParam.GetInstance().FriendListJump = 2;
		GlobalParam.GetInstance().FriendListJumpID = int.Parse(shiro);
		Open("FriendSearch");
		Play.UntilScene("FriendList");
		// Opening the search screen with jump 2 for a player Goro has already asked switches to
		// the friend list and leaves the jump at 4.
		Assert.Equal(4, GlobalParam.GetInstance().FriendListJump);
	}

	[Fact]
	public void ANewNameIsKeptAndABannedOneRefused()
	{
		NewUser("Hanako");
		Open("NameChange");
		Type("username", "バカ");
		Play.Send("NameChangeManager", "NameChangeButton");
		// A banned word is refused with a warning, and the screen stays open for another try.
		Play.Until(() => Play.Shown("WarningText") == "※不適切な単語・文字が使用されています");
		Type("username", "花子");
		Play.Send("NameChangeManager", "NameChangeButton");
		Play.Until(() => EngineHost.FindActive("DecideButton") == null);
		Open("NameChange");
		// The reopened screen shows the saved name as its field's placeholder.
		Play.Until(() => Play.Shown("Placeholder") == "花子");
	}

	[Fact]
	public void ANewCommentIsKept()
	{
		NewUser("Kumi");
		Open("MyCommentChange");
		Type("mycomment", "よろしく");
		Play.Send("MyCommentChangeManager", "CommentChangeButton");
		Play.Until(() => EngineHost.FindActive("DecideButton") == null);
		Open("MyCommentChange");
		Play.Until(() => Play.Shown("Placeholder") == "よろしく");
	}

	// Issues a transfer ID with the password and returns it.
	static string TransferId(string pass)
	{
		Open("InheritingIDOutput");
		Type("Passcode1", pass);
		Type("Passcode2", pass);
		Play.Send("InheritingIDOutputManager", "GetPassCodeButton");
		Play.Until(() => Play.Shown("InheritingIDText") != null);
		// The text holds a label and the ID split by a full-width colon; without that colon, index
		// 1 throws.
		return Play.Shown("InheritingIDText").Split('：')[1];
	}

	[Fact]
	public void ANewDeviceRestoredFromTheTransferIdStartsAsThatUser()
	{
		NewUser("Nana");
		var code = TransferId("secret2");
		// A new session starting at the transfer input screen plays the new device.
		Play.Begin("InheritingIDInput");
		Type("IDcode", code);
		Type("Passcode", "secret2");
		Play.Send("InheritingIDInputManager", "InheritingButton");
		// The restore counts as done once the client writes userHash to PlayerPrefs.
		Play.Until(() => PlayerPrefs.GetString("userHash") != "");
		Open("Top");
		Play.Send("TopManager", "StartButton");
		Play.UntilScene("Mypage");
		// User data may be null until the home page loads it, hence the null-conditional.
		Play.Until(() => GlobalParam.GetInstance().GetUserData()?["nickname"].ToString() == "Nana");
	}

	[Fact]
	public void AnEmptyTransferFormAsksForTheFields()
	{
		Play.Begin("InheritingIDInput");
		Play.Send("InheritingIDInputManager", "InheritingButton");
		Play.Until(() => Play.Shown("WarningText") == "※ID、パスワードを入力してください");
	}

	static void Redeem(string code)
	{
		Open("InputSerialCode");
		Type("username", code);
		Play.Send("InputSerialCodeManager", "InputSerialCodeButton");
	}

	[Fact]
	public void ASerialCodesRewardReachesTheGiftBox()
	{
		NewUser("Rika");
		Redeem("KUMAKAN5");
		Play.Until(() => EngineHost.FindActive("DecideButton") == null);
		Open("Gift");
		Play.Until(() => EngineHost.ShownTexts().Any(t => t.Contains("シリアルコード特典\nくま缶×5")));
	}

	[Fact]
	public void ASerialCodeUsedByAnotherUserIsRefused()
	{
		NewUser("Saki");
		Redeem("coin500");
		Play.Until(() => EngineHost.FindActive("DecideButton") == null);
		NewUser("Tomo");
		Redeem("coin500");
		Play.Until(() => Play.Shown("WarningText") == "既に使用されています。");
	}

	[Fact]
	public void SettingsAreStoredAndObeyedBySoundAndTheRound()
	{
		NewUser("Yuki");
		Open("Setting");
		Play.Send("SettingManager", "ToggleBGM");
		Play.Send("SettingManager", "ToggleSE");
		Play.Send("SettingManager", "ToggleLockRotation");
		// A single toggle each turns BGM and SE off and the rotation lock on.
		Assert.Equal("OFF", Play.Shown("textBGMButton"));
		Assert.True(EngineHost.FindActive("Sound").GetComponent<AudioSource>().mute);
		Assert.False(Sound.GetActiveSE());
		// the round's manager, with no more than the placeholders, reads the lock when it wakes
		new GameObject("MainManager").AddComponent<MainManager>();
		Assert.True(MainStatics.isLockRotation);
	}

	[Fact]
	public void TheGuideLeadsHomeTheFirstTimeAndToSettingsLater()
	{
		NewUser("Hiro");
		Open("Instruction");
		Wait();
		Play.Send("InstructionManager", "CloseButton");
		Play.UntilScene("Mypage");
		Open("Instruction");
		Wait();
		Play.Send("InstructionManager", "CloseButton");
		Play.UntilScene("Setting");
	}
}
