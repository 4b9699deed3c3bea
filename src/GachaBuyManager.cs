/*
 * Runs the gacha purchase screen. Start loads the player's unit table and the gacha price from the
 * server, notes whether the unit cap is reached, and instantiates hidden confirm, coin-short and
 * cap panels under BackPanel. ExchangeButton compares the price with the coins saved in
 * PlayerPrefs and opens one of these panels. Confirming starts PlayGacha, which deducts the price
 * locally, stores the drawn unit in PlayerPrefs and loads Gacha or Gacha_rare. The price deducted
 * is coinNumCheck, so ExchangeButton must run before a play.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.UI;
using MiniJSON;

public class GachaBuyManager : MonoBehaviour
{
	[SerializeField]
	GameObject CheckPanelBase;
	
	[SerializeField]
	GameObject CoinShortPanelBase;

	[SerializeField]
	GameObject MaxPanelBase;

	/// <summary>
	/// Set from the server in Start; while true, ExchangeButton only opens the cap panel.
	/// </summary>
	bool kumaMaxFlag = false;

	/// <summary>
	/// Rows are indexed by unit number minus one; column 9 equal to "3" picks the rare scene.
	/// </summary>
	private string[,] CsvKumaList;
	
	/// <summary>
	/// coinNumCheck holds the price captured at ExchangeButton and is subtracted after a successful
	/// play.
	/// </summary>
	int coinNum;
	int coinNumCheck;
	int gachaPrice;
	
	IEnumerator Start()
	{
		// 引数もたせるならここに追加してください
		string subUrl = "get_kuma_list.php?sid=" + GlobalParam.GetInstance().GetSid() + "&version=" + GlobalParam.GetInstance().GetAppVersion();
		
		// HTTPリクエスト送信
		WWW www = GlobalParam.GetInstance ().AccessPhp (subUrl);
		
		// レスポンスが返るまで待機する
		yield return www;
		
		// サーバー通信に失敗した場合
		if(www.error != null)
		{
			yield break;
		}
		
		string[] res_list = GlobalParam.GetInstance().ResListCheck(www);
		if( int.Parse( res_list[0] ) < 0 )
		{
			yield break;
		}

		if (res_list [2].ToString () == "1") {
			//くまOver!遷移させない
			kumaMaxFlag = true;
		}

		// The unit list sits at the index MyPageParam.KUMA_LIST, is AES-decrypted, then parsed
		// into the table.
		string res2 = GlobalParam.GetInstance().DecryptAES128(res_list[(int)MyPageParam.KUMA_LIST]);
		IList json2 = null;
		json2 = (IList)Json.Deserialize(res2);
		CsvKumaList = GlobalParam.GetInstance().GetKumaList(json2);

		// The price comes from res_list[5] and is shown on the screen and the confirm panel.
		gachaPrice = int.Parse(res_list[5].ToString());
		GameObject.Find ("GachaPriceText").GetComponent<Text> ().text = "×" + gachaPrice.ToString();

		// The prefab fields are replaced by their scene copies, so later SetActive calls act on
		// the copies.
		CheckPanelBase = Instantiate(CheckPanelBase) as GameObject;
		CheckPanelBase.transform.SetParent(GameObject.Find("BackPanel").transform,false);
		// GameObject.Find sees only active objects, so this must run before the panel is hidden
		// below.
		GameObject.Find ("GachaPriceCheckText").GetComponent<Text> ().text = "×" + gachaPrice.ToString();
		CheckPanelBase.SetActive(false);
		
		CoinShortPanelBase = Instantiate(CoinShortPanelBase) as GameObject;
		CoinShortPanelBase.transform.SetParent(GameObject.Find("BackPanel").transform,false);
		CoinShortPanelBase.SetActive(false);

		MaxPanelBase = Instantiate(MaxPanelBase) as GameObject;
		MaxPanelBase.transform.SetParent(GameObject.Find("BackPanel").transform,false);
		MaxPanelBase.SetActive(false);
	}

	public void ExchangeButton()
	{
		if (kumaMaxFlag == true)
		{
			MaxPanelBase.SetActive(true);
			return;
		}

		// With a price of 300, 250 saved coins open the coin-short panel, while 300 or more open
		// the confirm panel.
		coinNumCheck = gachaPrice;
		coinNum = PlayerPrefs.GetInt("coinNum");

		if (coinNum >= coinNumCheck)
		{
			CheckPanelBase.SetActive(true);
		}
		else
		{
			CoinShortPanelBase.SetActive(true);
		}
	}

	public void CheckNoButton()
	{
		CheckPanelBase.SetActive(false);
	}
	
	public void CheckYesButton()
	{
		StartCoroutine ("PlayGacha");
	}

	IEnumerator GachaBuyDB()
	{
		// 引数もたせるならここに追加してください
		string subUrl = "gacha_buy.php?sid=" + GlobalParam.GetInstance().GetSid() + "&version=" + GlobalParam.GetInstance().GetAppVersion();
		
		// HTTPリクエスト送信
		WWW www = GlobalParam.GetInstance ().AccessPhp (subUrl);
		
		// レスポンスが返るまで待機する
		yield return www;
		
		// サーバー通信に失敗した場合
		if(www.error != null)
		{
			yield break;
		}

		string[] res_list = GlobalParam.GetInstance().ResListCheck(www);
		if( int.Parse( res_list[0] ) < 0 )
		{
			yield break;
		}

		// Coins are deducted in PlayerPrefs only after the server answers with a non-negative
		// code.
		coinNum = PlayerPrefs.GetInt("coinNum");
		PlayerPrefs.SetInt("coinNum",coinNum - coinNumCheck);
		GlobalParam.GetInstance().HCKNumDisplay();

		PlayerPrefs.SetInt("TotalMission4Check", PlayerPrefs.GetInt("TotalMission4Check") + 1);

		string gacha_data = GlobalParam.GetInstance().DecryptAES128(res_list[1]);
		IDictionary GachaData = (IDictionary)Json.Deserialize(gacha_data);
		PlayerPrefs.SetInt("gacha_new",int.Parse(GachaData["new"].ToString()));
		PlayerPrefs.SetInt("gacha_no",int.Parse(GachaData["no"].ToString()));
		PlayerPrefs.SetInt("gacha_level",int.Parse(GachaData["level"].ToString()));

		// A gacha_no of 5 reads row 4 of the table.
		if (CsvKumaList[PlayerPrefs.GetInt ("gacha_no") - 1, 9] == "3") {
			Application.LoadLevel("Gacha_rare");
		} else {
			Application.LoadLevel ("Gacha");
		}
	}

	public void CoinShortNoButton()
	{
		CoinShortPanelBase.SetActive(false);
	}
	
	public void CoinShortYesButton()
	{
		Application.LoadLevel("CoinBuy");
	}

	IEnumerator PlayGacha()
	{
		// 引数もたせるならここに追加してください
		string subUrl = string.Empty;
		string addUrl = string.Empty;

		// このガチャの課金回数
		addUrl += "&no=1";

		// ユニークなキーを渡す
		addUrl = addUrl + "&time=" + (DateTime.Now.Ticks % 1000000);
		
		subUrl = "play_gacha.php?sid=" + GlobalParam.GetInstance().GetSid() + "&version=" + GlobalParam.GetInstance().GetAppVersion() + addUrl;
		
		// HTTPリクエスト送信
		WWW www = GlobalParam.GetInstance ().AccessPhp (subUrl);
		
		// レスポンスが返るまで待機する
		yield return www;
		
		// サーバー通信に失敗した場合
		if(www.error != null)
		{
			yield break;
		}

		string[] res_list = GlobalParam.GetInstance().ResListCheck(www);
		
		if( int.Parse( res_list[0] ) < 0 )
		{
			yield break;
		}
		
		int resCode = int.Parse(res_list[0]);
		// The server's answer takes over from the local checks: code 3 shows the cap panel and
		// code 2 the coin-short panel.
		if(resCode == 3)
		{
			CheckPanelBase.SetActive(false);
			MaxPanelBase.SetActive(true);
			yield break;
		}
		else if(resCode == 2)
		{
			CheckPanelBase.SetActive(false);
			CoinShortPanelBase.SetActive(true);
			yield break;
		}
		else if( resCode == 0 ) 
		{
			// Codes other than 0, 2 and 3 leave the confirm panel open with nothing changed.
			coinNum = PlayerPrefs.GetInt("coinNum");
			PlayerPrefs.SetInt("coinNum",coinNum - coinNumCheck);
			GlobalParam.GetInstance().HCKNumDisplay();
			
			PlayerPrefs.SetInt("TotalMission4Check", PlayerPrefs.GetInt("TotalMission4Check") + 1);

			string gacha_data = GlobalParam.GetInstance().DecryptAES128(res_list[1]);
			IDictionary GachaData = (IDictionary)Json.Deserialize(gacha_data);
			PlayerPrefs.SetInt("gacha_new",int.Parse(GachaData["new"].ToString()));
			PlayerPrefs.SetInt("gacha_no",int.Parse(GachaData["no"].ToString()));
			PlayerPrefs.SetInt("gacha_level",int.Parse(GachaData["level"].ToString()));
			
			// The same table lookup as GachaBuyDB picks the rare scene when column 9 is "3".
			if(CsvKumaList[PlayerPrefs.GetInt("gacha_no") - 1,9] == "3")
			{
				Application.LoadLevel("Gacha_rare");
			} 
			else 
			{
				Application.LoadLevel("Gacha");
			}
		}
	}
}
