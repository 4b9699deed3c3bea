/*
 * Static state shared across the main game: the rotation-lock setting, cube setup numbers, manager
 * references, fever and cut-in flags, box limits, the pending active-bonus count, the cube plane
 * grids and the tutorial step. Because the fields are static, their values outlive any one
 * instance or scene until code resets them.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Tutorial_2
{
	// ゲーム全般で静的に持っておきたいデータ
	public class MainStatics : MonoBehaviour
	{
		/// <summary>
		/// MainPanelUI reads this at Start and flips it in its toggle, saving it to PlayerPrefs
		/// there.
		/// </summary>
		public static bool isLockRotation;

		// 	キューブの数字
		public static int cubeNum;
		//	初期で何組配置するか 
		public static int defaultSetPair;
		// 初期で何種類配置するか
		public static int defaultSetKind;

		// アニマルマネージャー
		public static MainAnimalManager animalManager;
		// スコアマネージャー
		public static MainScoreManager scoreManager;
		// スキルマネージャー
		public static MainSkillManager skillManager;
		//リーダー（使われた動物）のNo
		public static int leaderNo;

		// フィーバー中かどうか
		public static bool isFever;
		// フィーヴァーが終了したかどうか
		public static bool isEndFever;

		// スキルのカットイン中
		public static bool isSkillCutin;

		// 箱に何個入ったら満タンになるか
		public static int boxInLimit;
		// 箱が何個まで増やせるか
		public static int boxAddLimit;

		// 発動ボーナス待機中
		public static int waitActiveBonus;
				
		/// <summary>
		/// The static initializer runs once, so plane entries stay from game to game unless code
		/// clears the dictionary.
		/// </summary>
		public static Dictionary<PLANE,MainCubePlane[,]> dicCubePlane = new Dictionary<PLANE, MainCubePlane[,]>();

		// 初回かどうか
		public static bool isFirst;
		// チュートリアルのステップ
		public static Tutorial tutorialStep;
	}
}
