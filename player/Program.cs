// The start: plays the Unity engine player's part for the game's scripts. It loads the first scene,
// runs frames at 60 per second, and reads one command a line from standard input:
//   Object.Method [argument]   what a button wired in the scene would do (SendMessage)
//   Object.onClick             a click on the object's Button, for buttons wired in code (AddListener)
//   scene Name                 what a SceneChange button does (Application.LoadLevel)
//   tap x y / drag x1 y1 x2 y2 a touch at screen points
//   screen                     every active Text with its object path
//   quit
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using UnityEngine;

static class Program
{
	static void Main()
	{
		EngineHost.SceneTable = scene =>
		{
			Console.WriteLine("scene " + scene);
			SceneTable.Build(scene);
		};
		var commands = new ConcurrentQueue<string>();
		new Thread(() =>
		{
			string line;
			while ((line = Console.ReadLine()) != null) commands.Enqueue(line);
			commands.Enqueue("quit");
		}) { IsBackground = true }.Start();

		EngineHost.LoadScene("Splash");
		var clock = Stopwatch.StartNew();
		long frame = 0;
		while (true)
		{
			while (commands.TryDequeue(out var command))
			{
				if (command.Trim() == "quit") return;
				try { Run(command.Trim()); }
				catch (Exception e) { Console.WriteLine("! " + e.Message); }
			}
			Frame();
			var wait = ++frame * 1000 / 60 - clock.ElapsedMilliseconds;
			if (wait > 0) Thread.Sleep((int)wait);
		}
	}

	static void Frame()
	{
		EngineHost.Step();
		Console.Out.Flush();
	}

	static void Run(string command)
	{
		var words = command.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0) return;
		var rest = words.Length > 1 ? words[1] : null;
		float[] numbers() => rest.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(w => float.Parse(w, CultureInfo.InvariantCulture)).ToArray();
		switch (words[0])
		{
			case "scene":
				Application.LoadLevel(rest);
				return;
			case "screen":
				foreach (var line in EngineHost.ShownTexts()) Console.WriteLine(line);
				return;
			case "tap":
				var p = numbers();
				Touch(new Vector3(p[0], p[1], 0), new Vector3(p[0], p[1], 0));
				return;
			case "drag":
				var d = numbers();
				Touch(new Vector3(d[0], d[1], 0), new Vector3(d[2], d[3], 0));
				return;
		}
		var dot = words[0].LastIndexOf('.');
		if (dot <= 0) throw new Exception("unknown command: " + command);
		var target = EngineHost.FindActive(words[0].Substring(0, dot));
		var name = words[0].Substring(dot + 1);
		if (target == null) throw new Exception("no active object " + words[0].Substring(0, dot));
		if (rest == null && name == "onClick")
		{
			target.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
			return;
		}
		if (rest == null)
		{
			target.SendMessage(name);
			return;
		}
		var method = target.GetComponents<MonoBehaviour>()
			.SelectMany(c => c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
			.FirstOrDefault(m => m.Name == name && m.GetParameters().Length == 1);
		if (method == null) throw new Exception("no method " + name + "(argument) on " + target.name);
		var type = method.GetParameters()[0].ParameterType;
		object value = type.IsEnum ? Enum.Parse(type, rest) : Convert.ChangeType(rest, type, CultureInfo.InvariantCulture);
		target.SendMessage(name, value);
	}

	// A press at from, a move to to over ten frames, and a release.
	static void Touch(Vector3 from, Vector3 to)
	{
		EngineHost.SetMouse(from, true);
		Frame();
		for (var i = 1; i <= 10; i++)
		{
			EngineHost.SetMouse(Vector3.Lerp(from, to, i / 10f), true);
			Frame();
		}
		EngineHost.SetMouse(to, false);
		Frame();
	}
}
