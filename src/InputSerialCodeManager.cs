/*
 * Lets the player redeem a serial code. The typed text is sent as JSON to the input_serial_code
 * endpoint, and the server's status either shows a warning or switches to a result view that hides
 * the entry controls. An empty field never sends a request.
 */
using UnityEngine;
using UnityEngine.UI;

public class InputSerialCodeManager : MonoBehaviour {
	[SerializeField] GameObject ResultText;
	[SerializeField] GameObject username;
	[SerializeField] GameObject WarningText;
	[SerializeField] GameObject DecideButton;
	[SerializeField] GameObject NotesText;
	[SerializeField] GameObject InputField;

	private void Start () {
		ResultText.SetActive(false);
	}

	/// <summary>
	/// Replaces the input field's text with a lowercase copy of the text shown by the username
	/// object.
	/// </summary>
	public void InputSerialCodeToLower() {
		InputField.GetComponent<InputField>().text = username.GetComponent<Text>().text.ToLower();
	}

	public void InputSerialCodeButton() {
		if(username.GetComponent<Text>().text != string.Empty) {
			StartCoroutine("InputSerialCode");
		}
	}

	private System.Collections.IEnumerator InputSerialCode () {

		Text msgText = username.GetComponent<Text>();

		// The code is sent as a JSON object with a single comment key, and that JSON goes in the
		// form field param.
		var Postarray = new System.Collections.Generic.Dictionary<string, string>();
		Postarray.Add("comment",msgText.text);
		string postBody = MiniJSON.Json.Serialize(Postarray);
		var Postdata = new System.Collections.Generic.Dictionary<string, string>();
		Postdata.Add("param", postBody);

		string subUrl = "input_serial_code.php?sid="+GlobalParam.GetInstance().GetSid()+"&version="+GlobalParam.GetInstance().GetAppVersion();
		WWW www = GlobalParam.GetInstance().AccessPhp(subUrl,Postdata);
		yield return www;

		if(www.error != null) {
			yield break;
		}

		string[] res_list = GlobalParam.GetInstance().ResListCheck(www);
		if (int.Parse(res_list[0]) < 0) {
			yield break;
		}
		// A first field of 0 means the request was handled. The second field is then a status: 2
		// to 5 each show their own warning and leave the form in place, and any other value counts
		// as success. A positive first field loads the Error scene with code 103.
		if (int.Parse(res_list[0]) == 0) {
			if(int.Parse(res_list[1]) == 2) {
					WarningText.GetComponent<Text>().text = "シリアルコードは無効です。";
					yield break;
			}
			else if(int.Parse(res_list[1]) == 3) {
					WarningText.GetComponent<Text>().text = "既に使用されています。";
					yield break;
			}
			else if(int.Parse(res_list[1]) == 4) {
					WarningText.GetComponent<Text>().text = "既にこの特典を受け取っています。";
					yield break;
			}
			else if(int.Parse(res_list[1]) == 5) {
					WarningText.GetComponent<Text>().text = "予期せぬエラーが発生しました。";
					yield break;
			}
			else {
					ResultDisplay();
			}
		}
		else {
			GlobalParam.GetInstance().errorCode = 103;
			Application.LoadLevel("Error");
		}

	}

	public void ResultDisplay() {
		DecideButton.SetActive(false);
		NotesText.SetActive(false);
		WarningText.SetActive(false);
		InputField.SetActive(false);
		ResultText.SetActive(true);
	}

}
