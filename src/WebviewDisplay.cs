/*
 * Opens an in-app web page from a button. Each press destroys any existing WebViewObject, creates
 * a new one with the stored margins, and loads urlBase + urlDetail. A single WebviewPanel under
 * Canvas is found by its clone name and reused between instances. While the page is shown, the
 * Android back key or a "close" message from the page hides it. ShowWebView and HideWebView also
 * set flags on the ApplicationEndButton object. ChangeMargins has to run before the press for its
 * margins to apply.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class WebviewDisplay : MonoBehaviour
{
	WebViewObject webViewObject;
	int marginTop;
	int marginBottom;
	int marginLeft;
	int marginRight;
	bool showWebViewFlag;
	string url = string.Empty;
	string urlBase = string.Empty;
	public string urlDetail = string.Empty;
	GameObject WebviewPanel;


	void Start ()
	{
		urlBase = GlobalParam.GetInstance().GetBaseUrl() + "html/";

		// Reuses the panel that an earlier instance created, so only one exists under Canvas;
		// either way it starts hidden.
		if(GameObject.Find("Canvas").transform.FindChild("WebviewPanel(Clone)") == null)
		{
			WebviewPanel = Resources.Load("WebviewPanel") as GameObject;
			WebviewPanel = Instantiate(WebviewPanel);
			WebviewPanel.transform.SetParent(GameObject.Find("Canvas").transform,false);
			WebviewPanel.SetActive(false);
		}
		else
		{
			WebviewPanel = GameObject.Find("Canvas").transform.FindChild("WebviewPanel(Clone)").gameObject;
			WebviewPanel.SetActive(false);
		}
		ShowIndicator();

		Button button = this.GetComponent<Button>();
		button.onClick.AddListener (() => {
			// The view of an earlier press is destroyed, not left hidden.
			if(webViewObject != null) {
				Destroy(webViewObject.gameObject);
			}
			webViewObject = new GameObject(name).AddComponent<WebViewObject>();
			webViewObject.Init(name,"CustomUserAgent/1.0.0");
			// These are the margins from the last ChangeMargins call, or all zero if it was never
			// called.
			webViewObject.SetMargins(marginLeft, marginTop, marginRight, marginBottom);
			ShowWebView();
		});
	}
	
	void Update()
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			// Escape is the Android back key. Hiding happens only while showWebViewFlag is set, so
			// holding the key hides the page once.
			if (showWebViewFlag && Input.GetKey(KeyCode.Escape))
			{
				HideWebView();
			}
		}
	}

	public void ShowWebView()
	{
		showWebViewFlag = true;

		GameObject.Find("ApplicationEndButton(Clone)").GetComponent<ApplicationEndButton>().webViewFlag = true;
		GameObject.Find("ApplicationEndButton(Clone)").GetComponent<ApplicationEndButton>().webViewEndFlag = false;
		GameObject.Find("ApplicationEndButton(Clone)").GetComponent<ApplicationEndButton>().count = 0;

		WebviewPanel.SetActive(true);

		// The tick count makes each request URL different from the last, so an earlier cached copy
		// is not reused.
		url = urlBase + urlDetail + "?t=" + System.DateTime.Now.Ticks;
		
		// When called before any button press there is no view yet, and only the panel is shown.
		if(webViewObject != null) {
			webViewObject.LoadURL(url);
			webViewObject.Show();
		}
	}
	
	public void HideWebView()
	{
		showWebViewFlag = false;

		GameObject.Find("ApplicationEndButton(Clone)").GetComponent<ApplicationEndButton>().webViewEndFlag = true;

		WebviewPanel.SetActive(false);
		
		if(webViewObject != null) {
			// Loading a blank page before hiding clears the old content out of the view.
			webViewObject.LoadURL("about:blank");
			webViewObject.Hide();
		}
	}


	public void ChangeMargins(RectTransform transAreaDisplay, RectTransform transParentCanvasOfAreaDisplay)
	{
		// Adds half the canvas size to the anchored position, which turns a centre-relative
		// position into bottom-left-origin canvas coordinates. For example, on a 1080×1920 canvas
		// with an area at (0,0) of half-height 480, min.y is 480 and max.y is 1440.
		Vector2 worldPos = transAreaDisplay.anchoredPosition + new Vector2(transParentCanvasOfAreaDisplay.sizeDelta.x * 0.5f, transParentCanvasOfAreaDisplay.sizeDelta.y * 0.5f);
		Vector2 max = worldPos + transAreaDisplay.rect.max;
		Vector2 min = worldPos + transAreaDisplay.rect.min;

		float rateTop = max.y / transParentCanvasOfAreaDisplay.sizeDelta.y;
		float rateBottom = min.y / transParentCanvasOfAreaDisplay.sizeDelta.y;
		float rateRight = max.x / transParentCanvasOfAreaDisplay.sizeDelta.x;
		float rateLeft = min.x / transParentCanvasOfAreaDisplay.sizeDelta.x;

		// Continuing the example on a 1920-pixel-tall screen, rateTop is 0.75, so marginTop = 1920
		// - 1440 = 480; rateBottom is 0.25, so marginBottom = 480.
		marginTop = Screen.height - (int)(Screen.height * rateTop);
		marginBottom = (int)(Screen.height * rateBottom);
		marginRight = Screen.width - (int)(Screen.width * rateRight);
		marginLeft = (int)(Screen.width * rateLeft);
	}

	IEnumerator StartActivityIndicator ()
	{
		Handheld.SetActivityIndicatorStyle(AndroidActivityIndicatorStyle.DontShow);
		Handheld.StartActivityIndicator();
		
		yield return new WaitForSeconds(0);
	}

	void ShowIndicator ()
	{
	}

	void HideIndicator ()
	{
	}


	public void LoadURLWithIndicator(string url)
	{
		// Null or empty URLs are ignored.
		if(string.IsNullOrEmpty(url)) {
			return;
		}

		// Do loading
		if(webViewObject != null) {
			ShowIndicator();
			webViewObject.LoadURL(url);
		}
	}


	void sendMail (string address, string subject, string body)
	{
		// Escaping turns spaces, newlines and the brackets into percent codes, so the mailto
		// string stays a single valid URI.
		body = System.Uri.EscapeDataString(body);
		subject = System.Uri.EscapeDataString(subject);

		Application.OpenURL(
			"mailto:" + address +
			"?subject=" + subject +
			"&body=" + body);
	}

	public void DetectNetworkStatus(string message)
	{
		// Messages other than these three are only logged.
		switch (message) {
		case "start":
			ShowIndicator();
			break;
		case "pass":
			HideIndicator();
			break;
		case "fail":
			HideIndicator();
			break;
		}
		Debug.Log("DetectNetworkStatus:" + message);
	}
	
	public void HandleMessage(string message)
	{
		switch (message) {
		case "close":
			HideWebView();
			break;
		// Opens a mail draft prefilled with the user's invite_id and nickname taken from the user
		// data.
		case "inquiry": //お問い合わせ
			string subject = "【" + Const.NAME_APPLI + "サポート】お問い合わせ";
			string body = "【お問い合わせID】"+GlobalParam.GetInstance().GetUserData()["invite_id"]+"\n"+
						  "【ユーザー名】"+GlobalParam.GetInstance().GetUserData()["nickname"]+"\n"+
						  "【ご利用機種】\n"+
						  "【OSバージョン】\n"+
						  "【お問い合わせ詳細】";
			sendMail("service@weldelio.co.jp", subject, body);
			break;
		}
	}

}
