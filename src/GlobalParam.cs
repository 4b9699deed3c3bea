/*
 * Holds app-wide state and helpers behind one lazily created object that survives scene loads:
 * server requests with a shared loading icon, AES encryption of request bodies, parsing of
 * response lines, and cached heart and coin counts. AccessPhp starts WaitForRequest, which counts
 * open requests in accessingProcess, and Update turns that counter into showing or removing the
 * loading icon prefab loaded by Initialize. Callers pass the finished WWW to ResListCheck, which
 * splits the body into lines and loads the Error scene on a negative first line, then decrypt the
 * second line with DecryptAES128 using the PlayerPrefs key user_key. Heart, coin and kumakan
 * counts live in PlayerPrefs: HCKNumDisplayCheck refreshes them from the server, and
 * HCKNumDisplay, run every frame, adds frame time to heartCount to estimate hearts recovered since
 * then.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Reached through GetInstance, which creates the hosting GameObject, runs Initialize and marks it
/// DontDestroyOnLoad, so coroutines started on it keep running across scene changes.
/// </summary>
public class GlobalParam : MonoBehaviour {

    // シングルトン
    static GlobalParam instance = null;

    // App baseurl
    public readonly string baseUrl = "http://game-server.example/app/";

    // App version
    public readonly string appVersion = "1_0_0";

    // AES IV (サーバーと同じ固定値)
    readonly string aesIv = "GAME_SERVER_IV16";

    // Error code
    public int errorCode = 0;

    // Loading icon
    public static GameObject objLoadingIcon;
    /// <summary>
    /// The spawned loading icon; Update uses whether it is null to decide between creating and
    /// removing it.
    /// </summary>
    GameObject insLoadingIcon;
    /// <summary>
    /// Shown by KumakanBuyCheck when the server reports purchasing disabled; static so it stays
    /// reachable after scene changes.
    /// </summary>
    public static GameObject objCanvasPurchaseDisabled;

    // Prepare Data
    System.Collections.IDictionary UserData;

    // Access Flag
    int accessingProcess = 0;
    /// <summary>
    /// Mirrors whether the loading icon is up; only Update writes it.
    /// </summary>
    public bool LoadingIconFlag = false;
    public bool ApplicationEndButtonFlag = false;
    /// <summary>
    /// While true, a network error in WaitForRequest jumps to the Error scene. Setting it false
    /// suppresses that for the next request to finish, and WaitForRequest then sets it back to true
    /// whatever the outcome.
    /// </summary>
    public bool isJumpAtError = true;

    // GameData
    public static int user_hp;              // ハートの現在保持量
    /// <summary>
    /// Replaced with max_stamina by HCKNumDisplayCheck.
    /// </summary>
    public static int user_hp_max = 5;      // ハートの最大保持量
    /// <summary>
    /// Seconds per heart. HCKNumDisplayCheck replaces it with data_config_stamina_time minutes
    /// times 60. The heart formulas divide by user_hp_1up_time / 60, so it must be at least 60.
    /// </summary>
    public static int user_hp_1up_time = 900;   // ハートが1ついくまでの時間(秒)
    public static int recover_time;         // ハートが回復するまでの残り時間
    /// <summary>
    /// Seconds passed since the last server refresh, from frame time in HCKNumDisplay plus
    /// AddHeartCount; subtracted from the stored recoverTime to estimate recovery. Reset when a
    /// refresh starts and again when it completes.
    /// </summary>
    public float heartCount;                // HCKパネル表示中の経過時間(秒)
    public int FriendListJump;              // ゲームUIでの友達追加ボタン押下時、リスト表示を行うか
    public int FriendListJumpID;            // 友達追加ボタン押下時、リスト表示を行う友達ID
    public bool wakeUpOshiraseCheckFlag;    // アプリ起動時のお知らせ確認ウィンドウフラグ

    /// <summary>
    /// Loads the two shared prefabs from Resources into static fields; GetInstance runs it once on
    /// creation, before Update or KumakanBuyCheck can instantiate them.
    /// </summary>
    public void Initialize(){

        // 移動先のシーンでも参照できるようにオブジェクトを保持する
        objLoadingIcon = Resources.Load ("Common/CanvasConnecting") as GameObject;
        objCanvasPurchaseDisabled = Resources.Load ("Common/CanvasPurchaseDisabled") as GameObject;

    }

    /// <summary>
    /// Overlapping requests share one icon: it appears when the open-request count rises from 0 and
    /// is destroyed half a second after the count falls back to 0 or below.
    /// </summary>
    void Update () {

        // ローディングアイコン表示フラグをもとにローディングアイコンを表示する
        if( insLoadingIcon == null && accessingProcess >= 1 ) {
            insLoadingIcon = Instantiate( objLoadingIcon );
            LoadingIconFlag = true;
        }else if( insLoadingIcon != null && accessingProcess <= 0 ) {
            Destroy( insLoadingIcon , 0.5f );
            LoadingIconFlag = false;
        }

    }

    // UUIDを返す
    public string GetUuid(){
        
        // GetString returns an empty string when the key is absent, so the first call creates and
        // stores a new GUID and every later call returns that same one.
        string uuid = PlayerPrefs.GetString ("uuid");
        if (uuid == string.Empty) {

            // UUID
            uuid = System.Guid.NewGuid().ToString();
            
            // UUIDを保持する
            PlayerPrefs.SetString ("uuid", uuid);

        }
        
        return uuid;
    }

    // SIDを返す
    public string GetSid(){
        
        // Returned as stored, empty when nothing was saved, and placed unchanged in request query
        // strings.
        string sid = PlayerPrefs.GetString ("sid");
        return sid;
    }

    // ベースURLを返す
    public string GetBaseUrl(){
        return baseUrl;
    }

    // アプリバージョンを返す
    public string GetAppVersion(){
        return appVersion;
    }

    // ユーザーデータをセットする
    public void SetUserData( string user_data ){

        // The JSON must have an object at its top level, or the cast throws.
        UserData = ( System.Collections.IDictionary ) MiniJSON.Json.Deserialize( user_data );

    }

    // ユーザーデータを取得する
    public System.Collections.IDictionary GetUserData(  ){
        return UserData;
    }

    // PHPにアクセスする
    public WWW AccessPhp( string subUrl = "" ,  System.Collections.Generic.Dictionary<string, string> post = null ){
        
        // subUrl carries its own query string and is appended to baseUrl without escaping.
        var url = baseUrl + subUrl;
        
        // POST処理
        if( post != null ) {

            // A non-null post dictionary makes this a form POST, one form field per entry.
            WWWForm form = new WWWForm();
            
            foreach( var data in post ){
                form.AddField( data.Key , data.Value );
            }

            WWW www = new WWW( url , form );
            // The returned WWW is the one the coroutine waits on, so callers can yield on it
            // themselves while WaitForRequest tracks the icon counter and the error jump.
            StartCoroutine( WaitForRequest( www ) );
            return www;
        }
        
        // GET処理
        WWW www_tmp = new WWW( url );
        StartCoroutine( WaitForRequest( www_tmp ) );
        return www_tmp;
    }
    
    // プロセスカット処理
    private IEnumerator WaitForRequest( WWW www ){

        // Raised before the wait and lowered after it, so the counter covers exactly the time the
        // request is open.
        accessingProcess++;
        yield return www;
        accessingProcess--;
        
        // エラー判定
        if (www.error != null && isJumpAtError) {
            // -100 marks a transport error, apart from the negative codes a server reply sets
            // through ResListCheck.
            errorCode = -100;
            // The shown callers also yield on this WWW, see the same error and stop, so the scene
            // change is the only reaction.
            Application.LoadLevel("Error");
        } else {
            // Reached on success or when the jump was suppressed; restores the default for the
            // next request.
            isJumpAtError = true;
        }
    }
    
    // AES128暗号化
    public string EnCryptAES128( string text , bool inheriting = false ) {

        // 鍵
        string key = PlayerPrefs.GetString( "user_key" );
        if( inheriting ){
            // InheritingIDInputManager passes true, so its login body is encrypted with this fixed
            // key instead of user_key.
            key = "INHERITING_AES_KEY_PLACEHOLDER__";
        }
    
        var r = new System.Security.Cryptography.RijndaelManaged();
    
        r.BlockSize = 128;
        r.KeySize = 256;
        r.Padding = System.Security.Cryptography.PaddingMode.PKCS7;
        r.Mode = System.Security.Cryptography.CipherMode.CBC;
        // The key length is the UTF-8 byte count of the string and must be 16, 24 or 32 bytes, or
        // the assignment throws; the IV string must encode to 16 bytes to match the 128-bit block.
        r.Key = System.Text.Encoding.UTF8.GetBytes( key );
        r.IV = System.Text.Encoding.UTF8.GetBytes( aesIv );
        
        var encrypt = r.CreateEncryptor();
        var ms = new System.IO.MemoryStream();
        var cs = new System.Security.Cryptography.CryptoStream(
            ms, 
            encrypt,
            System.Security.Cryptography.CryptoStreamMode.Write);
    
        var buf = System.Text.Encoding.UTF8.GetBytes( text );
        cs.Write(buf , 0 , buf.Length );
        // Writes the final block with PKCS7 padding. Example: 20 input bytes become 32 ciphertext
        // bytes, 44 Base64 characters.
        cs.FlushFinalBlock();
    
        var outputBuf = ms.ToArray();
    
        return System.Convert.ToBase64String( outputBuf );
    }
    
    // AES128復号化
    public string DecryptAES128( string cryptText ) {
        // Always uses user_key; there is no inheriting option when decrypting.
        var key = PlayerPrefs.GetString( "user_key" );
        
        var r = new System.Security.Cryptography.RijndaelManaged();
        r.BlockSize = 128;
        r.KeySize = 256;
        r.Padding = System.Security.Cryptography.PaddingMode.PKCS7;
        r.Mode = System.Security.Cryptography.CipherMode.CBC;
        r.Key = System.Text.Encoding.UTF8.GetBytes( key );
        r.IV = System.Text.Encoding.UTF8.GetBytes( aesIv );

    
        var decrypt = r.CreateDecryptor();
    
        var cryptBuff = System.Convert.FromBase64String( cryptText );
        // Under PKCS7 the plaintext is shorter than the ciphertext, so a buffer of the ciphertext
        // length holds it inside this fixed-size stream.
        var buf = new byte[cryptBuff.Length];
        var ms = new System.IO.MemoryStream( cryptBuff );
        var cs = new System.Security.Cryptography.CryptoStream(
            ms , 
            decrypt , 
            System.Security.Cryptography.CryptoStreamMode.Read);
    
        var plain = new System.IO.MemoryStream( buf );
        // Reading through the CryptoStream removes the padding; a wrong key or altered input
        // usually fails the padding check and throws CryptographicException.
        cs.CopyTo( plain );
        
        // Position counts the bytes written, so only the decrypted prefix is decoded. Example: 32
        // ciphertext bytes that decrypt to 20 leave Position at 20.
        return System.Text.Encoding.UTF8.GetString( buf, 0, (int)plain.Position );
    }
    
    // WWWから取得したデータから進行を管理する情報のみ取り出し
    public string [] ResListCheck( WWW www ){

        // 進行管理IDを分割して格納する
        // 0:resCode ( 0 ≧ xx ) : エラーコード 前処理に戻す
        // 0:resCode ( 0 = xx ) : 正常
        // 1:本編データ
        string[] res_list = (www.text).Split(new char[] { "\n"[0] });

        // エラー判定
        if (int.Parse(res_list[0]) < 0) {
            // A negative first line is kept as the server's error code; a first line that is not
            // an integer makes int.Parse throw instead.
            errorCode = int.Parse(res_list[0]);
            Application.LoadLevel("Error");
        }

        // Returned even for error replies, so callers check element 0 again and stop. Splitting is
        // on newline only; element 1, when present, is the payload.
        return res_list;
    }
    
    // シングルトンを取得する
    public static GlobalParam GetInstance() {
        
        // The first call builds the object; every later call returns it.
        if (instance == null) {
            GameObject obj = new GameObject("GlobalParam");
            instance = obj.AddComponent<GlobalParam>();
            instance.Initialize();
            
            // シーン跨ぎ対応
            DontDestroyOnLoad(obj);
        }
        
        return instance;
    }
    
    // マイページ用 ハート回復時間表示
    public void HCKNumDisplayMypage(){

        if (PlayerPrefs.GetInt("heartNum") < user_hp_max) {
            // Seconds until the next heart: the stored recoverTime, which the formulas treat as
            // time until all hearts are full, minus time since the refresh. Minutes wrap by
            // minutes per heart. Example: recoverTime 2000, heartCount 100, 900 s per heart gives
            // time 1900, min 31 % 15 = 1, sec 40, shown 01:40.
            int time = PlayerPrefs.GetInt("recoverTime") - (int)heartCount;
            int min = time / 60;
            int sec = time % 60;
            min %= user_hp_1up_time / 60;
            // At zero or below the text and image keep their last values.
            if (time > 0) {                
                GameObject.Find("RecoverTimeText").GetComponent<UnityEngine.UI.Text>().text = min.ToString("D2") + ":" + sec.ToString("D2");
                GameObject.Find("RecoverTimeImage").GetComponent<UnityEngine.UI.Image>().color = new Color(0.9647059f, 0.654902f, 1f, 1f);
            }
        } else {
            // At full hearts the timer text is cleared and its image hidden.
            GameObject.Find("RecoverTimeText").GetComponent<UnityEngine.UI.Text>().text = string.Empty;
            GameObject.Find("RecoverTimeImage").GetComponent<UnityEngine.UI.Image>().color = Color.clear; 
        }

    }

    // HCKパネル用 ハート・くま缶表示
    public void HCKNumDisplay(){

        // HCKPanelManager calls this every frame, so heartCount grows with real time between
        // refreshes.
        heartCount += Time.deltaTime;

        if (PlayerPrefs.GetInt("heartNum") < user_hp_max) {
            // Whole hearts recovered out of the full recovery time. Example: 5 hearts of 900 s,
            // recoverTime 2000, heartCount 100: 4500 - 2000 + 100 = 2600, / 60 = 43, / 15 = 2
            // hearts; each division rounds down.
            int heartNum = (user_hp_1up_time * user_hp_max - PlayerPrefs.GetInt("recoverTime") + (int)heartCount) / 60 / (user_hp_1up_time / 60);
            // Capped at the maximum; once stored at the maximum, the outer check stops further
            // updates.
            if (heartNum >= user_hp_max) {
                PlayerPrefs.SetInt("heartNum", user_hp_max);
            } else {
                PlayerPrefs.SetInt("heartNum", heartNum);
            }
        }

        // Looked up by name every frame; each named text object must exist in the scene or this
        // throws.
        GameObject.Find("HeartNumText").GetComponent<UnityEngine.UI.Text>().text = PlayerPrefs.GetInt("heartNum").ToString();
        GameObject.Find("CoinNumText").GetComponent<UnityEngine.UI.Text>().text = PlayerPrefs.GetInt("coinNum").ToString();
        GameObject.Find("KumakanNumText").GetComponent<UnityEngine.UI.Text>().text = PlayerPrefs.GetInt("kumakanNum").ToString();

    }

    // HCKパネルHCKNum表示処理開始(別コルーチンをれ抜きで処理させたいので、StartCoroutineで処理を行う)
    public void HCKNumDisplayCheckStart(){
        // Elapsed time counts from the start of the refresh; HCKNumDisplayCheck resets it again
        // once data arrives.
        heartCount = 0;
        StartCoroutine("HCKNumDisplayCheck");
    }

    // HCKパネル コース情報取得処理
    private IEnumerator HCKNumDisplayCheck() {
        
        var subUrl = "get_user_data_status_zoo.php?" +
            "sid=" + GlobalParam.GetInstance().GetSid() + 
            "&version=" + GlobalParam.GetInstance().GetAppVersion();

        var www = GlobalParam.GetInstance().AccessPhp( subUrl , null );
        
        yield return www;
        
        // Both kinds of failure were already handled by WaitForRequest or ResListCheck, so the
        // coroutine only stops.
        if (www.error != null) {
            yield break;
        }
        
        var res_list = GlobalParam.GetInstance().ResListCheck( www );
        
        // エラー処理
        if (int.Parse (res_list [0]) < 0) {
            yield break;
        }
        
        // JSONデータに変換する
        var json_data = GlobalParam.GetInstance().DecryptAES128( res_list [1] );
        // The payload must be a JSON object holding every key read below; a missing key yields
        // null and ToString throws.
        System.Collections.IDictionary jsonData = (System.Collections.IDictionary)MiniJSON.Json.Deserialize (json_data);

        PlayerPrefs.SetInt( "heartNum" , int.Parse(jsonData ["stamina"].ToString()) );
        PlayerPrefs.SetInt( "recoverTime" , int.Parse(jsonData ["result_stamina_time"].ToString()) );
        PlayerPrefs.SetInt( "coinNum" , int.Parse(jsonData ["gold"].ToString())  );
        // The kumakan count is coin plus coin_incentive.
        PlayerPrefs.SetInt( "kumakanNum" , int.Parse(jsonData ["coin"].ToString()) + int.Parse (jsonData ["coin_incentive"].ToString()) );
        
        user_hp_max = int.Parse(jsonData ["max_stamina"].ToString());
        // The server gives minutes per heart; stored as seconds, so 15 becomes 900.
        user_hp_1up_time = 60 * int.Parse(jsonData ["data_config_stamina_time"].ToString());

        // Restarts the elapsed count from the recoverTime just stored.
        heartCount = 0;

    }

    /// <summary>
    /// Reads a Resources text asset into a rows by columns grid, the column count taken from the
    /// first line; every comma splits a field. A row with more fields than the first throws,
    /// shorter rows leave nulls, and a trailing newline adds a last row holding one empty string.
    /// </summary>
    public string[,] readCsv(string fileName)
    {

        TextAsset csv = Resources.Load(fileName, typeof(TextAsset)) as TextAsset;

        // Normalizing CRLF first keeps a trailing \r out of each row's last field.
        string[] lines = csv.text.Replace("\r\n", "\n").Split('\n');

        ArrayList list = new ArrayList(lines);

        int row = list.Count;

        string str1 = list[0].ToString();
        string[] split = str1.Split(",".ToCharArray());

        int col = split.Length;

        string[,] output = new string[row, col];

        int i = 0;

        foreach (string line in list)
        {
            int j = 0;
            string[] work = line.Split(',');

            foreach (string w in work)
            {
                output[i, j] = w;
                j++;
            }
            i++;
        }

        return output;
    }

    // くまリストを多次元リストに格納して返す
    public string[,] GetKumaList( System.Collections.IList KumaList ) {

        string [,] JsonArrayData;

        int listNum = KumaList.Count;

        JsonArrayData = new string[listNum , 11];

        int count = 0;

        // Each element must be a dictionary with every key read below, or the cast or ToString
        // throws.
        foreach (System.Collections.IDictionary data in KumaList)
        {

            JsonArrayData[count,0] = data["name"].ToString();
            JsonArrayData[count,1] = data["min_level"].ToString();
            JsonArrayData[count,2] = data["max_level"].ToString();
            JsonArrayData[count,3] = data["min_score"].ToString();
            JsonArrayData[count,4] = data["max_score"].ToString();
            JsonArrayData[count,5] = data["min_coin"].ToString();
            JsonArrayData[count,6] = data["max_coin"].ToString();
            JsonArrayData[count,7] = data["explanation"].ToString();
            JsonArrayData[count,9] = data["rarity"].ToString();
            JsonArrayData[count,10] = data["skill_explanation"].ToString();

            count++;
        }

        return JsonArrayData;
    }

    /// <summary>
    /// Copies the entry references into a typed list; the dictionaries themselves are shared, so a
    /// change to one shows through both.
    /// </summary>
    public System.Collections.Generic.List<System.Collections.IDictionary> GetKumaListAtDicionary( System.Collections.IList KumaList ) {

        System.Collections.Generic.List<System.Collections.IDictionary> list = new System.Collections.Generic.List<System.Collections.IDictionary>();
        
        foreach (System.Collections.IDictionary data in KumaList)
        {
            list.Add(data);
        }

        return list;
    }

    // プレイ  回数制限は、DB登録前ユーザー削除や不正プレイがあった時、そのリザルトでエラーとなる可能性を考慮する
    public void Gameplay() {
        StartCoroutine("GameplayCheck");
    }

    // プレイ  回数制限は、DB登録前ユーザー削除や不正プレイがあった時、そのリザルトでエラーとなる可能性を考慮する
    private IEnumerator GameplayCheck() {
        
        var subUrl = "game_play.php?" +
            "sid=" + GlobalParam.GetInstance().GetSid() +
            "&version=" + GlobalParam.GetInstance().GetAppVersion();
        
        var www = GlobalParam.GetInstance().AccessPhp( subUrl , null );
        
        yield return www;
        
        if (www.error != null) {
            yield break;
        }
        
        var res_list = GlobalParam.GetInstance().ResListCheck( www );
        
        // エラー処理
        if (int.Parse (res_list [0]) < 0) {
            yield break;
        }

        // OKの場合は、ハートを減らしゲームに遷移
        if( res_list [0] == "0" ){
            // Code 0 lowers the local heart count at once, before any refresh, then loads Main.
            PlayerPrefs.SetInt( "heartNum" , PlayerPrefs.GetInt( "heartNum" ) - 1 );
            Application.LoadLevel("Main");

        // ハートがない場合は、ハート購入画面に遷移
        }else if( res_list [0] == "1" ){
            // Any other non-negative code leaves the current scene in place.
            Application.LoadLevel("HeartBuy");
        }
        
    }

    // くま缶を購入する場合のくま缶パネルを表示をするかの判定
    public void ClickKumakanBuy( bool jump = true , bool additive = false ){
        // Started on this object, so the check keeps running if the calling scene unloads.
        StartCoroutine( KumakanBuyCheck( jump, additive ) );
    }

    // くま缶を購入する場合のくま缶パネルを表示をするかの判定
    public IEnumerator KumakanBuyCheck( bool jump = true , bool additive = false ) {

        // The tick count makes each request URL differ.
        var subUrl = "check_purchase.php?" +
            "sid=" + GlobalParam.GetInstance().GetSid() +
            "&time=" + System.DateTime.Now.Ticks;

        var www = GlobalParam.GetInstance().AccessPhp( subUrl , null );
        yield return www;
        
        if (www.error != null) {
            yield break;
        }
        
        var res_list = GlobalParam.GetInstance().ResListCheck( www );

        var resCode = int.Parse(res_list [0]);
        
        // セッションドロップ判定
        if (resCode < 0) {
            yield break;
        }
        
        // 課金不可判定
        var purchaseDisabled = int.Parse( res_list [1] );
        // Saved as text; only 0 lets the purchase screen open below.
        PlayerPrefs.SetString( "purchase_disable" , purchaseDisabled.ToString() );
        if (purchaseDisabled == 0) {
            // jump replaces the current scene; with jump false and additive true the screen is
            // layered onto it; with both false nothing opens.
            if (jump) {
                Application.LoadLevel ("KumakanBuy");
            } else if (additive) {
                Application.LoadLevelAdditive ("AdditiveKumakanBuy");
            }
        } else {
            // Any non-zero value shows the purchase-disabled canvas instead.
            Instantiate (objCanvasPurchaseDisabled);
        }
    }

    // ハート消化を行った時間　＊　ハート消化を行った時間があり回復時間を更新する
    public void AddHeartCount(float _reduceSec){
        // Counts as extra recovery time in both HCKNumDisplay and HCKNumDisplayMypage.
        heartCount += _reduceSec;
    }

}
