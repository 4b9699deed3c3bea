/*
 * Lets any code issue GET or POST requests with callbacks without owning a MonoBehaviour, by
 * running the wait coroutine on a hidden host object created on first use. Post turns each
 * dictionary pair into a form field. Both return the WWW right away, so callers can also poll it.
 * onSuccess runs when the error is null or empty; otherwise onError runs, and it may be null.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class HTTP : MonoBehaviour
{
	/// <summary>
	/// シングルトンインスタンスを保持する変数
	/// </summary>
	private static HTTP instance;

	/// <summary>
	/// 空のコンストラクタ。
	/// </summary>
	private HTTP() {}

	/// <summary>
	/// シングルトン用インスタンス変数
	/// </summary>
	private static HTTP Instance
	{
		get
		{
			// Unity's == treats a destroyed object as null; the host isn't marked to survive scene
			// loads, so after a load the next call makes a new HTTPSingleton.
			if(instance == null)
			{
				GameObject gameObject = new GameObject("HTTPSingleton");
				instance = gameObject.AddComponent<HTTP>();
			}
			return instance;
		}
	}

	/// <summary>
	/// GETリクエストを投げるメソッド
	/// </summary>
	/// <param name="url">URL。</param>
	/// <param name="onSuccess">成功した時の処理。</param>
	/// <param name="onError">失敗した時の処理。nullの場合があるため事前にnullチェックの必要有り。</param>
	public static WWW Get(string url, Action<WWW> onSuccess, Action<WWW> onError = null)
	{
		WWW www = new WWW(url);
		HTTP.Instance.StartCoroutine(HTTP.Instance.WaitForRequest(www, onSuccess, onError));
		return www;
	}

	/// <summary>
	/// POSTリクエストを投げるメソッド
	/// </summary>
	/// <param name="url">URL。</param>
	/// <param name="postParams">POSTするパラメーター。</param>
	/// <param name="onSuccess">成功した時の処理</param>
	/// <param name="onError">失敗した時の処理。nullの場合があるため事前にnullチェックの必要有り。</param>
	public static WWW Post(string url, Dictionary<string, string> postParams, Action<WWW> onSuccess, Action<WWW> onError = null)
	{
		WWWForm wwwForm = new WWWForm();
		foreach (KeyValuePair<string, string> postParam in postParams)
		{
			wwwForm.AddField(postParam.Key, postParam.Value);
		}

		WWW www = new WWW(url, wwwForm);

		HTTP.Instance.StartCoroutine(HTTP.Instance.WaitForRequest(www, onSuccess, onError));

		return www;
	}

	/// <summary>
	/// リクエストが終了するまで待機するコルーチン
	/// </summary>
	/// <param name="www">WWWのインスタンス</param>
	/// <param name="onSuccess">成功した時の処理</param>
	/// <param name="onError">失敗した時の処理。nullの場合があるため事前にnullチェックの必要有り。</param>
	private IEnumerator WaitForRequest(WWW www, Action<WWW> onSuccess, Action<WWW> onError)
	{
		yield return www;

		if(string.IsNullOrEmpty(www.error))
		{
			onSuccess(www);
		}
		else
		{
			if(onError != null)
			{
				onError(www);
			}
		}
	}
}
