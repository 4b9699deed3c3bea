/*
 * Plays whole rounds the way a player reaches them: Round registers a user, marks the tutorial
 * ended on the server over HTTP, opens the home page and presses Play, then waits until the cube
 * takes input. Helpers clear the cube, plant rows of one animal kind, and twist the bottom layer
 * with press, move and release frames fed to EngineHost, so the game's own line check and harvest
 * run. Lined invokes the cube's private line checks by reflection, so a test can ask whether a
 * line stands without harvesting it. The later tests build only the cube's objects through Cube()
 * and check twists, indexing and line rules without a round running. Engine, MainStatics and
 * server state are static, so most tests start from EngineHost.Reset, directly or through Play.
 */
using System.Net.Http;
using System.Reflection;
using UnityEngine;
using Xunit;

namespace Game.Tests;

/// <summary>
/// The round in the Main scene and the Result screen, played from the home page as the start plays
/// them; then the cube's own rules on only the objects its code binds.
/// </summary>
public class RoundTests
{
	/// <summary>A new user past the tutorial presses Play on the home page; returns the cube once it takes input.</summary>
	static MainCubeContainer Round(string name)
	{
		Play.Register(name);
		Play.UntilScene("Tutorial");
		// Records the tutorial as ended for the sid this device stored. Wait() blocks, so the
		// server holds the flag before Mypage loads. The host name is reached through the
		// http_proxy that Play sets.
		new HttpClient().GetStringAsync("http://game-server.example/app/set_tutorial_end.php?sid=" + PlayerPrefs.GetString("sid")).Wait();
		// Loads Mypage directly instead of playing through the tutorial scene.
		EngineHost.LoadScene("Mypage");
		// HeartNumText appearing is the sign that the home page has finished loading and can take
		// Play.
		Play.Until(() => Play.Shown("HeartNumText") != null);
		Play.Send("MypageManager", "Play", 0);
		Play.UntilScene("Main");
		var cube = (MainCubeContainer)UnityEngine.Object.FindObjectOfType(typeof(MainCubeContainer));
		// The cube ignores input while isLock is set, so returning earlier would let the first
		// drag be lost.
		Play.Until(() => !cube.isLock);
		return cube;
	}

	/// <summary>
	/// Looks the user up on the server by the sid kept in PlayerPrefs, so tests can read and change
	/// server-side totals, coins and gifts directly.
	/// </summary>
	static GameServer.User User() => GameServer.Server.FindBy(u => u.Sid == PlayerPrefs.GetString("sid"));

	/// <summary>The screen point of a world point through the scene's camera, which faces +z.</summary>
	static Vector3 ScreenPoint(Vector3 p)
	{
		// Offset from the camera. The camera is taken as unrotated and facing +z, so d.z must be
		// positive for the point to lie in front of it.
		var d = p - Camera.main.transform.position;
		// h is tan(30°) ≈ 0.577, half the height of a 60° vertical view at depth 1. w widens it by
		// the aspect ratio, e.g. 0.577 * 640 / 1136 ≈ 0.325.
		float h = (float)Math.Tan(Math.PI / 6), w = h * Screen.width / Screen.height;
		// Maps [-1, 1] of the view to [0, width] and [0, height]. A point straight ahead (d.x =
		// d.y = 0) lands at the screen centre, and one with d.y / d.z = h lands on the top edge.
		return new Vector3((d.x / d.z / w + 1) / 2 * Screen.width, (d.y / d.z / h + 1) / 2 * Screen.height, 0);
	}

	/// <summary>A press at a screen point, a drag along a world direction as seen on the screen, a release.</summary>
	static void Drag(Vector3 from, Vector3 along)
	{
		// Moves 80 pixels along the direction's screen x and y, dropping z. A zero direction gives
		// a press and release on one spot.
		var to = from + new Vector3(along.x, along.y, 0) * 80;
		// Each of the three states gets its own frame, so the game sees a press, then a move while
		// held, then a release.
		EngineHost.SetMouse(from, true);
		EngineHost.Step();
		EngineHost.SetMouse(to, true);
		EngineHost.Step();
		EngineHost.SetMouse(to, false);
		EngineHost.Step();
	}

