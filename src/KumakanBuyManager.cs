/*
 * Drives the paid coin shop screen. Start fills the five rows from PlayerPrefs, instantiates the
 * check, yes/no, OK and result dialogs, and shows a stop notice when purchase_disable is 1. A buy
 * button stores that row's product id and opens the check dialog. Yes raises the mask and hands
 * the purchase to the Purchase component on that mask, which reports back to OnPurchaseFinish.
 * Success reloads user data, stores the new coin total and shows the result dialog; failure shows
 * a message or a retry prompt, and closing reports whether anything was bought.
 */
using UnityEngine;
using System.Collections;
using MiniJSON;
using UnityEngine.UI;
using System.Collections.Generic;

public class KumakanBuyManager : MonoBehaviour {

  // ショップの読込マスク
  GameObject purchaseMaskPanel;

  // 商品別Product ID
  string product_id;

  /// <summary>
  /// Each of the four panel fields starts as a prefab reference and Start replaces it with the
  /// instance it creates under BackPanel, so every later SetActive call acts on that instance.
  /// </summary>
  [SerializeField]
  GameObject CheckPanelBase;

  [SerializeField]
  GameObject YesNoPanelBase;

  [SerializeField]
  GameObject OkPanelBase;

  [SerializeField]
  GameObject ResultPanelBase;

  private int coinNum = 0;

  /// <summary>
  /// Set only after the post-purchase user data reload succeeds, and passed to the Manager object
  /// when the screen closes.
  /// </summary>
  private bool isBuy = false;

  /// <summary>
  /// Relative path; CheckYesButton prefixes the base URL from GlobalParam and appends the full user
  /// hash as sid.
  /// </summary>
  static string url_purchase = "add_coin_sequence.php?sid=";


  void Awake(){
	// Found by name while still active, since GameObject.Find does not return inactive objects;
	// the same object carries the Purchase component used later.
	purchaseMaskPanel = GameObject.Find("PurchaseMaskPanel");
	purchaseMaskPanel.SetActive(false);
  }

  /*
    くま缶購入コンポーネント初期化
  */
  void Start () {
	// Rows 1 to 5 map to the coin1 to coin5 keys; the _1 label shows the count and the _3 label
	// shows the price.
	GameObject.Find("KumakanBuyText1_1").GetComponent<Text>().text = "×"+PlayerPrefs.GetString("coin1num");
	GameObject.Find("KumakanBuyText2_1").GetComponent<Text>().text = "×"+PlayerPrefs.GetString("coin2num");
	GameObject.Find("KumakanBuyText3_1").GetComponent<Text>().text = "×"+PlayerPrefs.GetString("coin3num");
	GameObject.Find("KumakanBuyText4_1").GetComponent<Text>().text = "×"+PlayerPrefs.GetString("coin4num");
	GameObject.Find("KumakanBuyText5_1").GetComponent<Text>().text = "×"+PlayerPrefs.GetString("coin5num");
	GameObject.Find("KumakanBuyText1_3").GetComponent<Text>().text = "￥"+PlayerPrefs.GetString("coin1price");
	GameObject.Find("KumakanBuyText2_3").GetComponent<Text>().text = "￥"+PlayerPrefs.GetString("coin2price");
	GameObject.Find("KumakanBuyText3_3").GetComponent<Text>().text = "￥"+PlayerPrefs.GetString("coin3price");
	GameObject.Find("KumakanBuyText4_3").GetComponent<Text>().text = "￥"+PlayerPrefs.GetString("coin4price");
	GameObject.Find("KumakanBuyText5_3").GetComponent<Text>().text = "￥"+PlayerPrefs.GetString("coin5price");

	CheckPanelBase = GameObject.Instantiate(CheckPanelBase) as GameObject;
	CheckPanelBase.transform.SetParent(GameObject.Find("BackPanel").transform, false);
	CheckPanelBase.SetActive(false);

	ResultPanelBase = GameObject.Instantiate(ResultPanelBase) as GameObject;
	ResultPanelBase.transform.SetParent(GameObject.Find("BackPanel").transform, false);
	ResultPanelBase.SetActive(false);



	YesNoPanelBase = GameObject.Instantiate(YesNoPanelBase) as GameObject;
	YesNoPanelBase.transform.SetParent(GameObject.Find("BackPanel").transform, false);
	YesNoPanelBase.SetActive(false);

	OkPanelBase = GameObject.Instantiate(OkPanelBase) as GameObject;
	OkPanelBase.transform.SetParent(GameObject.Find("BackPanel").transform, false);
	OkPanelBase.SetActive(false);


	// purchase_disableが有効になっている場合はOKダイアログ表示（販売停止を表示）
	if(int.Parse(PlayerPrefs.GetString("purchase_disable"))==1){
	  // Activated before the Find on the next line, because Find only sees active objects.
	  OkPanelBase.SetActive(true);
	  GameObject.Find("OkPanel/Text").GetComponent<Text>().text = "現在、くま缶の販売を停止しております";
	}

  }


