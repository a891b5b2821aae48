// Stand-in for the engine's peer-to-peer network transport: a plain loopback TCP link between two game processes.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace UnityEngine {

// Every message is a frame: an int length, then a payload written with BinaryWriter, a kind char and its fields.
//   W index                          server to client: welcome, with the client's player index
//   R sender view method mode args   an RPC (a view is the object's name, the view id and its owner)
//   I sender prefab view pos rot     Network.Instantiate (the prefab by its name)
//   T view pos rot                   the owner's transform of an instantiated object, several times a second
//   B                                goodbye
// An argument is a type char and its value: i int, v Vector3, q Quaternion, s string (anything else
// goes as its text). Socket threads only read and queue; everything else runs on the main thread in
// Poll, once a frame.
class TcpNetworkLink {
	class Peer {
		public TcpClient tcp;
		public NetworkPlayer player;
		public bool closed;
		public void Send(byte[] data) {
			if (closed) return;
			try { BinaryWriter w = new BinaryWriter(tcp.GetStream()); w.Write(data.Length); w.Write(data); w.Flush(); } catch (Exception) { }
		}
	}

	const float syncInterval = 1f / 15;
	readonly ConcurrentQueue<Action> inbox = new ConcurrentQueue<Action>();
	readonly List<Peer> peers = new List<Peer>();
	readonly List<(int sender, byte[] data)> buffered = new List<(int, byte[])>();
	readonly Dictionary<(int id, int owner), GameObject> instantiated = new Dictionary<(int, int), GameObject>();
	TcpListener listener;
	int nextIndex;
	float lastSync;

	public NetworkConnectionError Listen(int port) {
		Close();
		TcpListener l = new TcpListener(IPAddress.Loopback, port);
		try {
			l.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
			l.Start();
		} catch (SocketException) { return NetworkConnectionError.CreateSocketOrThreadFailure; }
		listener = l;
		nextIndex = 1;
		Network.player = new NetworkPlayer(0, "127.0.0.1", port);
		Background(() => { while (true) { TcpClient c = l.AcceptTcpClient(); inbox.Enqueue(() => Accept(l, c)); } });
		inbox.Enqueue(() => Engine.SendToAll("OnServerInitialized", Network.player));
		return NetworkConnectionError.NoError;
	}

	// The addresses the game learned (public or local ones) all mean this machine here: the link dials
	// only the loopback, at the given port, and never sends anything elsewhere.
	public NetworkConnectionError Connect(int port) {
		Close();
		TcpClient c = new TcpClient { NoDelay = true };
		try { c.Connect(IPAddress.Loopback, port); }
		catch (Exception) {
			c.Close();
			inbox.Enqueue(() => {
				Network.peerType = NetworkPeerType.Disconnected;
				Engine.SendToAll("OnFailedToConnect", NetworkConnectionError.ConnectionFailed);
			});
			return NetworkConnectionError.NoError;
		}
		Start(c, new NetworkPlayer(0, "127.0.0.1", port));
		return NetworkConnectionError.NoError;
	}

	public void Disconnect() {
		byte[] bye = Write(w => w.Write('B'));
		foreach (Peer p in peers) p.Send(bye);
		Close();
	}

	void Close() {
		foreach (Peer p in peers) { p.closed = true; p.tcp.Close(); }
		peers.Clear();
		listener?.Stop();
		listener = null;
		buffered.Clear();
		instantiated.Clear();
		inbox.Clear();
	}

	public void SendRPC(NetworkView view, string method, RPCMode mode, object[] args) {
		byte[] data = Write(w => {
			w.Write('R'); WritePlayer(w, Network.player); WriteView(w, view); w.Write(method); w.Write((int)mode);
			w.Write(args.Length);
			foreach (object a in args) WriteArg(w, a);
		});
		if (Network.isServer && Buffered(mode)) buffered.Add((Network.player.index, data));
		foreach (Peer p in peers) p.Send(data);
	}

