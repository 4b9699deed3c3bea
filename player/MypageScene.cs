// The start's scene table: the Mypage scene's objects that MypageManager cannot run without: the six
// ranking panels (a scroll view, its "RankingContent" child), the ranking row it copies, and the
// panels and texts whose parent or first state the code relies on. All else is placeholders.
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class MypageScene
{
	public static void Build()
	{
		// Prefabs are kept out of the scene under an inactive holder, so only their copies run.
		var prefabs = new GameObject("Prefabs");
		prefabs.SetActive(false);
		var normal = Panels("");
		var friendPanel = ((ScrollController)Field(normal.GetValue(0), "scrollController")).transform.parent.gameObject;
		var row = Row(friendPanel, prefabs.transform);
		var mission = Child<Image>(prefabs.transform, "MissionAchievementPanel").gameObject;
		foreach (var text in new[] { "MissionAchievementText1", "MissionAchievementText3", "MissionAchievementText4" }) Child<Text>(mission.transform, text);
		Child<Image>(mission.transform, "MissionAchievementImage");
		var popUp = Child<Image>(null, "PopUpUnlockManiac").gameObject;
		popUp.SetActive(false);
		Child<Text>(popUp.transform, "PopUpUnlockManiacText").text = "マニアックモード解禁！";
		var unlock = Child<Text>(Child<Image>(null, "ForUnlockManiac").transform, "textForUnlockManiac");
		unlock.text = "マニアック解禁まであと[score]点";
		var change = Child<Button>(null, "ButtonChangeRanking").gameObject;
		change.SetActive(false);
		var webview = Child<Button>(null, "WebviewDisplay").gameObject;
		webview.AddComponent<WebviewDisplay>();
		SceneTable.Add<MypageManager>(m =>
		{
			var maniac = Panels("Maniac");
			SceneTable.Set(m, "objRankingPanels", normal);
			SceneTable.Set(m, "objRankingManiacPanels", maniac);
			string[] contents = { "friendRankingContent", "aroundRankingContent", "topRankingContent" };
			for (int i = 0; i < 3; i++)
			{
				SceneTable.Set(m, contents[i], ((Component)Field(normal.GetValue(i), "scrollController")).transform);
				SceneTable.Set(m, contents[i].Replace("Content", "ManiacContent"), ((Component)Field(maniac.GetValue(i), "scrollController")).transform);
			}
			m.objRankingRow = row;
			SceneTable.Set(m, "MissionAchievementPanelBase", mission);
			SceneTable.Set(m, "objPopUpUnlockManiac", popUp);
			SceneTable.Set(m, "textForUnlockManiac", unlock);
			SceneTable.Set(m, "imageBtnChangeRanking", Child<Image>(change.transform, "imageBtnChangeRanking"));
		});
	}

	// The friend, around and top panels of one mode, in RANKING_TYPE order, hidden until ShowRanking
	// opens one.
	static Array Panels(string mode)
	{
		var type = typeof(MypageManager).GetNestedType("RankingPanel", BindingFlags.NonPublic);
		var panels = Array.CreateInstance(type, 3);
		string[] names = { "Friend", "Around", "Top" };
		for (int i = 0; i < 3; i++)
		{
			var view = Child<ScrollRect>(null, names[i] + "Ranking" + mode + "Panel").gameObject;
			view.SetActive(false);
			var panel = Activator.CreateInstance(type, true);
			SceneTable.Set(panel, "rankingType", Enum.ToObject(type.GetField("rankingType").FieldType, i));
			SceneTable.Set(panel, "caption", "");
			SceneTable.Set(panel, "objPanel", view);
			SceneTable.Set(panel, "scrollController", Child<ScrollController>(view.transform, "RankingContent"));
			panels.SetValue(panel, i);
		}
		return panels;
	}

	// One ranking row: its texts and images, the heart button and the count-down panel beside it.
	static GameObject Row(GameObject friendPanel, Transform parent)
	{
		var row = Child<MypageRankingRow>(parent, "RankingRow");
		row.textRank = Child<Text>(row.transform, "textRank");
		row.textName = Child<Text>(row.transform, "textName");
		row.textScore = Child<Text>(row.transform, "textScore");
		row.textComment = Child<Text>(row.transform, "textComment");
		row.imageLeader = Child<Image>(row.transform, "imageLeader");
		row.imageCrown = Child<Image>(row.transform, "imageCrown");
		row.objBtnHeart = Child<Button>(row.transform, "HeartButton").gameObject;
		Child<Image>(row.objBtnHeart.transform, "CheckButtonImage");
		row.objPanelLimit = Child<HeartSendLimitCountDown>(row.transform, "LimitPanel").gameObject;
		row.objPanelLimit.SetActive(false);
		SceneTable.Set(row.objPanelLimit.AddComponent<HeartSendLimitCountDownManiac>(), "FriendRankingPanel", friendPanel);
		Child<Text>(row.objPanelLimit.transform, "LimitTime");
		return row.gameObject;
	}

	static T Child<T>(Transform parent, string name) where T : Component
	{
		var obj = new GameObject(name);
		obj.transform.SetParent(parent, false);
		return obj.AddComponent<T>();
	}

	static object Field(object o, string name)
	{
		return o.GetType().GetField(name).GetValue(o);
	}
}
