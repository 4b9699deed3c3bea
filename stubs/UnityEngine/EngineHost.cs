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

		public static GameObject FindActive(string name) {
			string[] path = name.Split('/');
			return Loop.SceneObjects().FirstOrDefault(g => g.activeInHierarchy && g.transform.Matches(path));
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
		}
	}
}
