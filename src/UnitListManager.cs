/*
 * Builds a scrollable grid of unit icons from a server list and shows the details and model of the
 * selected cell. Start fetches and decrypts the list, creates one grid cell per entry, and loads
 * that entry's model prefab into listObjModel. Because both are built in the same loop, the index
 * listUnitKey addresses listUnit and listObjModel alike. Selection is shared through the static
 * selectedUnitGrid, which Update polls to call SetDetail. The leader button posts the choice to
 * the server and marks the grid only after the server accepts it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;


public class UnitListManager : MonoBehaviour {

	[SerializeField]
	private RectTransform transUnitGridContent;
	[SerializeField]
	private Transform transModelPos;

	[SerializeField]
	private GameObject objUnitGrid;

	[SerializeField]
	private Image[] imageRarityStars;

	[SerializeField]
	private Text[] textDetail;

	[SerializeField]
	private ScrollRect scrollRect;
	[SerializeField]
	private int IconNumAtPage = 8;

	/// <summary>
	/// These are static and are reset in Awake, so a new scene starts with no selection even if an
	/// earlier instance left one set.
	/// </summary>
	public static UnitListGrid selectedUnitGrid;
	public static UnitListGrid leaderUnitGrid;

	List<IDictionary> listUnit;
	int leaderUnitNo;
	int unitNum;
	GameObject model;
	List<GameObject> listObjModel = new List<GameObject>();

	GameObject LoadingWaitCanvas;
	int selectedListUnitKey;

	float contentWidth;
	bool isInit;

	void Awake ()
	{
		LoadingWaitCanvas = Instantiate(Resources.Load("LoadingWaitCanvas")) as GameObject;

		// isInit lets SetDetail scroll to the page of the first shown unit only once.
		isInit = true;
		selectedUnitGrid = null;
		leaderUnitGrid = null;
		selectedListUnitKey = -1;
	}

	IEnumerator Start ()
	{
		contentWidth = scrollRect.transform.parent.GetComponent<RectTransform>().sizeDelta.x;

		string subUrl = Const.dicApiUrlSub[API_TYPE.GET_UNIT_LIST] + "?sid=" + GlobalParam.GetInstance().GetSid();
		WWW www = GlobalParam.GetInstance().AccessPhp(subUrl, null);
		yield return www;
		if(www.error != null)
			yield break;

		string[] res_list = GlobalParam.GetInstance().ResListCheck(www);
		// res_list[0] is a status code. A negative value, or a network error above, stops the
		// coroutine before the loading canvas is destroyed.
		if(int.Parse(res_list[0]) < 0)
			yield break;

		string res = GlobalParam.GetInstance().DecryptAES128(res_list[1]);
		IList json = (IList) MiniJSON.Json.Deserialize(res);
		listUnit = GlobalParam.GetInstance().GetKumaListAtDicionary(json);
		unitNum = json.Count;
		
		// res_list[2] holds the current leader's unit number, which is compared with each entry's
		// "no" below.
		leaderUnitNo = int.Parse(res_list[2]);

		Dictionary<int, Sprite> dicSpriteIconBack = new Dictionary<int, Sprite>();

		int listUnitKey = 0;
		foreach(IDictionary unit in listUnit) {
			int unitNo = (int)(long)unit["no"];
			Sprite spriteIcon = Resources.Load<Sprite>(Const.PATH_IMAGE_ANIMAL + unitNo);

			int rarity = (int)(long)unit["rarity"];
			// Back sprites are cached by rarity, so each rarity's sprite is loaded once however
			// many units share it.
			if(!dicSpriteIconBack.ContainsKey(rarity)) {
				dicSpriteIconBack[rarity] = Resources.Load<Sprite>(Const.PATH_IMAGE_ANIMAL + "back" + rarity);
			}

			string strUnitParam;
			// Only entries with having == 1 get the level, score and coin caption; the others get
			// an empty caption.
			if((int)(long)unit["having"] == 1) {
				strUnitParam = "Lv " + (long)unit["level"] + "\n" + "S: " + (long)unit["score"] + "\n" + "C: " + (long)unit["coin"];
			}
			else {
				strUnitParam = string.Empty;
			}

			GameObject insUnitGrid = Instantiate(objUnitGrid) as GameObject;
			insUnitGrid.transform.SetParent(transUnitGridContent, false);

			UnitListGrid unitListGrid = insUnitGrid.GetComponent<UnitListGrid>();
			unitListGrid.Set(listUnitKey, spriteIcon, dicSpriteIconBack[rarity], strUnitParam);
			listObjModel.Add(Resources.Load<GameObject>(Const.PATH_MODEL_ANIMAL + "c" + unitNo + "/c" + unitNo));

			// Selecting the leader's cell here lets Update show its detail on the next frame.
			if(unitNo == leaderUnitNo) {
				unitListGrid.Select();
				unitListGrid.SetLeader();
			}

			insUnitGrid.SetActive(true);
			listUnitKey++;
		}
		
		Destroy(LoadingWaitCanvas, 0.5f);
	}

	void Update () {
		// Comparing with selectedListUnitKey runs SetDetail once per change of selection rather
		// than every frame. The -1 set in Awake makes the first selection always count as a
		// change.
		if(selectedUnitGrid != null && selectedListUnitKey != selectedUnitGrid.listUnitKey) {
			int listUnitKey = selectedUnitGrid.listUnitKey;
			SetDetail(listUnitKey);
			selectedListUnitKey = listUnitKey;
		}
	}


	// 詳細表示セット
	void SetDetail (int _listUnitKey)
	{
		IDictionary unit = listUnit[_listUnitKey];

		textDetail[0].text = unit["name"].ToString();
		textDetail[1].text = unit["level"].ToString() + " / " + unit["max_level"].ToString();
		textDetail[2].text = unit["score"].ToString();
		textDetail[3].text = unit["coin"].ToString();
		textDetail[4].text = unit["ex"].ToString();
		textDetail[5].text = unit["s_ex"].ToString();
		textDetail[6].text = unit["a_ex"].ToString();

		int rarity = (int)(long)unit["rarity"];
		// Enables the first rarity stars. For example, rarity 3 with 5 star images enables indices
		// 0 to 2 and disables 3 and 4.
		for(int i=0; i<imageRarityStars.Length; i++) {
			if(i < rarity) {
				imageRarityStars[i].enabled = true;
			}
			else {
				imageRarityStars[i].enabled = false;
			}
		}

		// The previous model is destroyed first, so only one model sits under transModelPos.
		if(model != null) {
			Destroy(model);
		}
		model = Instantiate(listObjModel[_listUnitKey]) as GameObject;
		model.transform.SetParent(transModelPos, false);
		model.transform.FindChild("kuma.mdl").GetComponent<kumaAnime>().isOff = true;

		if(isInit) {
			// Integer division picks the page. With IconNumAtPage 8, key 19 is on page 2, so the
			// content shifts left by 2 × contentWidth. The shift is then clamped to -sizeDelta.x
			// so the content cannot scroll past its own width.
			float calVal = contentWidth * (_listUnitKey / IconNumAtPage) * (-1);
			if( transUnitGridContent.sizeDelta.x * (-1) > calVal ) {
				calVal = transUnitGridContent.sizeDelta.x * (-1);
			}

			transUnitGridContent.anchoredPosition = new Vector2(calVal, 0f);
			isInit = false;
		}
	}

	//リーダーセット
	IEnumerator SetLeader ()
	{
		string unitNo = listUnit[selectedUnitGrid.listUnitKey]["no"].ToString();

		string subUrl = "set_leader.php" + "?sid=" + GlobalParam.GetInstance().GetSid() + "&leader=" + unitNo;
		WWW www = GlobalParam.GetInstance().AccessPhp(subUrl, null);
		yield return www;
		if(www.error != null)
			yield break;

		string[] res_list = GlobalParam.GetInstance().ResListCheck(www);
		if(int.Parse(res_list[0]) < 0)
			yield break;

		// The grid is marked as leader only after the server returns a non-negative status.
		selectedUnitGrid.SetLeader();
	}

	public void OnClickSetLeader ()
	{
		StartCoroutine("SetLeader");
	}
}
