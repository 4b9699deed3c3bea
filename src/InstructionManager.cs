/*
 * Shows a five-page how-to-play guide that the player turns with page buttons or horizontal
 * swipes. Each page sets the title, the body text and a sprite loaded from Resources as Help/help
 * plus the page number. The back button is hidden on page 1 and the next button on page 5. On
 * close, a flag fetched from the server at start picks the route. When the flag is 0, the guide is
 * first reported as finished and then Mypage opens; any other value goes straight to Setting.
 */
using UnityEngine;
using UnityEngine.UI;

public class InstructionManager : MonoBehaviour {
	private int nowPage;
	private GameObject PageNextButtonObject;
	private GameObject PageBackButtonObject;
	/// <summary>
	/// Filled from the second response field of the check request. It stays 0 until that response
	/// arrives, and also if the request fails, so a close press in that state takes the
	/// finish-and-Mypage path.
	/// </summary>
	private int instructionFlag;
	private float[] touchStartPos = new float[2];
	/// <summary>
	/// Minimum horizontal travel in pixels between touch start and touch end for a swipe to turn
	/// the page; shorter drags do nothing.
	/// </summary>
	private float inputDirectionThreshold = 100;

	private void Start() {
		StartCoroutine("InstructionCheck");

		PageNextButtonObject = GameObject.Find("PageNextButton");
		PageBackButtonObject = GameObject.Find("PageBackButton");
		nowPage = 1;
		InstructionDisplay();
	}

	private void Update() {
		if(Input.touchCount > 0) {
			Touch tc = Input.GetTouch(0);

			if(tc.phase == TouchPhase.Began) {
				touchStartPos[0] = tc.position.x;
				touchStartPos[1] = tc.position.y;
			}

			if(tc.phase == TouchPhase.Ended) {
				// A finger moving right by more than 100 pixels goes back a page, and moving left
				// goes forward. For example, start x 300 and end x 150 gives -150, which turns to
				// the next page. Vertical movement is ignored.
				if(tc.position.x - touchStartPos[0] > inputDirectionThreshold) {
					PageBackButton();
				}
				else if(tc.position.x - touchStartPos[0] < -inputDirectionThreshold){
					PageNextButton();
				}
			}
		}
	}

	// ページボタンを押した時
	public void PageBackButton() {
		// On page 1 the page number stays the same, but the display is still refreshed.
		if(nowPage - 1 > 0) {
			nowPage--;
		}
		InstructionDisplay();
	}

	// ページボタンを押した時
	public void PageNextButton() {
		// Page 5 is the last one. This limit is fixed here and must match the number of branches
		// in InstructionDisplay.
		if(nowPage + 1 <= 5) {
			nowPage++;
		}
		InstructionDisplay();
	}

	// 遊び方表示
	public void InstructionDisplay() {
		if(nowPage == 1) {
			GameObject.Find("InstructionTitleText").GetComponent<Text>().text = "ベジくまを消そう！";
			GameObject.Find("InstructionText").GetComponent<Text>().text = "キューブ上で同じ種類の\nベジくまを同じ面で\n隣り合わせれば消えるよ！";
			GameObject.Find("InstructionImage").GetComponent<Image>().sprite = Resources.Load<Sprite>("Help/help" + nowPage);
			PageBackButtonObject.SetActive(false);
			PageNextButtonObject.SetActive(true);
		}
		else if(nowPage == 2) {
			GameObject.Find("InstructionTitleText").GetComponent<Text>().text = "ベジくまBOXって？";
			GameObject.Find("InstructionText").GetComponent<Text>().text = "キューブ上で揃えた\nベジくまはBOXにはいって\nスコアとコインが加算！";
			GameObject.Find("InstructionImage").GetComponent<Image>().sprite = Resources.Load<Sprite>("Help/help" + nowPage);
			PageBackButtonObject.SetActive(true);
			PageNextButtonObject.SetActive(true);
		}
		else if(nowPage == 3) {
			GameObject.Find("InstructionTitleText").GetComponent<Text>().text = "ベジくまを入手しよう！";
			GameObject.Find("InstructionText").GetComponent<Text>().text = "くまコインを集めて\nベジくまポットを購入！";
			GameObject.Find("InstructionImage").GetComponent<Image>().sprite = Resources.Load<Sprite>("Help/help" + nowPage);
			PageBackButtonObject.SetActive(true);
			PageNextButtonObject.SetActive(true);
		}
		else if(nowPage == 4) {
			GameObject.Find("InstructionTitleText").GetComponent<Text>().text = "ベジくまをレベルUP！";
			GameObject.Find("InstructionText").GetComponent<Text>().text = "ベジくまポットで\n所持しているベジくまが\n出たらレベルUP！";
			GameObject.Find("InstructionImage").GetComponent<Image>().sprite = Resources.Load<Sprite>("Help/help" + nowPage);
			PageBackButtonObject.SetActive(true);
			PageNextButtonObject.SetActive(true);
		}
		else if(nowPage == 5) {
			GameObject.Find("InstructionTitleText").GetComponent<Text>().text = "スキルを発動しよう！";
			GameObject.Find("InstructionText").GetComponent<Text>().text = "リーダーになっている\nベジくまを消すと\nスキルが発動できるよ！";
			GameObject.Find("InstructionImage").GetComponent<Image>().sprite = Resources.Load<Sprite>("Help/help" + nowPage);
			PageBackButtonObject.SetActive(true);
			PageNextButtonObject.SetActive(false);
		}
	}

	// 閉じるボタンが押された時
	public void CloseButton() {
		if(instructionFlag == 0) {
			StartCoroutine("InstructionEnd");
		}
		else {
			Application.LoadLevel("Setting");
		}
	}

	// 遊び方説明フラグチェック
	private System.Collections.IEnumerator InstructionCheck() { 

		string subUrl = "instruction_check.php?sid="+GlobalParam.GetInstance().GetSid()+"&version="+GlobalParam.GetInstance().GetAppVersion();
		WWW www = GlobalParam.GetInstance().AccessPhp(subUrl,null);
		yield return www;

		if(www.error != null) {
			yield break;
		}

		string[] res_list = GlobalParam.GetInstance().ResListCheck(www);
		if (int.Parse(res_list[0]) < 0) {
			yield break;
		}

		instructionFlag = int.Parse(res_list[1]);

	}

	// 遊び方説明終了
	private System.Collections.IEnumerator InstructionEnd () { 

		string subUrl = "instruction_end.php?sid="+GlobalParam.GetInstance().GetSid()+"&version="+GlobalParam.GetInstance().GetAppVersion();
		WWW www = GlobalParam.GetInstance().AccessPhp(subUrl,null);
		yield return www;

		if(www.error != null) {
			yield break;
		}

		string[] res_list = GlobalParam.GetInstance().ResListCheck(www);
		if (int.Parse(res_list[0]) < 0) {
			yield break;
		}

		// Mypage loads only after the server accepts the finish request; on a network error or a
		// negative status the scene stays open.
		Application.LoadLevel("Mypage");

	}

}
