/*
 * Scrolls the ScrollRect on this content's parent, either to the top or so that a chosen child
 * sits in the middle of the viewport. Setting SetCenterItemNo to a positive index triggers
 * centering five frames later; item heights are taken as equal.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScrollController : MonoBehaviour {
		
		public int SetCenterItemNo;

		private int count;

		public void ScrollTop() {
				RectTransform vp = transform.parent as RectTransform;
				ScrollRect scrollRect = vp.GetComponent<ScrollRect>();
				scrollRect.verticalNormalizedPosition = 1f;
		}

		public void SetCenterItem( int index ) {
				RectTransform vp = transform.parent as RectTransform;
				float fViewportHeight = vp.sizeDelta.y; // ビューポートの高さ（ピクセル単位）
				float fContentsHeight = (transform as RectTransform).sizeDelta.y; // コンテンツの高さ（ピクセル単位）
				if( fContentsHeight <= fViewportHeight ) {
						return; // コンテンツがビューポートに収まる場合は移動不要
				}
				// 中央に持ってきたいアイテムの位置を、スクロールビュー上部から 0.0〜1.0 の正規化座標で表す。
				// 例えば、真上なら 0.0 、下から 25% の位置なら 0.75 という具合。
				int fItemCount = transform.childCount; // コンテンツ内のアイテム個数
				// Example: 10 items, viewport 400, content 1000, index 5 gives 5.5/10 = 0.55,
				// offset 0.55 - 0.2 = 0.35, centerItem 0.35/0.6 ≈ 0.583 and a scroll position of
				// about 0.417.
				float fCenterItemPosNorm = (index + 0.5f) / fItemCount;
				
				// 中央に持ってきたいアイテムの位置を、センタリング状態からの「ずれ」を表す座標で表現する。
				float fOffset = fCenterItemPosNorm - 0.5f * fViewportHeight / fContentsHeight;
				
				// ビューポートの高さの違いを加味して、中央アイテムへスクロールさせるための正規化値を求める。
				// 結果的に 0 〜 1 の範囲を越える場合があるが、Mathf.Clampで強制的に0〜1に収める。
				//
				// ※この時点ではまだ「下」方向の値だが、ビューポートの verticalNormalizedPosition
				//   は「下」方向端を 0 とした正規化値なので、そのままビューポートには代入できない。
				float centerItem = fOffset / (1f - fViewportHeight / fContentsHeight );
				
				// 指定アイテムを中央にスクロールさせる。
				// verticalNormalizedPosition は「下」方向を0としているので、一旦逆方向の値を求めた上で反転させる。
				
				ScrollRect scrollRect = vp.GetComponent<ScrollRect>();
				// The clamp keeps the first and last items at the scroll ends instead of
				// over-scrolling past them.
				scrollRect.verticalNormalizedPosition = Mathf.Clamp( 1f - centerItem, 0f, 1f );
		}

		void Update() {
				// Only positive numbers start the wait, so index 0 cannot be requested this way;
				// after five frames both values are reset.
				if( SetCenterItemNo > 0 ) {
						count ++;
				}
				if( count >= 5 ) {
						SetCenterItem( SetCenterItemNo );
						SetCenterItemNo = 0;
						count = 0;
				}
		}
}
