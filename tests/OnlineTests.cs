using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;
using Xunit;

// The online race: two game processes race each other, and the rules it rests on.
public class OnlineTests {
	// A game process (the built Host) in its own working folder, fed on standard input.
	sealed class Player : IDisposable {
		readonly Process p;
		readonly StringBuilder sb = new StringBuilder();
		readonly string dir;
		public Player(string server) {
			dir = Path.Combine(Path.GetTempPath(), "online-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			ProcessStartInfo i = new ProcessStartInfo("dotnet") { WorkingDirectory = dir, UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true };
			i.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Host.dll"));
			i.Environment["WWW_SERVER"] = server;
			p = Process.Start(i);
			p.OutputDataReceived += (s, e) => { lock (sb) sb.AppendLine(e.Data); };
			p.ErrorDataReceived += (s, e) => { lock (sb) sb.AppendLine(e.Data); };
			p.BeginOutputReadLine();
			p.BeginErrorReadLine();
		}
		public string Out { get { lock (sb) return sb.ToString(); } }
		public void Do(params string[] lines) { foreach (string l in lines) p.StandardInput.WriteLine(l); p.StandardInput.Flush(); }
		public void Dispose() {
			try { Do("quit"); if (!p.WaitForExit(3000)) p.Kill(true); p.WaitForExit(); Directory.Delete(dir, true); } catch (Exception) { }
		}
	}

	// Sends the command to each player every quarter second until the output of each since then
	// holds the text; returns those outputs.
	static string[] Until(string text, string command, params Player[] ps) { return Until(s => s.Contains(text), text, command, ps); }
	static string[] Until(Func<string, bool> ok, string what, string command, params Player[] ps) {
		int[] from = ps.Select(p => p.Out.Length).ToArray();
		for (DateTime end = DateTime.Now.AddSeconds(30); ; Thread.Sleep(250)) {
			string[] seen = ps.Select((p, n) => p.Out.Substring(from[n])).ToArray();
			if (seen.All(ok)) return seen;
			if (DateTime.Now > end) throw new Xunit.Sdk.XunitException("no \"" + what + "\" after \"" + command + "\":\n" + string.Join("\n----\n", ps.Select(p => p.Out.Substring(Math.Max(0, p.Out.Length - 2500)))));
			for (int n = 0; n < ps.Length; n++) if (!ok(seen[n])) ps[n].Do(command);
		}
	}

	static string Grid(string screen, string rect) { return Regex.Matches(screen, "SelectionGrid \\[" + rect + "\\] \"([^\"]*)\"").Last().Groups[1].Value; }

	[Fact]
	public void TwoPlayersRaceEachOther() {
		Server.GameServer server = new Server.GameServer(0);
		server.Start();
		using Player a = new Player(server.Url), b = new Player(server.Url);
		try {
			// Both log in to the lobby (A on Tropical); A invites B, who says Yes.
			a.Do("wait 3", "click 250 249", "send ModeOnline OnMouseUp");
			Until("\"Invite\"", "screen", a);
			b.Do("wait 3", "send ModeOnline OnMouseUp");
			string lobby = Until(s => Regex.IsMatch(s, "\"(me\\|available|available\\|me)\""), "both players", "screen", a)[0];
			string[] status = Grid(lobby, "517,284,50,40").Split('|'), names = Grid(lobby, "437,284,130,40").Split('|');
			int other = Array.FindIndex(status, s => s != "me");
			a.Do("click 450 " + (294 + 20 * other), "click 470 440");
			Assert.Contains("invited to race Tropical", Until("Do you want to accept", "screen", b)[0]);
			b.Do("click 470 440");

			// Both load the level with their own car and the other's; the client's countdown shows on both.
			foreach (string seen in Until("Counter \"GO\"", "screen", a, b)) {
				Assert.Contains("level Tropical", seen);
				int three = seen.IndexOf("Counter \"3\""), two = seen.IndexOf("Counter \"2\""), one = seen.IndexOf("Counter \"1\"");
				Assert.True(three >= 0 && three < two && two < one, seen);
			}
			Assert.Contains("CarRemote position (1596, 34, 1000)", Until("CarRemote position", "where CarRemote", a)[0]);
			a.Do("move Car 1650 40 1010");
			Until("CarRemote position (1650, 40, 1010)", "where CarRemote", b);

			// The chat: a line sent by A shows in B's chat log.
			a.Do("click 470 15", "click 480 519", "type Hello B", "click 588 519");
			Until(": Hello B", "screen", b);

			// B passes the checkpoints first, then A.
			b.Do(Enumerable.Range(0, 6).Select(n => "where CP" + n).ToArray());
			string[] cps = Until("CP5 position", "where CP5", b)[0].Split('\n').Where(l => l.StartsWith("CP")).Select(l => Regex.Match(l, @"\(([^)]*)\)").Groups[1].Value).Distinct().ToArray();
			Assert.Equal(6, cps.Length);
			foreach (Player p in new[] { b, a }) {
				foreach (string cp in cps) p.Do("move Car " + cp.Replace(",", ""), "wait 0.3");
				Until("CarRemote position (" + cps[5] + ")", "where CarRemote", p == a ? b : a);
			}
			Until("\"Congratulations", "screen", b);
			Until("\"Sorry", "screen", a);

			// Both get the finished dialog, the loser too; the client's Yes starts the race again on both.
			Until("Do you want to start a new race?", "screen", b);
			Until("you lost the race.\\nPlease wait until the other player accepts", "screen", a);
			b.Do("click 482 429");
			Until("Checkpoints\\n0 / 6", "screen", a, b);

			// B logs out: the game ends for A with its message.
			b.Do("click 550 15");
			Until("Game terminated by " + names[other], "screen", a);
		} finally { server.Stop(); }
	}

