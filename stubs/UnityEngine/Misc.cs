// Stand-in for the Unity engine: assets, Animator, audio, particles, gizmos, the device and the attributes the scripts use.
using System;
using System.Collections.Generic;

namespace UnityEngine {

	public class Sprite : Object { }
	public class AudioClip : Object { }

	// No controller and no clips: it records what it is told, and every state name matches.
	public class Animator : Behaviour {
		internal readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
		public void SetTrigger(string name) { parameters[name] = true; }
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(); }
	}

	public struct AnimatorStateInfo {
		/// <summary>
		/// Every name matches in this stub, since no controller is loaded, unlike Unity, which
		/// compares the name with the layer's current state.
		/// </summary>
		public bool IsName(string name) { return true; }
	}

	public class AudioSource : Behaviour {
		public AudioClip clip;
		public float pitch = 1;
		public bool loop, mute;
		public void Play() { }
		public void Stop() { }
		public void PlayOneShot(AudioClip clip) { }
	}

	public class ParticleSystem : Component {
		public float duration = 5;
	}

	public static class Gizmos {
		public static Color color { get; set; }
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawSphere(Vector3 center, float radius) { }
	}

	public enum AndroidActivityIndicatorStyle { DontShow = -1, Large = 0, InversedLarge = 1, Small = 2, InversedSmall = 3 }

	public static class Handheld {
		public static void SetActivityIndicatorStyle(AndroidActivityIndicatorStyle style) { }
		public static void StartActivityIndicator() { }
	}

	public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
	public sealed class ExecuteInEditMode : Attribute { }
	public sealed class MultilineAttribute : Attribute { }
	public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
	public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
}
