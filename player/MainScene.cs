// The start's scene table: the Main and Tutorial scenes, the cube round's objects, and the Result scene.
using UnityEngine;
using UnityEngine.UI;
using static SceneTable;

public static class MainScene
{
	public static void Build()
	{
		Build<MainManager, MainAnimalManager, MainScoreManager, MainSkillManager, MainCubeContainer, MainCube, MainCubePlane, MainPanelUI>().SetActive(true);
	}

	// The tutorial's round: its explanation panels (0 and 1 with their OK and Play buttons; 2 has none, the
	// twist it asks for closes it), the swipe guides, and the pairs it adds after each scripted line.
	public static void BuildTutorial()
	{
		Build<Tutorial_2.MainManager, Tutorial_2.MainAnimalManager, Tutorial_2.MainScoreManager, Tutorial_2.MainSkillManager,
			Tutorial_2.MainCubeContainer, Tutorial_2.MainCube, Tutorial_2.MainCubePlane, Tutorial_2.MainPanelUI>((manager, container) =>
		{
			var panels = new[] { 0, 1, 2 }.Select(i => Inactive("Explain" + i)).ToArray();
			Set(manager, "objExplain", panels);
			Set(manager, "textExplain", panels.Select(p => Child("textExplain", p.transform).AddComponent<Text>()).ToArray());
			Set(manager, "objButtonTap", panels.Select((p, i) => i < 2 ? Inactive("ButtonTap", p.transform) : null).ToArray());
			Set(manager, "objButtonPlay", panels.Select((p, i) => i < 2 ? Inactive("ButtonPlay", p.transform) : null).ToArray());
			Set(manager, "objFingerSwipeCubes", new[] { 0, 1, 2 }.Select(i => Inactive("FingerSwipeCube" + i)).ToArray());
			Set(manager, "dataExplain", Enumerable.Range(0, 8).Select(i => new Tutorial_2.MainManager.DataExplain()).ToArray());
			Set(container, "mainManager", manager);
			Set(container, "addAnimals", new[] {
				Pair(2, 0, 0, 1, PLANE.BACK, 1, 1, 1, PLANE.BACK), Pair(1, 0, 0, 0, PLANE.BOTTOM, 0, 0, 1, PLANE.BACK),
				Pair(2, 0, 1, 1, PLANE.TOP, 1, 1, 0, PLANE.FRONT), Pair(0, 1, 0, 0, PLANE.RIGHT, 0, 1, 0, PLANE.LEFT),
				Pair(1, 1, 0, 1, PLANE.RIGHT, 0, 0, 0, PLANE.FRONT) });
		}).SetActive(true);
	}

	// One scripted pair: the animal's index, then each of two cubes' places with the face it gets.
	static Tutorial_2.MainCubeContainer.DataAddAnimal Pair(int animal, int x1, int y1, int z1, PLANE plane1, int x2, int y2, int z2, PLANE plane2)
	{
		return new Tutorial_2.MainCubeContainer.DataAddAnimal { idxAnimal = animal, x = new[] { x1, x2 }, y = new[] { y1, y2 }, z = new[] { z1, z2 }, plane = new[] { plane1, plane2 } };
	}

	// The round's objects, the same for the Main scene's classes and the tutorial's twins: the camera
	// facing the cube, the container (then Outer, then Inner) with its blank cube prefab, the UI panel
	// and "Manager", wired as the scene would wire them; setup gives the caller's own values before the
	// container wakes. Returns "Manager", still inactive; SetActive(true) starts the round.
	public static GameObject Build<TManager, TAnimals, TScore, TSkill, TContainer, TCube, TPlane, TPanel>(Action<TManager, TContainer> setup = null)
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

		setup?.Invoke(mainManager, cubeContainer);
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
}
