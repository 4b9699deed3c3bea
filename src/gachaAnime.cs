/*
 * Plays the gacha result scene for one drawn bear. Start fetches the bear name table, reads the
 * drawn number, level and new flag from PlayerPrefs, spawns the bear model under charaPos, and
 * fills both result panels with their stars darkened. Tap, CrashJump and GetKuma then advance the
 * show: pot and bear animation triggers, a velocity push on the pot, and finally the new-bear or
 * normal panel with its stars animating in. These later steps read kumaAnim, CsvKumaList and
 * newflug, which only Start assigns. OnDisable restarts background music.
 */
using UnityEngine;
using System.Collections;
using MiniJSON;

public class gachaAnime : MonoBehaviour
{

		public Animator anim;
		/// <summary>
		/// CrashJump sets the velocity on this object's Rigidbody.
		/// </summary>
		public GameObject pot;
		/// <summary>
		/// This is the vertical velocity CrashJump gives the pot; a negative value pushes it
		/// downward.
		/// </summary>
		public float jumpPower = -5.0f;
		public GameObject btn0;
		/// <summary>
		/// Panel revealed for a newly obtained bear.
		/// </summary>
		public GameObject btn1;
		/// <summary>
		/// Panel revealed, together with btn2_sub, for a bear that isn't new.
		/// </summary>
		public GameObject btn2;
		public GameObject btn2_sub;
		public Transform charaPos;
		public GameObject text_New;
		public UnityEngine.UI.Text text_Name;
		public UnityEngine.UI.Text text_Level;
		public UnityEngine.UI.Text text_Name2;
		public UnityEngine.UI.Text text_Level2;
		public GameObject text_Get;
		public GameObject text_LevelUp;
		/// <summary>
		/// Animator on the first child of the spawned bear model.
		/// </summary>
		private Animator kumaAnim;

		/// <summary>
		/// Rows are indexed by bear number minus one. Column 0 is the name, and column 9 selects
		/// how many stars GetKuma animates.
		/// </summary>
		private string[,] CsvKumaList;

		int newflug;		//ガチャ結果の新規フラグ　0=新規無し登録, 1=新規アリ登録

		// Use this for initialization
		IEnumerator Start ()
		{
			string subUrl = "get_kuma_list.php?sid=" + GlobalParam.GetInstance ().GetSid () + "&version=" + GlobalParam.GetInstance ().GetAppVersion ();
			WWW www = GlobalParam.GetInstance ().AccessPhp (subUrl, null);
			yield return www;
			// On a network error or a negative RES, the coroutine ends before the model, texts and
			// stars are set up.
			if (www.error != null) {
				yield break;
			}

			string[] res_list = GlobalParam.GetInstance ().ResListCheck (www);
			if (int.Parse (res_list [(int)MyPageParam.RES].ToString ()) < 0) {
				yield break;
			}

			string res2 = GlobalParam.GetInstance ().DecryptAES128 (res_list [(int)MyPageParam.KUMA_LIST]);
			var json2 = Json.Deserialize (res2) as System.Collections.IList;
			CsvKumaList = GlobalParam.GetInstance ().GetKumaList (json2);

			// Each effect is registered before it is played: Gacha1 plays now, Gacha2 in
			// CrashJump, Gacha3 for a new bear and Gacha4 otherwise.
			Sound.LoadSe ("Gacha1", "3");
			Sound.LoadSe ("Gacha2", "11");
			Sound.LoadSe ("Gacha3", "12");
			Sound.LoadSe ("Gacha4", "13");
	
			// Music stays stopped for the show and is restarted in OnDisable.
			Sound.StopBgm ();
			Sound.PlaySe ("Gacha1", -1);
			// PlayerPrefs.GetInt returns 0 for a missing key. A missing "gacha_new" therefore
			// gives newflug 0 and the normal reveal.
			newflug = PlayerPrefs.GetInt ("gacha_new");
			int level = PlayerPrefs.GetInt ("gacha_level");
			int no = PlayerPrefs.GetInt ("gacha_no");
			// For example, gacha_no 12 loads the prefab at "kuma/c12/c12".
			string path = "kuma/c" + no + "/c" + no;		//Assets/Resources からの相対パス
			GameObject go = Instantiate (Resources.Load (path, typeof(GameObject))) as GameObject;
			go.transform.parent = charaPos;	//目当てのゲームオブジェクトの位置に表示
			go.transform.localPosition = Vector3.zero;
			// The Animator sits on the model's first child, not on its root.
			kumaAnim = go.transform.GetChild (0).gameObject.GetComponent<Animator> ();

			kumaAnim.SetTrigger ("GachaIn");
	
			//戻り値の所持ベジくまNo ～初期化で
			text_Name.text = CsvKumaList [PlayerPrefs.GetInt ("gacha_no") - 1, 0];	//名前
			// Both panels get the same name and level, so whichever one GetKuma shows is already
			// filled.
			text_Level.text = "Lv " + level;	//レベル
			text_Name2.text = CsvKumaList [PlayerPrefs.GetInt ("gacha_no") - 1, 0];	//名前
			text_Level2.text = "Lv " + level;	//レベル
			// The NEW label stays visible whenever newflug isn't 0.
			if (newflug == 0) {
				text_New.SetActive (false);		//NEW表示
			}
		
			//星表示制御　↓
			btn1.transform.FindChild ("window_base").gameObject.transform.FindChild ("StarImage1").GetComponent<UnityEngine.UI.Image>().color = new Color (0, 0, 0);
			// All six stars start black; StarScaleChange later turns the animated ones white.
			btn1.transform.FindChild ("window_base").gameObject.transform.FindChild ("StarImage2").GetComponent<UnityEngine.UI.Image>().color = new Color (0, 0, 0);
			btn1.transform.FindChild ("window_base").gameObject.transform.FindChild ("StarImage3").GetComponent<UnityEngine.UI.Image>().color = new Color (0, 0, 0);
			btn2.transform.FindChild ("window_base").gameObject.transform.FindChild ("StarImage1").GetComponent<UnityEngine.UI.Image>().color = new Color (0, 0, 0);
			btn2.transform.FindChild ("window_base").gameObject.transform.FindChild ("StarImage2").GetComponent<UnityEngine.UI.Image>().color = new Color (0, 0, 0);
			btn2.transform.FindChild ("window_base").gameObject.transform.FindChild ("StarImage3").GetComponent<UnityEngine.UI.Image>().color = new Color (0, 0, 0);
		}

