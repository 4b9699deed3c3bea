/*
 * Type 1 shrinks the popup to zero scale over 0.5 s and then deactivates it; any other type
 * deactivates it at once.
 */
using UnityEngine;

public class ResultPopUp : MonoBehaviour
{
	public void Close(int _type)
	{
		if(_type == 1) {
			iTween.ScaleTo(this.gameObject, iTween.Hash (
				"scale",          Vector3.zero,
				"time",           0.5f,
				"oncomplete",     "OnCompleteClose"
				));
		}
		else {
			this.gameObject.SetActive(false);
		}
	}
	
	private void OnCompleteClose()
	{
		this.gameObject.SetActive(false);
	}
}
