/*
 * Shows the error screen's message for GlobalParam's errorCode, read once in Start. Codes -100,
 * -1, -4 and -6 show a communication error and -2 an expired session. -5 reveals the version-up
 * button with a new-release notice, -3 fetches maintenance text, and any other code shows an
 * unknown error. Every branch except -5 and -3 prefixes its message with the code.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using MiniJSON;

public class ErrorManager : MonoBehaviour {

	[SerializeField] private GameObject VersionUpButtonObj;

	/// <summary>
	/// Hidden in Awake, before Start runs, so only the -5 branch shows the button.
	/// </summary>
	void Awake(){
		VersionUpButtonObj.SetActive(false);
	}

	// Use this for initialization
	void Start () {
		if ( GlobalParam.GetInstance().errorCode == -100 ) {
			GameObject.Find("ErrorText").GetComponent<Text>().text = "エラーコード："+GlobalParam.GetInstance().errorCode+"\n\n通信エラー";	// 開発用
		} else if ( GlobalParam.GetInstance().errorCode == -1 ) {
			GameObject.Find("ErrorText").GetComponent<Text>().text = "エラーコード："+GlobalParam.GetInstance().errorCode+"\n\n通信エラー";	// 開発用
		} else if ( GlobalParam.GetInstance().errorCode == -2 ) {
			GameObject.Find("ErrorText").GetComponent<Text>().text = "エラーコード："+GlobalParam.GetInstance().errorCode+"\n\nセッションが切れました";
		} else if ( GlobalParam.GetInstance().errorCode == -3 ) {
			StartCoroutine("SetMaintenanceMessage");
		} else if ( GlobalParam.GetInstance().errorCode == -4 ) {
			GameObject.Find("ErrorText").GetComponent<Text>().text = "エラーコード："+GlobalParam.GetInstance().errorCode+"\n\n通信エラー";	// 開発用
		} else if ( GlobalParam.GetInstance().errorCode == -5 ) {
 			VersionUpButtonObj.SetActive(true);
			GameObject.Find("ErrorText").GetComponent<Text>().text = "\n新しいバージョンのアプリが" + "\n" + "リリースされています。";
		} else if ( GlobalParam.GetInstance().errorCode == -6 ) {
			GameObject.Find("ErrorText").GetComponent<Text>().text = "エラーコード："+GlobalParam.GetInstance().errorCode+"\n\n通信エラー";	// 開発用
		} else {
			GameObject.Find("ErrorText").GetComponent<Text>().text = "エラーコード："+GlobalParam.GetInstance().errorCode+"\n\n不明なエラー";
		}
	}
	
	// メンテナンス情報の取得
	IEnumerator SetMaintenanceMessage() {
		string subUrl   = "get_maintenance_status.php"											// 通信先のPHP指定
					+ "?" + "sid=" + GlobalParam.GetInstance().GetSid()
					+ "&" + "version=" + GlobalParam.GetInstance().GetAppVersion();
		
		WWW www = GlobalParam.GetInstance().AccessPhp( subUrl, null );
		yield return www;
		
		// 通信エラー
		if ( www.error != null ) {
			yield break;
		}
		
		// -1:エラー
		// メンテナンス時間： code,メンテナンス時間
		string[] res_list = www.text.Split('\n');
		int resCode = int.Parse( res_list[0] );
		// For -3 Start never set ErrorText, so the lines are added to whatever text it already
		// shows; any other code leaves it unchanged.
		if ( resCode == -3 ) {
			for( int i = 1, length = res_list.Length; i < length; i++ ) {
				GameObject.Find("ErrorText").GetComponent<Text>().text += res_list[i] + "\n";		// 開発用
			}
		} else {
			yield break;
		}
	}

	public void VersionUpButton() {
		Application.OpenURL("https://play.google.com/store/apps/details?id=com.weldelio.kurukuma");
	}
}
