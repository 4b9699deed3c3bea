/*
 * Shows one icon with an optional pop-in scale animation and shows a multiplier text.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainDoneIcon : MonoBehaviour {

    public Image        imageIcon;
    public Text         textBonus;

    // ----------------------------------------------
    // アイコン画像の設定
    // ----------------------------------------------
    public void SetImageIcon (Sprite _icon, bool _tween=true) {
        imageIcon.sprite        = _icon;
        
        if (_tween) {
            // The icon is reset to zero scale and grows to full size over half a second. Without
            // the tween its current scale is kept.
            imageIcon.transform.localScale     = Vector3.zero;
            iTween.ScaleTo (
                imageIcon.gameObject,
                Vector3.one,
                0.5f
            );
        }
    }

    // ----------------------------------------------
    // 倍率のセット
    // ----------------------------------------------
    public void SetTextBonus (float _bonus) {
        // Formats the multiplier to one decimal place, e.g. 1.5 shows as "×1.5" and 2 as "×2.0".
        textBonus.text = "×" + _bonus.ToString ("f1");
    }
}
