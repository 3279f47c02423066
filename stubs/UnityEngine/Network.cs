// Stand-in for Unity's legacy networking (Network, NetworkView, NetworkPlayer, [RPC]): real TCP on
// the loopback, one text line per RPC ("name base64(utf8 argument)"); every RPC carries one string.
//
// Peers. Unity's Network is static: one peer per process. Tests need a display (server) and a remote
// (client) in one process, so Network keeps several peers, numbered, and Network.localPeer (not
// Unity's; default 0, so a program with one peer never touches it) picks the peer that the static
// members (peerType, isServer, InitializeServer, Connect, ...) and the Bonjour stand-in speak for.
// A NetworkView belongs to the peer that was localPeer when the view was created.
// - Messages for a peer (OnServerInitialized, OnPlayerConnected(NetworkPlayer),
//   OnPlayerDisconnected(NetworkPlayer), OnConnectedToServer, OnFailedToConnect(NetworkConnectionError),
//   OnDisconnectedFromServer(NetworkDisconnection), and Bonjour's) go, as SendMessage does, to every
//   active GameObject except those holding another peer's NetworkView.
// - RPCs go to the components on the objects of the receiving peer's NetworkViews: the method is found
//   by name, public or private, and called with (string, NetworkMessageInfo{sender}).
// - While a peer's message or RPC runs, localPeer is that peer.
//
// Frames. Socket threads queue what arrives; a hidden runner (GameObject "NetworkRunner", made on first
// use) delivers the queue on the main thread in its Update. Before that it waits (at most 1 s) until
// the connections whose two ends are both in this process have nothing in flight, so what one peer of
// this process sends reaches the other in a known frame. Destroying the runner (EngineLoop.Reset)
// closes every socket and forgets every peer.
//
// Identity. The server is player 0 ("127.0.0.1"); each connection the server accepts gets the next
// index and the ipAddress "127.0.0.1:<client's port>", unique per connection. RPCMode.Server (and a
// client's Others) goes to the server; a server's Others goes to every client; RPC(name, player) goes
// to that player's connection and is dropped if there is none (a default NetworkPlayer, say).
// Connect reaches loopback addresses only; any other ends in OnFailedToConnect.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;

namespace UnityEngine
{
	public enum NetworkPeerType { Disconnected = 0, Server = 1, Client = 2, Connecting = 3 }
	public enum NetworkConnectionError { NoError = 0, CreateSocketOrThreadFailure = -2, EmptyConnectTarget = -4, ConnectionFailed = 15, AlreadyConnectedToServer = 16 }
	public enum NetworkDisconnection { Disconnected = 19, LostConnection = 20 }
	public enum NetworkStateSynchronization { Off = 0, ReliableDeltaCompressed = 1, Unreliable = 2 }
	public enum RPCMode { Server = 0, Others = 1 }

	[AttributeUsage(AttributeTargets.Method)]
	public sealed class RPC : Attribute
	{
	}

	public struct NetworkPlayer
	{
		internal int m_index;
		string m_ipAddress;

		internal NetworkPlayer(int index, string ipAddress)
		{
			m_index = index;
			m_ipAddress = ipAddress;
		}

		public string ipAddress { get { return m_ipAddress ?? string.Empty; } }
	}

	public struct NetworkMessageInfo
	{
		internal NetworkPlayer m_sender;
		public NetworkPlayer sender { get { return m_sender; } }
	}

	public class NetworkView : Behaviour
	{
		internal int m_peer = Network.localPeer;

		public NetworkView()
		{
			Network.s_views.Add(this);
		}

		public NetworkStateSynchronization stateSynchronization { get; set; }

		public void RPC(string name, RPCMode mode, params object[] args)
		{
			Network.SendRpc(this, name, mode, -1, args);
		}

		public void RPC(string name, NetworkPlayer target, params object[] args)
		{
			Network.SendRpc(this, name, null, target.m_index, args);
		}
	}

	public static class Network
	{
		class Peer
		{
			public int id;
			public TcpListener listener;
			public int port;
			public List<Conn> clients = new List<Conn>();
			public Conn server;
			public bool connected;
			public int nextIndex = 1;
		}

		// One end of a TCP connection; player is the other end as this end sees it.
		class Conn
		{
			public Peer owner;
			public Socket socket;
			public NetworkPlayer player;
			public int localPort;
			public bool toLocalServer;
			public Conn pair;
			public int sent;
			public int received;
			public bool closed;
			public bool eof;

