// Stand-in for the game's web servers (game room, island exchange, licence server): plain, in memory, on loopback.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Web;

namespace Server
{
	public class GameServer
	{
		// Game room: players by id (status#name and time of the last poll), chat lines by id (1, 2, ...).
		class Player { public string Name; public DateTime Seen; }
		class Message { public int Id; public string Name; public string Line; }

		readonly object sync = new object();
		readonly Dictionary<long, Player> players = new Dictionary<long, Player>();
		readonly List<Message> messages = new List<Message>();
		readonly Dictionary<string, string> islands = new Dictionary<string, string>();
		long nextUser = 1001; // above 1, the id the room check polls with and logs out as 00001
		long nextIsland = 1;
		HttpListener listener;

		public int Port { get; private set; }
		public string Url { get { return "http://127.0.0.1:" + Port + "/"; } }
		// How long a poll keeps a player in the list.
		const double PresenceSeconds = 10;
		// The eight lines of servers.txt: master server, NAT facilitator, proxy, connection tester (ip, port each).
		const string ServersText = "127.0.0.1\n23466\n127.0.0.1\n50005\n127.0.0.1\n10746\n127.0.0.1\n10737\n";

		// Port 0 takes a free port (see Port after Start).
		public GameServer(int port) { Port = port; }

		public void Start()
		{
			if (Port == 0)
			{
				TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				Port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
			}
			listener = new HttpListener();
			listener.Prefixes.Add(Url);
			listener.Start();
			new Thread(Accept) { IsBackground = true, Name = "GameServer" }.Start();
		}

		public void Stop()
		{
			HttpListener l = listener;
			listener = null;
			if (l != null) l.Close();
		}

		void Accept()
		{
			HttpListener l = listener;
			while (l != null && l.IsListening)
			{
				HttpListenerContext context;
				try { context = l.GetContext(); }
				catch (Exception) { break; }
				ThreadPool.QueueUserWorkItem(_ => Serve(context));
			}
		}

		void Serve(HttpListenerContext context)
		{
			int status = 200;
			string body;
			try
			{
				NameValueCollection args = HttpUtility.ParseQueryString(context.Request.Url.Query);
				if (context.Request.HasEntityBody)
				{
					string posted;
					using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8)) posted = reader.ReadToEnd();
					string type = context.Request.ContentType ?? "";
					if (type == "" || type.StartsWith("application/x-www-form-urlencoded", StringComparison.OrdinalIgnoreCase))
						args.Add(HttpUtility.ParseQueryString(posted));
				}
				body = Answer(context.Request.Url.AbsolutePath, args, context.Request.RemoteEndPoint);
				if (body == null) { status = 404; body = "Not Found"; }
			}
			catch (Exception e) { status = 500; body = e.Message; }
			try
			{
				byte[] bytes = Encoding.UTF8.GetBytes(body);
				context.Response.StatusCode = status;
				context.Response.ContentType = "text/plain; charset=utf-8";
				context.Response.ContentLength64 = bytes.Length;
				context.Response.OutputStream.Write(bytes, 0, bytes.Length);
				context.Response.Close();
			}
			catch (Exception) { }
		}

		// The answer for a path (its leading folders do not matter), or null for 404.
		string Answer(string path, NameValueCollection args, IPEndPoint caller)
		{
			string[] parts = path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
			string last = parts.Length > 0 ? parts[parts.Length - 1].ToLowerInvariant() : "";
			if (parts.Length > 1 && parts[parts.Length - 2].ToLowerInvariant() == "pppelmfhustyeurmnv" && last.EndsWith(".php"))
				return ""; // licence server: always refuses
			lock (sync)
			{
				switch (last)
				{
					case "blab.php": return Login(args["blab_name"] ?? "");
					case "aroom.php": return Poll(args);
					case "logout.php": players.Remove(ParseId(args["name"])); return "";
					case "login.php": // the in-game Logout: every player of that name (after '#') leaves
						foreach (long id in players.Where(p => p.Value.Name.Substring(p.Value.Name.IndexOf('#') + 1) == (args["blab_name"] ?? "")).Select(p => p.Key).ToList()) players.Remove(id);
						return "";
					case "myip.php": return caller != null ? caller.Address.ToString() : "127.0.0.1";
					case "servers.txt": return ServersText;
					case "getid.php": return (nextIsland++).ToString();
					case "addisland.php":
						if (string.IsNullOrEmpty(args["gameID"])) return "ERROR no gameID";
						islands[args["gameID"]] = args["data"] ?? "";
						return "OK";
					case "getisland.php":
						string data;
						return islands.TryGetValue(args["gameID"] ?? "", out data) ? data : "";
					case "deleteisland.php": islands.Remove(args["gameID"] ?? ""); return "OK";
					default: return null;
				}
			}
		}

		string Login(string name)
		{
			long id = nextUser++;
			// Listed from its first poll: the name comes cut at '#' here (the URL's fragment is not sent).
			players[id] = new Player { Name = name, Seen = DateTime.MinValue };
			// The caller takes the eighth line and strips it down to the id.
			return "<html>\n<head>\n<script type=\"text/javascript\">\n"
				+ "var ajx_name='" + name.Replace("'", "") + "';\n"
				+ "var ajx_last=" + messages.Count + ";\n"
				+ "var ajx_zone=0;\n"
				+ "var ajx_rnd=0;\n"
				+ "ajx_user=parseInt('" + id + "');\n"
				+ "</script>\n</head>\n</html>\n";
		}

		string Poll(NameValueCollection args)
		{
			string name = args["ajx_name"] ?? "";
			DateTime now = DateTime.UtcNow;
			players[ParseId(args["ajx_user"])] = new Player { Name = name, Seen = now };
			string line = args["ajx_line"];
			if (!string.IsNullOrEmpty(line))
				messages.Add(new Message { Id = messages.Count + 1, Name = name, Line = line.Replace("|", "/").Replace("^", "/") });
			long after = ParseId(args["ajx_last"]);
			StringBuilder answer = new StringBuilder();
			answer.Append(messages.Count).Append('^');
			foreach (Message m in messages)
				if (m.Id > after) answer.Append(m.Id).Append('*').Append(m.Name).Append('*').Append(m.Line).Append('|');
			answer.Append('^');
			foreach (Player p in players.Values)
				if ((now - p.Seen).TotalSeconds <= PresenceSeconds) answer.Append(p.Name).Append("*|");
			return answer.ToString();
		}

		static long ParseId(string text)
		{
			long id;
			return long.TryParse((text ?? "").Trim(), out id) ? id : 0;
		}
	}
}
