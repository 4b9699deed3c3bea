/*
 * Runs a friend search screen. On wake it shows the search panel and fetches the player's own
 * invite ID. When the shared GlobalParam jump value is 2, it also searches at once, behind a black
 * cover, for the target held in FriendListJumpID. A successful search decrypts the player detail
 * and swaps to the offer panel. FriendOffer repeats the same request with offer=1 and shows a
 * message chosen by the status in res_list[2]. FriendListJump decides whether failures show a
 * warning in place or leave for the Error scene, and which FriendList view to open.
 */
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.UI;
using MiniJSON;

public class FriendSearchManager : MonoBehaviour
{
	/// <summary>
	/// Its text is the typed input, sent as the JSON "comment" by both the search and the offer
	/// request.
	/// </summary>
	[SerializeField]
	GameObject SearchID;

	[SerializeField]
	GameObject WarningText;

	[SerializeField]
	GameObject FriendSearchPanel;

	[SerializeField]
	GameObject FriendOfferPanel;

	[SerializeField]
	GameObject FriendOfferResultBase;

	[SerializeField]
	GameObject ResultText;

	[SerializeField]
	GameObject MYIDText;

	[SerializeField]
	GameObject FriendDetail;
	/// <summary>
	/// Shown only for the automatic search and hidden 0.8 seconds after a successful result.
	/// </summary>
	[SerializeField]
	GameObject BlackPanel;


	private void Awake()
	{
		FriendSearchPanel.SetActive (true);
		FriendOfferPanel.SetActive (false);
		FriendOfferResultBase.SetActive (false);
		// Started by name, so it runs alongside the automatic search below and neither request
		// waits for the other.
		StartCoroutine ("GetMyID");
		// Value 2 means a target ID is already set in FriendListJumpID, so the search runs with no
		// user input.
		if(GlobalParam.GetInstance().FriendListJump == 2)
		{
			BlackPanel.SetActive(true);
			StartCoroutine ("FriendSearch");
		}
	}

	IEnumerator GetMyID()
	{
		// 引数もたせるならここに追加してください
		string subUrl = "get_invite_id.php?sid=" + GlobalParam.GetInstance().GetSid() + "&version=" + GlobalParam.GetInstance().GetAppVersion();

		// HTTPリクエスト送信
		WWW www = GlobalParam.GetInstance ().AccessPhp (subUrl);

		// レスポンスが返るまで待機する
		yield return www;
		
		// サーバー通信に失敗した場合
		if(www.error != null)
		{
			// A network error ends silently and leaves the ID text unchanged.
			yield break;
		}

		string[] res_list = GlobalParam.GetInstance().ResListCheck(www);
		// Negative codes from ResListCheck stop here with no change to this screen.
		if( int.Parse( res_list[0] ) < 0 )
		{
			yield break;
		}

		int resCode = int.Parse (res_list [0]);
		if (resCode == 0) 
		{
			// The ID is shown as received; unlike search results it is not decrypted.
			MYIDText.GetComponent<Text>().text = res_list[1];
		}
		else 
		{
			// Any positive code leaves for the Error scene with code 102.
			GlobalParam.GetInstance().errorCode = 102;
			Application.LoadLevel("Error");
			yield break;
		}
	}

	public void FriendSearchButton()
	{
		// Empty input does nothing, with no warning shown.
		if( SearchID.GetComponent<Text>().text != string.Empty)
		{
			StartCoroutine ("FriendSearch");
		}
	}

