// Stand-in for the engine's legacy networking API: view ids, players, network views, bit streams and Network itself.
// The work is done over TCP on the loopback by NetworkTransport; not connected, an RPC logs an error and does nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public enum RPCMode { Server = 0, Others = 1, OthersBuffered = 5, All = 2, AllBuffered = 6 }
	public enum NetworkPeerType { Disconnected = 0, Server = 1, Client = 2, Connecting = 3 }
	public enum NetworkDisconnection { LostConnection = 20, Disconnected = 19 }
	public enum NetworkStateSynchronization { Off = 0, ReliableDeltaCompressed = 1, Unreliable = 2 }
	public enum NetworkConnectionError {
		InternalDirectConnectFailed = -5, EmptyConnectTarget = -4, IncorrectParameters = -3, CreateSocketOrThreadFailure = -2,
		AlreadyConnectedToAnotherServer = -1, NoError = 0, ConnectionFailed = 15, TooManyConnectedPlayers = 18,
		RSAPublicKeyMismatch = 21, ConnectionBanned = 22, InvalidPassword = 23, NATTargetNotConnected = 69,
		NATTargetConnectionLost = 71, NATPunchthroughFailed = 73
	}

	// A peer: the server is 0, clients 1, 2, ... in the order the server accepted them.
	public struct NetworkPlayer {
		internal int index;
		internal string guidValue;
		public NetworkPlayer(int index, string guid) { this.index = index; guidValue = guid; }
		/// <summary>
		/// Always the loopback address in this stub, whereas the engine reports the address each
		/// peer is really connected from.
		/// </summary>
		public string ipAddress { get { return "127.0.0.1"; } }
		public string guid { get { return guidValue ?? ""; } }
		public static bool operator ==(NetworkPlayer a, NetworkPlayer b) { return a.index == b.index; }
		public static bool operator !=(NetworkPlayer a, NetworkPlayer b) { return a.index != b.index; }
		public override bool Equals(object other) { return other is NetworkPlayer p && p == this; }
		public override int GetHashCode() { return index; }
		public override string ToString() { return index.ToString(); }
	}

	// Scene views get ids 1, 2, ... in build order (owner: the server); allocated ids carry their owner above sceneIds.
	public struct NetworkViewID {
		internal const int sceneIds = 1 << 20;
		internal int id;
		internal int owner;
		public static NetworkViewID unassigned { get { return new NetworkViewID(); } }
		public bool isMine { get { return owner == Network.player.index; } }
		public static bool operator ==(NetworkViewID a, NetworkViewID b) { return a.id == b.id; }
		public static bool operator !=(NetworkViewID a, NetworkViewID b) { return a.id != b.id; }
		public override bool Equals(object other) { return other is NetworkViewID v && v == this; }
		public override int GetHashCode() { return id; }
		public override string ToString() {
			return id == 0 ? "Unassigned" : id < sceneIds ? "SceneID: " + id : "AllocatedID: " + id;
		}
	}

	public struct NetworkMessageInfo {
		public double timestamp { get; internal set; }
		public NetworkPlayer sender { get; internal set; }
		public NetworkView networkView { get; internal set; }
	}

	public class BitStream {
		internal readonly List<object> values = new List<object>();
		int read;
		public bool isWriting { get; internal set; }
		void Serialize<T>(ref T value) {
			if (isWriting) values.Add(value);
			else if (read < values.Count && values[read++] is T received) value = received;
		}
		public void Serialize(ref bool value) { Serialize<bool>(ref value); }
		public void Serialize(ref int value) { Serialize<int>(ref value); }
		public void Serialize(ref float value) { Serialize<float>(ref value); }
		public void Serialize(ref Vector3 value) { Serialize<Vector3>(ref value); }
		public void Serialize(ref Quaternion value) { Serialize<Quaternion>(ref value); }
		public void Serialize(ref NetworkViewID value) { Serialize<NetworkViewID>(ref value); }
	}

	public class NetworkView : Behaviour {
		public NetworkViewID viewID { get; set; }
		public Component observed { get; set; }
		public NetworkStateSynchronization stateSynchronization { get; set; } = NetworkStateSynchronization.ReliableDeltaCompressed;
		public bool isMine { get { return viewID.isMine; } }
		public void RPC(string name, RPCMode mode, params object[] args) { NetworkTransport.Rpc(this, name, mode, -1, args); }
		public void RPC(string name, NetworkPlayer target, params object[] args) { NetworkTransport.Rpc(this, name, RPCMode.Server, target.index, args); }
	}

	public static class Network {
		static readonly string ownGuid = Guid.NewGuid().ToString("N").Substring(0, 20);
		static int nextViewId;
		public static NetworkPeerType peerType { get; internal set; }
		public static double time { get { return NetworkTransport.clock.Elapsed.TotalSeconds + NetworkTransport.timeOffset; } }
		public static bool isServer { get { return peerType == NetworkPeerType.Server; } }
		public static bool isClient { get { return peerType == NetworkPeerType.Client; } }
		public static NetworkPlayer player { get; private set; } = new NetworkPlayer(0, ownGuid);
		public static int maxConnections { get; set; }
		public static string natFacilitatorIP { get; set; } = "";
		/// <summary>
		/// Always false in this stub; the engine answers whether this machine has a public IP
		/// address.
		/// </summary>
		public static bool HavePublicAddress() { return false; }

		internal static void SetPlayerIndex(int index) { player = new NetworkPlayer(index, ownGuid); }

		public static NetworkViewID AllocateViewID() {
			return new NetworkViewID { id = (player.index + 1) * NetworkViewID.sceneIds + ++nextViewId, owner = player.index };
		}

		/// <summary>Listens on 127.0.0.1:listenPort; OnServerInitialized follows at the next frame.</summary>
		public static NetworkConnectionError InitializeServer(int connections, int listenPort, bool useNat) {
			// useNat is ignored in this stub, while the engine uses it to turn on NAT punchthrough
			// for the server.
			maxConnections = connections;
			return NetworkTransport.Listen(listenPort);
		}
		/// <summary>Finds the host through the master server and connects; the answer comes as OnConnectedToServer or OnFailedToConnect.</summary>
		public static NetworkConnectionError Connect(string GUID) { return NetworkTransport.Connect(GUID); }
		public static void Disconnect() { NetworkTransport.Disconnect(); }
		public static void CloseConnection(NetworkPlayer target, bool sendDisconnectionNotification) {
			NetworkTransport.CloseConnection(target.index, sendDisconnectionNotification);
		}
		public static void RemoveRPCs(NetworkViewID viewID) { NetworkTransport.RemoveRpcs(true, viewID.id); }
		public static void RemoveRPCs(NetworkPlayer playerToRemove) { NetworkTransport.RemoveRpcs(false, playerToRemove.index); }
		public static void Destroy(GameObject gameObject) {
			NetworkView view = gameObject == null ? null : gameObject.networkView;
			if (view != null && view.viewID != NetworkViewID.unassigned && (isServer || isClient)) Destroy(view.viewID);
			else Object.Destroy(gameObject);
		}
		public static void Destroy(NetworkViewID viewID) { NetworkTransport.Destroy(viewID.id); }
	}
}
