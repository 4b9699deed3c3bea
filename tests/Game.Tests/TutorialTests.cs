using UnityEngine;
using Xunit;

namespace Game.Tests;

public class TutorialTests
{
	[Fact]
	public void ANewUserIsLedThroughTheTutorialToTheGachaAndThenHome()
	{
		Play.Register("Hana");
		Play.UntilScene("Tutorial");
		Press("Explain0/ButtonTap");
		Play.Until(() => EngineHost.FindActive("FingerSwipeCube0") != null);
		// The step allows the right layer turned one way only: the other way, or a tap, is refused.
		Drag(348, 626, 256, 551);
		Assert.Equal(Tutorial_2.Tutorial.SWIPE_2, Tutorial_2.MainStatics.tutorialStep);
		Drag(348, 626, 348, 626);
		Assert.Equal(Tutorial_2.Tutorial.SWIPE_2, Tutorial_2.MainStatics.tutorialStep);
		Drag(348, 626, 440, 701);
		Play.Until(() => EngineHost.FindActive("FingerSwipeCube1") != null);
		Drag(198, 702, 118, 746);
		Play.Until(() => Play.Shown("textScore") == "100");
		Press("Explain0/ButtonTap");
		Play.Until(() => EngineHost.FindActive("FingerSwipeCube2") != null);
		// Two lines at once: magic-kuma time, and the leader's line arms its skill.
		Drag(198, 702, 290, 777);
		Play.Until(() => EngineHost.FindActive("FingerSwipeCube0") != null);
		Assert.Equal("10", Play.Shown("textFeverTime"));
		Assert.Equal("7", Play.Shown("textCount"));
		// Once the pairs the lines brought are in, the skill, its cut-in's events sent as the clip would.
		Wait(0.5f);
		Play.Send("Manager", "UseSkill");
		Play.Send("MainPanelUI", "StartCutin");
		Play.Send("MainPanelUI", "EndCutin");
		Assert.Equal("6", Play.Shown("textCount"));
		Drag(348, 626, 440, 701);
		Press("Explain0/ButtonTap");
		Press("Explain1/ButtonTap");
		Press("Explain0/ButtonPlay");
		Play.UntilScene("GachaBuy");

		EngineHost.LoadScene("Top");
		Play.Send("TopManager", "StartButton");
		Play.UntilScene("Mypage");
		Play.Until(() => Play.Shown("textRemainTime") != null);
		Assert.Equal("Mypage", Application.loadedLevelName);
	}

	// The explanation's button once it shows, and what it does.
	static void Press(string button)
	{
		Play.Until(() => EngineHost.FindActive(button) != null);
		Play.Send("Manager", button.EndsWith("Tap") ? "CloseExplain" : "End");
	}

	// Half a second's look, then a press on a face, a move over ten frames and a release, as the player's drag.
	static void Drag(float x1, float y1, float x2, float y2)
	{
		Wait(0.5f);
		for (int i = 0; i <= 11; i++)
		{
			EngineHost.SetMouse(Vector3.Lerp(new Vector3(x1, y1, 0), new Vector3(x2, y2, 0), i / 10f), i <= 10);
			EngineHost.Step();
		}
	}

	static void Wait(float seconds)
	{
		for (int i = 0; i < seconds * 60; i++) EngineHost.Step();
	}
}
