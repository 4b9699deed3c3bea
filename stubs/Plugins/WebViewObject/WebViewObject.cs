// Stand-in for the WebViewObject plug-in (the device's web view). It shows no page: it records the
// object named to take the page's messages, the URL and whether it is shown, and logs
// the URL and the visibility.
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
	public string callbackName { get; private set; }
	public string url { get; private set; }
	public bool isVisible { get; private set; }

	public void Init(string name, string userAgent)
	{
		callbackName = name;
	}

	public void SetMargins(int left, int top, int right, int bottom)
	{
		// 描く画面がないので余白は使わない
	}

	public void LoadURL(string url)
	{
		this.url = url;
		Debug.Log("WebViewObject.LoadURL: " + url);
	}

	public void Show()
	{
		isVisible = true;
		Debug.Log("WebViewObject.Show: " + url);
	}

	public void Hide()
	{
		isVisible = false;
		Debug.Log("WebViewObject.Hide");
	}
}
