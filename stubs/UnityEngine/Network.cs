// Stand-in for the engine: the legacy networking, as a plain transport over TCP on loopback.
// One server and its clients; RPCs by name, buffered RPCs and network instantiation replayed to
// late joiners, state sync through BitStream at Network.sendRate. Any address other than this
// machine's fails as unreachable. There is no NAT punch-through, no encryption, no bandwidth
// or channel handling, and no view ID allocation beyond what the scripts need.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace UnityEngine
{
	/// <summary>
	/// Only four modes are defined here. Unity's legacy RPCMode also has OthersBuffered, so this
	/// stub can buffer RPCs only through AllBuffered.
	/// </summary>
	public enum RPCMode { Server = 0, Others = 1, All = 2, AllBuffered = 6 }

	public enum NetworkPeerType { Disconnected = 0, Server = 1, Client = 2, Connecting = 3 }

	/// <summary>
	/// Only a few of Unity's connection error codes exist in this stub.
	/// </summary>
	public enum NetworkConnectionError
	{
		NoError = 0, CreateSocketOrThreadFailure = -2, ConnectionFailed = 15, AlreadyConnectedToServer = 16,
		TooManyConnectedPlayers = 18, InvalidPassword = 23
	}

	public enum NetworkDisconnection { LostConnection = 20, DisconnectedFromServer = 21 }

	public enum ConnectionTesterStatus
	{
		Error = -2, Undetermined = -1, PrivateIPNoNATPunchthrough = 0, PrivateIPHasNATPunchThrough = 1,
		PublicIPIsConnectable = 2, PublicIPPortBlocked = 3, PublicIPNoServerStarted = 4
	}

	/// <summary>
	/// Only an index is kept. Unity's NetworkPlayer also reports the player's IP address and port,
	/// which this stub has no members for.
	/// </summary>
	public struct NetworkPlayer
	{
		internal int index;

		internal NetworkPlayer(int index) { this.index = index; }

		public static bool operator ==(NetworkPlayer a, NetworkPlayer b) => a.index == b.index;
		public static bool operator !=(NetworkPlayer a, NetworkPlayer b) => a.index != b.index;
		public override bool Equals(object o) => o is NetworkPlayer p && p.index == index;
		public override int GetHashCode() => index;
		public override string ToString() => index.ToString();
	}

	public struct NetworkMessageInfo
	{
		public NetworkPlayer sender;
		public double timestamp;
		public NetworkView networkView;
	}

	public sealed class BitStream
	{
		readonly BinaryWriter writer;
		readonly BinaryReader reader;

		internal BitStream(byte[] data)
		{
			if (data == null)
				writer = new BinaryWriter(new MemoryStream());
			else
				reader = new BinaryReader(new MemoryStream(data));
		}

		/// <summary>
		/// There is no isReading here, unlike Unity's BitStream, so scripts can only test
		/// isWriting.
		/// </summary>
		public bool isWriting => writer != null;
		internal byte[] data => ((MemoryStream)writer.BaseStream).ToArray();

		public void Serialize(ref int value) { if (isWriting) writer.Write(value); else value = reader.ReadInt32(); }
		public void Serialize(ref float value) { if (isWriting) writer.Write(value); else value = reader.ReadSingle(); }
		public void Serialize(ref bool value) { if (isWriting) writer.Write(value); else value = reader.ReadBoolean(); }

		public void Serialize(ref Vector3 value)
		{
			Serialize(ref value.x);
			Serialize(ref value.y);
			Serialize(ref value.z);
		}

		public void Serialize(ref Quaternion value)
		{
			Serialize(ref value.x);
			Serialize(ref value.y);
			Serialize(ref value.z);
			Serialize(ref value.w);
		}
	}

	/// <summary>
	/// Unlike Unity's NetworkView, this stub has no viewID or stateSynchronization member. Each
	/// send tick serializes every observed MonoBehaviour of a view this peer owns, and an observed
	/// component that is not a MonoBehaviour is never synced.
	/// </summary>
	public class NetworkView : Behaviour
	{
		public Component observed;
		public int group;
		internal int id;
		internal NetworkPlayer ownerPlayer;

		internal override void CopyFrom(Component source, Func<object, object> remap)
		{
			observed = (Component)remap(((NetworkView)source).observed);
			group = ((NetworkView)source).group;
		}

		/// <summary>Views built with a level are the server's.</summary>
		internal void SceneView(int viewId)
		{
			id = viewId;
			ownerPlayer = new NetworkPlayer(0);
		}

		public NetworkPlayer owner => ownerPlayer;
		public bool isMine => ownerPlayer == Network.player;

		public void RPC(string name, RPCMode mode, params object[] args) => Network.Rpc(this, name, (int)mode, -1, args);

		public void RPC(string name, NetworkPlayer target, params object[] args) => Network.Rpc(this, name, -1, target.index, args);
	}

	public static class Network
	{
		enum Kind : byte { Hello = 1, Welcome, Refuse, Rpc, Spawn, State, Destroy, Bye }

		sealed class Peer
		{
			public TcpClient tcp;
			public int player;
			public bool said;

			public void Send(byte[] frame)
			{
				try
				{
					lock (this)
					{
						NetworkStream s = tcp.GetStream();
						s.Write(BitConverter.GetBytes(frame.Length), 0, 4);
						s.Write(frame, 0, frame.Length);
					}
				}
				catch (Exception) { }
			}

			public void Read()
			{
				try
				{
					BinaryReader r = new BinaryReader(tcp.GetStream());
					while (true)
						inbox.Enqueue((this, r.ReadBytes(r.ReadInt32())));
				}
				catch (Exception) { }
				inbox.Enqueue((this, null));
			}
		}

		static readonly ConcurrentQueue<(Peer from, byte[] frame)> inbox = new ConcurrentQueue<(Peer, byte[])>();
		static readonly DateTime epoch = new DateTime(2020, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		static readonly Dictionary<int, Peer> clients = new Dictionary<int, Peer>();
		static readonly List<(byte[] frame, int sender, int group)> buffer = new List<(byte[], int, int)>();
		static TcpListener listener;
		static Peer server;
		static int maxConnections, nextPlayer, nextView;
		static double lastSync;

		public static NetworkPeerType peerType { get; private set; }
		public static NetworkPlayer player { get; private set; }
		public static bool isServer => peerType == NetworkPeerType.Server;
		/// <summary>One clock for every process on this machine.</summary>
		public static double time => (DateTime.UtcNow - epoch).TotalSeconds;
		public static float sendRate = 15;
		public static string incomingPassword = string.Empty;
		public static bool useNat;
		public static bool isMessageQueueRunning = true;
		public static int minimumAllocatableViewIDs;
		public static string natFacilitatorIP, connectionTesterIP;
		public static int natFacilitatorPort, connectionTesterPort;
		internal static int connections => clients.Count;
		internal static int maxPlayers => maxConnections;
		internal static int listenPort => listener == null ? 0 : ((IPEndPoint)listener.LocalEndpoint).Port;

		public static void InitializeSecurity() { }

		/// <summary>There is no address translation here: this machine connects directly.</summary>
		public static bool HavePublicAddress() => true;

		/// <summary>
		/// Always reports a connectable public address at once. Unity's test runs against the
		/// connection tester and returns Undetermined until it finishes.
		/// </summary>
		public static ConnectionTesterStatus TestConnection() => ConnectionTesterStatus.PublicIPIsConnectable;

		/// <summary>
		/// Also fixed here, without contacting a NAT facilitator or connection tester.
		/// </summary>
		public static ConnectionTesterStatus TestConnectionNAT() => ConnectionTesterStatus.PublicIPIsConnectable;

		/// <summary>Level prefixes and sending groups are not kept apart here.</summary>
		public static void SetLevelPrefix(int prefix) { }

		/// <summary>
		/// Does nothing here. In Unity, disabling a group stops this peer sending RPCs and state in
		/// that group.
		/// </summary>
		public static void SetSendingEnabled(int group, bool enabled) { }

		internal static bool IsLocal(string host) => host == "localhost" || IPAddress.TryParse(host, out IPAddress a) && IPAddress.IsLoopback(a);

		public static NetworkConnectionError InitializeServer(int connections, int listenPort)
		{
			try
			{
				// Network.useNat is never read when the server starts.
				listener = new TcpListener(IPAddress.Loopback, listenPort);
				listener.Start();
			}
			catch (SocketException e)
			{
				Debug.Log("Failed to initialize network interface: " + e.Message);
				listener = null;
				return NetworkConnectionError.CreateSocketOrThreadFailure;
			}
			TcpListener mine = listener;
			new Thread(() =>
			{
				try
				{
					while (true)
					{
						Peer p = new Peer { tcp = mine.AcceptTcpClient(), player = -1 };
						new Thread(p.Read) { IsBackground = true }.Start();
					}
				}
				catch (Exception) { }
			}) { IsBackground = true }.Start();
			maxConnections = connections;
			nextPlayer = 1;
			player = new NetworkPlayer(0);
			peerType = NetworkPeerType.Server;
			return NetworkConnectionError.NoError;
		}

		public static NetworkConnectionError Connect(string ip, int remotePort) => Connect(new[] { ip }, remotePort, string.Empty);

		public static NetworkConnectionError Connect(string ip, int remotePort, string password) => Connect(new[] { ip }, remotePort, password);

		public static NetworkConnectionError Connect(string[] ips, int remotePort) => Connect(ips, remotePort, string.Empty);

		/// <summary>OnConnectedToServer or OnFailedToConnect follows in a later frame.</summary>
		public static NetworkConnectionError Connect(string[] ips, int remotePort, string password)
		{
			if (peerType != NetworkPeerType.Disconnected)
				return NetworkConnectionError.AlreadyConnectedToServer;
			Peer p = new Peer { tcp = new TcpClient(), player = 0 };
			peerType = NetworkPeerType.Connecting;
			server = p;
			try
			{
				if (!ips.Any(IsLocal))
					throw new SocketException((int)SocketError.HostUnreachable);
				p.tcp.Connect(IPAddress.Loopback, remotePort);
			}
			catch (SocketException)
			{
				inbox.Enqueue((p, Frame(Kind.Refuse, w => w.Write((int)NetworkConnectionError.ConnectionFailed))));
				return NetworkConnectionError.NoError;
			}
			new Thread(p.Read) { IsBackground = true }.Start();
			p.Send(Frame(Kind.Hello, w => w.Write(password ?? string.Empty)));
			return NetworkConnectionError.NoError;
		}

		/// <summary>Closes every connection; OnDisconnectedFromServer runs here too.</summary>
		public static void Disconnect()
		{
			if (peerType == NetworkPeerType.Disconnected)
				return;
			foreach (Peer p in clients.Values.Concat(new[] { server }).Where(p => p != null))
				Close(p, true);
			listener?.Stop();
			listener = null;
			clients.Clear();
			buffer.Clear();
			server = null;
			peerType = NetworkPeerType.Disconnected;
			player = new NetworkPlayer(0);
			while (inbox.TryDequeue(out _)) { }
			Engine.Broadcast("OnDisconnectedFromServer", NetworkDisconnection.DisconnectedFromServer);
		}

		static void Close(Peer p, bool notify)
		{
			if (notify)
				p.Send(Frame(Kind.Bye, w => { }));
			p.tcp.Close();
		}

		public static void CloseConnection(NetworkPlayer target, bool sendDisconnectionNotification)
		{
			if (clients.TryGetValue(target.index, out Peer p))
				Close(p, sendDisconnectionNotification);
		}

		/// <summary>Drops the buffered messages that this player sent.</summary>
		public static void RemoveRPCs(NetworkPlayer sender) => buffer.RemoveAll(b => b.sender == sender.index);

		public static void RemoveRPCsInGroup(int group) => buffer.RemoveAll(b => b.group == group);

		/// <summary>Destroys the player's network instantiated objects on every peer.</summary>
		public static void DestroyPlayerObjects(NetworkPlayer owner)
		{
			foreach (NetworkView v in Views().Where(v => v.owner == owner && v.id >= 100000).ToList())
			{
				ToClients(Frame(Kind.Destroy, w => w.Write(v.id)), -1);
				Object.Destroy(v.transform.root.gameObject);
			}
		}

		/// <summary>Clones the prefab on every peer, now and for later joiners, owned by this player.</summary>
		public static Object Instantiate(Object prefab, Vector3 position, Quaternion rotation, int group)
		{
			if (peerType != NetworkPeerType.Server && peerType != NetworkPeerType.Client)
			{
				Debug.Log("Failed Network.Instantiate because we are not connected.");
				return null;
			}
			int viewId = (player.index + 1) * 100000 + ++nextView * 10;
			GameObject source = prefab as GameObject ?? ((Component)prefab).gameObject;
			double now = time;
			byte[] frame = Frame(Kind.Spawn, w =>
			{
				w.Write(source.name);
				w.Write(viewId);
				w.Write(player.index);
				Write(w, position);
				Write(w, rotation);
				w.Write(group);
				w.Write(now);
			});
			Relay(frame, player.index, group, true);
			return Spawn(source, viewId, player.index, position, rotation, now);
		}

		static GameObject Spawn(GameObject prefab, int viewId, int owner, Vector3 position, Quaternion rotation, double timestamp)
		{
			GameObject go = (GameObject)Engine.Clone(prefab, position, rotation);
			int n = 0;
			foreach (NetworkView v in go.transform.SelfAndDescendants().SelectMany(t => t.gameObject.components.OfType<NetworkView>()))
			{
				v.id = viewId + n++;
				v.ownerPlayer = new NetworkPlayer(owner);
			}
			NetworkMessageInfo info = new NetworkMessageInfo { sender = new NetworkPlayer(owner), timestamp = timestamp, networkView = go.networkView };
			foreach (Transform t in go.transform.SelfAndDescendants())
				foreach (MonoBehaviour s in t.gameObject.components.OfType<MonoBehaviour>().ToList())
					Engine.Call(s, "OnNetworkInstantiate", new object[] { info });
			return go;
		}

		static IEnumerable<NetworkView> Views() => Engine.scene.SelectMany(g => g.components.OfType<NetworkView>()).Where(v => Object.Alive(v)).ToList();

		internal static void Rpc(NetworkView view, string name, int mode, int target, object[] args)
		{
			if (peerType != NetworkPeerType.Server && peerType != NetworkPeerType.Client)
			{
				Debug.Log("Can't send RPC function since no connection was started.");
				return;
			}
			double now = time;
			byte[] frame = Frame(Kind.Rpc, w =>
			{
				w.Write(view.id);
				w.Write(name);
				w.Write(mode);
				w.Write(target);
				w.Write(player.index);
				w.Write(now);
				w.Write(args.Length);
				foreach (object a in args)
					Write(w, a);
			});
			bool all = mode == (int)RPCMode.All || mode == (int)RPCMode.AllBuffered;
			if (all || target == player.index || mode == (int)RPCMode.Server && isServer)
				Deliver(view, name, args, player.index, now);
			if (isServer)
				Route(frame, mode, target, 0, view.group);
			else if (target != player.index)
				server.Send(frame);
		}

		/// <summary>On the server: sends a message on to the clients it is meant for, and buffers it where asked.</summary>
		static void Route(byte[] frame, int mode, int target, int sender, int group)
		{
			if (target > 0 && clients.TryGetValue(target, out Peer p))
				p.Send(frame);
			else if (mode == (int)RPCMode.All || mode == (int)RPCMode.AllBuffered || mode == (int)RPCMode.Others)
				ToClients(frame, sender);
			if (mode == (int)RPCMode.AllBuffered)
				buffer.Add((frame, sender, group));
		}

		static void ToClients(byte[] frame, int except)
		{
			foreach (Peer p in clients.Values.Where(p => p.player != except).ToList())
				p.Send(frame);
		}

		/// <summary>From here to the others: the server sends to its clients, a client to its server.</summary>
		static void Relay(byte[] frame, int sender, int group, bool buffered)
		{
			if (isServer)
			{
				ToClients(frame, sender);
				if (buffered)
					buffer.Add((frame, sender, group));
			}
			else
				server.Send(frame);
		}

		static void Deliver(NetworkView view, string name, object[] args, int sender, double timestamp)
		{
			NetworkMessageInfo info = new NetworkMessageInfo { sender = new NetworkPlayer(sender), timestamp = timestamp, networkView = view };
			bool found = false;
			foreach (MonoBehaviour s in view.gameObject.components.OfType<MonoBehaviour>().ToList())
				found |= Engine.Call(s, name, args, info);
			if (!found)
				Debug.Log("RPC call failed because the function '" + name + "' does not exist in any script attached to'" + view.name + "'");
		}

		/// <summary>Handles what arrived, unless the message queue is held.</summary>
		internal static void Poll()
		{
			while (isMessageQueueRunning && inbox.TryDequeue(out (Peer from, byte[] frame) m))
			{
				if (m.frame == null)
					Closed(m.from);
				else if (m.from == server || clients.TryGetValue(m.from.player, out Peer known) && known == m.from || m.frame[0] == (byte)Kind.Hello)
					Handle(m.from, new BinaryReader(new MemoryStream(m.frame)));
			}
		}

		static void Closed(Peer p)
		{
			if (isServer && clients.TryGetValue(p.player, out Peer known) && known == p)
			{
				clients.Remove(p.player);
				Engine.Broadcast("OnPlayerDisconnected", new NetworkPlayer(p.player));
			}
			else if (p == server && peerType == NetworkPeerType.Client)
			{
				server = null;
				peerType = NetworkPeerType.Disconnected;
				player = new NetworkPlayer(0);
				Engine.Broadcast("OnDisconnectedFromServer", p.said ? NetworkDisconnection.DisconnectedFromServer : NetworkDisconnection.LostConnection);
			}
		}

		static void Handle(Peer from, BinaryReader r)
		{
			switch ((Kind)r.ReadByte())
			{
				case Kind.Hello:
					string password = r.ReadString();
					if (incomingPassword.Length > 0 && password != incomingPassword)
						Refuse(from, NetworkConnectionError.InvalidPassword);
					else if (clients.Count >= maxConnections)
						Refuse(from, NetworkConnectionError.TooManyConnectedPlayers);
					else
					{
						from.player = nextPlayer++;
						clients[from.player] = from;
						from.Send(Frame(Kind.Welcome, w => w.Write(from.player)));
						foreach (var b in buffer.ToList())
							from.Send(b.frame);
						Engine.Broadcast("OnPlayerConnected", new NetworkPlayer(from.player));
					}
					break;
				case Kind.Welcome:
					player = new NetworkPlayer(r.ReadInt32());
					peerType = NetworkPeerType.Client;
					break;
				case Kind.Refuse:
					NetworkConnectionError error = (NetworkConnectionError)r.ReadInt32();
					from.tcp.Close();
					server = null;
					peerType = NetworkPeerType.Disconnected;
					Engine.Broadcast("OnFailedToConnect", error);
					break;
				case Kind.Rpc:
					int viewId = r.ReadInt32();
					string name = r.ReadString();
					int mode = r.ReadInt32(), target = r.ReadInt32(), sender = r.ReadInt32();
					double stamp = r.ReadDouble();
					object[] args = new object[r.ReadInt32()];
					for (int i = 0; i < args.Length; i++)
						args[i] = Read(r);
					NetworkView view = Views().FirstOrDefault(v => v.id == viewId);
					if (isServer)
						Route(((MemoryStream)r.BaseStream).ToArray(), mode, target, from.player, view ? view.group : 0);
					if (target > 0 && isServer)
						break;
					if (view)
						Deliver(view, name, args, isServer ? from.player : sender, stamp);
					else
						Debug.Log("Could't invoke RPC function '" + name + "' because the networkView '" + viewId + "' doesn't exist");
					break;
				case Kind.Spawn:
					string prefab = r.ReadString();
					int spawnId = r.ReadInt32(), owner = r.ReadInt32();
					Vector3 pos = (Vector3)Read(r);
					Quaternion rot = (Quaternion)Read(r);
					int group = r.ReadInt32();
					double when = r.ReadDouble();
					if (isServer)
						Relay(((MemoryStream)r.BaseStream).ToArray(), from.player, group, true);
					Spawn(Engine.assets.First(a => a.name == prefab && a.transform.parent == null), spawnId, owner, pos, rot, when);
					break;
				case Kind.State:
					int stateId = r.ReadInt32(), from2 = r.ReadInt32();
					double at = r.ReadDouble();
					byte[] data = r.ReadBytes(r.ReadInt32());
					if (isServer)
						Relay(((MemoryStream)r.BaseStream).ToArray(), from.player, 0, false);
					NetworkView synced = Views().FirstOrDefault(v => v.id == stateId);
					if (synced && synced.observed is MonoBehaviour observer)
						Engine.Call(observer, "OnSerializeNetworkView", new object[] { new BitStream(data) },
							new NetworkMessageInfo { sender = new NetworkPlayer(from2), timestamp = at, networkView = synced });
					break;
				case Kind.Destroy:
					int gone = r.ReadInt32();
					foreach (NetworkView v in Views().Where(v => v.id == gone))
						Object.Destroy(v.transform.root.gameObject);
					break;
				case Kind.Bye:
					from.said = true;
					break;
			}
		}

		static void Refuse(Peer p, NetworkConnectionError error)
		{
			p.Send(Frame(Kind.Refuse, w => w.Write((int)error)));
			p.tcp.Close();
		}

		/// <summary>Each frame: the owner's views write their state at sendRate; the master server hears of player changes.</summary>
		internal static void Tick()
		{
			MasterServer.Tick();
			bool peers = isServer ? clients.Count > 0 : peerType == NetworkPeerType.Client;
			if (!peers || time - lastSync < 1.0 / sendRate)
				return;
			lastSync = time;
			foreach (NetworkView v in Views().Where(v => v.isMine && v.observed is MonoBehaviour && v.gameObject.activeInHierarchy))
			{
				BitStream stream = new BitStream(null);
				double now = time;
				Engine.Call((MonoBehaviour)v.observed, "OnSerializeNetworkView", new object[] { stream },
					new NetworkMessageInfo { sender = player, timestamp = now, networkView = v });
				byte[] data = stream.data;
				Relay(Frame(Kind.State, w =>
				{
					w.Write(v.id);
					w.Write(player.index);
					w.Write(now);
					w.Write(data.Length);
					w.Write(data);
				}), player.index, 0, false);
			}
		}

		static byte[] Frame(Kind kind, Action<BinaryWriter> fill)
		{
			MemoryStream m = new MemoryStream();
			BinaryWriter w = new BinaryWriter(m);
			w.Write((byte)kind);
			fill(w);
			return m.ToArray();
		}

		static void Write(BinaryWriter w, object value)
		{
			switch (value)
			{
				case int i: w.Write((byte)1); w.Write(i); break;
				case float f: w.Write((byte)2); w.Write(f); break;
				case bool b: w.Write((byte)3); w.Write(b); break;
				case string s: w.Write((byte)4); w.Write(s); break;
				case Vector3 v: w.Write((byte)5); w.Write(v.x); w.Write(v.y); w.Write(v.z); break;
				case Quaternion q: w.Write((byte)6); w.Write(q.x); w.Write(q.y); w.Write(q.z); w.Write(q.w); break;
				case NetworkPlayer p: w.Write((byte)7); w.Write(p.index); break;
				default: throw new ArgumentException("RPC parameters of type " + value?.GetType() + " can't be sent");
			}
		}

		static object Read(BinaryReader r)
		{
			switch (r.ReadByte())
			{
				case 1: return r.ReadInt32();
				case 2: return r.ReadSingle();
				case 3: return r.ReadBoolean();
				case 4: return r.ReadString();
				case 5: return new Vector3(r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
				case 6: return new Quaternion(r.ReadSingle(), r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
				default: return new NetworkPlayer(r.ReadInt32());
			}
		}

		internal static void Reset()
		{
			if (peerType != NetworkPeerType.Disconnected)
				Disconnect();
			isMessageQueueRunning = true;
			incomingPassword = string.Empty;
		}
	}
}
