/*
 * Runs the kuma catalogue screen. At start it downloads the full catalogue and the player's owned
 * entries, caches ownership and level in PlayerPrefs under have and level keys per entry number,
 * and then shows a page of eight icons plus a detail panel for the selected entry. The selection
 * starts at the saved leader and changes when an icon is pressed. Paging redraws only the icon
 * grid. The leader button sends the selection to the server and, on success, saves it locally and
 * redraws both views. A loading canvas covers the screen until the shared loading flag clears.
 */
using UnityEngine;
using UnityEngine.UI;

public class KumaListManager : MonoBehaviour {
	[SerializeField] GameObject[] Kuma3D;

	const int iconNum = 8; //画面上に描写するアイコンの数
	/// <summary>
	/// One row per catalogue entry, indexed by entry number minus one. The display code reads
	/// column 0 as the name, 7 as the description, 9 as the rank and 10 as the skill text; the
	/// remaining columns feed the score and coin formulas.
	/// </summary>
	private string[,] CsvKumaList; //くまのデータ一覧
	private Sprite[] KumaSprite; //くま画像
	private GameObject[] KumaIcon; //くまアイコン
	/// <summary>
	/// The 1-based number of the selected entry; lookups into CsvKumaList and Kuma3D use it minus
	/// one.
	/// </summary>
	private int nowKumaNo;
	private int nowPage;
	private int kumaListNum; //図鑑の数
	private int pageMax;

	private GameObject LoadingWaitCanvas;
	private int destroyCount;
	private bool loadingWaitCanvasDestroyFlag;

	private float[] touchStartPos = new float[2];
	private float inputDirectionThreshold = 100;

	private void Awake() {
		LoadingWaitCanvas = Resources.Load("LoadingWaitCanvas") as GameObject;
		LoadingWaitCanvas = (GameObject)Instantiate(LoadingWaitCanvas);
	}

	private void Update() {
		// Counts frames only after the shared loading flag clears, then hides the canvas after 30
		// such frames and stops counting, so the cover lingers briefly after loading ends.
		if(!GlobalParam.GetInstance().LoadingIconFlag && !loadingWaitCanvasDestroyFlag) {
			destroyCount++;
		}
		if(destroyCount == 30) {
			destroyCount = 0;
			LoadingWaitCanvas.SetActive(false);
			loadingWaitCanvasDestroyFlag = true;
		}

		if(Input.touchCount > 0) {
			Touch tc = Input.GetTouch(0);

			if(tc.phase == TouchPhase.Began) {
				touchStartPos[0] = tc.position.x;
				touchStartPos[1] = tc.position.y;
			}

			if(tc.phase == TouchPhase.Ended) {
				// More than 100 pixels of rightward travel goes back a page, and more than 100
				// leftward goes forward.
				if(tc.position.x - touchStartPos[0] > inputDirectionThreshold) {
					PageBackButton();
				}
				else if(tc.position.x - touchStartPos[0] < -inputDirectionThreshold){
					PageNextButton();
				}
			}
		}
	}

