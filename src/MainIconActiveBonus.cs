/*
 * Keeps the bonus icon turned toward the main camera every frame.
 */
using UnityEngine;

public class MainIconActiveBonus : MonoBehaviour {

    [SerializeField]
    float               rotateSpeed     = 150.0f;

	void Update () {
        // カメラの方を向かせる
        transform.LookAt (Camera.main.transform);
	}
}
