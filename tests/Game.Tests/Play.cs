using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

// The engine and the server stand-in are static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests;

/// <summary>
/// Runs the game as the start does: the server stand-in in this process on a free port, reached
/// through the same proxy setting, and scenes from the player's scene table.
/// </summary>
public static class Play
{
	static Play()
	{
		var listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		var port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		GameServer.Server.Start(port);
		Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + port);
		EngineHost.SceneTable = SceneTable.Build;
	}

	/// <summary>A new device: nothing stored, nothing loaded, then the scene.</summary>
	public static void Begin(string scene)
	{
		EngineHost.Reset();
		EngineHost.LoadScene(scene);
	}

	/// <summary>Steps frames until done holds, or fails after the given seconds of real time.</summary>
	public static void Until(Func<bool> done, double seconds = 20)
	{
		var end = DateTime.Now.AddSeconds(seconds);
		while (!done())
		{
			Assert.True(DateTime.Now < end, "timed out on " + Application.loadedLevelName + ":\n" + string.Join("\n", EngineHost.ShownTexts()));
			EngineHost.Step();
			Thread.Sleep(1);
		}
	}

	/// <summary>Steps frames until the scene is loaded.</summary>
	public static void UntilScene(string scene)
	{
		Until(() => Application.loadedLevelName == scene);
	}

	/// <summary>The text shown at the object path, or null.</summary>
	public static string Shown(string path)
	{
		var line = EngineHost.ShownTexts().FirstOrDefault(l => l.StartsWith(path + ": "));
		return line?.Substring(path.Length + 2);
	}

	/// <summary>What a button wired to the object's method does.</summary>
	public static void Send(string target, string method, object argument = null)
	{
		var obj = EngineHost.FindActive(target);
		Assert.True(obj != null, "no active " + target);
		if (argument == null) obj.SendMessage(method);
		else obj.SendMessage(method, argument);
	}

	/// <summary>A new user registered from Top, ending on the home page.</summary>
	public static void Register(string name)
	{
		Begin("Top");
		Send("TopManager", "StartButton");
		UntilScene("Resistration");
		Send("username", "set_text", name);
		Send("ResistrationManager", "ResistrationButton");
		UntilScene("Mypage");
	}
}
