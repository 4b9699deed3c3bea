// Stand-in for the uTools plug-in's colour tween. Callers only switch it on and off and read its
// start colour, and no frame is drawn here, so it holds that colour and nothing more.
using UnityEngine;

namespace uTools
{
	public class uTweenColor : MonoBehaviour
	{
		public Color from = Color.white;
	}
}