			public void Close()
			{
				lock (s_lock)
				{
					if (closed)
					{
						return;
					}
					closed = true;
					s_local.Remove(this);
				}
				try
				{
					socket.Shutdown(SocketShutdown.Both);
				}
				catch (SocketException)
				{
				}
				socket.Close();
			}
		}

		static readonly object s_lock = new object();
		static readonly Dictionary<int, Peer> s_peers = new Dictionary<int, Peer>();
		static readonly Queue<Action> s_events = new Queue<Action>();
		// Open connections whose two ends are both in this process.
		static readonly List<Conn> s_local = new List<Conn>();
		internal static readonly List<NetworkView> s_views = new List<NetworkView>();
		static NetworkRunner s_runner;

		// Not Unity's: the peer the static members speak for (see the top comment).
		public static int localPeer { get; set; }

		static Peer GetPeer(int id)
		{
			Peer p;
			if (!s_peers.TryGetValue(id, out p))
			{
				p = new Peer { id = id };
				s_peers[id] = p;
			}
			return p;
		}

		public static NetworkPeerType peerType
		{
			get
			{
				Peer p = GetPeer(localPeer);
				if (p.listener != null)
				{
					return NetworkPeerType.Server;
				}
				if (p.server != null)
				{
					return p.connected ? NetworkPeerType.Client : NetworkPeerType.Connecting;
				}
				return NetworkPeerType.Disconnected;
			}
		}

		public static bool isServer { get { return peerType == NetworkPeerType.Server; } }
		public static bool isClient { get { return peerType == NetworkPeerType.Client; } }

		public static NetworkPlayer player
		{
			get
			{
				Peer p = GetPeer(localPeer);
				if (p.server != null)
				{
					return new NetworkPlayer(-1, "127.0.0.1:" + p.server.localPort);
				}
				return new NetworkPlayer(0, "127.0.0.1");
			}
		}

		public static NetworkPlayer[] connections
		{
			get
			{
				Peer p = GetPeer(localPeer);
				if (p.server != null && p.connected)
				{
					return new NetworkPlayer[] { p.server.player };
				}
				return p.clients.ConvertAll(c => c.player).ToArray();
			}
		}

		// The listening port of the current peer, 0 if it is not a server (for the Bonjour stand-in).
		internal static int serverPort { get { Peer p = GetPeer(localPeer); return p.listener != null ? p.port : 0; } }

		public static NetworkConnectionError InitializeServer(int connections, int listenPort, bool useNat)
		{
			Peer p = GetPeer(localPeer);
			if (p.listener != null || p.server != null)
			{
				return NetworkConnectionError.AlreadyConnectedToServer;
			}
			TcpListener listener = new TcpListener(IPAddress.Loopback, listenPort);
			try
			{
				listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
				listener.Start();
			}
			catch (SocketException e)
			{
				Debug.LogError("Network.InitializeServer: " + e.Message);
				return NetworkConnectionError.CreateSocketOrThreadFailure;
			}
			p.listener = listener;
			p.port = ((IPEndPoint)listener.LocalEndpoint).Port;
			StartThread(() => AcceptLoop(p, listener));
			Post(() => Deliver(p.id, "OnServerInitialized", null));
			return NetworkConnectionError.NoError;
		}