	IEnumerator FriendSearch()
	{
		Text msgText = SearchID.GetComponent<Text>();
		
		// パラメータ設定
		Dictionary<string, string> Postarray = new Dictionary<string, string>();
		// The typed text travels as {"comment": text} in the form field "param", while the target
		// goes in the query string from FriendListJumpID.
		Postarray.Add ("comment", msgText.text);
		string postBody = Json.Serialize(Postarray);
		Dictionary<string, string> Postdata = new Dictionary<string, string>();
		Postdata.Add ("param", postBody);

		// 引数もたせるならここに追加してください
		string subUrl = "friend_search.php?sid=" + GlobalParam.GetInstance().GetSid() + "&version=" + GlobalParam.GetInstance().GetAppVersion() + "&target_id=" + GlobalParam.GetInstance().FriendListJumpID.ToString();
		
		// HTTPリクエスト送信
		WWW www = GlobalParam.GetInstance ().AccessPhp (subUrl, Postdata);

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

		if( int.Parse( res_list[0] ) == 0 )
		{
			// Only the automatic search redirects: status 3, 2 or 1 in res_list[2] opens
			// FriendList with jump value 1, 3 or 4; any other status stays here and retitles the
			// offer panel.
			if (GlobalParam.GetInstance().FriendListJump == 2)
			{
				if(int.Parse (res_list [2]) == 3)
				{
					// 承認待ち
					GlobalParam.GetInstance().FriendListJump = 1;
					Application.LoadLevel("FriendList");
					yield break;
				}
				else if(int.Parse (res_list [2]) == 2)
				{
					// フレンドリスト
					GlobalParam.GetInstance().FriendListJump = 3;
					Application.LoadLevel("FriendList");
					yield break;
				}
				else if(int.Parse (res_list [2]) == 1)
				{
					// フレンド申請中
					GlobalParam.GetInstance().FriendListJump = 4;
					Application.LoadLevel("FriendList");
					yield break;
				}
				else
				{
					FriendOfferPanel.transform.FindChild ("TitleText").gameObject.GetComponent<Text> ().text = "プレイヤーの詳細";
				}
			}

			// Also runs for manual searches, where it hides a panel that was never shown.
			StartCoroutine ("WaitBlackPanelFalse");

			// The decrypted JSON object must hold nickname, mycomment, score and leader_unit_no.
			string res_data = GlobalParam.GetInstance().DecryptAES128(res_list[1]);
			IDictionary ResData = (IDictionary)Json.Deserialize(res_data);
			FriendDetail.transform.FindChild ("NameText").gameObject.GetComponent<Text> ().text = ResData [ "nickname" ].ToString ();

			// Long comments break after the 15th character; a 20 character comment becomes 15
			// characters, a newline, then the last 5, so the second line has no cap.
			if(ResData["mycomment"].ToString().Length > 15)
			{
				FriendDetail.transform.FindChild ("CommentText").gameObject.GetComponent<Text> ().text = ResData ["mycomment"].ToString().Substring(0,15) + "\n" + ResData ["mycomment"].ToString().Substring(15);
			}
			else
			{
				FriendDetail.transform.FindChild ("CommentText").gameObject.GetComponent<Text> ().text = ResData ["mycomment"].ToString();
			}

			FriendDetail.transform.FindChild ("ScoreText").gameObject.GetComponent<Text> ().text = ResData [ "score" ].ToString ();
			// The leader portrait is loaded by unit number from the Resources folder KumaList.
			FriendDetail.transform.FindChild ("LeaderImage").gameObject.GetComponent<Image> ().sprite = Resources.Load<Sprite>("KumaList/" + ResData ["leader_unit_no"].ToString() );

			FriendSearchPanel.SetActive(false);
			FriendOfferPanel.SetActive(true);
		} 
		else if( int.Parse( res_list[0] ) == 1 ) 
		{
			// The automatic search has no form to show a warning on, so codes 1 and 2 go to Error
			// 103 there and only a manual search stays with a message.
			if (GlobalParam.GetInstance().FriendListJump == 2)
			{
				GlobalParam.GetInstance().errorCode = 103;
				Application.LoadLevel("Error");
			}
			else
			{
				WarningText.GetComponent<Text>().text = "ユーザーが見つかりません。";
			}
			yield break;
		} 
		else if( int.Parse( res_list[0] ) == 2 )
		{
			if (GlobalParam.GetInstance().FriendListJump == 2)
			{
				GlobalParam.GetInstance().errorCode = 103;
				Application.LoadLevel("Error");
			}
			else
			{
				WarningText.GetComponent<Text>().text = "他のユーザーを探してください。";
			}
			yield break;
		}
		else
		{
			// Codes above 2 always go to Error 103.
			GlobalParam.GetInstance().errorCode = 103;
			Application.LoadLevel("Error");
			yield break;
		}
	}

	public void FriendOfferButton () 
	{
		StartCoroutine ("FriendOffer");
	}

	IEnumerator FriendOffer()
	{
		// Sends the same body and target as the search, so it offers to whoever was last searched.
		Text msgText = SearchID.GetComponent<Text>();
		
		// パラメータ設定
		Dictionary<string, string> Postarray = new Dictionary<string, string>();
		Postarray.Add ("comment", msgText.text);
		string postBody = Json.Serialize(Postarray);
		Dictionary<string, string> Postdata = new Dictionary<string, string>();
		Postdata.Add ("param", postBody);

		// 引数もたせるならここに追加してください
		string subUrl = "friend_search.php?sid=" + GlobalParam.GetInstance().GetSid() + "&version=" + GlobalParam.GetInstance().GetAppVersion() + "&offer=1" + "&target_id=" + GlobalParam.GetInstance().FriendListJumpID.ToString();
		
		// HTTPリクエスト送信
		WWW www = GlobalParam.GetInstance ().AccessPhp (subUrl, Postdata);
		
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
		
		if( resCode == 0 )
		{
			// The result panel opens for every success; statuses 0 to 5 each set a message, and
			// any other status leaves ResultText as it was.
			FriendOfferResultBase.SetActive(true);

			if (int.Parse (res_list [2]) == 0) {
				ResultText.GetComponent<Text> ().text = "フレンド申請しました。";
			} else if (int.Parse (res_list [2]) == 1) {
				ResultText.GetComponent<Text> ().text = "申請済みです。";
			} else if (int.Parse (res_list [2]) == 2) {
				ResultText.GetComponent<Text> ().text = "あなたの承認待ちです。";
			} else if (int.Parse (res_list [2]) == 3) {
				ResultText.GetComponent<Text> ().text = "フレンドメンバーです。";
			} else if (int.Parse (res_list [2]) == 4) {
				ResultText.GetComponent<Text> ().text = "相手のフレンドが一杯で\n申請できませんでした。";
			} else if (int.Parse (res_list [2]) == 5) {
				ResultText.GetComponent<Text> ().text = "フレンドが一杯です。\n申請できませんでした。";
			}

		} 
		else 
		{
			// Any positive code goes to Error 103.
			GlobalParam.GetInstance().errorCode = 103;
			Application.LoadLevel("Error");
			yield break;
		}
	}

	public void FirstPageButton()
	{
		// Clearing the jump value and ID before Mypage keeps Awake from searching again on the
		// next visit; otherwise reloading this scene resets the panels through Awake.
		if (GlobalParam.GetInstance().FriendListJump == 2) 
		{
			GlobalParam.GetInstance().FriendListJump = 0;
			GlobalParam.GetInstance().FriendListJumpID = 0;
			Application.LoadLevel("Mypage");
		}
		else
		{
			Application.LoadLevel("FriendSearch");
		}
	}

	IEnumerator WaitBlackPanelFalse () 
	{
		yield return new WaitForSeconds(0.8f);
		BlackPanel.SetActive(false);
	}
}