	/// <summary>Drags the face along the direction and waits for the twist to end.</summary>
	static void Twist(MainCubeContainer c, MainCubePlane face, Vector3 along)
	{
		Drag(ScreenPoint(face.transform.position), along);
		// The test counts a twist as ended once RotateCubeContainerInner has no children again.
		Play.Until(() => c.RotateCubeContainerInner.childCount == 0);
	}

	/// <summary>Turns the bottom layer, which leaves the top face's rows standing.</summary>
	static void TwistBottom(MainCubeContainer c)
	{
		// Drags the front face of the bottom-front cube along the container's right, turning the
		// bottom layer about y. Rows planted on the top and bottom faces survive as rows, and the
		// twist makes the game check for lines.
		Twist(c, c.arrCube[1, 0, 0].dicCubePlane[PLANE.FRONT], c.RotateCubeContainerOuter.right);
	}

	/// <summary>Takes every animal off the cube, so that only the lines a test puts there stand.</summary>
	static void Clear(MainCubeContainer c)
	{
		// Cast flattens the 3-D array. DoneAnimal(true) is called on every plane that holds an
		// animal.
		foreach (var plane in c.arrCube.Cast<MainCube>().SelectMany(m => m.dicCubePlane.Values).Where(p => p.animal != null)) plane.DoneAnimal(true);
	}

	/// <summary>Puts one animal kind on both faces of a top or bottom row, in place of what was there.</summary>
	static void Line(MainCubeContainer c, int kind, PLANE face, int z)
	{
		// The cube is two wide, so x runs 0 and 1. Any face other than TOP uses the y = 0 layer,
		// so only TOP and BOTTOM give a real row here.
		for (int x = 0; x < 2; x++)
		{
			var plane = c.arrCube[x, face == PLANE.TOP ? 1 : 0, z].dicCubePlane[face];
			// Removes an existing animal before SetAnimal, so each plane ends with only the
			// planted kind.
			if (plane.animal != null) plane.DoneAnimal(true);
			plane.SetAnimal(kind);
		}
	}

	/// <summary>
	/// SetAnimal takes a list index, not a unit number. This turns unit number n into its index, or
	/// -1 if no unit in the list has that number.
	/// </summary>
	static int Kind(int unitNo) => MainStatics.animalManager.GetListObjAnimal().FindIndex(o => o.GetComponent<MainAnimal>().no == unitNo);

	/// <summary>Whether a line stands on the cube, by the normal rule or by fever's, found without harvesting it.</summary>
	static bool Lined(MainCubeContainer c, bool fever = false)
	{
		// Both checks are non-public, so they are found by name. A renamed method makes GetMethod
		// return null, and the Invoke below then throws.
		var check = typeof(MainCubeContainer).GetMethod(fever ? "CheckLinedAnimalSpecial" : "CheckLinedAnimal", BindingFlags.Instance | BindingFlags.NonPublic);
		// Passes false, the argument with which the check only answers and harvests nothing.
		return (bool)check.Invoke(c, new object[] { false });
	}

	/// <summary>Waits for the time-out's continue dialog.</summary>
	static void UntilContinue() => Play.Until(() => Play.Shown("panelContinue/Score") != null, 120);

	/// <summary>One line harvested, then the clock runs out and the continue is declined.</summary>
	static void HarvestAndRunOut(MainCubeContainer c)
	{
		// Clears the cube, then plants a single line so exactly one harvest happens before the
		// clock runs out.
		Clear(c);
		Line(c, Kind(1), PLANE.TOP, 0);
		TwistBottom(c);
		// UntilContinue allows 120 real seconds because the whole round clock has to run down.
		UntilContinue();
		// Declining the continue ends the round, and the game moves on to Result.
		Play.Send("Manager", "OnClickContinueNo");
	}

