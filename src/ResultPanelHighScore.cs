/*
 * Shows the high-score panel. Close clears isShow so that ResultManager moves on. ShareOpen hides
 * the buttons, captures the screen to image.png, clears isShow and, after a short delay, swaps
 * this panel for the share panel.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class ResultPanelHighScore : MonoBehaviour
{
	public Text textScore;               // スコアテキスト
	[System.NonSerialized]
	public bool isShow = false;          // 表示フラグ
	public GameObject objPanelShare;     // シェアパネル
	public GameObject buttonClose;       // パネルを閉じるボタン
	public GameObject buttonShare;       // シェアボタン
	
	private ResultPanelShare panelShare;
	
	void Start()
	{
		panelShare = objPanelShare.GetComponent<ResultPanelShare>();
	}
	
	void Update()
	{
	}

	public void Close()
	{
		isShow = false;
	}
	
	public void ShareOpen()
	{
		panelShare.isShow = true;
		buttonClose.SetActive(false);
		buttonShare.SetActive(false);
		StartCoroutine("_ShareOpen");
	}
	
	private IEnumerator _ShareOpen()
	{
		Application.CaptureScreenshot("image.png");
		isShow = false;
		// The 0.1 s wait lets the end-of-frame capture include this panel before it is hidden.
		yield return new WaitForSeconds(0.1f);
		this.gameObject.SetActive(false);
		objPanelShare.SetActive(true);
	}
}
