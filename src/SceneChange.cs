/*
 * Makes the Button on the same object load the scene named in scenename when it is clicked.
 */
using UnityEngine;
using UnityEngine.UI;


public class SceneChange : MonoBehaviour
{
	public string scenename = string.Empty;
	void Start()
	{
		Button btn = this.GetComponent<Button>();
		btn.onClick.AddListener (() => {
			Application.LoadLevel(scenename);
		});
	}
}
