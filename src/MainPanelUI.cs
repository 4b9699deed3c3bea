/*
 * Drives the in-game HUD: settings toggles, pause, scene changes and the info text shown through
 * the Animator's Start and End triggers. The rotation-lock, BGM and SE buttons read their state at
 * Start and flip it on demand, writing the new value to PlayerPrefs. Pause sets Time.timeScale to
 * 0, so every route that leaves or restarts the scene first sets it back to 1. StartCutin and
 * EndCutin bracket the skill cut-in through MainStatics.isSkillCutin, and EndCutin then runs the
 * skill through MainStatics.skillManager.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class MainPanelUI : MonoBehaviour {

	public Text textLockRotationButton;
	public Text textBGMButton;
	public Text textSEButton;
	public GameObject panelRotation;
	public GameObject panelPauseMenu;
	public Text textInfo;

	[System.NonSerialized]
	public Animator animator;

	[System.NonSerialized]
	public bool isPauseAvailable;

	[Tooltip("開始時テキスト")]
	public string startMessage;

	[Tooltip("クリア評価メッセージ（先頭はタイムアップ時）")]
	public string[] clearMessage;

	[Tooltip("残り時間が何秒ごとにクリア評価メッセージが変わるか")]
	public int borderClearMessage = 10;

	void Start () {
		this.animator = GetComponent<Animator> ();
		// touch操作
		if (MainStatics.isLockRotation) {
			this.textLockRotationButton.text = "ON";
			this.panelRotation.SetActive (false);
		} else {
			this.textLockRotationButton.text = "OFF";
			this.panelRotation.SetActive (true);
		}
		// BGM
		bool val = Sound.GetActiveBGM ();
		this.textBGMButton.text = val ? "ON" : "OFF";

		// SE
		val = Sound.GetActiveSE ();
		this.textSEButton.text = val ? "ON" : "OFF";
	}
	
	void Update () {
	
	}

	public void PlaySeFromAnimation(string _seKey){
		Sound.PlaySe (_seKey);
	}

	public void ResetTimeScale(){
		Time.timeScale = 1f;
	}

	public void Retry(){
		// Resetting first keeps the next play from starting frozen after a pause.
		ResetTimeScale ();
		GlobalParam.GetInstance ().Gameplay ();
	}

	public void LoadLevel(string _sceneName){
		ResetTimeScale ();
		Application.LoadLevel (_sceneName);
	}

	/**
	 * キューブのドラッグ回転ON/OFF
	 */
	public void ToggleLockRotation(){
		MainStatics.isLockRotation = !MainStatics.isLockRotation;
		// Stored as 1 for locked and 0 for unlocked.
		PlayerPrefs.SetInt (Const.dicSettingName [SETTING_TYPE.LOCK_CUBE], MainStatics.isLockRotation ? 1 : 0);
		if (MainStatics.isLockRotation) {
			this.textLockRotationButton.text = "ON";
			this.panelRotation.SetActive (false);
		} else {
			this.textLockRotationButton.text = "OFF";
			this.panelRotation.SetActive (true);
		}
	}

	public void PlayInfoStartAnim(){
		this.textInfo.text = startMessage;
		this.animator.SetTrigger ("Start");
	}

	/**
	 * 残り時間が○秒ごとに、し終わったときにセットされる文言をここで決める
	 */
	public void PlayInfoEndAnim(float _time){
		// Picks one message per borderClearMessage seconds left, rounding up. With 10, 25 seconds
		// gives ceil(2.5) = 3, and any time above 0 up to 10 gives 1. Exactly 0 gives the time-up
		// message at index 0, and indexes past the array use the last message.
		int idx = Mathf.CeilToInt (_time / borderClearMessage);
		if (idx >= clearMessage.Length) {
			 idx = clearMessage.Length - 1;
		}
		this.textInfo.text = this.clearMessage [idx];
		this.animator.SetTrigger ("End");
	}

	/**
	 * 一時停止機能
	 */
	public void Pause(bool _on) {
		// While isPauseAvailable is false, pause requests do nothing, including the one from
		// OnApplicationPause.
		if (!isPauseAvailable) {
			return;
		}
		if (_on) {
			Sound.PlaySe ("ok");
			Time.timeScale = 0f;
			this.panelPauseMenu.SetActive (true);
		} else {
			Sound.PlaySe ("cancel");
			this.ResetTimeScale ();
			this.panelPauseMenu.SetActive (false);
		}
	}

	/**
	 * BGM ON/OFF
	 */
	public void ToggleBGM(){
		// The key stores 1 for muted. An unset key reads as 0, so BGM counts as on and the first
		// toggle mutes it.
		int val = PlayerPrefs.GetInt(Const.dicSettingName[SETTING_TYPE.BGM_OFF]);
		val = val == 0 ? 1 : 0;
		if (val == 0) {
			Sound.ToggleActiveBGM (true);
		} else {
			Sound.ToggleActiveBGM (false);
		}
		PlayerPrefs.SetInt (Const.dicSettingName [SETTING_TYPE.BGM_OFF], val);
		this.textBGMButton.text = val == 0 ? "ON" : "OFF";
	}

	/**
	 * SE ON/OFF
	 */
	public void ToggleSE(){
		// Same encoding as ToggleBGM, under the SE_OFF key.
		int val = PlayerPrefs.GetInt(Const.dicSettingName[SETTING_TYPE.SE_OFF]);
		val = val == 0 ? 1 : 0;
		if (val == 0) {
			Sound.SetActiveSE (true);
		} else {
			Sound.SetActiveSE (false);
		}
		PlayerPrefs.SetInt (Const.dicSettingName [SETTING_TYPE.SE_OFF], val);
		this.textSEButton.text = val == 0 ? "ON" : "OFF";
	}

	/**
	 * カットイン時にisSkillCutinをtrueにして、PanelRoulette以外のボタンを押せなくする
	 */
	public void StartCutin(){
		MainStatics.isSkillCutin = true;
	}

	/**
	 * カットイン終了時にisSkillCutinをfalseに
	 */
	public void EndCutin(){
		MainStatics.isSkillCutin = false;
		// The skill itself fires only here, once the cut-in ends; UseSkill merely starts the
		// animation.
		MainStatics.skillManager.ExecSkill ();
	}

	private void OnApplicationPause(bool pauseStatus){
		// Only going into the background opens the pause menu; coming back leaves it open until
		// the player resumes.
		if (pauseStatus) {
			this.Pause (true);
		}
	}
}