	[Fact]
	public void ARoundRunsOutAndSendsTheScoreToTheRankings()
	{
		var c = Round("Mio");
		// A new round starts with six animals on the cube, and Clear has not run yet, so no line
		// may stand.
		Assert.Equal(6, MainStatics.animalManager.animalNum);
		Assert.False(Lined(c));
		Assert.Equal("60", Play.Shown("textTime"));
		HarvestAndRunOut(c);
		Assert.Equal("0", Play.Shown("textTime"));
		Play.UntilScene("Result");
		int score = GlobalManager.resultData.score;
		Assert.True(score > 0);
		// "#,0" groups thousands, e.g. 12345 is shown as "12,345".
		Play.Until(() => Play.Shown("textScore") == score.ToString("#,0"));
		Play.Until(() => EngineHost.FindActive("ResultPanelHighScore") != null);
		Play.Send("ResultPanelHighScore", "Close");
		Play.Until(() => EngineHost.FindActive("ResultPanelUI") != null);
		// The ranking row's object is named by the user's server Id.
		var row = "AroundRankingPanel/RankingContent/" + User().Id + "/textScore";
		Play.Send("ResultPanelUI", "LoadLevel", "Mypage");
		// The ranking row shows the score without grouping, hence the plain ToString().
		Play.Until(() => Play.Shown(row) == score.ToString());
	}

	[Fact]
	public void ADragBesideTheCubeTurnsItUnlessLocked()
	{
		var c = Round("Ren");
		var outer = c.RotateCubeContainerOuter;
		var start = outer.rotation;
		// Turns on whole-cube rotation. The drag then starts at (320, 1000), beside the cube
		// rather than on a face.
		Play.Send("MainCubeContainer", "SetIsCubeRotation", true);
		Drag(new Vector3(320, 1000, 0), Vector3.up);
		Assert.NotEqual(start, outer.rotation);
		Play.Send("MainCubeContainer", "ResetRotation");
		Assert.Equal(start, outer.rotation);
		// The lock shows ON and is kept in PlayerPrefs as lockCube = 1, after which the same drag
		// leaves the rotation unchanged.
		Play.Send("MainPanelUI", "ToggleLockRotation");
		Assert.Equal("ON", Play.Shown("textLockRotationButton"));
		Assert.Equal(1, PlayerPrefs.GetInt("lockCube"));
		Drag(new Vector3(320, 1000, 0), Vector3.up);
		Assert.Equal(start, outer.rotation);
	}

	[Fact]
	public void ALineOfOneAnimalIsHarvestedIntoTheBoxAndTheCubeRefilled()
	{
		var c = Round("Yui");
		Clear(c);
		Line(c, Kind(2), PLANE.TOP, 0);
		// Counted before the harvest. Once the refill finishes (addWaitNum 0), the cube holds the
		// same number again.
		int animals = MainStatics.animalManager.animalNum;
		TwistBottom(c);
		Assert.Contains(MainStatics.scoreManager.listBox[0].listAnimal, a => a.no == 2);
		// A single line gives at least 100 points and 10 coins.
		Assert.True(MainStatics.scoreManager.score >= 100 && MainStatics.scoreManager.coin >= 10);
		Play.Until(() => Play.Shown("textScore") == MainStatics.scoreManager.score.ToString("#,0"));
		Play.Until(() => c.addWaitNum == 0);
		Assert.Equal(animals, MainStatics.animalManager.animalNum);
	}

