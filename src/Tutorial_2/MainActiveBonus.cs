/*
 * Shows one active-bonus popup. For a time bonus, Set writes the label and destroys the popup
 * after moveStartTime. A score or coin bonus instead waits that long, flies to target, and then
 * adds addVal to the score manager; val is only displayed.
 */
using UnityEngine;
using Tutorial_2;
using UnityEngine.UI;

namespace Tutorial_2 {
	public class MainActiveBonus : MonoBehaviour
	{
		[SerializeField]private Text text;
		[SerializeField]private GameObject objImage;
		[SerializeField]private Transform target;
		[SerializeField]private float moveStartTime = 1.5f;		// 動き出すまでの時間
		
		private ACTIVE_BONUS_TYPE type;
		private int val;							// 見た目の値
		private int addVal;							// 本当の値
		
		public void Set(ACTIVE_BONUS_TYPE _type, int _val, int _addVal)
		{
			type = _type;
			val = _val;
			addVal = _addVal;
			string str = string.Empty;

			switch(type) {
			case ACTIVE_BONUS_TYPE.TIME:
				str = "タイム +" + val + "sec";
				Destroy(this.gameObject, moveStartTime);
				break;
			case ACTIVE_BONUS_TYPE.SCORE:
				// For example, val 10 with addVal 250 shows a "+10%" label and later adds 250 to
				// the score.
				str = "スコア +" + val + "%";
				Invoke("MoveStart", moveStartTime);
				break;
			case ACTIVE_BONUS_TYPE.COIN:
				str = "コイン +" + val + "%";
				Invoke("MoveStart", moveStartTime);
				break;
			}
			
			text.text = str;
			this.gameObject.SetActive(true);
		}

		void MoveStart()
		{
			text.enabled = false;
			objImage.SetActive(true);
			iTween.MoveTo(this.gameObject, iTween.Hash(
				"position"   , target.position,
				"time"       , 0.5f,
				"oncomplete" , "MoveEnd"
				));
		}

		void MoveEnd()
		{
			switch(type) {
			case ACTIVE_BONUS_TYPE.SCORE:
				MainStatics.scoreManager.AddScore(addVal);
				break;
			case ACTIVE_BONUS_TYPE.COIN:
				MainStatics.scoreManager.AddCoin(addVal);
				break;
			}
			
			// Only score and coin bonuses reach this decrement of waitActiveBonus; a time bonus is
			// destroyed without it.
			MainStatics.waitActiveBonus--;
			Destroy(this.gameObject);
		}
	}
}
