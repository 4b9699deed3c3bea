/*
 * Drives the result screen. Start reads GlobalManager.resultData, fills the fixed texts, adds one
 * entry per collected animal and, for a high score, loads the leader model. It then registers a
 * handler for each State and begins the sequence. Update passes every frame to the state manager,
 * and the handlers fade the screen in, run the high-score presentation and wait for the high-score
 * and share panels to close. After that they run the server mission checks and finally show the
 * gacha, home and retry controls. The panels report that they have closed through their isShow
 * flags, and the mission checks do so through MissionCheckWait; the Wt handlers poll these flags.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ResultManager : MonoBehaviour
{
	public CanvasGroup canvasGroupFade;              // Fadeインに使用
	public ResultPanelUI panelUI;                    // UIのセットアップ
	public ResultPanelHighScore panelHighScore;      // ハイスコア出たときのパネル
	public ResultPanelShare panelShare;              // ハイスコアでシェアボタン押したときのパネル
	public bool isDebug;
	public Transform transBoxContainer;
	public Transform transAnimalContainer;
	public GameObject objBox;
	public GameObject objBonusBox;
	public GameObject objAnimal;
	public Transform kumaPos;

	/// <summary>
	/// True while a mission check is running or its achievement panel is open. MissionNextState
	/// clears it, and so does a positive non-zero server result. The mission handlers and StWait
	/// return early until it is false.
	/// </summary>
	private bool MissionCheckWait = false;

	/// <summary>
	/// Holds the prefab only until Start, which replaces it with the scene instance; every later
	/// SetActive acts on that instance.
	/// </summary>
	[SerializeField]
	private GameObject MissionAchievementPanelBase;

	public float secScoreCountUp = 3f;               // スコアをカウントアップさせる時間
	public float secCoinCountUp = 1f;                // コインをカウントアップさせる時間
	
	/*
	 * アニメーション用変数
	 */
	private ResultBox[] arrResultBox;                // 武将ブロックを選んで破裂させるアニメーション用
	private GameObject leaderAnimal;                 // リーダー着せ替え

	/*
	 * 状態管理
	 */
	public enum State {
		ST_SCENE_START,
		WT_SCENE_START,
		ED_SCENE_START,
		ST_SHOW_SCORE,
		WT_SHOW_SCORE,
		ED_SHOW_SCORE,
		ST_SHOW_HIGH_SCORE,
		WT_SHOW_HIGH_SCORE,
		ED_SHOW_HIGH_SCORE,
		ST_SHOW_SHARE,
		WT_SHOW_SHARE,
		ED_SHOW_SHARE,
		ST_CHECK_MISSION,
		WT_CHECK_MISSION,
		ED_CHECK_MISSION,
		ST_WAIT,
		WT_WAIT,
		ED_WAIT,
	}
	public StateManager<State> stateManager = new StateManager<State>();

	void Start()
	{
		// Parenting under the object named Canvas with worldPositionStays false keeps the prefab's
		// UI layout. The panel stays hidden until a mission result arrives.
		MissionAchievementPanelBase = (GameObject)Instantiate (MissionAchievementPanelBase); 
		MissionAchievementPanelBase.transform.SetParent (GameObject.Find ("Canvas").transform, false);
		MissionAchievementPanelBase.SetActive(false);

		// 画面の黒フェーダーを黒くしておく
		canvasGroupFade.alpha = 1f;
		
		// リザルトデータがなければゲームプレイ画面に戻す
		if(GlobalManager.resultData == null) {
			// With no result data there is nothing to show. In debug mode a fixed sample is built,
			// holding six copies of one animal model. Otherwise the Error scene is loaded, and the
			// return stops Start before any field of the null data is read.
			if (isDebug) {				// デバッグ情報
				ResultData dat = new ResultData();
				dat.score = 10000;
				dat.coin = 1000;
				dat.highScoreAtWeek = 15000;
				dat.highScoreAtAll = 20000;
				dat.isHighScoreAtAll = true;
				dat.beforeHavingCoin = 29500;
				dat.afterHavingCoin = 31500;
				dat.gachaPrice = 30000;
				dat.boxBonusScore = 10000;
				dat.boxBonusCoin = 1000;
				
				dat.listGetAnimal = new List<MainAnimal>();
				GameObject obj = Resources.Load(Const.PATH_MODEL_ANIMAL + "c1/c1", typeof(GameObject)) as GameObject;
				MainAnimal animal = obj.GetComponent<MainAnimal>();
				dat.listGetAnimal.Add(animal);
				dat.listGetAnimal.Add(animal);
				dat.listGetAnimal.Add(animal);
				dat.listGetAnimal.Add(animal);
				dat.listGetAnimal.Add(animal);
				dat.listGetAnimal.Add(animal);

				GlobalManager.resultData = dat;
			}
			else {
				Application.LoadLevel("Error");
				return;
			}
		}
		
		// アニメーションが必要ないテキストの表示処理
		panelUI.textScore          .text = GlobalManager.resultData.score.ToString("#,0");
		// The "#,0" format adds group separators and no decimals, so 1234567 shows as "1,234,567".
		// The having-coin text starts at the value from before this play.
		panelUI.textCoin           .text = GlobalManager.resultData.coin.ToString("#,0");
		panelUI.textHavingCoin     .text = GlobalManager.resultData.beforeHavingCoin.ToString("#,0");
		// Bonus values get a leading "+", so 10000 shows as "+10,000".
		panelUI.textBoxBonusScore  .text = "+" + GlobalManager.resultData.boxBonusScore.ToString("#,0");
		panelUI.textBoxBonusCoin   .text = "+" + GlobalManager.resultData.boxBonusCoin.ToString("#,0");
		panelUI.textHighScoreAtWeek.text = GlobalManager.resultData.highScoreAtWeek.ToString("#,0");
		panelUI.textHighScoreAtAll .text = GlobalManager.resultData.highScoreAtAll.ToString("#,0");
		panelHighScore.textScore   .text = GlobalManager.resultData.score.ToString("#,0");
		
		// 特別ブロックのセットアップ
		foreach(MainAnimal _animal in GlobalManager.resultData.listGetAnimal) {
			// Each clone is activated explicitly, so an inactive template still gives visible
			// entries, filled with the animal's sprite and base coin.
			GameObject objInstantiate = Instantiate(objAnimal) as GameObject;
			objInstantiate.transform.SetParent(transAnimalContainer, false);
			objInstantiate.SetActive(true);
			objInstantiate.GetComponent<ResultImageGetAnimal>().Set(_animal.sprite, _animal.baseCoin);	// 動物セットアップ
		}
		
		// ガチャアイコン制御
		if(GlobalManager.resultData.afterHavingCoin >= GlobalManager.resultData.gachaPrice) {
			panelUI.textBuyable.gameObject.SetActive(true);         // 「購入しますか？」
		}
		else {
			// The shortfall replaces the "[coin]" placeholder without separators; for example, a
			// price of 30000 with 29500 coins gives "500".
			int sa = GlobalManager.resultData.gachaPrice - GlobalManager.resultData.afterHavingCoin;
			panelUI.textUnbuyable.text = panelUI.textUnbuyable.text.Replace("[coin]",sa.ToString());
			panelUI.textUnbuyable.gameObject.SetActive(true);       // 「あとXXXXコイン足りないよ」
		}
		
		// ハイスコア系準備
		if(GlobalManager.resultData.isHighScoreAtAll ||
		   GlobalManager.resultData.isHighScoreAtWeek) {
			// リーダーアセットロード
			int no;
			// The leader number comes from the server's user data when it is present and otherwise
			// from PlayerPrefs "leader", which is 0 if that key was never saved.
			System.Collections.IDictionary ResData=GlobalParam.GetInstance().GetUserData();
			if(ResData==null){
				no = PlayerPrefs.GetInt("leader");
			}else{
				// The value is unboxed as long before narrowing to int, so it must be stored as a
				// long.
				no = (int)((long)ResData["leader_unit_no"]);
			}


			// For example, leader 3 loads PATH_MODEL_ANIMAL + "c3/c3".
			string path = Const.PATH_MODEL_ANIMAL + "c" + no + "/c" + no;
			GameObject objLeader = Resources.Load(path, typeof(GameObject)) as GameObject;
			// The leader is created only under the same high-score condition that StShowHighScore
			// and EdShowHighScore test before touching it, so all three conditions must stay
			// identical. It sits at kumaPos with zero offset and stays hidden until the
			// presentation.
			leaderAnimal = Instantiate(objLeader) as GameObject;
			leaderAnimal.transform.parent = kumaPos;
			leaderAnimal.transform.localPosition = Vector3.zero;
			leaderAnimal.transform.localRotation = Quaternion.identity;
			leaderAnimal.SetActive(false);
		}
		
		Sound.StopBgm();
		
		// SEのロード Open
		Sound.LoadSe("scoreNormal", "19");		// スコア計算通常
		// These keys are the names that the high-score states and the score count-up callback
		// later pass to Sound.PlaySe.
		Sound.LoadSe("scoreHigh",   "20");		// スコア計算ハイスコア
		Sound.LoadSe("scoreHigh2",  "36");		// スコア計算ハイスコアパート２
		Sound.LoadSe("countUp",     "41");		// スコアカウントアップ
		// SEのロード Close
		
		
		// 状態管理
		stateManager.Add(State.ST_SCENE_START,        StSceneStart);
		stateManager.Add(State.WT_SCENE_START,        WtSceneStart);
		stateManager.Add(State.ED_SCENE_START,        EdSceneStart);
		stateManager.Add(State.ST_SHOW_SCORE,         StShowScore);
		stateManager.Add(State.WT_SHOW_SCORE,         WtShowScore);
		stateManager.Add(State.ED_SHOW_SCORE,         EdShowScore);
		stateManager.Add(State.ST_SHOW_HIGH_SCORE,    StShowHighScore);
		stateManager.Add(State.WT_SHOW_HIGH_SCORE,    WtShowHighScore);
		stateManager.Add(State.ED_SHOW_HIGH_SCORE,    EdShowHighScore);
		stateManager.Add(State.ST_SHOW_SHARE,         StShowShare);
		stateManager.Add(State.WT_SHOW_SHARE,         WtShowShare);
		stateManager.Add(State.ED_SHOW_SHARE,         EdShowShare);
		stateManager.Add(State.ST_CHECK_MISSION,      StCheckMission);
		stateManager.Add(State.WT_CHECK_MISSION,      WtCheckMission);
		stateManager.Add(State.ED_CHECK_MISSION,      EdCheckMission);
		stateManager.Add(State.ST_WAIT,               StWait);
		stateManager.Add(State.WT_WAIT,               WtWait);
		stateManager.Add(State.ED_WAIT,               EdWait);
		// All eighteen State values have a handler; starting here begins the fade-in.
		stateManager.SetState(State.ST_SCENE_START);
	}
	
	void Update()
	{
		// The state manager is driven once per frame, so each Wt handler below is written to be
		// called repeatedly and to return until its condition holds.
		stateManager.Execute();
	}
	
	// OnUpdate関数
	// スコアのカウントアップ
	private void OnUpdateShowScoreTween(float _val)
	{
		// The count-up sound plays on every tween update, not once per count-up.
		Sound.PlaySe("countUp");
		panelUI.textScore.text = _val.ToString("#,0");
	}
	
	// コインのカウントアップ
	private void OnUpdateShowCoinTween(float _val)
	{
		panelUI.textCoin.text = _val.ToString("#,0");
	}
	
	// OnComplete関数
	// 全てのカウントアップ完了
	private void OnCompleteShowScoreTween()
	{
		// The state advances only when the count-up tween reports completion.
		stateManager.NextState();
	}
	
	// 所持コインをカウントアップさせる
	private void AddHavingCoin()
	{
		// Tweens the displayed coin total from the before value to the after value over 0.5 s, and
		// OnUpdateCoin receives each step.
		iTween.ValueTo (gameObject, iTween.Hash (
			"from"      , GlobalManager.resultData.beforeHavingCoin,
			"to"        , GlobalManager.resultData.afterHavingCoin,
			"time"      , 0.5f,
			"onupdate"  , "OnUpdateCoin"
			));
	}
	
	// OnUpdate関数
	// 所持コインのカウントアップ
	private void OnUpdateCoin(int _val)
	{
		// The displayed value is clamped so that a tween step can never show more than the final
		// coin total.
		if(_val > GlobalManager.resultData.afterHavingCoin) {
			_val = GlobalManager.resultData.afterHavingCoin;
		}
		panelUI.textHavingCoin.text = _val.ToString("#,0");
	}
	
	// 二回目のハイスコア音
	private void PlaySeScoreHigh_2()
	{
		// StShowHighScore schedules this 2.3 s after the first high-score sound.
		Sound.PlaySe("scoreHigh2");
	}
	
	//--------------------------------------//
	private IEnumerator MissionCheck()
	{
		/* ***** 通信開始 ***** */
		// 1. リクエストURL
		string subUrl = "mission_check_result.php?sid="+GlobalParam.GetInstance().GetSid();
		// 2. アクセス
		WWW www = GlobalParam.GetInstance().AccessPhp(subUrl);
		// 3. 通信を待つ
		yield return www;
		
		// 通信エラーチェック
		if(www.error != null)
			yield break;
		
		// レスポンス解析
		string[] res_list = GlobalParam.GetInstance().ResListCheck(www);
		// レスポンスエラーチェック
		if(int.Parse(res_list[0]) < 0)
			yield break;

		// Only code 0 carries an achievement. Its payload in res_list[1] is decrypted, parsed as
		// JSON and shown, and MissionCheckWait stays true until MissionNextState is called.
		int resCode = int.Parse(res_list[0]);
		if(resCode == 0) {
			string res_data = GlobalParam.GetInstance().DecryptAES128(res_list[1]);
			System.Collections.IDictionary ResData = MiniJSON.Json.Deserialize(res_data) as System.Collections.IDictionary;

			// The panel is activated before the lookups below, because GameObject.Find returns
			// only active objects.
			MissionAchievementPanelBase.SetActive(true);
			Sound.LoadSe("SE14", "14");
			Sound.PlaySe("SE14");
			// A mission_no of 1, 2 or 3 chooses the score, coin or play-count sentence; any other
			// number leaves the text as it was.
			if(int.Parse(ResData["mission_no"].ToString()) == 1) 
			{
				GameObject.Find ("MissionAchievementText3").GetComponent<UnityEngine.UI.Text>().text = "スコアを合計" + ResData["mission_achievement"].ToString () + "稼ぐ";
			}
			else if(int.Parse(ResData["mission_no"].ToString()) == 2)
			{
				GameObject.Find ("MissionAchievementText3").GetComponent<UnityEngine.UI.Text>().text = "コインを合計" + ResData["mission_achievement"].ToString () + "稼ぐ";
			}
			else if(int.Parse(ResData["mission_no"].ToString()) == 3)
			{
				GameObject.Find ("MissionAchievementText3").GetComponent<UnityEngine.UI.Text>().text = "キューブパズルを" + ResData["mission_achievement"].ToString () + "回プレイする";
			}

			// reward_type chooses the sprite folder and reward_no names the sprite; for example, a
			// gift with reward_no 5 loads "Gift/5".
			if(int.Parse(ResData["reward_type"].ToString()) == (int)RewardParam.ITEM_GIFT) 
			{
				GameObject.Find ("MissionAchievementImage").GetComponent<UnityEngine.UI.Image>().sprite = Resources.Load<Sprite>("Gift/"+ ResData["reward_no"].ToString ());
			}
			else if(int.Parse(ResData["reward_type"].ToString()) == (int)RewardParam.KUMA) 
			{
				GameObject.Find ("MissionAchievementImage").GetComponent<UnityEngine.UI.Image>().sprite = Resources.Load<Sprite>("Kumalist/"+ ResData["reward_no"].ToString ());
			}
			GameObject.Find ("MissionAchievementText4").GetComponent<UnityEngine.UI.Text>().text = ResData["reward_num"].ToString ();
		}
		else
		{
			// A positive non-zero code means there is nothing to show, so clearing the flag lets
			// the mission states move on.
			MissionCheckWait = false;
		}
	}
	
	/// <summary>
	/// Clears the wait that MissionCheck leaves set after showing an achievement, which lets the
	/// next mission check or StWait proceed.
	/// </summary>
	public void MissionNextState()
	{
		MissionCheckWait = false;
	}
	
	
	//--------------------------------------//
	// 状態管理関数
	// シーン開始時
	private void StSceneStart()
	{
		stateManager.NextState();
	}
	
	private void WtSceneStart()
	{
		// Alpha falls by 0.1 each frame, so the fade from 1 takes roughly ten frames before the
		// state advances.
		if(canvasGroupFade.alpha > 0) {
			canvasGroupFade.alpha -= (0.1f);
		}
		else {
			stateManager.NextState();
		}

	}
	
	private void EdSceneStart()
	{
		// The fader is deactivated so that its transparent overlay no longer sits over the screen.
		canvasGroupFade.gameObject.SetActive(false);
		stateManager.NextState();
	}
	// ***** コインの計算処理 開始 *****
	private void StShowScore()
	{
		// All three score states advance at once, with no animation.
		stateManager.NextState();
	}
	
	private void WtShowScore()
	{
		stateManager.NextState();
	}
	
	private void EdShowScore()
	{
		stateManager.NextState();
	}
	// ***** コインの計算処理 終了 *****

	// ***** ハイスコアならハイスコア演出 開始 *****
	private void StShowHighScore()
	{
		// The condition must match the one in Start, which is the only place leaderAnimal is
		// created.
		if(GlobalManager.resultData.isHighScoreAtAll ||
		   GlobalManager.resultData.isHighScoreAtWeek) {

			panelUI.gameObject.SetActive(false);
			panelHighScore.gameObject.SetActive(true);
			// isShow holds WtShowHighScore until the panel's Close or share button clears it.
			panelHighScore.isShow = true;
			leaderAnimal.SetActive(true);
			// The leader prefab must carry an Animator on its first child that has a "HighScore"
			// trigger.
			leaderAnimal.transform.GetChild(0).gameObject.GetComponent<Animator>().SetTrigger("HighScore");
			Sound.PlaySe("scoreHigh");
			Invoke("PlaySeScoreHigh_2", 2.3f);
		}
		else {
			Sound.PlaySe("scoreNormal");
		}
		stateManager.NextState();
	}
	
	private void WtShowHighScore()
	{
		// Without a high score isShow was never set, so this state passes at once.
		if(!panelHighScore.isShow) {
			stateManager.NextState();
		}
	}
	
	private void EdShowHighScore()
	{
		if(GlobalManager.resultData.isHighScoreAtAll ||
		   GlobalManager.resultData.isHighScoreAtWeek) {
			// The score panel returns and the leader is hidden only when the high-score
			// presentation ran.
			panelUI.gameObject.SetActive(true);
			leaderAnimal.SetActive(false);
		}
		stateManager.NextState();
	}
	// ***** ハイスコアならハイスコア演出 終了 *****

	// ***** シェアボタン 開始 *****
	private void StShowShare()
	{
		stateManager.NextState();
	}
	
	private void WtShowShare()
	{
		// ResultPanelHighScore.ShareOpen sets this flag before it clears its own isShow, so this
		// wait is already holding when the high-score wait releases. If share was never opened,
		// this state passes at once. This panelShare must be the same component that
		// ResultPanelHighScore opens.
		if(!panelShare.isShow) {
			stateManager.NextState();
		}
	}
	
	private void EdShowShare()
	{
		stateManager.NextState();
	}
	// ***** シェアボタン 終了 *****

	// ***** ミッション達成演出 開始 *****
	private void StCheckMission()
	{
		// Starts the first server check. The flag makes the following states wait for that check's
		// result or its dismissal.
		MissionCheckWait = true;
		StartCoroutine("MissionCheck");
		stateManager.NextState();
	}

	private void WtCheckMission()
	{
		// Once the previous check has been cleared, this state starts a second check, and
		// EdCheckMission later starts a third in the same way.
		if(MissionCheckWait){
			return;
		}

		MissionCheckWait = true;
		StartCoroutine("MissionCheck");
		stateManager.NextState();
	}

	private void EdCheckMission()
	{
		if(MissionCheckWait){
			return;
		}

		MissionCheckWait = true;
		StartCoroutine("MissionCheck");
		stateManager.NextState();
	}
	// ***** ミッション達成演出 終了 *****

	// ***** リトライ等ボタンの表示 開始 *****
	private void StWait()
	{
		// Waits for the last mission check before hiding its panel and showing the final controls.
		if(MissionCheckWait){
			return;
		}

		MissionAchievementPanelBase.SetActive(false);

		panelUI.panelGacha.SetActive(true);
		panelUI.buttonHome.gameObject.SetActive(true);
		panelUI.buttonRetry.gameObject.SetActive(true);
		stateManager.NextState();
	}
	
	/// <summary>
	/// Final state, with no handler that advances it.
	/// </summary>
	private void WtWait()
	{
	}
	
	private void EdWait()
	{
	}
	// ***** リトライ等ボタンの表示 終了 *****
}
