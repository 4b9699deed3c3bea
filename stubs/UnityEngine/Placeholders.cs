// Stand-in for the Unity engine: what its loader gives serialized fields, and Instantiate's deep copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	internal static class Serialized {
		internal static bool Engine(Type t) { return t.Assembly == typeof(Object).Assembly; }

		// Unity serializes public or [SerializeField] instance fields that are not [NonSerialized].
		internal static bool Is(FieldInfo f) {
			return !f.IsStatic && !f.IsInitOnly && !f.IsLiteral && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false));
		}
		internal static bool Plain(Type t) {
			return t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t)
				&& !typeof(Object).IsAssignableFrom(t) && !t.FullName.StartsWith("System.");
		}
		// The fields a copy carries: the game's serialized ones, and every field of the engine's own components.
		internal static IEnumerable<FieldInfo> Fields(Type type) {
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Transform) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (Engine(t) ? !f.IsInitOnly : Is(f)) yield return f;
		}
	}

	// An empty scene's values for null serialized fields; a type met again on the way gets the object already made.
	internal static class Placeholders {
		static readonly List<object> chain = new List<object>();

		// A copy of an object the scene made keeps its empty references; strings and arrays are never null in Unity.
		static bool references;
		internal static void Fill(MonoBehaviour b) {
			references = !b.copied;
			if (!Serialized.Engine(b.GetType())) Fill((object)b);
		}
		static void Fill(object o) {
			chain.Add(o);
			try {
				foreach (FieldInfo f in Serialized.Fields(o.GetType()))
					if (f.GetValue(o) == null) {
						object v = Blank(f.FieldType, f.Name);
						if (v != null) f.SetValue(o, v);
					}
			}
			finally { chain.RemoveAt(chain.Count - 1); }
		}
		static object Blank(Type t, string name) {
			if (t == typeof(string)) return "";
			if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(t);
			if (!references && typeof(Object).IsAssignableFrom(t)) return null;
			// Unity leaves a missing object reference null; here, a fresh object's empty
			// references get placeholder objects, or the object already being filled when its type
			// fits.
			object met = chain.FirstOrDefault(t.IsInstanceOfType);
			if (met != null) return met;
			if (t == typeof(GameObject)) return GameObject.Placeholder(name, null);
			if (typeof(Component).IsAssignableFrom(t)) return t.IsAbstract ? null : GameObject.Placeholder(name, null).GetComponent(t);
			if (typeof(Object).IsAssignableFrom(t)) return t.IsAbstract ? null : Asset(t, name);
			if (!Serialized.Plain(t) || chain.Any(x => x.GetType() == t)) return null;
			object o = Activator.CreateInstance(t, true);
			Fill(o);
			return o;
		}
		internal static Object Asset(Type t, string name) {
			Object a = (Object)Activator.CreateInstance(t, true);
			a.name = name;
			return a;
		}
	}

	internal static class Copier {
		internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation) {
			GameObject source = original is Component ? ((Component)original).gameObject : original as GameObject;
			if (source == null) {
				Object a = original.ShallowCopy();
				a.name = original.name + "(Clone)";
				return a;
			}
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject copy = Tree(source, null, map);
			copy.name = source.name + "(Clone)";
			foreach (KeyValuePair<object, object> p in map.ToList())
				if (p.Key is Component) CopyFields(p.Key, p.Value, map);
			if (position.HasValue) copy.transform.position = position.Value;
			if (rotation.HasValue) copy.transform.rotation = rotation.Value;
			if (copy.activeSelf) Loop.ActiveChanged(copy, true);
			return (Object)map[original];
		}

		static GameObject Tree(GameObject s, Transform parent, Dictionary<object, object> map) {
			GameObject g = new GameObject(s.name) { activeSelfFlag = s.activeSelfFlag, placeholder = s.placeholder, tag = s.tag, layer = s.layer };
			if (parent != null) {
				g.transform.parentTransform = parent;
				parent.children.Add(g.transform);
			}
			map[s] = g;
			map[s.transform] = g.transform;
			g.transform.localPosition = s.transform.localPosition;
			g.transform.localRotation = s.transform.localRotation;
			g.transform.localScale = s.transform.localScale;
			foreach (Component c in s.components.Where(c => !(c is Transform))) {
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.gameObject = g;
				if (n is Behaviour) ((Behaviour)n).enabledFlag = ((Behaviour)c).enabledFlag;
				// A copy of an object the scene made keeps its original's values, empty references included.
				if (n is MonoBehaviour) ((MonoBehaviour)n).copied = !s.placeholder;
				g.components.Add(n);
				map[c] = n;
			}
			foreach (Transform child in s.transform.children) Tree(child.gameObject, g.transform, map);
			return g;
		}

		static void CopyFields(object from, object to, Dictionary<object, object> map) {
			foreach (FieldInfo f in Serialized.Fields(from.GetType())) {
				bool keep = false;
				object v = Copy(f.GetValue(from), map, ref keep);
				if (!keep) f.SetValue(to, v);
			}
		}

		// A value as Unity's serializer copies it; what it does not serialize keeps the copy's own initial value.
		static object Copy(object v, Dictionary<object, object> map, ref bool keep) {
			object mapped;
			if (v == null || v is string || v.GetType().IsValueType) return v;
			if (v is Object) return map.TryGetValue(v, out mapped) ? mapped : v;
			if (v is Array) {
				Array a = (Array)v, r = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) r.SetValue(Copy(a.GetValue(i), map, ref keep), i);
				keep = false;
				return r;
			}
			Type t = v.GetType();
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) {
				IList l = (IList)Activator.CreateInstance(t);
				foreach (object e in (IList)v) l.Add(Copy(e, map, ref keep));
				keep = false;
				return l;
			}
			if (!Serialized.Plain(t)) { keep = true; return null; }
			object o = Activator.CreateInstance(t, true);
			CopyFields(v, o, map);
			return o;
		}
	}
}
