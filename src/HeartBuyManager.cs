/*
 * Runs the heart purchase screen: it builds one row per shop item from the server's encrypted
 * list, checks the chosen item against the local heart and kumakan counts, and sends the purchase.
 * Start replaces each of the four inspector panel prefabs with a hidden instance under BackPanel,
 * so the later handlers toggle those instances. ExchangeButton records the chosen shopNo and
 * kumakanPrice and picks a panel; CheckYesButton then runs HeartBuyDB, which on success starts a
 * count refresh and shows the result panel.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

// ハート購入管理クラス
public class HeartBuyManager : MonoBehaviour {

    // インスペクタ管理オブジェクト
    // シーン値を保持などしてもクラスのインスタンスが削除されるとだめであるため、prefabと一時保持させたいオブジェクトを保持させる
    [SerializeField]
    GameObject CheckPanelBase;
    [SerializeField]
    GameObject KumakanShortPanelBase;
    [SerializeField]
    GameObject ResultPanelBase;
    [SerializeField]
    GameObject LimitCheckPanelBase;
    [SerializeField]
    GameObject objShopPanelRow;
    [SerializeField]
    GameObject ContentPanel;

    // 状態保持用
    int kumakanNum;
    int heartNum;
    int kumakanPrice;
    /// <summary>
    /// Buying is refused once the local heart count reaches this value.
    /// </summary>
    int heartBuylimit = 95;
    int shopNo;

    // Json模擬オブジェクト
    System.Collections.IList ShopData;

    /// <summary>
    /// A coroutine: the panels exist at once, but ShopData is filled and the rows appear only after
    /// the shop request returns, so ExchangeButton before then finds ShopData null.
    /// </summary>
    IEnumerator Start () {

        // DOMに不要な削除Windowを転送しておく
        CheckPanelBase = Instantiate (CheckPanelBase);
        CheckPanelBase.transform.SetParent( GameObject.Find("BackPanel").transform , false );
        CheckPanelBase.SetActive (false);

        KumakanShortPanelBase = Instantiate (KumakanShortPanelBase);
        KumakanShortPanelBase.transform.SetParent( GameObject.Find("BackPanel").transform , false );
        KumakanShortPanelBase.SetActive (false);

        ResultPanelBase = Instantiate (ResultPanelBase);
        ResultPanelBase.transform.SetParent( GameObject.Find("BackPanel").transform , false );
        ResultPanelBase.SetActive (false);

        LimitCheckPanelBase = Instantiate (LimitCheckPanelBase);
        LimitCheckPanelBase.transform.SetParent( GameObject.Find("BackPanel").transform , false );
        LimitCheckPanelBase.SetActive (false);

        var subUrl = "get_shop_list.php?" +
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

        string res = GlobalParam.GetInstance ().DecryptAES128 (res_list [1]);

        // The decrypted JSON must be an array of objects with no, heart_num, kumakan_price and
        // bonus_display.
        ShopData = (System.Collections.IList) MiniJSON.Json.Deserialize (res);

        // 購入可能なくま缶列を生成する
        foreach (System.Collections.IDictionary data in ShopData) {
            GameObject go = Instantiate (objShopPanelRow);
            go.transform.SetParent (ContentPanel.transform, false);
            go.name = data ["no"].ToString ();
            go.transform.FindChild ("HeartBuyText").GetComponent<Text> ().text = "×" + data ["heart_num"].ToString ();
            go.transform.FindChild ("KumakanBuyText").GetComponent<Text> ().text = "×" + data ["kumakan_price"].ToString ();
            // A value of 0 hides the bonus; any other is shown as a percentage, so 10 gives
            // ボーナス+10%.
            if (data ["bonus_display"].ToString ().Equals ("0")) {
                go.transform.FindChild ("BonusText").GetComponent<Text> ().text = string.Empty;
            } else {
                go.transform.FindChild ("BonusText").GetComponent<Text> ().text = "ボーナス+" + data ["bonus_display"].ToString () + "%";
            }
            go.SetActive (true);
        }
        // The template row is hidden once cloned; each clone was activated on its own.
        objShopPanelRow.SetActive (false);
    }

    // くま缶を購入して交換したいと思った時のボタン押下処理
    public void ExchangeButton( int no ){

        // 指定Noの情報を読み込み、価格にリストバインドさせる
        foreach (System.Collections.IDictionary data in ShopData) {
            // Compared as strings; if no entry matches, shopNo and kumakanPrice keep their earlier
            // values.
            if( no.ToString() == data["no"].ToString() ){

                shopNo = no;
                kumakanPrice = int.Parse( data["kumakan_price"].ToString() );
                CheckPanelBase.transform.FindChild( "CheckPanel" ).gameObject.transform.FindChild( "Panel" ).transform.FindChild( "CheckPanelText1" ).GetComponent<Text>().text = "ハート×" + data["heart_num"].ToString() + "\nくま缶×" + data["kumakan_price"].ToString();
            }
        }
        // Counts as last stored in PlayerPrefs by a refresh or a play.
        kumakanNum = PlayerPrefs.GetInt ("kumakanNum");
        heartNum = PlayerPrefs.GetInt ("heartNum");

        // ハートが限界値だった場合、警報パネルを表示する
        if (heartNum >= heartBuylimit) {
            LimitCheckPanelBase.SetActive (true);

        // くま缶を持っていればパネルを表示、持っていなければ別アラートを表示する
        } else if (kumakanNum >= kumakanPrice) {
            CheckPanelBase.SetActive (true);
        } else {
            KumakanShortPanelBase.SetActive (true);
        }
    }

    // くま缶購入確認アラート いいえ
    public void CheckNoButton(){
        CheckPanelBase.SetActive (false);
    }

    // くま缶購入確認アラート はい
    public void CheckYesButton(){
        StartCoroutine("HeartBuyDB");
    }

    // くま缶購入処理
    private IEnumerator HeartBuyDB() {
        
        var subUrl = "heart_buy.php?" +
            "sid=" + GlobalParam.GetInstance().GetSid() +
            "&version=" + GlobalParam.GetInstance().GetAppVersion() +
            "&no=" + shopNo;
        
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
        
        // Stores the new heart and kumakan counts from the server; the result panel opens before
        // that refresh finishes.
        GlobalParam.GetInstance().HCKNumDisplayCheckStart();

        ResultPanelBase.SetActive (true);

    }

    // くま缶が足りない場合のアラート　購入しない
    public void KumakanShortNoButton(){
        KumakanShortPanelBase.SetActive (false);
    }

    // くま缶が足りない場合のアラート　購入画面へ遷移
    public void KumakanShortYesButton(){
        KumakanShortPanelBase.SetActive (false);
        // With default arguments this loads KumakanBuy if purchasing is allowed, or shows the
        // disabled canvas.
        GlobalParam.GetInstance().ClickKumakanBuy();
    }

    // 購入完了アラート　完了ボタン
    public void ResultCloseButton(){
        // Also hides the confirmation panel still open behind the result.
        CheckPanelBase.SetActive (false);
        ResultPanelBase.SetActive (false);

    }

    // ハートが限界値に達した場合、警告パネルを閉じる
    public void LimitCheckCloseButton(){
        LimitCheckPanelBase.SetActive (false);
    }

}
