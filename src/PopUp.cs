/*
 * Base for popups; Destroy, Show and Hide act on the popup's own GameObject.
 */
using UnityEngine;

// すべてのポップアップに継承させる基本クラス
// 扱っている機能は最小限
// 必要に応じて機能増築OK

public class PopUp : MonoBehaviour {

	public void Destroy(){
		Destroy( gameObject );
	}

	public void Show(){
		gameObject.SetActive( true );
	}

	public void Hide(){
		gameObject.SetActive( false );
	}

}