	// 図鑑開始
	private System.Collections.IEnumerator Start() {

		string subUrl = "get_kuma_list.php?sid="+GlobalParam.GetInstance().GetSid()+"&version="+GlobalParam.GetInstance().GetAppVersion();
		WWW www = GlobalParam.GetInstance().AccessPhp(subUrl,null);
		yield return www;

		if(www.error != null) {
			yield break;
		}

		string[] res_list = GlobalParam.GetInstance().ResListCheck(www);
		if (int.Parse(res_list[0]) < 0) {
			yield break;
		}

		//APIからくまのリストを取得
		string res2 = GlobalParam.GetInstance().DecryptAES128(res_list[(int)MyPageParam.KUMA_LIST]);
		System.Collections.IList json2 = (System.Collections.IList)MiniJSON.Json.Deserialize(res2);
		CsvKumaList = GlobalParam.GetInstance().GetKumaList(json2);
		kumaListNum = json2.Count;
		PlayerPrefs.SetInt("leader",int.Parse(res_list[4].ToString()));

		//くまリストでループさせ、持っていないくまの設定
		for(int i = 1 ; i <= kumaListNum ; i++) {
			PlayerPrefs.SetInt("have"+i,0);
			PlayerPrefs.SetInt("level"+i,0);
		}

		//APIから持っているくまのリストを取得
		string res = GlobalParam.GetInstance().DecryptAES128(res_list[1]);
		System.Collections.IList json = (System.Collections.IList)MiniJSON.Json.Deserialize(res);
		// unit_no forms the key suffix; for example, unit_no 7 writes have7 = 1 and sets level7
		// from the record's level field.
		foreach (System.Collections.IDictionary data in json) {
			PlayerPrefs.SetInt("have"+data["unit_no"],1);
			PlayerPrefs.SetInt("level"+data["unit_no"],int.Parse(data["level"].ToString()));
		}
		//ページの最大値
		pageMax = Mathf.CeilToInt((float)kumaListNum / (float)iconNum);

		//くま画像をスプライトに格納
		KumaSprite = new Sprite[kumaListNum];
		for(int i = 1 ; i <= kumaListNum ; i++) {
			// Sprites load from KumaList/1 upward, so entry i's image sits at index i - 1.
			KumaSprite[i - 1] = Resources.Load<Sprite>("KumaList/" + i);
		}

		//アイコンをくま配列に格納してく
		KumaIcon = new GameObject[iconNum];
		for(int i = 1 ; i <= iconNum ; i++) {
			KumaIcon[i - 1] = GameObject.Find("KumaIcon"+i);
		}

		nowKumaNo = PlayerPrefs.GetInt ("leader");
		// Opens on the page that holds the leader; for example, leader 9 gives ceil(9/8) = 2.
		nowPage = Mathf.CeilToInt((float)nowKumaNo / (float)iconNum);
		GameObject.Find("PageText").GetComponent<Text>().text = nowPage + "/" + pageMax;

		KumaDetailDisplay(); //くま詳細画面の映し出し
		KumaListDisplay(); //くまリストの画面の映し出し
	}

	// くま詳細画面の映し出し
	public void KumaDetailDisplay() {
		// For an unowned entry nothing on the panel changes, so the previous details stay visible.
		if(PlayerPrefs.GetInt("have"+nowKumaNo) == 1) {
			GameObject.Find("KumaNameText").GetComponent<Text>().text = CsvKumaList[nowKumaNo - 1,0];
			int culScore = PlayerPrefs.GetInt("level"+nowKumaNo.ToString());
			// Score grows linearly with level, starting from column 3. The step (col4 - col3) /
			// (col2 - col1) is integer-divided before multiplying. For example, columns 3 and 4 of
			// 100 and 200 with columns 1 and 2 of 1 and 10 give a step of 100 / 9 = 11, so level 5
			// shows 100 + 11 * 4 = 144. Coins follow the same rule using columns 5 and 6.
			int LS = int.Parse(CsvKumaList[nowKumaNo - 1,3]) + (int.Parse(CsvKumaList[nowKumaNo - 1,4]) - int.Parse(CsvKumaList[nowKumaNo - 1,3])) / (int.Parse(CsvKumaList[nowKumaNo - 1,2]) - int.Parse(CsvKumaList[nowKumaNo - 1,1])) * (culScore - 1);
			int LC = int.Parse(CsvKumaList[nowKumaNo - 1,5]) + (int.Parse(CsvKumaList[nowKumaNo - 1,6]) - int.Parse(CsvKumaList[nowKumaNo - 1,5])) / (int.Parse(CsvKumaList[nowKumaNo - 1,2]) - int.Parse(CsvKumaList[nowKumaNo - 1,1])) * (culScore - 1);
			string setLv = "レベル " + culScore.ToString() + "\nスコア " + LS.ToString() + "\nコイン " + LC.ToString();
			GameObject.Find("KumaLevelText").GetComponent<Text>().text = setLv;
			GameObject.Find("KumaExplainText").GetComponent<Text>().text = CsvKumaList[nowKumaNo - 1,7];
			GameObject.Find("KumaSkillText").GetComponent<Text>().text = "スキル:" + CsvKumaList[nowKumaNo - 1,10];
			//星の色を変更
			if(CsvKumaList[nowKumaNo - 1,9] == "1") {
				GameObject.Find("StarImage1").GetComponent<Image>().color = Color.white;
				GameObject.Find("StarImage2").GetComponent<Image>().color = Color.clear;
				GameObject.Find("StarImage3").GetComponent<Image>().color = Color.clear;
			}
			else if(CsvKumaList[nowKumaNo - 1,9] == "2") {
				GameObject.Find("StarImage1").GetComponent<Image>().color = Color.white;
				GameObject.Find("StarImage2").GetComponent<Image>().color = Color.white;
				GameObject.Find("StarImage3").GetComponent<Image>().color = Color.clear;
			}
			else if (CsvKumaList[nowKumaNo - 1,9] == "3"){
				GameObject.Find("StarImage1").GetComponent<Image>().color = Color.white;
				GameObject.Find("StarImage2").GetComponent<Image>().color = Color.white;
				GameObject.Find("StarImage3").GetComponent<Image>().color = Color.white;
			}

			// Every model is hidden first; only the selected one is then shown, and the Fw trigger
			// fires on its first child's animator.
			for (int i = 1; i <= kumaListNum; i++) {
				Kuma3D[i-1].SetActive(false);
			}
			Kuma3D[nowKumaNo - 1].SetActive(true);
			Kuma3D[nowKumaNo - 1].transform.GetChild(0).gameObject.GetComponent<Animator>().SetTrigger("Fw");
		}
	}

