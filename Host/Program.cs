// The start of the game: builds Splash, then runs frames (about 60 a second) and, between two
// frames, the commands read from standard input. The end of the input quits as `quit` does.
// The game's web requests go to WWW_SERVER (default http://127.0.0.1:8642); when nothing listens
// there, this run serves the servers stand-in there itself until it ends.
using System;
using System.Collections.Concurrent;
using System.Net.Sockets;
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
		Server.GameServer server = StartServer();
		Commands.Start();
		reader.Start();
		while (!Commands.Quit)
		{
			if (Engine.QuitRequested) Commands.QuitGame();
			else if (lines.TryTake(out string line)) Commands.Run(line);
			else Commands.Frame();
		}
		System.Console.Out.Flush();
		server?.Stop();
	}

	static Server.GameServer StartServer()
	{
		if (string.IsNullOrEmpty(WWW.server)) WWW.server = "http://127.0.0.1:8642";
		Uri u = new Uri(WWW.server);
		if (!u.IsLoopback) return null;
		try { using (new TcpClient(u.Host, u.Port)) return null; } catch (SocketException) { }
		try
		{
			Server.GameServer s = new Server.GameServer(u.Port);
			s.Start();
			Console.Error.WriteLine("Servers stand-in listening on " + s.Url);
			return s;
		}
		catch (Exception e) { Console.Error.WriteLine("Servers stand-in not started: " + e.Message); return null; }
	}
}
