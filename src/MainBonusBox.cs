/*
 * Runs a bonus box reveal. Set fills the bear image and count and shows the box, and Open swaps
 * the closed image for the open one with a sound. ShowAnimal plays the effect and a sound, then
 * 0.3 seconds later shows the bear and count.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainBonusBox : MonoBehaviour {

	[SerializeField] GameObject objImageClose;
	[SerializeField] GameObject objImageOpen;
	[SerializeField] GameObject objImageAnimal;
	[SerializeField] GameObject objImageEffect;
	[SerializeField] Image imageAnimal;
	[SerializeField] Text textCount;

	// どっちの演出も利用される可能性があるので重複検知用
	private bool isShowAnimal;

	public void Set (Sprite _spriteAnimal, int _count)
	{
		imageAnimal.sprite = _spriteAnimal;
		textCount.text = "×" + _count.ToString ();
		gameObject.SetActive (true);
	}


	/// <summary>
	/// 開いた状態にする
	/// </summary>
	public void Open ()
	{
		Sound.PlaySe("open", -1);

		objImageClose.SetActive (false);
		objImageOpen.SetActive (true);
	}


	/// <summary>
	/// エフェクトを出してくまを表示する
	/// </summary>
	public void ShowAnimal ()
	{
		// Repeat calls return here, so the effect, sound and delayed reveal happen once per box.
		if (isShowAnimal == true) {
			return;
		}
		isShowAnimal = true;

		objImageOpen.SetActive (false);

		objImageEffect.SetActive (true);

		// サウンド鳴らす
		Sound.PlaySe("bomb", -1);

		Invoke ("_ShowAnimal", 0.3f);
	}


	/// <summary>
	/// くま画像、数字表示
	/// </summary>
	private void _ShowAnimal ()
	{
		objImageAnimal.SetActive (true);
		textCount.gameObject.SetActive (true);
	}


}
