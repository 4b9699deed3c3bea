/*
 * Shows that sales of the Const.NAME_COIN currency are halted, and destroys its own GameObject on
 * Close.
 */
using UnityEngine;
using UnityEngine.UI;

public class CanvasPurchaseDisabled : MonoBehaviour {
	[SerializeField] private Text textCaption;

	// Use this for initialization
	void Start () {
		textCaption.text = "現在、" + Const.NAME_COIN + "の販売を停止しております";
	}
	
	public void Close(){
		Destroy( gameObject );
	}
}
