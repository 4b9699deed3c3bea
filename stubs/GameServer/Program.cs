// Stand-in for the game's PHP server: the console program that serves it on the port given.
namespace GameServer;

public static class Program
{
	public static void Main(string[] args)
	{
		Server.Start(int.Parse(args[0]), args[1..]);
		Console.WriteLine("game server stand-in on port " + args[0]);
		Thread.Sleep(Timeout.Infinite);
	}
}
