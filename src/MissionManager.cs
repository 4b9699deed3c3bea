/*
 * Builds the mission screen from a single server response: it fetches the mission data, then fills
 * the text of seven mission panels found by name, marks achieved ones, and loads reward sprites
 * for panels 4 to 7. Start runs as a coroutine and reads each result field through GlobalParam,
 * passing it to DecryptAES128 and then MiniJSON. It first stores the kuma name table, which
 * GetItemName reads for bear rewards, so that table must be in place before any label is built.
 * GetItemName and GetItemSprite map a reward type and number to a label and a Resources path.
 */
using UnityEngine;
using System.Collections;
using MiniJSON;

public class MissionManager : MonoBehaviour {

	/// <summary>
	/// Name table whose rows are indexed by bear number minus one; GetItemName reads column 0. It
	/// stays null until Start has parsed the response.
	/// </summary>
	private string[,] CsvKumaList;

	/// <summary>
	/// Any network error or a negative RES code ends the coroutine quietly and leaves every panel
	/// as it was in the scene.
	/// </summary>
	private IEnumerator Start()
	{
		//ミッション達成チェック
		string subUrl = "get_mission_list.php?sid=" + GlobalParam.GetInstance ().GetSid () + "&version=" + GlobalParam.GetInstance().GetAppVersion();
		WWW www = GlobalParam.GetInstance ().AccessPhp (subUrl, null);
		yield return www;
		if(www.error != null) yield break;
		
		string[] res_list = GlobalParam.GetInstance().ResListCheck(www);
		// RES is parsed as an int, so a non-numeric value throws here instead of taking the early
		// exit.
		if(int.Parse(res_list[(int)ResParam.RES].ToString()) < 0) yield break;
		string res = GlobalParam.GetInstance().DecryptAES128(res_list[(int)MissionParam.KUMA_LIST]);
		var json = Json.Deserialize(res) as System.Collections.IList;
		// This must run before the panel texts below, because bear rewards look up their names in
		// this table.
		CsvKumaList = GlobalParam.GetInstance().GetKumaList(json);
		res = GlobalParam.GetInstance().DecryptAES128(res_list[(int)MissionParam.DB1]);
		json = Json.Deserialize(res) as System.Collections.IList;
		// DB1, DB2 and DB3 fill panels 1, 2 and 3. Each list is walked in full, but every entry
		// writes to the same panel, so the last entry's text is the one that remains. An empty
		// list leaves the panel unchanged.
		foreach(System.Collections.IDictionary dic in json){
			// The label is the mission phrase around check_num, a line break, the reward name, "×"
			// and reward_num. For example, check_num 500 with reward_type ITEM_GIFT, reward_no 2
			// and reward_num 3 gives the phrase with 500, then the second gift name followed by
			// ×3.
			GameObject.Find ("MissionPanel1").transform.FindChild ("Text").GetComponent<UnityEngine.UI.Text> ().text = "スコアを合計" + dic ["check_num"] + "稼ぐ\n" + GetItemName (int.Parse (dic ["reward_type"].ToString ()), int.Parse (dic ["reward_no"].ToString ())) + "×" + dic ["reward_num"];
		}
		res = GlobalParam.GetInstance().DecryptAES128(res_list[(int)MissionParam.DB2]);
		json = Json.Deserialize(res) as System.Collections.IList;
		foreach(System.Collections.IDictionary dic in json){
			GameObject.Find ("MissionPanel2").transform.FindChild ("Text").GetComponent<UnityEngine.UI.Text> ().text = "パズルでコインを合計" + dic ["check_num"] + "稼ぐ\n" + GetItemName (int.Parse (dic ["reward_type"].ToString ()), int.Parse (dic ["reward_no"].ToString ())) + "×" + dic ["reward_num"];
		}
		res = GlobalParam.GetInstance().DecryptAES128(res_list[(int)MissionParam.DB3]);
		json = Json.Deserialize(res) as System.Collections.IList;
		foreach(System.Collections.IDictionary dic in json){
			GameObject.Find ("MissionPanel3").transform.FindChild ("Text").GetComponent<UnityEngine.UI.Text> ().text = "キューブパズルを" + dic ["check_num"] + "回プレイする\n" + GetItemName (int.Parse (dic ["reward_type"].ToString ()), int.Parse (dic ["reward_no"].ToString ())) + "×" + dic ["reward_num"];
		}
		// The four cumulative missions arrive as single JSON objects, so they are cast to
		// IDictionary rather than IList. They drive panels 4 to 7.
		res = GlobalParam.GetInstance().DecryptAES128(res_list[(int)MissionParam.TOTAL_DB1]);
		var TotalMission1DB = Json.Deserialize(res) as System.Collections.IDictionary;
		res = GlobalParam.GetInstance().DecryptAES128(res_list[(int)MissionParam.TOTAL_DB2]);
		var TotalMission2DB = Json.Deserialize(res) as System.Collections.IDictionary;
		res = GlobalParam.GetInstance().DecryptAES128(res_list[(int)MissionParam.TOTAL_DB3]);
		var TotalMission3DB = Json.Deserialize(res) as System.Collections.IDictionary;
		res = GlobalParam.GetInstance().DecryptAES128(res_list[(int)MissionParam.TOTAL_DB4]);
		var TotalMission4DB = Json.Deserialize(res) as System.Collections.IDictionary;

		//チェック状況
		if (res_list [(int)MissionParam.TOTAL_CHECK1].ToString () == "1") {
			// Only the exact string "1" counts as achieved. TOTAL_CHECK1 to TOTAL_CHECK4 map to
			// panels 4 to 7, and any other value leaves the button as it is.
			GameObject.Find ("MissionPanel4").transform.FindChild ("CheckButton").transform.FindChild ("Text").GetComponent<UnityEngine.UI.Text> ().text = "達成";
			// Color takes components from 0 to 1, so each one is divided by 255. The alpha stays
			// fully opaque.
			GameObject.Find ("MissionPanel4").transform.FindChild ("CheckButton").GetComponent<UnityEngine.UI.Image>().color = new Color (0, 206.0f / 255.0f, 95.0f / 255.0f, 1.0f);
		}
		if (res_list [(int)MissionParam.TOTAL_CHECK2].ToString () == "1") {
			GameObject.Find ("MissionPanel5").transform.FindChild ("CheckButton").transform.FindChild ("Text").GetComponent<UnityEngine.UI.Text> ().text = "達成";
			GameObject.Find ("MissionPanel5").transform.FindChild ("CheckButton").GetComponent<UnityEngine.UI.Image>().color = new Color (0, 206.0f / 255.0f, 95.0f / 255.0f, 1.0f);
		}
		if (res_list [(int)MissionParam.TOTAL_CHECK3].ToString () == "1") {
			GameObject.Find ("MissionPanel6").transform.FindChild ("CheckButton").transform.FindChild ("Text").GetComponent<UnityEngine.UI.Text> ().text = "達成";
			GameObject.Find ("MissionPanel6").transform.FindChild ("CheckButton").GetComponent<UnityEngine.UI.Image>().color = new Color (0, 206.0f / 255.0f, 95.0f / 255.0f, 1.0f);
		}
		if (res_list [(int)MissionParam.TOTAL_CHECK4].ToString () == "1") {
			GameObject.Find ("MissionPanel7").transform.FindChild ("CheckButton").transform.FindChild ("Text").GetComponent<UnityEngine.UI.Text> ().text = "達成";
			GameObject.Find ("MissionPanel7").transform.FindChild ("CheckButton").GetComponent<UnityEngine.UI.Image>().color = new Color (0, 206.0f / 255.0f, 95.0f / 255.0f, 1.0f);
		}
		// The daily flags CHECK1 to CHECK3 map to panels 1 to 3 and use the same text and tint as
		// the cumulative ones.
		if (res_list [(int)MissionParam.CHECK1].ToString () == "1") {
			GameObject.Find ("MissionPanel1").transform.FindChild ("CheckButton").transform.FindChild ("Text").GetComponent<UnityEngine.UI.Text> ().text = "達成";
			GameObject.Find ("MissionPanel1").transform.FindChild ("CheckButton").GetComponent<UnityEngine.UI.Image>().color = new Color (0, 206.0f / 255.0f, 95.0f / 255.0f, 1.0f);
		}
		if (res_list [(int)MissionParam.CHECK2].ToString () == "1") {
			GameObject.Find ("MissionPanel2").transform.FindChild ("CheckButton").transform.FindChild ("Text").GetComponent<UnityEngine.UI.Text> ().text = "達成";
			GameObject.Find ("MissionPanel2").transform.FindChild ("CheckButton").GetComponent<UnityEngine.UI.Image>().color = new Color (0, 206.0f / 255.0f, 95.0f / 255.0f, 1.0f);
		}
		if (res_list [(int)MissionParam.CHECK3].ToString () == "1") {
			GameObject.Find ("MissionPanel3").transform.FindChild ("CheckButton").transform.FindChild ("Text").GetComponent<UnityEngine.UI.Text> ().text = "達成";
			GameObject.Find ("MissionPanel3").transform.FindChild ("CheckButton").GetComponent<UnityEngine.UI.Image>().color = new Color (0, 206.0f / 255.0f, 95.0f / 255.0f, 1.0f);
		}

		//テキスト割り当て
		GameObject.Find ("MissionPanel4").transform.FindChild ("Text").GetComponent<UnityEngine.UI.Text> ().text = "キューブパズルを累計" + TotalMission1DB ["check_num"].ToString () + "回プレイ\n" + GetItemName (int.Parse (TotalMission1DB ["reward_type"].ToString ()), int.Parse (TotalMission1DB ["reward_no"].ToString ())) + "×" + TotalMission1DB ["reward_num"].ToString ();
		// These use the same layout as the daily labels: target count, line break, then the reward
		// name from GetItemName, "×" and the reward amount.
		GameObject.Find ("MissionPanel5").transform.FindChild ("Text").GetComponent<UnityEngine.UI.Text> ().text = "ベジくまを" + TotalMission2DB ["check_num"].ToString () + "体収集\n" + GetItemName (int.Parse (TotalMission2DB ["reward_type"].ToString ()), int.Parse (TotalMission2DB ["reward_no"].ToString ())) + "×" + TotalMission2DB ["reward_num"].ToString ();
		GameObject.Find ("MissionPanel6").transform.FindChild ("Text").GetComponent<UnityEngine.UI.Text> ().text = "累計ログイン日数" + TotalMission3DB ["check_num"].ToString () + "日\n" + GetItemName (int.Parse (TotalMission3DB ["reward_type"].ToString ()), int.Parse (TotalMission3DB ["reward_no"].ToString ())) + "×" + TotalMission3DB ["reward_num"].ToString ();
		GameObject.Find ("MissionPanel7").transform.FindChild ("Text").GetComponent<UnityEngine.UI.Text> ().text = "ベジくまポット購入回数" + TotalMission4DB ["check_num"].ToString () + "回\n" + GetItemName (int.Parse (TotalMission4DB ["reward_type"].ToString ()), int.Parse (TotalMission4DB ["reward_no"].ToString ())) + "×" + TotalMission4DB ["reward_num"].ToString ();

		//画像割り当て
		GameObject.Find ("MissionPanel4").transform.FindChild ("MissionImage").GetComponent<UnityEngine.UI.Image> ().sprite = Resources.Load<Sprite> (GetItemSprite (int.Parse (TotalMission1DB ["reward_type"].ToString ()), int.Parse (TotalMission1DB ["reward_no"].ToString ())));
		// GetItemSprite supplies the path. For example, type KUMA with reward_no 7 loads
		// "KumaList/7".
		GameObject.Find ("MissionPanel5").transform.FindChild ("MissionImage").GetComponent<UnityEngine.UI.Image> ().sprite = Resources.Load<Sprite> (GetItemSprite (int.Parse (TotalMission2DB ["reward_type"].ToString ()), int.Parse (TotalMission2DB ["reward_no"].ToString ())));
		GameObject.Find ("MissionPanel6").transform.FindChild ("MissionImage").GetComponent<UnityEngine.UI.Image> ().sprite = Resources.Load<Sprite> (GetItemSprite (int.Parse (TotalMission3DB ["reward_type"].ToString ()), int.Parse (TotalMission3DB ["reward_no"].ToString ())));
		GameObject.Find ("MissionPanel7").transform.FindChild ("MissionImage").GetComponent<UnityEngine.UI.Image> ().sprite = Resources.Load<Sprite> (GetItemSprite (int.Parse (TotalMission4DB ["reward_type"].ToString ()), int.Parse (TotalMission4DB ["reward_no"].ToString ())));
	}

