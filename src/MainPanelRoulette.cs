/*
 * Spins a sprite through a box's animals on an Image, then lands on a preset one. Set (or OnEnable
 * when isDebug is on) resets the state, shows the first sprite and starts a pulsing scale tween.
 * Change then reschedules itself every iTime seconds, stepping idx and adding to waitTime, until
 * waitTime reaches timeChanging. A click during the spin pushes waitTime to that limit, so the
 * next step lands. After landing, End runs endWait seconds later, hides the object and raises
 * isEnd.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class MainPanelRoulette : MonoBehaviour {

	[SerializeField]
	private Image img;

	[SerializeField]
	private bool isDebug;

	[SerializeField]
	private List<MainAnimal> listAnimalForDebug;

	[System.NonSerialized]
	public bool isEnd;
	private int idx;
	private int choicedIdx;
	private float waitTime;
	private bool isChaning;

	[SerializeField]
	private float timeChanging = 3f;

	[SerializeField]
	private float iTime = 0.2f;

	[SerializeField]
	private float endWait = 1f;

	private MainScoreManager.DataBoxBonus dataBoxBonus;

	private void OnEnable(){
		if(isDebug){
			this.isEnd = false;
			this.idx = 0;
			this.waitTime = 0f;
			// The debug list needs at least two entries, since landing reads index 1.
			this.choicedIdx = 1;
			this.dataBoxBonus = new MainScoreManager.DataBoxBonus ();
			this.dataBoxBonus.listAnimal = this.listAnimalForDebug;
			this.isChaning = true;
			this.img.sprite = this.dataBoxBonus.listAnimal[this.idx].sprite;
			Change ();
			TweenStart ();
		}
	}

	void Update(){
		if (isChaning && Input.GetMouseButtonDown (0)) {
			waitTime = timeChanging;
		}
	}

	public void Set(MainScoreManager.DataBoxBonus _dataBoxBonus){
		this.isEnd = false;
		this.idx = 0;
		this.waitTime = 0f;
		this.dataBoxBonus = _dataBoxBonus;
		this.choicedIdx = _dataBoxBonus.choicedIdx;
		this.isChaning = true;
		this.img.sprite = this.dataBoxBonus.listAnimal[this.idx].sprite;
		this.gameObject.SetActive (true);
		Change ();
		TweenStart ();
	}

	private void Change(){
		if (!isChaning) {
			return;
		}

		// With the defaults 3 and 0.2, the spin lasts about 15 steps, roughly three seconds.
		this.waitTime += iTime;

		if (this.waitTime >= this.timeChanging) {
			this.idx = this.choicedIdx;
			isChaning = false;
			this.img.sprite = this.dataBoxBonus.listAnimal[this.idx].sprite;
			// ScaleFrom loops forever, so it is stopped and the scale is reset to one before the
			// landing shake.
			iTween.Stop (this.img.gameObject);
			iTween.ShakePosition (this.img.gameObject, iTween.Hash ("x", 5f, "y", 5f, "time", 0.3f));
			this.img.transform.localScale = Vector3.one;
			Sound.PlaySe ("skill");
			Invoke ("End", endWait);
		} else {
			this.idx++;
			// Wraps to zero after the last animal, so the spin cycles through the list.
			if (this.idx ==  this.dataBoxBonus.listAnimal.Count) {
				this.idx = 0;
			}
			this.img.sprite = this.dataBoxBonus.listAnimal [this.idx].sprite;
			Sound.PlaySe ("countUp");
			Invoke ("Change", iTime);
		}
	}

	private void End(){
		this.gameObject.SetActive (false);
		this.isEnd = true;
	}

	private void TweenStart(){
		iTween.ScaleFrom (img.gameObject, iTween.Hash ("x", 0.8f, "y", 0.8f, "time", iTime, "looptype", iTween.LoopType.loop, "easetype", iTween.EaseType.linear));
	}
}
