// Stand-in for the Unity engine: Object, GameObject, Component and Behaviour (hierarchy, components, messages).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public class Object {
		string objectName = "";
		internal bool destroyed;

		public virtual string name { get { return objectName; } set { objectName = value; } }

		static bool Dead(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
		public static bool operator ==(Object a, Object b) { return Dead(a) ? Dead(b) : !Dead(b) && ReferenceEquals(a, b); }
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !Dead(o); }
		public override bool Equals(object o) { return o is Object x ? this == x : o == null && destroyed; }
		public override int GetHashCode() { return base.GetHashCode(); }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }
		internal Object ShallowCopy() { return (Object)MemberwiseClone(); }

		public static void Destroy(Object o) { Destroy(o, 0f); }
		public static void Destroy(Object o, float t) { if (!Dead(o)) Loop.destroys.Add(new KeyValuePair<Object, double>(o, Time.now + t)); }

		public static void DontDestroyOnLoad(Object o) {
			GameObject g = o is Component ? ((Component)o).gameObject : o as GameObject;
			// Here a child marks its whole root as kept, whereas Unity applies DontDestroyOnLoad
			// only to root objects and warns otherwise.
			if (g != null) g.transform.root.gameObject.kept = true;
		}

		public static T Instantiate<T>(T original) where T : Object { return (T)Copier.Instantiate(original, null, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Copier.Instantiate(original, position, rotation); }

		public static Object FindObjectOfType(Type t) {
			return Loop.SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components).FirstOrDefault(t.IsInstanceOfType);
		}
	}

	public sealed class GameObject : Object {
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfFlag = true, placeholder, asset, kept;
		public string tag = "Untagged";
		public int layer;
		public Transform transform { get; private set; }

		public GameObject(string name) {
			this.name = name;
			// Every object gets a RectTransform here, where a new GameObject in Unity gets a plain
			// Transform.
			transform = new RectTransform();
			transform.gameObject = this;
			components.Add(transform);
			Loop.objects.Add(this);
		}

		internal static GameObject Placeholder(string name, Transform parent) {
			GameObject g = new GameObject(name) { placeholder = true };
			if (parent != null) g.transform.SetParent(parent, false);
			return g;
		}

		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return activeSelfFlag; } }
		public bool activeInHierarchy { get { return activeSelfFlag && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
		internal bool InScene { get { return !transform.root.gameObject.asset && !destroyed; } }

		public void SetActive(bool value) {
			if (value == activeSelfFlag) return;
			bool was = activeInHierarchy;
			activeSelfFlag = value;
			if (was != activeInHierarchy) Loop.ActiveChanged(this, !was);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type t) {
			if (typeof(Transform).IsAssignableFrom(t)) return transform;
			foreach (RequireComponent r in t.GetCustomAttributes(typeof(RequireComponent), true))
				if (Own(r.m_Type0) == null) AddComponent(r.m_Type0);
			Component c = (Component)Activator.CreateInstance(t, true);
			c.gameObject = this;
			components.Add(c);
			if (c is MonoBehaviour && activeInHierarchy && InScene) Loop.Wake((MonoBehaviour)c);
			return c;
		}

		Component Own(Type t) { return components.FirstOrDefault(t.IsInstanceOfType); }

		// A placeholder (or a copy of one) stands for an object whose scene data is missing: it gets what is asked of it.
		public Component GetComponent(Type t) {
			Component c = Own(t);
			// Unity returns null here when no such component is attached.
			if (c == null && placeholder && !t.IsAbstract && typeof(Component).IsAssignableFrom(t)) c = AddComponent(t);
			return c;
		}
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }

		public void SendMessage(string methodName) { Message(methodName, null, false, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { Message(methodName, value, true, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { Message(methodName, value, true, options); }
		void Message(string methodName, object value, bool hasValue, SendMessageOptions options) {
			if (!activeInHierarchy) return;
			bool received = false;
			foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToList())
				received |= Loop.Call(b, methodName, value, hasValue);
			if (!received && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		// Finds by name or path among the scene's objects, active ones first; a missing one becomes a blank placeholder.
		public static GameObject Find(string path) {
			string[] parts = path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
			// Inactive matches are found too, after active ones, whereas Unity's Find returns only
			// active objects and gives null when nothing matches.
			GameObject found = Loop.SceneObjects().Where(g => g.transform.Matches(parts)).OrderBy(g => g.activeInHierarchy ? 0 : 1).FirstOrDefault();
			if (found != null) return found;
			Transform parent = parts.Length > 1 ? Find(string.Join("/", parts, 0, parts.Length - 1)).transform : null;
			return Placeholder(parts[parts.Length - 1], parent);
		}
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

		public Component GetComponent(Type t) { return gameObject.GetComponent(t); }
		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		public void SendMessage(string methodName, object value) { gameObject.SendMessage(methodName, value); }
	}

	public class Behaviour : Component {
		internal bool enabledFlag = true;
		public bool enabled {
			get { return enabledFlag; }
			set {
				if (value == enabledFlag) return;
				enabledFlag = value;
				MonoBehaviour b = this as MonoBehaviour;
				if (b != null && b.awoken && gameObject.activeInHierarchy) Loop.Send(b, value ? "OnEnable" : "OnDisable");
			}
		}
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute {
		public Type m_Type0;
		public RequireComponent(Type t) { m_Type0 = t; }
	}
}
