using UnityEngine;

/// <summary>
/// 端末の戻るキーでアプリを終了する。TopManager が1回だけ生成し、シーンを跨いで残る。
/// WebView 表示中の戻るキーは WebView を閉じるためのものなので、閉じてから count フレームの間は終了しない。
/// </summary>
public class ApplicationEndButton : MonoBehaviour {

	public bool webViewFlag = false;		// WebView 表示中（閉じた直後を含む）
	public bool webViewEndFlag = false;		// WebView が閉じられた
	public int count = 0;					// WebView が閉じられてからのフレーム数

	// WebView を閉じてから終了を受け付けるまでのフレーム数
	const int WAIT_FRAME = 10;

	void Awake () {
		DontDestroyOnLoad(gameObject);
	}

	void Update () {
		if (webViewFlag) {
			if (webViewEndFlag && ++count >= WAIT_FRAME) {
				webViewFlag = false;
			}
			return;
		}
		if (Input.GetKeyDown(KeyCode.Escape)) {
			Application.Quit();
		}
	}
}
