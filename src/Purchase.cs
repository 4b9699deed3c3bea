using UnityEngine;

public class Purchase : MonoBehaviour {

	public delegate void OnComplete (int res_code, string res_str);	// 購入処理完了後のコールバック

	OnComplete callbackFunc = null;		// 購入処理完了後のコールバック
	
	void Awake() {
		#if UNITY_IOS
		#elif UNITY_ANDROID 
		m_plugin = new AndroidJavaClass("jp.weldelio.PurchaseAsset.Plugin");
		#endif
	}
	
	void Start(){
	}

	void Update(){
	}

	//================================================
	// 購入処理
	//================================================
	private static AndroidJavaObject m_plugin = null;
	private string product_id = null;
	
	//---------------------------------------
	// テスト用購入処理
	public void TestPurchase( OnComplete cb, string user_hash, string public_key, string url_purchase, string id ){
		product_id = id;
		callbackFunc = cb;	// 購入処理終了後のコールバック

		#if UNITY_EDITOR
		#elif UNITY_IOS
		#elif UNITY_ANDROID
		if( m_plugin != null ) {
			m_plugin.CallStatic ("initPurchase", new object[] {this.gameObject.name, user_hash, public_key, url_purchase});
		}
		#endif
		
	}
	
	//---------------------------------------
	// 購入処理のリトライ処理
	public void RetryPurchase( OnComplete cb ) {
		
		callbackFunc = cb;	// 購入処理終了後のコールバック
		#if UNITY_IOS
		#elif UNITY_ANDROID
		if( m_plugin != null ) {
			m_plugin.CallStatic("retryPurchase");
		}
		#endif
	}
	
	// 購入準備完了=====================================
	public void onPurchaseReady(string str) {
		#if UNITY_IOS
		#elif UNITY_ANDROID
		if( m_plugin != null ) {
			m_plugin.CallStatic("checkPurchase");
		}
		#endif
	}
	
	// 購入チェック完了=================================
	public void onPurchaseCheckFinish(string str) {
		
		#if UNITY_IOS
		#elif UNITY_ANDROID
		if( m_plugin != null ) {
			m_plugin.CallStatic("startPurchase", new object[] {product_id});
		}
		#endif
	}
	
	// 購入エラー=====================================
	public void onPurchaseError(string str) {
		callbackFunc( -1, str );
	}

	// 購入処理が終了=================================
	public void onPurchaseResult(string res) {
		callbackFunc( 0, res );
	}

}
