// Stand-in for the engine's legacy networking: view ids, players, network views, bit streams and the master server.
// Not connected, an RPC logs an error and does nothing, as the engine does.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public enum RPCMode { Server = 0, Others = 1, OthersBuffered = 5, All = 2, AllBuffered = 6 }
	public enum NetworkPeerType { Disconnected = 0, Server = 1, Client = 2, Connecting = 3 }
	public enum NetworkDisconnection { LostConnection = 20, Disconnected = 19 }
	public enum NetworkStateSynchronization { Off = 0, ReliableDeltaCompressed = 1, Unreliable = 2 }
	public enum MasterServerEvent { RegistrationFailedGameName = 0, RegistrationFailedGameType = 1, RegistrationFailedNoServer = 2, RegistrationSucceeded = 3, HostListReceived = 4 }
	public enum NetworkConnectionError {
		InternalDirectConnectFailed = -5, EmptyConnectTarget = -4, IncorrectParameters = -3, CreateSocketOrThreadFailure = -2,
		AlreadyConnectedToAnotherServer = -1, NoError = 0, ConnectionFailed = 15, TooManyConnectedPlayers = 18,
		RSAPublicKeyMismatch = 21, ConnectionBanned = 22, InvalidPassword = 23, NATTargetNotConnected = 69,
		NATTargetConnectionLost = 71, NATPunchthroughFailed = 73
	}

	public struct NetworkPlayer {
		internal int index;
		internal string guidValue;
		public NetworkPlayer(int index, string guid) { this.index = index; guidValue = guid; }
		public string ipAddress { get { return "127.0.0.1"; } }
		public string guid { get { return guidValue ?? ""; } }
		public static bool operator ==(NetworkPlayer a, NetworkPlayer b) { return a.index == b.index; }
		public static bool operator !=(NetworkPlayer a, NetworkPlayer b) { return a.index != b.index; }
		public override bool Equals(object other) { return other is NetworkPlayer p && p == this; }
		public override int GetHashCode() { return index; }
		public override string ToString() { return index.ToString(); }
	}

	public struct NetworkViewID {
		internal int id;
		internal int owner;
		public static NetworkViewID unassigned { get { return new NetworkViewID(); } }
		public bool isMine { get { return owner == Network.player.index; } }
		public static bool operator ==(NetworkViewID a, NetworkViewID b) { return a.id == b.id; }
		public static bool operator !=(NetworkViewID a, NetworkViewID b) { return a.id != b.id; }
		public override bool Equals(object other) { return other is NetworkViewID v && v == this; }
		public override int GetHashCode() { return id; }
		public override string ToString() { return "NetworkViewID " + id; }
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
			else if (read < values.Count) value = (T)values[read++];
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
		public void RPC(string name, RPCMode mode, params object[] args) {
			if (Network.peerType == NetworkPeerType.Disconnected) {
				Debug.LogError("Can't send RPC function since no connection was started.");
				return;
			}
		}
		public void RPC(string name, NetworkPlayer target, params object[] args) { RPC(name, RPCMode.Server, args); }
	}

	public class HostData {
		public string gameName { get; set; } = "";
		public string comment { get; set; } = "";
		public string guid { get; set; } = "";
	}

	public static class Network {
		static int nextViewId;
		public static NetworkPeerType peerType { get; internal set; }
		public static double time { get { return Time.realtimeSinceStartup; } }
		public static bool isServer { get { return peerType == NetworkPeerType.Server; } }
		public static bool isClient { get { return peerType == NetworkPeerType.Client; } }
		public static NetworkPlayer player { get; } = new NetworkPlayer(0, Guid.NewGuid().ToString("N").Substring(0, 20));
		public static int maxConnections { get; set; }
		public static string natFacilitatorIP { get; set; } = "";
		public static bool HavePublicAddress() { return false; }
		public static NetworkViewID AllocateViewID() { return new NetworkViewID { id = ++nextViewId, owner = player.index }; }
		public static NetworkConnectionError InitializeServer(int connections, int listenPort, bool useNat) {
			maxConnections = connections;
			return NetworkConnectionError.CreateSocketOrThreadFailure;
		}
		public static NetworkConnectionError Connect(string GUID) { return NetworkConnectionError.ConnectionFailed; }
		public static void Disconnect() { peerType = NetworkPeerType.Disconnected; }
		public static void CloseConnection(NetworkPlayer target, bool sendDisconnectionNotification) { }
		public static void RemoveRPCs(NetworkViewID viewID) { }
		public static void RemoveRPCs(NetworkPlayer playerToRemove) { }
		public static void Destroy(GameObject gameObject) { Object.Destroy(gameObject); }
		public static void Destroy(NetworkViewID viewID) { }
	}

	public static class MasterServer {
		public static string ipAddress { get; set; } = "";
		public static void RegisterHost(string gameTypeName, string gameName, string comment = "") { }
		public static void RequestHostList(string gameTypeName) { }
		public static HostData[] PollHostList() { return new HostData[0]; }
		public static void ClearHostList() { }
	}
}
