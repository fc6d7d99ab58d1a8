// Stand-in for the Unity engine's networking (not the engine): there is no transport. NetworkView.RPC
// keeps each call it was asked to send in its Sent list; Network.Connect answers with the engine
// message OnFailedToConnect; MasterServer keeps the hosts registered in this process; WWW fetches
// with .NET's HTTP client. Written for this project.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	/// <summary>
	/// Only clears isServer here; Unity's Disconnect also closes every open connection and shuts
	/// down the network interface.
	/// </summary>
	public enum RPCMode
	{
		Server,
		Others
	}

	public enum NetworkConnectionError
	{
		NoError = 0,
		InvalidPassword = 23,
		ConnectionFailed = 15,
		NATTargetNotConnected = 69,
		NATTargetConnectionLost = 71,
		NATPunchthroughFailed = 73
	}

	public enum NetworkDisconnection
	{
		LostConnection = 20
	}

	public enum MasterServerEvent
	{
		RegistrationSucceeded,
		HostListReceived
	}

	public struct NetworkPlayer
	{
		private int index;

		public NetworkPlayer(int _index)
		{
			this.index = _index;
		}

		public static bool operator ==(NetworkPlayer _lhs, NetworkPlayer _rhs)
		{
			return _lhs.index == _rhs.index;
		}

		public static bool operator !=(NetworkPlayer _lhs, NetworkPlayer _rhs)
		{
			return _lhs.index != _rhs.index;
		}

		public override bool Equals(object _other)
		{
			return _other is NetworkPlayer && ((NetworkPlayer)_other).index == this.index;
		}

		public override int GetHashCode()
		{
			return this.index;
		}

		public override string ToString()
		{
			return this.index.ToString();
		}
	}

	public struct NetworkViewID
	{
		public int id;

		public override string ToString()
		{
			return "ViewID " + this.id;
		}
	}

	public struct NetworkMessageInfo
	{
		public NetworkMessageInfo(NetworkPlayer _sender)
		{
			this.sender = _sender;
		}

		public NetworkPlayer sender { get; private set; }
	}

	public class NetworkView : Behaviour
	{
		/// <summary>
		/// One call that the view was asked to send: to a mode, or to one player when Mode is null.
		/// </summary>
		public class Call
		{
			public string Method;
			public RPCMode? Mode;
			public NetworkPlayer Target;
			public object[] Args;
		}

		private static int lastViewId;

		public readonly List<NetworkView.Call> Sent = new List<NetworkView.Call>();

		public NetworkViewID viewID { get; set; } = new NetworkViewID { id = ++NetworkView.lastViewId };

		public void RPC(string _name, RPCMode _mode, params object[] _args)
		{
			lock (this.Sent)
			{
				this.Sent.Add(new NetworkView.Call { Method = _name, Mode = _mode, Args = _args });
			}
		}

		public void RPC(string _name, NetworkPlayer _target, params object[] _args)
		{
			lock (this.Sent)
			{
				this.Sent.Add(new NetworkView.Call { Method = _name, Target = _target, Args = _args });
			}
		}
	}

	public static class Network
	{
		/// <summary>
		/// The players whose connections were closed, in order.
		/// </summary>
		public static readonly List<NetworkPlayer> ClosedConnections = new List<NetworkPlayer>();

		/// <summary>
		/// The targets Connect was asked to connect to, in order.
		/// </summary>
		public static readonly List<string> ConnectAttempts = new List<string>();

		public static bool isServer { get; private set; }

		public static NetworkPlayer player { get; private set; }

		public static string natFacilitatorIP { get; set; } = string.Empty;

		public static int natFacilitatorPort { get; set; }

		/// <summary>
		/// Starts a server with no transport: answers OnServerInitialized in the next frame.
		/// </summary>
		public static NetworkConnectionError InitializeServer(int _connections, int _listenPort, bool _useNat)
		{
			Network.isServer = true;
			Engine.Post("OnServerInitialized");
			return NetworkConnectionError.NoError;
		}

		/// <summary>
		/// Only clears isServer in this stub; Unity's Disconnect also closes every open connection
		/// and shuts down the network interface.
		/// </summary>
		public static void Disconnect()
		{
			Network.isServer = false;
		}

		public static NetworkConnectionError Connect(string _IP, int _remotePort)
		{
			return Network.Connect(_IP + ":" + _remotePort, null);
		}

		public static NetworkConnectionError Connect(string _IP, int _remotePort, string _password)
		{
			return Network.Connect(_IP + ":" + _remotePort, _password);
		}

		public static NetworkConnectionError Connect(string _GUID)
		{
			return Network.Connect(_GUID, null);
		}

		public static NetworkConnectionError Connect(string _GUID, string _password)
		{
			Network.ConnectAttempts.Add(_GUID);
			Debug.Log("Network.Connect " + _GUID + ": no transport in this engine stand-in");
			Engine.Post("OnFailedToConnect", NetworkConnectionError.ConnectionFailed);
			return NetworkConnectionError.NoError;
		}

		/// <summary>
		/// Does nothing in this stub; Unity's RemoveRPCs deletes the buffered RPCs that belong to
		/// that player.
		/// </summary>
		public static void RemoveRPCs(NetworkPlayer _playerToRemove)
		{
		}

		/// <summary>
		/// Does nothing in this stub; Unity's DestroyPlayerObjects destroys the objects that player
		/// made with Network.Instantiate.
		/// </summary>
		public static void DestroyPlayerObjects(NetworkPlayer _playerID)
		{
		}

		/// <summary>
		/// Only records the player; Unity's CloseConnection drops that connection and, when asked,
		/// notifies the player.
		/// </summary>
		public static void CloseConnection(NetworkPlayer _target, bool _sendDisconnectionNotification)
		{
			Network.ClosedConnections.Add(_target);
		}
	}

	public sealed class HostData
	{
		public bool useNat { get; set; }
		public string gameType { get; set; }
		public string gameName { get; set; }
		public string comment { get; set; }
		public string[] ip { get; set; }
		public int port { get; set; }
		public int connectedPlayers { get; set; }
		public string guid { get; set; }
	}

	public static class MasterServer
	{
		private static readonly List<HostData> registered = new List<HostData>();

		private static HostData[] hostList = new HostData[0];

		/// <summary>
		/// The master server's address; 0.0.0.0 until the game sets one.
		/// </summary>
		public static string ipAddress { get; set; } = "0.0.0.0";

		public static int port { get; set; }

		public static int updateRate { get; set; }

		public static bool dedicatedServer { get; set; }

		public static void ClearHostList()
		{
			MasterServer.hostList = new HostData[0];
		}

		public static void RegisterHost(string _gameTypeName, string _gameName, string _comment)
		{
			MasterServer.registered.RemoveAll((HostData _h) => _h.gameType == _gameTypeName && _h.gameName == _gameName);
			// The host keeps port 0 and a loopback address here; with Unity the master server
			// lists the registering host's own address and port.
			MasterServer.registered.Add(new HostData
			{
				gameType = _gameTypeName,
				gameName = _gameName,
				comment = _comment,
				ip = new string[] { "127.0.0.1" },
				guid = Guid.NewGuid().ToString("N")
			});
			Engine.Post("OnMasterServerEvent", MasterServerEvent.RegistrationSucceeded);
		}

		public static void RequestHostList(string _gameTypeName)
		{
			MasterServer.hostList = MasterServer.registered.FindAll((HostData _h) => _h.gameType == _gameTypeName).ToArray();
			Engine.Post("OnMasterServerEvent", MasterServerEvent.HostListReceived);
		}

		public static HostData[] PollHostList()
		{
			return MasterServer.hostList;
		}
	}

	public class WWW : IDisposable
	{
		private static readonly HttpClient client = new HttpClient();

		private readonly Task<string> request;

		public WWW(string _url)
		{
			this.request = WWW.client.GetStringAsync(_url);
		}

		public bool isDone
		{
			get { return this.request.IsCompleted; }
		}

		public string text
		{
			get { return (this.request.Status == TaskStatus.RanToCompletion) ? this.request.Result : string.Empty; }
		}

		public void Dispose()
		{
		}
	}
}