		//PotTap触られたら
		public void Tap ()
		{

				// The pot and the bear animations start together. btn0 is destroyed 0.5 s later
				// rather than at once.
				anim.SetTrigger ("tap");
				kumaAnim.SetTrigger ("Gacha");	
				Destroy (btn0, 0.5f);		//0.5秒後に破棄
		}
		//Crash着地したら
		public void CrashJump ()
		{
				Sound.PlaySe ("Gacha2", -1);
				kumaAnim.SetTrigger ("Jump");
				// This replaces the pot's current velocity outright. The default jumpPower of -5
				// gives 5 units per second downward.
				pot.GetComponent<Rigidbody> ().velocity = new Vector3 (0, jumpPower, 0);
		}

		//ガチャ結果演出開始
		public void GetKuma ()
		{
				// Any newflug other than 1 takes the normal branch.
				if (newflug == 1) {
						//新規入手演出
						Sound.PlaySe ("Gacha3", -1);
			
						btn1.SetActive (true);			//テキストON
						// A column 9 value of "1", "2" or "3" animates that many stars. Any other
						// value shows the panel with every star still black.
						if (CsvKumaList [PlayerPrefs.GetInt ("gacha_no") - 1, 9] == "1") {
								// With a shake amount of 0, ShakePosition moves nothing and only
								// waits its time. It then calls StarScaleChange on this object,
								// passing the star as the parameter.
								iTween.ShakePosition (btn1.transform.FindChild ("window_base").gameObject.transform.FindChild ("StarImage1").gameObject, iTween.Hash ("x", 0, "time", 0.1f, "oncomplete", "StarScaleChange", "oncompleteparams", btn1.transform.FindChild ("window_base").gameObject.transform.FindChild ("StarImage1").gameObject, "oncompletetarget", this.gameObject));
						} else if (CsvKumaList [PlayerPrefs.GetInt ("gacha_no") - 1, 9] == "2") {
								iTween.ShakePosition (btn1.transform.FindChild ("window_base").gameObject.transform.FindChild ("StarImage1").gameObject, iTween.Hash ("x", 0, "time", 0.1f, "oncomplete", "StarScaleChange", "oncompleteparams", btn1.transform.FindChild ("window_base").gameObject.transform.FindChild ("StarImage1").gameObject, "oncompletetarget", this.gameObject));
								// Times of 0.1, 0.3 and 0.5 s stagger the stars so they appear in
								// order from StarImage1 to StarImage3.
								iTween.ShakePosition (btn1.transform.FindChild ("window_base").gameObject.transform.FindChild ("StarImage2").gameObject, iTween.Hash ("x", 0, "time", 0.3f, "oncomplete", "StarScaleChange", "oncompleteparams", btn1.transform.FindChild ("window_base").gameObject.transform.FindChild ("StarImage2").gameObject, "oncompletetarget", this.gameObject));
						} else if (CsvKumaList [PlayerPrefs.GetInt ("gacha_no") - 1, 9] == "3") {
								iTween.ShakePosition (btn1.transform.FindChild ("window_base").gameObject.transform.FindChild ("StarImage1").gameObject, iTween.Hash ("x", 0, "time", 0.1f, "oncomplete", "StarScaleChange", "oncompleteparams", btn1.transform.FindChild ("window_base").gameObject.transform.FindChild ("StarImage1").gameObject, "oncompletetarget", this.gameObject));
								iTween.ShakePosition (btn1.transform.FindChild ("window_base").gameObject.transform.FindChild ("StarImage2").gameObject, iTween.Hash ("x", 0, "time", 0.3f, "oncomplete", "StarScaleChange", "oncompleteparams", btn1.transform.FindChild ("window_base").gameObject.transform.FindChild ("StarImage2").gameObject, "oncompletetarget", this.gameObject));
								iTween.ShakePosition (btn1.transform.FindChild ("window_base").gameObject.transform.FindChild ("StarImage3").gameObject, iTween.Hash ("x", 0, "time", 0.5f, "oncomplete", "StarScaleChange", "oncompleteparams", btn1.transform.FindChild ("window_base").gameObject.transform.FindChild ("StarImage3").gameObject, "oncompletetarget", this.gameObject));
						}

				} else {
						//通常入手演出
						Sound.PlaySe ("Gacha4", -1);
			
						// The normal reveal animates btn2's stars with the same staggering as the
						// new-bear branch.
						btn2.SetActive (true);		//テキストON
						btn2_sub.SetActive (true);		//テキストON
						if (CsvKumaList [PlayerPrefs.GetInt ("gacha_no") - 1, 9] == "1") {
								//★一つ画像表示
								iTween.ShakePosition (btn2.transform.FindChild ("window_base").gameObject.transform.FindChild ("StarImage1").gameObject, iTween.Hash ("x", 0, "time", 0.1f, "oncomplete", "StarScaleChange", "oncompleteparams", btn2.transform.FindChild ("window_base").gameObject.transform.FindChild ("StarImage1").gameObject, "oncompletetarget", this.gameObject));
						} else if (CsvKumaList [PlayerPrefs.GetInt ("gacha_no") - 1, 9] == "2") {
								iTween.ShakePosition (btn2.transform.FindChild ("window_base").gameObject.transform.FindChild ("StarImage1").gameObject, iTween.Hash ("x", 0, "time", 0.1f, "oncomplete", "StarScaleChange", "oncompleteparams", btn2.transform.FindChild ("window_base").gameObject.transform.FindChild ("StarImage1").gameObject, "oncompletetarget", this.gameObject));
								iTween.ShakePosition (btn2.transform.FindChild ("window_base").gameObject.transform.FindChild ("StarImage2").gameObject, iTween.Hash ("x", 0, "time", 0.3f, "oncomplete", "StarScaleChange", "oncompleteparams", btn2.transform.FindChild ("window_base").gameObject.transform.FindChild ("StarImage2").gameObject, "oncompletetarget", this.gameObject));
						} else if (CsvKumaList [PlayerPrefs.GetInt ("gacha_no") - 1, 9] == "3") {
								iTween.ShakePosition (btn2.transform.FindChild ("window_base").gameObject.transform.FindChild ("StarImage1").gameObject, iTween.Hash ("x", 0, "time", 0.1f, "oncomplete", "StarScaleChange", "oncompleteparams", btn2.transform.FindChild ("window_base").gameObject.transform.FindChild ("StarImage1").gameObject, "oncompletetarget", this.gameObject));
								iTween.ShakePosition (btn2.transform.FindChild ("window_base").gameObject.transform.FindChild ("StarImage2").gameObject, iTween.Hash ("x", 0, "time", 0.3f, "oncomplete", "StarScaleChange", "oncompleteparams", btn2.transform.FindChild ("window_base").gameObject.transform.FindChild ("StarImage2").gameObject, "oncompletetarget", this.gameObject));
								iTween.ShakePosition (btn2.transform.FindChild ("window_base").gameObject.transform.FindChild ("StarImage3").gameObject, iTween.Hash ("x", 0, "time", 0.5f, "oncomplete", "StarScaleChange", "oncompleteparams", btn2.transform.FindChild ("window_base").gameObject.transform.FindChild ("StarImage3").gameObject, "oncompletetarget", this.gameObject));
						}

				}
		
		}
		//星の拡大縮小
		private void StarScaleChange (GameObject obj)
		{
				// iTween calls this method by name through oncomplete, so renaming it stops the
				// star effect. Moving the star last among its siblings draws it above them.
				obj.transform.SetAsLastSibling ();
				obj.GetComponent<UnityEngine.UI.Image>().color = Color.white;
				// The star starts at triple size and shrinks to 1 on x and y over one second. z is
				// not passed to ScaleTo.
				obj.transform.localScale = new Vector3 (3, 3, 3);
				iTween.ScaleTo (obj, iTween.Hash ("x", 1, "y", 1, "time", 1f));
		}

		void OnDisable ()
		{
				// This runs whenever the component is disabled, which includes when its object is
				// destroyed.
				Sound.LoadBgm ("BGM2", "2");
				Sound.PlayBgm ("BGM2");
		}

}