	//報酬アイテム名取得
	private string GetItemName(int type, int no){

		// Any type and number pair not matched below returns this empty string, so the label shows
		// only the "×" and amount part, such as "×3".
		string rt = string.Empty;

		// Gift rewards use fixed names for numbers 1 to 3 only.
		if (type == (int)RewardParam.ITEM_GIFT) {
			if (no == 1) {
				rt = "ハート";
			} else if (no == 2) {
				rt = "くまコイン";
			} else if (no == 3) {
				rt = "くま缶";
			}
		} else if (type == (int)RewardParam.KUMA) {
			// Bear numbers are 1-based, so no 1 reads row 0. A value of 0, or one larger than the
			// table, indexes outside the array and throws.
			rt = CsvKumaList [no - 1, 0];
		}

		return rt;
	}

	//報酬アイテムスプライトパス取得
	private string GetItemSprite(int type, int no){
		
		// This uses the same type and number scheme as GetItemName and returns an empty string for
		// unmatched pairs.
		string rt = string.Empty;
		
		if (type == (int)RewardParam.ITEM_GIFT) {
			if (no == 1) {
				rt = "Gift/1";
			} else if (no == 2) {
				rt = "Gift/2";
			} else if (no == 3) {
				rt = "Gift/3";
			}
		} else if (type == (int)RewardParam.KUMA) {
			// Bear sprites are keyed directly by number without touching CsvKumaList. For example,
			// no 12 gives "KumaList/12".
			rt = "KumaList/" + no;
		}
		
		return rt;
	}
}
