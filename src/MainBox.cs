/*
 * Tracks bears put into a box holding at most MainStatics.boxInLimit. It shows one icon per bear
 * and a count of free slots, and switches to the closed box art once full.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class MainBox : MonoBehaviour {

	public GameObject objBox;
	public GameObject objBoxClose;
	public GameObject objAnimal;
	public Text textCount;
	
	[System.NonSerialized]
	public List<MainAnimal> listAnimal = new List<MainAnimal>();


    /// <summary>
    /// 箱に入るのに失敗した場合はfalseを返す
    /// </summary>
    public bool SetAnimal(MainAnimal _animal)
	{

		// Rejects when one more would exceed the limit; with limit 5 and 5 stored it returns false
		// and creates nothing.
		if (listAnimal.Count + 1 > MainStatics.boxInLimit) {
			// これ以上入らない
            return false;
		}

		GameObject go = Instantiate (objAnimal);

		go.transform.SetParent (transform, false);

        

		go.GetComponent<Image> ().sprite = _animal.sprite;

		go.SetActive (true);

		listAnimal.Add (_animal);

		// Shows free space; for example, limit 5 with 2 stored shows 3.
		textCount.text = (MainStatics.boxInLimit-listAnimal.Count).ToString ();

		return true;
	}


	/// <summary>
	/// IN終了時
	/// </summary>
	public void EndIn()
	{
		// Only a full box switches to the closed image and hides the count.
		if (listAnimal.Count >= MainStatics.boxInLimit) {
			textCount.enabled = false;
			objBox.SetActive (false);
			objBoxClose.SetActive (true);
		}

	}

	/// <summary>
	/// IN前に初期化実行される関数
	/// </summary>
	public void Init(bool _isShow)
	{
		textCount.text = MainStatics.boxInLimit.ToString ();
		gameObject.SetActive(_isShow);
	}


}
