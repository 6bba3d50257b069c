// The player: starts the game, then reads commands, one a line, from standard input.
using System;
using System.IO;

namespace Player
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			string data = System.Environment.GetEnvironmentVariable("GAME_DATA_PATH");
			if (string.IsNullOrEmpty(data))
			{
				data = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "cooking-game");
			}
			Host.Start(data);
			string line;
			while ((line = Console.In.ReadLine()) != null)
			{
				if (!Host.Execute(line, Console.Out))
				{
					break;
				}
			}
			Host.Quit();
			return 0;
		}
	}
}