	// 図鑑一覧画面の映し出し
	public void KumaListDisplay() {
		// For example, page 2 gives sum 8, so icon slot i shows entry 8 + i.
		int sum = (nowPage - 1) * iconNum; //表示するアイコンの番号から全体での位置を特定
		int setLeader = PlayerPrefs.GetInt ("leader");
		//アイコンにくま画像を設定
		for(int i = 1; i <= iconNum; i++) {
			// Slots beyond the last entry hide their button, so the final page can be partly
			// empty.
			if(sum + i <= kumaListNum) {
				KumaIcon[i - 1].transform.FindChild("KumaIconButton").gameObject.SetActive(true);
				KumaIcon[i - 1].transform.FindChild("KumaIconButton").gameObject.transform.FindChild("KumaIconImage").GetComponent<Image>().sprite = KumaSprite[sum + i - 1];
				KumaIcon[i - 1].transform.FindChild("KumaIconButton").gameObject.transform.FindChild("KumaIconImage").GetComponent<Image>().color = Color.white;
				// The button background is chosen by rank; for example, rank 2 loads
				// KumaList/back2.
				KumaIcon[i - 1].transform.FindChild("KumaIconButton").GetComponent<Image>().sprite = Resources.Load<Sprite>("KumaList/back" + CsvKumaList[sum + i - 1,9]);
				if(PlayerPrefs.GetInt("have"+(sum + i)) == 1) {
					KumaIcon[i - 1].transform.FindChild("KumaIconButton").gameObject.GetComponent<Button>().interactable = true;
					//アイコンにレベルを表示
					int culScore = PlayerPrefs.GetInt("level"+(sum + i).ToString());
					int LS = int.Parse(CsvKumaList[sum + i - 1,3]) + (int.Parse(CsvKumaList[sum + i - 1,4]) - int.Parse(CsvKumaList[sum + i - 1,3])) / (int.Parse(CsvKumaList[sum + i - 1,2]) - int.Parse(CsvKumaList[sum + i - 1,1])) * (culScore - 1);
					int LC = int.Parse(CsvKumaList[sum + i - 1,5]) + (int.Parse(CsvKumaList[sum + i - 1,6]) - int.Parse(CsvKumaList[sum + i - 1,5])) / (int.Parse(CsvKumaList[sum + i - 1,2]) - int.Parse(CsvKumaList[sum + i - 1,1])) * (culScore - 1);
					string setLv = "Lv " + culScore.ToString() + "\nS:" + LS.ToString() + "\nC:" + LC.ToString();
					KumaIcon[i - 1].transform.FindChild("KumaIconButton").gameObject.transform.FindChild("KumaIconText").gameObject.GetComponent<Text>().text = setLv;
					//リーダーならマークを表示
					if (sum + i == setLeader) {
						KumaIcon[i - 1].transform.FindChild("KumaIconButton").gameObject.transform.FindChild("KumaLeaderMark").gameObject.GetComponent<Image>().color = Color.yellow;
					}
					else {
						KumaIcon[i - 1].transform.FindChild("KumaIconButton").gameObject.transform.FindChild("KumaLeaderMark").gameObject.GetComponent<Image>().color = Color.clear;
					}
				}
				else {
					// An unowned entry shows as a black, non-clickable image with no level text or
					// leader mark, so only owned icons can be pressed.
					KumaIcon[i - 1].transform.FindChild("KumaIconButton").gameObject.GetComponent<Button>().interactable = false;
					KumaIcon[i - 1].transform.FindChild("KumaIconButton").gameObject.transform.FindChild("KumaIconText").gameObject.GetComponent<Text>().text = string.Empty;
					KumaIcon[i - 1].transform.FindChild("KumaIconButton").gameObject.transform.FindChild("KumaLeaderMark").gameObject.GetComponent<Image>().color = Color.clear;
					KumaIcon[i - 1].transform.FindChild("KumaIconButton").gameObject.transform.FindChild("KumaIconImage").GetComponent<Image>().color = Color.black;
				}
			}
			else {
				KumaIcon[i - 1].transform.FindChild("KumaIconButton").gameObject.SetActive(false);
			}
			//選ばれていれば赤色表示
			if(sum + i == nowKumaNo) {
				KumaIcon[i - 1].GetComponent<Image>().color = Color.red;
			}
			else {
				KumaIcon[i - 1].GetComponent<Image>().color = Color.clear;
			}
		}
	}

