/*
 * Loads sound effect No+6 at start, so No 1 uses "SE7", and plays it on every click of this
 * object's Button.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlaySE : MonoBehaviour {

		public int No;
		
		void Start () {

				Sound.LoadSe( "SE" + (No+6).ToString(), (No+6).ToString() );
				
				//Button:ボタン取得
				Button button = GetComponent<Button>();
				button.onClick.AddListener (() => {
						Sound.PlaySe( "SE" + (No+6).ToString(), -1 );
				});

        }
	
}
