/*
 * Turns the bonus icon toward the main camera every frame.
 */
using UnityEngine;

namespace Tutorial_2 {
    public class MainIconActiveBonus : MonoBehaviour {
        [SerializeField]
        private float rotateSpeed = 150f;

        private void Update() {
            transform.LookAt(Camera.main.transform);
        }
    }
}