		public static NetworkConnectionError Connect(string IP, int remotePort)
		{
			Peer p = GetPeer(localPeer);
			if (p.listener != null || p.server != null)
			{
				return NetworkConnectionError.AlreadyConnectedToServer;
			}
			if (string.IsNullOrEmpty(IP))
			{
				return NetworkConnectionError.EmptyConnectTarget;
			}
			// As Unity, the result of the attempt comes later as a message.
			IPAddress address;
			if (!IPAddress.TryParse(IP, out address) || !IPAddress.IsLoopback(address))
			{
				Post(() => Deliver(p.id, "OnFailedToConnect", NetworkConnectionError.ConnectionFailed));
				return NetworkConnectionError.NoError;
			}
			Conn c = new Conn { owner = p, player = new NetworkPlayer(0, IP) };
			c.socket = new Socket(address.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
			try
			{
				// Bound first so the port is known before the server can accept.
				c.socket.Bind(new IPEndPoint(address, 0));
				c.localPort = ((IPEndPoint)c.socket.LocalEndPoint).Port;
				foreach (Peer other in s_peers.Values)
				{
					c.toLocalServer |= other.listener != null && other.port == remotePort;
				}
				if (c.toLocalServer)
				{
					lock (s_lock)
					{
						s_local.Add(c);
					}
				}
				c.socket.Connect(address, remotePort);
			}
			catch (SocketException)
			{
				c.Close();
				Post(() => Deliver(p.id, "OnFailedToConnect", NetworkConnectionError.ConnectionFailed));
				return NetworkConnectionError.NoError;
			}
			p.server = c;
			p.connected = false;
			StartThread(() => ReadLoop(c));
			Post(() =>
			{
				if (p.server == c)
				{
					p.connected = true;
					Deliver(p.id, "OnConnectedToServer", null);
				}
			});
			return NetworkConnectionError.NoError;
		}

		public static void Disconnect()
		{
			Peer p = GetPeer(localPeer);
			bool wasUp = p.listener != null || (p.server != null && p.connected);
			if (p.listener != null)
			{
				p.listener.Stop();
				p.listener = null;
				foreach (Conn c in p.clients)
				{
					c.Close();
				}
				p.clients.Clear();
			}
			if (p.server != null)
			{
				p.server.Close();
				p.server = null;
				p.connected = false;
			}
			if (wasUp)
			{
				Post(() => Deliver(p.id, "OnDisconnectedFromServer", NetworkDisconnection.Disconnected));
			}
		}

		static void StartThread(ThreadStart body)
		{
			Thread t = new Thread(body);
			t.IsBackground = true;
			t.Start();
		}

		static void AcceptLoop(Peer p, TcpListener listener)
		{
			while (true)
			{
				Socket socket;
				try
				{
					socket = listener.AcceptSocket();
				}
				catch (Exception)
				{
					return;
				}
				IPEndPoint remote = (IPEndPoint)socket.RemoteEndPoint;
				Conn c = new Conn { owner = p, socket = socket };
				lock (s_lock)
				{
					c.player = new NetworkPlayer(p.nextIndex++, remote.Address + ":" + remote.Port);
					Conn local = s_local.Find(o => o.toLocalServer && o.pair == null && o.localPort == remote.Port);
					if (local != null)
					{
						local.pair = c;
						c.pair = local;
						s_local.Add(c);
					}
					s_events.Enqueue(() =>
					{
						if (p.listener == listener && !c.closed)
						{
							p.clients.Add(c);
							Deliver(p.id, "OnPlayerConnected", c.player);
						}
						else
						{
							c.Close();
						}
					});
				}
				StartThread(() => ReadLoop(c));
			}
		}

		static void ReadLoop(Conn c)
		{
			NetworkDisconnection how = NetworkDisconnection.Disconnected;
			try
			{
				StreamReader reader = new StreamReader(new NetworkStream(c.socket), Encoding.UTF8);
				string line;
				while ((line = reader.ReadLine()) != null)
				{
					int space = line.IndexOf(' ');
					string name = line.Substring(0, space);
					string arg = Encoding.UTF8.GetString(Convert.FromBase64String(line.Substring(space + 1)));
					lock (s_lock)
					{
						s_events.Enqueue(() =>
						{
							if (!c.closed)
							{
								DeliverRpc(c.owner.id, name, arg, c.player);
							}
						});
						c.received++;
					}
				}
			}
			catch (Exception)
			{
				how = NetworkDisconnection.LostConnection;
			}
			lock (s_lock)
			{
				c.eof = true;
				if (!c.closed)
				{
					s_events.Enqueue(() => Dropped(c, how));
				}
			}
		}

		static void Dropped(Conn c, NetworkDisconnection how)
		{
			c.Close();
			Peer p = c.owner;
			if (p.clients.Remove(c))
			{
				Deliver(p.id, "OnPlayerDisconnected", c.player);
			}
			else if (p.server == c)
			{
				p.server = null;
				p.connected = false;
				Deliver(p.id, "OnDisconnectedFromServer", how);
			}
		}

		internal static void SendRpc(NetworkView view, string name, RPCMode? mode, int target, object[] args)
		{
			Peer p = GetPeer(view.m_peer);
			string arg = args != null && args.Length > 0 && args[0] != null ? args[0].ToString() : string.Empty;
			if (p.server != null && p.connected)
			{
				if (mode != null || target == 0)
				{
					Write(p.server, name, arg);
				}
			}
			else if (p.listener != null)
			{
				foreach (Conn c in p.clients)
				{
					if (mode == RPCMode.Others || (mode == null && c.player.m_index == target))
					{
						Write(c, name, arg);
					}
				}
			}
		}

		static void Write(Conn c, string name, string arg)
		{
			byte[] line = Encoding.UTF8.GetBytes(name + " " + Convert.ToBase64String(Encoding.UTF8.GetBytes(arg)) + "\n");
			lock (s_lock)
			{
				c.sent++;
			}
			try
			{
				c.socket.Send(line);
			}
			catch (Exception)
			{
				// The reading side notices the broken connection.
			}
		}

		// Queues work for the main thread (delivered by the runner's next Update).
		internal static void Post(Action action)
		{
			if (s_runner == null)
			{
				GameObject runner = new GameObject("NetworkRunner");
				Object.DontDestroyOnLoad(runner);
				s_runner = runner.AddComponent<NetworkRunner>();
			}
			lock (s_lock)
			{
				s_events.Enqueue(action);
			}
		}

		// Sends a message to every active object of the peer (see the top comment).
		internal static void Deliver(int peer, string message, object arg)
		{
			int previous = localPeer;
			localPeer = peer;
			try
			{
				foreach (GameObject g in EngineLoop.Objects.ToArray())
				{
					if (g && g.activeInHierarchy)
					{
						NetworkView view = g.GetComponent<NetworkView>();
						if (view == null || view.m_peer == peer)
						{
							EngineLoop.Send(g, message, arg);
						}
					}
				}
			}
			finally
			{
				localPeer = previous;
			}
		}

		static void DeliverRpc(int peer, string name, string arg, NetworkPlayer sender)
		{
			NetworkMessageInfo info = new NetworkMessageInfo { m_sender = sender };
			bool found = false;
			int previous = localPeer;
			localPeer = peer;
			try
			{
				s_views.RemoveAll(v => v == null);
				foreach (NetworkView view in s_views.ToArray())
				{
					if (view.m_peer != peer)
					{
						continue;
					}
					foreach (MonoBehaviour b in view.GetComponents<MonoBehaviour>())
					{
						MethodInfo method = EngineLoop.FindMethod(b.GetType(), name, 2);
						if (method == null)
						{
							continue;
						}
						found = true;
						try
						{
							method.Invoke(b, new object[] { arg, info });
						}
						catch (TargetInvocationException e)
						{
							Debug.LogException(e.InnerException);
						}
					}
				}
			}
			finally
			{
				localPeer = previous;
			}
			if (!found)
			{
				Debug.LogError("RPC call failed because the function '" + name + "' does not exist in any script attached to a NetworkView");
			}
		}

		// True when nothing is in flight between two ends that are both in this process.
		static bool Quiet()
		{
			lock (s_lock)
			{
				foreach (Conn c in s_local)
				{
					if (c.pair == null ? !c.eof : (c.pair.closed ? !c.eof : c.sent != c.pair.received))
					{
						return false;
					}
				}
			}
			return true;
		}

		internal static void Pump()
		{
			Stopwatch watch = Stopwatch.StartNew();
			while (!Quiet() && watch.ElapsedMilliseconds < 1000)
			{
				Thread.Sleep(1);
			}
			BonjourManager.Poll();
			Action[] batch;
			lock (s_lock)
			{
				batch = s_events.ToArray();
				s_events.Clear();
			}
			foreach (Action action in batch)
			{
				action();
			}
		}

		internal static void ShutDownAll()
		{
			foreach (Peer p in s_peers.Values)
			{
				if (p.listener != null)
				{
					p.listener.Stop();
				}
				foreach (Conn c in p.clients)
				{
					c.Close();
				}
				if (p.server != null)
				{
					p.server.Close();
				}
			}
			s_peers.Clear();
			lock (s_lock)
			{
				s_events.Clear();
				s_local.Clear();
			}
			localPeer = 0;
			s_runner = null;
			BonjourManager.ShutDownAll();
		}
	}

	// Delivers the network's queued events on the main thread; see Network.
	class NetworkRunner : MonoBehaviour
	{
		void Update()
		{
			Network.Pump();
		}

		void OnDestroy()
		{
			Network.ShutDownAll();
		}

		void OnApplicationQuit()
		{
			Network.ShutDownAll();
		}
	}
}
