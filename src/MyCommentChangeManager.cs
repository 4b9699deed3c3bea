/*
 * Lets the player see and change their profile comment. On Start, a coroutine fetches the user
 * data from the server, decrypts and stores it, and shows the current comment in the placeholder.
 * The change button starts a second coroutine. It posts the new comment as JSON and then either
 * shows a warning, swaps the controls for the result text, or loads the Error scene. Transport and
 * negative-status failures end either coroutine with no message to the player.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;

public class MyCommentChangeManager : MonoBehaviour
{
    [SerializeField] private GameObject ResultText;
    [SerializeField] private GameObject Placeholder;
    [SerializeField] private GameObject mycomment;
    [SerializeField] private GameObject WarningText;
    [SerializeField] private GameObject DecideButton;
    [SerializeField] private GameObject NotesText;

    private void Start()
    {
        // The result text stays hidden until ResultDisplay shows it after a successful change.
        ResultText.SetActive(false);

        //自分のコメントの取得開始
        StartCoroutine("GetMyComment");
    }

    // 自分のコメントの取得
    private IEnumerator GetMyComment()
    {
        //必要なパラメータをつけて送る
        string subUrl = "get_user_data_zoo.php?sid=" + GlobalParam.GetInstance().GetSid() + "&version=" + GlobalParam.GetInstance().GetAppVersion();
        WWW www = GlobalParam.GetInstance().AccessPhp(subUrl);

        //送ったら待つyield return
        yield return www;

        //エラー判定とリストの取得
        if (www.error != null)
        {
            // On a transport error the coroutine stops and the placeholder keeps its scene text.
            yield break;
        }

        string[] res_list = GlobalParam.GetInstance().ResListCheck(www);

        //Networkエラー判定
        if (int.Parse(res_list[0]) < 0)
        {
            // A negative first field counts as a network error and is dropped without feedback.
            yield break;
        }
        else
        {
            //ステータスの取得
            int resCode = int.Parse(res_list[0]);

            //ステータスごとの処理
            if (resCode == 0)
            {
                //ユーザーデータの取得
                string user_data = GlobalParam.GetInstance().DecryptAES128(res_list[1]);
                GlobalParam.GetInstance().SetUserData(user_data);

                //ユーザーデータのリストの取得
                IDictionary user_data_list = GlobalParam.GetInstance().GetUserData();

                // A comment longer than 15 characters is split with a newline after the fifteenth.
                // For example, a 20-character comment shows as 15 characters, a line break, then
                // the last 5. The remainder is not limited further.
                if (user_data_list["mycomment"].ToString().Length > 15)
                {
                    Placeholder.GetComponent<Text>().text = user_data_list["mycomment"].ToString().Substring(0, 15) + "\n" + user_data_list["mycomment"].ToString().Substring(15);
                }
                else
                {
                    Placeholder.GetComponent<Text>().text = user_data_list["mycomment"].ToString();
                }
            }
            else
            {
                //エラー画面に飛ばす
                GlobalParam.GetInstance().errorCode = 102;
                // A fetch that returns a non-zero status records error code 102 before loading the
                // Error scene.
                Application.LoadLevel("Error");
            }
        }
    }

    public void CommentChangeButton()
    {
        // Only a truly empty input is skipped, so text made of spaces is still sent.
        if (mycomment.GetComponent<Text>().text != string.Empty)
        {
            StartCoroutine("CommentChange");
        }
    }

    private IEnumerator CommentChange()
    {
        Text msgText = mycomment.GetComponent<Text>();

        Dictionary<string, string> Postarray = new Dictionary<string, string>();

        Postarray.Add("comment", msgText.text);

        //パラメータをJsonにする
        var postBody = Json.Serialize(Postarray);

        //データをセットする
        Dictionary<string, string> Postdata = new Dictionary<string, string>();
        // The server receives the JSON object {"comment": text} inside the form field "param".
        Postdata.Add("param", postBody);

        //必要なパラメータをつけて送る
        string subUrl = "name_change_zoo.php?sid=" + GlobalParam.GetInstance().GetSid() + "&version=" + GlobalParam.GetInstance().GetAppVersion()  + "&comment=1";

        WWW www = GlobalParam.GetInstance().AccessPhp(subUrl, Postdata);

        //送ったら待つyield return
        yield return www;

        //エラー判定とリストの取得
        if (www.error != null)
        {
            yield break;
        }

        string[] res_list = GlobalParam.GetInstance().ResListCheck(www);

        //Networkエラー判定
        if (int.Parse(res_list[0]) < 0)
        {
            yield break;
        }
        else
        {
            //ステータスの取得
            int statuscode = int.Parse(res_list[0]);

            //ステータスごとの処理
            if (statuscode == 0)
            {
                //変更成功時の処理
                if (int.Parse(res_list[1]) == 2)
                {
                    // A zero status with a second field of 2 or 3 is a rejection, not a success.
                    // The warning is shown and the controls stay up so the player can edit and
                    // retry.
                    WarningText.GetComponent<Text>().text = "※コメントが長すぎます";
                    yield break;
                }
                else if (int.Parse(res_list[1]) == 3)
                {
                    WarningText.GetComponent<Text>().text = "※不適切な単語・文字が使用されています";
                    yield break;
                }
                // Any other second field value is treated as a successful change.
                ResultDisplay();
            }
            else
            {
                //エラー画面に飛ばす
                GlobalParam.GetInstance().errorCode = 103;
                // A change that returns a non-zero status records code 103, which keeps it apart
                // from the fetch failure's 102.
                Application.LoadLevel("Error");
            }
        }
    }

    public void ResultDisplay()
    {
        // Hiding the button, notes and warning leaves only the result text visible, which stops a
        // second submission.
        DecideButton.SetActive(false);
        NotesText.SetActive(false);
        WarningText.SetActive(false);
        ResultText.SetActive(true);
    }
}
