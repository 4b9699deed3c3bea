/*
 * Animates a result treasure box: Jump swaps the box image for a coin and moves the object to
 * targetPos in 0.5 s. JumpEnd then hides the coin and counts panelUI's coin text up by getCoin
 * over 0.5 s. panelUI.coin is raised immediately, before the count-up finishes.
 */
using UnityEngine;
using UnityEngine.UI;

public class ResultBox : MonoBehaviour {
		
		public Transform targetPos = null;

		public Image imageBox = null;
		public Image imageCoin = null;

		public ResultPanelUI panelUI = null;

		[System.NonSerialized]
		public int getCoin = 0;

		void Start () {
				
		}

		void Update () {
				
		}

		///宝箱を開けたときの挙動
		public void Jump(){

				imageBox.enabled = false;
				imageCoin.enabled = true;

				iTween.MoveTo( this.gameObject, iTween.Hash( "position", targetPos.position, "time", 0.5f, "oncomplete", "JumpEnd" ) );
		}

		void JumpEnd(){
				
				imageCoin.enabled = false;

				iTween.ValueTo( this.gameObject, iTween.Hash("from", panelUI.coin, "to", panelUI.coin + getCoin, "time", 0.5f, "onupdate", "OnUpdateCoin"));
				panelUI.coin = panelUI.coin + getCoin;

		}

		void OnUpdateCoin(int _val){
				// "#,0" adds digit grouping, so 12345 is shown as 12,345.
				panelUI.textCoin.text = _val.ToString("#,0");
		}

}
