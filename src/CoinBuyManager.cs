/*
 * Runs the screen where coin packs are bought with kumakan. Start clones four hidden popup panels
 * under BackPanel, then requests the shop list and builds one row per entry from its decrypted
 * JSON. ExchangeButton finds the chosen entry, stores its number and price, fills the confirm text
 * and opens the limit, confirm or shortage panel. The confirm panel's Yes starts HeartBuyDB, which
 * sends the stored number to the purchase script and shows the result panel on success; the other
 * buttons only hide panels.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;

public class CoinBuyManager : MonoBehaviour {

	[SerializeField]
	private GameObject CheckPanelBase;

	[SerializeField]
	private GameObject KumakanShortPanelBase;

	[SerializeField]
	private GameObject ResultPanelBase;

	[SerializeField]
	private GameObject LimitCheckPanelBase;

	[SerializeField]
	private GameObject objShopPanelRow;
	
	[SerializeField]
	private GameObject ContentPanel;
	
	private int kumakanNum;
	private int heartNum;
	private int kumakanPrice;
	private int shopNo;
	/// <summary>
	/// Coin cap checked before anything else: a stored coinNum of 99000000 or more opens the limit
	/// panel even when kumakan would cover the price.
	/// </summary>
	private int heartBuylimit = 99000000;

	private IList ShopData; // ハート購入リスト格納
	
	IEnumerator Start (){
		// Each serialized prefab field is overwritten by its clone, so every later SetActive in
		// this class acts on the scene copy.
		CheckPanelBase = Instantiate(CheckPanelBase) as GameObject;
		CheckPanelBase.transform.SetParent(GameObject.Find("BackPanel").transform, false);
		CheckPanelBase.SetActive(false);
		
		KumakanShortPanelBase = Instantiate(KumakanShortPanelBase) as GameObject;
		KumakanShortPanelBase.transform.SetParent(GameObject.Find("BackPanel").transform, false);
		KumakanShortPanelBase.SetActive(false);
		
		ResultPanelBase = Instantiate(ResultPanelBase) as GameObject;
		ResultPanelBase.transform.SetParent(GameObject.Find("BackPanel").transform, false);
		ResultPanelBase.SetActive(false);

		LimitCheckPanelBase = Instantiate(LimitCheckPanelBase) as GameObject;
		LimitCheckPanelBase.transform.SetParent(GameObject.Find("BackPanel").transform, false);
		LimitCheckPanelBase.SetActive(false);

		string subUrl = "get_shop_list.php" +
					"?sid=" + GlobalParam.GetInstance().GetSid() +
					"&version=" + GlobalParam.GetInstance().GetAppVersion();

		WWW www = GlobalParam.GetInstance().AccessPhp(subUrl, null);
		yield return www;

		if ( www.error != null ) {
			yield break;
		}
		
		// -1:エラー
		string[] res_list = GlobalParam.GetInstance().ResListCheck(www);
		int resCode = int.Parse( res_list[0] );
		if ( resCode < 0 ) {
			yield break;
		}
		
		// The encrypted payload sits at index 2 of the checked response; decrypted, it is a JSON
		// list of dictionaries with no, coin_num, kumakan_price and bonus_display.
		string res = GlobalParam.GetInstance().DecryptAES128(res_list[2]);
		this.ShopData = Json.Deserialize( res ) as IList;

		foreach( IDictionary data in this.ShopData ) {

			GameObject objShopPanelObj = (GameObject)Instantiate( this.objShopPanelRow );

			objShopPanelObj.transform.SetParent(ContentPanel.transform, false);
			
			objShopPanelObj.name = data["no"].ToString();
			
			objShopPanelObj.transform.FindChild("HeartBuyText").GetComponent<Text>().text = "×" + data["coin_num"].ToString();
			objShopPanelObj.transform.FindChild("KumakanBuyText").GetComponent<Text>().text = "×" + data["kumakan_price"].ToString();
			
			// A bonus_display of "0" blanks the label; any other value, say 5, shows ボーナス+5%.
			if (data["bonus_display"].ToString() == "0") {
				objShopPanelObj.transform.FindChild("BonusText").GetComponent<Text>().text = string.Empty;
			} else {
				objShopPanelObj.transform.FindChild("BonusText").GetComponent<Text>().text = "ボーナス+" + data["bonus_display"].ToString() + "%";
			}
			
			objShopPanelObj.SetActive (true);

		}
		
		// Clones were activated one by one above, so hiding the template afterwards leaves them
		// visible; on a failed request the method exits earlier and the template is left as it
		// was.
		this.objShopPanelRow.SetActive (false);

	}
	
	public void ExchangeButton (int no){
		
		foreach ( IDictionary data in this.ShopData ) {
			// Compared as strings, so the int argument matches however MiniJSON typed the number;
			// with no match, shopNo and kumakanPrice keep their earlier values.
			if (no.ToString() == data["no"].ToString()){
				this.shopNo = no;
				this.kumakanPrice = int.Parse(data["kumakan_price"].ToString());
				
				CheckPanelBase.transform.FindChild("CheckPanel").gameObject.transform.FindChild("Panel").transform.FindChild("CheckPanelText").GetComponent<Text>().text
					= "コイン×" + data["coin_num"].ToString() + "\n" + "くま缶×" + data["kumakan_price"].ToString();
			}
		}

		this.kumakanNum = PlayerPrefs.GetInt("kumakanNum");
		this.heartNum = PlayerPrefs.GetInt("coinNum");
		// Example: coins 500, kumakan 40, price 30 opens the confirm panel; with kumakan 20 the
		// shortage panel opens instead.
		if (this.heartNum >= this.heartBuylimit) {
			LimitCheckPanelBase.SetActive(true);
		} else if (this.kumakanNum >= this.kumakanPrice) {
			CheckPanelBase.SetActive(true);
		} else {
			KumakanShortPanelBase.SetActive(true);
		}
		
	}
	
	public void CheckNoButton() {
		CheckPanelBase.SetActive(false);
	}

	public void CheckYesButton() {
		StartCoroutine("HeartBuyDB");
	}

	IEnumerator HeartBuyDB() {
		string subUrl = "coin_buy.php" +
					"?sid=" + GlobalParam.GetInstance().GetSid() +
					"&version=" + GlobalParam.GetInstance().GetAppVersion() +
					"&no=" + this.shopNo;
					
		WWW www = GlobalParam.GetInstance().AccessPhp(subUrl, null);
		yield return www;
		
		// On a transport error or negative code the coroutine just ends, so the confirm panel
		// stays open and no result is shown.
		if ( www.error != null ) {
			yield break;
		}
		
		// -1:エラー
		string[] res_list = GlobalParam.GetInstance().ResListCheck(www);
		int resCode = int.Parse( res_list[0] );
		if ( resCode < 0 ) {
			yield break;
		}
		
		GlobalParam.GetInstance().HCKNumDisplayCheckStart();
		ResultPanelBase.SetActive(true);
	}
	
	public void KumakanShortNoButton(){
		KumakanShortPanelBase.SetActive(false);
	}

	public void KumakanShortYesButton(){
		KumakanShortPanelBase.SetActive(false);
		GlobalParam.GetInstance().ClickKumakanBuy(true, false);
	}

	public void ResultCloseButton() {
		CheckPanelBase.SetActive(false);
		ResultPanelBase.SetActive(false);
	}

	public void LimitCheckCloseButton() {
		LimitCheckPanelBase.SetActive(false);
	}
}