  /*
   _type: コインタイプ
   購入開始
  */
  private void purchaseStart(int _type) {
	// _type runs from 1 to 5; the product id is kept in product_id until CheckYesButton sends it.
	product_id = PlayerPrefs.GetString("coin"+_type+"product_id");

	CheckPanelBase.SetActive(true);
	// Same order as in Start: the panel must be active before CheckPanelText can be found.
	GameObject.Find("CheckPanelText").GetComponent<Text>().text = PlayerPrefs.GetString("coin"+_type+"name")+"\n"+"￥"+PlayerPrefs.GetString("coin"+_type+"price");

  }




  /// <summary>
  /// Button numbers are one above the coin type: ExchangeButton2 buys type 1 and ExchangeButton6
  /// buys type 5.
  /// </summary>
  public void ExchangeButton2() {
	purchaseStart(1);
  }
  public void ExchangeButton3() {
	purchaseStart(2);
  }
  public void ExchangeButton4() {
	purchaseStart(3);
  }
  public void ExchangeButton5() {
	purchaseStart(4);
  }
  public void ExchangeButton6() {
	purchaseStart(5);
  }


  /*
    確認ダイアログ、NO
  */
  public void CheckNoButton() {
	CheckPanelBase.SetActive(false);
  }

  /*
    確認ダイアログ、YES
  */
  public void CheckYesButton() {
	CheckPanelBase.SetActive(false);
	// The mask stays up while the store request runs; GetUserData, the OK and No dialog buttons,
	// and the stop path in _CheckPurchase lower it again.
	purchaseMaskPanel.SetActive(true);
	Purchase purchase = purchaseMaskPanel.GetComponent<Purchase>();

	string userHash = PlayerPrefs.GetString("userHash");
	// Only the first 16 characters of the user hash go in as the first key argument, while the
	// full hash becomes the sid in the purchase URL.
	string publicKey = userHash.Substring(0, 16);

	purchase.TestPurchase(OnPurchaseFinish, publicKey
	                      , PlayerPrefs.GetString("purchase_public_key")
						  , GlobalParam.GetInstance().GetBaseUrl()+url_purchase+userHash
						  , product_id);
  }

    /*
    購入チェック
    */
  public void CheckPurchase(){
	StartCoroutine("_CheckPurchase");
  }

  /// <summary>
  /// Waits for GlobalParam's KumakanBuyCheck coroutine to refresh purchase_disable. It then either
  /// continues exactly as a Yes on the check dialog (flag 0) or hides the mask and check panel.
  /// </summary>
  private IEnumerator _CheckPurchase(){

  // 販売停止フラグを取得
  yield return StartCoroutine(GlobalParam.GetInstance().KumakanBuyCheck(false, false));

  if(int.Parse(PlayerPrefs.GetString("purchase_disable"))==0){
	 // 購入の続きを行う
	 CheckYesButton();

  }else{

	 purchaseMaskPanel.SetActive(false);
	 CheckPanelBase.SetActive(false);

	}




  }






