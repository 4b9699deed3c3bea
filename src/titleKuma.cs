/*
 * Spawns a hidden random bear model (numbers 1 to 29, since the integer upper bound is exclusive)
 * under this object. After shotTime seconds it shows the model, triggers Jump, and launches this
 * Rigidbody upward at 2 with gravity on. It then disables itself, so Update stops.
 */
using UnityEngine;

public class titleKuma : MonoBehaviour {
	GameObject go;
	float time;
	public float shotTime = 0.5f;
	bool shotFlag;
	
	void Awake (){
		int no = Random.Range(1,30);
		string path = "kuma/c" + no + "/c" + no;
		go = Instantiate(Resources.Load(path, typeof(GameObject))) as GameObject;
		go.transform.parent = transform;
		go.transform.localPosition = Vector3.zero;
		go.SetActive (false);
	}
	
	void shot (){
		if (!shotFlag) {
			//メイン表示用
			go.SetActive (true);
			go.transform.GetChild (0).gameObject.GetComponent<Animator> ().SetTrigger ("Jump");
			Rigidbody rig = this.GetComponent<Rigidbody> ();
			rig.useGravity = true;
			rig.velocity = new Vector3 (0, 2, 0);
			this.enabled = false;
			shotFlag = true;
		}
	}
	
	void Update (){
		if (shotTime < time) {
			shot ();		//一定時間経ったら打つ
		}
		else{
			time += Time.deltaTime;
		}
	}
	
}
