// The start's scene table: the Main and Tutorial scenes, the cube round's objects, and the Result scene.
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class MainScene
{
	public static void Build()
	{
		Build<MainManager, MainAnimalManager, MainScoreManager, MainSkillManager, MainCubeContainer, MainCube, MainCubePlane, MainPanelUI>().SetActive(true);
	}

	public static void BuildTutorial()
	{
	}

	// The round's objects, the same for the Main scene's classes and the tutorial's twins: the camera
	// facing the cube, the container (then Outer, then Inner) with its blank cube prefab, the UI panel
	// and "Manager", wired as the scene would wire them. Returns "Manager", still inactive, for the
	// caller's own values; SetActive(true) starts the round.
	public static GameObject Build<TManager, TAnimals, TScore, TSkill, TContainer, TCube, TPlane, TPanel>()
		where TManager : MonoBehaviour where TAnimals : MonoBehaviour where TScore : MonoBehaviour where TSkill : MonoBehaviour
		where TContainer : MonoBehaviour where TCube : MonoBehaviour where TPlane : MonoBehaviour where TPanel : MonoBehaviour
	{
		var camera = new GameObject("Main Camera") { tag = "MainCamera" };
		camera.AddComponent<Camera>();
		camera.transform.position = new Vector3(0, 0, -6);

		// Prefabs are kept out of the scene under an inactive holder, so only their copies run and get touched.
		var prefabs = Inactive("Prefabs");
		var cube = Child("MainCube", prefabs.transform);
		// The faces in PLANE order: top, bottom, front (-z), back, left (-x), right, each one's up pointing out.
		var faces = new[] { new Vector3(0, 0, 0), new Vector3(180, 0, 0), new Vector3(-90, 0, 0), new Vector3(90, 0, 0), new Vector3(0, 0, 90), new Vector3(0, 0, -90) }
			.Select(angles =>
			{
				var face = Child("MainCubePlane", cube.transform);
				face.layer = LayerMask.NameToLayer("Plane");
				face.transform.localRotation = Quaternion.Euler(angles);
				face.transform.localPosition = face.transform.localRotation * Vector3.up * 0.5f;
				face.AddComponent<BoxCollider>().size = new Vector3(1, 0.01f, 1);
				return face.AddComponent<TPlane>();
			}).ToArray();
		Set(cube.AddComponent<TCube>(), "arrMainPlane", faces);

		var container = Inactive("MainCubeContainer");
		var outer = Child("RotateCubeContainerOuter", container.transform).transform;
		var inner = Child("RotateCubeContainerInner", outer).transform;
		var cubeContainer = container.AddComponent<TContainer>();
		Set(cubeContainer, "objCube", cube);
		Set(cubeContainer, "RotateCubeContainerOuter", outer);
		Set(cubeContainer, "RotateCubeContainerInner", inner);

		var panel = Inactive("MainPanelUI");
		panel.AddComponent<Animator>();
		var panelUI = panel.AddComponent<TPanel>();
		Set(panelUI, "clearMessage", new[] { "タイムアップ！", "クリア！" });

		var manager = Inactive("Manager");
		var mainManager = manager.AddComponent<TManager>();
		Set(manager.AddComponent<TAnimals>(), "objIconActiveBonus", new[] { "Time", "Score", "Coin" }.Select(n => Child("IconActiveBonus" + n, prefabs.transform)).ToArray());
		manager.AddComponent<TScore>();
		Set(manager.AddComponent<TSkill>(), "stringLimitNum", "のこりn回");
		Set(mainManager, "cubeContainer", cubeContainer);
		Set(mainManager, "panelUI", panelUI);
		Set(mainManager, "bgmFileName", new[] { "5" });
		Set(mainManager, "bgmManiacFileName", new[] { "6" });
		Set(mainManager, "strCaptionContinue", new[] { "ハイスコアまで", "ハイスコア更新中！" });
		var continueTexts = Dialog(mainManager, "panelContinue", "Score", "HighScore", "Diff", "Coin", "Notes", "CoinShort", "Reset", "Caption");
		continueTexts[4].text = "[coin]くま缶で[sec]秒延長します";
		continueTexts[5].text = "くま缶が足りません";
		continueTexts[6].text = "今週の記録を更新中！";
		Set(mainManager, "arrTextContinue", continueTexts);
		Set(mainManager, "arrTextBoxBonus", Dialog(mainManager, "panelBoxBonus", "BonusScore", "BonusCoin"));

		container.SetActive(true);
		panel.SetActive(true);
		return manager;
	}

	// The result manager and the panels it drives, wired; the gacha notes, the high-score panel and the
	// share panel wait hidden until the result shows them.
	public static void BuildResult()
	{
		var share = Inactive("ResultPanelShare");
		var panelShare = share.AddComponent<ResultPanelShare>();
		share.AddComponent<Access>();
		var high = Inactive("ResultPanelHighScore");
		var panelHighScore = high.AddComponent<ResultPanelHighScore>();
		panelHighScore.objPanelShare = share;
		panelHighScore.textScore = Child("textScore", high.transform).AddComponent<Text>();
		var ui = Inactive("ResultPanelUI");
		var panelUI = ui.AddComponent<ResultPanelUI>();
		panelUI.textBuyable = Note(ui, "textBuyable", "ガチャが引けるよ！");
		panelUI.textUnbuyable = Note(ui, "textUnbuyable", "ガチャまであと[coin]コイン");
		var manager = Inactive("ResultManager");
		var resultManager = manager.AddComponent<ResultManager>();
		resultManager.panelUI = panelUI;
		resultManager.panelHighScore = panelHighScore;
		resultManager.panelShare = panelShare;
		ui.SetActive(true);
		manager.SetActive(true);
	}

	// A hidden Text with its inspector wording.
	static Text Note(GameObject parent, string name, string text)
	{
		var note = Inactive(name, parent.transform).AddComponent<Text>();
		note.text = text;
		return note;
	}

	static GameObject Child(string name, Transform parent)
	{
		var obj = new GameObject(name);
		obj.transform.SetParent(parent, false);
		return obj;
	}

	static GameObject Inactive(string name, Transform parent = null)
	{
		var obj = Child(name, parent);
		obj.SetActive(false);
		return obj;
	}

	// A dialog the code fills by index, hidden until shown: the manager's panel and its Texts.
	static Text[] Dialog(object manager, string panel, params string[] texts)
	{
		var p = Inactive(panel);
		Set(manager, panel, p);
		return texts.Select(n => Child(n, p.transform).AddComponent<Text>()).ToArray();
	}

	// An inspector value, public or [SerializeField].
	static void Set(object script, string field, object value)
	{
		script.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(script, value);
	}
}
