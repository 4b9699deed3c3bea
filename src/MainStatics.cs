/*
 * Holds static state shared across the main scene: player settings, fever and cut-in flags, box
 * limits, the count of pending active bonuses, the cube faces per plane, and the manager
 * references that other components call through. Because the fields are static, their values
 * outlast any single component and stay until reassigned.
 */
using UnityEngine;
using System.Collections.Generic;

public class MainStatics : MonoBehaviour {

	#region 設定項目
	// cubeのドラッグ回転をロック
	public static bool isLockRotation;

	// キューブの個数
	public static int cubeNum;

	// 2 or 3 キューブの各面を構成するキューブのデフォルト値
	public static int defaultSetPair;

	// 3 or 4 一つのキューブに埋め込む動物のデフォルトの種類
	public static int defaultSetKind;

	// 現在編成しているリーダー
	public static int leaderNo;
	#endregion 設定項目
		
	/** フィーバー中かどうか */
	public static bool isFever;

	/** フィーバー終了するかどうか */
	public static bool isEndFever;

	/** カットイン中かどうか */
	public static bool isSkillCutin;

	/** 1ボックスに何匹入るか、これ以上入ると次のボックスに自動登録 */
	public static int boxInLimit;

	/** ボックス最大数 */
	public static int boxAddLimit;

	/** アクティブボーナス付与完了してないカウント */
	public static int waitActiveBonus;

	/** 各面のキューブを記憶したリスト */
	public static Dictionary<PLANE, MainCubePlane[,]> dicCubePlane = new Dictionary<PLANE, MainCubePlane[,]>();

	/** cubeの動物を管理するためのスクリプト */
	public static MainAnimalManager animalManager;

	/** スコアを管理するためのスクリプト */
	public static MainScoreManager scoreManager;

	/** スキルを管理するためのスクリプト */
	public static MainSkillManager skillManager;
}
