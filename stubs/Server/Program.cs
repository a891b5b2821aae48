// Stand-in for the game's web servers: the command line start (`Server [PORT]`, default 8642).
using System;
using System.Threading;

namespace Server
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			int port = 8642;
			if (args.Length > 0 && !int.TryParse(args[0], out port))
			{
				Console.Error.WriteLine("usage: Server [PORT]");
				return 2;
			}
			GameServer server = new GameServer(port);
			server.Start();
			Console.WriteLine("listening on " + server.Url);
			ManualResetEvent stop = new ManualResetEvent(false);
			Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
			stop.WaitOne();
			server.Stop();
			return 0;
		}
	}
}
