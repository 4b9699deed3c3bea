/*
 * Loads the animals the tutorial uses and draws which kind goes where. LoadHavingAnimalList asks
 * the server, decrypts and parses the JSON reply, loads one prefab per animal number, fills its
 * MainAnimal fields and appends it to listObjAnimal. A position in that list is the kind index
 * that every draw method returns and that listIdxAnimalOnCube holds. The leader's position is
 * stored in idxLeaderAnimal during loading, and isLoading turns false only after a successful
 * reply, so the draws depend on the loader having finished.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using MiniJSON;

namespace Tutorial_2
{
	/// <summary>
	/// 動物の管理クラス
	/// </summary>
	public class MainAnimalManager : MonoBehaviour {	

		/// <summary>
		/// くまの頭上で回るアイコンオブジェクト
		/// 0：タイムボーナス
		/// 1：スコアボーナス
		/// 2：コインボーナス
		/// </summary>
		[Tooltip("くまの頭上で回るアイコンオブジェクト\n0：タイムボーナス\n1：スコアボーナス\n2：コインボーナス")]
		public GameObject[] objIconActiveBonus;

		/// <summary>
		/// ゲーム内で使う動物の数
		/// </summary>
		[System.NonSerialized]
		public int animalNum;
		
		[System.NonSerialized]
		public MainAnimal leaderAnimal;				// ゲーム内で使うリーダー動物オブジェクト

		/// <summary>
		/// リーダーの配列番号
		/// </summary>
		private int idxLeaderAnimal;	

		/// <summary>
		/// リーダー出現率
		/// </summary>
		[Tooltip("リーダー出現率")]
		public int leaderAddPer = 20;

		/// <summary>
		/// キューブ上に置かれているキャラの配列番号
		/// </summary>
		[System.NonSerialized]
		public List<int> listIdxAnimalOnCube=new List<int>();

		/// <summary>
		/// キューブ上に置かれているキャラのList
		/// </summary>
		[System.NonSerialized]
		public List<MainAnimal> listAnimalOnCube=new List<MainAnimal>();

		/// <summary>
		/// 最終的な全キャラのList
		/// </summary>
		private List<GameObject> listObjAnimal=new List<GameObject>();

		/// <summary>
		/// データのロード中か
		/// </summary>
		[System.NonSerialized]
		public bool isLoading=true;

		void Start () {
		
		}

		void Update () {
		
		}

		/// <summary>
		/// キャラクター一覧のリストを取得
		/// </summary>
		/// <returns>キャラクター一覧</returns>
		public List<GameObject> GetListObjAnimal(){
			return listObjAnimal;
		}
		
		/// <summary>
		/// キャラクターオブジェクトをIndexで取得
		/// </summary>
		/// <param name="_idx">Index</param>
		/// <returns>キャラクターオブジェクト</returns>
		public GameObject GetObjAnimal(int _idx){
			return listObjAnimal[_idx];
		}
		
		/// <summary>
		/// 1フィーバー分の first set 用の キャラクター取得
		/// </summary>
		/// <returns>キャラクター情報の入った配列</returns>
		public int[] GetIdxAnimalFirstSet(){
			// Each draw removes its pick from this pool, so the slots after the leader hold
			// distinct kinds.
			List<int> list=new List<int>();		//リーダー以外の
			int[] arrReturn=new int[MainStatics.defaultSetKind];
			arrReturn[0]=idxLeaderAnimal;

			for(int i=0;i<listObjAnimal.Count;i++){
				if(i!=idxLeaderAnimal){
					list.Add(i);
				}
			}
			// Example: five loaded kinds, leader at index 2, defaultSetKind 3: the pool is
			// {0,1,3,4} and two distinct entries fill slots 1 and 2. If the pool empties first,
			// the remaining slots keep their default 0.
			for(int i=1;i<MainStatics.defaultSetKind;i++){
				int idx=UnityEngine.Random.Range(0, list.Count);
				arrReturn[i]=list[idx];
				list.RemoveAt(idx);
				if(list.Count <=0){
					break;
				}
			}

			return arrReturn;
		}

		/// <summary>
		/// first set用に配置するキャラを重複させて取得する
		/// </summary>
		/// <returns>キャラクター情報の入った配列</returns>
		public int[] GetIdxAnimalFirstSetDuplication(){
			List<int> list=new List<int>();		//リーダーと抽選の中で重複を避けたリスト
			int[] arrReturn=new int[MainStatics.defaultSetPair];
			arrReturn[0]=idxLeaderAnimal;
			list.Add(idxLeaderAnimal);			//リーダーは十分な偏りを得るために、listに必ず入れておいて再抽選で当たらないようにする。

			//defaultSetKind が2以上ならまず種類を決める
			if(MainStatics.defaultSetKind>1){
				// The loop can only finish normally when at least defaultSetKind kinds are loaded;
				// otherwise it stops after 101 draws and the pool keeps fewer kinds.
				int count=100;		//無限ループ対策の上限回数
				while(list.Count<MainStatics.defaultSetKind){
					int rndIdx=UnityEngine.Random.Range(0,listObjAnimal.Count);		//ランダムで取得したIndex
					// A kind already in the list, the leader included, is not added twice.
					if(!list.Contains(rndIdx)){					//重複回避
						list.Add(rndIdx);
					}
					//無限ループ対策。数回やっても決まらなかったら無理やり。普通なら10回以内に決まる。
					count--;
					if(count<0){
						Debug.Log ("Loop!!");
						break;
					}
				}
			}
			//抽選決定方法
			if(MainStatics.defaultSetPair>1){
				// Cap per kind drawn, e.g. 7 pairs over 3 kinds gives ceil(2.33)=3 uses before a
				// kind leaves the pool.
				int ave=Mathf.CeilToInt((float)MainStatics.defaultSetPair/list.Count);		//平均的な回数
				// Slot 0 already holds the leader and is counted, so with a cap of 3 the leader
				// can be drawn only twice more. Pool size times the cap is at least
				// defaultSetPair, so a kind with uses left is still in the pool at every draw.
				for(int i=1;i<MainStatics.defaultSetPair;i++){
					int listIdx=UnityEngine.Random.Range(0,list.Count);			//listに記されたindexをランダムで決める
					int rndIdx=list[listIdx];									//そのランダムで出したlistの中身
					arrReturn[i]=rndIdx;										//rndIdxを入れる
					int countNum=0;												//偏りカウント用
					// Only the slots filled so far are counted.
					for(int j=0;j<=i;j++){
						if(arrReturn[j]==rndIdx){
							countNum++;
						}
					}
					//listの中身が平均以上ならリストから消し去る
					if(countNum >= ave){
						list.RemoveAt(listIdx);
					}
				}
			}
			return arrReturn;
		}

		/// <summary>
		/// キャラクター配列のIndexからランダムで取得
		/// </summary>
		/// <returns>キャラクター番号</returns>
		public GameObject GetObjAnimalAtRandom(){
			int rndIdx=UnityEngine.Random.Range(0, listObjAnimal.Count);
			return listObjAnimal[rndIdx];
		}

		/// <summary>
		/// サーバーに捕まえている動物を問い合わせる。
		/// </summary>
		/// <returns>IEnumerator</returns>
		public IEnumerator LoadHavingAnimalList(){
			string url=Const.dicApiUrlSub[API_TYPE.GET_ANIMAL_FOR_TUTORIAL]
			           +"?sid="+GlobalParam.GetInstance().GetSid()
			           +"&version="+GlobalParam.GetInstance().GetAppVersion()
						;
			GlobalParam.GetInstance().isJumpAtError=false;
			WWW www=GlobalParam.GetInstance().AccessPhp(url, null);
			yield return www;
			// On a transport error the failure goes to MainManager on the same object and the
			// coroutine ends with isLoading still true.
			if(www.error!=null){
				//データロードエラー
				MainManager manager=GetComponent<MainManager>();
				manager.SetAccessError(MainManager.ACCESS_ERROR_TYPE.GET_ANIMAL);
				yield break;
			}
			string[] res_list=GlobalParam.GetInstance().ResListCheck(www);
			// The first field is a result code; 0 means success, and any other value loads the
			// Error scene.
			int resCode=int.Parse(res_list[0]);
			if(resCode==0){
				//通信成功時
				string resAnimal=GlobalParam.GetInstance().DecryptAES128(res_list[1]) ;       //Animal Data
				Dictionary<string,object> res=Json.Deserialize(resAnimal) as Dictionary<string,object>;
				IList listAnimal=(IList)res["animal"];
				foreach(object row in listAnimal){
					Dictionary<string, object> dicAnimal=(Dictionary<string, object>) row;
					// MiniJSON returns integers as long, so each number is unboxed as long before
					// narrowing to int.
					int no=(int)((long) dicAnimal["no"]);
					//動物モデル読み込み
					string path=Const.PATH_MODEL_ANIMAL+"Tutorial/c"+no+"/c"+no;	
					// For animal number 5 the resource path is PATH_MODEL_ANIMAL followed by
					// Tutorial/c5/c5.
					GameObject go=Resources.Load (path, typeof(GameObject)) as GameObject;
					// A skipped number adds nothing, so list positions count only the prefabs that
					// were found.
					if(go==null){
						//定義が間違っていた場合、クライアント側で読み込む画像がなかった場合
						continue;
					}
					// The fields are written on the loaded asset's component, so copies
					// instantiated from it afterwards start with these values.
					MainAnimal animal=go.GetComponent<MainAnimal>();
					animal.no=no;
					//動物情報をNO毎に読み込み
					animal.baseScore=(int)((long) dicAnimal["score"]);
					animal.baseCoin=(int)((long) dicAnimal["coin"]);
					animal.skillType=(SKILL_TYPE)((int) ((long) dicAnimal["s_t"]));		//あまり使わない
					animal.skillVal=(int)((long) dicAnimal["s_v"]);
					animal.skillExplain=(string) dicAnimal["s_ex"];
					animal.skillComment=(string) dicAnimal["s_com"];
					animal.activeBonusType=(ACTIVE_BONUS_TYPE) ((int)((long) dicAnimal["a_t"]));
					animal.activeBonusVal=(int) ((long) dicAnimal["a_v"]);
					listObjAnimal.Add(go);
					// If no loaded number equals leaderNo, leaderAnimal stays null and
					// idxLeaderAnimal keeps its previous value, 0 at first.
					if(no==MainStatics.leaderNo){
						leaderAnimal=animal;
						idxLeaderAnimal=listObjAnimal.Count-1;
					}
				}
				int isFirst=int.Parse(res_list[2]);			//初回フラグがたった！
				// Only a value of 0 sets the flag; any other value leaves MainStatics.isFirst
				// unchanged.
				if(isFirst==0){
					MainStatics.isFirst=true;
				}
				isLoading=false;
			}else{
				Application.LoadLevel("Error");
			}
		}

		/// <summary>
		/// キューブに置くキャラ抽選
		/// </summary>
		/// <returns>抽選結果（配列番号）</returns>
		public int GetIdxAnimalAtRandomIgnoreOnCube(){	
				//リーダー優先抽選
				if(!listIdxAnimalOnCube.Contains(idxLeaderAnimal)){
					// Range(0,100) yields 0 to 99, so leaderAddPer 20 returns the leader on 20 of
					// 100 values, and only while the leader is not on the cube.
					int rndLeader=UnityEngine.Random.Range(0,100);
					if(rndLeader<leaderAddPer){
						return idxLeaderAnimal;
					}
				}
				//キューブ上に今ないやつ以外抽選
				int rndIdx=0;
				int count=0;
				while(true){
					count++;
					rndIdx=UnityEngine.Random.Range(0, listObjAnimal.Count);
					// After 101 tries the last draw is returned even if that kind is on the cube,
					// which ends the loop when every kind is already placed.
					if(!listIdxAnimalOnCube.Contains(rndIdx) || count>100){
						break;
					}
				}
				return rndIdx;
		}

		/// <summary>
		/// next set抽選
		/// キャラのキューブ上の配置によって、最適な出現率で生成
		/// </summary>
		/// <returns>抽選結果（配列番号）</returns>
		public int GetIdxAnimalAtRandom(){
			List<int> listDupliCheck=new List<int>();
			int countKind=0;			//キューブ上の種類数
			int idx=0;					//返すindex初期値
			// Counts distinct kinds; for example, entries {1,1,4} give 2.
			foreach(int _idx in listIdxAnimalOnCube){
				if(!listDupliCheck.Contains(_idx)){
					countKind++;
					listDupliCheck.Add(_idx);
				}
			}
			//種類数によって抽選
			if(countKind==0){
				//キューブ上がからっぽなら
				if(MainStatics.defaultSetKind<=1){		//初期のキューブの種類数が1なら今ないやつ抽選は無理なので
					idx=idxLeaderAnimal;				//問答無用でリーダー
				}else{									//抽選標準
					idx=GetIdxAnimalAtRandomIgnoreOnCube();
				}
			}else if(countKind>=MainStatics.defaultSetKind){
				//配置されている種類数が初期状態の種類数以上ならキューブ上にあるやつから抽選
					int rndIdx=UnityEngine.Random.Range(0,listIdxAnimalOnCube.Count);
					idx=listIdxAnimalOnCube[rndIdx];
			}else{
				//配置されている種類数が初期状態の種類数より少ないなら、置かれてないやつから抽選
				idx= GetIdxAnimalAtRandomIgnoreOnCube();
			}
			
			return idx;
		}
	}
}