	static void Frames(Func<bool> ok) {
		for (int i = 0; i < 500 && !ok(); i++) { Play.Do("wait 0.02"); Thread.Sleep(5); }
		Assert.True(ok());
	}

	[Fact]
	public void LoadLevelRpcBuildsTheLevelFirstKeepsTheConnectionAndBothSidesMarkIt() {
		Play.Start();
		Play.Do("wait 3", "click 250 249");
		GameObject conn = GameObject.Find("ConnectionGUI");
		Assert.True(conn.networkView && conn.GetComponent<GUIQuabetix>() && conn.GetComponent<NetworkLevelLoad>());

		// The client is marked once the host welcomes it.
		TcpListener host = new TcpListener(IPAddress.Loopback, 0);
		host.Start();
		int port = ((IPEndPoint)host.LocalEndpoint).Port;
		Network.Connect("127.0.0.1", port);
		using (TcpClient c = host.AcceptTcpClient()) {
			BinaryWriter w = new BinaryWriter(c.GetStream());
			w.Write(5); w.Write('W'); w.Write(1); w.Flush();
			Frames(() => GUIQuabetix.connectedtoserver);
			Assert.True(Network.isClient);
		}
		host.Stop();

		// The host is marked when a player connects.
		GUIQuabetix.connectedtoserver = false;
		Assert.Equal(NetworkConnectionError.NoError, Network.InitializeServer(4, port, false));
		using TcpClient peer = new TcpClient("127.0.0.1", port);
		Frames(() => GUIQuabetix.connectedtoserver);

		// The LoadLevel RPC holds the peer's messages, loads the level, and only then lets the spawn
		// make the car; the connection object stays.
		GUIQuabetix.server = true;
		GUIQuabetix.opponent = "Bob";
		GUINavegation.gamestate = "RESTARTONLINE";
		string level = GUISettingss.Game[GUISettingss.selectionGame];
		conn.networkView.RPC("LoadLevel", RPCMode.AllBuffered, level, 1);
		Assert.False(Network.isMessageQueueRunning);
		Play.Do("wait 0.1");
		Assert.Equal(level, Application.loadedLevelName);
		Assert.True(Network.isMessageQueueRunning);
		Assert.Same(conn, GameObject.Find("ConnectionGUI"));
		Assert.Contains("Car position (1600, 34, 1000)", Play.Do("where Car"));
		Assert.True(GameObject.Find("Car").networkView.isMine);
		// A peer that connects later gets the car and its paint from the buffer.
		using TcpClient late = new TcpClient("127.0.0.1", port);
		Frames(() => late.Available > 0);
		Thread.Sleep(100);
		byte[] got = new byte[late.Available];
		late.GetStream().Read(got, 0, got.Length);
		Assert.Contains("ChangeColor", Encoding.UTF8.GetString(got));

		// The other peer gone, the host tells who ended the game.
		peer.Close();
		Frames(() => GUINavegation.chatLog.Contains("Game terminated by Bob"));

		// Back in Settings the new lobby replaces the kept one.
		Application.LoadLevel("Settings");
		Play.Do("wait 0.1");
		GameObject[] conns = Engine.Objects.Where(g => g && g.name == "ConnectionGUI").ToArray();
		Assert.Single(conns);
		Assert.NotSame(conn, conns[0]);
	}

	[Fact]
	public void RemoteCopyIsNamedCarRemoteAndPaintedByTheOwnersColour() {
		Play.Start();
		Play.Do("wait 3", "click 250 249", "click 392 15", "wait 1");
		Transform prefab = GameObject.Find("Spawn").GetComponent<CarSpawnPrefab>().playerPrefab[GUISettingss.selectCar];
		Network.peerType = NetworkPeerType.Server;
		GameObject other = ((Transform)UnityEngine.Object.Instantiate(prefab)).gameObject;
		other.networkView.viewID = new NetworkViewID { id = 7, owner = new NetworkPlayer(1, "127.0.0.1", 0) };
		other.SendMessage("OnNetworkInstantiate", new NetworkMessageInfo());
		Assert.Equal("CarRemote", other.name);
		Assert.True(((Behaviour)other.GetComponent("NetworkRigidbody")).enabled);
		Assert.Same(other.transform, GUIRadar.othercar);

		// The owner's ChangeColor, for the model this player drives too, paints a copy on the remote body only.
		Texture own = GameObject.Find("Car").transform.Find("Carroceria").renderer.material.mainTexture;
		Network.Deliver(other.networkView, "ChangeColor", new object[] { GUISettingss.selectCar, 3 }, new NetworkMessageInfo());
		Texture2D paint = (Texture2D)other.transform.Find("Carroceria").renderer.material.mainTexture;
		Assert.NotSame(own, paint);
		Assert.Equal(Scenes.Colors[3].ToString(), paint.GetPixel(5, 5).ToString());
		Assert.Equal(((Texture2D)own).GetPixel(5, 1000).ToString(), paint.GetPixel(5, 1000).ToString());
		// Indices out of range change nothing.
		Network.Deliver(other.networkView, "ChangeColor", new object[] { 99, 0 }, new NetworkMessageInfo());
		Assert.Same(paint, other.transform.Find("Carroceria").renderer.material.mainTexture);
	}
}
