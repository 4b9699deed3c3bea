/*
 * Shows a finished animal's icon, optionally popping it in from zero scale, together with its
 * bonus multiplier.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Tutorial_2 {
    public class MainDoneIcon : MonoBehaviour {
        public Image imageIcon;
        public Text textBonus;

        public void SetImageIcon(Sprite _icon, bool _tween = true) {
            imageIcon.sprite = _icon;
            if (_tween) {
                imageIcon.transform.localScale = Vector3.zero;
                iTween.ScaleTo(imageIcon.gameObject, Vector3.one, 0.5f);
            }
        }

        public void SetTextBonus(float _bonus) {
            // Formats with one decimal place, so 2 becomes "×2.0".
            textBonus.text = "×" + _bonus.ToString("f1");
        }
    }
}
