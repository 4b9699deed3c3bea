// The start's scene table: what each scene file would hold, in its plainest form. No scene or prefab
// files exist; a scene is its root objects, named as the code finds them, with the scripts that drive
// that screen, and only the inspector values without which the screen cannot run at all. Everything
// else is left to the engine stand-in's placeholders.
using System.Reflection;
using UnityEngine;

public static class SceneTable
{
	// One root object a script, named after the script, unless the scene needs more.
	static readonly Dictionary<string, Type[]> Scripts = new Dictionary<string, Type[]>
	{
		["Splash"] = new[] { typeof(SplashManager) },
		["Top"] = new[] { typeof(ButtonSound) },
		["Error"] = new[] { typeof(ErrorManager) },
		["Mypage"] = new[] { typeof(ButtonSound) },
		["HeartBuy"] = new[] { typeof(HeartBuyManager), typeof(HCKPanelManager) },
		["CoinBuy"] = new[] { typeof(CoinBuyManager), typeof(HCKPanelManager) },
		["KumakanBuy"] = new[] { typeof(KumakanBuyManager) },
		["AdditiveKumakanBuy"] = new[] { typeof(KumakanBuyManager) },
		["GachaBuy"] = new[] { typeof(GachaBuyManager), typeof(HCKPanelManager) },
		["Gacha"] = new[] { typeof(gachaAnime) },
		["Gacha_rare"] = new[] { typeof(gachaAnime) },
		["FriendList"] = new[] { typeof(FriendManager) },
		["Gift"] = new[] { typeof(HCKPanelManager) },
		["Setting"] = new[] { typeof(SettingManager) },
		["Instruction"] = new[] { typeof(InstructionManager) },
		["InheritingIDOutput"] = new[] { typeof(InheritingIDOutputManager) },
		["InheritingIDInput"] = new[] { typeof(InheritingIDInputManager) },
		["Mission"] = new[] { typeof(MissionManager) },
		["KumaList"] = new Type[0],
		["UnitList"] = new Type[0],
	};

	// Screens with a text field the player types into (`field.set_text value`): the script and its field.
	static readonly Dictionary<string, (Type script, string field)> Forms = new Dictionary<string, (Type, string)>
	{
		["Resistration"] = (typeof(ResistrationManager), "username"),
		["FriendSearch"] = (typeof(FriendSearchManager), "SearchID"),
		["NameChange"] = (typeof(NameChangeManager), "username"),
		["MyCommentChange"] = (typeof(MyCommentChangeManager), "mycomment"),
		["InputSerialCode"] = (typeof(InputSerialCodeManager), "username"),
	};

	public static void Build(string scene)
	{
		// The prefab GlobalParam shows when sales are stopped: its script, with the caption inside it.
		var disabled = Resources.Load<GameObject>("Common/CanvasPurchaseDisabled").GetComponent<CanvasPurchaseDisabled>();
		Set(disabled, "textCaption", disabled.transform.Find("textCaption").GetComponent<UnityEngine.UI.Text>());
		if (Forms.TryGetValue(scene, out var form))
		{
			Add(form.script, script => Set(script, form.field, Field(form.field)));
			return;
		}
		switch (scene)
		{
			case "Main":
				MainScene.Build();
				return;
			case "Tutorial":
				MainScene.BuildTutorial();
				return;
			case "InheritingIDOutput":
				Field("Passcode1");
				Field("Passcode2");
				break;
			case "InheritingIDInput":
				Field("IDcode");
				Field("Passcode");
				break;
			case "Result":
				MainScene.BuildResult();
				return;
			case "Opening":
				Add<opening>(o => o.nextscenename = "Top");
				return;
			case "Top":
				Add<TopManager>(t => t.seFileName = new[] { "1" });
				Add<titleKuma>(t => t.gameObject.AddComponent<Rigidbody>());
				break;
			case "KumaList":
				// A model for each unit of the server's master list, in list order.
				Add<KumaListManager>(k => Set(k, "Kuma3D", Enumerable.Range(1, 12).Select(i => GameObject.Find("Kuma3D/c" + i)).ToArray()));
				break;
			case "UnitList":
				// The scroll view inside its frame, and the detail texts in the order the manager fills them.
				string[] details = { "UnitNameText", "UnitLevelText", "UnitScoreText", "UnitCoinText", "UnitExplainText", "UnitSkillText", "UnitBonusText" };
				Add<UnitListManager>(u => {
					Set(u, "scrollRect", GameObject.Find("UnitListFrame/UnitListScroll").GetComponent<UnityEngine.UI.ScrollRect>());
					Set(u, "textDetail", details.Select(d => GameObject.Find(d).GetComponent<UnityEngine.UI.Text>()).ToArray());
				});
				break;
			case "Mypage":
				MypageScene.Build();
				break;
			case "Gift":
				// The row GiftManager copies, kept out of the scene: its own button sends the row's index to CheckButton.
				var prefabs = new GameObject("Prefabs");
				prefabs.SetActive(false);
				var rowButton = prefabs.transform.Find("GiftRow/Button").GetComponent<GiftButtonScript>();
				rowButton.gameObjectName = "GiftManager";
				rowButton.functionName = "CheckButton";
				Add<GiftManager>(g => g.buttonPrefab = rowButton.transform.parent.gameObject);
				break;
		}
		if (!Scripts.TryGetValue(scene, out var scripts)) throw new ArgumentException("no scene " + scene);
		foreach (var script in scripts) new GameObject(script.Name).AddComponent(script);
	}

	// Adds the script with its inspector values set before its Awake, as a scene file would.
	internal static void Add<T>(Action<T> setup) where T : Component
	{
		Add(typeof(T), script => setup((T)script));
	}

	static void Add(Type type, Action<Component> setup)
	{
		var obj = new GameObject(type.Name);
		obj.SetActive(false);
		setup(obj.AddComponent(type));
		obj.SetActive(true);
	}

	// An input field's text, which the player types into.
	static GameObject Field(string name)
	{
		var field = new GameObject(name);
		field.AddComponent<UnityEngine.UI.Text>();
		return field;
	}

	// An inspector value of a private [SerializeField] field.
	internal static void Set(object script, string field, object value)
	{
		script.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(script, value);
	}
}
