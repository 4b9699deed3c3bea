/*
 * Represents one small cube at grid position x, y, z in a block with cubeNum cubes per side. Its
 * faces sit in arrMainPlane, indexed by PLANE value. SetPlaneDeactive hides faces by position. The
 * SetAnimal variants, GetPlaneRandom and SetDicCubePlane act only on faces that are still active.
 * SetDicCubePlane keys each active face by the direction GetCurrentPlane reports relative to the
 * parent.
 */
using UnityEngine;
using System.Collections.Generic;

public class MainCube : MonoBehaviour {

	public MainCubePlane[] arrMainPlane;

	[System.NonSerialized] public int x;
	[System.NonSerialized] public int y;
	[System.NonSerialized] public int z;

	public Dictionary<PLANE, MainCubePlane> dicCubePlane = new Dictionary<PLANE, MainCubePlane>();


	void Start () {

	}
	

	void Update () {
	}


	/// <summary>
	/// 外側でないPLANEの描画を消す
	/// </summary>
	public void SetPlaneDeactive()
	{
		// 各Planeが全ての面に描画されなければPlaneを非表示化する
		for (int i = 0; i < arrMainPlane.Length; i++) {


			// A y of 0 hides TOP and a y of cubeNum-1 hides BOTTOM, and x and z follow the same
			// pattern. With cubeNum 1 every coordinate is 0, so only TOP, RIGHT and BACK are
			// hidden.
			if (this.y == 0) {
				arrMainPlane[(int)PLANE.TOP].gameObject.SetActive (false);
			}
			else if (this.y == MainStatics.cubeNum-1) {
				arrMainPlane[(int)PLANE.BOTTOM].gameObject.SetActive (false);
			}


			if (this.x == 0) {
				arrMainPlane[(int)PLANE.RIGHT].gameObject.SetActive (false);
			}
			else if (this.x == MainStatics.cubeNum-1) {
				arrMainPlane[(int)PLANE.LEFT].gameObject.SetActive (false);
			}



			if (this.z == 0) {
				arrMainPlane[(int)PLANE.BACK].gameObject.SetActive (false);
			}
			else if (this.z == MainStatics.cubeNum-1) {
				arrMainPlane[(int)PLANE.FRONT].gameObject.SetActive (false);
			}

		}

	}



	/// <summary>
	/// 並び替える<para />
	/// 数秒後に揃った場合はScoreを加算する<para />
	/// </summary>
	public void SetAnimal(PLANE _plane)
	{
		if (arrMainPlane [(int)_plane].gameObject.activeSelf) {
			arrMainPlane [(int)_plane].SetAnimal ();
		}

	}



	/// <summary>
	/// 指定したidxのAnimalをセットする
	/// </summary>
	public void SetAnimal(PLANE _plane, int _idx)
	{
		if (arrMainPlane [(int)_plane].gameObject.activeSelf) {
			arrMainPlane [(int)_plane].SetAnimal (_idx);
		}
	}




	/// <summary>
	/// _idxIgnoreを無視してAnimalをセットする
	/// </summary>
	public void SetAnimalIgnore(PLANE _plane, int _idxIgnore)
	{
		if (arrMainPlane [(int)_plane].gameObject.activeSelf) {
			arrMainPlane [(int)_plane].SetAnimalIgnore (_idxIgnore);
		}
	}



	/// <summary>
	/// _listIdxIgnoreを無視してAnimalをセットする
	/// </summary>
	public void SetAnimalIgnore(PLANE _plane, List<int> _listIdxIgnore)
	{

		// 無視リストがなかったら通常で描画
		if (_listIdxIgnore.Count == 0) {
			// An empty ignore list behaves exactly like the plain SetAnimal.
			SetAnimal(_plane);
			return;
		}


		if (arrMainPlane [(int)_plane].gameObject.activeSelf) {
			arrMainPlane [(int)_plane].SetAnimalIgnore (_listIdxIgnore);
		}
	}



	/// <summary>
	/// ランダムでアクティベートされたPlaneを取得する
	/// </summary>
	public MainCubePlane GetPlaneRandom()
	{
		List<int> listActivePlaneIdx = new List<int> ();

		for (int i = 0; i < arrMainPlane.Length; i++) {
			// Only active faces with no animal count; null is returned when none is free.
			if (arrMainPlane [i].gameObject.activeSelf && arrMainPlane [i].animal == null) {
				listActivePlaneIdx.Add (i);
			}
		}

		if (listActivePlaneIdx.Count > 0) {
			int ran = Random.Range (0, listActivePlaneIdx.Count);
			return arrMainPlane [listActivePlaneIdx [ran]];
		} else {
			return null;
		}
	}





	/// <summary>
	/// Dictionaryセット
	/// </summary>
	public void SetDicCubePlane()
	{
		// Rebuilt from scratch on each call; Dictionary.Add throws if two active faces report the
		// same PLANE.
		dicCubePlane.Clear ();

		// PLANEを取得して辞書にAddする
		for (int i = 0; i < arrMainPlane.Length; i++) {

			if (arrMainPlane [i].gameObject.activeSelf) {
				PLANE plane = arrMainPlane[i].GetCurrentPlane(transform.parent);
				dicCubePlane.Add (plane, arrMainPlane[i]);
			}
		}
	}




	/// <summary>
	/// Counts how many of the coordinates lie on the boundary (0 or cubeNum-1): 3 for a corner, 2
	/// for an edge, 1 for a face and 0 inside. For example, cubeNum 3 at (0, 1, 2) gives 2.
	/// </summary>
	private int GetPlaneNum(int _x, int _y, int _z, int _cubeNum)
	{


		int ret = 0;

		// キューブの大きさ
		int cube = _cubeNum - 1;

		// 外側と判定されるインデックス

		if (_x == 0 || _x == cube) {
			if (_y == 0 || _y == cube) {
				if (_z == 0 || _z == cube) {
					ret = 3;
				} else {
					ret = 2;
				}
			} else if (_z == 0 || _z == cube) {
				ret = 2;
			} else {
				ret = 1;
			}
		} else if (_y == 0 || _y == cube) {
			if (_z == 0 || _z == cube) {
				ret = 2;
			} else {
				ret = 1;
			}
		} else if (_z == 0 || _z == cube) {
			ret = 1;
		} else {
			ret = 0;
		}

		return ret;

	}




}
