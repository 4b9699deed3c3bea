/*
 * Shows one obtained animal's sprite and its coin amount as plain ungrouped digits.
 */
using UnityEngine;
using UnityEngine.UI;

public class ResultImageGetAnimal : MonoBehaviour {
		public Image imageAnimal;
		public Text textCoin;

		public void Set( Sprite _sprite, int _price ){

				imageAnimal.sprite = _sprite;
				textCoin.text = _price.ToString();

		}
		
}
