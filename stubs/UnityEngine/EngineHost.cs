// Stand-in for the Unity engine: what the engine's player does, for the start (player/) and the tests.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {

	public static class EngineHost {
		public static Action<string> SceneTable;

		public static void LoadScene(string name) { Loop.Load(name, false); }
		public static void Step() { Loop.Step(); }
		public static void SetMouse(Vector3 screenPos, bool down) { Input.nextPosition = screenPos; Input.nextDown = down; }

		// "path#n": the n-th (from 0) of the active objects at that path, e.g. one of a list's copies.
		public static GameObject FindActive(string name) {
			string[] at = name.Split('#');
			string[] path = at[0].Split('/');
			return Loop.SceneObjects().Where(g => g.activeInHierarchy && g.transform.Matches(path)).ElementAtOrDefault(at.Length > 1 ? int.Parse(at[1]) : 0);
		}

		public static List<string> ShownTexts() {
			return Loop.SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<UI.Text>())
				.Where(t => t.enabled).Select(t => t.transform.Path() + ": " + t.text).ToList();
		}

		public static void Reset() {
			Loop.Reset();
			PlayerPrefs.values.Clear();
			Input.Reset();
			Time.timeScale = 1;
			Application.loadedLevelName = null;
			AndroidJavaClass.PayNextPurchase(null);
		}
	}
}
