// Stand-in for the engine's networking (UnityEngine): Network, NetworkView and their types; without a peer link, RPCs meant for everyone run locally.
using System;
using System.Collections;
using System.Reflection;
using Boo.Lang.Runtime;

namespace UnityEngine
{
	public enum NetworkPeerType { Disconnected, Server, Client, Connecting }
	public enum RPCMode { Others, All, AllBuffered, OthersBuffered }
	public enum NetworkConnectionError { NoError = 0, ConnectionFailed = 15, CreateSocketOrThreadFailure = -2 }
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
		/// <summary>
		/// Unlike Unity's server-assigned GUID, this is only the address and port, which
		/// Connect(string) below splits again at the colon.
		/// </summary>
		public string guid { get { return ipAddress + ":" + port; } }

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

	// The scripts that receive it read nothing from it.
	public struct NetworkMessageInfo { }

	public static class Network
	{
		internal static TcpNetworkLink link = new TcpNetworkLink();
		public static NetworkPeerType peerType = NetworkPeerType.Disconnected;
		public static NetworkPlayer player = new NetworkPlayer(0, "127.0.0.1", 0);
		public static bool isServer { get { return peerType == NetworkPeerType.Server; } }
		public static bool isClient { get { return peerType == NetworkPeerType.Client; } }
		public static bool isMessageQueueRunning = true;
		public static bool useProxy;
		public static string natFacilitatorIP = "", proxyIP = "", connectionTesterIP = "";
		public static int natFacilitatorPort, proxyPort, connectionTesterPort;
		static int lastViewID;

		internal static void Reset()
		{
			link.Disconnect();
			link = new TcpNetworkLink();
			peerType = NetworkPeerType.Disconnected;
			player = new NetworkPlayer(0, "127.0.0.1", 0);
			useProxy = false;
			isMessageQueueRunning = true;
			lastViewID = 0;
		}

		// Connection tests answer at once: this machine is reachable.
		public static bool HavePublicAddress() { return true; }
		public static ConnectionTesterStatus TestConnection() { return ConnectionTesterStatus.PublicIPIsConnectable; }
		public static ConnectionTesterStatus TestConnection(bool forceTest) { return TestConnection(); }
		public static ConnectionTesterStatus TestConnectionNAT() { return TestConnection(); }

		/// <summary>
		/// The connection count and useNat are ignored, so the server accepts any number of
		/// clients, whereas Unity limits incoming connections to that count.
		/// </summary>
		public static NetworkConnectionError InitializeServer(int connections, int listenPort, bool useNat)
		{
			NetworkConnectionError e = link.Listen(listenPort);
			if (e == NetworkConnectionError.NoError) peerType = NetworkPeerType.Server;
			return e;
		}

		public static NetworkConnectionError Connect(string IP, int remotePort) { return Connect(new string[] { IP }, remotePort); }
		public static NetworkConnectionError Connect(string GUID) { return Connect(GUID.Split(':')[0], GUID.Contains(":") ? int.Parse(GUID.Split(':')[1]) : 0); }
		/// <summary>
		/// The addresses are ignored and only remotePort reaches the link, while Unity dials the
		/// addresses it is given.
		/// </summary>
		public static NetworkConnectionError Connect(string[] IPs, int remotePort)
		{
			peerType = NetworkPeerType.Connecting;
			return link.Connect(remotePort);
		}

		public static void Disconnect()
		{
			if (peerType == NetworkPeerType.Disconnected) return;
			link.Disconnect();
			peerType = NetworkPeerType.Disconnected;
		}

		public static Object Instantiate(Object prefab, Vector3 position, Quaternion rotation, int group)
		{
			Object made = Object.Instantiate(prefab, position, rotation);
			GameObject go = ((Component)made).gameObject;
			NetworkView view = go.networkView;
			if (view != null) view.viewID = new NetworkViewID { id = ++lastViewID, owner = player };
			if (peerType != NetworkPeerType.Disconnected) link.SendInstantiate(prefab, position, rotation, go);
			Engine.Send(go, "OnNetworkInstantiate", new NetworkMessageInfo(), true, SendMessageOptions.DontRequireReceiver);
			return made;
		}

		/// <summary>
		/// The group is ignored, so every buffered message from that player is dropped, not only
		/// that group's as in Unity.
		/// </summary>
		public static void RemoveRPCs(NetworkPlayer player, int group) { link.RemoveRPCs(player); }
		public static void DestroyPlayerObjects(NetworkPlayer player) { link.DestroyPlayerObjects(player); }
		/// <summary>
		/// An empty body: Unity applies the prefix to the view IDs and RPCs that follow, but this
		/// stub does nothing with it.
		/// </summary>
		public static void SetLevelPrefix(int prefix) { }

		// Every RPC goes out through here: to the link when connected, and run here too for All and AllBuffered.
		internal static void SendRPC(NetworkView view, string name, RPCMode mode, object[] args)
		{
			if (peerType != NetworkPeerType.Disconnected) link.SendRPC(view, name, mode, args);
			if (mode == RPCMode.All || mode == RPCMode.AllBuffered) Deliver(view, name, args, new NetworkMessageInfo());
		}

		// Calls the named method on every script of the view's object (an IEnumerator result runs as a coroutine).
		public static void Deliver(NetworkView view, string name, object[] args, NetworkMessageInfo info)
		{
			bool found = false;
			foreach (Component c in view.gameObject.GetComponents(typeof(MonoBehaviour)))
			{
				MethodBase m = RuntimeServices.Method(c, name, args);
				if (m == null) continue;
				if (RuntimeServices.Call(m, c, args) is IEnumerator e) ((MonoBehaviour)c).StartCoroutine(e);
				found = true;
			}
			if (!found) Debug.LogError("RPC call failed because the function '" + name + "' does not exist in any script attached to '" + view.gameObject.name + "'");
		}
	}

	public class NetworkView : Behaviour
	{
		public NetworkViewID viewID;
		public bool isMine { get { return viewID.isMine; } }

		public void RPC(string name, RPCMode mode, params object[] args) { Network.SendRPC(this, name, mode, args); }
	}

	public static class MasterServer
	{
		public static string ipAddress = "";
		public static int port;
	}
}
