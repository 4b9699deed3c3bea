using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using MiniJSON;

/// <summary>
/// Drives the friend list screen: one row per user of the list FriendListJump names (1 the users
/// asking me, 3 my friends, 4 the users I asked; 0 my friends), and FriendListJumpID's detail when
/// that user is in the list.
/// </summary>
public class FriendManager : MonoBehaviour {
	[SerializeField]
	GameObject FriendListContent;

	[SerializeField]
	GameObject FriendRow;

	[SerializeField]
	GameObject FriendDetail;

	// Use this for initialization
	void Start () {
		FriendDetail.SetActive (false);
		StartCoroutine ("FriendList");
	}
	
	// Update is called once per frame
	void Update () {

	}

	IEnumerator FriendList()
	{
		// マイページから来た場合（0）はフレンドリスト
		int status = GlobalParam.GetInstance().FriendListJump;
		if (status == 0)
		{
			status = 3;
		}

		// 引数もたせるならここに追加してください
		string subUrl = "friend_list.php?sid=" + GlobalParam.GetInstance().GetSid() + "&version=" + GlobalParam.GetInstance().GetAppVersion() + "&status=" + status.ToString();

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

		// res_list[1] holds AES-encrypted JSON: a list of user_id, nickname, mycomment, score and
		// leader.
		string res_data = GlobalParam.GetInstance().DecryptAES128(res_list[1]);
		foreach (IDictionary ResData in (IList)Json.Deserialize(res_data))
		{
			// 行の名前はユーザーID
			GameObject row = Instantiate(FriendRow);
			row.transform.SetParent(FriendListContent.transform, false);
			row.name = ResData["user_id"].ToString();
			row.transform.FindChild ("NameText").gameObject.GetComponent<Text> ().text = ResData [ "nickname" ].ToString ();
			row.transform.FindChild ("CommentText").gameObject.GetComponent<Text> ().text = Comment(ResData ["mycomment"]);

			// 指定されたユーザーの詳細を表示
			if(ResData["user_id"].ToString() == GlobalParam.GetInstance().FriendListJumpID.ToString())
			{
				FriendDetail.transform.FindChild ("NameText").gameObject.GetComponent<Text> ().text = ResData [ "nickname" ].ToString ();
				FriendDetail.transform.FindChild ("CommentText").gameObject.GetComponent<Text> ().text = Comment(ResData ["mycomment"]);
				FriendDetail.transform.FindChild ("ScoreText").gameObject.GetComponent<Text> ().text = ResData [ "score" ].ToString ();
				FriendDetail.transform.FindChild ("LeaderImage").gameObject.GetComponent<Image> ().sprite = Resources.Load<Sprite>("KumaList/" + ResData ["leader"].ToString() );
				FriendDetail.SetActive(true);
			}
		}
	}

	// 15文字を超えるコメントは2行に分ける
	string Comment(object comment)
	{
		string text = comment.ToString();
		return text.Length > 15 ? text.Substring(0, 15) + "\n" + text.Substring(15) : text;
	}
}
