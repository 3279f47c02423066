// Stand-in for Unity's legacy networking (Network, NetworkView, NetworkPlayer, [RPC]): one peer per
// process, a server or a client, on loopback TCP; one text line per RPC ("name base64(utf8 argument)");
// every RPC carries one string.
// - Messages (OnServerInitialized, OnPlayerConnected(NetworkPlayer), OnPlayerDisconnected(NetworkPlayer),
//   OnConnectedToServer, OnFailedToConnect(NetworkConnectionError),
//   OnDisconnectedFromServer(NetworkDisconnection)) go to every active GameObject.
// - RPCs go to the components on the objects holding a NetworkView: the method is found by name,
//   public or private, and called with (string, NetworkMessageInfo{sender}).
// - Socket threads queue what arrives; a hidden runner (GameObject "NetworkRunner", made on first use)
//   delivers the queue on the main thread in its Update. Destroying it (EngineLoop.Reset) closes every
//   socket.
// - The server is player 0 ("127.0.0.1"); each connection it accepts gets the next index and the
//   ipAddress "127.0.0.1:<client's port>", unique per connection. RPCMode.Server (and a client's Others)
//   goes to the server; a server's Others to every client; RPC(name, player) to that player's
//   connection, dropped if there is none. Connect reaches loopback addresses only; any other ends in
//   OnFailedToConnect.
using System;
using System.Collections.Generic;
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
		public NetworkStateSynchronization stateSynchronization { get; set; }

		public void RPC(string name, RPCMode mode, params object[] args)
		{
			Network.SendRpc(name, mode, -1, args);
		}

		public void RPC(string name, NetworkPlayer target, params object[] args)
		{
			Network.SendRpc(name, null, target.m_index, args);
		}
	}

	public static class Network
	{
		// One end of a TCP connection; player is the other end. Closed on the main thread only.
		class Conn
		{
			public Socket socket;
			public NetworkPlayer player;
			public bool closed;

			public void Close()
			{
				if (closed)
				{
					return;
				}
				closed = true;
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
		static readonly Queue<Action> s_events = new Queue<Action>();
		static TcpListener s_listener;
		static int s_port;
		static readonly List<Conn> s_clients = new List<Conn>();
		static int s_nextIndex = 1;
		static Conn s_server;
		static bool s_connected;
		static NetworkRunner s_runner;

		public static NetworkPeerType peerType
		{
			get
			{
				if (s_listener != null)
				{
					return NetworkPeerType.Server;
				}
				if (s_server != null)
				{
					return s_connected ? NetworkPeerType.Client : NetworkPeerType.Connecting;
				}
				return NetworkPeerType.Disconnected;
			}
		}

		public static bool isServer { get { return peerType == NetworkPeerType.Server; } }
		public static bool isClient { get { return peerType == NetworkPeerType.Client; } }

		public static NetworkPlayer player { get { return new NetworkPlayer(0, "127.0.0.1"); } }

		public static NetworkPlayer[] connections
		{
			get
			{
				if (s_server != null && s_connected)
				{
					return new NetworkPlayer[] { s_server.player };
				}
				return s_clients.ConvertAll(c => c.player).ToArray();
			}
		}

		// The listening port, 0 if this is not a server (for the Bonjour stand-in).
		internal static int serverPort { get { return s_listener != null ? s_port : 0; } }

		public static NetworkConnectionError InitializeServer(int connections, int listenPort, bool useNat)
		{
			if (s_listener != null || s_server != null)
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
			s_listener = listener;
			s_port = ((IPEndPoint)listener.LocalEndpoint).Port;
			StartThread(() => AcceptLoop(listener));
			Post(() => EngineLoop.SendToAll("OnServerInitialized"));
			return NetworkConnectionError.NoError;
		}

		public static NetworkConnectionError Connect(string IP, int remotePort)
		{
			if (s_listener != null || s_server != null)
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
				Post(() => EngineLoop.SendToAll("OnFailedToConnect", NetworkConnectionError.ConnectionFailed));
				return NetworkConnectionError.NoError;
			}
			Conn c = new Conn { player = new NetworkPlayer(0, IP) };
			c.socket = new Socket(address.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
			try
			{
				c.socket.Connect(address, remotePort);
			}
			catch (SocketException)
			{
				c.Close();
				Post(() => EngineLoop.SendToAll("OnFailedToConnect", NetworkConnectionError.ConnectionFailed));
				return NetworkConnectionError.NoError;
			}
			s_server = c;
			s_connected = false;
			StartThread(() => ReadLoop(c));
			Post(() =>
			{
				if (s_server == c)
				{
					s_connected = true;
					EngineLoop.SendToAll("OnConnectedToServer");
				}
			});
			return NetworkConnectionError.NoError;
		}

		public static void Disconnect()
		{
			bool wasUp = s_listener != null || (s_server != null && s_connected);
			CloseSockets();
			if (wasUp)
			{
				Post(() => EngineLoop.SendToAll("OnDisconnectedFromServer", NetworkDisconnection.Disconnected));
			}
		}

		static void CloseSockets()
		{
			if (s_listener != null)
			{
				s_listener.Stop();
				s_listener = null;
			}
			s_clients.ForEach(c => c.Close());
			s_clients.Clear();
			if (s_server != null)
			{
				s_server.Close();
				s_server = null;
			}
			s_connected = false;
		}

		static void StartThread(ThreadStart body)
		{
			Thread t = new Thread(body);
			t.IsBackground = true;
			t.Start();
		}

		static void AcceptLoop(TcpListener listener)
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
				Conn c = new Conn { socket = socket };
				lock (s_lock)
				{
					c.player = new NetworkPlayer(s_nextIndex++, remote.Address + ":" + remote.Port);
					s_events.Enqueue(() =>
					{
						if (s_listener == listener && !c.closed)
						{
							s_clients.Add(c);
							EngineLoop.SendToAll("OnPlayerConnected", c.player);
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
								DeliverRpc(name, arg, c.player);
							}
						});
					}
				}
			}
			catch (Exception)
			{
				how = NetworkDisconnection.LostConnection;
			}
			lock (s_lock)
			{
				s_events.Enqueue(() => Dropped(c, how));
			}
		}

		static void Dropped(Conn c, NetworkDisconnection how)
		{
			c.Close();
			if (s_clients.Remove(c))
			{
				EngineLoop.SendToAll("OnPlayerDisconnected", c.player);
			}
			else if (s_server == c)
			{
				s_server = null;
				s_connected = false;
				EngineLoop.SendToAll("OnDisconnectedFromServer", how);
			}
		}

		internal static void SendRpc(string name, RPCMode? mode, int target, object[] args)
		{
			string arg = args != null && args.Length > 0 && args[0] != null ? args[0].ToString() : string.Empty;
			if (s_server != null && s_connected)
			{
				if (mode != null || target == 0)
				{
					Write(s_server, name, arg);
				}
			}
			else
			{
				foreach (Conn c in s_clients)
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

		static void DeliverRpc(string name, string arg, NetworkPlayer sender)
		{
			NetworkMessageInfo info = new NetworkMessageInfo { m_sender = sender };
			bool found = false;
			foreach (GameObject g in EngineLoop.Objects.ToArray())
			{
				if (g.GetComponent<NetworkView>() == null)
				{
					continue;
				}
				foreach (MonoBehaviour b in g.GetComponents<MonoBehaviour>())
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
			if (!found)
			{
				Debug.LogError("RPC call failed because the function '" + name + "' does not exist in any script attached to a NetworkView");
			}
		}

		internal static void Pump()
		{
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

		internal static void ShutDown()
		{
			CloseSockets();
			lock (s_lock)
			{
				s_events.Clear();
				s_nextIndex = 1;
			}
			s_runner = null;
			BonjourManager.ShutDown();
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
			Network.ShutDown();
		}

		void OnApplicationQuit()
		{
			Network.ShutDown();
		}
	}
}
