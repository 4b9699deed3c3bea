/*
 * Loads one of CutIllust/i0 to CutIllust/i9 at random (the integer upper bound is exclusive) and
 * places it here at local origin with unit scale.
 */
using UnityEngine;
//体力ガチャで使用
public class myPageIllust : MonoBehaviour {

	// Use this for initialization
	void Start () {
		string path = "CutIllust/i" + Random.Range(0, 10);
		GameObject go = Instantiate(Resources.Load(path, typeof(GameObject))) as GameObject;
		go.transform.parent = transform;	//目当てのゲームオブジェクトの位置に表示
		go.transform.localPosition = Vector3.zero;
		go.transform.localScale = Vector3.one;
	}
}