	[Fact]
	public void FourLinesAtOnceStartMagicKumaTimeAndTheLeadersLineArmsTheSkill()
	{
		var c = Round("Sora");
		Clear(c);
		// Four rows, two on top and two on the bottom, are harvested by one twist. Kind(1) appears
		// twice, as the leader's kind in these tests.
		Line(c, Kind(1), PLANE.TOP, 0);
		Line(c, Kind(3), PLANE.TOP, 1);
		Line(c, Kind(2), PLANE.BOTTOM, 0);
		Line(c, Kind(1), PLANE.BOTTOM, 1);
		TwistBottom(c);
		Assert.True(MainStatics.isFever);
		Play.Until(() => Play.Shown("textFeverTime") == "9");
		foreach (var bonus in new[] { "タイム +1sec", "スコア +10%", "コイン +5%" }) Assert.Contains("text: " + bonus, EngineHost.ShownTexts());

		// The colour tween running is the sign that the skill is armed.
		Assert.True(MainStatics.skillManager.tweenColor.enabled);
		Play.Send("Manager", "UseSkill");
		// The cut-in's animation events are sent by hand. The score is read between them, so the
		// rise checked below comes from EndCutin.
		Play.Send("MainPanelUI", "StartCutin");
		int score = MainStatics.scoreManager.score;
		Play.Send("MainPanelUI", "EndCutin");
		Assert.Equal("のこり2回", Play.Shown("textLimitNum"));
		Assert.True(MainStatics.scoreManager.score > score);

		// Even during fever, a twist still moves cubes: another cube now sits at [1, 0, 0].
		var cube = c.arrCube[1, 0, 0];
		TwistBottom(c);
		Assert.NotSame(cube, c.arrCube[1, 0, 0]);
	}

	[Fact]
	public void TheSkillPressedAsItLightsUpTakesWhatIsLeftAndTheRoundGoesOn()
	{
		var c = Round("Mei");
		Clear(c);
		Line(c, Kind(1), PLANE.TOP, 0);
		// One animal outside the line, which stays after the harvest for the skill to pick.
		c.arrCube[0, 0, 0].dicCubePlane[PLANE.BOTTOM].SetAnimal(Kind(2));
		TwistBottom(c);
		// the line's refill is not in yet: one animal is left for the skill's three picks
		Assert.Equal(1, MainStatics.animalManager.animalNum);
		Play.Send("Manager", "UseSkill");
		Play.Send("MainPanelUI", "StartCutin");
		Play.Send("MainPanelUI", "EndCutin");
		// The skill put the kind-2 animal into the first box.
		Assert.Contains(MainStatics.scoreManager.listBox[0].listAnimal, a => a.no == 2);
		Play.Until(() => c.addWaitNum == 0);
		int score = MainStatics.scoreManager.score;
		Clear(c);
		// A fresh line still scores after the skill, so the round has gone on.
		Line(c, Kind(3), PLANE.TOP, 0);
		TwistBottom(c);
		Assert.True(MainStatics.scoreManager.score > score);
	}

	[Fact]
	public void PauseStopsTheClockAndTheMenuTogglesTheSoundRetriesAndLeaves()
	{
		var c = Round("Kai");
		Play.Send("MainPanelUI", "Pause", true);
		var shown = Play.Shown("textTime");
		// 120 frames pass while paused, and the clock text must stay the same.
		for (int i = 0; i < 120; i++) EngineHost.Step();
		Assert.Equal(shown, Play.Shown("textTime"));
		Play.Send("MainPanelUI", "Pause", false);
		Play.Send("MainPanelUI", "ToggleBGM");
		Play.Send("MainPanelUI", "ToggleSE");
		Assert.Equal("OFF", Play.Shown("textBGMButton"));
		Assert.Equal("OFF", Play.Shown("textSEButton"));
		Assert.Equal(1, PlayerPrefs.GetInt("bgmOff"));
		// Sent as the engine would on backgrounding. Time.timeScale drops to 0, and the retry
		// below restores it to 1.
		Play.Send("MainPanelUI", "OnApplicationPause", true);
		Assert.Equal(0, Time.timeScale);
		Play.Send("MainPanelUI", "Retry");
		// Waits for a new cube instance, which shows the scene was reloaded.
		Play.Until(() => UnityEngine.Object.FindObjectOfType(typeof(MainCubeContainer)) != c);
		Assert.Equal(1, Time.timeScale);
		// Two plays: the one Round started and the retry.
		Assert.Equal(2, User().Total("plays"));
		Play.Send("MainPanelUI", "LoadLevel", "Mypage");
		Play.UntilScene("Mypage");
	}

