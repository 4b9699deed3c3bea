/*
 * Gets a transfer ID for the current account: after checking the two password entries, it posts
 * the password encrypted with the user key and shows the code from the decrypted reply. The
 * request carries sid and version and goes through AccessPhp, ResListCheck and DecryptAES128 in
 * that order.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class InheritingIDOutputManager : MonoBehaviour {

    // インスペクタ管理オブジェクト
    // シーン値を保持などしてもクラスのインスタンスが削除されるとだめであるため、prefabと一時保持させたいオブジェクトを保持させる
    [SerializeField]
    GameObject ResultPanel;

    // パスコードを取得するボタンが押下された時の処理
    public void GetPassCodeButton() {
        StartCoroutine("GetPassCode");
    }

    // パスコード取得処理
    private IEnumerator GetPassCode() {

        Text msgText1 = GameObject.Find ("Passcode1").GetComponent<Text> ();
        Text msgText2 = GameObject.Find ("Passcode2").GetComponent<Text> ();

        // Both empty gives this message; one empty fails the match check below.
        if( msgText1.text == string.Empty && msgText2.text == string.Empty ){
            GameObject.Find ("WarningText").GetComponent<Text> ().text = "※パスワードを入力してください";
            yield break;
        }

        // Exact, case-sensitive match.
        if (msgText1.text != msgText2.text) {
            GameObject.Find ("WarningText").GetComponent<Text> ().text = "※パスワードが正しくない、または一致しません。";
            yield break;
        }

        // Only length is tested: abc12 is rejected and abc123 passes.
        if( msgText1.text.Length < 6 ){
            GameObject.Find ("WarningText").GetComponent<Text> ().text = "※半角英数字6文字以上入力してください";
            yield break;
        }

        // POST変数
        Dictionary<string, string> Postarray = new Dictionary<string, string>();
        Postarray.Add( "pass" , msgText1.text );
        string postBody = MiniJSON.Json.Serialize( Postarray );

        // AES暗号化
        string encryptedJsonPost = GlobalParam.GetInstance().EnCryptAES128( postBody , false );

        // POST変数
        Dictionary<string, string> Postdata = new Dictionary<string, string>();
        Postdata.Add( "param" , encryptedJsonPost );

        // データを取得
        var subUrl = "get_passcode_zoo.php?" +
            "sid=" + GlobalParam.GetInstance().GetSid() +
            "&version=" + GlobalParam.GetInstance().GetAppVersion();
        // Non-null Postdata makes this a POST.
        var www = GlobalParam.GetInstance().AccessPhp( subUrl , Postdata );

        yield return www;

        if (www.error != null) {
            yield break;
        }
        
        var res_list = GlobalParam.GetInstance().ResListCheck( www );
        
        // エラー処理
        if (int.Parse (res_list [0]) < 0) {
            // The reply must decrypt with user_key to a JSON object holding code. ResultPanel is
            // activated before the text lookup because GameObject.Find skips inactive objects.
            yield break;
        }

        // AES復号
        string res_data = GlobalParam.GetInstance ().DecryptAES128 (res_list [1]);
        
        // JSONに変換
        System.Collections.IDictionary ResData = (System.Collections.IDictionary)MiniJSON.Json.Deserialize (res_data);
        
        // 成功パネルを表示する
        ResultPanel.SetActive (true);

        // パスコードを取得
        GameObject.Find ("InheritingIDText").GetComponent<Text> ().text = "引き継ぎID：" + ResData ["code"].ToString();
    }
}
