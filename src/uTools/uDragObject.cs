/*
 * Makes a UI element draggable. Each drag event tweens target from its local position by the
 * pointer delta over 0.02 seconds; if target is unset, this object's own RectTransform is used.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace uTools
{
	[AddComponentMenu("uTools/Internal/Drag Object(uTools)")]
	public class uDragObject : MonoBehaviour, IDragHandler
	{
		public RectTransform target;

		RectTransform cacheTarget
		{
			get 
			{
				// Fills target on first access, so an unassigned field falls back to this object's
				// RectTransform from then on.
				if(target == null) target = GetComponent<RectTransform>();
				return target;
			}
		}
		// Use this for initialization
		void Start () {
	
		}
	
		// Update is called once per frame
		void Update () {
	
		}

		#region IDragHandler implementation

		public void OnDrag (PointerEventData eventData)
		{
			Vector3 p0 = cacheTarget.localPosition;
			// The delta is in screen pixels and is added to the local position unchanged, so the
			// element follows the pointer exactly only when its parent's scale is 1.
			Vector3 p1 = p0 + new Vector3(eventData.delta.x, eventData.delta.y, 0);

			uTweenPosition.Begin(cacheTarget.gameObject, p0, p1, 0.02f, 0);
		}

		#endregion
	}
}