	[Fact]
	public void AContinueWantsKumaCansAndAddsItsSeconds()
	{
		Round("Rin");
		UntilContinue();
		// With no coins, the shortage text shows and the Yes button is not active.
		Assert.Equal("くま缶が足りません", Play.Shown("panelContinue/CoinShort"));
		Assert.Null(EngineHost.FindActive("buttonContinueYes"));
		Play.Send("Manager", "OnClickContinueBuy");
		Play.Until(() => EngineHost.FindActive("KumakanBuyManager") != null);
		// a kuma can bought in the shop
		User().CoinIncentive = 1;
		Play.Send("KumakanBuyManager", "OnClickCloseForAdditive");
		Play.Until(() => EngineHost.FindActive("buttonContinueYes") != null);
		// After the bought coin is counted, Yes appears and the dialog shows one coin.
		Assert.Equal("1", Play.Shown("panelContinue/Coin"));
		Assert.Equal("1くま缶で10秒延長します", Play.Shown("panelContinue/Notes"));
		Play.Send("Manager", "OnClickContinueYes");
		// A continue adds 10 seconds, and the dialog closes.
		Play.Until(() => Play.Shown("textTime") == "10" && Play.Shown("panelContinue/Score") == null);
		UntilContinue();
		// The second continue asks for two coins, which the user no longer has.
		Assert.Equal("2くま缶で10秒延長します", Play.Shown("panelContinue/Notes"));
		Assert.Equal("くま缶が足りません", Play.Shown("panelContinue/CoinShort"));
		Play.Send("Manager", "OnClickContinueNo");
		Play.UntilScene("Result");
	}

	[Fact]
	public void EachFullBoxSpinsItsRouletteAndItsBonusIsCountedIntoTheResult()
	{
		var c = Round("Aoi");
		// Repeats harvests of one line, waiting for each refill first, until the first box holds
		// 10 animals. The loop gives up after 30 tries.
		for (int i = 0; MainStatics.scoreManager.listBox[0].listAnimal.Count < 10; i++)
		{
			Assert.True(i < 30, "the box never filled");
			Play.Until(() => c.addWaitNum == 0);
			Clear(c);
			Line(c, Kind(1), PLANE.TOP, 0);
			TwistBottom(c);
		}
		UntilContinue();
		Play.Send("Manager", "OnClickContinueNo");
		// Waits for the roulette to start showing a bonus. Skip then jumps to the final value,
		// which must equal boxBonusScore.
		Play.Until(() => Play.Shown("panelBoxBonus/BonusScore")?.StartsWith("+") == true);
		Play.Send("Manager", "OnClickBoxBonusSkip");
		var data = GlobalManager.resultData;
		Play.Until(() => Play.Shown("panelBoxBonus/BonusScore") == "+" + data.boxBonusScore.ToString("#,0"));
		Play.Send("Manager", "OnClickBoxBonusClose");
		Play.UntilScene("Result");
		Assert.True(data.boxBonusScore > 0);
		Play.Until(() => Play.Shown("textBoxBonusScore") == "+" + data.boxBonusScore.ToString("#,0"));
	}

	[Fact]
	public void TheResultShowsTheRoundsTakeAndTheMissionMet()
	{
		var c = Round("Nao");
		// the day's third play
		User().Add("plays", 2);
		HarvestAndRunOut(c);
		Play.UntilScene("Result");
		var data = GlobalManager.resultData;
		Play.Until(() => EngineHost.FindActive("ResultPanelHighScore") != null);
		Assert.Equal(data.score.ToString("#,0"), Play.Shown("textScore"));
		Assert.True(data.isHighScoreAtAll && data.isHighScoreAtWeek);
		Assert.Equal(data.score.ToString("#,0"), Play.Shown("ResultPanelHighScore/textScore"));
		Assert.Equal(data.score.ToString("#,0"), Play.Shown("textHighScoreAtAll"));
		// One textCoin line for each animal got, plus one more.
		Assert.Equal(data.listGetAnimal.Count + 1, EngineHost.ShownTexts().Count(t => t.StartsWith("textCoin: ")));
		Play.Send("ResultPanelHighScore", "Close");
		Play.Until(() => EngineHost.FindActive("ResultPanelUI") != null);
		// Which text shows depends on whether the coins after the round reach the gacha price. If
		// not, it shows the difference.
		Assert.Contains(data.afterHavingCoin >= data.gachaPrice ? "ResultPanelUI/textBuyable: ガチャが引けるよ！"
			: "ResultPanelUI/textUnbuyable: ガチャまであと" + (data.gachaPrice - data.afterHavingCoin) + "コイン", EngineHost.ShownTexts());
		Play.Until(() => Play.Shown("MissionAchievementText3") == "キューブパズルを3回プレイする");
		Play.Send("ResultManager", "MissionNextState");
		Play.Send("ResultPanelUI", "Retry");
		Play.UntilScene("Main");
	}

