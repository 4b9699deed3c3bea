/*
 * Logs in with a transfer ID and password: both inputs are serialized as JSON, encrypted with the
 * fixed inheriting key, and posted with a newly made unique ID in the URL. On code 0 it saves the
 * returned user hash and UUID to PlayerPrefs and shows ResultPanel; on code 2 it shows a warning.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class InheritingIDInputManager : MonoBehaviour {

    // インスペクタ管理オブジェクト
    // シーン値を保持などしてもクラスのインスタンスが削除されるとだめであるため、prefabと一時保持させたいオブジェクトを保持させる
    [SerializeField]
    GameObject ResultPanel;

    // ID入力時のログイン処理
    public void InheritingButton() {
        StartCoroutine("Inheriting");
    }

    // ログインページでの入力より、認証を行い、ユーザーハッシュとUUIDを取得
    private IEnumerator Inheriting() {

        Text msgText1 = GameObject.Find ("IDcode").GetComponent<Text> ();
        Text msgText2 = GameObject.Find ("Passcode").GetComponent<Text> ();

        // Stops only when both fields are empty; one empty field still sends the request.
        if( msgText1.text == string.Empty && msgText2.text == string.Empty ){
            GameObject.Find ("WarningText").GetComponent<Text> ().text = "※ID、パスワードを入力してください";
            yield break;
        }

        // POST変数
        Dictionary<string, string> Postarray = new Dictionary<string, string>();
        Postarray.Add( "pass" , msgText2.text );
        Postarray.Add( "code" , msgText1.text );
        // Gives a JSON object with pass and code.
        string postBody = MiniJSON.Json.Serialize( Postarray );

        // AES暗号化
        string encryptedJsonPost = GlobalParam.GetInstance().EnCryptAES128( postBody , true );

        // POST変数
        Dictionary<string, string> Postdata = new Dictionary<string, string>();
        // Only the encrypted text is sent, as the single field param, so AccessPhp makes a POST.
        Postdata.Add( "param" , encryptedJsonPost );

        // ユーザハッシュ再発行用に毎回UUIDを新しく作成する
        System.Guid guid = System.Guid.NewGuid();
        // Sent in the query string only; on success the stored uuid becomes the server's value,
        // not this one.
        string uuid = guid.ToString();

        // データを取得
        var subUrl = "user_login_zoo.php?unique_id=" + uuid;
        var www = GlobalParam.GetInstance().AccessPhp( subUrl , Postdata );
        yield return www;
        
        if (www.error != null) {
            yield break;
        }
        
        var res_list = GlobalParam.GetInstance().ResListCheck( www );
        
        // エラー処理
        if (int.Parse (res_list [0]) < 0) {
            yield break;
        }

        // ログイン状態で分岐させる
        // 0 : ログイン成功
        // 2 : ID間違い
        int resCode = int.Parse (res_list [0]);

        // ログイン成功
        if (resCode == 0) {
            // ユーザーハッシュを格納
            PlayerPrefs.SetString ("userHash", res_list [1]);

            // UUIDを格納
            PlayerPrefs.SetString ("uuid", res_list [2]);

            // 成功パネルを表示する
            ResultPanel.SetActive (true);


        // ID間違い
        } else if (resCode == 2) {
           // Any other non-negative code changes nothing on screen.
           GameObject.Find ("WarningText").GetComponent<Text> ().text = "※IDまたはパスワードが違います。\n再入力してください。";
        }

    }
}
