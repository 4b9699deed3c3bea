/*
 * Runs an opening scene. Start plays background music. makeObj and firstObj spawn a character from
 * obj at its matching pos, add a tuchi effect there and trigger "Op". Once jumpObj sets jumpOn,
 * Update launches each character upward at random. A click at any time loads nextscenename.
 */
using UnityEngine;

public class opening : MonoBehaviour {
	public string nextscenename=string.Empty;
	public GameObject tuchi;
	public GameObject[] obj;
	public GameObject[] mObj;
	public Vector3[] pos;

	private bool[] flug;
	private bool jumpOn;
	// Use this for initialization
	void Start () {
		
		// mObj is rebuilt to match obj, so the indices of obj, pos and mObj line up. pos needs at
		// least obj.Length entries.
		mObj=new GameObject[obj.Length];
		flug=new bool[obj.Length];
		for(int i=0;i<obj.Length ;i+=1){
			flug[i]=false;
		}
		Sound.LoadBgm("bgm","40");
		Sound.LoadSe("appear","39");
		Sound.PlayBgm("bgm");
	}
	void firstObj(){
		mObj[0]=Instantiate(obj[0],pos [0],Quaternion.identity)as GameObject;
		Instantiate(tuchi,pos[0],Quaternion.identity);
		mObj[0].transform.GetChild(0).gameObject.GetComponent<Animator>().SetTrigger("Op");
		Sound.PlaySe("appear", -1);
	}
	void makeObj(int no){
		mObj[no]=Instantiate(obj[no],pos [no],Quaternion.identity)as GameObject;
		Instantiate(tuchi,pos[no],Quaternion.identity);
		mObj[no].transform.GetChild(0).gameObject.GetComponent<Animator>().SetTrigger("Op");
		Sound.PlaySe("appear", -1);
	}
	void jumpObj(){
		jumpOn=true;
	}
	// Update is called once per frame
	void Update () {
		// The click is checked before the jumpOn return, so the scene can be skipped at any point.
		if(Input.GetMouseButtonUp(0)){
			SceneChange();
		}
		if(!jumpOn){
			return;
		}
		// Each mObj entry must already be filled by makeObj or firstObj, because this loop
		// dereferences every index.
		for(int i=0;i<obj.Length ;i+=1){
			// Random.Range(0, 30) returns 0 to 29, so each character not yet launched has a
			// 1-in-30 chance per frame; flug keeps any character from launching twice.
			if(!flug[i] && Random.Range(0, 30)==0){
				flug[i]=true;
				mObj[i].transform.GetChild(0).gameObject.GetComponent<Animator>().SetTrigger("OpJump");
				Rigidbody rigidbody = mObj[i].AddComponent<Rigidbody>();
				// With gravity off, the character rises at a constant 5 units per second.
				rigidbody.useGravity =false;
				rigidbody.velocity = new Vector3(0, 5, 0);//途中でrigidbodyが必要となった場合の処理

			}
		}
	}
	/// <summary>
	/// シーンをnextscenenameで指定した名前に遷移する
	/// </summary>
	void SceneChange(){
		Application.LoadLevel (nextscenename);
	}
}