	// くまボタンが押された時
	public void KumaIconButton(int No) {
		int sum = (nowPage - 1) * iconNum; //表示するアイコンの番号から全体での位置を特定
		// No is the 1-based slot on the current page; for example, page 3 slot 2 selects entry 18.
		nowKumaNo = (sum + No);
		KumaDetailDisplay(); //くま詳細画面の映し出し
		KumaListDisplay(); //くまリストの画面の映し出し
	}

	// リーダーボタンが押された時
	public void LeaderButton() {
		StartCoroutine("SetLeader");
	}

	// ページボタンを押した時
	public void PageBackButton() {
		// Paging leaves the selection and the detail panel unchanged.
		if(nowPage - 1 > 0) {
			nowPage--;
			GameObject.Find("PageText").GetComponent<Text>().text = nowPage + "/" + pageMax;
			KumaListDisplay(); //くまリストの画面の映し出し
		}
	}

	// ページボタンを押した時
	public void PageNextButton() {
		if(nowPage + 1 <= pageMax) {
			nowPage++;
			GameObject.Find("PageText").GetComponent<Text>().text = nowPage + "/" + pageMax;
			KumaListDisplay(); //くまリストの画面の映し出し
		}
	}

	// リーダーセット
	private System.Collections.IEnumerator SetLeader() { 

		string subUrl = "set_leader.php?sid="+GlobalParam.GetInstance().GetSid()+"&version="+GlobalParam.GetInstance().GetAppVersion()+"&leader="+nowKumaNo;
		WWW www = GlobalParam.GetInstance().AccessPhp(subUrl,null);
		yield return www;

		if(www.error != null) {
			yield break;
		}

		string[] res_list = GlobalParam.GetInstance().ResListCheck(www);
		if (int.Parse(res_list[0]) < 0) {
			yield break;
		}

		// The local leader changes only after the server accepts it. Both views are then redrawn
		// so the yellow leader mark moves to the new entry.
		PlayerPrefs.SetInt("leader",nowKumaNo);
		KumaDetailDisplay(); //くま詳細画面の映し出し
		KumaListDisplay(); //くまリストの画面の映し出し

	}

}
