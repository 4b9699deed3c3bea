/*
 * Runs the whole game scene as a state machine that is checked once per frame. Start registers a
 * handler for each State value, Update calls stateManager.Execute, and each handler moves on with
 * NextState or SetState. A run loads the owned animals, builds the cube and places animals, plays
 * a start animation, then runs timed play with a separate fever clock. After that come an end
 * animation, a server check for continuing, the score upload, a box-bonus presentation and finally
 * the Result scene. Server calls run as coroutines that only set isAccessing and isAccessFailed;
 * the waiting states poll these flags and either go on or open the retry panel, and RetryAccess
 * re-enters the matching state. Inside the box-bonus state, the step counter and wait timer in
 * stateManager order the animation, and iTween callbacks and buttons advance the step.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;

/// <summary>
/// ゲーム画面Scene全体の制御を行うマネージャ
/// </summary>
public class MainManager : MonoBehaviour {

	#region enum

	/// <summary>
	/// アクセスエラー種別
	/// </summary>
	public enum ACCESS_ERROR_TYPE : int
	{
		/// <summary>
		/// Each value picks a different retry path in RetryAccess; NONE has no case there, so
		/// retrying with it only hides the panel.
		/// </summary>
		NONE = 0,	//エラー無し
		GET_ANIMAL,	//獲得どうぶつ取得エラー
		SET_SCORE,	//スコア送信エラー
		CHECK_CONTINUE,//コンティニュー判定エラー
		CONTINUE	//コンティニューエラー
	}

	/// <summary>
	/// 状態種別
	/// </summary>
	public enum State : int
	{
		/// <summary>
		/// Many handlers call NextState without naming a target, so keep each ST/WT/ED group
		/// together and in this order when editing.
		/// </summary>
		ST_SCENE_START,  //シーン開始の準備
		WT_SCENE_START,  //シーン開始の準備中
		ED_SCENE_START,  //シーン開始の準備終了
		ST_MAKE_CUBE,	//キューブ制作開始
		WT_MAKE_CUBE,	//キューブ制作中
		ED_MAKE_CUBE,	//キューブ制作終了
		ST_SET_ANIMAL,   //どうぶつ配置開始
		WT_SET_ANIMAL,   //どうぶつ配置中
		ED_SET_ANIMAL,   //どうぶつ配置終了
		ST_START_ANIMATION,   //スタート演出開始
		WT_START_ANIMATION,   //スタート演出中
		ED_START_ANIMATION,   //スタート演出終了
		ST_PLAY,		//プレイ開始
		WT_PLAY,		//プレイ中
		ED_PLAY,		//プレイ終了
		ST_END_ANIMATION,   //終了演出開始
		WT_END_ANIMATION,   //終了演出処理中
		ED_END_ANIMATION_1,  //終了演出（開始演出）終了
		ED_END_ANIMATION_2,  //終了演出（結果遷移）終了
		ST_CHECK_CONTINUE,	//コンティニュー判定開始
		WT_CHECK_CONTINUE,	//コンティニュー判定処理中
		ED_CHECK_CONTINUE,	//コンティニュー判定終了
		ST_RESULT,	//結果遷移開始
		WT_RESULT,	//結果遷移処理中
		ED_RESULT,	//結果遷移終了
		ST_BOX_BONUS,	//箱ボーナス変換開始
		WT_BOX_BONUS,	//箱ボーナス変換処理中
		ED_BOX_BONUS,	//箱ボーナス変換終了
		ST_SCENE_END,	//シーン終了開始
		WT_SCENE_END,	//シーン終了中
		ED_SCENE_END,	//シーン終了

		//単体
		WT_ACCESS_FAILED,	//アクセスエラーパネル待ち
		WT_CONTINUE_SELECT,	//コンティニュー選択待ち

		//ボーナスステップ
		ST_ROULETTE,//ルーレット開始
		WT_ROULETTE,//ルーレット回転中		
		ED_ROULETTE,//ルーレット終了

		//コンティニューステップ
		ST_CONTINUE,//コンティニュー開始
		WT_CONTINUE,//コンティニュー処理中
		ED_CONTINUE,//コンティニュー終了
	}

	/// <summary>
	/// ステップ：ボーナス変換
	/// </summary>
	private enum StepBoxBonus : int
	{
		/// <summary>
		/// Values are stored in stateManager.step and mostly advanced with step++, so their
		/// consecutive order matters; SKIP is 99 so incrementing can never reach it.
		/// </summary>
		SHAKE_BOX,			//箱を揺らす
		OPEN_BOX,			//箱を開く
		START_ROULETTE,		//ルーレットを回転
		SHOW_ANIMAL,		//箱に入っていたどうぶつを表示
		START_COUNT_UP_BONUS,//ボーナスカウントアップ開始
		WAIT_COUNT_UP_BONUS,//ボーナスカウントアップ中
		END_COUNT_UP_BONUS,	//ボーナスカウントアップ終了
		SHOW_CLOSE_BUTTON,	//閉じるボタン表示
		WAIT_CLICK_CLOSE,	//閉じるボタンタップ待ち
		HIDE_PANEL_BOX_BONUS,//どうぶつ収穫ボーナス用パネルを非表示
		START_COUNT_UP_SCORE,//スコアカウントアップ開始
		WAIT_COUNT_UP_SCORE,//スコアカウントアップ中
		END_COUNT_UP_SCORE,	//スコアカウントアップ終了
		SKIP = 99,	//スキップ
	}

	#endregion

	#region prefabrication-params

	/// <summary>キューブコンテナ</summary>
	public MainCubeContainer cubeContainer;
	/// <summary>カメラ</summary>
	[SerializeField] private Camera backCamera;

	/// <summary>カメラZ位置調整値</summary>
	[SerializeField] private float cameraZAdjust = 2.5f;

	/// <summary>マジッくまタイム終了時にキューブ上のくまを全収穫するか</summary>
	[SerializeField, Tooltip("マジッくまタイム終了時にキューブ上のくまを全収穫するか")]
	private bool allDoneAtFeverEnd;
	/// <summary>最初に配置されるくまのペア数</summary>
	[SerializeField, Tooltip("最初に配置されるくまのペア数")]
	private int defaultSetPair = 3;
	/// <summary>最初に配置されるくまの種類数</summary>
	[SerializeField, Tooltip("最初に配置されるくまの種類数")]
	private int defaultSetKind = 3;

	/// <summary>BGMファイル名を指定（複数指定でランダム）</summary>
	[SerializeField, Tooltip("BGMファイル名を指定（複数指定でランダム）")]
	private string[] bgmFileName;
	/// <summary>BGMファイル名を指定（複数指定でランダム）</summary>
	[SerializeField, Tooltip("BGMファイル名を指定（複数指定でランダム）")]
	private string[] bgmManiacFileName;

	/// <summary>制限時間</summary>
	[SerializeField, Tooltip("制限時間")]
	private float limitTime = 60.0f;

	/// <summary>１箱に入るくまの上限数</summary>
	[SerializeField, Tooltip("１箱に入るくまの上限数")]
	private int boxInLimit = 10;
	/// <summary>箱の上限数</summary>
	[SerializeField, Tooltip("箱の上限数")]
	private int boxAddLimit = 10;

	/// <summary>マジッくまタイム時間(0番目：2個消し時、1番目：3個消し時、)</summary>
	[SerializeField, Tooltip("マジッくまタイム時間(0番目：2個消し時、1番目：3個消し時、)")]
	private int[] perSecFever = {10, 10};

	/// <summary>残り秒数が何秒でBGMのピッチを変えるか（5秒以下は無効）</summary>
	[SerializeField, Tooltip("残り秒数が何秒でBGMのピッチを変えるか（5秒以下は無効）")]
	private int bgmPitchChangeTime = 20;

	/// <summary>コンティニュー確認ダイアログの見出し文章
	/// 0：ハイスコア未到達時
	/// 1：ハイスコア到達時</summary>
	[SerializeField, Tooltip("コンティニュー確認ダイアログの見出し文章\n0：ハイスコア未到達時\n1：ハイスコア到達時")]
	private string[] strCaptionContinue;

	#endregion

	#region scene-object

	/// <summary>制限時間（数値表示用）</summary>
	[SerializeField] private Text textTime;
	/// <summary>マジッくまタイム時間（数値表示用）</summary>
	[SerializeField] private Text textFeverTime;
	/// <summary>カウントダウン表示</summary>
	[SerializeField] private Text textCountDown;
	/// <summary>ボーナス表示テキストリスト</summary>
	[SerializeField] private Text[] arrTextBoxBonus;
	/// <summary>コンティニュー情報テキスト</summary>
	[SerializeField] private Text[] arrTextContinue;

	/// <summary>残り時間ゲージ</summary>
	[SerializeField] private Image imageTime;
	/// <summary>マジッくまタイム残り時間ゲージ</summary>
	[SerializeField] private Image imageFeverTime;

	/// <summary>フィーバーパネル</summary>
	[SerializeField] private GameObject panelFeverTime;
	/// <summary>接続失敗時エラーパネル</summary>
	[SerializeField] private GameObject panelAccessFailed;
	/// <summary>どうぶつ収穫ボーナス用パネル</summary>
	[SerializeField] private GameObject panelBoxBonus;
	/// <summary>コンティニュー確認時表示パネル</summary>
	[SerializeField] private GameObject panelContinue;

	/// <summary>ボーナス箱オブジェクト</summary>
	[SerializeField] private GameObject objBonusBox;
	/// <summary>残り時間追加テキストオブジェクト</summary>
	[SerializeField] private GameObject objTextAddTime;
	/// <summary>フィーバー時間追加テキストオブジェクト</summary>
	[SerializeField] private GameObject objTextAddFeverTime;
	/// <summary>箱ボーナス用パネルスキップボタン</summary>
	[SerializeField] private GameObject objBtnBoxBonusSkip;

	/// <summary>ボーナス箱配置先座標</summary>
	[SerializeField] private Transform transBoxBonusBoxContainer;

	/// <summary>ルーレットパネル</summary>
	[SerializeField] private MainPanelRoulette panelRoulette;

	/// <summary>コンティニュー確認ボタン</summary>
	[SerializeField] private Button buttonContinueYes;
	/// <summary>クマカンボタン</summary>
	[SerializeField] private Button buttonContinueBuy;
	/// <summary>閉じるボタン</summary>
	[SerializeField] private Button buttonBoxBonusClose;
	/// <summary>ＵＩパネル</summary>
	public MainPanelUI panelUI;

	/// <summary>クリアエフェクト</summary>
	[SerializeField] private GameObject objClearEffect;
	/// <summary>フィーバー時背景</summary>
	[SerializeField] private GameObject objBackGroundFever;
	/// <summary>マジッくまタイム時エフェクト</summary>
	[SerializeField] private GameObject objFeverEffect;

	#endregion

	#region script-only-value

	/// <summary>接続エラーパネルで選択したエラー種別</summary>
	private ACCESS_ERROR_TYPE accessErrorType;
	/// <summary>残り時間</summary>
	private float time;
	/// <summary>残り時間（表示用）</summary>
	private int intTime;
	/// <summary>マジッくまタイム残り時間</summary>
	private int intFeverTime;
	/// <summary>カウントダウン表示の元の色</summary>
	private Color colorCountDown;
	/// <summary>現在アクセス中か</summary>
	private bool isAccessing;
	/// <summary>現在アクセスに失敗したか</summary>
	private bool isAccessFailed;

	/// <summary>現在コンティニュー可能か</summary>
	private bool isContinueEnable;
	/// <summary>くまカン購入後なのか</summary>
	private bool isCoinBuy;

	/// <summary>現在残っているマジッくまタイム残り時間</summary>
	private float timeFever;
	/// <summary>マジッくまタイムの最大時間</summary>
	private float timeFeverMax;

	/// <summary>現在開いているスコア用箱の番号</summary>
	private int idxBonusBox;
	/// <summary>現在のボーナススコア</summary>
	private int bonusScore;
	/// <summary>現在のボーナスコイン</summary>
	private int bonusCoin;
	/// <summary>集計ボーナススコア</summary>
	private int bonusScoreTo;
	/// <summary>集計ボーナスコイン</summary>
	private int bonusCoinTo;
	/// <summary>何回目のコンティニューか</summary>
	private int continueNum;
	/// <summary>置換前のコンティニュー確認文</summary>
	private string strNotesContinue;
	/// <summary>今が超マジックガールモードか</summary>
	private int maniac;

	/// <summary>スコア用箱リスト</summary>
	private List<MainScoreManager.DataBoxBonus> listDataBoxBonus = new List<MainScoreManager.DataBoxBonus>();
	/// <summary>ボーナス箱リスト</summary>
	private List<MainBonusBox> listBonusBox = new List<MainBonusBox>();
	/// <summary>結果用データ</summary>
	[System.NonSerialized] public ResultData resultData = new ResultData();

	/// <summary>ステート管理クラス</summary>
	private StateManager <State> stateManager = new StateManager<State>();

	#endregion

	#region method

	/// <summary>
	/// 最初に実行
	/// </summary>
	private void Awake()
	{
		//超マジックガールモード時は3種
		if(GlobalManager.gameMode == GAME_MODE.MANIAC)
		{
			// The inspector value of defaultSetKind is replaced here, so only the game mode
			// decides how many kinds are placed at first.
			defaultSetKind = 3;
		}
		//通常時は2種
		else
		{
			defaultSetKind = 2;
		}

		//静的に格納
		MainStatics.animalManager = GetComponent<MainAnimalManager>();
		// The sub-managers are looked up on this same GameObject and published statically; this
		// class reaches them only through MainStatics.
		MainStatics.scoreManager = GetComponent<MainScoreManager>();
		MainStatics.skillManager = GetComponent<MainSkillManager>();
		
		MainStatics.defaultSetPair = defaultSetPair;
		MainStatics.defaultSetKind = defaultSetKind;

		// Static fields outlive the scene, so the fever, fever-end and skill cut-in flags are
		// cleared here before any state reads them.
		MainStatics.isFever = false;
		MainStatics.isEndFever = false;
		MainStatics.isSkillCutin = false;

		// A stored 0, or a missing key, which GetInt returns as 0, leaves rotation unlocked; any
		// other value locks it.
		MainStatics.isLockRotation = PlayerPrefs.GetInt(Const.dicSettingName[SETTING_TYPE.LOCK_CUBE]) == 0 ? false : true;

		MainStatics.boxInLimit = boxInLimit;
		MainStatics.boxAddLimit = boxAddLimit;

		//盤面操作ロックを解除します
		MainStatics.waitActiveBonus = 0;

		// The leader comes from the user data dictionary when it exists, and otherwise from the
		// value saved in PlayerPrefs.
		var userData = GlobalParam.GetInstance().GetUserData();
		if(userData == null)
		{
			MainStatics.leaderNo = PlayerPrefs.GetInt("leader");
		}
		else
		{
			// The entry is unboxed as long before narrowing, so it must hold a boxed long; a boxed
			// int would throw an invalid cast here.
			MainStatics.leaderNo = (int)(long)userData["leader_unit_no"];
		}
		
		//獲得済みどうぶつ情報を取得
		StartCoroutine(MainStatics.animalManager.LoadHavingAnimalList());
	}

	/// <summary>
	/// 初期化
	/// </summary>
	void Start () 
	{
		//キューブ用構造体データディクショナリをリセット
		MainStatics.dicCubePlane.Clear();
        // The static dictionary may still hold arrays from an earlier load of the scene, so it is
        // cleared and one cubeNum by cubeNum grid is made per PLANE face before ST_MAKE_CUBE
        // builds the cube.
        foreach (PLANE plane in System.Enum.GetValues(typeof(PLANE)))
        {
			MainStatics.dicCubePlane.Add(plane, new MainCubePlane[cubeContainer.cubeNum, cubeContainer.cubeNum]);
		}

		//時間を初期化
		time = limitTime;
		// The display and gauge start full; colorCountDown keeps the inspector colour so a forced
		// AddTime can restore it after the red tint at zero.
		textTime.text = time.ToString("f0");
		imageTime.fillAmount = 1f;
		colorCountDown = textCountDown.color;

		//結果情報初期化
		resultData.listGetAnimal = new List<MainAnimal>();

		//超マジックガールモードのときは1
		maniac = GlobalManager.gameMode == GAME_MODE.MANIAC ? 1 : 0;

		//キューブの大きさに合わせてカメラ位置を調整
		Vector3 camPos = Camera.main.transform.position;
		// For each cube size step above 2, the main camera moves back and the back camera moves
		// the other way by cameraZAdjust. With cubeNum 3 and the default 2.5, main z drops by 2.5
		// and back z rises by 2.5; with cubeNum 2 neither camera moves.
		camPos.z -= (cubeContainer.cubeNum - 2) * cameraZAdjust;
		Camera.main.transform.position = camPos;
		
		Vector3 backCamPos = backCamera.transform.position;
		backCamPos.z += (cubeContainer.cubeNum - 2) * cameraZAdjust;
		backCamera.transform.position = backCamPos;

        // One track is picked at random from the list for the current mode; Random.Range with int
        // bounds leaves out the upper bound, so any index from 0 to Length-1 can come up.
        // EdContinue repeats this choice.
        int randNum = 0;

        if (GlobalManager.gameMode == GAME_MODE.MANIAC)
        {
            randNum = UnityEngine.Random.Range(0, bgmManiacFileName.Length);
            Sound.LoadBgm("bgm", bgmManiacFileName[randNum]);
        }
        else
        {
            randNum = UnityEngine.Random.Range(0, bgmFileName.Length);
            Sound.LoadBgm("bgm", bgmFileName[randNum]);
        }

        //SEロード
        Sound.LoadSe("open", "9");
        Sound.LoadSe("bomb", "11");
        Sound.LoadSe("cubeTwist", "15_");
        Sound.LoadSe("done", "16");
        Sound.LoadSe("addScore", "17");
        Sound.LoadSe("timeUp", "21");
        Sound.LoadSe("addAnimal", "22");
        Sound.LoadSe("start", "23");
        Sound.LoadSe("clear", "24");
        // five through zero and hurry are the countdown sounds used by WtPlay.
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

        // 状態ステート登録.
        stateManager.Add(State.ST_SCENE_START, StSceneStart);
		stateManager.Add(State.WT_SCENE_START, WtSceneStart);
		stateManager.Add(State.ED_SCENE_START, EdSceneStart);
		stateManager.Add(State.ST_MAKE_CUBE, StMakeCube);
		stateManager.Add(State.WT_MAKE_CUBE, WtMakeCube);
		stateManager.Add(State.ED_MAKE_CUBE, EdMakeCube);
		stateManager.Add(State.ST_SET_ANIMAL, StSetAnimal);
		stateManager.Add(State.WT_SET_ANIMAL, WtSetAnimal);
		stateManager.Add(State.ED_SET_ANIMAL, EdSetAnimal);
		stateManager.Add(State.ST_START_ANIMATION, StStartAnimation);
		stateManager.Add(State.WT_START_ANIMATION, WtStartAnimation);
		stateManager.Add(State.ED_START_ANIMATION, EdStartAnimation);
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

		//アクセスエラーパネル用
		stateManager.Add(State.WT_ACCESS_FAILED, WtAccessFailed);
		// WT_CONTINUE_SELECT shares the empty WtAccessFailed handler, so while the continue panel
		// is open the machine idles until a button handler calls SetState.
		stateManager.Add(State.WT_CONTINUE_SELECT, WtAccessFailed);
		//ボーナス箱用
		stateManager.Add(State.ST_ROULETTE, StRoulette);
		stateManager.Add(State.WT_ROULETTE, WtRoulette);
		stateManager.Add(State.ED_ROULETTE, EdRoulette);
		//コンティニュー用
		stateManager.Add(State.ST_CONTINUE, StContinue);
		stateManager.Add(State.WT_CONTINUE, WtContinue);
		stateManager.Add(State.ED_CONTINUE, EdContinue);

		// 状態ステート開始.
		stateManager.SetState(State.ST_SCENE_START);
	}

	/// <summary>
	/// 実行
	/// </summary>
	void Update () 
	{
		// 状態ステート実行.
		stateManager.Execute();
	}

	/// <summary>
	/// セッションログイン処理
	/// </summary>
	private IEnumerator SessionLogin()
	{
		//何かの間違いでresultDataが無い場合は終了
		if(resultData == null)
		{
			yield break;
		}

		// isAccessing stays true through the chained SetUserScore call. It is cleared only by a
		// transport failure here or by SetUserScore itself, and WtResult polls it.
		isAccessing = true;

		var uuid = GlobalParam.GetInstance().GetUuid();

		// The login request carries the device id and the hash saved in PlayerPrefs; the token is
		// sent as the literal text null.
		var subUrl = "request_user_login.php?unique_id="+uuid+"&hash="+PlayerPrefs.GetString("userHash")+"&token=null";

		//エラー時は自分でジャンプするためfalseに
		GlobalParam.GetInstance().isJumpAtError = false;

		//httpアクセス
		var www = GlobalParam.GetInstance().AccessPhp(subUrl, null);

		//終了を待つ
		yield return www;

		//エラーチェック
		if (www.error != null)
		{
			// A transport failure is reported only through the flags, so WtResult can open the
			// retry panel with SET_SCORE.
			isAccessFailed = true;
			isAccessing = false;
			yield break;
		}

		string[] res_list = (GlobalParam.GetInstance().ResListCheck(www));
		// The first element of the split response is the result code; elements 1 to 3 are read
		// only when it is 0.
		int resCode = int.Parse(res_list[0]);
		if (resCode == 0)//指定のSIDで復帰し、SID情報を更新する
		{
			// These values are stored before the score request starts; SetUserScore builds its URL
			// from GetSid.
			PlayerPrefs.SetString("sid", res_list[1]);
			PlayerPrefs.SetInt("ses_time", int.Parse(res_list[2]));
			PlayerPrefs.SetString("user_key", res_list[3]);
		}
		else//それ以外は通信エラー（適切なHASHやTOKENが添付されていない場合もここでエラー）
		{
			//エラー番号を保持して、エラーページに遷移
			GlobalParam.GetInstance().errorCode = 101;
			// A rejected login does not use the retry panel: it records error code 101 and leaves
			// for the Error scene.
			Application.LoadLevel("Error");
			yield break;
		}

		// Yielding on the started coroutine means this login coroutine finishes only after the
		// score upload has finished.
		yield return StartCoroutine("SetUserScore");
	}

	/// <summary>
	/// スコア情報登録
	/// </summary>
	private IEnumerator SetUserScore()
	{
		//何かの間違いでresultDataが無い場合は終了
		if(resultData == null)
		{
			yield break;
		}

		isAccessing = true;
		
		//POSTデータ作成
		Dictionary<string, string> post = new Dictionary<string, string>();
		// Score, coin and mode go into the encrypted JSON in param and are also sent as plain
		// fields; the continue count is sent only as the plain field con.
		post.Add("score", resultData.score.ToString());
		post.Add("coin", resultData.coin.ToString());
		post.Add("maniac", maniac.ToString());
		var subUrl = Const.dicApiUrlSub[API_TYPE.SET_SCORE] + "?sid=" + GlobalParam.GetInstance().GetSid();
		var jsonPost = Json.Serialize(post);
		var encryptedJsonPost = GlobalParam.GetInstance().EnCryptAES128(jsonPost, false);
		var dicPost = new Dictionary<string, string>{
			{ "param", encryptedJsonPost },
			
			//以下もdicPostに移し換えます
			{ "s", resultData.score.ToString() },
			{ "c", resultData.coin.ToString() },
			{ "m", maniac.ToString()},
			{ "con", continueNum.ToString() }
		};

		//エラー時は自分でジャンプするためfalseに
		GlobalParam.GetInstance().isJumpAtError = false;

		//httpアクセス
		var www = GlobalParam.GetInstance().AccessPhp(subUrl, dicPost);

		//終了を待つ
		yield return www;

		//エラーチェック
		if (www.error != null)
		{
			isAccessFailed = true;
			isAccessing = false;
			yield break;
		}

		//レスポンスチェック
		var res_list = GlobalParam.GetInstance().ResListCheck(www);
		var resCode = int.Parse(res_list[0]);
		// Any non-zero code is handled like a transport failure, so the player sees the same retry
		// panel.
		if (resCode != 0)
		{
			isAccessFailed = true;
			isAccessing = false;
			yield break;
		}

		//結果を取得
		var res_data = GlobalParam.GetInstance().DecryptAES128(res_list[1]);
		// MiniJSON returns whole numbers as long, so each value is unboxed as long before it is
		// compared or narrowed to int.
		Dictionary<string, object> res = Json.Deserialize(res_data) as Dictionary<string, object>;

		// A flag counts as true only when the server sends 1; any other value counts as false.
		resultData.isHighScoreAtWeek = (long)res["is_weekly"] == 1 ? true : false;
		resultData.isHighScoreAtAll = (long)res["is_high"] == 1 ? true : false;
		resultData.highScoreAtWeek = (int)(long)res["weekly_high_score"];
		resultData.highScoreAtAll = (int)(long)res["high_score"];
		resultData.beforeHavingCoin = (int)(long)res["before_coin"];
		resultData.afterHavingCoin = (int)(long)res["after_coin"];
		resultData.gachaPrice = (int)(long)res["gacha_price"];

		// isAccessing is cleared only after every result field is filled, so WtResult never hands
		// over a half-filled resultData.
		isAccessing = false;
	}

	/// <summary>
	/// コンティニュー判定チェック処理
	/// </summary>
	private IEnumerator CheckContinue()
	{
		// This runs from StCheckContinue and runs again after a coin purchase; the query adds
		// buy=1 when isCoinBuy is set.
		isAccessing = true;
		
		//POSTデータ作成
		Dictionary<string, string> post = new Dictionary<string, string>();
		// The client's current score is sent along with the number of continues already used.
		post.Add("score", MainStatics.scoreManager.score.ToString());
		post.Add("continue", continueNum.ToString());
		post.Add("maniac", maniac.ToString());
		var subUrl = Const.dicApiUrlSub[API_TYPE.CHECK_CONTINUE] + "?sid=" + GlobalParam.GetInstance().GetSid() + "&buy=" + (isCoinBuy ? "1" : "0");
		var jsonPost = Json.Serialize(post);
		var encryptedJsonPost = GlobalParam.GetInstance().EnCryptAES128(jsonPost, false);
		var dicPost = new Dictionary<string, string>{
			{ "param", encryptedJsonPost }
		};

		//エラー時は自分でジャンプするためfalseに
		GlobalParam.GetInstance().isJumpAtError = false;

		//httpアクセス
		var www = GlobalParam.GetInstance().AccessPhp(subUrl, dicPost);

		//終了を待つ
		yield return www;

		//エラーチェック
		if (www.error != null)
		{
			isAccessFailed = true;
			isAccessing = false;
			yield break;
		}
		
		//レスポンスチェック
		var res_list = GlobalParam.GetInstance().ResListCheck(www);
		var resCode = int.Parse(res_list[0]);
		if (resCode != 0)
		{
			isAccessFailed = true;
			isAccessing = false;
			yield break;
		}
		
		//結果を取得
		var res_data = GlobalParam.GetInstance().DecryptAES128(res_list[1]);
		Dictionary<string, object> res = Json.Deserialize(res_data) as Dictionary<string, object>;

		//コンティニューが可能な場合
		if((long)res["enable"] == 1)
		{
			isContinueEnable = true;

			//テキストにセットしていく

			//スコアはクライアント側のものを使う
			arrTextContinue[0].text = MainStatics.scoreManager.score.ToString("#,0");

			//どちらもカンマ区切り
			arrTextContinue[1].text = ((long)res["high_score"]).ToString("#,0");
			// The high score and the gap are shown with thousands separators, so a diff of 12345
			// appears as あと 12,345.
			arrTextContinue[2].text =  "あと "+((long)res["diff"]).ToString("#,0");
			arrTextContinue[3].text = ((long)res["coin"]).ToString("#,0");
			
			//確認文だけ [coin] と [sec] に含まれている部分を置換する
			if (strNotesContinue == null)
			{
				// The template is read from the label only the first time, because after
				// replacement the label no longer holds [coin] and [sec]; every later check starts
				// from this cached copy.
				strNotesContinue = arrTextContinue[4].text;
			}
			var notes = strNotesContinue;
			// With need_coin 3 and sec 10, the placeholders become 3 and 10.
			notes = notes.Replace("[coin]", ((long)res["need_coin"]).ToString());
			notes = notes.Replace("[sec]", ((long)res["sec"]).ToString());
			arrTextContinue[4].text = notes;

			//ハイスコア到達済みかどうか
			if((long)res["diff"] == 0)
			{
				//ハイスコア到達済みメッセージ
				arrTextContinue[7].text = strCaptionContinue[1];
			}
			else
			{
				//ハイスコア未到達メッセージ
				arrTextContinue[7].text = strCaptionContinue[0];

			}

			//一旦非表示
			arrTextContinue[5].gameObject.SetActive(false);
			// Both optional notes start hidden on every check and are shown below only when their
			// condition holds, because the same panel is filled again after a purchase.
			arrTextContinue[6].gameObject.SetActive(false);

			//かかるくまコイン数がくまコイン所持数よりも多い場合
			if((long)res["need_coin"] > (long)res["coin"])
			{
				// When there are too few coins, the continue button is hidden and the purchase
				// button is shown; both branches set the two buttons as a pair.
				arrTextContinue[5].gameObject.SetActive(true);
				buttonContinueYes.gameObject.SetActive(false);
				buttonContinueBuy.gameObject.SetActive(true);
			}
			else
			{
				buttonContinueYes.gameObject.SetActive(true);
				buttonContinueBuy.gameObject.SetActive(false);
			}
			//記録更新が有効時に記録更新の文言を表示
			if((long)res["reset"] == 1)
			{
				// A reset value of 1 shows the extra notice in element 6.
				arrTextContinue[6].gameObject.SetActive(true);
			}
		}
		//コンティニューが不可の場合
		else
		{
			// When continuing is refused, WtCheckContinue moves on toward the result flow without
			// opening the panel.
			isContinueEnable = false;
		}

		//アクセス終了
		isAccessing = false;
	}

	/// <summary>
	/// コンティニュー実行処理
	/// </summary>
	private IEnumerator ExecContinue()
	{
		isAccessing = true;
		
		//POSTデータ作成
		Dictionary<string, string> post = new Dictionary<string, string>();		
		post.Add("score", MainStatics.scoreManager.score.ToString());
		post.Add("continue", continueNum.ToString());
		post.Add("maniac", maniac.ToString());
		// The request has the same shape as in CheckContinue but goes to the execute endpoint; the
		// continue count sent is the number used so far, and it goes up only after success.
		var subUrl = Const.dicApiUrlSub[API_TYPE.EXEC_CONTINUE] + "?sid=" + GlobalParam.GetInstance().GetSid() + "&buy=" + (isCoinBuy ? "1" : "0");
		var jsonPost = Json.Serialize(post);
		var encryptedJsonPost = GlobalParam.GetInstance().EnCryptAES128(jsonPost, false);
		var dicPost = new Dictionary<string, string>{
			{ "param", encryptedJsonPost }
		};

		//エラー時は自分でジャンプするためfalseに
		GlobalParam.GetInstance().isJumpAtError = false;

		//httpアクセス
		var www = GlobalParam.GetInstance().AccessPhp(subUrl, dicPost);

		//終了を待つ
		yield return www;

		//エラーチェック
		if (www.error != null)
		{
			isAccessFailed = true;
			isAccessing = false;
			yield break;
		}

		//レスポンスチェック
		var res_list = GlobalParam.GetInstance().ResListCheck(www);
		var resCode = int.Parse(res_list[0]);
		if (resCode != 0)
		{
			isAccessFailed = true;
			isAccessing = false;
			// On failure the continue panel is hidden before WtContinue shows the retry panel;
			// RetryAccess with CONTINUE then re-enters ST_CONTINUE.
			panelContinue.SetActive(false);
			yield break;
		}
		
		//0ならコンティニュー成功
		var resContinue = int.Parse(res_list[1]);
		// Element 1 is a second status, and 0 means the continue was granted. Element 2 then gives
		// the seconds to add. They are added with force because time is already at or below zero;
		// for example, time -0.02 plus 10 gives 9.98, which is shown as 10.
		if (resContinue == 0)
		{
			//コンティニュー回数ひとつ追加
			continueNum++;

			//3つ目の要素は追加時間
			var addSec = int.Parse(res_list[2]);

			//制限時間追加
			AddTime(addSec, true);
		}
		//0以外は売り切れなど
		else
		{
			// Any other status is logged and sent to the same retry panel as a network error.
			UnityEngine.Debug.Log(resContinue);
			isAccessFailed = true;
			isAccessing = false;
			panelContinue.SetActive(false);
			yield break;
		}

		isAccessing = false;
	}

	/// <summary>
	/// エラー時に取得方法を選択するパネルを表示(パネルのボタンから呼び出される)
	/// </summary>
	/// <param name="_accessErrorType">エラー種別</param>
	public void SetAccessError(ACCESS_ERROR_TYPE _accessErrorType)
	{
		// In this file the waiting states call this after a coroutine fails; the stored type
		// decides where RetryAccess goes.
		accessErrorType = _accessErrorType;
		panelAccessFailed.SetActive(true);
	}

	/// <summary>
	/// アクセスを再試行する(パネルのボタンから呼び出される)
	/// </summary>
	public void RetryAccess()
	{
		//エラーパネル非表示
		panelAccessFailed.SetActive(false);

		//エラー種類に応じて、リトライ先を分ける
		switch (accessErrorType)
		{
			//獲得済みどうぶつ情報取得エラー(IEnumerator)
			case ACCESS_ERROR_TYPE.GET_ANIMAL:
				// GET_ANIMAL only restarts the loading coroutine and leaves the current state
				// unchanged.
				StartCoroutine(MainStatics.animalManager.LoadHavingAnimalList());
				break;

			//コンティニュー判定エラー(State)
			case ACCESS_ERROR_TYPE.CHECK_CONTINUE:
				// The state-based cases re-enter the matching ST state, which starts its coroutine
				// again; the waiting state already reset isAccessFailed before the panel opened.
				stateManager.SetState(State.ST_CHECK_CONTINUE);
				break;

			//コンティニューエラー(State)
			case ACCESS_ERROR_TYPE.CONTINUE:
				stateManager.SetState(State.ST_CONTINUE);
				break;

			//スコア送信エラー(State)
			case ACCESS_ERROR_TYPE.SET_SCORE:
				// Retrying the score upload goes back through StResult, which works out resultData
				// again and runs the login before the upload.
				stateManager.SetState(State.ST_RESULT);
				break;
		}
		
	}

	/// <summary>
	/// フィーバー開始
	/// </summary>
	/// <param name="_doneNum"></param>
	public void SetFever(int _doneNum)
	{
		//フィーバー中だったら終了（制限時間延長はSetFeverBySecで行われる）
		if (MainStatics.isFever)
		{
			// An active fever is not extended here. Otherwise the index is the number cleared
			// minus 2, capped at the last entry: with the default two-entry perSecFever, 2 uses
			// index 0, 3 uses index 1, and 5 gives min(3, 1) = 1.
			return;
		}
		//フィーバー
		StartFever(perSecFever[Mathf.Min(_doneNum - 2, perSecFever.Length - 1)]);
	}

	/// <summary>
	/// フィーバーを秒数で開始
	/// </summary>
	/// <param name="_sec"></param>
	public void SetFeverBySec(int _sec)
	{
		// During a fever the seconds are added to timeFever only, not to timeFeverMax, so the
		// gauge ratio grows; 4 seconds left of 10, plus 5, gives 9 of 10.
		if (MainStatics.isFever)
		{
			//制限時間を加算
			timeFever += _sec;

			// "+"で伸びる時間を1.5秒間表示します
			GameObject objText = Instantiate(objTextAddFeverTime) as GameObject;
			// The copy keeps the template's parent and local layout, because false is passed as
			// worldPositionStays; only the copy's Text is enabled.
			objText.transform.SetParent(objTextAddFeverTime.transform.parent, false);
			Text text = objText.GetComponent<Text>();
			text.text = "+" + _sec.ToString() + "sec";
			text.enabled = true;

			// The popup slides to local x 55 over 0.5 seconds and is destroyed after 1.5 seconds,
			// whether or not the tween is still running.
			iTween.MoveTo(objText, iTween.Hash("x", 55.0f, "time", 0.5f, "islocal", true, "onstarttarget", gameObject));
			Destroy(objText, 1.5f);
		}
		else
		{
			//フィーバーに入っていない場合フィーバー開始
			StartFever(_sec);
		}
	}

	/// <summary>
	/// マジッくまタイム開始
	/// </summary>
	/// <param name="_sec"></param>
	private void StartFever(int _sec)
	{
		//時間が終わっていたら開始しない
		if (time <= 0)
		{
			// A fever cannot start once the main clock has run out, so a late clear at the end of
			// play does nothing.
			return;
		}

		// isEndFever is reset so WtPlay counts the new fever clock; timeFever and timeFeverMax are
		// then set equal so the fever gauge starts full.
		MainStatics.isFever = true;
		MainStatics.isEndFever = false;
		
		//カウントダウン表示OFF
		textCountDown.text = string.Empty;

		//効果音
		Sound.PlaySe("magic", -1);

		//マジッくまタイム開始アニメーション
		panelUI.animator.SetTrigger("Fever");

		//背景変更
		objBackGroundFever.SetActive(true);

		//エフェクト表示
		objFeverEffect.SetActive(true);

		//制限時間設定
		timeFever = timeFeverMax = _sec;

		//マジッくまタイム残り時間設定
		panelFeverTime.SetActive(true);
	}

	/// <summary>
	/// マジッくまタイム終了
	/// </summary>
	private void EndFever()
	{
		//フィーバーフラグOFF
		MainStatics.isFever = false;

		//フィーバー終了時に全部のくまを収穫するなら、収穫演出を行う
		if (allDoneAtFeverEnd)
		{
			// Unlike _EndFeverWithCutin, this ends the fever at once, with no cut-in, no cube lock
			// and no delays.
			cubeContainer.RandomDoneByNum(0);
		}

		//背景もとに戻す
		objBackGroundFever.SetActive(false);

		//エフェクト非表示
		objFeverEffect.SetActive(false);

		//制限時間非表示
		timeFever = timeFeverMax = 0;
		
		//マジッくまタイム残り時間非表示
		panelFeverTime.SetActive(false);
	}

	/// <summary>
	/// フィーバー終了＋キューブロック付き
	/// </summary>
	private void EndFeverWithCutin()
	{
		//キューブを動けなくする
		MainStatics.isEndFever = true;
		// isEndFever freezes the fever branch of WtPlay and isLock stops cube input. isFever also
		// stays true until the coroutine ends, so the main clock stays frozen through the whole
		// cut-in.
		cubeContainer.isLock = true;

		StartCoroutine("_EndFeverWithCutin");
	}

	/// <summary>
	/// フィーバー終了演出
	/// </summary>
	/// <returns></returns>
	private IEnumerator _EndFeverWithCutin()
	{
		//フィーバー終了演出
		panelUI.animator.SetTrigger("FeverEnd");

		//少し待機
		yield return new WaitForSeconds(0.6f);

		//くまが追加待機の状態の場合終了を待つ
		while (cubeContainer.addWaitNum > 0)
		{
			// This waits frame by frame until no animals are queued to be added, so the harvest
			// and the unlock happen on a settled board.
			yield return null;
		}

		//１．５秒待機してから全収穫
		if (allDoneAtFeverEnd)
		{
			// With allDoneAtFeverEnd the cut-in lasts about 0.6 + 1.5 + 1.0 = 3.1 seconds plus any
			// add wait; without it, about 1.6 seconds.
			yield return new WaitForSeconds(1.5f);

			cubeContainer.RandomDoneByNum(0);
		}

		//また１秒待機
		yield return new WaitForSeconds(1.0f);

		//背景もとに戻す
		objBackGroundFever.SetActive(false);

		//エフェクト非表示
		objFeverEffect.SetActive(false);

		//制限時間非表示
		timeFever = timeFeverMax = 0;
		
		//マジッくまタイム残り時間非表示
		panelFeverTime.SetActive(false);

        //キューブ操作可能化
        cubeContainer.isLock = false;

		//フィーバーフラグもOFF
		MainStatics.isFever = false;
	}
	/// <summary>
	/// 制限時間追加
	/// </summary>
	/// <param name="_addSec"></param>
	/// <param name="_force"></param>
	public void AddTime(int _addSec, bool _force = false)
	{
		//制限時間終了時は追加できない
		if (time > 0 || _force)
		{
			//制限時間を加算
			time += _addSec;

			//フィーバー中は「"+"で伸びる時間」を非表示に
			if (!MainStatics.isFever)
			{
				// "+"で伸びる時間を1.5秒間表示します
				GameObject objText = Instantiate(objTextAddTime) as GameObject;
				// During a fever the main-time popup is skipped, and the added seconds are still
				// counted.
				objText.transform.SetParent(objTextAddTime.transform.parent, false);
				Text text = objText.GetComponent<Text>();
				text.text = "+" + _addSec.ToString() + "sec";
				text.enabled = true;

				iTween.MoveTo(objText, iTween.Hash("x", 55.0f, "time", 0.5f, "islocal", true, "onstarttarget", gameObject));
				Destroy(objText, 1.5f);
			}

			//残り時間がピッチ変更秒数を跨いだ時にBGMのピッチを元に戻します
			if (time >= bgmPitchChangeTime && time - _addSec <= bgmPitchChangeTime)
			{
				// The pitch goes back to normal only when this addition crosses the threshold.
				// With a threshold of 20, time 18 plus 5 gives 23; 23 >= 20 and 18 <= 20, so the
				// pitch resets.
				Sound.ChangeBGMPitch(1.0f);
			}

			//残り時間が5秒より多ければカウントダウン表示を消す
			if (time > 5)
			{
				// The countdown label is hidden only above 5 seconds; an addition that leaves 5 or
				// less keeps it showing.
				textCountDown.enabled = false;
			}

		}


		// Only a forced add refreshes the labels here, because unforced adds happen during play,
		// where WtPlay redraws them every frame outside a fever. The forced path also restores the
		// countdown colour after the red tint at zero.
		if (_force)
		{
			//表示用に変換
			intTime = (int)time;
			//1秒未満は1秒表示に丸める(0.5秒などは表示上存在しないと思わせないための措置)
			intTime = time > 0 ? Mathf.CeilToInt(time) : intTime;

			//制限時間テキスト更新
			textTime.text = intTime.ToString();

			// 制限時間ゲージ更新
			imageTime.fillAmount = time / limitTime;

			//カウントダウン表示の色を戻す
			textCountDown.color = colorCountDown;
		}

	}

	/// <summary>
	/// ボーナスが増える場合のスコアカウントアップコールバック
	/// </summary>
	/// <param name="_val"></param>
	private void OnUpdateBonusScore(int _val)
	{
		// iTween calls this by name on every update of the box score count-up and passes the
		// current value, so renaming it means changing the onupdate string in WtBoxBonus.
		Sound.PlaySe("countUp", -1);
		arrTextBoxBonus[0].text = "+" + _val.ToString("#,0");
	}

	/// <summary>
	/// ボーナスが増えるくまカンカウントアップコールバック
	/// </summary>
	/// <param name="_val"></param>
	private void OnUpdateBonusCoin(int _val)
	{
		// The coin count-up has no completion callback, so only the score tween moves the step on.
		arrTextBoxBonus[1].text = "+" + _val.ToString("#,0");
	}

	/// <summary>
	/// スコアカウントアップコールバック
	/// </summary>
	/// <param name="_val"></param>
	private void OnUpdateScore(int _val)
	{
		Sound.PlaySe("countUp", -1);
		// This writes straight to the score manager's label; the manager's own score value is not
		// changed.
		MainStatics.scoreManager.textScore.text = _val.ToString("#,0");
	}

	/// <summary>
	/// コインカウントアップコールバック
	/// </summary>
	/// <param name="_val"></param>
	private void OnUpdateCoin(int _val)
	{
		// Like OnUpdateScore, this changes only the label text, not the coin value.
		MainStatics.scoreManager.textCoin.text = _val.ToString("#,0");
	}

	/// <summary>
	/// カウントアップ完了コールバック
	/// </summary>
	private void OnCompleteCountUp()
	{
		// This is bound as oncomplete of the score tweens only; it moves WAIT_COUNT_UP_BONUS to
		// END_COUNT_UP_BONUS and WAIT_COUNT_UP_SCORE to END_COUNT_UP_SCORE.
		stateManager.step++;
	}

	#region オンクリック系

	/// <summary>
	/// ボーナス箱集計 スキップボタン
	/// </summary>
	public void OnClickBoxBonusSkip()
	{
		// A zero wait makes WtBoxBonus handle SKIP on the very next frame.
		stateManager.wait = 0;
		stateManager.step = (int)StepBoxBonus.SKIP;
	}

	/// <summary>
	/// コンティニューボタン いいえ
	/// </summary>
	public void OnClickContinueNo()
	{
		//パネルを閉じて結果に遷移
		panelContinue.SetActive(false);
		// Declining skips ED_CHECK_CONTINUE and goes straight to the score upload.
		stateManager.SetState(State.ST_RESULT);
	}

	/// <summary>
	/// コンティニューボタン はい
	/// </summary>
	public void OnClickContinueYes()
	{
		//コンティニュー
		stateManager.SetState(State.ST_CONTINUE);
	}

    /// <summary>
    /// コンティニューボタン くまカン購入
    /// </summary>
    public void OnClickContinueBuy()
	{
		//くまカン購入画面へ
		GlobalParam.GetInstance().ClickKumakanBuy(false, true);
	}

	/// <summary>
	/// くまカン購入後
	/// </summary>
	/// <param name="isBuy"></param>
	public void OnCloseKumakanBuy(bool isBuy)
	{
		//購入後フラグ
		isCoinBuy = isBuy;
		//コンティニュー判定
		stateManager.SetState(State.ST_CHECK_CONTINUE);
	}

	/// <summary>
	/// 箱ボーナスパネルを閉じるボタン
	/// </summary>
	public void OnClickBoxBonusClose()
	{
		//クリックしたらすぐにクリックできなくする
		buttonBoxBonusClose.interactable = false;

		//0.5秒後にパネルが非表示になる
		stateManager.wait = 0.5f;
		// The click arrives during WAIT_CLICK_CLOSE; the panel is hidden once WtBoxBonus has
		// counted the 0.5 seconds down.
		stateManager.step = (int)StepBoxBonus.HIDE_PANEL_BOX_BONUS;
	}

	#endregion

	#region ステート

	/// <summary>
	/// ステート ： シーン開始
	/// </summary>
	private void StSceneStart()
	{
		// The BGM starts at once, while the owned-animal download started in Awake may still be
		// running.
		Sound.PlayBgm("bgm");
		stateManager.NextState();
	}

	/// <summary>
	/// ステート ： シーン開始 終了待ち
	/// </summary>
	private void WtSceneStart()
	{
		//まだ獲得済みどうぶつ情報をダウンロード中の場合
		if (MainStatics.animalManager.isLoading)
		{
			// This waits here for the coroutine started in Awake; while isLoading stays set, the
			// scene stays in this state.
			return;
		}

		stateManager.NextState();
	}

	/// <summary>
	/// ステート ： シーン開始 終了
	/// </summary>
	private void EdSceneStart()
	{
		//スキル情報の初期化
		MainStatics.skillManager.Init();
		// Skill data is set up only after the owned animals have loaded.
		stateManager.NextState();
	}

	/// <summary>
	/// ステート ： キューブ生成
	/// </summary>
	private void StMakeCube()
	{
		//キューブ生成
		cubeContainer.MakeCube();
		stateManager.NextState();
	}

	/// <summary>
	/// ステート ： キューブ生成 終了待ち
	/// </summary>
	private void WtMakeCube()
	{
		//処理中じゃなくなったら次のステートへ遷移
		if (!cubeContainer.isProcessing)
		{
			// The one-second wait set here is used by NextStateAfterWait in EdMakeCube, which
			// gives a pause before animals are placed.
			stateManager.wait = 1;
			stateManager.NextState();
		}
	}

	/// <summary>
	/// ステート ： キューブ生成 終了
	/// </summary>
	private void EdMakeCube()
	{
		stateManager.NextStateAfterWait();
	}

	/// <summary>
	/// ステート ： どうぶつ配置
	/// </summary>
	private void StSetAnimal()
	{
		//どうぶつを配置
		cubeContainer.SetAnimalFirstForLineMode();
		stateManager.NextState();
	}

	/// <summary>
	/// ステート ： どうぶつ配置 終了待ち
	/// </summary>
	private void WtSetAnimal()
	{
		//処理中じゃなくなったらスタート開始演出へ遷移
		if (!cubeContainer.isProcessing)
		{
			stateManager.NextState();
		}
	}

	/// <summary>
	/// ステート ： どうぶつ配置 終了
	/// </summary>
	private void EdSetAnimal()
	{
		stateManager.NextState();
	}

	/// <summary>
	/// ステート ： スタート開始演出
	/// </summary>
	private void StStartAnimation()
	{
		//スタート演出開始
		panelUI.PlayInfoStartAnim();

		//演出の秒数を設定
		stateManager.wait = 1.0f;

		// The 1.0 second wait covers the start animation before EdStartAnimation starts polling
		// the animator.
		stateManager.NextState();
	}

	/// <summary>
	/// ステート ： スタート開始演出
	/// </summary>
	private void WtStartAnimation()
	{
		stateManager.NextStateAfterWait();
	}

	/// <summary>
	/// ステート ： スタート終了演出
	/// </summary>
	private void EdStartAnimation()
	{
		//アイドル状態になるまで待つ
		if (panelUI.animator.GetCurrentAnimatorStateInfo(0).IsName("Idol"))
		{
			// Play begins only when layer 0 of the UI animator is in the state named Idol; the
			// same check runs after the end animation.
			stateManager.NextState();
		}
	}

	/// <summary>
	/// ステート ： プレイ
	/// </summary>
	private void StPlay()
	{
		//キューブを動かせるようにする
		cubeContainer.isLock = false;

		//ポーズを押せるようにする
		panelUI.isPauseAvailable = true;

		// The cube lock and pause are reset on every pass, including after a continue, because
		// WtPlay turned both off when time ran out.
		stateManager.NextState();
	}

	/// <summary>
	/// ステート ： プレイ終了待ち
	/// </summary>
	private void WtPlay()
	{
		// While a skill cut-in runs, neither clock counts down.
		if (MainStatics.isSkillCutin)
		{
			return;
		}
		//フィーバー中でないとき
		if (!MainStatics.isFever)
		{
			// The main clock runs only outside a fever, so fever time does not use up play time.
			time -= Time.deltaTime;

			//時間が無くなったらプレイ終了
			if (time <= 0)
			{
				//キューブをロックして動けなくする
				cubeContainer.isLock = true;

				//ポーズボタン無効
				panelUI.isPauseAvailable = false;

				//プレイ終了演出への時間設定
				if (time <= 0) 
				{
					// The one-second wait is used by NextStateAfterWait in EdPlay; the display
					// code below still runs this frame, so 0 is shown.
					stateManager.wait = 1.0f;
				}
				stateManager.NextState();
			}

			//表示用に変換
			intTime = (int)time;
			//1秒未満は1秒表示に丸める(0.5秒などは表示上存在しないと思わせないための措置)
			intTime = time > 0 ? Mathf.CeilToInt(time) : intTime;

			//制限時間テキスト更新
			textTime.text = intTime.ToString();
			// 制限時間ゲージ更新
			imageTime.fillAmount = time / limitTime;
			
			//ピッチ変更秒数以下からのカウントダウン表示
			if (intTime <= bgmPitchChangeTime && time + Time.deltaTime > intTime)
			{
				//1前後するので一秒に一度で実施
				switch (intTime)
				{
					// The condition above is true only on the frame where time passes a whole
					// second. With time 4.99 and a 0.03 second frame, intTime is 5 and 4.99 + 0.03
					// > 5, so five plays once; on the next frame, at 4.96, the sum 4.99 is not
					// above 5.
					case 5:
						Sound.PlaySe("five", -1);
						textCountDown.enabled = true;
						break;
					case 4:
						Sound.PlaySe("four", -1);
						break;
					case 3:
						Sound.PlaySe("three", -1);
						break;
					case 2:
						Sound.PlaySe("two", -1);
						break;
					case 1:
						Sound.PlaySe("one", -1);
						break;
					case 0:
						Sound.PlaySe("zero", -1);
						// At zero the label turns translucent red; a forced AddTime restores
						// colorCountDown.
						textCountDown.color = new Color(1.0f, 0, 0, 0.5f);
						break;
					default:
						// Values from 6 up land here, so hurry and the 1.8x pitch fire once when
						// intTime equals bgmPitchChangeTime; a threshold of 5 or less is taken by
						// the cases above and never plays hurry.
						if (intTime == bgmPitchChangeTime)
						{
							Sound.PlaySe("hurry", -1);
							Sound.ChangeBGMPitch(1.8f);
						}
						break;
				}
				

				// The number updates every second at or below the threshold but stays hidden until
				// case 5 enables it.
				textCountDown.text = intTime.ToString();
			}
		
		}
		//フィーバー中
		else
		{
			//フィーバー終了演出中は何もしない
			if (MainStatics.isEndFever)
            {
				// During the fever-end cut-in the fever clock is frozen.
				return;
            }

			// timeFever 3.2 is shown as 4, and the gauge shows timeFever over timeFeverMax. Once
			// it reaches 0, EndFeverWithCutin sets isEndFever, so this branch returns early on
			// later frames and the cut-in starts only once.
			timeFever -= Time.deltaTime;

			//表示用に変換
			intFeverTime = (int)timeFever;
			//1秒未満は1秒表示に丸める(0.5秒などは表示上存在しないと思わせないための措置)
			intFeverTime = timeFever > 0 ? Mathf.CeilToInt(timeFever) : intFeverTime;

			//制限時間テキスト更新
			textFeverTime.text = intFeverTime.ToString();
			// 制限時間ゲージ更新
			imageFeverTime.fillAmount = timeFever / timeFeverMax;

			//残り時間が0になったら
			if (timeFever <= 0)
			{
				//フィーバー終了演出へ
				EndFeverWithCutin();
			}
		}
	}

	/// <summary>
	/// ステート ： プレイ終了
	/// </summary>
	private void EdPlay()
	{
		//加算されるスコアやカウントアップ演出がまだ続いている場合続ける
		if (MainStatics.waitActiveBonus > 0 || MainStatics.scoreManager.listCountUpEffect.Count > 0)
		{
			// This stays here while bonuses are pending or score count-up effects remain, so the
			// end animation never starts in the middle of a count.
			return;
		}

		//スコア表示とコインに加算などが完了したら次に遷移
		stateManager.NextStateAfterWait();
	}

	/// <summary>
	/// ステート ： 終了演出開始
	/// </summary>
	private void StEndAnimation()
	{
		//BGM停止
		Sound.StopBgm();

		//カウントダウン表示を消す
		textCountDown.enabled = false;

		//終了演出が始まるまでに少し待機時間を挿入
		stateManager.wait = 1.0f;

		//終了演出開始
		panelUI.PlayInfoEndAnim(time);

		//SE再生
		Sound.PlaySe("clear", -1);

		// The one-second wait set above is used by WtEndAnimation before ED_END_ANIMATION_1 polls
		// for Idol.
		stateManager.NextState();
	}

	/// <summary>
	/// ステート ： 終了演出開始 終了待ち
	/// </summary>
	private void WtEndAnimation()
	{
		stateManager.NextStateAfterWait();
	}

	/// <summary>
	/// ステート ： 終了演出開始 終了
	/// </summary>
	private void EdEndAnimation_1()
	{
		//アイドル状態になるまで待つ
		if (panelUI.animator.GetCurrentAnimatorStateInfo(0).IsName("Idol"))
		{
			//カウントダウン演出を消す
			textCountDown.enabled = false;

			stateManager.NextState();
		}
	}

	/// <summary>
	/// ステート ： 終了演出開始 終了
	/// </summary>
	private void EdEndAnimation_2()
	{
		stateManager.NextStateAfterWait();
	}

	/// <summary>
	/// ステート ： コンティニュー判定チェック
	/// </summary>
	private void StCheckContinue()
	{
		//コルーチンで判定処理を行う
		StartCoroutine("CheckContinue");
		// NextState runs at once while the coroutine is still working; WtCheckContinue polls the
		// flags it sets.
		stateManager.NextState();
	}

	/// <summary>
	/// ステート ： コンティニュー判定チェック
	/// </summary>
	private void WtCheckContinue()
	{
		//コルーチン実行完了したら次へ
		//エラー時にはパネル表示状態へ遷移
		if (isAccessFailed)
		{
			// The failure flag is cleared before moving to the error state, so a retry starts
			// clean.
			isAccessFailed = false;
			//コンティニュー判定失敗
			SetAccessError(ACCESS_ERROR_TYPE.CHECK_CONTINUE);
			stateManager.SetState(State.WT_ACCESS_FAILED);
		}
		//コンティニュー判定が終わっているか確認
		else if (!isAccessing)
		{
			//コンティニューが可能だったらコンティニュー選択画面へ
			if (isContinueEnable)
			{
				// When continuing is allowed, the panel is shown and the machine idles in
				// WT_CONTINUE_SELECT until Yes, No or a purchase result calls SetState.
				panelContinue.SetActive(true);
				stateManager.SetState(State.WT_CONTINUE_SELECT);
			}
			//コンティニューが不可だったらそのまま結果へ
			else
			{
				stateManager.NextState();
			}
		}	
	}

	/// <summary>
	/// ステート ： コンティニュー判定チェック
	/// </summary>
	private void EdCheckContinue()
	{
		stateManager.NextState();
	}
	
	/// <summary>
	/// ステート ： 結果遷移開始
	/// </summary>
	private void StResult()
	{
		//箱ボーナスの集計
		int bonusScore = 0;
		// These locals hide the fields with the same names; the fields, used by the box count-up,
		// are left unchanged here.
		int bonusCoin = 0;
		listDataBoxBonus = MainStatics.scoreManager.GetListBoxBonus(ref bonusScore, ref bonusCoin);

		// The uploaded totals already include the box bonus: a score of 12,000 with an 800 bonus
		// is sent as 12,800, and boxBonusScore keeps the 800 for display.
		resultData.score = MainStatics.scoreManager.score + bonusScore;
		resultData.coin = MainStatics.scoreManager.coin + bonusCoin;
		resultData.boxBonusScore = bonusScore;
		resultData.boxBonusCoin = bonusCoin;

		//今回の記録をサーバーに送信
		StartCoroutine("SessionLogin");
		// As with the continue check, NextState runs at once and WtResult waits for the login and
		// upload coroutines.
		stateManager.NextState();
	}

	/// <summary>
	/// ステート ： 結果遷移処理の終了を待つ
	/// </summary>
	private void WtResult()
	{
		//コルーチン実行完了したら次へ
		//エラー時にはパネル表示状態へ遷移
		if(isAccessFailed)
		{
			isAccessFailed = false;
			SetAccessError(ACCESS_ERROR_TYPE.SET_SCORE);
			stateManager.SetState(State.WT_ACCESS_FAILED);
		}
		else if (!isAccessing)
		{
			//リザルトのシーンで使用する変数に値をセット
			GlobalManager.resultData = resultData;
			//時間の設定
			stateManager.wait = 0.5f;
			// The result object is handed to GlobalManager before the box-bonus presentation, so
			// the Result scene gets this same object with the server fields already filled.
			stateManager.NextState();
		}
	}

	/// <summary>
	/// ステート ： 結果遷移
	/// </summary>
	private void EdResult()
	{
		stateManager.NextStateAfterWait();
	}

	/// <summary>
	/// ステート ： 箱ボーナスがあるか確認＆箱ボーナスパネルを初期化
	/// </summary>
	private void StBoxBonus()
	{
		//箱ボーナスがない場合は終了
		if (listDataBoxBonus.Count == 0)
		{
			// With no bonus boxes, the presentation is skipped and the scene goes straight to its
			// end states.
			stateManager.SetState(State.ST_SCENE_END);
			return;
		}

		//箱ボーナスがある場合は箱の数だけボーナス箱を生成する
		foreach(var dataBoxBonus in listDataBoxBonus)
		{
			// The local hides the template field, so this.objBonusBox is the template; each copy
			// is placed under the container and keeps its local layout.
			GameObject objBonusBox = Instantiate(this.objBonusBox) as GameObject;
			objBonusBox.transform.SetParent(transBoxBonusBoxContainer, false);

			MainBonusBox mainBonusBox = objBonusBox.GetComponent<MainBonusBox>();
			// Each box shows its animal sprite and its harvest count, and is kept in listBonusBox
			// at the same index as its data in listDataBoxBonus.
			mainBonusBox.Set(dataBoxBonus.animal.sprite, dataBoxBonus.numDone);
			objBonusBox.SetActive(true);

			listBonusBox.Add(mainBonusBox);
		}

		panelBoxBonus.SetActive(true);
		stateManager.NextState();
	}

	/// <summary>
	/// ステート ： 箱ボーナスの集計演出
	/// </summary>
	private void WtBoxBonus()
	{
		// This state counts stateManager.wait down itself and acts only when the wait reaches
		// zero, so each case sets wait to delay the next step.
		stateManager.wait -= Time.deltaTime;
		if (stateManager.wait > 0)
		{
			return;
		}

		switch(stateManager.step)
		{
			//箱を揺らす
			case (int)StepBoxBonus.SHAKE_BOX:
				// idxBonusBox starts at 0 and picks the box being opened.
				iTween.ShakePosition(listBonusBox[idxBonusBox].gameObject, iTween.Hash("x", 5.0f, "y", 2.0f, "time", 0.5f));
				stateManager.step++;
				stateManager.wait = 0.5f;
				break;
			
			//箱を開く
			case (int)StepBoxBonus.OPEN_BOX:
				listBonusBox[idxBonusBox].Open();
				stateManager.step++;
				stateManager.wait = 0.5f;
				break;

			//ルーレットを回転
			case (int)StepBoxBonus.START_ROULETTE:
				// Control leaves for the roulette states; EdRoulette comes back to WT_BOX_BONUS at
				// SHOW_ANIMAL without passing through ST_BOX_BONUS, so the boxes are not created
				// again.
				stateManager.SetState(State.ST_ROULETTE);
				break;

			//どうぶつを表示
			case (int)StepBoxBonus.SHOW_ANIMAL:
				listBonusBox[idxBonusBox].ShowAnimal();
				stateManager.step++;
				stateManager.wait = 0.5f;
				break;

			//ボーナスカウントアップ開始
			case (int)StepBoxBonus.START_COUNT_UP_BONUS:
				{
                    //スコアボーナス、加算させる
                    bonusScoreTo = bonusScore + listDataBoxBonus[idxBonusBox].bonusScore;
					// bonusScore holds the running total, so each box counts up from the previous
					// total: bonuses of 300 then 500 count 0 to 300, then 300 to 800. The field is
					// set to the target at once while the tween draws the text.
					iTween.ValueTo(gameObject, iTween.Hash("from", bonusScore, "to", bonusScoreTo, "time", 1.0f, "onupdate", "OnUpdateBonusScore", "oncomplete", "OnCompleteCountUp"));
					bonusScore = bonusScoreTo;

					//くまカンボーナス
					bonusCoinTo = bonusCoin + listDataBoxBonus[idxBonusBox].bonusCoin;
					iTween.ValueTo(gameObject, iTween.Hash("from", bonusCoin, "to", bonusCoinTo, "time", 1.0f, "onupdate", "OnUpdateBonusCoin"));
					bonusCoin = bonusCoinTo;
				}
				// This moves to WAIT_COUNT_UP_BONUS, which does nothing until OnCompleteCountUp
				// increments the step.
				stateManager.step++;
				break;

			//カウントアップ完了待ち
			case (int)StepBoxBonus.WAIT_COUNT_UP_BONUS:
				break;

			//待機終了
			case (int)StepBoxBonus.END_COUNT_UP_BONUS:
				//対象が最後の箱だった場合次のステートに移る
				idxBonusBox++;
				// With two boxes, index 1 loops back to SHAKE_BOX; index 2 is not below 2, so the
				// skip button is hidden and SHOW_CLOSE_BUTTON follows.
				if (listBonusBox.Count > idxBonusBox)
				{
					stateManager.step = (int)StepBoxBonus.SHAKE_BOX;
				}
				else
				{
					//スキップボタンを消します
					objBtnBoxBonusSkip.SetActive(false);
					stateManager.step++;
				}
				stateManager.wait = 0.5f;

				break;

			//閉じるボタンを表示します
			case (int)StepBoxBonus.SHOW_CLOSE_BUTTON:
				buttonBoxBonusClose.gameObject.SetActive(true);
				stateManager.step++;
				break;

			//何もせず待機
			case (int)StepBoxBonus.WAIT_CLICK_CLOSE:
				break;

			//閉じるボタンをタップで次のステートへ遷移
			case (int)StepBoxBonus.HIDE_PANEL_BOX_BONUS:
				panelBoxBonus.SetActive(false);
				stateManager.step++;
				break;

			//スコアカウントアップ開始
			case (int)StepBoxBonus.START_COUNT_UP_SCORE:
				// The score label counts from the in-play score to the final total, bonus
				// included, over 1.5 seconds; OnCompleteCountUp then moves to END_COUNT_UP_SCORE.
				iTween.ValueTo(gameObject, iTween.Hash("from", MainStatics.scoreManager.score, "to", resultData.score, "time", 1.5f, "onupdate", "OnUpdateScore", "oncomplete", "OnCompleteCountUp"));
				iTween.ValueTo(gameObject, iTween.Hash("from", MainStatics.scoreManager.coin, "to", resultData.coin, "time", 1.5f, "onupdate", "OnUpdateCoin"));
				stateManager.step++;
				break;

			//カウントアップ完了待ち
			case (int)StepBoxBonus.WAIT_COUNT_UP_SCORE:
				break;

			//待機終了
			case (int)StepBoxBonus.END_COUNT_UP_SCORE:
				stateManager.wait = 1.0f;
				// The one-second wait is used by EdBoxBonus before the scene-end states.
				stateManager.NextState();
				break;

			//スキップ
			case (int)StepBoxBonus.SKIP:
				//スキップボタンを消します
				objBtnBoxBonusSkip.SetActive(false);

				//箱を全開放
				foreach(var bonusBox in listBonusBox)
				{
					// Every box shows its animal at once, including boxes not yet reached.
					bonusBox.ShowAnimal();
				}

				//カウントアップ演出停止
				iTween.Stop(gameObject);

				//表示を直接確定値に
				arrTextBoxBonus[0].text = "+" + resultData.boxBonusScore.ToString("#,0");
				// The stop above ends every iTween on this object, count-ups in progress included,
				// so the labels are set straight to the final totals from resultData.
				arrTextBoxBonus[1].text = "+" + resultData.boxBonusCoin.ToString("#,0");
				
				//１秒後に閉じるボタン表示へ
				stateManager.wait = 1.0f;
				// Skip rejoins the normal path at SHOW_CLOSE_BUTTON, so the close button and the
				// final score count-up still run.
				stateManager.step = (int)StepBoxBonus.SHOW_CLOSE_BUTTON;
				break;
		}
	}

	/// <summary>
	/// ステート ： 箱ボーナス集計終了
	/// </summary>
	private void EdBoxBonus()
	{
		stateManager.NextStateAfterWait();
	}

	/// <summary>
	/// ステート ： シーン終了
	/// </summary>
	private void StSceneEnd()
	{
		// The scene-end group passes straight through, one state per frame, to EdSceneEnd.
		stateManager.NextState();
	}

	/// <summary>
	/// ステート ： シーン終了
	/// </summary>
	private void WtSceneEnd()
	{
		stateManager.NextState();
	}

	/// <summary>
	/// ステート ： シーン終了
	/// </summary>
	private void EdSceneEnd()
	{
		// The result data is already stored in GlobalManager when the Result scene loads.
		Application.LoadLevel("Result");
	}

	/// <summary>
	/// ステート ： アクセスエラーパネル表示待ちで停止
	/// </summary>
	private void WtAccessFailed()
	{

	}

	/// <summary>
	/// ステート ： コンティニュー選択待ちで停止
	/// </summary>
	private void WtContinueSelect()
	{

	}

	/// <summary>
	/// ステート ： ルーレット開始
	/// </summary>
	private void StRoulette()
	{
		// The roulette uses the data of the box being opened now.
		panelRoulette.Set(listDataBoxBonus[idxBonusBox]);
		stateManager.NextState();
	}

	/// <summary>
	/// ステート ： ルーレット終了待ち
	/// </summary>
	private void WtRoulette()
	{
		// This is polled every frame until the panel reports that it has ended.
		if(panelRoulette.isEnd)
		{
			stateManager.NextState();
		}
	}

	/// <summary>
	/// ステート ： ルーレット終了
	/// </summary>
	private void EdRoulette()
	{
		// The step is set before SetState, so WtBoxBonus resumes at SHOW_ANIMAL for the same box.
		stateManager.step = (int)StepBoxBonus.SHOW_ANIMAL;
		stateManager.SetState(State.WT_BOX_BONUS);
	}

	/// <summary>
	/// ステート ： コンティニュー実行開始
	/// </summary>
	private void StContinue()
	{
		//コンティニュー実行
		//コルーチンで実行処理を行う
		StartCoroutine("ExecContinue");
		stateManager.NextState();
	}

	/// <summary>
	/// ステート ： コンティニュー実行終了待ち
	/// </summary>
	private void WtContinue()
	{
		//コルーチン実行完了したらスタート演出へ
		//エラー時にはパネル表示状態へ遷移
		if (isAccessFailed)
		{
			isAccessFailed = false;
			//コンティニュー失敗
			SetAccessError(ACCESS_ERROR_TYPE.CONTINUE);
			stateManager.SetState(State.WT_ACCESS_FAILED);
		}	
		else if (!isAccessing)
		{
			//スタートし直す前に少し待つ
			stateManager.wait = 0.5f;
			stateManager.NextState();
		}
	}

	/// <summary>
	/// ステート ： スタートし直しからスタートします
	/// </summary>
	private void EdContinue()
	{
		//コンティニュー選択画面は閉じる
		panelContinue.SetActive(false);

		//BGMをロードし直す
		int randNum = 0;

		// StEndAnimation stopped the BGM, so a new random track is loaded, which may be the same
		// one. Play then restarts from the start animation, and StPlay unlocks the cube and pause
		// again, with the seconds added by ExecContinue already on the clock.
		if (GlobalManager.gameMode == GAME_MODE.MANIAC)
		{
			randNum = UnityEngine.Random.Range(0, bgmManiacFileName.Length);
			Sound.LoadBgm("bgm", bgmManiacFileName[randNum]);
		}
		else
		{
			randNum = UnityEngine.Random.Range(0, bgmFileName.Length);
			Sound.LoadBgm("bgm", bgmFileName[randNum]);
		}

		//再生します
		Sound.PlayBgm("bgm");

		//スタート演出へ移行する
		stateManager.SetState(State.ST_START_ANIMATION);
	}

	#endregion
	#endregion

}
