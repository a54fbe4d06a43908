// Stand-in for the engine's network transport: TCP on 127.0.0.1 in a star (clients talk to the server, which routes
// on), frames of an int32 length then a kind byte and its fields (BinaryWriter: little-endian, strings UTF-8 with their
// length). Sockets are read on background threads; what they bring is queued and handled on the main thread at the
// start of a frame (Engine.Step), as are the master server's answers. The server keeps buffered RPCs as sent and
// replays them to each joiner right after its welcome. Owners send their views' states every fourth frame (15 a second).
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine {
	enum Wire : byte {
		Join = 1,       // client to server: its guid
		Welcome = 2,    // server to client: the client's player index, the server's guid, the server's Network.time
		Refuse = 3,     // server to client: a NetworkConnectionError
		Rpc = 4,        // view id, name, mode, target player (-1: by mode), sender, timestamp, arguments
		State = 5,      // view id, sender, timestamp, the values of the owner's BitStream
		Destroy = 6,    // view id
		RemoveRpcs = 7, // by view id (true) or by sending player, the id
		Bye = 8         // either side: the connection ends on purpose
	}

	// One TCP connection: a background thread reads its frames and queues them; the main thread writes.
	sealed class Peer {
		readonly TcpClient client;
		readonly NetworkStream stream;
		internal NetworkPlayer player;
		internal bool joined;

		internal Peer(TcpClient client) {
			this.client = client;
			client.NoDelay = true;
			stream = client.GetStream();
		}

		internal void Start() { new Thread(Read) { IsBackground = true }.Start(); }

		void Read() {
			BinaryReader reader = new BinaryReader(stream);
			try {
				while (true) {
					int length = reader.ReadInt32();
					byte[] frame = reader.ReadBytes(length);
					if (frame.Length < length) break;
					NetworkTransport.Post(() => NetworkTransport.Receive(this, frame));
				}
			} catch (Exception) { }
			NetworkTransport.Post(() => NetworkTransport.Closed(this));
			client.Close();
		}

		internal void Send(byte[] frame) {
			byte[] data = new byte[frame.Length + 4];
			BinaryPrimitives.WriteInt32LittleEndian(data, frame.Length);
			frame.CopyTo(data, 4);
			try { stream.Write(data, 0, data.Length); } catch (Exception) { }
		}

		// Ends sending; the reader closes the socket when the other side has closed too.
		internal void Close() {
			try { client.Client.Shutdown(SocketShutdown.Send); } catch (Exception) { }
		}
	}

	static class NetworkTransport {
		struct Call {
			public int view, target;
			public string name;
			public RPCMode mode;
			public NetworkPlayer sender;
			public double timestamp;
			public object[] args;
		}

		static readonly Queue<Action> inbox = new Queue<Action>();
		// Real time: the frames' pace while networking, and Network.time (with the offset that the welcome sets).
		internal static readonly Stopwatch clock = Stopwatch.StartNew();
		static readonly List<Peer> clients = new List<Peer>();
		static readonly List<(int view, int sender, byte[] frame)> buffered = new List<(int, int, byte[])>();
		static readonly Dictionary<Type, MethodInfo> serializers = new Dictionary<Type, MethodInfo>();
		static TcpListener listener;
		static Peer server;
		static int attempt, nextPlayer, sceneIds;
		static double frameDue;
		internal static double timeOffset;
		internal static int port;

		static bool Connected { get { return Network.isServer || Network.isClient; } }
		internal static int PlayerCount() { return clients.Count(c => c.joined); }

		/// <summary>Queues work for the main thread's next Update (any thread).</summary>
		internal static void Post(Action action) { lock (inbox) inbox.Enqueue(action); }

		// Engine.Step, after BeforeFrame: a peer keeps to real time (a frame at least 1/60 s) while networking, handles
		// what has arrived, and sends its views' states.
		internal static void Update() {
			// While networking, this sleeps so that a frame lasts at least 1/60 s, tying the
			// game's frame rate to real time; the engine's networking does not hold frames back
			// like this.
			if (Network.peerType != NetworkPeerType.Disconnected) {
				double now = clock.Elapsed.TotalSeconds;
				if (frameDue > now) Thread.Sleep(TimeSpan.FromSeconds(frameDue - now));
				frameDue = Math.Max(frameDue, now) + 1.0 / 60;
			}
			while (true) {
				Action action;
				lock (inbox) {
					if (inbox.Count == 0) break;
					action = inbox.Dequeue();
				}
				try { action(); } catch (Exception e) { Debug.LogException(e); }
			}
			// The rate of state updates is fixed here at every fourth frame, where the engine lets
			// Network.sendRate set it (15 a second by default).
			if (Connected && Time.frameCount % 4 == 0) SendStates();
		}

		// Engine.LoadScene, after a scene is built: its network views get ids 1, 2, ... in build order, counted again
		// from 1 at each load that replaces the scene, so every peer gives a scene's views the same ids.
		internal static void SceneBuilt(IEnumerable<GameObject> made, bool additive) {
			if (!additive) sceneIds = 0;
			foreach (GameObject go in made)
				foreach (Component c in go.components)
					if (c is NetworkView view) view.viewID = new NetworkViewID { id = ++sceneIds };
		}

		internal static NetworkConnectionError Listen(int listenPort) {
			if (Network.peerType != NetworkPeerType.Disconnected) return NetworkConnectionError.AlreadyConnectedToAnotherServer;
			TcpListener l = new TcpListener(IPAddress.Loopback, listenPort);
			try {
				l.Start();
			} catch (SocketException) {
				Debug.LogError("Failed to initialize network interface. Is the listen port already in use?");
				return NetworkConnectionError.CreateSocketOrThreadFailure;
			}
			listener = l;
			port = ((IPEndPoint)l.LocalEndpoint).Port;
			nextPlayer = 0;
			Network.peerType = NetworkPeerType.Server;
			Task.Run(() => Accept(l));
			Post(() => { if (listener == l) Engine.Broadcast("OnServerInitialized"); });
			return NetworkConnectionError.NoError;
		}

		static async Task Accept(TcpListener l) {
			try {
				while (true) {
					Peer peer = new Peer(await l.AcceptTcpClientAsync());
					Post(() => { if (listener == l) clients.Add(peer); else peer.Close(); });
					peer.Start();
				}
			} catch (Exception) { }
		}

		internal static NetworkConnectionError Connect(string guid) {
			if (Network.peerType != NetworkPeerType.Disconnected) return NetworkConnectionError.AlreadyConnectedToAnotherServer;
			Network.peerType = NetworkPeerType.Connecting;
			int current = ++attempt;
			MasterServer.FindHost(guid, host => {
				if (current != attempt) return;
				if (host == null) {
					Failed(NetworkConnectionError.ConnectionFailed);
					return;
				}
				Task.Run(async () => {
					TcpClient tcp = new TcpClient(AddressFamily.InterNetwork);
					try {
						await tcp.ConnectAsync(host.ip, host.port);
						Peer peer = new Peer(tcp);
						Post(() => Joining(current, peer));
					} catch (Exception) {
						tcp.Close();
						Post(() => { if (current == attempt) Failed(NetworkConnectionError.ConnectionFailed); });
					}
				});
			});
			return NetworkConnectionError.NoError;
		}

		static void Joining(int current, Peer peer) {
			peer.Start();
			if (current != attempt) {
				peer.Close();
				return;
			}
			server = peer;
			peer.Send(Frame(Wire.Join, w => w.Write(Network.player.guid)));
		}

		internal static void Disconnect() {
			NetworkPeerType was = Network.peerType;
			if (was == NetworkPeerType.Disconnected) return;
			foreach (Peer peer in was == NetworkPeerType.Server ? clients.ToArray() : new[] { server }) peer?.Send(Frame(Wire.Bye, null));
			if (was == NetworkPeerType.Server) MasterServer.Unregister();
			Reset();
			if (was != NetworkPeerType.Connecting) Engine.Broadcast("OnDisconnectedFromServer", NetworkDisconnection.Disconnected);
		}

		internal static void CloseConnection(int index, bool notify) {
			Peer peer = Network.isServer ? clients.Find(c => c.joined && c.player.index == index) : null;
			if (peer == null) return;
			if (notify) peer.Send(Frame(Wire.Bye, null));
			clients.Remove(peer);
			peer.Close();
			Post(() => {
				Engine.Broadcast("OnPlayerDisconnected", peer.player);
				MasterServer.SendRegistration();
			});
		}

		internal static void RemoveRpcs(bool byView, int id) {
			if (Network.isClient) server.Send(Frame(Wire.RemoveRpcs, w => { w.Write(byView); w.Write(id); }));
			else buffered.RemoveAll(b => (byView ? b.view : b.sender) == id);
		}

		internal static void Destroy(int id) {
			NetworkView view = FindView(id);
			if (view != null) Object.Destroy(view.gameObject);
			else Debug.LogError("Couldn't destroy object because the associate network view was not found");
			if (!Connected) return;
			byte[] frame = Frame(Wire.Destroy, w => w.Write(id));
			if (Network.isClient) server.Send(frame);
			else Forward(frame, null);
		}

		internal static void Rpc(NetworkView view, string name, RPCMode mode, int target, object[] args) {
			if (!Connected) {
				Debug.LogError("Can't send RPC function since no connection was started.");
				return;
			}
			if (view.viewID == NetworkViewID.unassigned) {
				Debug.LogError("Can't send RPC function '" + name + "' through a network view whose view ID is unassigned.");
				return;
			}
			Call call = new Call { view = view.viewID.id, name = name, mode = mode, target = target, sender = Network.player, timestamp = Network.time, args = args ?? new object[0] };
			byte[] frame;
			try {
				frame = Frame(Wire.Rpc, w => WriteCall(w, call));
			} catch (ArgumentException e) {
				Debug.LogError(e.Message);
				return;
			}
			bool all = mode == RPCMode.All || mode == RPCMode.AllBuffered;
			if (target == Network.player.index || (target < 0 && (all || (mode == RPCMode.Server && Network.isServer)))) Invoke(view, call);
			if (target == Network.player.index) return;
			if (Network.isClient) server.Send(frame);
			else if (target >= 0) SendTo(target, frame);
			else if (mode != RPCMode.Server) {
				Forward(frame, null);
				if (mode == RPCMode.OthersBuffered || mode == RPCMode.AllBuffered) buffered.Add((call.view, call.sender.index, frame));
			}
		}

		internal static void Receive(Peer peer, byte[] frame) {
			BinaryReader r = new BinaryReader(new MemoryStream(frame));
			Wire kind = (Wire)r.ReadByte();
			if (peer == server && server != null) FromServer(kind, r);
			else if (clients.Contains(peer)) FromClient(peer, kind, r, frame);
		}

		static void FromServer(Wire kind, BinaryReader r) {
			if (kind == Wire.Welcome && Network.peerType == NetworkPeerType.Connecting) {
				Network.SetPlayerIndex(r.ReadInt32());
				server.player = new NetworkPlayer(0, r.ReadString());
				timeOffset = r.ReadDouble() - clock.Elapsed.TotalSeconds;
				Network.peerType = NetworkPeerType.Client;
				Engine.Broadcast("OnConnectedToServer");
			} else if (kind == Wire.Refuse) {
				Failed((NetworkConnectionError)r.ReadInt32());
			} else if (kind == Wire.Bye) {
				if (Network.peerType == NetworkPeerType.Connecting) Failed(NetworkConnectionError.ConnectionFailed);
				else Ended(NetworkDisconnection.Disconnected);
			} else if (Network.isClient) {
				Apply(kind, r);
			}
		}

		static void FromClient(Peer peer, Wire kind, BinaryReader r, byte[] frame) {
			if (kind == Wire.Join && !peer.joined) {
				Join(peer, r.ReadString());
			} else if (!peer.joined) {
				return;
			} else if (kind == Wire.Rpc) {
				Call call = ReadCall(r);
				if (call.target > 0) SendTo(call.target, frame);
				else if (call.target < 0 && call.mode != RPCMode.Server) {
					Forward(frame, peer);
					if (call.mode == RPCMode.OthersBuffered || call.mode == RPCMode.AllBuffered) buffered.Add((call.view, peer.player.index, frame));
				}
				if (call.target <= 0) Execute(call);
			} else if (kind == Wire.State || kind == Wire.Destroy) {
				Forward(frame, peer);
				Apply(kind, r);
			} else if (kind == Wire.RemoveRpcs) {
				RemoveRpcs(r.ReadBoolean(), r.ReadInt32());
			} else if (kind == Wire.Bye) {
				ClientGone(peer);
			}
		}

		static void Join(Peer peer, string guid) {
			if (PlayerCount() >= Network.maxConnections) {
				peer.Send(Frame(Wire.Refuse, w => w.Write((int)NetworkConnectionError.TooManyConnectedPlayers)));
				clients.Remove(peer);
				peer.Close();
				return;
			}
			peer.joined = true;
			peer.player = new NetworkPlayer(++nextPlayer, guid);
			peer.Send(Frame(Wire.Welcome, w => { w.Write(peer.player.index); w.Write(Network.player.guid); w.Write(Network.time); }));
			foreach (var b in buffered) peer.Send(b.frame);
			Engine.Broadcast("OnPlayerConnected", peer.player);
			MasterServer.SendRegistration();
		}

		internal static void Closed(Peer peer) {
			if (peer != server || server == null) ClientGone(peer);
			else if (Network.peerType == NetworkPeerType.Connecting) Failed(NetworkConnectionError.ConnectionFailed);
			else Ended(NetworkDisconnection.LostConnection);
		}

		static void ClientGone(Peer peer) {
			if (!clients.Remove(peer)) return;
			peer.Close();
			if (!peer.joined) return;
			Engine.Broadcast("OnPlayerDisconnected", peer.player);
			MasterServer.SendRegistration();
		}

		static void Failed(NetworkConnectionError error) {
			Reset();
			Engine.Broadcast("OnFailedToConnect", error);
		}

		static void Ended(NetworkDisconnection how) {
			Reset();
			Engine.Broadcast("OnDisconnectedFromServer", how);
		}

		static void Reset() {
			attempt++;
			listener?.Stop();
			listener = null;
			foreach (Peer peer in clients) peer.Close();
			clients.Clear();
			server?.Close();
			server = null;
			buffered.Clear();
			timeOffset = 0;
			Network.SetPlayerIndex(0);
			Network.peerType = NetworkPeerType.Disconnected;
		}

		static void SendTo(int index, byte[] frame) {
			foreach (Peer peer in clients) if (peer.joined && peer.player.index == index) peer.Send(frame);
		}

		static void Forward(byte[] frame, Peer except) {
			foreach (Peer peer in clients.ToArray()) if (peer.joined && peer != except) peer.Send(frame);
		}

		static void Apply(Wire kind, BinaryReader r) {
			if (kind == Wire.Rpc) {
				Execute(ReadCall(r));
			} else if (kind == Wire.Destroy) {
				NetworkView view = FindView(r.ReadInt32());
				if (view != null) Object.Destroy(view.gameObject);
			} else if (kind == Wire.State) {
				NetworkView view = FindView(r.ReadInt32());
				NetworkMessageInfo info = new NetworkMessageInfo { sender = ReadPlayer(r), timestamp = r.ReadDouble(), networkView = view };
				object[] values = ReadValues(r);
				MonoBehaviour script = view?.observed as MonoBehaviour;
				MethodInfo serialize = script ? Serializer(script.GetType()) : null;
				if (serialize == null || view.isMine) return;
				BitStream stream = new BitStream();
				stream.values.AddRange(values);
				CallMethod(script, serialize, new object[] { stream, info });
			}
		}

		static void SendStates() {
			if (Network.isServer && PlayerCount() == 0) return;
			foreach (GameObject go in Engine.LiveObjects()) {
				if (!go.activeInHierarchy) continue;
				foreach (Component c in go.components.ToArray()) {
					NetworkView view = c as NetworkView;
					if (view == null || !view.enabled || view.viewID == NetworkViewID.unassigned || !view.isMine) continue;
					MonoBehaviour script = view.observed as MonoBehaviour;
					MethodInfo serialize = script ? Serializer(script.GetType()) : null;
					if (serialize == null || view.stateSynchronization == NetworkStateSynchronization.Off) continue;
					BitStream stream = new BitStream { isWriting = true };
					NetworkMessageInfo info = new NetworkMessageInfo { sender = Network.player, timestamp = Network.time, networkView = view };
					CallMethod(script, serialize, new object[] { stream, info });
					if (stream.values.Count == 0 || !Connected) continue;
					byte[] frame = Frame(Wire.State, w => {
						w.Write(view.viewID.id);
						WritePlayer(w, info.sender);
						w.Write(info.timestamp);
						WriteValues(w, stream.values);
					});
					if (Network.isClient) server.Send(frame);
					else Forward(frame, null);
				}
			}
		}

		static MethodInfo Serializer(Type type) {
			MethodInfo found;
			if (serializers.TryGetValue(type, out found)) return found;
			for (Type t = type; t != null && found == null; t = t.BaseType)
				found = t.GetMethod("OnSerializeNetworkView", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
					null, new[] { typeof(BitStream), typeof(NetworkMessageInfo) }, null);
			return serializers[type] = found;
		}

		static NetworkView FindView(int id) {
			foreach (GameObject go in Engine.LiveObjects())
				foreach (Component c in go.components)
					if (c is NetworkView view && !view.destroyed && view.viewID.id == id) return view;
			return null;
		}

		static void Execute(Call call) {
			NetworkView view = FindView(call.view);
			if (view == null) Debug.LogError("View ID " + new NetworkViewID { id = call.view } + " not found during lookup. Strange behaviour may occur");
			else Invoke(view, call);
		}

		// Calls the RPC on each script of the view's object that has an [RPC] method of that name taking these arguments.
		static void Invoke(NetworkView view, Call call) {
			NetworkMessageInfo info = new NetworkMessageInfo { timestamp = call.timestamp, sender = call.sender, networkView = view };
			bool found = false;
			foreach (Component c in view.gameObject.components.ToArray()) {
				MethodInfo m = c is MonoBehaviour && !c.destroyed ? FindRpc(c.GetType(), call.name, call.args) : null;
				if (m == null) continue;
				found = true;
				object[] args = call.args;
				if (m.GetParameters().Length > args.Length) args = args.Append(info).ToArray();
				CallMethod(c, m, args);
			}
			if (!found) Debug.LogError("RPC call failed because the function '" + call.name + "' does not exist in any script attached to'" + view.gameObject.name + "'");
		}

		static MethodInfo FindRpc(Type type, string name, object[] args) {
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType) {
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (m.Name != name || !m.IsDefined(typeof(RPC), false)) continue;
					ParameterInfo[] ps = m.GetParameters();
					int n = ps.Length;
					if (n == args.Length + 1 && ps[n - 1].ParameterType == typeof(NetworkMessageInfo)) n--;
					bool fits = n == args.Length;
					for (int i = 0; i < n && fits; i++)
						fits = args[i] == null ? !ps[i].ParameterType.IsValueType : ps[i].ParameterType.IsInstanceOfType(args[i]);
					if (fits) return m;
				}
			}
			return null;
		}

		static void CallMethod(object target, MethodInfo m, object[] args) {
			try {
				m.Invoke(target, args);
			} catch (TargetInvocationException e) {
				Debug.LogException(e.InnerException);
			}
		}

		static byte[] Frame(Wire kind, Action<BinaryWriter> write) {
			MemoryStream m = new MemoryStream();
			BinaryWriter w = new BinaryWriter(m);
			w.Write((byte)kind);
			write?.Invoke(w);
			w.Flush();
			return m.ToArray();
		}

		static void WriteCall(BinaryWriter w, Call call) {
			w.Write(call.view);
			w.Write(call.name);
			w.Write((int)call.mode);
			w.Write(call.target);
			WritePlayer(w, call.sender);
			w.Write(call.timestamp);
			WriteValues(w, call.args);
		}

		static Call ReadCall(BinaryReader r) {
			return new Call { view = r.ReadInt32(), name = r.ReadString(), mode = (RPCMode)r.ReadInt32(), target = r.ReadInt32(), sender = ReadPlayer(r), timestamp = r.ReadDouble(), args = ReadValues(r) };
		}

		static void WritePlayer(BinaryWriter w, NetworkPlayer p) {
			w.Write(p.index);
			w.Write(p.guid);
		}

		static NetworkPlayer ReadPlayer(BinaryReader r) { return new NetworkPlayer(r.ReadInt32(), r.ReadString()); }

		// Each value: a type byte, then the value.
		static void WriteValues(BinaryWriter w, IList<object> values) {
			w.Write(values.Count);
			foreach (object v in values) {
				switch (v) {
					case null: w.Write((byte)0); break;
					case int i: w.Write((byte)1); w.Write(i); break;
					case float f: w.Write((byte)2); w.Write(f); break;
					case bool b: w.Write((byte)3); w.Write(b); break;
					case string s: w.Write((byte)4); w.Write(s); break;
					case Vector3 p: w.Write((byte)5); w.Write(p.x); w.Write(p.y); w.Write(p.z); break;
					case Quaternion q: w.Write((byte)6); w.Write(q.x); w.Write(q.y); w.Write(q.z); w.Write(q.w); break;
					case NetworkViewID id: w.Write((byte)7); w.Write(id.id); w.Write(id.owner); break;
					case NetworkPlayer p: w.Write((byte)8); WritePlayer(w, p); break;
					case byte[] bytes: w.Write((byte)9); w.Write(bytes.Length); w.Write(bytes); break;
					default: throw new ArgumentException("An RPC argument of type " + v.GetType().Name + " can't be sent over the network.");
				}
			}
		}

		static object[] ReadValues(BinaryReader r) {
			object[] values = new object[r.ReadInt32()];
			for (int i = 0; i < values.Length; i++) {
				switch (r.ReadByte()) {
					case 1: values[i] = r.ReadInt32(); break;
					case 2: values[i] = r.ReadSingle(); break;
					case 3: values[i] = r.ReadBoolean(); break;
					case 4: values[i] = r.ReadString(); break;
					case 5: values[i] = new Vector3(r.ReadSingle(), r.ReadSingle(), r.ReadSingle()); break;
					case 6: values[i] = new Quaternion(r.ReadSingle(), r.ReadSingle(), r.ReadSingle(), r.ReadSingle()); break;
					case 7: values[i] = new NetworkViewID { id = r.ReadInt32(), owner = r.ReadInt32() }; break;
					case 8: values[i] = ReadPlayer(r); break;
					case 9: values[i] = r.ReadBytes(r.ReadInt32()); break;
				}
			}
			return values;
		}
	}
}