  /*
	ユーザデータ取得
	*/
  IEnumerator GetUserData()
  {

	// ユーザーデータを取得する
	string subUrl = "get_user_data_zoo.php?sid="+GlobalParam.GetInstance().GetSid()+"&version="+GlobalParam.GetInstance().GetAppVersion();
	// Runs after a successful purchase; on a network error or a negative result code the coroutine
	// stops before touching any panel.
	WWW www = GlobalParam.GetInstance().AccessPhp(subUrl, null);

	yield return www;

	// エラーの場合は中断
	if(www.error != null){
	  yield break;
	}

	string[] res_list = GlobalParam.GetInstance().ResListCheck(www);

	// 0未満ならエラー
	if(int.Parse(res_list[0]) < 0){
	  yield break;
	}


	int resCode = int.Parse(res_list[0]);

	// The mask is lowered only once a non-negative code has arrived.
	purchaseMaskPanel.SetActive(false);

	if(resCode == 0){

	  string user_data = GlobalParam.GetInstance().DecryptAES128(res_list[1]);

	  GlobalParam.GetInstance().SetUserData(user_data);
	  var UserData = (IDictionary)GlobalParam.GetInstance().GetUserData();

	  // The stored total is paid plus incentive coins; for example, coin 30 and coin_incentive 5
	  // store 35.
	  PlayerPrefs.SetInt("kumakanNum", int.Parse(UserData["coin"].ToString()) + int.Parse(UserData["coin_incentive"].ToString()));

	  if(Application.loadedLevelName != "Main") GlobalParam.GetInstance().HCKNumDisplay();

	  isBuy = true;
	  ResultPanelBase.SetActive(true);

	}else{
	  // Any positive code leaves this screen for the Error scene.
	  Application.LoadLevel("Error");
	}

  }


  /// <summary>
  /// A res_code of 0 starts the user data reload. Otherwise, a negative code or str "2" or "0"
  /// shows the cancel message, and "1" opens the yes/no dialog. "3", "4" and "5" show their own
  /// messages, and any other value shows the generic error text.
  /// </summary>
  private void OnPurchaseFinish(int res_code, string str){
	if (res_code == 0) {

      StartCoroutine("GetUserData");

    } else {

	  if(str == "2" || res_code < 0){
		OkPanelBase.SetActive(true);
		GameObject.Find("OkPanel/Text").GetComponent<Text>().text = "キャンセルされました";
	  }
	  else if(str == "0"){
		OkPanelBase.SetActive(true);
		GameObject.Find("OkPanel/Text").GetComponent<Text>().text = "キャンセルされました";
	  }
	  else if(str == "1"){
		// No text is set here, and the mask stays up behind this dialog.
		YesNoPanelBase.SetActive(true);
	  }
	  else if(str == "3"){
		OkPanelBase.SetActive(true);
		GameObject.Find("OkPanel/Text").GetComponent<Text>().text = "何らかの例外です";
	  }
	  else if(str == "4"){
		OkPanelBase.SetActive(true);
		GameObject.Find("OkPanel/Text").GetComponent<Text>().text = "課金が制限されています";
	  }
	  else if(str == "5"){
		OkPanelBase.SetActive(true);
		GameObject.Find("OkPanel/Text").GetComponent<Text>().text = "親アカウントの許可が必要";
	  }
	  else{
		OkPanelBase.SetActive(true);
		GameObject.Find("OkPanel/Text").GetComponent<Text>().text = "その他のエラーです";
	  }
	  

	}


  }


  /* 確認ダイアログ、OK */
  public void CheckOkButton(){
	// Closes whichever OK message is showing, including the sale-stopped notice from Start, and
	// lowers the mask.
	OkPanelBase.SetActive(false);
	purchaseMaskPanel.SetActive(false);
  }


  /* ＮＯ */
  public void CheckYesNoNoButton(){
	YesNoPanelBase.SetActive(false);
	purchaseMaskPanel.SetActive(false);
  }


  /* cancel時、リトライチェック */
  public void CheckYesNoYesButton(){
	YesNoPanelBase.SetActive(false);
	purchaseMaskPanel.SetActive(true);
	Purchase purchase = purchaseMaskPanel.GetComponent<Purchase>();

	// RetryPurchase reports to the same OnPurchaseFinish, so a retry can end in any of its
	// branches again.
	purchase.RetryPurchase(OnPurchaseFinish);
  }



  /* 購入結果ダイアログ 閉じる */
  public void ResultCloseButton() {
	CheckPanelBase.SetActive(false);
	ResultPanelBase.SetActive(false);

  }



  /* くま缶画面閉じる */
  public void OnClickCloseForAdditive() {

	// isBuy tells the object named Manager whether coins were added during this visit; this screen
	// object is then destroyed.
	GameObject.Find("Manager").SendMessage("OnCloseKumakanBuy", isBuy);

	Destroy(this.gameObject);
  }


}
