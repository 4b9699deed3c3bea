/*
 * Shows one active-bonus popup. Set writes the label for its type; a time bonus just disappears
 * after moveStartTime seconds. Score and coin bonuses wait the same delay, then fly to target as
 * an image and apply addVal when the flight ends.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainActiveBonus : MonoBehaviour {

	[SerializeField] Text text;

	[SerializeField] GameObject objImage;

	[SerializeField] Transform target;

	// 数秒経ってから飛んで消える
	[SerializeField] float moveStartTime = 1.5f;

	ACTIVE_BONUS_TYPE type;
	int val;
	int addVal;

	/// <summary>
	/// 初期化
	/// </summary>
	public void Set(ACTIVE_BONUS_TYPE _type, int _val, int _addVal)
	{
		type = _type;
		val = _val;
		addVal = _addVal;

		string tmp = string.Empty;

		switch (type)
		{
		case ACTIVE_BONUS_TYPE.TIME:
			tmp = "タイム +" + val + "sec";
			// A time bonus only shows its label and never reaches MoveEnd.
			Destroy (this.gameObject, moveStartTime);
            break;
		case ACTIVE_BONUS_TYPE.SCORE:
			tmp = "スコア +" + val + "%";
			Invoke ("MoveStart", moveStartTime);
			break;
		case ACTIVE_BONUS_TYPE.COIN:
			tmp = "コイン +" + val + "%";
			Invoke ("MoveStart", moveStartTime);
			break;
		}

		text.text = tmp;

		this.gameObject.SetActive (true);
	}


	/// <summary>
	/// スコアやコインのアクティブボーナス用の、飛んで消えるアニメーション開始
	/// </summary>
	private void MoveStart()
	{
		// The label is swapped for the image before the 0.5 second tween, and iTween calls MoveEnd
		// by name on this object when the tween finishes.
		text.enabled = false;
		objImage.SetActive (true);

		iTween.MoveTo(this.gameObject, iTween.Hash(
			"position", target.position,
				"time", 0.5f,
				"oncomplete", "MoveEnd"));
	}


	/// <summary>
	/// 飛んで消えるアニメーション終了時に呼ばれる
	/// </summary>
	private void MoveEnd()
	{
		switch (type)
		{
		case ACTIVE_BONUS_TYPE.SCORE:
			// The hidden addVal is added here, not the displayed val.
			MainStatics.scoreManager.AddScore (addVal);
			break;
		case ACTIVE_BONUS_TYPE.COIN:
			MainStatics.scoreManager.AddCoin (addVal);
			break;
		}

		// Marks one pending active bonus as finished.
		MainStatics.waitActiveBonus--;
		Destroy (this.gameObject);
	}




}
