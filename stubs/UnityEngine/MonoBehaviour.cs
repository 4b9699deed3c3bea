// Stand-in for the Unity engine: MonoBehaviour, coroutines, Invoke and the frame loop that drives them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction {
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class Coroutine : YieldInstruction {
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal Func<bool> ready;
		internal Coroutine waiter;
		internal bool done;
	}

	public class MonoBehaviour : Behaviour {
		internal bool awoken, started, copied;

		public Coroutine StartCoroutine(IEnumerator routine) { return Loop.StartRoutine(this, routine); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value) {
			MethodInfo m = Loop.Method(GetType(), methodName, 1) ?? Loop.Method(GetType(), methodName, 0);
			if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			IEnumerator e = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
			return Loop.StartRoutine(this, e);
		}

		public void Invoke(string methodName, float time) { Loop.AddInvoke(this, methodName, time, -1); }
		public void InvokeRepeating(string methodName, float time, float repeatRate) { Loop.AddInvoke(this, methodName, time, repeatRate); }
	}

	// The engine's frame loop: messages, coroutines, Invoke, destroys and scene loads.
	internal static class Loop {
		internal class Pending { public MonoBehaviour owner; public string methodName; public double at; public float rate; }

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Coroutine> routines = new List<Coroutine>();
		internal static readonly List<Pending> invokes = new List<Pending>();
		internal static readonly List<KeyValuePair<Object, double>> destroys = new List<KeyValuePair<Object, double>>();
		internal static readonly List<KeyValuePair<string, bool>> loads = new List<KeyValuePair<string, bool>>();
		internal static readonly List<Action> nextFrame = new List<Action>();
		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();

		internal static IEnumerable<GameObject> SceneObjects() { return objects.Where(g => g.InScene).ToList(); }
		static List<MonoBehaviour> Behaviours() {
			return SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
		}
		static bool Live(MonoBehaviour b) { return !b.destroyed && b.gameObject.activeInHierarchy; }

		// Methods are found by name whatever their access, as Unity's messages are.
		internal static MethodInfo Method(Type type, string name, int argc) {
			string key = type.FullName + ":" + name + ":" + argc;
			MethodInfo m;
			if (methods.TryGetValue(key, out m)) return m;
			// The engine's own components (Text, ...) take messages to their public members only.
			for (Type t = type; m == null && t != typeof(MonoBehaviour); t = t.BaseType)
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly | (t.Assembly == typeof(Loop).Assembly ? 0 : BindingFlags.NonPublic))
					.FirstOrDefault(x => x.Name == name && x.GetParameters().Length == argc && !x.IsGenericMethodDefinition);
			return methods[key] = m;
		}

		// Calls the named method (with the argument when it takes one); an exception is logged. False when there is none.
		internal static bool Call(MonoBehaviour b, string name, object arg, bool hasArg) {
			MethodInfo m = hasArg ? Method(b.GetType(), name, 1) : null;
			object[] args = m != null ? new[] { arg } : null;
			if (m == null && (m = Method(b.GetType(), name, 0)) == null) return false;
			try {
				IEnumerator e = m.Invoke(b, args) as IEnumerator;
				if (e != null) b.StartCoroutine(e);
			}
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
			catch (ArgumentException e) { Debug.LogException(e); }
			return true;
		}
		internal static void Send(MonoBehaviour b, string message) { Call(b, message, null, false); }

		internal static void Wake(MonoBehaviour b) {
			b.awoken = true;
			Placeholders.Fill(b);
			Send(b, "Awake");
			if (b.enabledFlag && Live(b)) Send(b, "OnEnable");
		}

		internal static void ActiveChanged(GameObject g, bool active) {
			if (!g.InScene) return;
			foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().ToList()) {
				if (active && !b.awoken) Wake(b);
				else if (b.awoken && b.enabledFlag) Send(b, active ? "OnEnable" : "OnDisable");
			}
			if (!active) StopRoutines(c => c.owner.gameObject == g);
			foreach (Transform t in g.transform.children.ToList()) if (t.gameObject.activeSelfFlag) ActiveChanged(t.gameObject, active);
		}

		internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine) {
			if (!owner.gameObject.activeInHierarchy) {
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine { owner = owner, routine = routine };
			routines.Add(c);
			Resume(c);
			return c;
		}
		static void Resume(Coroutine c) {
			bool more;
			try { more = c.routine.MoveNext(); }
			catch (Exception e) { Debug.LogException(e); more = false; }
			if (!more) {
				c.done = true;
				if (c.waiter != null && !c.waiter.done) Resume(c.waiter);
				return;
			}
			object y = c.routine.Current;
			int frame = Time.frames;
			if (y is WaitForSeconds) {
				double until = Time.now + ((WaitForSeconds)y).seconds - 1e-6;
				c.ready = () => Time.frames > frame && Time.now >= until;
			}
			else if (y is WWW) c.ready = () => ((WWW)y).isDone;
			else if (y is Coroutine || y is IEnumerator) {
				Coroutine inner = y as Coroutine ?? StartRoutine(c.owner, (IEnumerator)y);
				if (inner != null) inner.waiter = c;
				c.ready = () => inner == null || inner.done;
			}
			else c.ready = () => Time.frames > frame;
		}
		internal static void StopRoutines(Predicate<Coroutine> which) {
			foreach (Coroutine c in routines.Where(c => which(c))) c.done = true;
		}

		internal static void AddInvoke(MonoBehaviour b, string name, float time, float rate) {
			invokes.Add(new Pending { owner = b, methodName = name, at = Time.now + time - 1e-6, rate = rate });
		}

		internal static void Step() {
			Time.Advance();
			Input.Advance();
			List<Action> posted = nextFrame.ToList();
			nextFrame.Clear();
			foreach (Action a in posted) Guard(a);
			foreach (MonoBehaviour b in Behaviours())
				if (!b.started && b.awoken && b.enabledFlag && Live(b)) { b.started = true; Send(b, "Start"); }
			// Only Start, Update and LateUpdate are sent by this frame loop; Unity also sends
			// FixedUpdate, OnGUI and other per-frame messages.
			Each("Update");
			foreach (Coroutine c in routines.ToList()) {
				if (c.done) continue;
				if (c.owner.destroyed) c.done = true;
				else if (c.ready()) Resume(c);
			}
			routines.RemoveAll(c => c.done);
			foreach (Pending i in invokes.ToList()) {
				if (i.owner.destroyed) { invokes.Remove(i); continue; }
				if (Time.now < i.at) continue;
				if (i.rate >= 0) i.at += Math.Max(i.rate, 1e-3); else invokes.Remove(i);
				if (!Call(i.owner, i.methodName, null, false)) Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.methodName + " couldn't be called.");
			}
			Each("LateUpdate");
			foreach (KeyValuePair<Object, double> d in destroys.Where(d => d.Value <= Time.now + 1e-6).ToList()) {
				destroys.Remove(d);
				Kill(d.Key);
			}
			while (loads.Count > 0) {
				KeyValuePair<string, bool> l = loads[0];
				loads.RemoveAt(0);
				Load(l.Key, l.Value);
			}
		}
		static void Each(string message) {
			foreach (MonoBehaviour b in Behaviours()) if (b.started && b.enabledFlag && Live(b)) Send(b, message);
		}
		internal static void Guard(Action a) {
			try { a(); } catch (Exception e) { Debug.LogException(e); }
		}

		internal static void Load(string name, bool additive) {
			if (!additive) {
				foreach (GameObject g in SceneObjects().Where(g => g.transform.parent == null && !g.kept)) Kill(g);
				Application.loadedLevelName = name;
			}
			// Here a scene is built by calling EngineHost.SceneTable with its name; with none set,
			// the load only logs an error, after a non-additive load has already destroyed the old
			// scene's objects.
			if (EngineHost.SceneTable == null) Debug.LogError("Scene '" + name + "' couldn't be loaded");
			else Guard(() => EngineHost.SceneTable(name));
		}

		internal static void Kill(Object o) {
			GameObject g = o as GameObject;
			Component c = o as Component;
			// Destroying a Transform is silently ignored here, whereas Unity logs an error and
			// keeps the component.
			if (o.destroyed || c is Transform) return;
			if (g == null && c == null) { o.destroyed = true; return; }
			List<GameObject> gone = g == null ? new List<GameObject>() : g.transform.SelfAndBelow().Select(t => t.gameObject).ToList();
			List<MonoBehaviour> bs = c != null ? new[] { c }.OfType<MonoBehaviour>().ToList() : gone.SelectMany(x => x.components.OfType<MonoBehaviour>()).ToList();
			foreach (MonoBehaviour b in bs.Where(b => b.awoken && b.enabledFlag && b.gameObject.activeInHierarchy)) Send(b, "OnDisable");
			foreach (MonoBehaviour b in bs.Where(b => b.awoken)) Send(b, "OnDestroy");
			if (c != null) {
				c.destroyed = true;
				c.gameObject.components.Remove(c);
				return;
			}
			if (g.transform.parent != null) g.transform.parent.children.Remove(g.transform);
			foreach (GameObject x in gone) {
				x.destroyed = true;
				foreach (Component k in x.components) k.destroyed = true;
				objects.Remove(x);
			}
		}

		internal static void Reset() {
			// Objects made by OnDisable/OnDestroy on the way go too.
			for (List<GameObject> roots; (roots = SceneObjects().Where(g => g.transform.parent == null).ToList()).Count > 0; )
				foreach (GameObject g in roots) Kill(g);
			objects.Clear();
			routines.Clear(); invokes.Clear(); destroys.Clear(); loads.Clear(); nextFrame.Clear();
		}
	}
}