	[Fact]
	public void AHighScoreIsSharedWithTheShareGift()
	{
		HarvestAndRunOut(Round("Emi"));
		Play.Until(() => EngineHost.FindActive("ResultPanelHighScore") != null);
		EngineHost.Step();
		Play.Send("ResultPanelHighScore", "ShareOpen");
		Play.Until(() => EngineHost.FindActive("ResultPanelShare") != null);
		EngineHost.Step();
		Play.Send("ResultPanelShare", "Decide");
		Play.Until(() => SocialConnector.sharedText == Const.NAME_APPLI + "でハイスコア出したよ！");
		// Sharing leaves a gift on the server with reason "4" and 200 as its number.
		Assert.Contains(User().Gifts, g => g.Reason == "4" && g.Num == 200);
		Play.Send("ResultPanelShare", "Close");
		Play.Send("ResultPanelUI", "LoadLevel", "Mypage");
		Play.UntilScene("Mypage");
	}

	/// <summary>
	/// Only what the cube's code binds: the scene's camera, container and cube prefab, the cube made,
	/// and the animal manager with the units' models for the faces; the round's manager stays off.
	/// </summary>
	static MainCubeContainer Cube()
	{
		EngineHost.Reset();
		// Builds the Main scene from these component types, with the round's manager left off.
		var manager = MainScene.Build<MainManager, MainAnimalManager, MainScoreManager, MainSkillManager, MainCubeContainer, MainCube, MainCubePlane, MainPanelUI>();
		// Runs one frame before the statics are set.
		EngineHost.Step();
		MainStatics.animalManager = manager.GetComponent<MainAnimalManager>();
		MainStatics.isFever = false;
		// Loads the models for units 1 and 2, so list indexes 0 and 1 are those units.
		for (int no = 1; no <= 2; no++) MainStatics.animalManager.GetListObjAnimal().Add((GameObject)Resources.Load("kuma/c" + no + "/c" + no));
		var c = (MainCubeContainer)UnityEngine.Object.FindObjectOfType(typeof(MainCubeContainer));
		// Makes the cube directly and unlocks it, since no round manager does either.
		c.MakeCube();
		c.isLock = false;
		return c;
	}

	/// <summary>Where the cube now faces, as the code names it.</summary>
	static PLANE Facing(MainCubeContainer c, MainCubePlane face) => face.GetCurrentPlane(c.RotateCubeContainerOuter);

	static Vector3 Axis(MainCubeContainer c, PLANE toward)
	{
		var o = c.RotateCubeContainerOuter;
		// The world direction of each face's outward normal on the outer container. LEFT takes the
		// default arm.
		return toward switch { PLANE.TOP => o.up, PLANE.BOTTOM => -o.up, PLANE.BACK => o.forward, PLANE.FRONT => -o.forward, PLANE.RIGHT => o.right, _ => -o.right };
	}

	/// <summary>Faces come in pairs along an axis: top and bottom along y (0), front and back along z (1), left and right along x (2).</summary>
	static int AxisOf(PLANE p) => (int)p / 2;

	/// <summary>Each face the camera sees, dragged toward each face beside it.</summary>
	public static IEnumerable<object[]> Drags() =>
		from touched in new[] { PLANE.TOP, PLANE.FRONT, PLANE.RIGHT }
		from toward in Enum.GetValues<PLANE>()
		where AxisOf(toward) != AxisOf(touched)
		select new object[] { touched, toward };

