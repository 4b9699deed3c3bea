// Stand-in for the uTools plug-in's position tween: Begin moves the object's local position from
// one point to another over the given seconds, after the given delay, by Time.deltaTime.
using UnityEngine;

namespace uTools
{
	public class uTweenPosition : MonoBehaviour
	{
		Vector3 from, to;
		float duration, delay, elapsed;

		public static void Begin(GameObject go, Vector3 from, Vector3 to, float duration, float delay)
		{
			uTweenPosition tween = go.GetComponent<uTweenPosition>();
			if (tween == null) {
				tween = go.AddComponent<uTweenPosition>();
			}
			tween.from = from;
			tween.to = to;
			tween.duration = duration;
			tween.delay = delay;
			tween.elapsed = 0f;
			tween.enabled = true;
		}

		void Update()
		{
			elapsed += Time.deltaTime;
			if (elapsed < delay) {
				return;
			}
			float t = duration > 0f ? (elapsed - delay) / duration : 1f;
			transform.localPosition = t < 1f ? Vector3.Lerp(from, to, t) : to;
			if (t >= 1f) {
				enabled = false;
			}
		}
	}
}