	public void SendInstantiate(Object prefab, Vector3 position, Quaternion rotation, GameObject made) {
		NetworkView view = made.networkView;
		if (view == null) { Debug.LogError("Network.Instantiate: " + made.name + " has no NetworkView"); return; }
		instantiated[(view.viewID.id, view.viewID.owner.index)] = made;
		string name = ((Component)prefab).name;
		byte[] data = Write(w => { w.Write('I'); WritePlayer(w, Network.player); w.Write(name); WriteView(w, view); WriteArg(w, position); WriteArg(w, rotation); });
		if (Network.isServer) buffered.Add((Network.player.index, data));
		foreach (Peer p in peers) p.Send(data);
	}

	public void RemoveRPCs(NetworkPlayer player) { buffered.RemoveAll(b => b.sender == player.index); }

	public void DestroyPlayerObjects(NetworkPlayer player) {
		foreach (var e in new List<KeyValuePair<(int id, int owner), GameObject>>(instantiated))
			if (e.Key.owner == player.index) { Object.Destroy(e.Value); instantiated.Remove(e.Key); }
	}

	// Once a frame: handles what arrived (unless the message queue is paused) and sends our objects' transforms.
	public void Poll() {
		while (Network.isMessageQueueRunning && inbox.TryDequeue(out Action a)) {
			try { a(); } catch (Exception e) { Engine.LogException(e); }
		}
		if (peers.Count == 0 || Time.time - lastSync < syncInterval) return;
		lastSync = Time.time;
		foreach (var e in new List<KeyValuePair<(int id, int owner), GameObject>>(instantiated)) {
			if (!e.Value) { instantiated.Remove(e.Key); continue; }
			if (e.Key.owner != Network.player.index) continue;
			NetworkView view = e.Value.networkView;
			byte[] data = Write(w => { w.Write('T'); WriteView(w, view); WriteArg(w, e.Value.transform.position); WriteArg(w, e.Value.transform.rotation); });
			foreach (Peer p in peers) p.Send(data);
		}
	}

	// ---- connections ----
	void Accept(TcpListener l, TcpClient c) {
		if (l != listener) { c.Close(); return; }
		c.NoDelay = true;
		Peer p = Start(c, new NetworkPlayer(nextIndex++, "127.0.0.1", ((IPEndPoint)c.Client.RemoteEndPoint).Port));
		p.Send(Write(w => { w.Write('W'); w.Write(p.player.index); }));
		foreach (var b in buffered) p.Send(b.data);
		Engine.SendToAll("OnPlayerConnected", p.player);
	}

	Peer Start(TcpClient c, NetworkPlayer player) {
		Peer p = new Peer { tcp = c, player = player };
		peers.Add(p);
		Background(() => {
			try {
				BinaryReader r = new BinaryReader(c.GetStream());
				while (true) {
					int n = r.ReadInt32();
					byte[] data = r.ReadBytes(n);
					if (data.Length < n) break;
					inbox.Enqueue(() => Handle(p, data));
				}
			} catch (Exception) { }
			inbox.Enqueue(() => Lost(p));
		});
		return p;
	}

	static void Background(Action run) { new Thread(() => { try { run(); } catch (Exception) { } }) { IsBackground = true }.Start(); }

	// The server tells its scripts that the player left; a client is disconnected.
	void Lost(Peer p) {
		if (p.closed) return;
		p.closed = true;
		p.tcp.Close();
		peers.Remove(p);
		if (Network.isServer) { Engine.SendToAll("OnPlayerDisconnected", p.player); return; }
		Close();
		Network.peerType = NetworkPeerType.Disconnected;
	}

