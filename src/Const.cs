/*
 * Holds static values shared across screens: the API root, the script name for each API_TYPE, the
 * saved key for each SETTING_TYPE, display names for currencies and units, Resources path
 * prefixes, and ad network ids.
 */
using UnityEngine;
using System.Collections.Generic;

public class Const : MonoBehaviour {

	//	アプリ情報
	public static readonly string URL_API_ROOT = "http://api.example/snc3400/";

	/// <summary>
	/// Access looks up SEND_GIFT here; indexing a type absent from this table throws
	/// KeyNotFoundException. readonly fixes only the reference, so entries can still be added or
	/// changed at runtime.
	/// </summary>
	public static readonly Dictionary<API_TYPE,string> dicApiUrlSub = new Dictionary<API_TYPE, string>{
		{ API_TYPE.GET_RANKING,						"get_weekly_ranking.php"		},
		{ API_TYPE.SET_SCORE,						"set_user_score.php"			},
		{ API_TYPE.SEND_GIFT,						"gift_send.php"					},
		{ API_TYPE.GET_ANIMAL_FOR_PUZZLE,			"get_user_unit_for_puzzle.php"	},
		{ API_TYPE.GET_ANIMAL_FOR_TUTORIAL,			"get_user_unit_for_tutorial.php"},
		{ API_TYPE.CHECK_CONTINUE,					"check_continue.php"			},
		{ API_TYPE.EXEC_CONTINUE,					"exec_continue.php"				},
		{ API_TYPE.GET_UNIT_LIST,					"get_user_unit_list.php"		},
		{ API_TYPE.SET_LEADER,						"set_leader.php"				},
		{ API_TYPE.SAVE_TUTORIAL_END,				"set_tutorial_end.php"			},
	};

	public static readonly Dictionary<SETTING_TYPE,string> dicSettingName = new Dictionary<SETTING_TYPE, string>{
		{ SETTING_TYPE.BGM_OFF,	"bgmOff"	},
		{ SETTING_TYPE.SE_OFF,	"seOff"		},
		{ SETTING_TYPE.LOCK_CUBE,	"lockCube"	},
		{ SETTING_TYPE.PUSH_OFF,	"pushOff"	},
	};

	//	ゲーム呼称
	public static readonly string NAME_APPLI	= "クルくま";
	public static readonly string NAME_STAMINA	= "ハート";
	public static readonly string NAME_GOLD		= "くまコイン";
	/// <summary>
	/// Spliced into UI text, as in the notice shown when purchases are disabled.
	/// </summary>
	public static readonly string NAME_COIN		= "くま缶";
	public static readonly string NAME_UNIT		= "ベジくま";
	public static readonly string NAME_GACHA	= "ベジくまポット";

	// 　パス
	public static readonly string PATH_MODEL_ANIMAL	= "kuma/";	// アニメーションがあるファイルはファイル読み込みができない
	/// <summary>
	/// Prefix for unit images; FriendManager loads leader sprites from the same folder by a literal
	/// path.
	/// </summary>
	public static readonly string PATH_IMAGE_ANIMAL	= "KumaList/";
	public static readonly string PATH_IMAGE_ITEM	= "Gift/";

	// AdColony
	public static readonly string ADCOLONY_APP_VERSION	= "1.0";
	public static readonly string ADCOLONY_APP_ID_ANDROID  = "YOUR_ADCOLONY_APP_ID"; // zone_id 参照
	public static readonly string ADCOLONY_APP_ID_IOS	= "YOUR_ADCOLONY_APP_ID";
	public static readonly string ADCOLONY_ZONE_ID_ANDROID = "YOUR_ADCOLONY_ZONE_ID";
	public static readonly string ADCOLONY_ZONE_ID_IOS = "YOUR_ADCOLONY_ZONE_ID";
}
