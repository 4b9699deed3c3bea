/*
 * Drives the main screen's UI. At Start it shows the stored rotation-lock, BGM and SE settings,
 * and its toggles flip those settings and write them to PlayerPrefs. Pause freezes the game by
 * setting Time.timeScale to 0, so Retry and LoadLevel put it back to 1 before they leave the
 * scene. Info texts are set and then played through Animator triggers. Other methods let
 * animations play sounds, and they mark the start of the skill cut-in and then run the skill when
 * it ends.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

namespace Tutorial_2
{
	// UIのための処理
	public class MainPanelUI : MonoBehaviour
	{
		#region instance
		// 回転ロックボタンのテキスト
		public Text textLockRotationButton;
		// BGMボタンのテキスト
		public Text textBGMButton;
		// SEボタンのテキスト
		public Text textSEButton;
		// 回転ボタンのパネル
		public GameObject panelRotation;
		// ポーズメニューのパネル
		public GameObject panelPauseMenu;

		// インフォメーションのテキスト
		public Text textInfo;
		// 開始時テキスト
		[TooltipAttribute ("開始時テキスト")]
		public string startMessage;
		// 終了時テキスト
		[TooltipAttribute ("クリア評価メッセージ（先頭はタイムアップ時）")]
		public string[] clearMessage;
		// 残り時間が何秒ごとにクリア評価メッセージが変わるか
		[TooltipAttribute ("残り時間が何秒ごとにクリア評価メッセージが変わるか")]
		public int borderClearMessage = 10;
		#endregion

		#region project
		/// <summary>
		/// This is only assigned in Start, so other scripts that fire triggers on it, such as the
		/// skill manager's "Cutin", need Start to have run first.
		/// </summary>
		[NonSerialized]
		public Animator animator;
		/// <summary>
		/// While this is false, Pause does nothing, including the forced pause from
		/// OnApplicationPause.
		/// </summary>
		[NonSerialized]
		public bool isPauseAvailable;
		#endregion
		
		#region method
		void Start ()
		{
			animator = GetComponent<Animator> ();
			// 回転ボタンの設定
			if (MainStatics.isLockRotation) {
				textLockRotationButton.text = "ON";
				// Locking rotation hides the rotation buttons. Unlocking shows them again.
				panelRotation.SetActive (false);
			} else {
				textLockRotationButton.text = "OFF";
				panelRotation.SetActive (true);
			}
			// bgm、seボタンの設定
			bool isActive = Sound.GetActiveBGM ();
			textBGMButton.text = isActive ? "ON" : "OFF";
			isActive = Sound.GetActiveSE ();
			textSEButton.text = isActive ? "ON" : "OFF";
		}

		void Update ()
		{

		}

		// アニメーションからseを再生
		public void PlaySeFromAnimation (string _seKey)
		{
			Sound.PlaySe (_seKey);
		}

		// timescaleをリセット
		public void ResetTimeScale ()
		{
			Time.timeScale = 1;
		}

		// リトライ
		public void Retry ()
		{
			// Time.timeScale survives into the next game, so a retry from the pause menu would
			// start frozen without this reset.
			ResetTimeScale ();

			GlobalParam.GetInstance ().Gameplay ();
		}

		// シーン遷移
		public void LoadLevel (string _sceneName)
		{
			ResetTimeScale ();

			// The timescale is reset before the scene loads, so a paused state doesn't carry over.
			Application.LoadLevel (_sceneName);
		}

		// 回転ボタンのオンオフトグル処理
		public void ToggleLockRotation ()
		{
			MainStatics.isLockRotation = !MainStatics.isLockRotation;
			// Stores 1 for locked and 0 for unlocked under the lock-cube setting key.
			PlayerPrefs.SetInt (Const.dicSettingName [SETTING_TYPE.LOCK_CUBE], MainStatics.isLockRotation ? 1 : 0);
			if (MainStatics.isLockRotation) {
				textLockRotationButton.text = "ON";
				panelRotation.SetActive (false);
			} else {
				textLockRotationButton.text = "OFF";
				panelRotation.SetActive (true);
			}
		}

		public void PlayInfoStartAnim ()
		{
			textInfo.text = startMessage;
			animator.SetTrigger ("Start");
		}

		public void PlayInfoEndAnim (float _time)
		{
			// Each borderClearMessage seconds left moves one message up. With border 10 and 25
			// seconds left, ceil(2.5) = 3 gives clearMessage[3]. With 0 seconds left the index is
			// 0, the time-up message, and large values are clamped to the last entry.
			int idx = Mathf.CeilToInt (_time / borderClearMessage);
			if (idx >= clearMessage.Length) {
				idx = clearMessage.Length - 1;
			}
			textInfo.text = clearMessage [idx];
			animator.SetTrigger ("End");
		}

		// ポーズ
		public void Pause (bool _on)
		{
			if (!isPauseAvailable) {
				return;
			}

			if (_on) {
				Sound.PlaySe ("ok");
				// A timescale of 0 stops everything driven by scaled time, including the score
				// count-up queue.
				Time.timeScale = 0;
				panelPauseMenu.SetActive (true);
			} else {
				Sound.PlaySe ("cancel");
				ResetTimeScale ();
				panelPauseMenu.SetActive (false);
			}
		}

		// BGMボタンもトグル処理
		public void ToggleBGM ()
		{
			// The stored value is 1 when BGM is off. A missing key reads as 0, so the first toggle
			// turns BGM off.
			int isOff = PlayerPrefs.GetInt (Const.dicSettingName [SETTING_TYPE.BGM_OFF]);
			isOff = isOff == 0 ? 1 : 0;
			if (isOff == 0) {
				Sound.ToggleActiveBGM (true);
			} else {
				Sound.ToggleActiveBGM (false);
			}
			// The setting is saved after the sound change, and the label shows "ON" when the
			// stored value is 0.
			PlayerPrefs.SetInt (Const.dicSettingName [SETTING_TYPE.BGM_OFF], isOff);
			textBGMButton.text = isOff == 0 ? "ON" : "OFF";
		}

		// SEボタンもトグル処理
		public void ToggleSE ()
		{
			// This uses the same flip-and-save scheme as ToggleBGM, under the SE-off key.
			int isOff = PlayerPrefs.GetInt (Const.dicSettingName [SETTING_TYPE.SE_OFF]);
			isOff = isOff == 0 ? 1 : 0;
			if (isOff == 0) {
				Sound.SetActiveSE (true);
			} else {
				Sound.SetActiveSE (false);
			}
			PlayerPrefs.SetInt (Const.dicSettingName [SETTING_TYPE.SE_OFF], isOff);
			textSEButton.text = isOff == 0 ? "ON" : "OFF";
		}

		// スキル確認のカットイン開始
		public void StartCutin ()
		{
			MainStatics.isSkillCutin = true;
		}

		// スキル確認のカットイン終了
		public void EndCutin ()
		{
			// The cut-in flag is cleared before the skill runs. ExecSkill uses up one charge and
			// applies the leader's effect.
			MainStatics.isSkillCutin = false;
			MainStatics.skillManager.ExecSkill ();
		}

		private void OnApplicationPause (bool pauseStatus)
		{
			// Only going into the background pauses the game. Coming back leaves the pause menu
			// open until the player closes it.
			if (pauseStatus) {
				Pause (true);
			}
		}
		#endregion
	}
}
