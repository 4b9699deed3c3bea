/*
 * Holds the result screen's widgets for ResultManager and handles its buttons. Retry hands off to
 * GlobalParam, and LoadLevel only records the scene name so that the next Update performs the load
 * and then clears it.
 */
using UnityEngine;
using UnityEngine.UI;

public class ResultPanelUI : MonoBehaviour
{
	public GameObject panelBox;
	public GameObject panelGacha;
	public Text textScore;               // スコア
	public Text textBoxBonusScore;       // スコアブロックのボーナススコア
	public Text textBoxBonusCoin;        // コインブロックのボーナスコイン
	public Text textCoin;                // 今回出したコイン
	public Text textHavingCoin;          // 所持コイン
	public Text textBuyable;             // ガチャ買えるよ
	public Text textUnbuyable;           // ガチャ買えないよ
	public Text textHighScoreAtWeek;     // 週間ハイスコア
	public Text textHighScoreAtAll;      // 全体ハイスコア
	public Button buttonHome;           // ホームボタン
	public Button buttonRetry;          // リトライボタン
	public int coin = 0;                 // ターンごと出したコイン一時保管場所


	private string loadSceneName = string.Empty;

	void Start()
	{
	}
	
	void Update()
	{
		// An empty name means no load is pending, and clearing it after the call keeps the load
		// from repeating.
		if(loadSceneName != string.Empty) {
			Application.LoadLevel(loadSceneName);
			loadSceneName = string.Empty;
		}
	}
	
	public void Retry()
	{
		GlobalParam.GetInstance().Gameplay();
	}

	public void LoadLevel(string _sceneName)
	{
		loadSceneName = _sceneName;
	}
}
