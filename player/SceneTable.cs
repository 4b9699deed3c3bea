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
		["Resistration"] = new Type[0],
		["Error"] = new[] { typeof(ErrorManager) },
		["Mypage"] = new[] { typeof(ButtonSound) },
		["Result"] = new[] { typeof(ResultManager), typeof(ResultPanelUI), typeof(ResultPanelHighScore), typeof(ResultPanelShare) },
		["HeartBuy"] = new[] { typeof(HeartBuyManager), typeof(HCKPanelManager) },
		["CoinBuy"] = new[] { typeof(CoinBuyManager), typeof(HCKPanelManager) },
		["KumakanBuy"] = new[] { typeof(KumakanBuyManager) },
		["AdditiveKumakanBuy"] = new[] { typeof(KumakanBuyManager) },
		["GachaBuy"] = new[] { typeof(GachaBuyManager) },
		["Gacha"] = new[] { typeof(gachaAnime) },
		["Gacha_rare"] = new[] { typeof(gachaAnime) },
		["FriendList"] = new[] { typeof(FriendManager) },
		["FriendSearch"] = new[] { typeof(FriendSearchManager) },
		["Gift"] = new[] { typeof(GiftManager) },
		["MyCommentChange"] = new[] { typeof(MyCommentChangeManager) },
		["NameChange"] = new[] { typeof(NameChangeManager) },
		["Setting"] = new[] { typeof(SettingManager) },
		["Instruction"] = new[] { typeof(InstructionManager) },
		["InheritingIDOutput"] = new[] { typeof(InheritingIDOutputManager) },
		["InheritingIDInput"] = new[] { typeof(InheritingIDInputManager) },
		["InputSerialCode"] = new[] { typeof(InputSerialCodeManager) },
		["Mission"] = new[] { typeof(MissionManager) },
		["KumaList"] = new[] { typeof(KumaListManager) },
		["UnitList"] = new[] { typeof(UnitListManager) },
	};

	public static void Build(string scene)
	{
		switch (scene)
		{
			case "Main":
				MainScene.Build();
				return;
			case "Tutorial":
				MainScene.BuildTutorial();
				return;
			case "Opening":
				Add<opening>(o => o.nextscenename = "Top");
				return;
			case "Top":
				Add<TopManager>(t => t.seFileName = new[] { "1" });
				Add<titleKuma>(t => t.gameObject.AddComponent<Rigidbody>());
				break;
			case "Resistration":
				// The name field the player types into.
				var username = new GameObject("username");
				username.AddComponent<UnityEngine.UI.Text>();
				Add<ResistrationManager>(r => Set(r, "username", username));
				break;
			case "Mypage":
				MypageScene.Build();
				break;
		}
		if (!Scripts.TryGetValue(scene, out var scripts)) throw new ArgumentException("no scene " + scene);
		foreach (var script in scripts) new GameObject(script.Name).AddComponent(script);
	}

	// Adds the script with its inspector values set before its Awake, as a scene file would.
	internal static void Add<T>(Action<T> setup) where T : Component
	{
		var obj = new GameObject(typeof(T).Name);
		obj.SetActive(false);
		setup(obj.AddComponent<T>());
		obj.SetActive(true);
	}

	// An inspector value of a private [SerializeField] field.
	internal static void Set(object script, string field, object value)
	{
		script.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(script, value);
	}
}
