/*
 * Clips are loaded from Resources into two dictionaries under caller-chosen keys, then played
 * through one lazily created object that outlives scene loads and holds a looping BGM source and a
 * one-shot SE source. Every method that touches a source calls PrepareObject first, so clips can
 * be loaded before the object exists. Both on/off settings come from PlayerPrefs, where 0 means
 * on.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// BGM と SE の再生管理。
/// BGM は "Sound" オブジェクトの AudioSource で鳴らし、シーンを跨いでも鳴り続ける。
/// </summary>
public static class Sound {

	// 音声ファイルの置き場所 (Resources)
	const string BGM_PATH = "Sound/BGM/";
	const string SE_PATH = "Sound/SE/";

	static Dictionary<string, AudioClip> dicBgm = new Dictionary<string, AudioClip>();
	static Dictionary<string, AudioClip> dicSe = new Dictionary<string, AudioClip>();

	static AudioSource sourceBgm;
	static AudioSource sourceSe;

	// "Sound" オブジェクトを用意する
	static void PrepareObject(){
		// Only sourceBgm is checked, since sourceSe is created in the same block right after it.
		if (sourceBgm == null) {
			GameObject obj = new GameObject("Sound");
			Object.DontDestroyOnLoad(obj);
			sourceBgm = obj.AddComponent<AudioSource>();
			sourceBgm.loop = true;
			// Starting muted from the saved setting makes the first PlayBgm respect BGM off.
			sourceBgm.mute = !GetActiveBGM();
			sourceSe = obj.AddComponent<AudioSource>();
		}
	}

	public static void LoadBgm(string _key, string _fileName){
		dicBgm[_key] = Resources.Load(BGM_PATH + _fileName, typeof(AudioClip)) as AudioClip;
	}

	public static void LoadSe(string _key, string _fileName){
		dicSe[_key] = Resources.Load(SE_PATH + _fileName, typeof(AudioClip)) as AudioClip;
	}

	public static void PlayBgm(string _key){
		if (!dicBgm.ContainsKey(_key)) {
			return;
		}
		PrepareObject();
		// Stopping first restarts the track from its beginning even when the same key is played
		// again.
		sourceBgm.Stop();
		sourceBgm.clip = dicBgm[_key];
		sourceBgm.Play();
	}

	public static void StopBgm(){
		PrepareObject();
		sourceBgm.Stop();
	}

	// SE は重ねて鳴らす (呼び出し元のチャンネル指定はどれも -1)
	public static void PlaySe(string _key, int _channel = -1){
		if (!dicSe.ContainsKey(_key) || !GetActiveSE()) {
			return;
		}
		PrepareObject();
		sourceSe.PlayOneShot(dicSe[_key]);
	}

	// 設定の BGM オフに合わせて鳴らす / 止める
	public static void ToggleActiveBGM(bool _active){
		PrepareObject();
		sourceBgm.mute = !_active;
	}

	// SE は設定のオフフラグを毎回見るので、鳴っている SE だけ止める
	public static void SetActiveSE(bool _active){
		if (!_active) {
			PrepareObject();
			sourceSe.Stop();
		}
	}

	public static bool GetActiveBGM(){
		// PlayerPrefs.GetInt returns 0 for a missing key, so sound counts as on until the setting
		// is saved.
		return PlayerPrefs.GetInt(Const.dicSettingName[SETTING_TYPE.BGM_OFF]) == 0;
	}

	public static bool GetActiveSE(){
		return PlayerPrefs.GetInt(Const.dicSettingName[SETTING_TYPE.SE_OFF]) == 0;
	}

	public static void ChangeBGMPitch(float _pitch){
		PrepareObject();
		sourceBgm.pitch = _pitch;
	}
}
