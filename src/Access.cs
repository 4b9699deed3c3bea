/*
 * Sends a gift update to the server and reports progress through the public code field, which
 * callers poll. SendGift packs its four ints into a DataGift and starts _SendGift. _SendGift
 * serializes them to JSON, encrypts it through GlobalParam, and posts it as the single "param"
 * field to the SEND_GIFT script, with the session id in the query. code is 1 while the request
 * runs, -1 on a transport error, and afterwards the integer on the first line that ResListCheck
 * returns.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;

/// <summary>
/// 他の画面から呼び出す際のアクセスオブジェクト
/// </summary>
public class Access : MonoBehaviour {
	// Use this for initialization
	void Start () {
	}

	void Update () {
	}

	// 更新したデータをPOSTで送る（ギフトの送信）
	[System.NonSerialized]
	public int code = 0;
	// 送信するデータのラップ用クラス
	private class DataGift {
		public int kind;
		public int type;
		public int no;
		public int num;
		public DataGift(int _kind, int _type, int _no, int _num){
			this.kind = _kind;
			this.type = _type;
			this.no = _no;
			this.num = _num;
		}
	}
	public void SendGift( int _kind, int _type, int _no, int _num ){
		Access.DataGift data = new Access.DataGift( _kind, _type, _no, _num );
		// Starting the coroutine by name passes the DataGift as its one argument and lets it be
		// stopped by the same name.
		StartCoroutine( "_SendGift", data );
	}
	IEnumerator _SendGift(Access.DataGift _dataGift){
		code = 1;
		Dictionary<string, string> post = new Dictionary<string, string>();
		post.Add("kind",_dataGift.kind.ToString());		// POSTのkeyとvalueを追加
		post.Add("type",_dataGift.type.ToString());		// POSTのkeyとvalueを追加
		post.Add("item_no",  _dataGift.no.ToString());	// POSTのkeyとvalueを追加
		post.Add("num",  _dataGift.num.ToString());		// POSTのkeyとvalueを追加

		string subUrl   = Const.dicApiUrlSub[API_TYPE.SEND_GIFT]
						+ "?" + "sid=" + GlobalParam.GetInstance().GetSid();					// 通信先のPHP指定

		string jsonPost = Json.Serialize(post);											// Json変換
		string encryptedJsonPost = GlobalParam.GetInstance().EnCryptAES128(jsonPost, false);		// 暗号化
		Dictionary<string, string> dicPost = new Dictionary<string, string>();
		dicPost.Add("param", encryptedJsonPost);											// POSTデータを作成
		
		GlobalParam.GetInstance().isJumpAtError = false;
		WWW www = GlobalParam.GetInstance().AccessPhp(subUrl, dicPost);
		yield return www;

		if( www.error != null )
		{
			code = -1;
			yield break;
		}
		// -1:エラー
		string[] res_list = GlobalParam.GetInstance().ResListCheck(www);
		int resCode = int.Parse( res_list[0] );
		
		// パラメータの値を更新する
		
		code = resCode;

		yield break;
	}
}
