// The start of the game: builds Splash, then runs frames (about 60 a second) and, between two
// frames, the commands read from standard input. The end of the input quits as `quit` does.
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine;

public static class Program
{
	public static void Main()
	{
		BlockingCollection<string> lines = new BlockingCollection<string>();
		Thread reader = new Thread(() =>
		{
			string line;
			while ((line = System.Console.In.ReadLine()) != null) lines.Add(line);
			lines.Add("quit");
		}) { IsBackground = true };
		Commands.Start();
		reader.Start();
		while (!Commands.Quit)
		{
			if (Engine.QuitRequested) Commands.QuitGame();
			else if (lines.TryTake(out string line)) Commands.Run(line);
			else Commands.Frame();
		}
		System.Console.Out.Flush();
	}
}
