/*
 * Registers a new user: the button posts the entered name as JSON under "param" to the
 * registration endpoint along with the device UUID. Result code 0 carries either a one-character
 * name error code or the user hash; on success it stores starter items and five hearts in
 * PlayerPrefs. Codes 0 and 1 both store the returned hash and load Mypage, while other
 * non-negative codes set error code 104 and load Error.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class ResistrationManager : MonoBehaviour {
		
		//自動入力用
		[SerializeField]
		private GameObject username;
		//警告用テキスト
		[SerializeField]
		private GameObject WarningText;
		
		public void ResistrationButton() {
			// Only an exactly empty name is skipped; whitespace-only text is still sent.
			if (username.GetComponent<Text> ().text != string.Empty) {
				StartCoroutine ("SetRegistration");
			}
		}
		//================================================
		// ユーザー登録
		//================================================
		private IEnumerator SetRegistration() {

				// ユーザー名送信
				Text msgText = username.GetComponent<Text>();		//ユーザー名
				Dictionary<string, string> Postarray = new Dictionary<string, string>();
				Postarray.Add("comment",msgText.text);
				string postBody = MiniJSON.Json.Serialize(Postarray);					//ユーザー名
				Dictionary<string, string> Postdata = new Dictionary<string, string>();
				Postdata.Add("param",postBody);											//ユーザー名

				string uuid = GlobalParam.GetInstance().GetUuid();
				string subUrl = "regist_user_zoo.php?unique_id="+ uuid;


				WWW www = GlobalParam.GetInstance().AccessPhp( subUrl, Postdata );
				yield return www;
		if( www.error != null ) {
			yield break;
		}
		string[] res_list = GlobalParam.GetInstance().ResListCheck( www );
		if( int.Parse( res_list[0] ) < 0 ) {
			yield break;
		}
		int resCode = int.Parse( res_list[0] );
		// Code 1 skips the starter grant and the error check, and only stores field 1 as the hash.
		if( resCode == 0 || resCode == 1 ) {
			if( resCode == 0 ) {
				int NameResultCode = 0;

				//1文字の応答はエラーコードとして扱う
				if ( res_list[1].Length == 1){
					NameResultCode = int.Parse(res_list[1]);

					if(NameResultCode == 2){
						WarningText.GetComponent<Text>().text = "※お名前が長すぎます";
						yield break;
					}
					else if(NameResultCode == 3){
						WarningText.GetComponent<Text>().text = "※不適切な単語・文字が使用されています";
						yield break;
					}
					else{
						WarningText.GetComponent<Text>().text = "※サーバーエラー";
						yield break;
					}




				}
				// アイテム仮配布

				PlayerPrefs.SetInt( "have1", 1 );
				PlayerPrefs.SetInt( "have2", 1 );
				PlayerPrefs.SetInt( "have3", 1 );
				
				PlayerPrefs.SetInt( "level1", 1 );
				PlayerPrefs.SetInt( "level2", 1 );
				PlayerPrefs.SetInt( "level3", 1 );
				
				PlayerPrefs.SetInt( "leader", 1 );
				
				PlayerPrefs.SetInt( "heartNum", 5 );
				
			}
			// For code 0 this runs only after the one-character check has passed, so the stored
			// value is never an error code.
			PlayerPrefs.SetString( "userHash", res_list[ 1 ]);

			Application.LoadLevel( "Mypage" );
		} else {
				GlobalParam.GetInstance().errorCode = 104;
				Application.LoadLevel( "Error" );
		}
	}
		
}
