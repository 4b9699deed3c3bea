using UnityEngine;
using UnityEngine.UI;
using MiniJSON;

/// <summary>
/// Its Start and Update are empty, so the component does nothing.
/// </summary>
public class FriendManager : MonoBehaviour {
	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {

	}
}
