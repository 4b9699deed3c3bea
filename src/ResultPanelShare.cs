/*
 * Runs the share flow. Decide asks Access once for the share bonus, and Update polls its code: on
 * 0 it shares the captured image, and on a negative code it shows the failure panel. While a
 * decision is pending, Close keeps isShow set, so ResultManager keeps waiting.
 */
using UnityEngine;

public class ResultPanelShare : MonoBehaviour
{
	private Access access;
	private bool isDecide = false;
	private bool isGetShareBonus = false;
	public GameObject panelShareSelect;
	public GameObject panelShareGiftFailed;
	[System.NonSerialized]
	public bool isShow = false;
	
	private string imagePath {
		get {
			return Application.persistentDataPath + "/image.png";
		}
	}
	
	void Start()
	{
		access = GetComponent<Access>();
	}
	
	void Update()
	{
		if(isDecide) {
			if(access.code == 0) {
				Share();
			}
			else if(access.code < 0) {
				GiftFailed();
			}
		}
	}
	
	public void Decide()
	{
		isDecide = true;
		if(!isGetShareBonus) {
			isGetShareBonus = true;
			//プレゼント配布要求:シェアボーナス
			access.SendGift(2, 1, 2, 200);
		}
		panelShareGiftFailed.SetActive(false);
		panelShareSelect.SetActive(true);
	}
	
	private void GiftFailed()
	{
		isDecide = false;
		// Resetting the bonus flag lets the next Decide send the request again.
		isGetShareBonus = false;
		panelShareSelect.SetActive(false);
		panelShareGiftFailed.SetActive(true);
	}
	
	private void Share()
	{
		isDecide = false;
		SocialConnector.Share(Const.NAME_APPLI + "でハイスコア出したよ！", string.Empty, imagePath);
	}
	
	public void Close()
	{
		if(!isDecide) {
			isShow = false;
		}
	}
}
