using System;

/// Starts a game on the stand-in engine and plays the host: one command a line from standard
/// input, until the input ends. `dotnet run --project example -- cyber` (or `ufo`).
public static class Program
{
	public static int Main(string[] args)
	{
		if (args.Length != 1 || (args[0] != "cyber" && args[0] != "ufo")) {
			Console.Error.WriteLine("usage: example cyber|ufo, then commands on standard input:\n" + Game.Help);
			return 2;
		}
		Game game = Game.Start(args[0]);
		string line;
		while ((line = Console.ReadLine()) != null)
			game.Run(line);
		return 0;
	}
}
