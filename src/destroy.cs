/*
 * Holds small actions, such as handlers for UI or animation events, that remove this object, its
 * root or its parent, or that pause and resume game time through Time.timeScale.
 */
using UnityEngine;

public class destroy : MonoBehaviour {

	///<summary>オブジェクト削除</summary>
	public void Kill() {
		Destroy(this.gameObject);
	}

	///<summary>オブジェクトのルートオブジェクト削除</summary>
	public void KillRoot() {
		Destroy(this.transform.root.gameObject);
	}

	///<summary>オブジェクトの親オブジェクト削除</summary>
	public void KillParent() {
		Destroy (this.transform.parent.gameObject);
	}

	public void TimeStop(){
		Time.timeScale= 0F;
	}

	public void TimeStart(){
		Time.timeScale= 1;
	}

}