	[Theory]
	[MemberData(nameof(Drags))]
	public void ADragTurnsTheTouchedLayerTheWayItGoes(PLANE touched, PLANE toward)
	{
		var c = Cube();
		var cube = c.arrCube[1, 1, 0];
		var face = cube.dicCubePlane[touched];
		// The three axis numbers sum to 3, so this yields the turning axis. For example, TOP (0)
		// dragged toward FRONT (1) gives 2, the x index: the layer sharing the touched cube's x
		// turns.
		int layer = 3 - AxisOf(touched) - AxisOf(toward);
		// Orders the indexes by axis number (y, z, x) so the layer picks the right one.
		int index(MainCube m) => new[] { m.y, m.z, m.x }[layer];
		// Cubes outside the turning layer, which must keep their positions.
		var others = c.arrCube.Cast<MainCube>().Where(m => index(m) != index(cube)).ToList();
		var before = others.Select(m => m.transform.position).ToList();
		Twist(c, face, Axis(c, toward));
		// The touched face must now face the way it was dragged.
		Assert.Equal(toward, Facing(c, face));
		Assert.Equal(before, others.Select(m => m.transform.position));
	}

	[Fact]
	public void ATapOnAFaceTwistsNothing()
	{
		var c = Cube();
		var cubes = c.arrCube.Cast<MainCube>().ToList();
		var before = cubes.Select(m => m.transform.position).ToList();
		// A zero direction means press and release on one spot. The 30 frames give any twist time
		// to show.
		Drag(ScreenPoint(c.arrCube[1, 1, 0].dicCubePlane[PLANE.TOP].transform.position), Vector3.zero);
		for (int i = 0; i < 30; i++) EngineHost.Step();
		Assert.Equal(before, cubes.Select(m => m.transform.position));
	}

	[Fact]
	public void AfterATwistEachCubeIsIndexedByItsPlace()
	{
		var c = Cube();
		var moved = c.arrCube[1, 1, 0];
		Twist(c, moved.dicCubePlane[PLANE.TOP], Axis(c, PLANE.BACK));
		// Dragging the top of [1, 1, 0] toward the back turns it about x, carrying it from z = 0
		// to z = 1.
		Assert.Same(moved, c.arrCube[1, 1, 1]);
		foreach (var m in c.arrCube)
		{
			// After a twist, each cube's name, x/y/z indexes, position centred on the container
			// (offsets of ±0.5) and plane keys must agree with where it now stands.
			Assert.Equal(m.x + "_" + m.y + "_" + m.z, m.name);
			Assert.Equal(new Vector3(m.x - 0.5f, m.y - 0.5f, m.z - 0.5f), m.transform.localPosition);
			Assert.All(m.dicCubePlane, p => Assert.Equal(p.Key, Facing(c, p.Value)));
		}
	}

	/// <summary>The cubes showing a face, so that two of them differing in one index stand in a row.</summary>
	static List<MainCubePlane> Face(MainCubeContainer c, PLANE p, out List<MainCube> cubes)
	{
		// Cubes whose plane dictionary holds a plane keyed p, listed alongside their planes.
		cubes = c.arrCube.Cast<MainCube>().Where(m => m.dicCubePlane.ContainsKey(p)).ToList();
		return cubes.Select(m => m.dicCubePlane[p]).ToList();
	}

	[Theory]
	[InlineData(PLANE.TOP)]
	[InlineData(PLANE.FRONT)]
	[InlineData(PLANE.LEFT)]
	public void TwoOfOneAnimalInARowOrColumnOfAFaceMakeALine(PLANE p)
	{
		var c = Cube();
		var faces = Face(c, p, out var cubes);
		// Index distance. On a two-by-two face, cubes in one row or column are 1 apart and
		// diagonal cubes are 2 apart.
		int apart(int i, int j) => Math.Abs(cubes[i].x - cubes[j].x) + Math.Abs(cubes[i].y - cubes[j].y) + Math.Abs(cubes[i].z - cubes[j].z);
		int row = Enumerable.Range(1, 3).First(j => apart(0, j) == 1), diagonal = Enumerable.Range(1, 3).First(j => apart(0, j) == 2);
		// The same kind on a diagonal is no line, and neither is a row partner of another kind.
		// Replacing that partner with kind 0 makes one.
		faces[0].SetAnimal(0);
		faces[diagonal].SetAnimal(0);
		Assert.False(Lined(c));
		faces[row].SetAnimal(1);
		Assert.False(Lined(c));
		faces[row].DoneAnimal(true);
		faces[row].SetAnimal(0);
		Assert.True(Lined(c));
	}

