/*
 * Shows a notice page from the server's html/ folder in a native web view on the My Page screen. A
 * DisplayStart overload sets the margins and raises a request flag; Update then waits until
 * MypageManager reports its loading canvas destroyed, builds a fresh web view, loads the page and
 * opens the info popup. HideWebView clears both flags so a later DisplayStart can show the view
 * again. Messages from the page either close the view or open a support mail draft.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System; // DateTimeを使っているので必要

public class OshiraseWebviewDisplay : MonoBehaviour {
	WebViewObject webViewObject;
	
	private string url = string.Empty;
	private string urlBase = string.Empty;
	public string urlDetail = string.Empty;
	
	bool showWebViewFlag = false;
	
	private static Dictionary<string, int> dt;            //年/月(西暦)/日/時
	private static Dictionary<string, int> du;            //月(和暦)

	/// <summary>
	/// Margins are screen pixels passed to SetMargins; the parameterless DisplayStart reuses
	/// whatever values were last set, starting from these defaults.
	/// </summary>
	private int marginTop = 295;
	private int marginBottom = 365;
	private int marginLeft = 35;
	private int marginRight = 35;

	/// <summary>
	/// displayflag marks a requested display; displayendflag marks that Update already built the
	/// view for it, so the build runs once per request.
	/// </summary>
	private bool displayflag = false;
	private bool displayendflag = false;

	private GameObject WebviewPanel;
	private GameObject MypageManger;
	
	//================================================
	// お知らせ内容を表示
	//================================================
	
	//表示開始
	public void DisplayStart(){
		displayflag = true;
	}
	
	//色々決めて表示開始
	public void DisplayStart(float _marginTop, float _marginBottom, float _marginLeft, float _marginRight){
		// The casts truncate, so a margin of 12.9 becomes 12 pixels.
		marginTop = (int)_marginTop;
		marginBottom = (int)_marginBottom;
		marginLeft = (int)_marginLeft;
		marginRight = (int)_marginRight;
		
		displayflag = true;
	}
	
	//Panelを変数にいれて表示開始
	public void DisplayStart(RectTransform transAreaDisplay, RectTransform transParentCanvasOfAreaDisplay){
		ChangeMargins(transAreaDisplay, transParentCanvasOfAreaDisplay);
		
		displayflag = true;
	}
	
	void Awake() {
		
		// Update dereferences this every frame, so the scene needs an object named MypageManager
		// before this component runs.
		MypageManger = GameObject.Find("MypageManager");
		
		//お知らせ用のベースURL
		urlBase = GlobalParam.GetInstance().GetBaseUrl () + "html/";

		// Android4.1まで固定背景
		if ( GameObject.Find("Canvas").transform.FindChild("WebviewPanel(Clone)") == null ){
			WebviewPanel = Resources.Load( "WebviewPanel" ) as GameObject;
			WebviewPanel = Instantiate( WebviewPanel );
			WebviewPanel.transform.SetParent(GameObject.Find("Canvas").transform, false);
			WebviewPanel.SetActive(false);
		}else{
			WebviewPanel =  GameObject.Find("Canvas").transform.FindChild("WebviewPanel(Clone)").gameObject;
			WebviewPanel.SetActive(false);
		}
		
		ShowIndicator();
	}
	
	void Update () {
		// All three conditions are needed: the loading canvas must be gone, a display must be
		// requested, and this request must not have been built yet.
		if(MypageManger.GetComponent<MypageManager>().loadingWaitCanvasDestroyFlag == true && displayflag == true && displayendflag == false ){
			displayendflag = true;
			
			// 前回のWebViewは非表示のまま残さず破棄
			if(webViewObject != null){
				Destroy(webViewObject.gameObject);
			}
			// A new web view object, named after this object, is created for each display after
			// any previous one is destroyed.
			webViewObject = (new GameObject(name)).AddComponent<WebViewObject>();
			webViewObject.Init(gameObject.name, "CustomUserAgent/1.0.0");
			
			// SetMargins takes left, top, right, bottom, unlike the top-first order of the
			// DisplayStart parameters.
			webViewObject.SetMargins(marginLeft, marginTop, marginRight, marginBottom); //四角の大きさを調整		
			
			ShowWebView();

			MypageManger.GetComponent<MypageManager>().PopupInfoPanelBase.GetComponent<UnityEngine.UI.Image>().enabled = true;					
			MypageManger.GetComponent<MypageManager>().PopupInfoPanelBase.transform.FindChild("PopupInfoPanel").gameObject.SetActive(true);				
		}
	}

	// WebViewを表示
	public void ShowWebView() {
		
		showWebViewFlag = true;

		// The application end button, when present, is told a web view is open and has its count
		// reset to 0.
		GameObject AEB = GameObject.Find("ApplicationEndButton(Clone)");			//アプリ終了ボタンの非表示
		if( AEB ){
			AEB.GetComponent<ApplicationEndButton>().webViewFlag = true;
			AEB.GetComponent<ApplicationEndButton>().webViewEndFlag = false;
			AEB.GetComponent<ApplicationEndButton>().count = 0;
		}

		WebviewPanel.SetActive(true);
		
		// The tick value makes each load's URL distinct, so a cached copy of an earlier page is
		// not reused.
		url = urlBase + urlDetail + "?t=" + DateTime.Now.Ticks;
		
		// When called before Update has built a view, this only activates the panel and sets the
		// URL.
		if(webViewObject != null){
			webViewObject.LoadURL(url);
			webViewObject.Show();
		}
	}
	
	// WebViewを隠す
	public void HideWebView() {
		
		// Resetting both flags lets the next DisplayStart pass the check in Update again.
		displayflag = false;
		displayendflag = false;
		
		showWebViewFlag = false;

		GameObject AEB = GameObject.Find("ApplicationEndButton(Clone)");			//アプリ終了ボタンの表示
		if( AEB ){
			AEB.GetComponent<ApplicationEndButton>().webViewEndFlag = true;
		}

		WebviewPanel.SetActive(false);
		
		if(webViewObject != null){
			// Loading a blank page before hiding clears the old content; the object itself is
			// destroyed by the next display.
			webViewObject.LoadURL("about:blank");
			webViewObject.Hide();
		}
	}
	
	//BannerAreaのPanelのMargin値を取得
	private void ChangeMargins(RectTransform transAreaDisplay, RectTransform transParentCanvasOfAreaDisplay){
		//端末に合わせた割合計算
		Vector2 anchoredCanvasCenter = transAreaDisplay.anchoredPosition + new Vector2(transParentCanvasOfAreaDisplay.sizeDelta.x * 0.5f, transParentCanvasOfAreaDisplay.sizeDelta.y * 0.5f);
		Vector2 anchoredAreaMax = anchoredCanvasCenter + transAreaDisplay.rect.max;
		Vector2 anchoredAreaMin = anchoredCanvasCenter + transAreaDisplay.rect.min;

		float maxYPosRatio = anchoredAreaMax.y / transParentCanvasOfAreaDisplay.sizeDelta.y;
		float minYPosRatio = anchoredAreaMin.y / transParentCanvasOfAreaDisplay.sizeDelta.y;
		float maxXPosRatio = anchoredAreaMax.x / transParentCanvasOfAreaDisplay.sizeDelta.x;
		float minXPosRatio = anchoredAreaMin.x / transParentCanvasOfAreaDisplay.sizeDelta.x;
		
		marginTop = Screen.height - (int)(Screen.height * maxYPosRatio) ;
		marginBottom = (int)(Screen.height * minYPosRatio);
		marginRight = Screen.width - (int)(Screen.width * maxXPosRatio);
		marginLeft = (int)(Screen.width * minXPosRatio);
	}
	
	IEnumerator StartActivityIndicator() {
		Handheld.SetActivityIndicatorStyle(AndroidActivityIndicatorStyle.Small);
		Handheld.StartActivityIndicator();
		yield return new WaitForSeconds(0);
	}
	
	private void ShowIndicator() {
		
	}
	
	private void HideIndicator() {
		
	}

	// LoadURLを使いたい場合はこっちを呼んで欲しい。
	public void LoadURLWithIndicator(string url) {
		// A null or empty URL is ignored, and nothing loads until a web view exists.
		if (string.IsNullOrEmpty(url)) {

			return;
		}

		if (webViewObject != null) {
			ShowIndicator();
			webViewObject.LoadURL(url);
		}
	}
	
	private void sendMail(string address, string subject, string body) {
		// Subject and body are percent-encoded so the newlines and Japanese text survive inside
		// the mailto URL.
		body = Uri.EscapeDataString(body);
		subject = Uri.EscapeDataString(subject);
		Application.OpenURL("mailto:" + address + "?subject=" + subject + "&body=" + body);
	}
	
	public void DetectNetworkStatus(string message){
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
		default:
			break;
		}
		Debug.Log("DetectNetworkStatus:" + message);
	}
	
	//WebView内でJSからMessage処理を呼ぶ
	public void HandleMessage(string message) {
		// Only "close" and "inquiry" are handled; any other message does nothing.
		switch(message){
		case "close" :
			HideWebView();
			break;
		case "inquiry" :

			// The mail body carries the invite id and nickname from the stored user data, leaving
			// the remaining headings for the user to fill in.
			string body = "【お問い合わせID】"
				+ GlobalParam.GetInstance().GetUserData()["invite_id"]
					+ "\n【ユーザー名】"
					+  GlobalParam.GetInstance().GetUserData()["nickname"]
					+ "\n【ご利用機種】"
					+ "\n【OSバージョン】"
					+ "\n【お問い合わせ詳細】";
			
			sendMail ("service@mail.example", "【" + Const.NAME_APPLI + "サポート】お問い合わせ", body);

			break;
		}
	}
}
