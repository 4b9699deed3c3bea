/*
 * Cycles a box's animal sprites like a roulette and then lands on a preset index. Set, or OnEnable
 * when isDebug is on, resets the state, shows the first sprite, starts a looping scale pulse and
 * makes the first Change call. Change then re-schedules itself with Invoke every iTime seconds
 * until waitTime reaches timeChanging. At that point it snaps to choicedIdx, shakes the image and
 * schedules End, which hides the panel and raises isEnd for callers that poll it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace Tutorial_2
{
	public class MainPanelRoulette : MonoBehaviour
	{
		#region instance
		[SerializeField]
		private Image img;
		// 調整モードON/OFF
		[SerializeField]
		private bool isDebug;
		// 調整モード用の設定リスト
		[SerializeField]
		private List<MainAnimal> listAnimalForDebug;
		#endregion

		#region project
		/// <summary>
		/// Set to true by End once the panel has hidden itself; Set and the debug OnEnable clear it
		/// again.
		/// </summary>
		[System.NonSerialized]
		public bool isEnd;
		private int idx;
		private int choicedIdx;
		private float waitTime;
		private bool isChaning;

		private MainScoreManager.DataBoxBonus dataBoxBonus;
		#endregion

		// 変更している時間
		[SerializeField]
		private float timeChanging = 3.0f;
		// 画像変更の間隔
		[SerializeField]
		private float iTime = 0.2f;
		// 終了後の待機時間
		[SerializeField]
		private float endWait = 1.0f;

		#region method
		void OnEnable ()
		{
			if (isDebug) {
				isEnd = false;
				idx = 0;
				waitTime = 0;
				// Debug mode always lands on the second entry, so listAnimalForDebug needs at
				// least two items.
				choicedIdx = 1;
				dataBoxBonus = new MainScoreManager.DataBoxBonus ();
				dataBoxBonus.listAnimal = listAnimalForDebug;
				isChaning = true;
				img.sprite = dataBoxBonus.listAnimal [idx].sprite;
				Change ();
				TweenStart ();
			}
		}

		void Update ()
		{
			if (isChaning && Input.GetMouseButtonDown (0)) {
				// A click pushes waitTime to the limit, so the next scheduled Change adds iTime,
				// passes the threshold and ends the spin early.
				waitTime = timeChanging;
			}
		}

		public void Set (MainScoreManager.DataBoxBonus _dataBoxBonus)
		{
			isEnd = false;
			idx = 0;
			waitTime = 0;		
			dataBoxBonus = _dataBoxBonus;
			choicedIdx = _dataBoxBonus.choicedIdx;
			isChaning = true;
			// The list must be non-empty, because index 0 is read before the spin starts.
			img.sprite = dataBoxBonus.listAnimal [idx].sprite;
			gameObject.SetActive (true);
			Change ();
			TweenStart ();
		}

		private void Change ()
		{
			if (!isChaning) {
				return;
			}

			// waitTime rises by iTime on each step. With the defaults of 3.0 and 0.2 the spin
			// lasts roughly 15 steps, or about 3 seconds.
			waitTime += iTime;
			if (waitTime >= timeChanging) {
				idx = choicedIdx;
				isChaning = false;
				img.sprite = dataBoxBonus.listAnimal [idx].sprite;
				iTween.Stop (img.gameObject);
				iTween.ShakePosition (img.gameObject, iTween.Hash ("x", 5.0f, "y", 5.0f, "time", 0.3f));
				// The looping ScaleFrom tween was stopped at an arbitrary point, so the scale is
				// put back to normal here.
				img.transform.localScale = Vector3.one;
				Sound.PlaySe ("skill");
				Invoke ("End", endWait);
			} else {
				idx++;
				// The index wraps from the last entry back to 0, so it keeps cycling through the
				// list.
				if (idx == dataBoxBonus.listAnimal.Count) {
					idx = 0;
				}
				img.sprite = dataBoxBonus.listAnimal [idx].sprite;
				Sound.PlaySe ("countUp");
				Invoke ("Change", iTime);
			}
		}

		private void End ()
		{
			gameObject.SetActive (false);			
			isEnd = true;
		}

		private void TweenStart ()
		{
			iTween.ScaleFrom (img.gameObject, iTween.Hash ("x", 0.8f, "y", 0.8f, "time", iTime, "looptype", iTween.LoopType.loop, "easetype", iTween.EaseType.linear));
		}
		#endregion
	}
}
