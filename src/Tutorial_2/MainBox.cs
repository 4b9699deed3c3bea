/*
 * Fills a box with matched animals up to MainStatics.boxInLimit. SetAnimal clones the objAnimal
 * template as a child icon with the animal's sprite and updates the counter. EndIn swaps to the
 * closed box once it is full, and Init resets the counter text and the visibility.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

namespace Tutorial_2
{
	/// <summary>
	/// ゲームで使うBoxに関するクラス
	/// </summary>
	public class MainBox : MonoBehaviour {

		public GameObject objBox;
		public GameObject objBoxClose;
		
		public GameObject objAnimal;
		public GameObject objArrow;
		public Text textCount;
		
		/// <summary>
		/// 入っている動物のリスト
		/// </summary>
		[System.NonSerialized]
		public List<MainAnimal> listAnimal=new List<MainAnimal>();			

		/// <summary>
		/// 動物をBoxに入れる
		/// </summary>
		/// <returns><c>true</c>, if animal was set, <c>false</c> otherwise.</returns>
		/// <param name="_animal">動物</param>
		public bool SetAnimal(MainAnimal _animal){
			// Rejects the animal once the box already holds boxInLimit entries, leaving the list
			// and the icons unchanged.
			if(listAnimal.Count+1 > MainStatics.boxInLimit){
				return false;
			}
			GameObject go = Object.Instantiate (objAnimal) as GameObject;
			go.transform.SetParent (transform, false);
			go.GetComponent<Image>().sprite=_animal.sprite;
			go.SetActive(true);
			listAnimal.Add(_animal);

			// The label shows slots left; for example, a limit of 5 with 3 inside shows 2.
			textCount.text=(MainStatics.boxInLimit-listAnimal.Count).ToString();
			return true;
		}

		/// <summary>
		/// Box内への動物投入が終了
		/// </summary>
		public void EndIn(){
			// Below the limit nothing changes, so the box stays open and the counter stays
			// visible.
			if(listAnimal.Count>=MainStatics.boxInLimit){
				textCount.enabled=false;
				objBox.SetActive(false);
				objBoxClose.SetActive(true);
			}
		}

		public void Init(bool _isShow){
			textCount.text=MainStatics.boxInLimit.ToString();
			gameObject.SetActive(_isShow);
		}

		public void ActivateArrow(bool _flag){
			objArrow.SetActive(_flag);
		}
	}
}