	// ---- incoming messages (main thread) ----
	void Handle(Peer from, byte[] data) {
		if (from.closed) return;
		BinaryReader r = new BinaryReader(new MemoryStream(data));
		char kind = r.ReadChar();
		if (kind == 'B') { Lost(from); return; }
		if (kind == 'W') {
			Network.player = new NetworkPlayer(r.ReadInt32(), "127.0.0.1", ((IPEndPoint)from.tcp.Client.LocalEndPoint).Port);
			Network.peerType = NetworkPeerType.Client;
			Engine.SendToAll("OnConnectedToServer");
			return;
		}
		NetworkPlayer sender = kind == 'T' ? from.player : ReadPlayer(r);
		string name = kind == 'I' ? r.ReadString() : null;
		NetworkViewID id = ReadViewID(r, out string objName);
		NetworkView view = FindView(objName, id);
		if (kind == 'R') {
			string method = r.ReadString();
			RPCMode mode = (RPCMode)r.ReadInt32();
			object[] args = new object[r.ReadInt32()];
			for (int i = 0; i < args.Length; i++) args[i] = ReadArg(r);
			Relay(from, data, Buffered(mode), sender);
			if (view == null) Debug.LogError("RPC " + method + ": no network view " + (id.id != 0 ? id.ToString() : "on " + objName) + " here");
			else Network.Deliver(view, method, args, new NetworkMessageInfo());
			return;
		}
		Vector3 pos = (Vector3)ReadArg(r);
		Quaternion rot = (Quaternion)ReadArg(r);
		Relay(from, data, kind == 'I', sender);
		if (kind == 'T') {
			if (view != null && !view.isMine) { view.transform.position = pos; view.transform.rotation = rot; }
			return;
		}
		if (!Engine.prefabs.TryGetValue(name, out GameObject prefab)) { Debug.LogError("Network.Instantiate: no prefab named " + name); return; }
		GameObject go = (GameObject)Object.Instantiate(prefab, pos, rot);
		view = go.networkView;
		if (view != null) view.viewID = id;
		instantiated[(id.id, id.owner.index)] = go;
		Engine.Send(go, "OnNetworkInstantiate", new NetworkMessageInfo(), true, SendMessageOptions.DontRequireReceiver);
	}

	static bool Buffered(RPCMode mode) { return mode == RPCMode.AllBuffered || mode == RPCMode.OthersBuffered; }

	// The server passes what a client meant for the others on to the other clients, and keeps what is buffered.
	void Relay(Peer from, byte[] data, bool buffer, NetworkPlayer sender) {
		if (!Network.isServer) return;
		if (buffer) buffered.Add((sender.index, data));
		foreach (Peer p in peers.ToArray()) if (p != from) p.Send(data);
	}

	// A scene object's view is the active object of that name with a NetworkView; an instantiated one's is its view id.
	NetworkView FindView(string name, NetworkViewID id) {
		if (id.id != 0) return instantiated.TryGetValue((id.id, id.owner.index), out GameObject g) && g ? g.networkView : null;
		GameObject s = Engine.objects.Find(o => o && o.active && !o.isPrefab && o.name == name && o.networkView != null);
		return s != null ? s.networkView : null;
	}

	// ---- encoding ----
	static byte[] Write(Action<BinaryWriter> write) {
		MemoryStream m = new MemoryStream();
		BinaryWriter w = new BinaryWriter(m);
		write(w);
		w.Flush();
		return m.ToArray();
	}

	static void WriteView(BinaryWriter w, NetworkView view) { w.Write(view.gameObject.name); w.Write(view.viewID.id); WritePlayer(w, view.viewID.owner); }
	static NetworkViewID ReadViewID(BinaryReader r, out string name) { name = r.ReadString(); return new NetworkViewID { id = r.ReadInt32(), owner = ReadPlayer(r) }; }
	static void WritePlayer(BinaryWriter w, NetworkPlayer p) { w.Write(p.index); w.Write(p.ipAddress ?? ""); w.Write(p.port); }
	static NetworkPlayer ReadPlayer(BinaryReader r) => new NetworkPlayer(r.ReadInt32(), r.ReadString(), r.ReadInt32());

	static void WriteArg(BinaryWriter w, object a) {
		switch (a) {
			case int i: w.Write('i'); w.Write(i); break;
			case Vector3 v: w.Write('v'); w.Write(v.x); w.Write(v.y); w.Write(v.z); break;
			case Quaternion q: w.Write('q'); w.Write(q.x); w.Write(q.y); w.Write(q.z); w.Write(q.w); break;
			default: w.Write('s'); w.Write(a.ToString()); break;
		}
	}

	static object ReadArg(BinaryReader r) {
		switch (r.ReadChar()) {
			case 'i': return r.ReadInt32();
			case 'v': return new Vector3(r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
			case 'q': return new Quaternion(r.ReadSingle(), r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
			default: return r.ReadString();
		}
	}
}
}
