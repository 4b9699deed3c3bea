/*
 * Runs a home screen that logs a session in and then chains server requests, each started by name
 * when the one before succeeds. Login leads to user data, then to the character list, and then to
 * gift and friend badges, rankings, pop-up notices, the daily notice and mission rewards. Every
 * response goes through GlobalParam's AccessPhp and ResListCheck, whose first field is a result
 * code; a network error or a negative code ends that coroutine silently. Ranking rows for two game
 * modes by three list types fill six containers, and the player's row number for each is kept in
 * arrCenterNo so that switching panels can re-center the scroll. Pausing schedules an Android
 * local notification for heart recovery, and resuming credits the elapsed seconds and repeats the
 * login. Update hides the loading canvas after 30 counted frames and refreshes per-frame displays
 * once a session exists.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using MiniJSON;
using System;

/// <summary>
/// Scene controller whose Inspector references and badge objects are shared by the coroutine chain
/// and by the button handlers, so those handlers assume the chain has already filled the ranking
/// lists and found the badges.
/// </summary>
public class MypageManager : MonoBehaviour {
    [SerializeField] GameObject MissionAchievementPanelBase;
    [SerializeField] GameObject HeartSendCheckBase;//ハートを送る為のPanel
    [SerializeField] GameObject objPopUpUnlockManiac;
    private int MissionAchievementCheck = 0, WeeklyMissionAchievementCheck = 0;
    /// <summary>
    /// Badge objects are looked up by name only once, in GetUserData and GetKumaData, before they
    /// are first hidden. GameObject.Find only sees active objects, so a later lookup would fail.
    /// MissionCheck and ShowGiftBikkuriImage rely on GiftBikkuriImage having been found by then.
    /// </summary>
    GameObject GiftBikkuriImage, FriendBikkuriImage, OshiraseBikkuriImage;
    /// <summary>
    /// Row containers filled by SetRanking. DetailButtonCheck reads the active state of each
    /// container's parent to tell which ranking panel is open.
    /// </summary>
    public Transform aroundRankingContent, topRankingContent, friendRankingContent;
    public Transform aroundRankingManiacContent, topRankingManiacContent, friendRankingManiacContent;
    public GameObject objRankingRow;
    [SerializeField] Button btnPlayManiac;
    [SerializeField] Text textRemainTime;
    [SerializeField] Text textForUnlockManiac;
    [SerializeField] Text textRankingCaption;
    [SerializeField] Text textBtnChangeRankingGameMode;
    [SerializeField] Text textBtnPlayManiac;
    [SerializeField] Image imageBtnChangeRanking;
    /// <summary>
    /// Indexed by rank minus one for ranks up to the array length. With three sprites, ranks 1 to 3
    /// get a crown and rank 4 shows its number instead.
    /// </summary>
    [SerializeField] Sprite[] spriteCrowns;
    /// <summary>
    /// ShowRanking disables entries by fixed index, 0 for the friend list and 1 for the around
    /// list, so the Inspector order of both arrays matters.
    /// </summary>
    [SerializeField] RankingPanel[] objRankingPanels, objRankingManiacPanels;
    [SerializeField] AdMobManager adInterstitial, adBanner;

    [SerializeField] RectTransform transDispArea;
    [SerializeField] RectTransform transCanvas;

    [SerializeField] GameObject OshirasePanelBase;
    public GameObject PopupInfoPanelBase;

    /// <summary>
    /// Filled by GetKumaData. SetRanking reads column 9 of row (leader - 1) as a star count, which
    /// is why ShowRanking is started only after this table is set.
    /// </summary>
    private string[,] CsvKumaList;
    /// <summary>
    /// Holds the time of the last pause, and resuming credits hearts for the seconds since then. It
    /// starts at construction time, so a resume with no earlier pause counts from when the object
    /// was created.
    /// </summary>
    private System.DateTime timeBackground = System.DateTime.Now;
    /// <summary>
    /// Static and created lazily on first pause or resume, so one plugin handle is shared by every
    /// instance. AndroidJavaClass is a subclass of AndroidJavaObject, which lets it be stored here.
    /// </summary>
    private static AndroidJavaObject m_plugin;

    /// <summary>
    /// Seconds left in the ranking period. It stays -1 until ShowRanking reads remain_time.
    /// </summary>
    private int remainTime = -1;
    /// <summary>
    /// Both start at enum value 0. They are advanced with ++ and wrapped back to 0 by the change
    /// handlers.
    /// </summary>
    private GAME_MODE showingGameMode;
    private RANKING_TYPE showingRankingType;
    /// <summary>
    /// Values double as the second index of arrCenterNo and give the cycling order FRIEND, AROUND,
    /// TOP, then FRIEND again, in ChangeShowRanking.
    /// </summary>
    private enum RANKING_TYPE {
        FRIEND, AROUND, TOP
    }
    [System.Serializable]
    private class RankingPanel {
        public RANKING_TYPE rankingType;
        public string caption;
        public GameObject objPanel;
        public Sprite spriteBtnChange;
        public ScrollController scrollController;
        public bool enable = true;
    }
    /// <summary>
    /// Counts of enum names, used as the wrap-around limits and as the dimensions of arrCenterNo.
    /// </summary>
    private int gameModeNum, rankingTypeNum;
    /// <summary>
    /// Set in GetUserData when maniac mode is unlocked and its alert flag is 0. MissionCheck opens
    /// the unlock pop-up only on a response with no mission reward.
    /// </summary>
    private bool showUnlockManiacPopUp;
    /// <summary>
    /// Static, so other scenes can see that a login is under way. It is set at the start of
    /// SessionLogin and cleared at the end of GetUserData or when a resumed session has been
    /// renewed.
    /// </summary>
    public static bool isProcessingLogin = false;
    /// <summary>
    /// Sent with every popupinfo_check request. They start at "0", then carry the id of the last
    /// pop-up shown and "1" when its today-look toggle was ticked.
    /// </summary>
    private string popUpDisplayID = "0";
    private string popUpTodayLook = "0";
        
    /// <summary>
    /// False until the first successful login. After that, SessionLogin stops once the session is
    /// refreshed, and Update starts calling the per-frame displays.
    /// </summary>
    private bool sessionOKFlag = false;
    
    /// <summary>
    /// Indexed [game mode, ranking type]. Each entry holds the 1-based row number of the player's
    /// own entry, or 0 when the player is absent, in which case the panel scrolls to the top.
    /// </summary>
    private int[,] arrCenterNo;

    private GameObject LoadingWaitCanvas;
    private int destroyCount = 0;
    public bool loadingWaitCanvasDestroyFlag = false;
    
    void Awake(){
        // Frees assets left over from the previous scene before the loading canvas is loaded.
        Resources.UnloadUnusedAssets();
        LoadingWaitCanvas = Resources.Load("LoadingWaitCanvas") as GameObject;
        // Replaces the prefab reference with the live instance. Update later hides this instance,
        // not the prefab.
        LoadingWaitCanvas = (GameObject)Instantiate(LoadingWaitCanvas);

        // Clears the jump target so a later visit to the friend scenes starts fresh.
        // DetailButtonCheck sets it again when a row is tapped.
        GlobalParam.GetInstance().FriendListJump = 0;
        GlobalParam.GetInstance().FriendListJumpID = 0;
    }
    //------------------------------
    void Start(){
        // Replaces the prefab reference with a copy parented under BackPanel, with false keeping
        // its local layout. It stays hidden until MissionCheck has a reward to show.
        MissionAchievementPanelBase = (GameObject)Instantiate(MissionAchievementPanelBase);
        MissionAchievementPanelBase.transform.SetParent(GameObject.Find("BackPanel").transform, false);
        MissionAchievementPanelBase.SetActive(false);

        HeartSendCheckBase.SetActive(false);	//ハートを送る際のパネル

        // Enum.GetNames gives the member count, for example 3 for RANKING_TYPE.
        gameModeNum = Enum.GetNames(typeof(GAME_MODE)).Length;
        rankingTypeNum = Enum.GetNames(typeof(RANKING_TYPE)).Length;
        // A new int array is already zeroed. The loop only makes the "0 means scroll to top"
        // default explicit.
        arrCenterNo = new int[gameModeNum, rankingTypeNum];
        for(int i = 0; i < gameModeNum; i++){
            for(int j = 0; j < rankingTypeNum; j++){
                arrCenterNo[i, j] = 0;
            }
        }
        //セッションの呼び出し
        StartCoroutine("SessionLogin");
    }
    /// <summary>
    /// Pausing schedules a heart-recovery notification. Resuming cancels it, credits the time spent
    /// away and, when hearts are not full, renews the session.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            timeBackground = System.DateTime.Now;

            IDictionary ResData = GlobalParam.GetInstance().GetUserData();
            // Only after user data has loaded and the tutorial is done, meaning tutorial is not
            // "0".
            if(ResData != null && ResData["tutorial"].ToString() != "0"){
                // Stored recoverTime minus the heart count truncated to int. For example, 600 and
                // 2.7 give 598, which becomes 603 after the +5 below and is passed as the
                // notification delay argument.
                long noticeCount = PlayerPrefs.GetInt("recoverTime") - (int)GlobalParam.GetInstance().heartCount;
                
                // Scheduled only when time remains and the push-off setting reads 0.
                if(noticeCount > 0 && PlayerPrefs.GetInt(Const.dicSettingName[SETTING_TYPE.PUSH_OFF]) == 0){
                    noticeCount = noticeCount + 5;
                    
                    //プラグインをインスタンス化
                    if(m_plugin == null){
                        m_plugin = new AndroidJavaClass("jp.foxbat.LocalNotificationAsset.Plugin");
                    }
                    //「sendNotification」メソッド(通知を送るメソッド)を呼び出す。
                    if(m_plugin != null){
                        // The third argument, 0, is the same value cancelNotification is given on
                        // resume, so a later resume withdraws this notice.
                        m_plugin.CallStatic("sendNotification",
                                            "ハートが全回復しました",
                                            (int)(noticeCount),
                                            0,
                                            Const.NAME_APPLI,
                                            "ローカル通知"
                        );
                    }
                }
            }
        }
        else
        {
            // Real time spent in the background is credited as hearts. A 90-second pause calls
            // AddHeartCount(90).
            System.TimeSpan timeDelta = System.DateTime.Now - timeBackground;
            GlobalParam.GetInstance().AddHeartCount((float)timeDelta.TotalSeconds);

            if(m_plugin == null){
                m_plugin = new AndroidJavaClass("jp.foxbat.LocalNotificationAsset.Plugin");
            }
            if(m_plugin != null){
                // Withdraws any notification scheduled at pause, whether or not one was sent.
                m_plugin.CallStatic("cancelNotification", 0);
            }

            IDictionary ResData = GlobalParam.GetInstance().GetUserData();
            if(ResData != null)
            {
                // The per-heart recovery time multiplied by the number of missing hearts. For
                // max_stamina 5 and stamina 3 this is twice user_hp_1up_time; it is 0 only when
                // stamina equals the maximum, and then no relogin happens.
                long heartFullTime = GlobalParam.user_hp_1up_time * (int.Parse(ResData["max_stamina"].ToString()) - int.Parse(ResData["stamina"].ToString()));
                if (heartFullTime != 0)
                {
                    // sessionOKFlag is already true here, so SessionLogin only refreshes the
                    // session and returns without reloading user data.
                    StartCoroutine("SessionLogin");
                }
            }
        }
    }
    //セッション情報取得
    private IEnumerator SessionLogin(){
        // Stays true until GetUserData ends or a resumed session returns early. Failed requests
        // return before the reset.
        isProcessingLogin = true;
        
        string uuid = GlobalParam.GetInstance().GetUuid();
        string token = PlayerPrefs.GetString("deviceToken");
		//-- セッション情報取得
		//-- 【リクエスト】request_user_login.php
		//リクエストURL
        string subUrl = "request_user_login.php?unique_id=" + uuid + "&hash=" + PlayerPrefs.GetString("userHash")
                        + "&token=" + token;
        // Parameters are joined into the query without escaping, so uuid, hash and token are sent
        // as stored.
        WWW www = GlobalParam.GetInstance().AccessPhp(subUrl);
		// WWW送信終了
        yield return www;
		//通信失敗
        if (www.error != null){
            yield break;
        }
        
        // ResListCheck yields the response as string fields. Field 0 is the result code, and later
        // fields depend on the request.
        string[] res_list = GlobalParam.GetInstance().ResListCheck(www);
		//ネットワーク通信失敗時等の処理
        if (int.Parse(res_list[0]) < 0){
            yield break;
        }
        int resCode = int.Parse(res_list[0]);
        if (resCode == 0){
            // On success, fields 1 to 3 are the session id, the session time and the user key.
            // Later requests read the session id back through GetSid.
            PlayerPrefs.SetString("sid", res_list[1]);	//セッションIDをPlayerPrefsに格納
            PlayerPrefs.SetInt("ses_time", int.Parse(res_list[2]));//セッション時間をPlayerPrefsに格納
            PlayerPrefs.SetString("user_key",res_list[3]);//ユーザーキーをPlayerPrefsに格納
            GlobalParam.GetInstance().HCKNumDisplayCheckStart();
            // A resume only needs a fresh session, so the data load below is skipped.
            if(sessionOKFlag){///ポーズからの復帰の場合
                isProcessingLogin = false;
                yield break;
            }
            sessionOKFlag = true;
        }
        else{
			//エラー時処理
            GlobalParam.GetInstance().errorCode = 101;
            // Error code 101 tells the Error scene which step failed.
            Application.LoadLevel("Error");
        }
        //ゲームデータ呼び出し通信
        yield return StartCoroutine("GetUserData");
    }
    private IEnumerator GetUserData(){
		//ユーザーデータ取得
		//-- 【リクエスト】ゲームデータ取得
		//-- get_user_data_zoo.php sid=sessionID&version=xxx&chk_maniac=1
		//リクエストURL
        string subUrl = "get_user_data_zoo.php?sid=" + GlobalParam.GetInstance().GetSid() + "&version=" + GlobalParam.GetInstance().GetAppVersion() + "&chk_maniac=1";
        WWW www = GlobalParam.GetInstance().AccessPhp(subUrl);
        //----------------------------
		// 送信終了

        yield return www;
		//通信失敗
        if (www.error != null){
            yield break;
        }
        
        string[] res_list = GlobalParam.GetInstance().ResListCheck(www);
        //ネットワーク通信失敗時等の処理
        if (int.Parse(res_list[0]) < 0){
            yield break;
        }
        int resCode = int.Parse(res_list[0]);
        if (resCode == 0){
            // Field 1 is AES-decrypted JSON user data, stored in GlobalParam and read back as a
            // dictionary.
            string user_data = GlobalParam.GetInstance().DecryptAES128(res_list[1]);
            GlobalParam.GetInstance().SetUserData(user_data);

            IDictionary user_data_list = GlobalParam.GetInstance().GetUserData();
            // An unfinished tutorial sends the player to the Tutorial scene, and nothing else on
            // this screen is loaded.
            if(user_data_list["tutorial"].ToString() == "0"){
                //ユーザー情報が未登録の時の処理
                //チュートリアルに遷移
                Application.LoadLevel("Tutorial");
                yield break;
            }

            //マニアックモード解禁チェック
            if(int.Parse(res_list[2]) == 0){//スコアが解禁に達したか？
                textForUnlockManiac.transform.parent.gameObject.SetActive(false);
                btnPlayManiac.interactable = true;
                textBtnPlayManiac.color = Color.white;
                
                // MiniJSON yields whole numbers as long, hence the cast. A value of 0 means the
                // unlock pop-up has not been shown yet.
                if((long)user_data_list["alert_unlock_maniac"] == 0){
                    showUnlockManiacPopUp = true;
                }
            }
            else{
                textForUnlockManiac.text = textForUnlockManiac.text.Replace("[score]", res_list[2]);
            }

            //お知らせチェック
            if(OshiraseBikkuriImage == null){
                // Found before it is hidden, because Find cannot locate it once it is inactive.
                OshiraseBikkuriImage = GameObject.Find("OshiraseBikkuriImage");
            }
            OshiraseBikkuriImage.SetActive(false);
            // Field 3 is 1 when there is an unread notice. Its Image and Text are enabled
            // separately from the object itself.
            if(int.Parse(res_list[3]) == 1){
                OshiraseBikkuriImage.SetActive(true);
                OshiraseBikkuriImage.GetComponent<Image>().enabled = true;
                OshiraseBikkuriImage.transform.FindChild("OshiraseBikkuriText").gameObject.GetComponent<Text>().enabled = true;
            }

            // The interstitial is optional. It is set up only when assigned and only after user
            // data loads.
            if(adInterstitial != null){
                adInterstitial.Init();
            }

            //ベジくまBOOKリスト作成
            StartCoroutine("GetKumaData");
        }
        else{
			//エラー時処理
            GlobalParam.GetInstance().errorCode = 102;
            Application.LoadLevel("Error");
        }
        // Cleared on both the success path and the error-scene path.
        isProcessingLogin = false;
    }
    private IEnumerator GetKumaData(){
        //ベジくま全データ取得
        //-- 【リクエスト】ベジくま全データ取得
        //-- get_kuma_list.php sid=sessionID&version=xxx
        //リクエストURL
        string subUrl = "get_kuma_list.php?sid=" + GlobalParam.GetInstance().GetSid() + "&version=" + GlobalParam.GetInstance().GetAppVersion();
        WWW www = GlobalParam.GetInstance().AccessPhp(subUrl);
        //----------------------------
        //送信終了

        yield return www;
        //通信失敗
        if (www.error != null){
            yield break;
        }
        
        string[] res_list = GlobalParam.GetInstance().ResListCheck(www);
        //ネットワーク通信失敗時等の処理
        if (int.Parse(res_list[0]) < 0){
            yield break;
        }
        // The field index for the character list comes from MyPageParam.KUMA_LIST. It is
        // decrypted, parsed as a JSON list and turned into a string table.
        string res2 = GlobalParam.GetInstance().DecryptAES128(res_list[(int)MyPageParam.KUMA_LIST]);
        IList ListCompKuma2 = (IList)MiniJSON.Json.Deserialize(res2);
        CsvKumaList = GlobalParam.GetInstance().GetKumaList(ListCompKuma2);

        if(GiftBikkuriImage == null){
            GiftBikkuriImage = GameObject.Find("GiftBikkuriImage");
        }
        GiftBikkuriImage.SetActive(false);
        // Gift and friend checks and the ranking load run side by side as separate coroutines once
        // the table exists.
        StartCoroutine("GiftCheck");

        if(FriendBikkuriImage == null){
            FriendBikkuriImage = GameObject.Find("FriendBikkuriImage");
        }
        FriendBikkuriImage.SetActive(false);
        StartCoroutine("FriendCheck");

        // Started only after CsvKumaList is set, because SetRanking looks up the leader's star
        // count in it.
        StartCoroutine("ShowRanking");

        PopupInfoCheck();
    }
    private void PopupInfoCheck(){
        
        // MissionCheck sets wakeUpOshiraseCheckFlag. The first visit runs the pop-up and notice
        // checks first, and later visits go straight to the mission check.
        if(!GlobalParam.GetInstance().wakeUpOshiraseCheckFlag){
            StartCoroutine("PopupInfoCheckDB");
        }
        else{
            StartCoroutine("MissionCheck");
        }
    }
    private IEnumerator PopupInfoCheckDB(){
        //ポップアップ情報取得
        //-- 【リクエスト】ポップアップ情報確認
        //-- popupinfo_check.php sid=sessionID&display_id=xxx&today_look=x
        //リクエストURL
        string subUrl = "popupinfo_check.php?sid=" + GlobalParam.GetInstance().GetSid() + "&display_id=" + popUpDisplayID + "&today_look=" + popUpTodayLook;
        WWW www = GlobalParam.GetInstance().AccessPhp(subUrl);
        //----------------------------
        //送信終了

        yield return www;
        //通信失敗
        if (www.error != null){
            yield break;
        }
        
        string[] res_list = GlobalParam.GetInstance().ResListCheck(www);
        //ネットワーク通信失敗時等の処理
        if (int.Parse(res_list[0]) < 0){
            yield break;
        }
        string res = GlobalParam.GetInstance().DecryptAES128(res_list[1]);
        IList PopupInfoData = (IList)MiniJSON.Json.Deserialize(res);

        // Only the first entry is used because of the break. Closing it triggers another request,
        // so pop-ups appear one at a time until an empty list moves on to the notice and gift
        // checks.
        if(PopupInfoData.Count != 0){
            foreach (IDictionary ResData in PopupInfoData){
                PopupInfoPanelBase.GetComponent<OshiraseWebviewDisplay>().urlDetail = ResData["file"].ToString();
                popUpDisplayID = ResData["id"].ToString();
                popUpTodayLook = "0";
                // When force_disp is "1", the today-look toggle is hidden so that the pop-up
                // cannot be suppressed.
                if(ResData["force_disp"].ToString() == "1"){
                    PopupInfoPanelBase.transform.FindChild("PopupInfoPanel").transform.FindChild("TodayLookToggle").gameObject.SetActive(false);
                }
                else{
                    PopupInfoPanelBase.transform.FindChild("PopupInfoPanel").transform.FindChild("TodayLookToggle").gameObject.SetActive(true);
                }
                PopupInfoDisplay();
                break;
            }
        }
        else{
            OshiraseCheck();
            StartCoroutine("GiftCheck");
        }
    }
    private void PopupInfoDisplay(){
        // The inner panel and the base Image start hidden before DisplayStart is handed the
        // display-area and canvas rects.
        PopupInfoPanelBase.transform.FindChild("PopupInfoPanel").gameObject.SetActive(false);
        PopupInfoPanelBase.GetComponent<Image>().enabled = false;
        PopupInfoPanelBase.SetActive(true);
        PopupInfoPanelBase.GetComponent<OshiraseWebviewDisplay>().DisplayStart(transDispArea, transCanvas);
    }
    public void PopupInfoClose(){
        // The toggle counts only when it is both visible and on, so force-displayed pop-ups always
        // report "0".
        if(PopupInfoPanelBase.transform.FindChild("PopupInfoPanel").transform.FindChild("TodayLookToggle").gameObject.activeSelf &&
            PopupInfoPanelBase.transform.FindChild("PopupInfoPanel").transform.FindChild("TodayLookToggle").GetComponent<Toggle>().isOn){
            popUpTodayLook = "1";
        }
        PopupInfoPanelBase.GetComponent<OshiraseWebviewDisplay>().HideWebView();
        PopupInfoPanelBase.SetActive(false);
        // Asks again, which shows the next pop-up or moves on once none remain.
        StartCoroutine("PopupInfoCheckDB");
    }
    private void OshiraseCheck(){
        //お知らせの確認 起動時チェック済みの場合は実施しない
        if(!GlobalParam.GetInstance().wakeUpOshiraseCheckFlag){
            // The saved date string is written in OshiraseClose when the player ticks the toggle.
            // A match with today skips the notice for the rest of the day.
            if(DateTime.Today.ToString() != PlayerPrefs.GetString("OshiraseCheckToday"))
            {
                StartCoroutine("OshiraseCheckDB");
            }
            else{
                StartCoroutine("MissionCheck");
            }
        }
        else{
            StartCoroutine("MissionCheck");
        }
    }
    private IEnumerator OshiraseCheckDB(){
        //お知らせ情報取得
        //-- 【リクエスト】お知らせ確認
        //-- oshirase_check.php sid=sessionID
        //リクエストURL
        string subUrl = "oshirase_check.php?sid=" + GlobalParam.GetInstance().GetSid();
        WWW www = GlobalParam.GetInstance().AccessPhp(subUrl);
        //----------------------------
        //送信終了

        yield return www;
        //通信失敗
        if (www.error != null){
            yield break;
        }
        
        string[] res_list = GlobalParam.GetInstance().ResListCheck(www);
        //ネットワーク通信失敗時等の処理
        if (int.Parse(res_list[0]) < 0){
            yield break;
        }
		//取得成功時はお知らせアイコンを消去
		OshiraseBikkuriImage.SetActive(false);
        OshiraseDisplay();
    }
    private void OshiraseDisplay(){
        OshirasePanelBase.SetActive(true);
        OshirasePanelBase.GetComponent<OshiraseWebviewDisplay>().DisplayStart(transDispArea, transCanvas);
    }
    public void OshiraseClose(){
        if(OshirasePanelBase.transform.FindChild("OshirasePanel").transform.FindChild("TodayLookToggle").gameObject.activeSelf &&
            OshirasePanelBase.transform.FindChild("OshirasePanel").transform.FindChild("TodayLookToggle").GetComponent<Toggle>().isOn){
            // Saving today's date string makes OshiraseCheck skip the automatic notice until the
            // date changes.
            PlayerPrefs.SetString("OshiraseCheckToday", DateTime.Today.ToString());
        }
        OshirasePanelBase.GetComponent<OshiraseWebviewDisplay>().HideWebView();
        OshirasePanelBase.SetActive(false);
        // The toggle is visible only on the automatic path. A notice opened by button has its
        // toggle hidden, so closing that one does not start the mission check.
        if(OshirasePanelBase.transform.FindChild("OshirasePanel").transform.FindChild("TodayLookToggle").gameObject.activeSelf){
            StartCoroutine("MissionCheck");
        }
    }
    public void ButtonOshiraseDisplay(){
        // Opening by button hides the toggle, which keeps OshiraseClose from saving the date or
        // starting MissionCheck.
        OshirasePanelBase.transform.FindChild("OshirasePanel").transform.FindChild("TodayLookToggle").gameObject.SetActive(false);
        StartCoroutine("OshiraseCheckDB");
    }
    //チャレンジモードのランキングのタブ切替
    public void ChangeShowGameMode(){
        // Advances and wraps the mode. With two modes the value alternates 0, 1, 0.
        showingGameMode++;
        if((int)showingGameMode >= gameModeNum)
            showingGameMode = 0;
        if(showingGameMode == GAME_MODE.MANIAC){
            textBtnChangeRankingGameMode.text = "マニアック";
        }
        else{
            textBtnChangeRankingGameMode.text = "ノーマル";
        }
        RankingPanel[] showPanels, hidePanels;
        bool notContinue = false;
        if(showingGameMode == GAME_MODE.MANIAC){
            showPanels = objRankingManiacPanels;
            hidePanels = objRankingPanels;
        }
        else{
            showPanels = objRankingPanels;
            hidePanels = objRankingManiacPanels;
        }
        // The other mode's panels are all hidden first, so at most one panel from the chosen mode
        // ends up active.
        foreach (RankingPanel panel in hidePanels){
            panel.objPanel.SetActive(false);
        }

        // The current ranking type is kept if the new mode has an enabled panel for it. In that
        // case the caption and button sprite are left as they were.
        foreach (RankingPanel panel in showPanels){
            if(panel.rankingType == showingRankingType && panel.enable){
                panel.objPanel.SetActive(true);
                notContinue = true;
                break;
            }
        }
        // Otherwise the first enabled panel in array order is shown and becomes the current type.
        // If no panel is enabled, nothing is shown.
        if(!notContinue){
            foreach (RankingPanel panel in showPanels){
                if(panel.enable){
                    textRankingCaption.text = panel.caption;
                    imageBtnChangeRanking.sprite = panel.spriteBtnChange;
                    showingRankingType = panel.rankingType;
                    panel.objPanel.SetActive(true);
                    break;
                }
            }
        }
    }

    public void ChangeShowRanking(){
        // Steps to the next type, so FRIEND goes to AROUND, then TOP, then back to FRIEND.
        showingRankingType++;
        if((int)showingRankingType >= rankingTypeNum)
            showingRankingType = 0;
        
        RankingPanel[] showPanels;

        bool notContinue = false;
        if(showingGameMode == GAME_MODE.MANIAC){
            showPanels = objRankingManiacPanels;
        }
        else{
            showPanels = objRankingPanels;
        }

        // Every panel of the current mode is hidden, and one is reactivated below.
        foreach (RankingPanel panel in showPanels){
            panel.objPanel.SetActive(false);
        }
        int loopCheck = 0;
        // Keeps advancing the type until an enabled panel matches. For example, from FRIEND with
        // AROUND disabled it skips to TOP. loopCheck stops after 11 passes when no panel is
        // enabled.
        while(!notContinue){
            foreach (RankingPanel panel in showPanels){
                if(panel.rankingType == showingRankingType && panel.enable){
                    // Restores the scroll position from the player's row number. 0 scrolls to the
                    // top instead.
                    if(arrCenterNo[(int)showingGameMode, (int)showingRankingType] == 0){
                        panel.scrollController.SetCenterItemNo = 0;
                        panel.scrollController.ScrollTop();
                    }
                    else{
                        panel.scrollController.SetCenterItemNo = arrCenterNo[(int)showingGameMode, (int)showingRankingType];
                    }
                    
                    
                    textRankingCaption.text = panel.caption;
                    imageBtnChangeRanking.sprite = panel.spriteBtnChange;
                    panel.objPanel.SetActive(true);
                    notContinue = true;
                    break;
                }
            }
            if(!notContinue){
                showingRankingType++;
                if((int)showingRankingType >= rankingTypeNum)
                    showingRankingType = 0;
            }
            loopCheck++;
            if(loopCheck > 10){
                Debug.Log("Loop!");
                break;
            }
        }
    }

    #region ランキングデータ
    IList listRankingAround, listRankingAroundManiac,
                listRankingTop, listRankingTopManiac,
                listFriendRanking, listFriendRankingManiac;
    private IEnumerator ShowRanking(){
        // The endpoint comes from Const.dicApiUrlSub, unlike the literal URLs elsewhere.
        string subUrl = Const.dicApiUrlSub[API_TYPE.GET_RANKING] + "?sid=" + GlobalParam.GetInstance().GetSid();
        WWW www = GlobalParam.GetInstance().AccessPhp(subUrl);

        yield return www;
        //通信失敗
        if (www.error != null){
            yield break;
        }
        
        string[] res_list = GlobalParam.GetInstance().ResListCheck(www);
        //ネットワーク通信失敗時等の処理
        if (int.Parse(res_list[0]) < 0){
            yield break;
        }
        int resCode = int.Parse(res_list[0]);
        if (resCode == 0){
            string res_data = GlobalParam.GetInstance().DecryptAES128(res_list[1]);
            Dictionary<string, object> res = MiniJSON.Json.Deserialize(res_data) as Dictionary<string, object>;
            // remain_time is in seconds and arrives as long. For 200000: days = 2, remainder
            // 27200, hours = 7, minutes = 2000 / 60 = 33, shown with zero padding as "2日 07:33".
            remainTime = (int)(long)res["remain_time"];
            int days = remainTime / (60 * 60 * 24);
            int mod = remainTime % (60 * 60 * 24);
            int hours = mod / (60 * 60);
            int minutes = (mod % (60 * 60)) / 60;
            textRemainTime.text = "残り" + days + "日 " + hours.ToString("D2") + ":" + minutes.ToString("D2");
            listRankingAround = (IList)res["ranking_around"];
            listRankingTop = (IList)res["ranking_top"];
            listFriendRanking = (IList)res["friend_ranking"];
            listRankingAroundManiac = (IList)res["ranking_around_maniac"];
            listRankingTopManiac = (IList)res["ranking_top_maniac"];
            listFriendRankingManiac = (IList)res["friend_ranking_maniac"];

            // SetRanking builds each container's rows and returns the player's row number. The
            // friend flags add heart buttons and choose the normal or maniac countdown component.
            arrCenterNo[(int)GAME_MODE.NORMAL, (int)RANKING_TYPE.FRIEND] = SetRanking(listFriendRanking, friendRankingContent, true);
            arrCenterNo[(int)GAME_MODE.MANIAC, (int)RANKING_TYPE.FRIEND] = SetRanking(listFriendRankingManiac, friendRankingManiacContent, true, true);
            arrCenterNo[(int)GAME_MODE.NORMAL, (int)RANKING_TYPE.AROUND] = SetRanking(listRankingAround, aroundRankingContent);
            arrCenterNo[(int)GAME_MODE.MANIAC, (int)RANKING_TYPE.AROUND] = SetRanking(listRankingAroundManiac, aroundRankingManiacContent);
            arrCenterNo[(int)GAME_MODE.NORMAL, (int)RANKING_TYPE.TOP] = SetRanking(listRankingTop, topRankingContent);
            arrCenterNo[(int)GAME_MODE.MANIAC, (int)RANKING_TYPE.TOP] = SetRanking(listRankingTopManiac, topRankingManiacContent);
            // The top lists always open at their first row, even when the player appears in them.
            arrCenterNo[(int)GAME_MODE.NORMAL, (int)RANKING_TYPE.TOP] = 0;
            arrCenterNo[(int)GAME_MODE.MANIAC, (int)RANKING_TYPE.TOP] = 0;

            // A friend list with one row, or an empty around list, disables that panel. Indexes 0
            // and 1 are assumed to be the friend and around panels.
            if((listFriendRanking).Count == 1){
                objRankingPanels[0].enable = false;
            }
            if((listRankingAround).Count == 0){
                objRankingPanels[1].enable = false;
            }
            if((listFriendRankingManiac).Count == 1){
                objRankingManiacPanels[0].enable = false;
            }
            if((listRankingAroundManiac).Count == 0){
                objRankingManiacPanels[1].enable = false;
            }
            
            // Sets scroll centering for each enabled normal panel. The first enabled one is shown
            // and sets the caption, button sprite and current type.
            int enableCount = 0;
            foreach (RankingPanel panel in objRankingPanels){
                if(panel.enable){
                    enableCount++;
                    int centerNo = arrCenterNo[(int)GAME_MODE.NORMAL, (int)panel.rankingType];
                    if(centerNo == 0){
                        panel.scrollController.SetCenterItemNo = 0;
                        panel.scrollController.ScrollTop();
                    }
                    else{
                        panel.scrollController.SetCenterItemNo = centerNo;
                    }
                    if(enableCount == 1){
                        textRankingCaption.text = panel.caption;
                        imageBtnChangeRanking.sprite = panel.spriteBtnChange;
                        showingRankingType = panel.rankingType;
                        panel.objPanel.SetActive(true);
                    }
                }
            }
            // The ranking-change button appears only when more than one normal panel is enabled,
            // and maniac panels are not counted.
            if(enableCount > 1){
                imageBtnChangeRanking.transform.parent.gameObject.SetActive(true);
            }

            // Maniac panels get their scroll positions set now but stay hidden until
            // ChangeShowGameMode shows them.
            foreach (RankingPanel panel in objRankingManiacPanels){
                if(panel.enable){
                    int centerNo = arrCenterNo[(int)GAME_MODE.MANIAC, (int)panel.rankingType];
                    if(centerNo == 0){
                        panel.scrollController.SetCenterItemNo = 0;
                        panel.scrollController.ScrollTop();
                    }
                    else{
                        panel.scrollController.SetCenterItemNo = centerNo;
                    }
                }
            }
        }
    }
    #endregion
    #region ミッション報酬取得チェック
    private IEnumerator MissionCheck(){
        //sidが取得されていないと異常な動作となる為に２重処理に移行
        GlobalParam.GetInstance().wakeUpOshiraseCheckFlag = true;

        //ミッション報酬確認
        //-- 【リクエスト】ミッション達成確認
        //-- mission_check_mypage.php sid=sessionID
        //リクエストURL
        string subUrl = "mission_check_mypage.php?sid=" + GlobalParam.GetInstance().GetSid();
        WWW www = GlobalParam.GetInstance().AccessPhp(subUrl);
        //送信終了
        yield return www;
        //通信失敗
        if (www.error != null){
            yield break;
        }
        
        string[] res_list = GlobalParam.GetInstance().ResListCheck(www);
        //ネットワーク通信失敗時等の処理
        if (int.Parse(res_list[0]) < 0){
            yield break;
        }
        int resCode = int.Parse(res_list[0]);
        // Code 0 carries one achieved mission. Any other non-negative code means no reward, and
        // only then can the maniac unlock pop-up appear.
        if (resCode == 0){
			//ミッション達成情報取得
			//各パラメータ受取Listに格納
            string res_data = GlobalParam.GetInstance().DecryptAES128(res_list[1]);
            IDictionary ResData = (IDictionary)MiniJSON.Json.Deserialize(res_data);
            // Activated before the GameObject.Find calls below, which can only see its children
            // once they are active.
            MissionAchievementPanelBase.SetActive(true);
            
			Sound.LoadSe("SE14", "14");
            Sound.PlaySe("SE14", -1);

            // mission_type 1 is a cumulative mission and 2 a weekly one. mission_no selects the
            // wording, and mission_achievement supplies the target number.
            if(int.Parse(ResData["mission_type"].ToString()) == 1){
                GameObject.Find("MissionAchievementText1").GetComponent<Text>().text = "トータルミッション達成！";
            }
            else if(int.Parse(ResData["mission_type"].ToString()) == 2){
                GameObject.Find("MissionAchievementText1").GetComponent<Text>().text = "ウィークリーミッション達成！";
            }

            if(int.Parse(ResData["mission_type"].ToString()) == 1){
                if(int.Parse(ResData["mission_no"].ToString()) == 1){
                    GameObject.Find("MissionAchievementText3").GetComponent<Text>().text = "キューブパズルを累計" + ResData["mission_achievement"].ToString() + "回プレイ";
                }
                else if(int.Parse(ResData["mission_no"].ToString()) == 2){
                    GameObject.Find("MissionAchievementText3").GetComponent<Text>().text = "ベジくまを" + ResData["mission_achievement"].ToString() + "体収集";
                }
                else if(int.Parse(ResData["mission_no"].ToString()) == 3){
                    GameObject.Find("MissionAchievementText3").GetComponent<Text>().text = "累計ログイン日数" + ResData["mission_achievement"].ToString() + "日";
                }
                else if(int.Parse(ResData["mission_no"].ToString()) == 4){
                    GameObject.Find("MissionAchievementText3").GetComponent<Text>().text = "ベジくまポット購入回数" + ResData["mission_achievement"].ToString() + "回";
                }
            }
            else if(int.Parse(ResData["mission_type"].ToString()) == 2){
                if(int.Parse(ResData["mission_no"].ToString()) == 1 || int.Parse(ResData["mission_no"].ToString()) == 3){
                    string rank_display = string.Empty;
                    rank_display = rank_display + ResData["mission_achievement"] + "位";
                    if(int.Parse(ResData["last"].ToString()) == 1){
                        rank_display = rank_display + "以下";
                    }
                    else if(int.Parse(ResData["only_one"].ToString()) == 1){
                        rank_display = rank_display + "";
                    }
                    else{
                        rank_display = rank_display + "以内";
                    }
                    
                    // Weekly mission 3 reports the maniac ranking result and 1 the normal one,
                    // both using the rank field.
                    if(int.Parse(ResData["mission_no"].ToString()) == 3){
                        GameObject.Find("MissionAchievementText3").GetComponent<Text>().text = "先週のランキング(マニアック)\n" +
                                                                        "結果　" + ResData["rank"].ToString() + "位";
                    }
                    else{
                        GameObject.Find("MissionAchievementText3").GetComponent<Text>().text = "先週のランキング(ノーマル)\n" +
                                                                        "結果　" + ResData["rank"].ToString() + "位";
                    }
                }
                else if(int.Parse(ResData["mission_no"].ToString()) == 2 || int.Parse(ResData["mission_no"].ToString()) == 4){
                    // Weekly missions 4 and 2 show the maniac and normal high-score thresholds.
                    if(int.Parse(ResData["mission_no"].ToString()) == 4){
                        GameObject.Find("MissionAchievementText3").GetComponent<Text>().text = "先週のマニアックのハイスコアで\n" + ResData["mission_achievement"] + "以上";
                    }
                    else{
                        GameObject.Find("MissionAchievementText3").GetComponent<Text>().text = "先週のノーマルのハイスコアで\n" + ResData["mission_achievement"] + "以上";
                    }
                }
            }
            
            // The reward image comes from a resource folder chosen by reward_type and is named by
            // reward_no. reward_num is shown as the amount.
            if(int.Parse(ResData["reward_type"].ToString()) == (int)RewardParam.ITEM_GIFT){
                GameObject.Find("MissionAchievementImage").GetComponent<Image>().sprite = Resources.Load<Sprite>("Gift/" + ResData["reward_no"].ToString());
            }
            else if(int.Parse(ResData["reward_type"].ToString()) == (int)RewardParam.KUMA){
                GameObject.Find("MissionAchievementImage").GetComponent<Image>().sprite = Resources.Load<Sprite>("Kumalist/" + ResData["reward_no"].ToString());
            }
            GameObject.Find("MissionAchievementText4").GetComponent<Text>().text = ResData["reward_num"].ToString();
            
            //お知らせアイコン表示
            if(!GiftBikkuriImage.activeInHierarchy){
                GiftBikkuriImage.SetActive(true);
                GiftBikkuriImage.GetComponent<Image>().enabled = true;
                GiftBikkuriImage.transform.FindChild("GiftBikkuriText").gameObject.GetComponent<Text>().enabled = true;
            }
        }
        else if(showUnlockManiacPopUp){
            objPopUpUnlockManiac.SetActive(true);
        }
    }
    /// <summary>
    /// Closing the reward panel asks again, so several achieved missions are shown one after
    /// another until the result code is not 0.
    /// </summary>
    public void OtherMissionCheck(){
        MissionAchievementPanelBase.SetActive(false);
        StartCoroutine("MissionCheck");
    }
    #endregion
    #region お知らせ関係
    private IEnumerator GiftCheck(){
		//プレゼント受け取り情報取得
		//-- 【リクエスト】プレゼント確認
		//-- gift_page.php sid=sessionID
		//リクエストURL
        string subUrl = "gift_page.php?sid=" + GlobalParam.GetInstance().GetSid();
        WWW www = GlobalParam.GetInstance().AccessPhp(subUrl);

        yield return www;
		//通信失敗
        if (www.error != null){
            yield break;
        }
        
        string[] res_list = GlobalParam.GetInstance().ResListCheck(www);
		//ネットワーク通信失敗時等の処理
        if (int.Parse(res_list[0]) < 0){
            yield break;
        }
        // Field 2 is the number of gifts waiting. Any positive count shows the badge, and 0 leaves
        // it hidden as GetKumaData set it.
        if(int.Parse(res_list[2]) > 0){
			//取得成功
			//Gift取得可能な件数を取得
			//1件以上であればNewマークを表示
            GiftBikkuriImage.SetActive(true);
            GiftBikkuriImage.GetComponent<Image>().enabled = true;
            GiftBikkuriImage.transform.FindChild("GiftBikkuriText").gameObject.GetComponent<Text>().enabled = true;
        }
    }
    private IEnumerator FriendCheck(){
        //フレンド情報取得
        //-- 【リクエスト】フレンド申請確認
        //-- friend_list.php sid=sessionID&version=xxx&status=1
        //リクエストURL
        string subUrl = "friend_list.php?sid=" + GlobalParam.GetInstance().GetSid() + "&version=" + GlobalParam.GetInstance().GetAppVersion() + "&status=1";
        WWW www = GlobalParam.GetInstance().AccessPhp(subUrl);
        //----------------------------
        //送信終了

        yield return www;
        //通信失敗
        if (www.error != null){
            yield break;
        }
        
        string[] res_list = GlobalParam.GetInstance().ResListCheck(www);
        //ネットワーク通信失敗時等の処理
        if (int.Parse(res_list[0]) < 0){
            yield break;
        }
        //取得成功
        //ListType1に「友達申請」したユーザー数が格納される。
        if(int.Parse(res_list[2]) > 0){
            FriendBikkuriImage.SetActive(true);
            FriendBikkuriImage.GetComponent<Image>().enabled = true;
            FriendBikkuriImage.transform.FindChild("FriendBikkuriText").gameObject.GetComponent<Text>().enabled = true;
        }
    }
    #endregion
    #region ハート送信関係
    public void HeartButtonCheck(int id){
        // Searches only the normal-mode friend list and compares ids as strings. A match fills in
        // the confirmation text and remembers the target for HeartSend.
        foreach (object val in listFriendRanking){
            Dictionary<string, object> dicRow = (Dictionary<string, object>)val;
            long user_id = (long)dicRow["user_id"];
            if(user_id.ToString() == id.ToString()){
                HeartSendCheckBase.SetActive(true);
                HeartSendCheckBase.transform.FindChild("HeartSendCheckPanel").gameObject
                        .transform.FindChild("HeartSendCheckText").gameObject.GetComponent<Text>().text
                        = dicRow["nickname"].ToString() + "さんに\nハートをプレゼントします";
            
                heartSendID = id;
            }
        }
    }
    public void HeartButtonCheckOK(){
        // Sends to heartSendID, which was stored by the last HeartButtonCheck match.
        StartCoroutine("HeartSend");
    }
    /// <summary>
    /// Target user id shared between HeartButtonCheck and HeartSend.
    /// </summary>
    private int heartSendID;
    private IEnumerator HeartSend(){
        //ハート送信
        //-- 【リクエスト】ハート送信
        //-- heart_send.php sid=sessionID&version=xxx&target=xxx
        //リクエストURL
        string subUrl = "heart_send.php?sid=" + GlobalParam.GetInstance().GetSid() + "&version=" + GlobalParam.GetInstance().GetAppVersion() + "&target=" + heartSendID.ToString();
        WWW www = GlobalParam.GetInstance().AccessPhp(subUrl);
        //----------------------------
        //送信終了

        yield return www;
        //通信失敗
        if (www.error != null){
            yield break;
        }
        
        string[] res_list = GlobalParam.GetInstance().ResListCheck(www);
        //ネットワーク通信失敗時等の処理
        if (int.Parse(res_list[0]) < 0){
            yield break;
        }
        // On success the normal and maniac friend rows for the same user are both greyed out and
        // disabled. The normal row's count-down is set from the time limit in the second result
        // field and records the time it was disabled, from which the maniac row's count-down reads.
        if(int.Parse(res_list[0]) == 0){///ハートを贈るに成功した時の処理
            // Rows are found by child name, because SetRanking names each row after its user_id.
            friendRankingContent.FindChild(heartSendID.ToString()).transform.FindChild("HeartButton")
                .transform.FindChild("CheckButtonImage").gameObject.GetComponent<Image>().color = Color.gray;
            friendRankingContent.FindChild(heartSendID.ToString()).transform.FindChild("HeartButton")
                .GetComponent<Button>().interactable = false;
            friendRankingContent.FindChild(heartSendID.ToString()).transform.FindChild("LimitPanel")
                .GetComponent<HeartSendLimitCountDown>().limitTime = float.Parse(res_list[1]);
            friendRankingContent.FindChild(heartSendID.ToString()).transform.FindChild("LimitPanel")
                .gameObject.SetActive(true);
            friendRankingManiacContent.FindChild(heartSendID.ToString()).transform.FindChild("HeartButton")
                .transform.FindChild("CheckButtonImage").gameObject.GetComponent<Image>().color = Color.gray;
            friendRankingManiacContent.FindChild(heartSendID.ToString()).transform.FindChild("HeartButton")
                .GetComponent<Button>().interactable = false;
            friendRankingManiacContent.FindChild(heartSendID.ToString()).transform.FindChild("LimitPanel")
                .gameObject.SetActive(true);
            friendRankingContent.FindChild(heartSendID.ToString()).transform.FindChild("LimitPanel")
                .GetComponent<HeartSendLimitCountDown>().disableFlag = true;
            friendRankingContent.FindChild(heartSendID.ToString()).transform.FindChild("LimitPanel")
                .GetComponent<HeartSendLimitCountDown>().timeDisable = DateTime.Now;
            //ハートを贈る為のPanelを消去
            HeartSendCheckBase.SetActive(false);
        }
        else if(int.Parse(res_list[0]) == 1){///ハートを贈るに失敗した時の処理
            // Result code 1 leads to error 200, and any other positive code leads to error 103.
            GlobalParam.GetInstance().errorCode = 200;
            Application.LoadLevel("Error");
        }
        else{
            GlobalParam.GetInstance().errorCode = 103;
            Application.LoadLevel("Error");
        }
    }
    public void HeartButtonCheckNG(){
        // Cancels the confirmation and leaves heartSendID unchanged.
        HeartSendCheckBase.SetActive(false);
    }
    #endregion

    public void DetailButtonCheck(int id){
        IDictionary ResData = GlobalParam.GetInstance().GetUserData();
        // Tapping the player's own row opens the comment-edit scene instead of a friend scene.
        if(ResData["user_id"].ToString() == id.ToString()){
            //自分の詳細をクリックした時の処理
            //コメント編集画面に遷移
            Application.LoadLevel("MyCommentChange");
            return;
        }
        // The open panel decides which list is searched and where to go: friend rows go to
        // FriendList with jump 3, others to FriendSearch with jump 2. The check follows the order
        // written, so only the first active panel is used.
        if(friendRankingContent.parent.gameObject.activeSelf){
            foreach (object val in listFriendRanking){
                Dictionary<string, object> dicRow = (Dictionary<string, object>)val;
                long user_id = (long)dicRow["user_id"];
                if(user_id.ToString() == id.ToString()){
                    GlobalParam.GetInstance().FriendListJump = 3;
                    GlobalParam.GetInstance().FriendListJumpID = id;
                    Application.LoadLevel("FriendList");
                }
            }
        }
        else if(friendRankingManiacContent.parent.gameObject.activeSelf){
            foreach (object val in listFriendRankingManiac){
                Dictionary<string, object> dicRow = (Dictionary<string, object>)val;
                long user_id = (long)dicRow["user_id"];
                if(user_id.ToString() == id.ToString()){
                    GlobalParam.GetInstance().FriendListJump = 3;
                    GlobalParam.GetInstance().FriendListJumpID = id;
                    Application.LoadLevel("FriendList");
                }
            }
        }
        else if(topRankingContent.parent.gameObject.activeSelf){
            foreach (object val in listRankingTop){
                Dictionary<string, object> dicRow = (Dictionary<string, object>)val;
                long user_id = (long)dicRow["user_id"];
                if(user_id.ToString() == id.ToString()){
                    GlobalParam.GetInstance().FriendListJump = 2;
                    GlobalParam.GetInstance().FriendListJumpID = id;
                    Application.LoadLevel("FriendSearch");
                }
            }
        }
        else if(topRankingManiacContent.parent.gameObject.activeSelf){
            foreach (object val in listRankingTopManiac){
                Dictionary<string, object> dicRow = (Dictionary<string, object>)val;
                long user_id = (long)dicRow["user_id"];
                if(user_id.ToString() == id.ToString()){
                    GlobalParam.GetInstance().FriendListJump = 2;
                    GlobalParam.GetInstance().FriendListJumpID = id;
                    Application.LoadLevel("FriendSearch");
                }
            }
        }
        else if(aroundRankingContent.parent.gameObject.activeSelf){
            foreach (object val in listRankingAround){
                Dictionary<string, object> dicRow = (Dictionary<string, object>)val;
                long user_id = (long)dicRow["user_id"];
                if(user_id.ToString() == id.ToString()){
                    GlobalParam.GetInstance().FriendListJump = 2;
                    GlobalParam.GetInstance().FriendListJumpID = id;
                    Application.LoadLevel("FriendSearch");
                }
            }
        }
        else if(aroundRankingManiacContent.parent.gameObject.activeSelf){
            foreach (object val in listRankingAroundManiac){
                Dictionary<string, object> dicRow = (Dictionary<string, object>)val;
                long user_id = (long)dicRow["user_id"];
                if(user_id.ToString() == id.ToString()){
                    GlobalParam.GetInstance().FriendListJump = 2;
                    GlobalParam.GetInstance().FriendListJumpID = id;
                    Application.LoadLevel("FriendSearch");
                }
            }
        }
    }
    /// <summary>
    /// プレイボタン押下時の処理
    /// </summary>
    public void Play(int gameMode){
        // The mode is passed as an int from the UI button and stored statically for the game scene
        // before Gameplay starts.
        GlobalManager.gameMode = (GAME_MODE)gameMode;
        GlobalParam.GetInstance().Gameplay();
    }
    /// <summary>
    /// フレームごとに呼ばれるメソッド
    /// </summary>
    void Update(){
        // Frames are counted only while the loading icon flag is false and the canvas has not been
        // hidden yet.
        if(!GlobalParam.GetInstance().LoadingIconFlag){
            if(!loadingWaitCanvasDestroyFlag){
                destroyCount++;
            }
        }
        // At 30 counted frames the canvas is hidden and the banner is shown. Setting
        // loadingWaitCanvasDestroyFlag stops the counting, so this happens only once.
        if(destroyCount == 30){
            destroyCount = 0;
            LoadingWaitCanvas.SetActive(false);
            loadingWaitCanvasDestroyFlag = true;
            adBanner.ShowBanner();
        }
        // Runs every frame once a session exists.
        if(sessionOKFlag){
            GlobalParam.GetInstance().HCKNumDisplay();
            GlobalParam.GetInstance().HCKNumDisplayMypage();
        }
    }
    /// <summary>
    /// Builds one row per entry and returns the 1-based position of the entry marked mine, or 0 if
    /// there is none. With the player third in the list it returns 3.
    /// </summary>
    private int SetRanking(IList listRank, Transform container, bool friendRank = false, bool friendManiac = false){
        int centerNo = 0;
        int rowNo = 0;
        foreach (object val in listRank){
            Dictionary<string, object> dicRow = (Dictionary<string, object>)val;
            GameObject obj = Instantiate(objRankingRow);
            obj.transform.SetParent(container, false);
            // The row is named after the user id so that HeartSend can find it later with
            // FindChild.
            obj.name = dicRow["user_id"].ToString();
            MypageRankingRow refer =  obj.GetComponent<MypageRankingRow>();
            refer.textName.text = dicRow["nickname"].ToString();
            refer.textScore.text = dicRow["score"].ToString();
            refer.textRank.text = string.Empty;
            refer.imageLeader.sprite = Resources.Load<Sprite>("KumaList/" + ((long)dicRow["leader"]).ToString());
            // Ranks within the crown array get a crown. Higher ranks hide the crown and show the
            // number instead.
            if((long)dicRow["rank"] <= spriteCrowns.Length){
                refer.imageCrown.sprite = spriteCrowns[((long)dicRow["rank"] - 1)];
            }
            else{
                refer.imageCrown.gameObject.SetActive(false);
                refer.textRank.text = dicRow["rank"].ToString();
            }
            // The leader id is 1-based, so leader 1 reads row 0. Column 9 holds that character's
            // star count.
            int star = int.Parse(CsvKumaList[int.Parse(dicRow["leader"].ToString()) - 1, 9]);
            // Hides stars from index star upward. With five star objects and star = 3, indexes 4
            // and 3 are hidden and 0 to 2 stay visible.
            for(int i = refer.objImageStars.Length - 1; i >= star; i--){
                refer.objImageStars[i].SetActive(false);
            }

            rowNo++;
            // The player's own row is drawn in red and also centers the container's
            // ScrollController. In friend lists it has no heart button or limit panel.
            if((long)dicRow["mine"] == 1){
                centerNo = rowNo;
                container.GetComponent<ScrollController>().SetCenterItemNo = rowNo;
                refer.textName.color = Color.red;
                refer.textRank.color = Color.red;
                refer.textScore.color = Color.red;
                if(friendRank){
                    refer.objBtnHeart.SetActive(false);
                    refer.objPanelLimit.SetActive(false);
                }
            }
            else if(friendRank){
                // A friend already sent a heart today gets a grey, disabled button and a countdown
                // set from heart_send_limit.
                if((long)dicRow["heart_send_today"] == 1){
                    refer.objBtnHeart.transform.FindChild("CheckButtonImage").gameObject.GetComponent<Image>().color = Color.gray;
                    refer.objBtnHeart.GetComponent<Button>().interactable = false;
                    refer.objPanelLimit.GetComponent<HeartSendLimitCountDown>().limitTime = float.Parse(dicRow["heart_send_limit"].ToString());
                    refer.objPanelLimit.SetActive(true);
                }
                // Only one countdown component is enabled per row, the normal one or the maniac
                // one, matching the list being built.
                if(!friendManiac){
                    refer.objPanelLimit.GetComponent<HeartSendLimitCountDown>().enabled = true;
                    refer.objPanelLimit.GetComponent<HeartSendLimitCountDownManiac>().enabled = false;
                }
                else{
                    refer.objPanelLimit.GetComponent<HeartSendLimitCountDown>().enabled = false;
                    refer.objPanelLimit.GetComponent<HeartSendLimitCountDownManiac>().enabled = true;
                }
            }
            // Non-friend lists never show heart controls.
            if(!friendRank){
                refer.objBtnHeart.SetActive(false);
                refer.objPanelLimit.SetActive(false);
            }
            // A comment longer than 15 characters is broken after the 15th. A 20-character comment
            // shows 15, then a newline, then 5.
            if(dicRow["mycomment"].ToString().Length > 15){
                refer.textComment.text = dicRow["mycomment"].ToString().Substring(0, 15) + "\n"
                                        + dicRow["mycomment"].ToString().Substring(15);
            }
            else{
                refer.textComment.text = dicRow["mycomment"].ToString();
            }
            
            obj.SetActive(true);
        }
        return centerNo;
    }
    
    public void ShowGiftBikkuriImage(){
        // Public entry point to show the gift badge. It does nothing when the badge is already
        // active and relies on GetKumaData having found the object.
        if(!GiftBikkuriImage.activeInHierarchy){
            GiftBikkuriImage.SetActive(true);
            GiftBikkuriImage.GetComponent<Image>().enabled = true;
            GiftBikkuriImage.transform.FindChild("GiftBikkuriText").gameObject.GetComponent<Text>().enabled = true;
        }
    }
}
