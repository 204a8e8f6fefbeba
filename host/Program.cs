// Starts the game and runs the typed commands, one a line, until the input ends or the game quits.
using System;

public static class Program
{
	public static void Main(string[] args)
	{
		GameHost host = new GameHost(args);
		string line;
		while (!host.quit && (line = Console.ReadLine()) != null)
		{
			Console.WriteLine("> " + line);
			try { host.Run(line); }
			catch (Exception e) { Console.WriteLine(e.Message); }
		}
	}
}
