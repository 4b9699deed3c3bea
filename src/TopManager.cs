/*
 * Runs the title screen. Awake creates the app-end button once per run, picks a random sound and
 * shows the app version. The start button fetches the account and server config and saves it in
 * PlayerPrefs. It then registers with an Android push plugin and waits for the device token before
 * loading Mypage or Resistration.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class TopManager : MonoBehaviour
{
	[SerializeField]
	private GameObject ApplicationEndButton;

	[SerializeField]
	private Text textAppVersion;
	public string[] seFileName;

	private string deviceToken = string.Empty;
	private static AndroidJavaObject m_plugin = null;

	void Awake()
	{
		// The flag in GlobalParam keeps later visits to this scene from creating a second button.
		if(!GlobalParam.GetInstance().ApplicationEndButtonFlag) {
			this.ApplicationEndButton = (GameObject)Instantiate (this.ApplicationEndButton);
			GlobalParam.GetInstance().ApplicationEndButtonFlag = true;
		}
		
		// Random.Range with int bounds excludes the upper bound, so the index stays inside
		// seFileName; the array needs at least one entry.
		int ran = Random.Range(0, seFileName.Length);
		Sound.LoadSe("call", seFileName[ran]);

		// APPバージョン
		textAppVersion.text = "Ver." + GlobalParam.GetInstance().GetAppVersion().Replace('_','.');
	}

	void Start()
	{
		Sound.PlaySe("call");

	}

	/// <summary>
	/// initGCM is given this object's name so the plugin can call back here, and a non-null token
	/// ends the wait loop in GetUserAccount.
	/// </summary>
	public void onGCMReady(string str) { 
		deviceToken = str; 
		PlayerPrefs.SetString("deviceToken", deviceToken);
	}

	public void StartButton()
	{
		StartCoroutine("GetUserAccount");
	}
	
	/********************************************************
	 * ユーザー情報取得
	 *********************/
	private IEnumerator GetUserAccount()
	{
		/* ***** 通信開始 ***** */
		// 1. リクエストURL
		string uuid = GlobalParam.GetInstance().GetUuid();
		string subUrl = "get_user_account_zoo.php?unique_id="+uuid;
		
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
		
		// Without a stored userHash the result is treated as 1, so a device with no local account
		// goes to registration even if the server answered 0.
		int resCode = int.Parse(res_list[0]);
		// ユーザーデータがないのならば登録へ
		if(PlayerPrefs.GetString("userHash") == string.Empty){
			resCode = 1;
		}
		if(resCode == 1 || resCode == 0) {
			// デコード後、辞書型に整形
			System.Collections.IDictionary config = MiniJSON.Json.Deserialize(res_list[1]) as System.Collections.IDictionary;

			PlayerPrefs.SetString("app_version", config["app_version"].ToString());
			PlayerPrefs.SetString("app_url", config["app_url"].ToString());
			// MiniJSON parses whole numbers as long, so the boxed value is unboxed as long before
			// narrowing to int.
			PlayerPrefs.SetInt("ad_debug", (int)((long)config["ad_debug"]));

			if(config["purchase_public_key"] != null) {
				PlayerPrefs.SetString("purchase_public_key", config["purchase_public_key"].ToString());
			}
			if(config["purchase_disable"] != null) {
				PlayerPrefs.SetString("purchase_disable", config["purchase_disable"].ToString());
				int i = 1;
				// Reads up to five coin products in order and stops at the first missing name; for
				// example, if coin1 to coin3 are present, three are saved.
				while(i <= 5) {
					if(config["coin"+i+"name"] == null)
						break;
						
					PlayerPrefs.SetString("coin"+i+"name", config["coin"+i+"name"].ToString());
					PlayerPrefs.SetString("coin"+i+"num", config["coin"+i+"num"].ToString());
					PlayerPrefs.SetString("coin"+i+"product_id", config["coin"+i+"product_id"].ToString());
					PlayerPrefs.SetString("coin"+i+"price", config["coin"+i+"price"].ToString());
					++i;
				}
			}
			
			// GCMの実行
			m_plugin = new AndroidJavaClass("jp.weldelio.GCMAsset.Plugin");
			if ( m_plugin != null ) {
				// Setting the token to null before initGCM makes the loop below wait for a fresh
				// callback, yielding once per frame.
				deviceToken = null;
				m_plugin.CallStatic("initGCM", this.gameObject.name, config["gcm_project_id"]);
				while(deviceToken == null){ 
					yield return null;
				}
			}

			if(resCode == 0) {
				Application.LoadLevel ("Mypage");
			}
			else{
				Application.LoadLevel ("Resistration");
			}
		}
		else {
			// エラー画面へ遷移
			GlobalParam.GetInstance().errorCode = 105;
			Application.LoadLevel("Error");
		}
	}
	
	public void DeleteButton()
	{
	}
}
