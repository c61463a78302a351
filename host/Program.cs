// Starts the game: loads StartScene, then carries out the commands read from standard input, one a
// line, until quit or the end of the input.
using System;

static class Program
{
	static void Main()
	{
		Game game = new Game();
		Console.Write(game.Launch());
		string line;
		while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
		{
			try
			{
				Console.Write(game.Run(line));
			}
			catch (Exception e)
			{
				Console.WriteLine("error: " + e.Message);
			}
		}
	}
}
