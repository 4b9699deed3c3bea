/*
 * Drives the box-opening presentation for a gained animal. Set loads the sprite and the ×count
 * label and shows the object. Open plays a sound and swaps the closed image for the open one.
 * ShowAnimal swaps that for the effect image and reveals the animal and the count 0.3 seconds
 * later.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Tutorial_2
{
	/// <summary>
	/// ボックス内動物取得演出クラス
	/// </summary>
	public class MainBonusBox : MonoBehaviour {
		[SerializeField]
		private GameObject objImageClose;

		[SerializeField]
		private GameObject objImageOpen;

		[SerializeField]
		private GameObject objImageAnimal;

		[SerializeField]
		private GameObject objImageEffect;

		[SerializeField]
		private Image imageAnimal;

		[SerializeField]
		private Text textCount;

		private bool isShowAnimal = false;


		/// <summary>
		/// 取得する動物情報 設定
		/// </summary>
		/// <param name="_spriteAnimal">Sprite.</param>
		/// <param name="_count">Count.</param>
		public void Set(Sprite _spriteAnimal, int _count){
			imageAnimal.sprite = _spriteAnimal;
			textCount.text = "×" + _count.ToString();
			gameObject.SetActive(true);
		}

		/// <summary>
		/// BOX演出（オープン）
		/// </summary>
		public void Open(){
			Sound.PlaySe("open", -1);
			objImageClose.SetActive(false);
			objImageOpen.SetActive(true);
		}

		/// <summary>
		/// BOX演出（動物画像の表示）
		/// </summary>
		public void ShowAnimal(){
			// The flag is never reset here, so every call after the first does nothing and the
			// delayed reveal is scheduled only once.
			if(isShowAnimal){
				return;
			}
			isShowAnimal = true;
			objImageOpen.SetActive(false);
			objImageEffect.SetActive(true);
			Sound.PlaySe("bomb", -1);
			Invoke("_ShowAnimal", 0.3f);
		}

		/// <summary>
		/// 一定時間後に動物画像を出す
		/// </summary>
		private void _ShowAnimal(){
			objImageAnimal.SetActive(true);
			textCount.gameObject.SetActive(true);
		}

	}
}
