/*
 * On click, parses the parent object's name as an int and sends it to the named method on the
 * named scene object.
 */
using UnityEngine;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;

public class GiftButtonScript : MonoBehaviour {

	public string gameObjectName;
	public string functionName;

	void Start () {
		Button button = GetComponent<Button> ();

		button.onClick.AddListener (() => {
			GameObject.Find (gameObjectName).SendMessage (functionName, int.Parse(gameObject.transform.parent.gameObject.name));
		});
	}
}