	/// <summary>
	/// The first set when there are more pairs than kinds, in the round and in the tutorial: the
	/// kinds drawn are all apart, none fills more than its share, and every slot is filled.
	/// </summary>
	[Theory]
	[InlineData(typeof(MainAnimalManager), 4, 2, 2, 1)]
	[InlineData(typeof(MainAnimalManager), 5, 3, 3, 0)]
	[InlineData(typeof(Tutorial_2.MainAnimalManager), 4, 2, 2, 1)]
	[InlineData(typeof(Tutorial_2.MainAnimalManager), 5, 3, 3, 0)]
	public void TheFirstSetOfRepeatsDrawsDistinctKindsEachUpToItsShare(Type type, int pairs, int kinds, int animals, int leader)
	{
		EngineHost.Reset();
		// dynamic lets the same calls reach either manager type by name.
		dynamic manager = new GameObject("Manager").AddComponent(type);
		for (int i = 0; i < animals; i++) manager.GetListObjAnimal().Add(new GameObject("kuma" + i));
		// Sets the private leader index, which must come first in every draw.
		type.GetField("idxLeaderAnimal", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(manager, leader);
		// Both scenes' statics are set, since each manager reads its own.
		MainStatics.defaultSetPair = Tutorial_2.MainStatics.defaultSetPair = pairs;
		MainStatics.defaultSetKind = Tutorial_2.MainStatics.defaultSetKind = kinds;
		// Draws 50 times, so a random draw that breaks the rules would likely show.
		for (int n = 0; n < 50; n++)
		{
			int[] set = manager.GetIdxAnimalFirstSetDuplication();
			Assert.Equal(leader, set[0]);
			Assert.Equal(kinds, set.Distinct().Count());
			// The share is pairs divided by kinds, rounded up: 4 pairs over 2 kinds gives (4 + 1)
			// / 2 = 2, and 5 over 3 gives 7 / 3 = 2.
			Assert.All(set.GroupBy(k => k), g => Assert.True(g.Count() <= (pairs + kinds - 1) / kinds));
		}
	}

	[Fact]
	public void SetStateRunsTheStateNamedAndKeepsTheStepSetBeforeIt()
	{
		// PLANE serves only as a ready enum for state keys here.
		var states = new StateManager<PLANE>();
		var ran = new List<PLANE>();
		foreach (var p in new[] { PLANE.TOP, PLANE.BOTTOM, PLANE.FRONT }) states.Add(p, () => ran.Add(p));
		states.NextState();
		states.step = 2;
		// After NextState and step 2, SetState switches to FRONT. Execute then runs only FRONT's
		// action, and step stays 2.
		states.SetState(PLANE.FRONT);
		states.Execute();
		Assert.Equal(new[] { PLANE.FRONT }, ran);
		Assert.Equal(PLANE.FRONT, states.GetState());
		Assert.Equal(2, states.step);
	}

	[Fact]
	public void InMagicKumaTimeARowOfAnyAnimalsCounts()
	{
		var c = Cube();
		// Two different kinds side by side on the top face: no line by the normal rule, but a line
		// by fever's rule.
		c.arrCube[0, 1, 0].dicCubePlane[PLANE.TOP].SetAnimal(0);
		c.arrCube[1, 1, 0].dicCubePlane[PLANE.TOP].SetAnimal(1);
		Assert.False(Lined(c));
		Assert.True(Lined(c, true));
	}
}
