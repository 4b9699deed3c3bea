/*
 * On Start, sets this object's Image to a random entry of sprites; integer Random.Range excludes
 * the maximum, so indexes run 0 to Length-1.
 */
using UnityEngine.UI;
using UnityEngine;

[RequireComponent(typeof(Image))]
public class ImageRandomChanger : MonoBehaviour {

    [SerializeField]
    private Sprite[] sprites;

    void Start () {
      int randomInt = Random.Range(0,sprites.Length);
      GetComponent<Image>().sprite = sprites[randomInt];
    }
}
