/*
 * Shows and toggles the player's settings, each stored in PlayerPrefs as 0 or 1 under a key from
 * Const.dicSettingName. BGM, SE and push are stored as "off" flags, so 0 means ON, while the
 * rotation lock uses 1 for ON. Start fills the labels and asks the server whether to show the
 * inheriting notice image. Each toggle flips the stored value, applies BGM or SE changes through
 * Sound right away, and refreshes its label.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

/*
 * ゲーム設定管理。
 */
public class SettingManager : MonoBehaviour {
	// ステータス
	public Text textBGMButton;
	public Text textSEButton;
	public Text textLockRotationButton;
	public Text textPushButton;

	private GameObject InheritingBikkuriImage;

	// Use this for initialization
	void Start () {
		// ざっくり設定
		textLockRotationButton.text        = PlayerPrefs.GetInt(Const.dicSettingName[SETTING_TYPE.LOCK_CUBE]) == 0 ? "OFF" : "ON";
		// GetInt returns 0 for a missing key, so a fresh install shows BGM, SE and push as ON and
		// the rotation lock as OFF.
		textBGMButton         .text        = PlayerPrefs.GetInt(Const.dicSettingName[SETTING_TYPE.BGM_OFF] ) == 0 ? "ON" : "OFF";
		textSEButton          .text        = PlayerPrefs.GetInt(Const.dicSettingName[SETTING_TYPE.SE_OFF]  ) == 0 ? "ON" : "OFF";
		textPushButton        .text        = PlayerPrefs.GetInt(Const.dicSettingName[SETTING_TYPE.PUSH_OFF]) == 0 ? "ON" : "OFF";

		// データ引き継ぎの表示
		InheritingBikkuriImage = GameObject.Find("InheritingBikkuriImage");
		// GameObject.Find finds only active objects, so the image is looked up before it is
		// hidden; InheritingCheck may show it again later.
		InheritingBikkuriImage.SetActive(false);
		StartCoroutine("InheritingCheck");
	}
	
	// Update is called once per frame
	void Update () {
	}

	// 「端末回転ロックする / しない」
	public void ToggleLockRotation()
	{
		int setting = PlayerPrefs.GetInt(Const.dicSettingName[SETTING_TYPE.LOCK_CUBE]);
		// Flips between 0 and 1; any other stored value becomes 0.
		setting = (setting == 0 ? 1 : 0);
		PlayerPrefs.SetInt(Const.dicSettingName[SETTING_TYPE.LOCK_CUBE], setting);
		textLockRotationButton.text = setting == 0 ? "OFF" : "ON";
	}

	// 「BGMオフにする / する」
	public void ToggleBGM()
	{
		int setting = PlayerPrefs.GetInt(Const.dicSettingName[SETTING_TYPE.BGM_OFF]);
		setting = (setting == 0 ? 1 : 0);
		if(setting == 0) {
			Sound.ToggleActiveBGM(true);
		}
		else {
			Sound.ToggleActiveBGM(false);
		}
		PlayerPrefs.SetInt(Const.dicSettingName[SETTING_TYPE.BGM_OFF], setting);
		textBGMButton.text = setting == 0 ? "ON" : "OFF";
	}

	// 「SEオフにする / する」
	public void ToggleSE()
	{
		int setting = PlayerPrefs.GetInt(Const.dicSettingName[SETTING_TYPE.SE_OFF]);
		setting = (setting == 0 ? 1 : 0);
		if(setting == 0) {
			Sound.SetActiveSE(true);
		}
		else {
			Sound.SetActiveSE(false);
		}
		PlayerPrefs.SetInt(Const.dicSettingName[SETTING_TYPE.SE_OFF], setting);
		textSEButton.text = setting == 0 ? "ON" : "OFF";
	}

	/********************************************************
	 * データ引き継ぎアイコン制御
	 *********************/
	private IEnumerator InheritingCheck()
	{
		/* ***** 通信開始 ***** */
		// 1. リクエストURL
		string subUrl = "inheriting_check.php?sid="+GlobalParam.GetInstance().GetSid()+"&version="+GlobalParam.GetInstance().GetAppVersion();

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
		
		int resCode = int.Parse(res_list[0]);
		if(resCode == 0) {
			// With result code 0, a second field equal to 1 shows the image and explicitly enables
			// its Image and child Text components.
			if(int.Parse(res_list[1]) == 1) {
				InheritingBikkuriImage.SetActive(true);
				InheritingBikkuriImage.GetComponent<Image>().enabled = true;
				InheritingBikkuriImage.transform.FindChild("InheritingBikkuriText").gameObject.GetComponent<Text>().enabled = true;
			}
		}
		else {
			// エラー画面へ遷移
			GlobalParam.GetInstance().errorCode = 102;
			// A positive non-zero code records error 102 and loads the Error scene, while network
			// errors and negative codes simply end the check.
			Application.LoadLevel("Error");
		
		}
	}

	// 「プッシュオフにする / する」
	public void TogglePush()
	{
		int setting = PlayerPrefs.GetInt(Const.dicSettingName[SETTING_TYPE.PUSH_OFF]);
		setting = (setting == 0 ? 1 : 0);
		// Only the preference is stored; nothing else is applied here.
		PlayerPrefs.SetInt(Const.dicSettingName[SETTING_TYPE.PUSH_OFF], setting);
		textPushButton.text = setting == 0 ? "ON" : "OFF";
	}
}
