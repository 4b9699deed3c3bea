/*
 * Lets the player change their nickname: on start it fetches the user data from the server and
 * shows the current nickname as the input placeholder, and the decide button posts the new name.
 * The name is wrapped as JSON under "comment" and sent as the "param" form field. A zero result
 * code leads to a second, name-check code: 2 and 3 show warnings, anything else hides the buttons
 * and shows the completion message. Other non-negative result codes set error code 102 for
 * fetching or 103 for changing and load the Error scene.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class NameChangeManager : MonoBehaviour {

	[SerializeField]
	//完了メッセージ
	private GameObject ResultText;
	//プレースフォルダ
	[SerializeField]
	private GameObject Placeholder;
	//自動入力用
	[SerializeField]
	private GameObject username;
	//警告用テキスト
	[SerializeField]
	private GameObject WarningText;
	//決定ボタン
	[SerializeField]
	private GameObject DecideButton;
	//注意事項用
	[SerializeField]
	private GameObject NotesText;
	
	void Start () {
		// The completion message stays hidden until a successful change reaches ResultDisplay.
		ResultText.SetActive(false);
		StartCoroutine("GetName");
	}

	//================================================
	// 現在のユーザー名を取得する
	//================================================
	private IEnumerator GetName() {
		// ユーザーデータ取得
		string subUrl = "get_user_data_zoo.php?sid=" + GlobalParam.GetInstance().GetSid() + "&version=" + GlobalParam.GetInstance().GetAppVersion();
		WWW www = GlobalParam.GetInstance().AccessPhp( subUrl, null );
		yield return www;
		// A network error ends the coroutine silently: the placeholder keeps its scene text and no
		// error scene is loaded.
		if( www.error != null ) {
			yield break;
		}
		string[] res_list = GlobalParam.GetInstance().ResListCheck( www );
		// A negative leading code also ends without any UI change or error scene; only
		// non-negative, non-zero codes go to Error.
		if( int.Parse( res_list[0] ) < 0 ) {
			yield break;
		}
		int resCode = int.Parse( res_list[0] );
		if( resCode == 0 ) {
			// Field 1 holds encrypted user data, which is decrypted and stored globally before the
			// nickname is read back from the stored copy.
			string user_data = GlobalParam.GetInstance().DecryptAES128( res_list[1] );
			GlobalParam.GetInstance().SetUserData( user_data );
			
			IDictionary user_data_list = GlobalParam.GetInstance().GetUserData();
			
			Placeholder.GetComponent<Text>().text = user_data_list["nickname"].ToString();
		} else {
			// エラーコードを保存してエラーページへ遷移
			GlobalParam.GetInstance().errorCode = 102;
			Application.LoadLevel( "Error" );
		}
	}
	//================================================
	// 名前の登録ボタンが押された時
	//================================================
	//名前が入力されたら以下を実行
	public void NameChangeButton() {
		// Only an exactly empty input is skipped; whitespace-only text is still sent to the
		// server.
		if(username.GetComponent<Text>().text != string.Empty){
			StartCoroutine ("NameChange");
		}
	}
	//================================================
	// 名前を変更する
	//================================================
	private IEnumerator NameChange() {
		// ユーザー名送信
		Text msgText = username.GetComponent<Text>();		//ユーザー名
		// Produces a POST field "param" whose value is the JSON text {"comment":"<name>"}.
		Dictionary<string, string> Postarray = new Dictionary<string, string>();
		Postarray.Add("comment",msgText.text);
		string postBody = MiniJSON.Json.Serialize(Postarray);					//ユーザー名
		Dictionary<string, string> Postdata = new Dictionary<string, string>();
		Postdata.Add("param",postBody);											//ユーザー名
		
		string subUrl = "name_change_zoo.php?sid=" + GlobalParam.GetInstance().GetSid() + "&version=" + GlobalParam.GetInstance().GetAppVersion();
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
		if( resCode == 0 ) {
			// With result code 0, field 1 is a name-check code: 2 means too long, 3 means
			// forbidden words or characters, and any other value counts as success.
			int NameResultCode = int.Parse (res_list[1]);
			if(NameResultCode == 2){
				// Warnings leave the decide button active, so the player can edit the name and
				// send again.
				WarningText.GetComponent<Text>().text = "※お名前が長すぎます";
				yield break;
			}
			else if(NameResultCode == 3){
				WarningText.GetComponent<Text>().text = "※不適切な単語・文字が使用されています";
				yield break;
			}
			else{
			ResultDisplay();
			}
		
		} else {
			// エラーコードを保存してエラーページへ遷移
			GlobalParam.GetInstance().errorCode = 103;
			Application.LoadLevel( "Error" );
		}
	}
	//================================================
	// 結果を表示する
	//================================================
	public void ResultDisplay(){
		//ボタン類のオフ
		DecideButton.SetActive(false);
		// Hiding the warning as well clears any earlier rejection message from view.
		NotesText.SetActive(false);
		WarningText.SetActive(false);

		//完了メッセージ表示
		ResultText.SetActive(true);
	}

}
