// Stand-in for the Unity engine: WWW, PlayerPrefs, Time, Input, Screen, Application, Resources and Debug.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine {

	// A real HTTP request over one shared HttpClient, which honours http_proxy.
	public class WWW {
		static HttpClient client;
		byte[] data;
		string failure;
		volatile bool finished;

		public WWW(string url) : this(url, new HttpRequestMessage(HttpMethod.Get, url)) { }
		public WWW(string url, WWWForm form) : this(url, new HttpRequestMessage(HttpMethod.Post, url) { Content = new FormUrlEncodedContent(form.fields) }) { }
		WWW(string url, HttpRequestMessage request) {
			if (client == null) client = new HttpClient();
			Task.Run(async () => {
				try {
					HttpResponseMessage r = await client.SendAsync(request);
					data = await r.Content.ReadAsByteArrayAsync();
					if (!r.IsSuccessStatusCode) failure = (int)r.StatusCode + " " + r.ReasonPhrase;
				}
				catch (Exception e) { failure = e.Message; }
				finished = true;
			});
		}
		public bool isDone { get { return finished; } }
		public string error { get { return finished ? failure : null; } }
		public string text { get { return finished && data != null ? Encoding.UTF8.GetString(data).TrimStart('\uFEFF') : ""; } }
	}

	public class WWWForm {
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
	}

	// Kept in memory for the run.
	public static class PlayerPrefs {
		internal static readonly Dictionary<string, object> values = new Dictionary<string, object>();
		static T Get<T>(string key, T defaultValue) { object v; return values.TryGetValue(key, out v) && v is T ? (T)v : defaultValue; }
		public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
		public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }
		public static void SetInt(string key, int value) { values[key] = value; }
		public static void SetString(string key, string value) { values[key] = value; }
	}

	// A fixed frame of 1/60 s, scaled by timeScale.
	public static class Time {
		internal static double now;
		internal static int frames;
		public static float timeScale = 1;
		public static float deltaTime { get { return timeScale / 60f; } }
		internal static void Advance() { frames++; now += deltaTime; }
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended }
	public enum KeyCode { None = 0, Escape = 27 }

	public struct Touch {
		public Vector2 position;
		public TouchPhase phase;
	}

	// One mouse, which is also the one touch; EngineHost.SetMouse sets it for the next frames.
	public static class Input {
		internal static Vector3 nextPosition;
		internal static bool nextDown;
		static Vector3 position, lastPosition;
		static bool down, wasDown;
		internal static void Advance() { wasDown = down; lastPosition = position; down = nextDown; position = nextPosition; }
		internal static void Reset() { nextDown = down = wasDown = false; nextPosition = position = lastPosition = Vector3.zero; }

		public static Vector3 mousePosition { get { return position; } }
		public static bool GetMouseButton(int button) { return button == 0 && down; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && down && !wasDown; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && !down && wasDown; }
		public static int touchCount { get { return down || wasDown ? 1 : 0; } }
		public static Touch GetTouch(int index) {
			if (index >= touchCount) throw new ArgumentException("Index out of bounds.");
			TouchPhase phase = !down ? TouchPhase.Ended : !wasDown ? TouchPhase.Began : position != lastPosition ? TouchPhase.Moved : TouchPhase.Stationary;
			return new Touch { position = position, phase = phase };
		}
		// The default input settings: mouse movement times a sensitivity of 0.1 while the button is held.
		public static float GetAxis(string axisName) {
			if (!down || !wasDown) return 0;
			return axisName == "Mouse X" ? (position.x - lastPosition.x) * 0.1f : axisName == "Mouse Y" ? (position.y - lastPosition.y) * 0.1f : 0;
		}
		/// <summary>
		/// Keys always read as not held here, whereas Unity reads the keyboard.
		/// </summary>
		public static bool GetKey(KeyCode key) { return false; }
		public static bool GetKeyDown(KeyCode key) { return false; }
	}

	public static class Screen {
		/// <summary>
		/// The screen size is fixed here, where Unity reports the real display.
		/// </summary>
		public static int width { get { return 640; } }
		public static int height { get { return 1136; } }
		public static bool fullScreen { get; set; }
	}

	public enum RuntimePlatform { Android = 11 }

	public static class Application {
		public static string loadedLevelName { get; internal set; }
		/// <summary>
		/// Always Android here, whatever the host is.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		/// <summary>
		/// The system temp directory is returned, where Unity gives a per-application data folder.
		/// </summary>
		public static string persistentDataPath { get { return System.IO.Path.GetTempPath().TrimEnd('/'); } }
		public static void LoadLevel(string name) { Loop.loads.Add(new KeyValuePair<string, bool>(name, false)); }
		public static void LoadLevelAdditive(string name) { Loop.loads.Add(new KeyValuePair<string, bool>(name, true)); }
		/// <summary>
		/// These three only log here; Unity opens the URL, writes the screenshot and quits the
		/// player.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
		public static void CaptureScreenshot(string filename) { Debug.Log("CaptureScreenshot: " + filename); }
		public static void Quit() { Debug.Log("Quit"); }
	}

	public class TextAsset : Object {
		public string text { get; internal set; } = "";
	}

	// Blank placeholders named after the path, the same object on every call.
	public static class Resources {
		static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
		public static Object Load(string path) { return Load(path, typeof(GameObject)); }
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
		public static Object Load(string path, Type type) {
			if (type == typeof(Object)) type = typeof(GameObject);
			string key = type.FullName + ":" + path, name = path.Split('/').Last();
			Object o;
			// A path that holds no asset still yields a placeholder here, where Unity returns
			// null.
			if (!loaded.TryGetValue(key, out o) || o.destroyed) {
				if (type == typeof(GameObject)) o = new GameObject(name) { placeholder = true, asset = true };
				else o = Placeholders.Asset(type, name);
				loaded[key] = o;
			}
			return o;
		}
		/// <summary>
		/// Does nothing here, whereas Unity frees assets that are no longer referenced.
		/// </summary>
		public static void UnloadUnusedAssets() { }
	}

	public static class Debug {
		public static void Log(object message) { Console.WriteLine(message); }
		/// <summary>
		/// Errors go to standard output like plain logs here, and are not marked as errors as they
		/// are in Unity's console.
		/// </summary>
		public static void LogError(object message) { Console.WriteLine(message); }
		public static void LogException(Exception exception) { Console.Error.WriteLine(exception); }
	}
}
