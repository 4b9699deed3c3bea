/*
 * Runs the tutorial-2 play scene as a state machine. Start binds a handler to each State value,
 * and Update calls Execute every frame, so the current handler keeps running once per frame until
 * it calls NextState or SetState. The flow loads the owned animals, builds the cube and places the
 * tutorial animals. WtPlay then walks MainStatics.tutorialStep through explanation panels and
 * restricted twists while it counts down the play timer or the fever timer. Server calls run as
 * coroutines that set isAccessing and isAccessFailed; the waiting states poll these two flags and
 * either move on or record an ACCESS_ERROR_TYPE so that RetryAccess can re-enter the matching
 * state. Much of the shared state lives in MainStatics static fields, which Awake resets for this
 * scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using MiniJSON;

namespace Tutorial_2
{
	public class MainManager : MonoBehaviour
	{
		/// <summary>
		/// Records which server call failed so that RetryAccess knows what to restart; for NONE,
		/// RetryAccess only hides the failure panel.
		/// </summary>
		public enum ACCESS_ERROR_TYPE
		{
			NONE,
			GET_ANIMAL,
			SET_SCORE,
			CHECK_CONTINUE,
			CONTINUE,
			SAVE_TUTORIAL_END,
		}

		/// <summary>
		/// Sub-steps of WtBoxBonus, held as ints in stateManager.step. The values are consecutive,
		/// so step += 1 moves to the next one. SKIP is 99, so it can be jumped to from any step
		/// without clashing with a normal value.
		/// </summary>
		private enum StepBoxBonus
		{
			SHAKE_BOX,
			OPEN_BOX,
			START_ROULETTE,
			SHOW_ANIMAL,
			START_COUNT_UP_BONUS,
			WAIT_COUNT_UP_BONUS,
			END_COUNT_UP_BONUS,
			HIDE_PANEL_BOX_BONUS,
			START_COUNT_UP_SCORE,
			WAIT_COUNT_UP_SCORE,
			END_COUNT_UP_SCORE,
			SKIP = 99,
		}
		
#region クラスメンバ宣言

		/// <summary>
		/// Phases of the scene. Start binds handlers to these values, and NextState or SetState
		/// chooses which handler Execute runs next.
		/// </summary>
		public enum State
		{
			ST_SCENE_START,
			WT_SCENE_START,
			ED_SCENE_START,

			ST_MAKE_CUBE,
			WT_MAKE_CUBE,
			ED_MAKE_CUBE,

			ST_SET_ANIMAL,
			WT_SET_ANIMAL,
			ED_SET_ANIMAL,

			ST_START_ANIMATION,
			WT_START_ANIMATION,
			ED_START_ANIMATION,

			ST_PLAY,
			WT_PLAY,
			ED_PLAY,

			ST_END_ANIMATION,
			WT_END_ANIMATION,
			ED_END_ANIMATION_1,
			ED_END_ANIMATION_2,

			ST_CHECK_CONTINUE,
			WT_CHECK_CONTINUE,
			ED_CHECK_CONTINUE,

			ST_RESULT,
			WT_RESULT,
			ED_RESULT,

			ST_BOX_BONUS,
			WT_BOX_BONUS,
			ED_BOX_BONUS,

			ST_SCENE_END,
			WT_SCENE_END,
			ED_SCENE_END,

			WT_ACCESS_FAILED,

			WT_CONTINUE_SELECT,

			ST_ROULETTE,
			WT_ROULETTE,
			ED_ROULETTE,

			ST_CONTINUE,
			WT_CONTINUE,
			ED_CONTINUE,
		}
		/// <summary>
		/// Text and styling for one explanation panel. ShowExplain takes these entries strictly in
		/// array order through explainStep, so the inspector order must match the order in which
		/// WtPlay calls ShowExplain.
		/// </summary>
		[System.Serializable]
		public class DataExplain
		{
			[Multiline]
			public string explain;
			public int fontSize;
			public Color fontColor;
			public TextAnchor alignment;
			public float posY;
		}
		public MainCubeContainer cubeContainer;
		/// <summary>
		/// Holds the current state together with a wait timer and an integer step that the handlers
		/// share; WtBoxBonus reuses both wait and step for its own sub-sequence.
		/// </summary>
		StateManager<State> stateManager = new StateManager<State>();
		[SerializeField, TooltipAttribute("最初に配置されるくまのペア数")]
		int defaultSetPair = 3;
		/// <summary>
		/// Awake overwrites this with 2 before copying it into MainStatics, so the inspector value
		/// has no effect.
		/// </summary>
		[SerializeField,TooltipAttribute("最初に配置されるくまの種類数")]
		int defaultSetKind = 3;
		/// <summary>
		/// Distance per cube size above 2 by which Start pushes the main camera toward -z and the
		/// back camera toward +z.
		/// </summary>
		[SerializeField]
		float cameraZAdjust = 2.5f;
		[SerializeField]
		Camera backCamera;
		[SerializeField, TooltipAttribute("制限時間")]
		float limitTime = 60.0f;
		[SerializeField, TooltipAttribute("１箱に入るくまの上限数")]
		int boxInLimit = 10;
		[SerializeField, TooltipAttribute("箱の上限数")]
		int boxAddLimit = 10;
		[SerializeField, TooltipAttribute("マジッくまタイム終了時にキューブ上のくまを全収穫するか")]
		bool allDoneAtFeverEnd = false;
		/// <summary>
		/// SetFever indexes this array with the cleared count minus 2, so only counts of 2 and 3
		/// are in range.
		/// </summary>
		[SerializeField, TooltipAttribute("マジッくまタイム時間(0番目：2個消し時、1番目：3個消し時、)")]
		int[] perSecFever = new int[2] {10, 10};
		[SerializeField, TooltipAttribute("BGMファイル名を指定（複数指定でランダム）")]
		string[] bgmFileName;
		/// <summary>
		/// AddTime resets the BGM pitch to 1.0 when added seconds carry the timer across this
		/// value.
		/// </summary>
		[SerializeField, TooltipAttribute("残り秒数が何秒でBGMのピッチを変えるか（5秒以下は無効）")]
		int bgmPitchChangeTime = 20;
		[SerializeField, TooltipAttribute("BGMファイル名を指定（複数指定でランダム）")]
		string[] bgmManiacFileName;
		/// <summary>
		/// Filled by StResult and SetUserScore, then passed to GlobalManager.resultData in
		/// WtResult.
		/// </summary>
		[System.NonSerialized]
		public ResultData resultData = new ResultData();

		[SerializeField]
		Text textTime;
		[SerializeField]
		Text textFeverTime;
		[SerializeField]
		Text textCountDown;
		[SerializeField]
		Text[] arrTextBoxBonus;

		/// <summary>
		/// CheckContinue uses index 1 when the server reports a diff of 0 and index 0 otherwise.
		/// </summary>
		[TooltipAttribute("コンティニュー確認ダイアログの見出し文章\n0：ハイスコア未到達時\n1：ハイスコア到達時")]
		[SerializeField]
		string[] strCaptionContinue;
		/// <summary>
		/// CheckContinue writes entries 0 to 4 and 7 and toggles 5 and 6, so this array needs at
		/// least eight entries.
		/// </summary>
		[SerializeField]
		Text[] arrTextContinue;

		[SerializeField]
		private Image imageTime;
		[SerializeField]
		private Image imageFeverTime;

		[SerializeField]
		GameObject panelFeverTime;
		[SerializeField]
		GameObject panelAccessFailed;
		[SerializeField]
		GameObject panelBoxBonus;
		[SerializeField]
		GameObject objBonusBox;
		[SerializeField]
		GameObject objTextAddTime;
		[SerializeField]
		GameObject objTextAddFeverTime;
		[SerializeField]
		GameObject objBtnBoxBonusSkip;
		[SerializeField]
		GameObject panelContinue;

		[SerializeField]
		Transform transBoxBonusBoxContainer;

		[SerializeField]
		MainPanelRoulette panelRoulette;

		[SerializeField]
		Button buttonContinueYes;
		[SerializeField]
		Button buttonContinueBuy;

		public MainPanelUI panelUI;
		/// <summary>
		/// Built in StResult. StBoxBonus creates listBonusBox in the same order, so idxBonusBox
		/// indexes both lists together.
		/// </summary>
		List<MainScoreManager.DataBoxBonus> listDataBoxBonus = new List<MainScoreManager.DataBoxBonus>();
		List<MainBonusBox> listBonusBox = new List<MainBonusBox>();

		[SerializeField]
		GameObject objClearEffect;

		// fever
		[SerializeField]
		GameObject objBackGroundFever;
		[SerializeField]
		GameObject objFeverEffect;
		/// <summary>
		/// Set by SetAccessError and read by RetryAccess to pick the retry path.
		/// </summary>
		ACCESS_ERROR_TYPE accessErrorType = ACCESS_ERROR_TYPE.NONE;

		/// <summary>
		/// Remaining play seconds. WtPlay lowers this only outside fever, and it can drop below
		/// zero; intTime is the rounded value shown on screen.
		/// </summary>
		float time;
		int intTime;
		int intFeverTime;
		/// <summary>
		/// isAccessing is true while a server coroutine runs; isAccessFailed is set on failure and
		/// cleared by the state that polls it.
		/// </summary>
		bool isAccessing = false;
		bool isAccessFailed = false;
		bool isContinueEnable = false;
		bool isCoinBuy = false;

		/// <summary>
		/// timeFever counts down during fever; timeFeverMax is the starting length used for the
		/// gauge ratio.
		/// </summary>
		float timeFever;
		float timeFeverMax;

		/// <summary>
		/// Running totals for the box-bonus count-up. The *To fields hold each tween's target.
		/// StResult declares locals with the same names, so these fields start at 0 and only
		/// WtBoxBonus changes them.
		/// </summary>
		int idxBonusBox;
		int bonusScore;
		int bonusCoin;
		int bonusScoreTo;
		int bonusCoinTo;

		/// <summary>
		/// Number of granted continues. It is sent with every continue request and increases only
		/// when ExecContinue succeeds.
		/// </summary>
		int continueNum;
		/// <summary>
		/// Holds the first text read from arrTextContinue[4], so the [coin] and [sec] placeholders
		/// can be replaced again on each later check.
		/// </summary>
		string strNotesContinue;		//置換前のコンティニュー確認文

		/// <summary>
		/// 1 in MANIAC mode and 0 otherwise; it is sent in every score and continue request.
		/// </summary>
		int maniac = 0;

		int nextTutorialStep;
		/// <summary>
		/// Index of the next dataExplain entry; each ShowExplain call increases it by one.
		/// </summary>
		int explainStep;
		/// <summary>
		/// While true, WtPlay returns at once, which pauses both the tutorial steps and the timers.
		/// </summary>
		bool isShowExplain;
		/// <summary>
		/// Seconds counted down by the default branch of WtPlay before tutorialStep advances.
		/// </summary>
		float tutorialWait;
		/// <summary>
		/// When true, a finished panel shows its play button, which leads to End, instead of its
		/// tap button.
		/// </summary>
		bool isEnd;

		/// <summary>
		/// Scene loaded by End; WtPlay switches it to Mypage at GAME_MODE_EX when isFirst is false.
		/// </summary>
		string nextSceneName = "GachaBuy";
#endregion
		/// <summary>
		/// Publishes the components and inspector settings into MainStatics so that other
		/// components can read them. It also resets the fever and cut-in flags and starts the
		/// animal-list load that WtSceneStart waits on through isLoading.
		/// </summary>
		void Awake()
		{
			// チュートリアル2は2種類決め打ち
			defaultSetKind = 2;
			MainStatics.animalManager = GetComponent<MainAnimalManager>();
			MainStatics.scoreManager = GetComponent<MainScoreManager>();
			MainStatics.skillManager = GetComponent<MainSkillManager>();
			MainStatics.defaultSetPair = defaultSetPair;
			MainStatics.defaultSetKind = defaultSetKind;
			MainStatics.isFever = false;
			MainStatics.isEndFever = false;
			MainStatics.isSkillCutin = false;
			// PlayerPrefs.GetInt returns 0 for a missing key, so the cube stays unlocked unless
			// the setting holds a non-zero value.
			MainStatics.isLockRotation = (PlayerPrefs.GetInt(Const.dicSettingName[SETTING_TYPE.LOCK_CUBE]) == 0) ? false : true;
			MainStatics.boxInLimit = boxInLimit;
			MainStatics.boxAddLimit = boxAddLimit;
			MainStatics.waitActiveBonus = 0;
			// Because isFirst is cleared here, the GAME_MODE_EX step in WtPlay takes its Mypage
			// branch unless isFirst is set to true later in the scene.
			MainStatics.isFirst = false;
			MainStatics.leaderNo = 1;
			StartCoroutine(MainStatics.animalManager.LoadHavingAnimalList());
		}

		/// <summary>
		/// Rebuilds the per-plane cube grids, sets up the timer, cameras and sounds, and binds all
		/// state handlers before starting the first state.
		/// </summary>
		void Start()
		{
			// The dictionary is static and outlives scene loads; without Clear, the Add calls
			// below would throw on duplicate PLANE keys.
			MainStatics.dicCubePlane.Clear();
			foreach (PLANE eachPlane in System.Enum.GetValues(typeof(PLANE)))
			{
				// Each PLANE gets a cubeNum by cubeNum grid; for example, cubeNum 3 gives 3x3
				// slots per face.
				MainStatics.dicCubePlane.Add(eachPlane, new MainCubePlane[cubeContainer.cubeNum, cubeContainer.cubeNum]);
			}
			time = limitTime;
			maniac = GlobalManager.gameMode == GAME_MODE.MANIAC ? 1 : 0;
			textTime.text = time.ToString("f0");
			imageTime.fillAmount = 1;
			// カメラ位置調整
			Vector3 camPos = Camera.main.transform.position;
			camPos.z -= (cubeContainer.cubeNum - 2) * cameraZAdjust;
			Camera.main.transform.position = camPos;
			Vector3 backCamPos = backCamera.transform.position;
			backCamPos.z += (cubeContainer.cubeNum - 2) * cameraZAdjust;
			backCamera.transform.position = backCamPos;

			// サウンド
			int bgm_num = Random.Range(0, bgmFileName.Length);
			Sound.LoadBgm("bgm", bgmFileName[bgm_num]);
			// Registers sound effects under short keys that other code passes to Sound.PlaySe.
			Sound.LoadSe("open", "9");
			Sound.LoadSe("bomb", "11");
			Sound.LoadSe("cubeTwist", "15_");
			Sound.LoadSe("done", "16");
			Sound.LoadSe("addScore", "17");
			Sound.LoadSe("timeUp", "21");
			Sound.LoadSe("addAnimal", "22");
			Sound.LoadSe("start", "23");
			Sound.LoadSe("clear", "24");
			Sound.LoadSe("five", "18");
			Sound.LoadSe("four", "25");
			Sound.LoadSe("three", "26");
			Sound.LoadSe("two", "27");
			Sound.LoadSe("one", "28");
			Sound.LoadSe("zero", "29");
			Sound.LoadSe("skill", "30");
			Sound.LoadSe("hurry", "34");
			Sound.LoadSe("magic", "35");
			Sound.LoadSe("countUp", "41");

			// ST_START_ANIMATION, WT_START_ANIMATION and ED_START_ANIMATION have handler methods
			// below but are not bound in this list.
			stateManager.Add(State.ST_SCENE_START, StSceneStart);
			stateManager.Add(State.WT_SCENE_START, WtSceneStart);
			stateManager.Add(State.ED_SCENE_START, EdSceneStart);
			stateManager.Add(State.ST_MAKE_CUBE, StMakeCube);
			stateManager.Add(State.WT_MAKE_CUBE, WtMakeCube);
			stateManager.Add(State.ED_MAKE_CUBE, EdMakeCube);
			stateManager.Add(State.ST_SET_ANIMAL, StSetAnimal);
			stateManager.Add(State.WT_SET_ANIMAL, WtSetAnimal);
			stateManager.Add(State.ED_SET_ANIMAL, EdSetAnimal);
			stateManager.Add(State.ST_PLAY, StPlay);
			stateManager.Add(State.WT_PLAY, WtPlay);
			stateManager.Add(State.ED_PLAY, EdPlay);
			stateManager.Add(State.ST_END_ANIMATION, StEndAnimation);
			stateManager.Add(State.WT_END_ANIMATION, WtEndAnimation);
			stateManager.Add(State.ED_END_ANIMATION_1, EdEndAnimation_1);
			stateManager.Add(State.ED_END_ANIMATION_2, EdEndAnimation_2);
			stateManager.Add(State.ST_CHECK_CONTINUE, StCheckContinue);
			stateManager.Add(State.WT_CHECK_CONTINUE, WtCheckContinue);
			stateManager.Add(State.ED_CHECK_CONTINUE, EdCheckContinue);
			stateManager.Add(State.ST_RESULT, StResult);
			stateManager.Add(State.WT_RESULT, WtResult);
			stateManager.Add(State.ED_RESULT, EdResult);
			stateManager.Add(State.ST_BOX_BONUS, StBoxBonus);
			stateManager.Add(State.WT_BOX_BONUS, WtBoxBonus);
			stateManager.Add(State.ED_BOX_BONUS, EdBoxBonus);
			stateManager.Add(State.ST_SCENE_END, StSceneEnd);
			stateManager.Add(State.WT_SCENE_END, WtSceneEnd);
			stateManager.Add(State.ED_SCENE_END, EdSceneEnd);
			stateManager.Add(State.WT_ACCESS_FAILED, WtAccessFailed);
			// WT_CONTINUE_SELECT uses the same do-nothing handler as WT_ACCESS_FAILED, so the
			// scene idles until a continue button calls SetState.
			stateManager.Add(State.WT_CONTINUE_SELECT, WtAccessFailed);
			stateManager.Add(State.ST_ROULETTE, StRoulette);
			stateManager.Add(State.WT_ROULETTE, WtRoulette);
			stateManager.Add(State.ED_ROULETTE, EdRoulette);
			stateManager.Add(State.ST_CONTINUE, StContinue);
			stateManager.Add(State.WT_CONTINUE, WtContinue);
			stateManager.Add(State.ED_CONTINUE, EdContinue);
			stateManager.SetState(State.ST_SCENE_START);
		}

		void Update()
		{
			// Runs the handler of the current state once per frame.
			stateManager.Execute();
		}
#region 通信
		/// <summary>
		///   広告スキップ用API
		/// </summary>
		/// <returns></returns>
		IEnumerator SessionLogin()
		{
			// Logs in with the device uuid and the stored hash, then stores the session id,
			// session time and user key and waits for SetUserScore, whose flags carry the final
			// outcome. A network error sets isAccessFailed for WtResult to handle; a non-zero
			// result code jumps to the Error scene with code 101. If resultData is null, the flags
			// stay unchanged.
			if (resultData == null)
			{
				yield break;
			}

			isAccessing = true;
			
			string uuid = GlobalParam.GetInstance().GetUuid();
			string subUrl = "request_user_login.php?unique_id=" + uuid + "&hash=" + PlayerPrefs.GetString("userHash") + "&token=null";
			GlobalParam.GetInstance().isJumpAtError = false;
			WWW www = GlobalParam.GetInstance().AccessPhp(subUrl, null);
			yield return www;
			
			if(www.error != null){
				isAccessFailed = true;
				isAccessing = false;
				yield break;
			}
			// The response is positional: element 0 is the result code, then session id, session
			// time and user key. int.Parse throws if the code is not numeric.
			string[] res_list = GlobalParam.GetInstance().ResListCheck(www);
			int resCode = int.Parse(res_list[0]);
			if (resCode == 0)
			{
				PlayerPrefs.SetString("sid", res_list[1]);
				PlayerPrefs.SetInt("ses_time", int.Parse(res_list[2]));

				// ユーザKEY取得
				PlayerPrefs.SetString("user_key", res_list[3]);
				
				// スコア登録
				yield return StartCoroutine("SetUserScore");
			}
			else
			{
				GlobalParam.GetInstance().errorCode = 101;
				Application.LoadLevel("Error");
				yield break;
			}
		}

		IEnumerator SetUserScore()
		{
			// Posts the final score, coin and mode as JSON encrypted into a single "param" field,
			// with the session id in the query.
			if (resultData == null)
			{
				yield break;
			}

			isAccessing = true;

			Dictionary<string, string> post = new Dictionary<string, string>();
			post.Add("score", resultData.score.ToString());
			post.Add("coin", resultData.coin.ToString());
			post.Add("maniac", maniac.ToString());
			string subUrl = Const.dicApiUrlSub[API_TYPE.SET_SCORE] + "?sid=" + GlobalParam.GetInstance().GetSid();
			string jsonPost = Json.Serialize(post);
			string encryptedJsonPost = GlobalParam.GetInstance().EnCryptAES128(jsonPost, false);
			Dictionary<string, string> dicPost = new Dictionary<string, string> ();
			dicPost.Add ("param", encryptedJsonPost);
			GlobalParam.GetInstance().isJumpAtError = false;
			WWW www = GlobalParam.GetInstance().AccessPhp(subUrl, dicPost);
			yield return www;

			if(www.error != null){
				isAccessFailed = true;
				isAccessing = false;
				yield break;
			}
			// A non-zero code counts as a failure, the same as a network error, so WtResult offers
			// a retry.
			string[] res_list = GlobalParam.GetInstance().ResListCheck(www);
			int resCode = int.Parse(res_list[0]);
			if (resCode != 0)
			{
				isAccessFailed = true;
				isAccessing = false;
				yield break;
			}
			// 成功時処理
			string res_data = GlobalParam.GetInstance().DecryptAES128(res_list[1]);
			// MiniJSON returns whole numbers as long, which is why each value is cast to long
			// before it is narrowed to int; a missing key throws.
			var res = Json.Deserialize(res_data) as Dictionary<string, object>;
			//0：通常
			//1：週間記録更新時
			//2：総合記録更新時
			resultData.isHighScoreAtWeek = ((long)res["is_weekly"] == 1) ? true : false;
			resultData.isHighScoreAtAll = ((long)res["is_high"] == 1) ? true : false;
			resultData.highScoreAtWeek = (int)((long)res["weekly_high_score"]);
			resultData.highScoreAtAll = (int)((long)res["high_score"]);
			resultData.beforeHavingCoin = (int)((long)res["before_coin"]);
			resultData.afterHavingCoin = (int)((long)res["after_coin"]);
			resultData.gachaPrice = (int)((long)res["gacha_price"]);

			// Cleared only after every field is filled, so WtResult never reads a half-filled
			// resultData.
			isAccessing = false;
		}

		/// <summary>
		/// コンティニュー可否の確認
		/// </summary>
		/// <returns></returns>

		IEnumerator CheckContinue()
		{
			// Asks the server whether a continue is allowed. It sends the score without box
			// bonuses, the continue count, the mode and the buy flag from the last coin dialog,
			// and fills the continue dialog when enable is 1.
			isAccessing = true;
			
			Dictionary<string, string> post = new Dictionary<string, string>();
			post.Add("score", MainStatics.scoreManager.score.ToString());
			post.Add("continue", continueNum.ToString());
			post.Add("maniac", maniac.ToString());
			string subUrl = Const.dicApiUrlSub[API_TYPE.CHECK_CONTINUE] + "?sid=" + GlobalParam.GetInstance().GetSid() + "&buy=" + (isCoinBuy ? "1" : "0");
			string jsonPost = Json.Serialize(post);
			string encryptedJsonPost = GlobalParam.GetInstance().EnCryptAES128(jsonPost, false);
			Dictionary<string, string> dicPost = new Dictionary<string, string> ();
			dicPost.Add ("param", encryptedJsonPost);
			GlobalParam.GetInstance().isJumpAtError = false;
			WWW www = GlobalParam.GetInstance().AccessPhp(subUrl, dicPost);
			yield return www;
			
			if(www.error != null){
				isAccessFailed = true;
				isAccessing = false;
				yield break;
			}
			string[] res_list = GlobalParam.GetInstance().ResListCheck(www);
			int resCode = int.Parse(res_list[0]);
			if (resCode != 0)
			{
				isAccessFailed = true;
				isAccessing = false;
				yield break;
			}
			// 成功時処理
			string res_data = GlobalParam.GetInstance().DecryptAES128(res_list[1]);
			var res = Json.Deserialize(res_data) as Dictionary<string, object>;
			// Any enable value other than 1 falls through to isContinueEnable = false, and
			// WtCheckContinue then goes on to the result.
			if((long)res["enable"] == 1)
			{
				isContinueEnable = true;
				arrTextContinue[0].text = MainStatics.scoreManager.score.ToString("#,0");
				arrTextContinue[1].text = ((long)res["high_score"]).ToString("#,0");
				arrTextContinue[2].text = "あと " + ((long)res["diff"]).ToString("#,0");
				arrTextContinue[3].text = ((long)res["coin"]).ToString("#,0");
				// Caches the template only once, because the text is overwritten with replaced
				// values below.
				if(strNotesContinue == null)
				{
					strNotesContinue = arrTextContinue[4].text;
				}
				string notes = strNotesContinue;
				notes = notes.Replace("[coin]", ((long)res["need_coin"]).ToString());
				notes = notes.Replace("[sec]", ((long)res["sec"]).ToString());
				arrTextContinue[4].text = notes;

				// diff is the server's gap to the high score; 0 picks the reached-high-score
				// caption.
				if((long)res["diff"] == 0)
				{
					arrTextContinue[7].text = strCaptionContinue[1];
				}
				else
				{
					arrTextContinue[7].text = strCaptionContinue[0];
				}
				
				// Both optional notes are hidden first so that a previous check's choice does not
				// linger.
				arrTextContinue[5].gameObject.SetActive(false);
				arrTextContinue[6].gameObject.SetActive(false);
				// Example: need_coin 3 and coin 2 show note 5 and the Buy button; need_coin 2 and
				// coin 2 show the Yes button.
				if((long)res["need_coin"] > (long)res["coin"])
				{
					arrTextContinue[5].gameObject.SetActive(true);
					buttonContinueYes.gameObject.SetActive(false);
					buttonContinueBuy.gameObject.SetActive(true);
				}
				else
				{
					buttonContinueYes.gameObject.SetActive(true);
					buttonContinueBuy.gameObject.SetActive(false);
				}

				if((long)res["reset"] == 1)
				{
					arrTextContinue[6].gameObject.SetActive(true);
				}
			}
			else
			{
				isContinueEnable = false;
			}

			isAccessing = false;
		}

		/// <summary>
		/// コンティニュー処理
		/// </summary>
		/// <returns></returns>
		
		IEnumerator ExecContinue()
		{
			// Sends the same payload as CheckContinue to the continue endpoint. Status 0 in
			// element 1 grants the continue, and element 2 gives the seconds to add.
			isAccessing = true;
			
			Dictionary<string, string> post = new Dictionary<string, string>();
			post.Add("score", MainStatics.scoreManager.score.ToString());
			post.Add("continue", continueNum.ToString());
			post.Add("maniac", maniac.ToString());
			string subUrl = Const.dicApiUrlSub[API_TYPE.EXEC_CONTINUE] + "?sid=" + GlobalParam.GetInstance().GetSid() + "&buy=" + (isCoinBuy ? "1" : "0");
			string jsonPost = Json.Serialize(post);
			string encryptedJsonPost = GlobalParam.GetInstance().EnCryptAES128(jsonPost, false);
			Dictionary<string, string> dicPost = new Dictionary<string, string> ();
			dicPost.Add ("param", encryptedJsonPost);
			GlobalParam.GetInstance().isJumpAtError = false;
			WWW www = GlobalParam.GetInstance().AccessPhp(subUrl, dicPost);
			yield return www;
			
			if(www.error != null){
				isAccessFailed = true;
				isAccessing = false;
				yield break;
			}
			string[] res_list = GlobalParam.GetInstance().ResListCheck(www);
			int resCode = int.Parse(res_list[0]);
			if (resCode != 0)
			{
				isAccessFailed = true;
				isAccessing = false;
				// Unlike CheckContinue, a failure here closes the continue panel before WtContinue
				// shows the retry panel.
				panelContinue.SetActive(false);
				yield break;
			}
			// 成功時処理
			int resContinue = int.Parse(res_list[1]);
			if(resContinue == 0)
			{
				continueNum += 1;
				int addSec = int.Parse(res_list[2]);
				// Forced so that the seconds are added and the display redraws even when the timer
				// has run out.
				AddTime(addSec, true);
			}
			else
			{
				Debug.Log(resContinue);
				isAccessFailed = true;
				isAccessing = false;
				panelContinue.SetActive(false);
				yield break;
			}

			isAccessing = false;
		}

		/// <summary>
		/// チュートリアル完了通知
		/// </summary>
		/// <returns></returns>
		IEnumerator SaveTutorialEnd()
		{
			// Reports the end of the tutorial; the SAVE_TUTORIAL_END_WAIT step in WtPlay polls the
			// flags this sets.
			isAccessing = true;
			string subUrl = Const.dicApiUrlSub[API_TYPE.SAVE_TUTORIAL_END] + "?sid=" + GlobalParam.GetInstance().GetSid();
			GlobalParam.GetInstance().isJumpAtError = false;
			WWW www = GlobalParam.GetInstance().AccessPhp(subUrl, null);
			yield return www;
			
			if(www.error != null){
				isAccessFailed = true;
				isAccessing = false;
				yield break;
			}
			string[] res_list = GlobalParam.GetInstance().ResListCheck(www);
			int resCode = int.Parse(res_list[0]);
			if (resCode != 0)
			{
				isAccessFailed = true;
				isAccessing = false;
				yield break;
			}

			isAccessing = false;
		}
#endregion
		public void SetAccessError(ACCESS_ERROR_TYPE _accessErrorType)
		{
			// Shows the failure panel; the panel's retry action is expected to call RetryAccess.
			accessErrorType = _accessErrorType;
			panelAccessFailed.SetActive(true);
		}

		public void RetryAccess()
		{
			// GET_ANIMAL restarts only the loader and leaves the current state as it is. The other
			// cases re-enter the state that starts the failed call. SAVE_TUTORIAL_END returns
			// straight to WT_PLAY, skipping StPlay, so tutorialStep is not reset to START.
			panelAccessFailed.SetActive(false);
			switch(accessErrorType)
			{
				case ACCESS_ERROR_TYPE.GET_ANIMAL:
				StartCoroutine(MainStatics.animalManager.LoadHavingAnimalList());
				break;
				case ACCESS_ERROR_TYPE.CHECK_CONTINUE:
				stateManager.SetState(State.ST_CHECK_CONTINUE);
				break;
				case ACCESS_ERROR_TYPE.CONTINUE:
				stateManager.SetState(State.ST_CONTINUE);
				break;
				case ACCESS_ERROR_TYPE.SET_SCORE:
				stateManager.SetState(State.ST_RESULT);
				break;
				case ACCESS_ERROR_TYPE.SAVE_TUTORIAL_END:
				stateManager.SetState(State.WT_PLAY);
				break;
			}
		}

		/// <summary>
		/// フィーバー時間スタート
		/// </summary>
		public void SetFever(int _doneNum)
		{
			// Ignored while a fever already runs. Example: _doneNum 2 uses perSecFever[0] and 3
			// uses perSecFever[1].
			if(MainStatics.isFever)
			{
				return;
			}
			StartFever(perSecFever[_doneNum - 2]);
		}

		public void SetFeverBySec(int _sec)
		{
			// During a fever this only lengthens timeFever and floats a "+Nsec" label.
			// timeFeverMax is left as it was, so after 8 of 10 seconds plus 5 the ratio WtPlay
			// writes to the gauge is 1.3.
			if(MainStatics.isFever)
			{
				timeFever += _sec;
				// Clones the hidden template under the same parent, slides it to local x 55 over
				// 0.5 s and destroys it after 1.5 s.
				GameObject objInstant = (GameObject)Instantiate(objTextAddFeverTime);
				objInstant.transform.SetParent(objTextAddFeverTime.transform.parent, false);
				Text textTemp = objInstant.GetComponent<Text>();
				textTemp.text = "+" + _sec.ToString() + "sec";
				textTemp.enabled = true;
				iTween.MoveTo(objInstant,
				              iTween.Hash("x", 55f,
				            "time", 0.5f,
				            "islocal", true,
				            "onstarttarget", gameObject));
				Destroy(objInstant, 1.5f);
			}
			else
			{
				StartFever(_sec);
			}
		}

		private void StartFever(int _sec)
		{
			// No fever starts once the play time has run out.
			if(time <= 0)
			{
				return;
			}
			MainStatics.isFever = true;
			MainStatics.isEndFever = false;

			textCountDown.text = string.Empty;
			Sound.PlaySe("magic");

			panelUI.animator.SetTrigger("Fever");

			objBackGroundFever.SetActive(true);
			objFeverEffect.SetActive(true);
			// timeFever and timeFeverMax start equal, so the gauge starts full.
			timeFever = _sec;
			timeFeverMax = _sec;
			panelFeverTime.SetActive(true);
		}
		/// <summary>
		/// フィーバー時間終了
		/// allDoneAtFeverEnd == true : 残っている箱すべてのくまを消す
		/// </summary>
		private void EndFever()
		{
			// Ends the fever at once with no cut-in and no wait for pending additions.
			MainStatics.isFever = false;
			if(allDoneAtFeverEnd)
			{
				cubeContainer.RandomDoneByNum(0);
			}
			objBackGroundFever.SetActive(false);
			objFeverEffect.SetActive(false);
			timeFever = 0;
			timeFeverMax = 0;
			panelFeverTime.SetActive(false);
		}

		private void EndFeverWithCutin()
		{
			// isEndFever makes WtPlay skip the fever countdown, and the cube is locked while the
			// end sequence plays.
			MainStatics.isEndFever = true;
			cubeContainer.isLock = true;
			StartCoroutine("_EndFeverWithCutin");
		}

		private IEnumerator _EndFeverWithCutin()
		{
			panelUI.animator.SetTrigger("FeverEnd");
			yield return new WaitForSeconds(0.6f);
			// Waits for pending additions on the cube to finish before the optional final clear.
			while(cubeContainer.addWaitNum > 0)
			{
				yield return null;
			}
			if(allDoneAtFeverEnd)
			{
				yield return new WaitForSeconds(1.5f);
				cubeContainer.RandomDoneByNum(0);
			}
			yield return new WaitForSeconds(1.0f);
			objBackGroundFever.SetActive(false);
			objFeverEffect.SetActive(false);
			timeFever = 0;
			timeFeverMax = 0;
			panelFeverTime.SetActive(false);
			// isFever is cleared last, so the normal timer in WtPlay resumes only after the
			// visuals are gone; the sequence takes at least 1.6 s, or 3.1 s with
			// allDoneAtFeverEnd.
			MainStatics.isFever = false;
		}

		public void AddTime(int _addSec, bool _force = false)
		{
			// Without _force, seconds are added only while time remains. The floating label
			// appears only outside fever.
			if(time > 0 || _force)
			{
				time += _addSec;
				if(!MainStatics.isFever)
				{
					GameObject objInstant = (GameObject)Instantiate(objTextAddTime);
					objInstant.transform.SetParent(objTextAddTime.transform.parent, false);
					Text textTemp = objInstant.GetComponent<Text>();
					textTemp.text = "+" + _addSec.ToString() + "sec";
					textTemp.enabled = true;
					iTween.MoveTo(objInstant,
					              iTween.Hash("x", 55f,
					            "time", 0.5f,
					            "islocal", true,
					            "onstarttarget", gameObject));
					Destroy(objInstant, 1.5f);
				}
				// Resets the pitch only when the addition crosses the threshold. Example with 20:
				// 18 + 5 = 23 resets, 25 + 5 = 30 does not.
				if(time >= bgmPitchChangeTime && time - _addSec <= bgmPitchChangeTime)
				{
					Sound.ChangeBGMPitch(1.0f);
				}
				if(time > 5)
				{
					textCountDown.enabled = false;
				}
			}
			// The forced path redraws at once because WtPlay may not be running to refresh the
			// display.
			if(_force)
			{
				// 再表示
				intTime = (int)time;
				if(time > 0)
				{
					// Positive times round up and others truncate toward zero: 12.3 shows 13 and
					// -0.4 shows 0.
					intTime = Mathf.CeilToInt(time);
				}
				textTime.text = intTime.ToString();
				imageTime.fillAmount  = time / limitTime;
			}
		}

		private void OnUpdateBonusScore(int _val)
		{
			// Called by iTween.ValueTo with each interpolated value of the box-bonus score tween.
			Sound.PlaySe("countUp");
			arrTextBoxBonus[0].text = "+" + _val.ToString("#,0");
		}
		
		private void OnUpdateBonusCoin(int _val)
		{
			arrTextBoxBonus[1].text = "+" + _val.ToString("#,0");
		}

		private void OnUpdateScore(int _val)
		{
			Sound.PlaySe("countUp");
			MainStatics.scoreManager.textScore.text = _val.ToString("#,0");
		}

		private void OnUpdateCoin(int _val)
		{
			MainStatics.scoreManager.textCoin.text = _val.ToString("#,0");
		}

		/// <summary>
		/// Only the score tweens set this callback, so the coin tween finishing never moves the
		/// step. Example: WAIT_COUNT_UP_BONUS (5) becomes END_COUNT_UP_BONUS (6).
		/// </summary>
		private void OnCompleteCountUp()
		{
			// 次のステップへ
			stateManager.step++;
		}

		public void OnClickBoxBonusSkip()
		{
			// With wait 0, the next WtBoxBonus frame reaches the SKIP case at once.
			stateManager.wait = 0;
			stateManager.step = (int)StepBoxBonus.SKIP;
		}

		public void OnClickContinueNo()
		{
			panelContinue.SetActive(false);
			stateManager.SetState(State.ST_RESULT);
		}

		public void OnClickContinueYes()
		{
			stateManager.SetState(State.ST_CONTINUE);
		}
		
		public void OnClickContinueBuy()
		{
			// The coin-purchase flow reports back through OnCloseKumakanBuy.
			GlobalParam.GetInstance ().ClickKumakanBuy (false, true);
		}
		
		public void OnCloseKumakanBuy(bool isBuy)
		{
			isCoinBuy = isBuy;
			// Runs the continue check again with the buy flag, so the dialog's coin counts and
			// buttons refresh.
			stateManager.SetState(State.ST_CHECK_CONTINUE);
		}

		/// <summary>
		/// These arrays are indexed by the panel slot passed to ShowExplain; objButtonTap and
		/// objButtonPlay entries may be null for slots without buttons.
		/// </summary>
		[SerializeField]
		private GameObject[] objExplain;
		[SerializeField]
		private GameObject[] objButtonTap;
		[SerializeField]
		private GameObject[] objButtonPlay;
		[SerializeField]
		private GameObject[] objFingerSwipeCubes;
		[SerializeField]
		private GameObject objArrowToScore;
		[SerializeField]
		private GameObject objArrowToTime;
		[SerializeField]
		private GameObject objFingerSwipeCube;
		[SerializeField]
		private GameObject objFingerTouchSkill;
		[SerializeField]
		private GameObject objPanelActiveBonusIcon;

		public DataExplain[] dataExplain;
		public Text[] textExplain;
		private int idxObjExplain;

		private void ShowExplain(int idx = 0)
		{
			// Places the slot's panel at x 800 and the entry's posY, and slides it to x 0 over 0.5
			// s. The next dataExplain entry is used whatever slot is chosen.
			isShowExplain = true;
			idxObjExplain = idx;
			DataExplain temp_data = dataExplain[explainStep++];
			textExplain[idxObjExplain].text = temp_data.explain;
			textExplain[idxObjExplain].fontSize = temp_data.fontSize;
			textExplain[idxObjExplain].color = temp_data.fontColor;
			textExplain[idxObjExplain].alignment = temp_data.alignment;
			// The tap button stays hidden during the slide and is shown by OnCompleteShowExplain.
			if(objButtonTap[idxObjExplain] != null)
			{
				objButtonTap[idxObjExplain].SetActive(false);
			}
			objExplain[idxObjExplain].transform.localPosition = new Vector3(800, temp_data.posY, 0);
			objExplain[idxObjExplain].SetActive(true);
			iTween.MoveTo(objExplain[idxObjExplain], iTween.Hash("x", 0, 
			                                                     "time", 0.5f, 
			                                                     "islocal", true, 
			                                                     "oncompletetarget", this.gameObject, 
			                                                     "oncomplete", "OnCompleteShowExplain"));
		}

		private void OnCompleteShowExplain()
		{
			// A slot with no play button shows no button at all when its slide-in finishes.
			if(objButtonPlay[idxObjExplain] == null)
			{
				return;
			}
			if(isEnd)
			{
				objButtonPlay[idxObjExplain].SetActive(true);
			}
			else
			{
				objButtonTap[idxObjExplain].SetActive(true);
			}
		}

		/// <summary>
		/// 「OK」ボタン押下時
		/// </summary>
		public void CloseExplain()
		{				
			if(objButtonPlay[idxObjExplain] != null)
			{
				objButtonTap[idxObjExplain].SetActive(false);
			}
			// Slides the panel out to x -800; WtPlay resumes only when OnCompleteCloseExplain
			// clears isShowExplain.
			iTween.MoveTo(objExplain[idxObjExplain], iTween.Hash("x", -800,
			                                                     "time", 0.5f,
			                                                     "islocal", true,
			                                                     "oncompletetarget", this.gameObject,
			                                                     "oncomplete", "OnCompleteCloseExplain"));
		}

		/// <summary>
		/// 操作説明を閉じなくても、チュートリアル進行可のもの用
		/// </summary>
		public void StepNextForce()
		{
			// Clears the pause without sliding the panel out; it also ends the pause that the
			// SWIPE_2 step sets without showing a panel.
			isShowExplain = false;
		}

		private void OnCompleteCloseExplain()
		{
			objExplain[idxObjExplain].SetActive(false);
			isShowExplain = false;
		}

		public void End()
		{
			Application.LoadLevel(nextSceneName);
		}

		private void StSceneStart()
		{
			Sound.PlayBgm("bgm");
			stateManager.NextState();
		}

		private void WtSceneStart()
		{
			// アニマル情報取得完了を待機
			if(!MainStatics.animalManager.isLoading)
			{
				stateManager.NextState();
			}
		}

		private void EdSceneStart()
		{
			// 発動型スキルの初期化
			MainStatics.skillManager.Init();
			stateManager.NextState();
		}

		private void StMakeCube()
		{
			cubeContainer.MakeCube();
			stateManager.NextState();
		}
		
		private void WtMakeCube()
		{
			if(!cubeContainer.isProcessing)
			{
				// Sets the wait for EdMakeCube, which moves on through NextStateAfterWait.
				stateManager.wait = 1;
				stateManager.NextState();
			}
		}
		
		private void EdMakeCube()
		{
			stateManager.NextStateAfterWait();
		}

		private void StSetAnimal()
		{
			cubeContainer.SetAnimalFirstForTutorial();

			stateManager.NextState();
		}
		
		private void WtSetAnimal()
		{
			if(!cubeContainer.isProcessing)
			{
				stateManager.NextState();
			}
		}
		
		private void EdSetAnimal()
		{
			stateManager.NextState();
		}
		
		private void StStartAnimation()
		{
			// 1秒以降で呼ばないと質感設定が反映されない
			
			panelUI.PlayInfoStartAnim();
			stateManager.wait = 1;
			stateManager.NextState();
		}
		
		private void WtStartAnimation()
		{
			stateManager.NextStateAfterWait();
		}
		
		private void EdStartAnimation()
		{
			// 入場時のアニメーションが終了してから、タイマーが起動
			if(panelUI.animator.GetCurrentAnimatorStateInfo(0).IsName("Idol"))
			{
				stateManager.NextState();
			}
		}

		private void StPlay()
		{
			// Restarts the tutorial script; WtPlay runs one case per frame whenever no panel or
			// cut-in is active.
			MainStatics.tutorialStep = Tutorial.START;
			stateManager.NextState();
		}
		
		private void WtPlay()
		{
			// This early return also skips the timer code below, so play time does not run out
			// while a panel is shown.
			if(MainStatics.isSkillCutin || isShowExplain)
			{
				return;
			}
			switch(MainStatics.tutorialStep)
			{
				case Tutorial.START:
				ShowExplain(0);
				MainStatics.tutorialStep++;
				break;
				case Tutorial.SWIPE_1:
				objFingerSwipeCubes[0].SetActive(true);
				// Each swipe step limits the cube to the twist given by SetTwistLimited, unlocks
				// it and points at it with a finger guide.
				cubeContainer.SetTwistLimited("X", 1, 1);
				ShowExplain(2);
				cubeContainer.isLock = false;
				MainStatics.tutorialStep++;
				break;
				case Tutorial.SWIPE_2:
				// Pauses WtPlay with no panel shown; only StepNextForce or a panel closing clears
				// it.
				isShowExplain = true;
				objFingerSwipeCubes[0].SetActive(false);
				objFingerSwipeCubes[1].SetActive(true);
				cubeContainer.SetTwistLimited("Z", 1, 0);
				cubeContainer.isLock = false;
				MainStatics.tutorialStep++;
				break;
				case Tutorial.SWIPE_WAIT:
				objFingerSwipeCubes[1].SetActive(false);
				// tutorialWait is counted down by the default branch, which handles any step value
				// that has no case of its own.
				tutorialWait = 1.5f;
				MainStatics.tutorialStep++;
				break;
				case Tutorial.SWIPE_EX:
				ShowExplain(0);
				MainStatics.tutorialStep++;
				break;
				case Tutorial.MAGIC_TIME_IN_SWIPE:
				objFingerSwipeCubes[2].SetActive(true);
				cubeContainer.SetTwistLimited("X", 1, 0);
				ShowExplain(2);
				cubeContainer.isLock = false;
				MainStatics.tutorialStep++;
				break;
				case Tutorial.MAGIC_TIME_SWIPE:
				objFingerSwipeCubes[2].SetActive(false);
				objFingerSwipeCubes[0].SetActive(true);
				cubeContainer.SetTwistLimited("X", 1, 1);
				cubeContainer.isLock = false;
				ShowExplain(2);
				MainStatics.tutorialStep++;
				break;
				case Tutorial.MAGIC_TIME_EX:
				objFingerSwipeCubes[0].SetActive(false);
				MainStatics.tutorialStep++;
				break;
				case Tutorial.MAGIC_TIME_END:
				// Shortens any running fever to one second; the fever code below then ends it
				// through EndFeverWithCutin.
				timeFever = 1;
				tutorialWait = 5;
				MainStatics.tutorialStep++;
				break;
				case Tutorial.TIME_EX:
				objArrowToTime.SetActive(true);
				ShowExplain(0);
				MainStatics.tutorialStep++;
				break;
				case Tutorial.GAME_MODE_EX:
				if(!MainStatics.isFirst)
				{
					// For a player for whom isFirst is false, this panel already shows the play
					// button, and End loads Mypage.
					isEnd = true;
					nextSceneName = "Mypage";
				}
				objArrowToTime.SetActive(false);
				ShowExplain(1);
				MainStatics.tutorialStep++;
				break;
				
				case Tutorial.SAVE_TUTORIAL_END:
				StartCoroutine("SaveTutorialEnd");
				MainStatics.tutorialStep++;
				break;
				case Tutorial.SAVE_TUTORIAL_END_WAIT:
				// On failure the step is rewound so that the retry sends the request again.
				if(isAccessFailed)
				{
					isAccessFailed = false;
					MainStatics.tutorialStep = Tutorial.SAVE_TUTORIAL_END;
					SetAccessError(ACCESS_ERROR_TYPE.SAVE_TUTORIAL_END);
					stateManager.SetState(State.WT_ACCESS_FAILED);
				}
				else if(!isAccessing)
				{
					tutorialWait = 1;
					MainStatics.tutorialStep++;
				}
				break;
				case Tutorial.GIFT_EX:
				// The final panel shows the play button, and End loads nextSceneName.
				isEnd = true;
				ShowExplain(0);
				MainStatics.tutorialStep++;
				break;
				
				default:
				if(tutorialWait > 0)
				{
					tutorialWait -= Time.deltaTime;
					if(tutorialWait <= 0)
					{
						MainStatics.tutorialStep++;
					}
				}
				break;
			}

			if(!MainStatics.isFever)
			{
				time -= Time.deltaTime;
				intTime = (int)time;
				// Same rounding as AddTime: 0.2 left shows 1, and at or below zero the value
				// truncates.
				if(time > 0)
				{
					intTime = Mathf.CeilToInt(time);
				}
				textTime.text = intTime.ToString();
				imageTime.fillAmount = time / limitTime;
			}
			else
			{
				if(MainStatics.isEndFever)
				{
					return;
				}
				timeFever -= Time.deltaTime;
				intFeverTime = (int)timeFever;
				if(timeFever > 0)
				{
					intFeverTime = Mathf.CeilToInt(timeFever);
				}
				textFeverTime.text = intFeverTime.ToString();
				// Ends the fever when the count reaches zero; EndFeverWithCutin sets isEndFever,
				// so this runs only once per fever.
				imageFeverTime.fillAmount = timeFever / timeFeverMax;
				if(timeFever <= 0)
				{
					EndFeverWithCutin();
				}
			}
		}

		private void EdPlay()
		{
			// Holds until pending active bonuses and score count-up effects finish.
			if(MainStatics.waitActiveBonus > 0 || MainStatics.scoreManager.listCountUpEffect.Count > 0)
			{
				return;
			}
			stateManager.NextStateAfterWait();
		}

		private void StEndAnimation()
		{
			Sound.StopBgm();
			textCountDown.enabled = false;
			stateManager.wait = 1;
			// Passes the remaining time to the end animation.
			panelUI.PlayInfoEndAnim(time);
			Sound.PlaySe("clear");
			stateManager.NextState();
		}

		private void WtEndAnimation()
		{
			stateManager.NextStateAfterWait();
		}

		private void EdEndAnimation_1()
		{
			if(panelUI.animator.GetCurrentAnimatorStateInfo(0).IsName("Idol"))
			{
				textCountDown.enabled = false;
				stateManager.NextState();
			}
		}

		private void EdEndAnimation_2()
		{	
			stateManager.NextStateAfterWait();
		}

		private void StCheckContinue()
		{
			StartCoroutine("CheckContinue");
			stateManager.NextState();
		}

		private void WtCheckContinue()
		{
			if(isAccessFailed)
			{
				isAccessFailed = false;
				SetAccessError(ACCESS_ERROR_TYPE.CHECK_CONTINUE);
				stateManager.SetState(State.WT_ACCESS_FAILED);
			}
			else if(!isAccessing)
			{
				if(isContinueEnable)
				{
					// The dialog stays open in WT_CONTINUE_SELECT until a continue button changes
					// the state.
					panelContinue.SetActive(true);
					stateManager.SetState(State.WT_CONTINUE_SELECT);
				}
				else
				{
					stateManager.NextState();
				}
			}
		}

		private void EdCheckContinue()
		{
			stateManager.NextState();
		}
		
		private void StResult()
		{
			// ボーナス箱で貰ったスコアは別途記録しないといけないので
			int bonusScore = 0;
			int bonusCoin = 0;
			// ここでリストにスコアを入れておく
			listDataBoxBonus = MainStatics.scoreManager.GetListBoxBonus(ref bonusScore, ref bonusCoin);
			// Example: a score of 1000 with 200 from boxes gives resultData.score 1200 and
			// boxBonusScore 200.
			resultData.score = MainStatics.scoreManager.score + bonusScore;
			resultData.coin = MainStatics.scoreManager.coin + bonusCoin;
			resultData.boxBonusScore = bonusScore;
			resultData.boxBonusCoin = bonusCoin;

			// SessionLogin runs SetUserScore after logging in, so WtResult waits for both.
			StartCoroutine("SessionLogin");
			stateManager.NextState();
		}
		
		private void WtResult()
		{
			if(isAccessFailed)
			{
				isAccessFailed = false;
				SetAccessError(ACCESS_ERROR_TYPE.SET_SCORE);
				stateManager.SetState(State.WT_ACCESS_FAILED);
			}
			else if(!isAccessing)
			{
				GlobalManager.resultData = resultData;
				// Sets the wait for EdResult before it advances.
				stateManager.wait = 0.5f;
				stateManager.NextState();
			}
		}
		
		private void EdResult()
		{
			stateManager.NextStateAfterWait();
		}

		private void StBoxBonus()
		{
			// With no bonus boxes, the whole animation is skipped.
			if(listDataBoxBonus.Count == 0)
			{
				stateManager.SetState(State.ST_SCENE_END);
				return;
			}

			// Creates one box per entry in list order, so listBonusBox[i] matches
			// listDataBoxBonus[i].
			foreach(var eachDataBoxBonus in listDataBoxBonus)
			{
				GameObject objInstant = (GameObject)Instantiate(objBonusBox);
				objInstant.transform.SetParent(transBoxBonusBoxContainer, false);
				MainBonusBox mainBonusBox = objInstant.GetComponent<MainBonusBox>();
				mainBonusBox.Set(eachDataBoxBonus.animal.sprite, eachDataBoxBonus.numDone);
				objInstant.SetActive(true);
				listBonusBox.Add(mainBonusBox);
			}
			panelBoxBonus.SetActive(true);
			stateManager.NextState();
		}

		private void WtBoxBonus()
		{
			// 待機
			stateManager.wait -= Time.deltaTime;
			if(stateManager.wait > 0)
			{
				return;
			}
			switch (stateManager.step)
			{
			// Per box: shake (0.5 s), open (0.5 s), leave for the roulette states, show the animal
			// (0.5 s), start the count-up, wait for OnCompleteCountUp, then move to the next box
			// after 1.5 s.
			case (int)StepBoxBonus.SHAKE_BOX:
				// 箱ゆれ
				iTween.ShakePosition(listBonusBox[idxBonusBox].gameObject, iTween.Hash("x", 5f,
				                                                        "y", 2f,
				                                                        "time", 0.5f
				                                                        ));
				stateManager.step += 1;
				stateManager.wait = 0.5f;
				break;
			case (int)StepBoxBonus.OPEN_BOX:
				// 箱開ける
				listBonusBox[idxBonusBox].Open();
				stateManager.step += 1;
				stateManager.wait = 0.5f;
				break;
			case (int)StepBoxBonus.START_ROULETTE:
				// Leaves this state; EdRoulette comes back here at SHOW_ANIMAL.
				stateManager.SetState(State.ST_ROULETTE);
				break;
			case (int)StepBoxBonus.SHOW_ANIMAL:
				// アニマル表示（ルーレット終了後はステップ開始時の番数が実行される）
				listBonusBox[idxBonusBox].ShowAnimal();
				stateManager.step += 1;
				stateManager.wait = 0.5f;
				break;
			case (int)StepBoxBonus.START_COUNT_UP_BONUS:
				// 加算値修正
				bonusScoreTo = bonusScore + listDataBoxBonus[idxBonusBox].bonusScore;
				// The field is moved to the target at once so the next box counts on from it.
				// Example: boxes of 300 and 200 tween 0 to 300, then 300 to 500.
				iTween.ValueTo(gameObject, iTween.Hash("from", bonusScore,
				                                      "to", bonusScoreTo,
				                                      "time", 1f,
				                                      "onupdate", "OnUpdateBonusScore",
				                                      "oncomplete", "OnCompleteCountUp"));
				bonusScore = bonusScoreTo;
				bonusCoinTo = bonusCoin + listDataBoxBonus[idxBonusBox].bonusCoin;
				iTween.ValueTo(gameObject, iTween.Hash("from", bonusCoin,
				                                      "to", bonusCoinTo,
				                                      "time", 1f,
				                                      "onupdate", "OnUpdateBonusCoin"));
				bonusCoin = bonusCoinTo;
				stateManager.step += 1;
				break;
			case (int)StepBoxBonus.WAIT_COUNT_UP_BONUS:
				// 集計終了するのを待つ
				break;
			case (int)StepBoxBonus.END_COUNT_UP_BONUS:
				// 次の箱へ
				idxBonusBox += 1;
				// Loops back to SHAKE_BOX while boxes remain; after the last box the skip button
				// is hidden.
				if(listBonusBox.Count > idxBonusBox)
				{
					stateManager.step = (int)StepBoxBonus.SHAKE_BOX;
				}
				else
				{
					// 最後の箱ならスキップボタン非表示
					objBtnBoxBonusSkip.SetActive(false);
					stateManager.step += 1;
				}
				stateManager.wait = 1.5f;
				break;
			case (int)StepBoxBonus.HIDE_PANEL_BOX_BONUS:
				panelBoxBonus.SetActive(false);
				stateManager.step += 1;
				break;
			// Counts the main display up from the score without bonuses to resultData.score, which
			// includes them.
			case (int)StepBoxBonus.START_COUNT_UP_SCORE:
				// 本集計へ
				iTween.ValueTo(gameObject, iTween.Hash("from", MainStatics.scoreManager.score,
				                                      "to", resultData.score,
				                                      "time", 1.5f,
				                                      "onupdate", "OnUpdateScore",
				                                      "oncomplete", "OnCompleteCountUp"));
				iTween.ValueTo(gameObject, iTween.Hash("from", MainStatics.scoreManager.coin,
				                                      "to", resultData.coin,
				                                      "time", 1.5f,
				                                      "onupdate", "OnUpdateCoin"));
				stateManager.step += 1;
				break;
			case (int)StepBoxBonus.WAIT_COUNT_UP_SCORE:
				break;
			case (int)StepBoxBonus.END_COUNT_UP_SCORE:
				// Sets the wait for EdBoxBonus.
				stateManager.wait = 1;
				stateManager.NextState();
				break;
			case (int)StepBoxBonus.SKIP:
				objBtnBoxBonusSkip.SetActive(false);
				foreach(var eachBonusBox in listBonusBox)
				{
					eachBonusBox.ShowAnimal();
				}
				// Stops every tween on this object, so OnCompleteCountUp does not fire; the final
				// totals are written directly from resultData.
				iTween.Stop(gameObject);
				arrTextBoxBonus[0].text = "+" + resultData.boxBonusScore.ToString("#,0");
				arrTextBoxBonus[1].text = "+" + resultData.boxBonusCoin.ToString("#,0");
				stateManager.wait = 1;
				stateManager.step = (int)StepBoxBonus.HIDE_PANEL_BOX_BONUS;
				break;
			}
		}

		private void EdBoxBonus()
		{
			stateManager.NextStateAfterWait();
		}

		private void StSceneEnd()
		{
			stateManager.NextState();
		}
		
		private void WtSceneEnd()
		{
			stateManager.NextState();
		}
		
		private void EdSceneEnd()
		{
			Application.LoadLevel("Result");
		}

		private void WtAccessFailed()
		{
			// 待機のみ
		}

		private void WtContinueSelect()
		{
			// 待機のみ
		}

		private void StRoulette()
		{
			// Starts the roulette for the box that WtBoxBonus is currently on.
			panelRoulette.Set(listDataBoxBonus[idxBonusBox]);
			stateManager.NextState();
		}

		private void WtRoulette()
		{
			if(panelRoulette.isEnd)
			{
				stateManager.NextState();
			}
		}

		private void EdRoulette()
		{
			// Resumes the box sequence at the step after the roulette.
			stateManager.step = (int)StepBoxBonus.SHOW_ANIMAL;
			stateManager.SetState(State.WT_BOX_BONUS);
		}

		private void StContinue()
		{
			// Each continue starts a new request; WtContinue polls its result.
			StartCoroutine("ExecContinue");
			stateManager.NextState();
		}

		private void WtContinue()
		{
			if(isAccessFailed)
			{
				isAccessFailed = false;
				SetAccessError(ACCESS_ERROR_TYPE.CONTINUE);
				stateManager.SetState(State.WT_ACCESS_FAILED);
			}
			else if(!isAccessing)
			{
				// Sets the wait before EdContinue closes the dialog.
				stateManager.wait = 0.5f;
				stateManager.NextState();
			}
		}

		private void EdContinue()
		{
			panelContinue.SetActive(false);
			// Picks a random BGM again for the resumed play and re-enters the start-animation
			// phase.
			int bgm_num = Random.Range(0, bgmFileName.Length);
			Sound.LoadBgm("bgm", bgmFileName[bgm_num]);
			Sound.PlayBgm("bgm");
			stateManager.SetState(State.ST_START_ANIMATION);
		}
	}
}
