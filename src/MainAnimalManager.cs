/*
 * Loads the bears the player can use from the server, keeps their prefabs in listObjAnimal and
 * draws bear indices for the puzzle. LoadHavingAnimalList must finish, with isLoading turned
 * false, before the drawing methods run, because they index that list and use idxLeaderAnimal. The
 * first-set methods build the opening lineup with the leader in slot 0. The per-spawn methods read
 * the public listIdxAnimalOnCube to decide which kinds may appear next.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using MiniJSON;

public class MainAnimalManager : MonoBehaviour {

	[SerializeField, Tooltip("くまの頭上で回るアイコンオブジェクト\n0：タイムボーナス\n1：スコアボーナス\n2：コインボーナス")]
    public GameObject[] objIconActiveBonus;

	[System.NonSerialized]
	public int animalNum;

	[System.NonSerialized] public MainAnimal leaderAnimal;

	// リーダーのインデックス
	private int idxLeaderAnimal;

	// リーダー出現率
	[SerializeField, Tooltip("リーダー出現率")] public int leaderAddPer = 20;

	private List<GameObject> listObjAnimal = new List<GameObject> ();

	[System.NonSerialized]
	public bool isLoading = true;

	[System.NonSerialized]
	public List<int> listIdxAnimalOnCube = new List<int>();

	[System.NonSerialized]
	public List<MainAnimal> listAnimalOnCube = new List<MainAnimal>();

    void Start ()
	{
    }
	
	void Update ()
	{
        



    }


	/// <summary>
	/// リスト取得
	/// </summary>
	public List<GameObject> GetListObjAnimal()
	{
		return listObjAnimal;
	}


	/// <summary>
	/// インデックスからオブジェクト取得
	/// </summary>
	public GameObject GetObjAnimal(int _idx)
	{
		return listObjAnimal [_idx];
	}


	/// <summary>
	/// Returns defaultSetKind indices with the leader first, then non-leaders drawn without
	/// replacement. If the pool empties first, the rest keep 0; for example, 3 bears with leader 1
	/// and defaultSetKind 4 can give {1, 2, 0, 0}.
	/// </summary>
	public int[] GetIdxAnimalFirstSet()
	{
        List<int> listIdx = new List<int> ();
		int[] arrIdx = new int[MainStatics.defaultSetKind];

		// リーダー設置
		arrIdx [0] = this.idxLeaderAnimal;

		// リーダー以外を追加
		for (int i = 0; i < listObjAnimal.Count; i++){
            if (i != this.idxLeaderAnimal){
				listIdx.Add (i);
			}
		}

		// リーダー含め、セット種類数まで抽選
		for (int i = 1; i < MainStatics.defaultSetKind; i++) {

			int idx = UnityEngine.Random.Range (0, listIdx.Count);
			arrIdx [i] = listIdx [idx];

			listIdx.RemoveAt (idx);

			// なくなったら作るのやめる
			if (listIdx.Count <= 0) {
				break;
			}
		}

		return arrIdx;
    }	
	
	
	/// <summary>
	/// Fills defaultSetPair slots using defaultSetKind kinds. First it collects distinct kinds into
	/// listIdx. Then each slot picks a kind from listIdx, and a kind is dropped once it has filled
	/// its share.
	/// </summary>
	public int[] GetIdxAnimalFirstSetDuplication()
	{

		List<int> listIdx = new List<int> ();
		int[] arrIdx = new int[MainStatics.defaultSetPair];

		// リーダー設置
		arrIdx [0] = this.idxLeaderAnimal;

		// The leader is seeded into the kind pool, so it is always one of the kinds and its slot 0
		// counts toward its cap.
		listIdx.Add (this.idxLeaderAnimal);

		// くまリストからリーダー以外のくまをリストアップ


		// リーダー含め、セット種類数まで抽選
		if (MainStatics.defaultSetKind>1) {

			int loopProtect = 100;

			// A kind already in listIdx, the leader included, is not added twice; the counter caps
			// the loop at about 100 draws.
			while (listIdx.Count < MainStatics.defaultSetKind) {
				int idx = UnityEngine.Random.Range (0, listObjAnimal.Count);
				if(!listIdx.Contains(idx)){
					listIdx.Add (idx);
				}
				loopProtect--;

				if(loopProtect<0){
					Debug.Log("Loop!!");
					break;
				}
			}
		}



		if (MainStatics.defaultSetPair > 1) {



			// Each kind drawn may fill at most this many slots; with 7 slots and 3 kinds it is
			// ceil(7/3) = 3.
			int hikisetsu = Mathf.CeilToInt((float)MainStatics.defaultSetPair / listIdx.Count); // 切り上げ
			

			// Example: 5 slots and 2 kinds give a cap of 3, and the leader in slot 0 can take two
			// more slots before it is removed.
			for (int i = 1; i < MainStatics.defaultSetPair; i++) {
				int ranIdx = UnityEngine.Random.Range (0, listIdx.Count);
				arrIdx [i] = listIdx[ranIdx];

				int count = 0;
				// Only the slots filled so far count toward the cap.
				for(int j = 0; j <= i; j++){
					if(arrIdx[j] == listIdx[ranIdx]){
						count++;
					}
				}

				if(count >= hikisetsu){			
						listIdx.RemoveAt (ranIdx);				
				}
				
			}


		}

		return arrIdx;




    }	


	public GameObject GetObjAnimalAtRandom()
	{
		// Any loaded bear, the leader included, has an equal chance here.
		return listObjAnimal [UnityEngine.Random.Range (0, listObjAnimal.Count)];
	}


	/// <summary>
	/// 利用できるくまリストをロード
	/// </summary>
	public IEnumerator LoadHavingAnimalList() {

        string url = Const.dicApiUrlSub[API_TYPE.GET_ANIMAL_FOR_PUZZLE] + "?sid=" + GlobalParam.GetInstance().GetSid()+"&version="+GlobalParam.GetInstance().GetAppVersion();

		// A network error is handed to MainManager.SetAccessError on this same object.
		GlobalParam.GetInstance ().isJumpAtError = false;
		WWW www = GlobalParam.GetInstance().AccessPhp(url, null);

		yield return www;

		if(www.error != null){
			// エラーの場合エラー画面へ遷移する
			MainManager manager = GetComponent<MainManager>();
			manager.SetAccessError(MainManager.ACCESS_ERROR_TYPE.GET_ANIMAL);
			yield break;
		}

		string[] res_list = GlobalParam.GetInstance().ResListCheck(www);

		int resCode = int.Parse(res_list[0]);

		if (resCode == 0) {
			string resAnimal = GlobalParam.GetInstance().DecryptAES128(res_list[1]);
			Dictionary<string, System.Object> res = Json.Deserialize(resAnimal) as Dictionary<string, System.Object>;

			IList listAnimal = (IList)res["animal"];
			foreach(IDictionary row in listAnimal)
			{
				Dictionary<string, System.Object> dicAnimal = (Dictionary<string, System.Object>)row;
				// JSON numbers arrive as long and are narrowed to int.
				int no = (int)(long)dicAnimal["no"];

				string path = Const.PATH_MODEL_ANIMAL + "c" + no + "/c" + no;

				// Bears with no prefab at PATH_MODEL_ANIMAL + cN/cN are skipped, so list indices
				// are positions in this list, not bear numbers.
				GameObject go = Resources.Load (path, typeof(GameObject)) as GameObject;

				if (go == null) {
					continue;
				}

				MainAnimal animal = go.GetComponent<MainAnimal> ();

				// 情報をセットする
				animal.no = no;
				// The server values are written onto the MainAnimal component of the loaded
				// prefab.
				animal.baseScore = (int)(long)dicAnimal["score"];
				animal.baseCoin = (int)(long)dicAnimal["coin"];
				animal.skillType = (SKILL_TYPE)(int)(long)dicAnimal["s_t"];
				animal.skillVal = (int)(long)dicAnimal["s_v"];
				animal.skillExplain = (string)dicAnimal["s_ex"];
				animal.skillComment = (string)dicAnimal["s_com"];
				animal.activeBonusType = (ACTIVE_BONUS_TYPE)(int)(long)dicAnimal["a_t"];
				animal.activeBonusVal = (int)(long)dicAnimal["a_v"];

				this.listObjAnimal.Add (go);


				// If no loaded bear matches leaderNo, idxLeaderAnimal keeps its default of 0.
				if (no == MainStatics.leaderNo) {
					this.leaderAnimal = animal;
					idxLeaderAnimal = this.listObjAnimal.Count - 1;
				}
			}
			// isLoading turns false only on success; an error code leaves it true and loads the
			// Error scene.
			isLoading = false;
		} else {
			Application.LoadLevel ("Error");
		}



	}
	
	
	
	/// <summary>
	/// 次の抽選でくまが重なるのを無くす
	/// </summary>
	public int GetIdxAnimalAtRandomIgnoreOnCube()
	{
        // リーダーがいない場合はランダムで抽選
        if (!listIdxAnimalOnCube.Contains(this.idxLeaderAnimal))
        {
            // With leaderAddPer 20, the leader gets a 20 in 100 chance whenever it is not already
            // on the cube.
            int ran = UnityEngine.Random.Range(0, 100);

            if (ran < leaderAddPer)
            {
                return this.idxLeaderAnimal;
            }
        }

        // くまリストからキューブ上にいないくまをランダム抽選
		int idx = 0;
		// Redraws until an index is not on the cube; on the 101st draw, that draw is returned even
		// if it is on the cube.
		int loopCount = 0;
		while (true) {
			loopCount++;
			idx = UnityEngine.Random.Range (0, listObjAnimal.Count);
			if (!listIdxAnimalOnCube.Contains (idx) || loopCount > 100) {
				break;
			}
		}

		return idx;
	}




	/// <summary>
	/// 次にでるくまを抽出する
	/// </summary>
	public int GetIdxAnimalAtRandom()
	{

		// 既に抽選に出ているくまを抽出
		List<int> listAnimalOnCubeIdx = new List<int>();

		int type = 0, idx = 0;

		// type ends up as the number of distinct indices on the cube.
		foreach (int idxOnCube in listIdxAnimalOnCube) {

			// くまの種類をカウントする
			if (!listAnimalOnCubeIdx.Contains (idxOnCube)) {
				type++;
				listAnimalOnCubeIdx.Add (idxOnCube);
			}
		}

		// くまが一匹もいない
		if (type == 0) {

			// くまの種類が一種類
			if (MainStatics.defaultSetKind <= 1) {
				idx = this.idxLeaderAnimal;
            }
			else
			{
                // くまの種類が複数あるので条件で抽選
                idx = GetIdxAnimalAtRandomIgnoreOnCube();
			}
		}
		// くまの種類がくま缶の設置でMAX
		else if (type >= MainStatics.defaultSetKind) {
            // こうなったら、表示数同じのがあっても関係なくなる
            int ranON = UnityEngine.Random.Range(0, listIdxAnimalOnCube.Count);
            idx = listIdxAnimalOnCube[ranON];
		}
		else {
            // くまの種類が複数あるので条件で抽選
            idx = GetIdxAnimalAtRandomIgnoreOnCube();
		}
		
		return idx;
	}






}
