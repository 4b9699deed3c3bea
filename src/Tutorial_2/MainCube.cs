/*
 * Represents one cube in a grid of cubeNum per side and manages its faces, each a MainCubePlane
 * stored in arrMainPlane at the position of its PLANE value. The public x, y and z fields give its
 * grid position. SetPlaneDeactive uses them to hide faces on the grid's edges, and the placement
 * methods act only on faces that are still active. SetDicCubePlane rebuilds a map from the
 * direction each active face currently points, relative to the parent, to that face.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Tutorial_2
{
	/// <summary>
	/// ゲームキューブクラス
	/// </summary>
	public class MainCube : MonoBehaviour {

		/// <summary>
		/// Indexed by casting a PLANE value, so the array order must match the PLANE enum.
		/// </summary>
		public MainCubePlane[] arrMainPlane;		// このキューブのPlaneを保持する配列
		
		[System.NonSerialized]
		public int x;								// 縦
		[System.NonSerialized]
		public int y;								// 横
		[System.NonSerialized]
		public int z;								// 奥行
		
		public Dictionary<PLANE, MainCubePlane> dicCubePlane = new Dictionary<PLANE, MainCubePlane>();	// Planeを管理するディクショナリ

		void Start () {
			
		}
		
		void Update () {
			
		}
		
		/// <summary>
		/// キューブの位置から、非表示にする面を決める。
		/// </summary>
		public void SetPlaneDeactive(){
			// On the first index of an axis one face is hidden and on the last index the opposite
			// one; with cubeNum 1 both conditions hold at index 0, and the else-if hides only TOP,
			// RIGHT and BACK.
			for(int i=0; i<arrMainPlane.Length; i++){
				if(y==0){
					arrMainPlane[(int)PLANE.TOP].gameObject.SetActive(false);				// 上面は非表示
				}else if(y==MainStatics.cubeNum-1){
					arrMainPlane[(int)PLANE.BOTTOM].gameObject.SetActive(false);				// 底面は非表示
				}
				if(x==0){
					arrMainPlane[(int)PLANE.RIGHT].gameObject.SetActive(false);				// 右側
				}else if(x==MainStatics.cubeNum-1){
					arrMainPlane[(int)PLANE.LEFT].gameObject.SetActive(false);				// 左側
				}
				if(z==0){
					arrMainPlane[(int)PLANE.BACK].gameObject.SetActive(false);				// 奥側
				}else if(z==MainStatics.cubeNum-1){
					arrMainPlane[(int)PLANE.FRONT].gameObject.SetActive(false);				// 手前側
				}
			}
		}

		/// <summary>
		/// 指定の面に動物を置く。配列番号はランダム
		/// </summary>
		/// <param name="_plane">指定面</param>
		public void SetAnimal(PLANE _plane){
			// A hidden face is skipped silently, so no animal is placed on it.
			if(arrMainPlane[(int)_plane].gameObject.activeSelf){
				arrMainPlane[(int)_plane].SetAnimal();
			}
		}

		/// <summary>
		/// 指定Indexで指定位置に動物を置く
		/// </summary>
		/// <param name="_plane">Plane</param>
		/// <param name="_idx">配列Index</param>
		public void SetAnimal(PLANE _plane, int _idx){
			if(arrMainPlane[(int)_plane].gameObject.activeSelf){
				arrMainPlane[(int)_plane].SetAnimal(_idx);
			}
		}

		/// <summary>
		/// 指定面に動物を置く。配列番号は指定以外でランダム。
		/// </summary>
		/// <param name="_idxIgnore">指定配列Index</param>
		public void SetAnimalIgnore(PLANE _plane, int _idxIgnore){
			if(arrMainPlane[(int)_plane].gameObject.activeSelf){
				arrMainPlane[(int)_plane].SetAnimalIgnore(_idxIgnore);
			}
		}

		/// <summary>
		/// 指定面に動物を置く。配列番号は指定以外でランダム。
		/// </summary>
		/// <param name="_listIdxIgnore">指定IndexのList</param>
		public void SetAnimalIgnore(PLANE _plane, List<int> _listIdxIgnore){
			//listIdxIgnoreに何も入っていなかったら
			if(_listIdxIgnore.Count==0){
				// An empty ignore list falls back to an unrestricted random placement, which still
				// checks that the face is active.
				SetAnimal(_plane);					//ignoreせずランダム
				return;
			}

			if(arrMainPlane[(int)_plane].gameObject.activeSelf){
				arrMainPlane[(int)_plane].SetAnimalIgnore(_listIdxIgnore);
			}
		}

		/// <summary>
		/// 配置していないPlaneをランダムで取得する
		/// </summary>
		/// <returns>未配置プレーン</returns>
		public MainCubePlane GetPlaneRandom(){
			//表示されてる面で動物をセットしていないものを探す
			List<int> listIdxEmpty = new List<int>();
			for(int i=0; i<arrMainPlane.Length; i++){
				// A face counts as free when it is active and its animal reference is null.
				if (arrMainPlane [i].gameObject.activeSelf && arrMainPlane [i].animal == null){
					listIdxEmpty.Add (i);
				}
			}
			if(listIdxEmpty.Count>0){
				int rndIdx=Random.Range (0,listIdxEmpty.Count);
				return arrMainPlane[listIdxEmpty[rndIdx]];
			}
			// Null means every active face already holds an animal.
			return null;
		}

		/// <summary>
		/// Cubeの配置を座標ベースで検出してディクショナリに格納する。
		/// </summary>
		public void SetDicCubePlane(){
			// Clearing first keeps faces that have turned since the last call from staying under
			// their old directions; two active faces reporting the same direction would make Add
			// throw.
			dicCubePlane.Clear();			// 初期化
			for (int i = 0; i < arrMainPlane.Length; i++) {
				if (arrMainPlane [i].gameObject.activeSelf) {
					//表示されてる面で
					PLANE type = arrMainPlane [i].GetCurrentPlane(this.transform.parent);
					dicCubePlane.Add(type, arrMainPlane[i]);
				}
			}
		}

		/// <summary>
		/// 0，2面配置を許容した配置数：配置数を返す
		/// この数で動物の描画面を切り替える
		/// </summary>
		/// <returns>The plane number.</returns>
		/// <param name="_x">X.</param>
		/// <param name="_y">Y.</param>
		/// <param name="_z">Z.</param>
		/// <param name="_cubeNum">Cube number.</param>
		private int GetPlaneNum(int _x, int _y, int _z, int _cubeNum){
			// Counts how many of the three coordinates lie on the grid's edge, 0 or cubeNum-1: 3
			// at a corner, 2 on an edge, 1 on a face and 0 inside. With cubeNum 11, (0,5,10) gives
			// 2.
			int planeNum = 0;
			int lastNum = _cubeNum-1;
			if(_x==0||_x==lastNum){
				//第一要素が0か10なら
				if(_y==0||_y==lastNum){
					//第二要素が0か10なら
					if(_z==0||_z==lastNum){
						//第三要素が0か10なら3
						planeNum = 3;
					}else{
						//第三要素が1～9なら2
						planeNum = 2;
					}
				}else{
					//第二要素が1～9なら
					if(_z==0||_z==lastNum){
						//第三要素が0か10なら2
						planeNum = 2;
					}else{
						//第三要素が1～9なら1
						planeNum = 1;
					}
				}
			}else{
				//第一要素が1～9なら
				if(_y==0||_y==lastNum){
					//第二要素が0か10なら
					if(_z==0||_z==lastNum){
						//第三要素が0か10なら2
						planeNum = 2;
					}else{
						//第三要素が1～9なら1
						planeNum = 1;
					}
				}else{
					//第二要素が1～9なら
					if(_z==0||_z==lastNum){
						//第三要素が0か10なら1
						planeNum = 1;
					}else{
						//第三要素が1～9なら0
						planeNum = 0;
					}
				}

			}

			return planeNum;
		}

		
	}
}
