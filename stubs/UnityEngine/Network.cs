// Stand-in for the engine's networking (UnityEngine): Network, NetworkView and their types; without a peer link, RPCs meant for everyone run locally.
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
	public enum NetworkPeerType { Disconnected, Server, Client, Connecting }
	public enum RPCMode { Server, Others, OthersBuffered, All, AllBuffered }
	public enum NetworkDisconnection { LostConnection = 20, Disconnected = 19 }
	public enum NetworkConnectionError
	{
		NoError = 0, RSAPublicKeyMismatch = 21, InvalidPassword = 23, ConnectionFailed = 15, TooManyConnectedPlayers = 18,
		ConnectionBanned = 22, AlreadyConnectedToServer = 16, AlreadyConnectedToAnotherServer = -1, CreateSocketOrThreadFailure = -2,
		IncorrectParameters = -3, EmptyConnectTarget = -4, InternalDirectConnectFailed = -5, NATTargetNotConnected = 69,
		NATTargetConnectionLost = 71, NATPunchthroughFailed = 73
	}
	public enum ConnectionTesterStatus
	{
		Error = -2, Undetermined = -1, PublicIPIsConnectable = 2, PublicIPPortBlocked = 3, PublicIPNoServerStarted = 4,
		LimitedNATPunchthroughPortRestricted = 5, LimitedNATPunchthroughSymmetric = 6, NATpunchthroughFullCone = 7,
		NATpunchthroughAddressRestrictedCone = 8
	}

	[AttributeUsage(AttributeTargets.Method)]
	public class RPC : Attribute { }

	public struct NetworkPlayer
	{
		public int index;
		public string ipAddress;
		public int port;
		public string guid { get { return ipAddress + ":" + port; } }
		public string externalIP { get { return ipAddress; } }
		public int externalPort { get { return port; } }

		public NetworkPlayer(int index, string ipAddress, int port) { this.index = index; this.ipAddress = ipAddress; this.port = port; }
		public static bool operator ==(NetworkPlayer a, NetworkPlayer b) { return a.index == b.index; }
		public static bool operator !=(NetworkPlayer a, NetworkPlayer b) { return a.index != b.index; }
		public override bool Equals(object o) { return o is NetworkPlayer p && p.index == index; }
		public override int GetHashCode() { return index; }
		public override string ToString() { return index.ToString(); }
	}

	public struct NetworkViewID
	{
		public int id;
		public NetworkPlayer owner;
		public bool isMine { get { return Network.peerType == NetworkPeerType.Disconnected || owner == Network.player; } }
		public override string ToString() { return "ViewID " + id + " owner " + owner; }
	}

	public struct NetworkMessageInfo
	{
		public double timestamp;
		public NetworkPlayer sender;
		public NetworkView networkView;
	}

	// The seam for a real peer link: Network hands it what must reach the other side, and the link
	// answers through Network.Deliver, Network.Broadcast and the peerType/connections fields.
	public interface INetworkLink
	{
		NetworkConnectionError Listen(int connections, int port);
		NetworkConnectionError Connect(string[] addresses, int port);
		void Disconnect();
		void SendRPC(NetworkView view, string method, RPCMode mode, object[] args);
		void SendInstantiate(Object prefab, Vector3 position, Quaternion rotation, int group, GameObject made);
		void RemoveRPCs(NetworkPlayer player);
		void DestroyPlayerObjects(NetworkPlayer player);
		void Poll();	// once a frame on the main thread: handle what arrived, send what is due
	}

	public static class Network
	{
		public static INetworkLink link = new TcpNetworkLink();
		public static NetworkPeerType peerType = NetworkPeerType.Disconnected;
		public static NetworkPlayer player = new NetworkPlayer(0, "127.0.0.1", 0);
		public static NetworkPlayer[] connections = new NetworkPlayer[0];
		public static bool isServer { get { return peerType == NetworkPeerType.Server; } }
		public static bool isClient { get { return peerType == NetworkPeerType.Client; } }
		public static bool isMessageQueueRunning = true;
		public static float sendRate = 15f;
		public static int maxConnections;
		public static bool useNat, useProxy;
		public static string natFacilitatorIP = "", proxyIP = "", connectionTesterIP = "";
		public static int natFacilitatorPort, proxyPort, connectionTesterPort;
		public static ConnectionTesterStatus testStatus = ConnectionTesterStatus.PublicIPIsConnectable;
		static int lastViewID;

		internal static void Reset()
		{
			(link as TcpNetworkLink)?.Disconnect();
			link = new TcpNetworkLink();
			peerType = NetworkPeerType.Disconnected;
			player = new NetworkPlayer(0, "127.0.0.1", 0);
			connections = new NetworkPlayer[0];
			testStatus = ConnectionTesterStatus.PublicIPIsConnectable;
			useNat = useProxy = false;
			isMessageQueueRunning = true;
			lastViewID = 0;
		}

		internal static void Poll() { if (link != null) link.Poll(); }

		public static bool HavePublicAddress() { return true; }
		public static ConnectionTesterStatus TestConnection() { return testStatus; }
		public static ConnectionTesterStatus TestConnection(bool forceTest) { return testStatus; }
		public static ConnectionTesterStatus TestConnectionNAT() { return testStatus; }

		// Without a link the server starts at once (nobody can join).
		public static NetworkConnectionError InitializeServer(int connections, int listenPort, bool useNat)
		{
			maxConnections = connections;
			Network.useNat = useNat;
			NetworkConnectionError e = link != null ? link.Listen(connections, listenPort) : NetworkConnectionError.NoError;
			if (e != NetworkConnectionError.NoError) return e;
			peerType = NetworkPeerType.Server;
			player.port = listenPort;
			if (link == null) Broadcast("OnServerInitialized", player);
			return e;
		}

		public static NetworkConnectionError Connect(string IP, int remotePort) { return Connect(new string[] { IP }, remotePort); }
		public static NetworkConnectionError Connect(string GUID) { return Connect(GUID.Split(':')[0], GUID.Contains(":") ? int.Parse(GUID.Split(':')[1]) : 0); }

		// Without a link there is nobody to reach: the attempt fails.
		public static NetworkConnectionError Connect(string[] IPs, int remotePort)
		{
			if (link == null)
			{
				Broadcast("OnFailedToConnect", NetworkConnectionError.ConnectionFailed);
				return NetworkConnectionError.NoError;
			}
			peerType = NetworkPeerType.Connecting;
			return link.Connect(IPs, remotePort);
		}

		public static void Disconnect() { Disconnect(200); }
		public static void Disconnect(int timeout)
		{
			if (peerType == NetworkPeerType.Disconnected) return;
			if (link != null) link.Disconnect();
			peerType = NetworkPeerType.Disconnected;
			connections = new NetworkPlayer[0];
			Broadcast("OnDisconnectedFromServer", NetworkDisconnection.Disconnected);
		}

		public static Object Instantiate(Object prefab, Vector3 position, Quaternion rotation, int group)
		{
			Object made = Object.Instantiate(prefab, position, rotation);
			GameObject go = made as GameObject ?? (made as Component)?.gameObject;
			if (go == null) return made;
			NetworkView view = go.networkView;
			if (view != null) view.viewID = AllocateViewID();
			if (link != null && peerType != NetworkPeerType.Disconnected) link.SendInstantiate(prefab, position, rotation, group, go);
			go.SendMessage("OnNetworkInstantiate", new NetworkMessageInfo { sender = player, networkView = view }, SendMessageOptions.DontRequireReceiver);
			return made;
		}

		public static NetworkViewID AllocateViewID() { return new NetworkViewID { id = ++lastViewID, owner = player }; }

		public static void RemoveRPCs(NetworkPlayer player) { RemoveRPCs(player, 0); }
		public static void RemoveRPCs(NetworkPlayer player, int group) { if (link != null) link.RemoveRPCs(player); }
		public static void DestroyPlayerObjects(NetworkPlayer player) { if (link != null) link.DestroyPlayerObjects(player); }
		public static void SetLevelPrefix(int prefix) { }

		// Every RPC goes out through here: run here when the mode includes this peer, and hand the rest to the link.
		internal static void SendRPC(NetworkView view, string name, RPCMode mode, object[] args)
		{
			bool here = mode == RPCMode.All || mode == RPCMode.AllBuffered || (mode == RPCMode.Server && peerType != NetworkPeerType.Client);
			if (link != null && peerType != NetworkPeerType.Disconnected && !(mode == RPCMode.Server && isServer)) link.SendRPC(view, name, mode, args);
			if (here) Deliver(view, name, args, new NetworkMessageInfo { sender = player, networkView = view });
		}

		// Calls the named method on every script of the view's object (an IEnumerator result runs as a coroutine).
		public static void Deliver(NetworkView view, string name, object[] args, NetworkMessageInfo info)
		{
			bool found = false;
			foreach (Component c in view.gameObject.GetComponents(typeof(MonoBehaviour)))
			{
				foreach (MethodInfo m in c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					if (m.Name != name) continue;
					ParameterInfo[] ps = m.GetParameters();
					bool withInfo = ps.Length == args.Length + 1 && ps[ps.Length - 1].ParameterType == typeof(NetworkMessageInfo);
					if (ps.Length != args.Length && !withInfo) continue;
					object[] call = new object[ps.Length];
					for (int i = 0; i < args.Length; i++) call[i] = Coerce(args[i], ps[i].ParameterType);
					if (withInfo) call[args.Length] = info;
					object r = m.Invoke(c, call);
					if (r is IEnumerator e) ((MonoBehaviour)c).StartCoroutine(e);
					found = true;
					break;
				}
			}
			if (!found) Debug.LogError("RPC call failed because the function '" + name + "' does not exist in any script attached to '" + view.gameObject.name + "'");
		}

		static object Coerce(object v, Type t)
		{
			if (v == null || t.IsInstanceOfType(v)) return v;
			if (t.IsEnum) return Enum.ToObject(t, v);
			return v is IConvertible ? Convert.ChangeType(v, t) : v;
		}

		// Sends a message to every active object, as the engine does for network events.
		public static void Broadcast(string message, object arg)
		{
			foreach (GameObject g in Engine.objects.ToArray())
				if (g && g.active && !g.isPrefab) g.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
		}
	}

	public class NetworkView : Behaviour
	{
		public NetworkViewID viewID;
		public int group;
		public Component observed;
		public bool isMine { get { return viewID.isMine; } }
		public NetworkPlayer owner { get { return viewID.owner; } }

		public void RPC(string name, RPCMode mode, params object[] args) { Network.SendRPC(this, name, mode, args ?? new object[0]); }
	}

	public static class MasterServer
	{
		public static string ipAddress = "";
		public static int port;
	}
}
