/*
 * Every 0.05 seconds, starting 0.01 seconds in, spawns a copy of the kira prefab at this object's
 * pose and parents it under oya.
 */
using UnityEngine;

public class KiraPoint : MonoBehaviour {
// 生成するプレハブ
	public GameObject kira;
	public GameObject oya;

	void Start()
	{
		// 0.05秒ごとに実行
		InvokeRepeating("Instantiate", 0.01f, 0.05f);
	}

	void Instantiate()
	{
		GameObject objkira;
		objkira = Instantiate(kira, transform.position ,transform.rotation) as GameObject;
		objkira.transform.SetParent(oya.transform);
	}
}
