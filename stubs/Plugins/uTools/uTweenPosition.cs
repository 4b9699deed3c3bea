// Stand-in for the uTools plug-in's position tween. Its only caller, uDragObject.OnDrag, is never
// sent here, so Begin does nothing.
using UnityEngine;

namespace uTools
{
	public class uTweenPosition : MonoBehaviour
	{
		public static void Begin(GameObject go, Vector3 from, Vector3 to, float duration, float delay)
		{
		}
	}
}
