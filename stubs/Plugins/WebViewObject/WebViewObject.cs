// Stand-in for the WebViewObject plug-in (the device's web view). It shows no page: it records the
// URL and whether it is shown, and logs them.
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
	public string url { get; private set; }
	public bool isVisible { get; private set; }

	public void Init(string name, string userAgent)
	{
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
