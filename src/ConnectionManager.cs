/*
 * Manages the game's network connections in both roles, the server and the client. On a server,
 * AddClient gives each joining player an id and two package queues, one per channel.
 * RegisterClientEntity links client ids to player entity ids, and the SendTo methods use those
 * links to route packages. On a client, StartClient opens two queues to the server. Update()
 * drains incoming packages every frame and hands them to the GameManager. Unity network callbacks
 * and [RPC] methods take care of login, connect failures with NAT fallback, disconnects and raw
 * channel data, and most RPCs simply forward to the GameManager when one is present.
 */
using System;
using System.Collections.Generic;
using ManagedSteam;
using ManagedSteam.SteamTypes;
using UnityEngine;

public class ConnectionManager : SingletonMonoBehaviour<ConnectionManager>
{
	/// <summary>
	/// Holds the pending scene load started by LoadLevel. OnDisconnectedFromServer sets it to null
	/// before it loads the intro scene.
	/// </summary>
	public static AsyncOperation LevelLoadOperation;

	public NetServer NetworkServer;

	/// <summary>
	/// Client side only. This is the queue for channel 1, and it is read from RPC_RawData_Ch1 and
	/// drained in Update.
	/// </summary>
	public PackageQueue ClientChannel1;

	public PackageQueue ClientChannel2;

	private GUIWindowManager windowManager;

	public GameManager gameManager;

	/// <summary>
	/// Source of client ids for the server. AddClient increments it before use, so the first client
	/// gets id 1. It is reset only in singletonCreated and not in Shutdown, so ids keep rising when
	/// the server is restarted within the same instance.
	/// </summary>
	private int connectCounter;

	/// <summary>
	/// The id that the server assigned to this client, set by RPC_PlayerAllowed. StartClient passes
	/// it to both client queues, so it must be set before StartClient runs, and it stays -1 until
	/// then.
	/// </summary>
	public static int LocalConnectionId = -1;

	private BasePackageQueue.AddSingleTaskHandler addSingleTask;

	/// <summary>
	/// Maps a client id to its ClientInfo. It is null until the first StartServer and again after
	/// Shutdown, and most accessors below read it without a null check.
	/// </summary>
	public DictionarySave<int, ClientInfo> connectedClients;

	/// <summary>
	/// Keyed by entity id, each value lists the client ids linked to that entity.
	/// SendToConnectedClients and the exclusion send use it to choose recipients.
	/// </summary>
	private Dictionary<int, List<int>> clientEntityIds;

	/// <summary>
	/// Reverse lookup from a client id to its player entity id. RegisterClientEntity fills it, and
	/// RemovePlayer clears it.
	/// </summary>
	public Dictionary<int, int> mapClientToEntity;

	private bool isServer;

	public bool IsStarted;

	private GameServerInfo lastGameServerInfo;

	/// <summary>
	/// Limits the server's client-list broadcast in Update to at most once per second.
	/// </summary>
	private CountdownTimer clientListFromServerTimer = new CountdownTimer(1f);


	public GameServerInfo LastGameServerInfo
	{
		get
		{
			return this.lastGameServerInfo;
		}
		set
		{
			this.lastGameServerInfo = value;
		}
	}

	protected override void singletonCreated()
	{
		this.connectCounter = 0;
		// Adds the NetworkView that base.networkView returns. The client queues and the login RPC
		// in OnConnectedToServer use that view.
		base.gameObject.AddComponent<UnityEngine.NetworkView>();
	}

	protected override void singletonAwake()
	{
		this.windowManager = (GUIWindowManager)UnityEngine.Object.FindObjectOfType(typeof(GUIWindowManager));
		this.gameManager = (GameManager)UnityEngine.Object.FindObjectOfType(typeof(GameManager));
	}

	/// <summary>
	/// The first call creates the NetServer and the client table. Later calls keep both and only
	/// point every existing queue at the new task handler. In either case the entity link tables
	/// are replaced with empty ones, which drops all earlier RegisterClientEntity links.
	/// </summary>
	public void StartServer(int _tcpPort, INetConnectionCallbacks _playerConnectedCallback, BasePackageQueue.AddSingleTaskHandler _addSingleTask)
	{
		this.isServer = true;
		if (!this.IsStarted)
		{
			this.NetworkServer = new NetServer(_tcpPort, _playerConnectedCallback);
			this.connectedClients = new DictionarySave<int, ClientInfo>();
		}
		else
		{
			foreach (ClientInfo clientInfo in this.connectedClients.Values)
			{
				foreach (PackageQueue packageQueue in clientInfo.netConnection)
				{
					if (packageQueue is BasePackageQueue)
					{
						((BasePackageQueue)packageQueue).AddSingleTask = _addSingleTask;
					}
				}
			}
		}
		this.clientEntityIds = new Dictionary<int, List<int>>();
		this.mapClientToEntity = new Dictionary<int, int>();
		this.addSingleTask = _addSingleTask;
		this.IsStarted = true;
	}

	/// <summary>
	/// Opens channel 2 before channel 1. If either connection fails, an error window opens and the
	/// method returns without setting IsStarted, and ClientChannel2 may stay assigned. When already
	/// started, the method only rebinds the task handler on both channels.
	/// </summary>
	public void StartClient(BasePackageQueue.AddSingleTaskHandler _addSingleTask)
	{
		if (!this.IsStarted)
		{
			this.ClientChannel2 = new ClientPackageQueue(base.networkView, ConnectionManager.LocalConnectionId, 2, _addSingleTask);
			if (!this.ClientChannel2.IsConnected())
			{
				ErrorWindow errorWindow = (ErrorWindow)this.windowManager.GetWindow(ErrorWindow.windowID);
				errorWindow.Title = "Error:";
				// The port shown is the configured server port plus the channel number. For
				// example, a configured port of 25000 shows "/25002" here and "/25001" for channel
				// 1.
				errorWindow.Message = "Cannot connect to server " + GamePrefs.GetString(EnumGamePrefs.ConnectToServerIP) + "/" + (GamePrefs.GetInt(EnumGamePrefs.ConnectToServerPort) + 2);
				this.windowManager.Open(errorWindow, true);
				return;
			}
			this.ClientChannel1 = new ClientPackageQueue(base.networkView, ConnectionManager.LocalConnectionId, 1, _addSingleTask);
			if (!this.ClientChannel1.IsConnected())
			{
				ErrorWindow errorWindow = (ErrorWindow)this.windowManager.GetWindow(ErrorWindow.windowID);
				errorWindow.Title = "Error:";
				errorWindow.Message = "Cannot connect to server " + GamePrefs.GetString(EnumGamePrefs.ConnectToServerIP) + "/" + (GamePrefs.GetInt(EnumGamePrefs.ConnectToServerPort) + 1);
				this.windowManager.Open(errorWindow, true);
				return;
			}
		}
		else
		{
			((BasePackageQueue)this.ClientChannel2).AddSingleTask = _addSingleTask;
			((BasePackageQueue)this.ClientChannel1).AddSingleTask = _addSingleTask;
		}
		this.IsStarted = true;
	}

	/// <summary>
	/// Opens a connecting window with no timeout. Its cancel callback disconnects Unity networking
	/// and returns to the title menu.
	/// </summary>
	private void ShowConnectingWindow(string _target)
	{
		ConnectingWindow connectingWindow = (ConnectingWindow)this.windowManager.GetWindow(ConnectingWindow.windowID);
		string text = "Connecting to server" + _target;
		connectingWindow.SetText(text + "...");
		connectingWindow.SetSubText("(Press ESC to cancel)");
		connectingWindow.SetCancelCallback(new ConnectingWindow.CancelCallback(delegate
		{
			UnityEngine.Network.Disconnect();
			this.windowManager.Open(EnumNGUIWindow.TitleMenu.ToString(), true);
		}));
		connectingWindow.SetTimeout(-1f);
		this.windowManager.Open(ConnectingWindow.windowID, true);
	}

	/// <summary>
	/// Only a null password picks the overload without a password. An empty string still goes
	/// through the password overload, which is the case when OnFailedToConnect retries with
	/// string.Empty.
	/// </summary>
	public void Connect(string _ip, int _port, string _password)
	{
		this.ShowConnectingWindow(" " + _ip + "/" + _port);
		if (_password != null)
		{
			UnityEngine.Network.Connect(_ip, _port, _password);
			return;
		}
		UnityEngine.Network.Connect(_ip, _port);
	}

	/// <summary>
	/// Saves the server info first, because OnFailedToConnect reads LastGameServerInfo to retry
	/// with a direct connection. This path connects by the GUID that the server info carries, and
	/// it treats both null and empty passwords as having no password.
	/// </summary>
	public void Connect(GameServerInfo _gameServerInfo, string _password)
	{
		this.LastGameServerInfo = _gameServerInfo;
		this.ShowConnectingWindow(" via NAT Facilitator");
		if (_password != null && _password.Length > 0)
		{
			UnityEngine.Network.Connect(_gameServerInfo.GetValue(GameInfoString.GUID), _password);
			return;
		}
		UnityEngine.Network.Connect(_gameServerInfo.GetValue(GameInfoString.GUID));
	}

	/// <summary>
	/// Calls RemovePlayer with shutdown set to true for each client, so no entities are removed
	/// from the world. Queues and Unity connections are still closed. NetworkServer and both
	/// channels keep their references after the call, and only the flags and the client table are
	/// reset.
	/// </summary>
	public void Shutdown()
	{
		if (this.NetworkServer != null)
		{
			this.NetworkServer.Disconnect();
		}
		if (this.connectedClients != null)
		{
			foreach (int clientId in this.connectedClients.Keys)
			{
				this.RemovePlayer(clientId, true);
			}
			this.connectedClients = null;
		}
		if (this.ClientChannel1 != null)
		{
			this.ClientChannel1.Close();
		}
		if (this.ClientChannel2 != null)
		{
			this.ClientChannel2.Close();
		}
		this.IsStarted = false;
		this.isServer = false;
	}

	/// <summary>
	/// Like GetClient and GetClientCount, this reads connectedClients directly, so it needs
	/// StartServer to have run.
	/// </summary>
	public Dictionary<int, ClientInfo>.ValueCollection GetAllClients()
	{
		return this.connectedClients.Values;
	}

	public ClientInfo GetClient(int _clientId)
	{
		return this.connectedClients[_clientId];
	}

	public int GetClientCount()
	{
		return this.connectedClients.Count;
	}

	/// <summary>
	/// Builds one queue per channel for the new player. Both queues are created on the
	/// GameManager's RPC network view, not on _networkView, which is only stored in ClientInfo. The
	/// queues are added to the NetServer lists, so UpdateServerConnections and Update reach them.
	/// netConnection[0] is channel 1 and netConnection[1] is channel 2. The method returns the new
	/// client id.
	/// </summary>
	public int AddClient(NetworkView _networkView, NetworkPlayer _networkPlayer)
	{
		this.connectCounter++;
		PackageQueue packageQueue = null;
		PackageQueue packageQueue2 = null;
		packageQueue = new ServerPackageQueue(this.gameManager.GetRPCNetworkView(), this.connectCounter, 1, _networkPlayer, this.addSingleTask);
		this.NetworkServer.clientConnections.Add(packageQueue);
		packageQueue2 = new ServerPackageQueue(this.gameManager.GetRPCNetworkView(), this.connectCounter, 2, _networkPlayer, this.addSingleTask);
		this.NetworkServer.clientConnections2.Add(packageQueue2);
		ClientInfo clientInfo = new ClientInfo();
		clientInfo.clientId = this.connectCounter;
		clientInfo.networkPlayer = _networkPlayer;
		clientInfo.networkView = _networkView;
		clientInfo.netConnection = new PackageQueue[2];
		clientInfo.netConnection[0] = packageQueue;
		clientInfo.netConnection[1] = packageQueue2;
		this.connectedClients[this.connectCounter] = clientInfo;
		return this.connectCounter;
	}

	/// <summary>
	/// Does not remove the entry from connectedClients, so callers remove it themselves where
	/// needed, as OnPlayerDisconnected does. When _bShutdown is true, the in-world entity is left
	/// alone, and only the mappings, queues and Unity connection are torn down.
	/// </summary>
	public void RemovePlayer(int _clientId, bool _bShutdown)
	{
		AllocsFixes.AllocsLogFunctions.PlayerDisconnected(this, _clientId, _bShutdown);
		ClientInfo clientInfo = this.connectedClients[_clientId];
		if (this.mapClientToEntity.ContainsKey(clientInfo.clientId))
		{
			int entityId = this.mapClientToEntity[clientInfo.clientId];
			Log.Out(string.Format("Removing player with id clientId={1}, entityId={0}", entityId, _clientId));
			if (!_bShutdown)
			{
				Entity entity = (Entity)this.gameManager.World.GetEntity(entityId);
				if (entity != null)
				{
					entity.bNetworkUpdatePlayerModifier = false;
					this.gameManager.GameMessage(EnumGameMessages.LeftGame, entity, null);
					if (this.gameManager.m_ChunkManager != null && entity is EntityPlayer)
					{
						this.gameManager.m_ChunkManager.RemoveChunkObserver((entity as EntityPlayer).ChunkObserver);
					}
					// Removes the entity before the user is freed in the Authenticator by entity
					// name. After that, the master server is given the player count that remains.
					this.gameManager.RemoveEntityServer(entityId, EnumRemoveEntityReason.Unloaded);
					SingletonMonoBehaviour<Authenticator>.Instance.FreeUser(entity.EntityName);
					if (this.gameManager.masterServer != null)
					{
						this.gameManager.masterServer.SetPlayerCount(this.gameManager.World.playerEntities.list.Count);
					}
				}
			}
			this.mapClientToEntity.Remove(clientInfo.clientId);
			// Removes the whole client list for this entity, not just this client's id.
			this.clientEntityIds.Remove(entityId);
		}
		PackageQueue clientConnection = this.GetNetConnection(clientInfo.clientId, 1);
		if (clientConnection != null)
		{
			clientConnection.Close();
		}
		PackageQueue clientConnection2 = this.GetNetConnection(clientInfo.clientId, 2);
		if (clientConnection2 != null)
		{
			clientConnection2.Close();
		}
		// Clears buffered RPCs and network objects before the connection is closed, so they are
		// not replayed to later joiners.
		UnityEngine.Network.RemoveRPCs(clientInfo.networkPlayer);
		UnityEngine.Network.DestroyPlayerObjects(clientInfo.networkPlayer);
		UnityEngine.Network.CloseConnection(clientInfo.networkPlayer, true);
	}

	/// <summary>
	/// Channel numbers start at 1, so channel 1 writes netConnection[0]. Zero or negative channels
	/// return false. No upper bound is checked, so a channel above 2 reaches the array index and
	/// throws.
	/// </summary>
	public bool SetNetConnection(int _clientId, int _channel, PackageQueue _netConnection)
	{
		ClientInfo clientInfo = this.connectedClients[_clientId];
		if (clientInfo == null)
		{
			return false;
		}
		if (_channel <= 0)
		{
			return false;
		}
		clientInfo.netConnection[_channel - 1] = _netConnection;
		return true;
	}

	/// <summary>
	/// Uses the same channel mapping as SetNetConnection. It returns null for a null ClientInfo or
	/// for a channel of zero or less.
	/// </summary>
	public PackageQueue GetNetConnection(int _clientId, int _channel)
	{
		ClientInfo clientInfo = this.connectedClients[_clientId];
		if (clientInfo == null)
		{
			return null;
		}
		if (_channel <= 0)
		{
			return null;
		}
		return clientInfo.netConnection[_channel - 1];
	}

	/// <summary>
	/// Despite its name, _playerId is an entity id. The client id is added to that entity's list
	/// without checking whether it is already there, and the reverse map is overwritten.
	/// </summary>
	public void RegisterClientEntity(int _clientId, int _playerId)
	{
		List<int> list = null;
		if (!this.clientEntityIds.ContainsKey(_playerId))
		{
			list = new List<int>();
			this.clientEntityIds[_playerId] = list;
		}
		else
		{
			list = this.clientEntityIds[_playerId];
		}
		list.Add(_clientId);
		this.mapClientToEntity[_clientId] = _playerId;
	}

	/// <summary>
	/// Returns -1 for a client id that was never registered.
	/// </summary>
	public int GetEntityIdForClientId(int _clientId)
	{
		if (this.mapClientToEntity.ContainsKey(_clientId))
		{
			return this.mapClientToEntity[_clientId];
		}
		return -1;
	}

	/// <summary>
	/// Does nothing if no client is linked to the entity. Otherwise it sends the whole list on the
	/// given channel to every linked client.
	/// </summary>
	public void SendToConnectedClients(int _entityId, int _channel, List<Package> _packages)
	{
		if (!this.clientEntityIds.ContainsKey(_entityId))
		{
			return;
		}
		List<int> list = this.clientEntityIds[_entityId];
		foreach (int clientId in list)
		{
			ClientInfo clientInfo = this.connectedClients[clientId];
			clientInfo.netConnection[_channel - 1].SendAll(_packages);
		}
	}

	public void SendToConnectedClients(int _entityId, int _channel, Package _package)
	{
		if (!this.clientEntityIds.ContainsKey(_entityId))
		{
			return;
		}
		List<int> list = this.clientEntityIds[_entityId];
		foreach (int clientId in list)
		{
			ClientInfo clientInfo = this.connectedClients[clientId];
			clientInfo.netConnection[_channel - 1].Send(_package);
		}
	}

	/// <summary>
	/// Sends to every client in the table, whether or not it is linked to an entity.
	/// </summary>
	public void SendToAllConnectedClients(int _channel, Package _package)
	{
		foreach (KeyValuePair<int, ClientInfo> keyValuePair in this.connectedClients)
		{
			keyValuePair.Value.netConnection[_channel - 1].Send(_package);
		}
	}

	/// <summary>
	/// Skips every client linked to _entityIdToExclude. If that entity has no links, every client
	/// receives the package.
	/// </summary>
	public void SendToAllConnectedClientsExceptEntityId(int _channel, int _entityIdToExclude, Package _package)
	{
		List<int> list = (!this.clientEntityIds.ContainsKey(_entityIdToExclude)) ? null : this.clientEntityIds[_entityIdToExclude];
		foreach (ClientInfo clientInfo in this.connectedClients.Values)
		{
			if (list == null || !list.Contains(clientInfo.clientId))
			{
				clientInfo.netConnection[_channel - 1].Send(_package);
			}
		}
	}

	/// <summary>
	/// Runs Update on each server queue for both channels. Update() below does not do this on the
	/// server, so something else must call this method.
	/// </summary>
	public void UpdateServerConnections()
	{
		for (int i = 0; i < this.NetworkServer.clientConnections.Count; i++)
		{
			this.NetworkServer.clientConnections[i].Update();
		}
		for (int j = 0; j < this.NetworkServer.clientConnections2.Count; j++)
		{
			this.NetworkServer.clientConnections2[j].Update();
		}
	}

	/// <summary>
	/// Runs Update on one client's two queues, and a missing queue is skipped.
	/// </summary>
	public void UpdateClientConnections(int _clientId)
	{
		PackageQueue clientConnection = this.GetNetConnection(_clientId, 1);
		if (clientConnection != null)
		{
			clientConnection.Update();
		}
		PackageQueue clientConnection2 = this.GetNetConnection(_clientId, 2);
		if (clientConnection2 != null)
		{
			clientConnection2.Update();
		}
	}

	/// <summary>
	/// Per frame, a server drains incoming packages only from its channel 1 queues that are still
	/// open. A client drains each open channel and then runs that channel's Update. A server also
	/// sends the client list on channel 1 once the one-second timer has run out, and then prunes
	/// closed queues from both lists.
	/// </summary>
	protected void Update()
	{
		if (this.isServer)
		{
			if (this.NetworkServer != null)
			{
				for (int i = 0; i < this.NetworkServer.clientConnections.Count; i++)
				{
					if (!this.NetworkServer.clientConnections[i].isClosed)
					{
						List<Package> packages = this.NetworkServer.clientConnections[i].GetPackages();
						for (int j = 0; j < packages.Count; j++)
						{
							packages[j].Process(this.gameManager.World, this.gameManager);
						}
					}
				}
			}
		}
		else
		{
			if (this.ClientChannel1 != null && !this.ClientChannel1.isClosed)
			{
				List<Package> packages2 = this.ClientChannel1.GetPackages();
				for (int k = 0; k < packages2.Count; k++)
				{
					packages2[k].Process(this.gameManager.World, this.gameManager);
				}
				this.ClientChannel1.Update();
			}
			if (this.ClientChannel2 != null && !this.ClientChannel2.isClosed)
			{
				List<Package> packages3 = this.ClientChannel2.GetPackages();
				for (int l = 0; l < packages3.Count; l++)
				{
					packages3[l].Process(this.gameManager.World, this.gameManager);
				}
				this.ClientChannel2.Update();
			}
		}
		// The timer is restarted before the send. The broadcast waits until a world exists.
		if (this.isServer && this.clientListFromServerTimer.HasPassed() && this.gameManager.World != null)
		{
			this.clientListFromServerTimer.ResetAndRestart();
			this.SendToAllConnectedClients(1, new NetPackage_ClientInfo(this.gameManager.World, this.connectedClients.Values, this));
		}
		if (this.isServer && this.NetworkServer != null)
		{
			this.NetworkServer.RemoveDisconnectedClients(this.NetworkServer.clientConnections);
			this.NetworkServer.RemoveDisconnectedClients(this.NetworkServer.clientConnections2);
		}
	}

	/// <summary>
	/// Sent to the server as soon as the connection opens. The two version strings fill the version
	/// and compatibility slots of RPC_PlayerLogin, and only the compatibility value is forwarded to
	/// GameManager.PlayerLogin.
	/// </summary>
	protected void OnConnectedToServer()
	{
		base.networkView.RPC("RPC_PlayerLogin", RPCMode.Server, new object[]
		{
			base.networkView.viewID,
			Network.player,
			GamePrefs.GetString(EnumGamePrefs.PlayerName),
			GamePrefs.GetString(EnumGamePrefs.PlayerId),
			GamePrefs.GetString(EnumGamePrefs.PlayerToken),
			"Alpha 9.2",
			"Alpha 9.2"
		});
	}

	/// <summary>
	/// Loads the game scene once the server is up, unless that scene is already loaded.
	/// </summary>
	protected void OnServerInitialized()
	{
		if (!Application.loadedLevelName.Equals("SceneGame"))
		{
			this.LoadLevel();
		}
	}

	/// <summary>
	/// Servers ignore connect failures. A wrong password reopens the connect window with its
	/// password prompt. The three NAT errors disconnect and retry directly, but only when the
	/// stored IP contains a dot and the port is positive. Any other error opens an error window
	/// showing the error value.
	/// </summary>
	protected void OnFailedToConnect(UnityEngine.NetworkConnectionError error)
	{
		if (this.isServer)
		{
			return;
		}
		if (error == UnityEngine.NetworkConnectionError.InvalidPassword)
		{
			UnityEngine.Network.Disconnect();
			this.windowManager.Open(EnumNGUIWindow.ConnectToServer.ToString(), true);
			Transform windowTransform = NGUIWindowManager.Instance.GetWindow(EnumNGUIWindow.ConnectToServer);
			NGuiWdwConnectToServer component = windowTransform.GetComponent<NGuiWdwConnectToServer>();
			component.ShowPasswordWindow(true);
			return;
		}
		if (error == UnityEngine.NetworkConnectionError.NATPunchthroughFailed)
		{
			Log.Error("Nat Punchthrough Failed, Retrying with direct connection.");
			UnityEngine.Network.Disconnect();
			if (this.LastGameServerInfo.GetValue(GameInfoString.IP).Contains(".") && this.LastGameServerInfo.GetValue(GameInfoInt.Port) > 0)
			{
				// This retry passes the stored password and calls Unity directly, so no connecting
				// window opens. The other two NAT cases go through Connect with an empty password
				// and also turn off UseNAT.
				UnityEngine.Network.Connect(this.LastGameServerInfo.GetValue(GameInfoString.IP), this.LastGameServerInfo.GetValue(GameInfoInt.Port), this.LastGameServerInfo.GetPassword());
			}
			return;
		}
		if (error == UnityEngine.NetworkConnectionError.NATTargetConnectionLost)
		{
			Log.Error("Nat Target Connection Lost, Retrying with direct connection.");
			UnityEngine.Network.Disconnect();
			if (this.LastGameServerInfo.GetValue(GameInfoString.IP).Contains(".") && this.LastGameServerInfo.GetValue(GameInfoInt.Port) > 0)
			{
				this.LastGameServerInfo.SetValue(GameInfoBool.UseNAT, false);
				this.Connect(this.LastGameServerInfo.GetValue(GameInfoString.IP), this.LastGameServerInfo.GetValue(GameInfoInt.Port), string.Empty);
			}
			return;
		}
		if (error == UnityEngine.NetworkConnectionError.NATTargetNotConnected)
		{
			Log.Error("Nat Target Not Connected, Retrying with direct connection.");
			UnityEngine.Network.Disconnect();
			if (this.LastGameServerInfo.GetValue(GameInfoString.IP).Contains(".") && this.LastGameServerInfo.GetValue(GameInfoInt.Port) > 0)
			{
				this.LastGameServerInfo.SetValue(GameInfoBool.UseNAT, false);
				this.Connect(this.LastGameServerInfo.GetValue(GameInfoString.IP), this.LastGameServerInfo.GetValue(GameInfoInt.Port), string.Empty);
			}
			return;
		}
		ErrorWindow errorWindow = (ErrorWindow)this.windowManager.GetWindow(ErrorWindow.windowID);
		errorWindow.Title = "Error:";
		errorWindow.Message = "Could not connect to server: " + error;
		this.windowManager.Open(errorWindow, true);
	}

	protected void OnPlayerConnected(NetworkPlayer _player)
	{
		Log.Out(string.Format("OnPlayerConnected {0}", _player));
	}

	/// <summary>
	/// Finds the first client whose NetworkPlayer matches and tears it down with shutdown set to
	/// false. The break right after Remove ends the loop at once, before the collection is
	/// enumerated again.
	/// </summary>
	protected void OnPlayerDisconnected(NetworkPlayer _player)
	{
		Log.Out(string.Format("OnPlayerDisconnected {0}", _player));
		foreach (ClientInfo clientInfo in this.connectedClients.Values)
		{
			if (!(clientInfo.networkPlayer != _player))
			{
				this.RemovePlayer(clientInfo.clientId, false);
				this.connectedClients.Remove(clientInfo.clientId);
				break;
			}
		}
	}

	/// <summary>
	/// Cleans up the game, quits when autopilot mode is above 0, and otherwise returns to the intro
	/// scene unless that scene is already loaded.
	/// </summary>
	protected void OnDisconnectedFromServer(NetworkDisconnection info)
	{
		Log.Out("OnDisconnectedFromServer: " + info);
		if (this.gameManager != null)
		{
			this.gameManager.Cleanup();
		}
		if (GamePrefs.GetInt(EnumGamePrefs.AutopilotMode) > 0)
		{
			Application.Quit();
		}
		if (Application.loadedLevelName.Equals("SceneIntroDedi"))
		{
			return;
		}
		ConnectionManager.LevelLoadOperation = null;
		Application.LoadLevelAsync("SceneIntroDedi");
	}

	/// <summary>
	/// Saves the preferences before starting the async load of the game scene, and keeps the
	/// operation in LevelLoadOperation.
	/// </summary>
	private void LoadLevel()
	{
		GamePrefs.Instance.Save();
		ConnectionManager.LevelLoadOperation = Application.LoadLevelAsync("SceneGame");
	}

	/// <summary>
	/// Sent by the server when it accepts a login. The method saves the server info, passes the
	/// user token to the Authenticator, and advertises the game on Steam for dedicated servers that
	/// have a SteamID. It then copies the game mode and stores the connection id before it loads
	/// the scene. Convert.ToUInt64 throws if the SteamID string is not numeric.
	/// </summary>
	[RPC]
	public void RPC_PlayerAllowed(int _connectionId, string _gameInfo, byte[] _usertoken)
	{
		this.LastGameServerInfo = new GameServerInfo(_gameInfo);
		Log.Out("Usertoken length: " + _usertoken.Length);
		SingletonMonoBehaviour<Authenticator>.Instance.OnClientAllowed(_usertoken);
		if (this.LastGameServerInfo != null && this.LastGameServerInfo.GetValue(GameInfoString.SteamID) != null && this.LastGameServerInfo.GetValue(GameInfoString.SteamID).Length > 0 && this.LastGameServerInfo.GetValue(GameInfoBool.IsDedicated))
		{
			ManagedSteam.Steam.Instance.User.AdvertiseGame(new SteamID(Convert.ToUInt64(this.LastGameServerInfo.GetValue(GameInfoString.SteamID))), SteamMasterServer.ToInt(this.LastGameServerInfo.GetValue(GameInfoString.IP)), (ushort)this.LastGameServerInfo.GetValue(GameInfoInt.Port));
		}
		if (this.LastGameServerInfo != null && this.LastGameServerInfo.GetValue(GameInfoString.GameMode) != null)
		{
			GamePrefs.Set(EnumGamePrefs.GameMode, this.LastGameServerInfo.GetValue(GameInfoString.GameMode));
		}
		ConnectionManager.LocalConnectionId = _connectionId;
		this.LoadLevel();
	}

	/// <summary>
	/// Shows the server's rejection reason in an error window.
	/// </summary>
	[RPC]
	public void RPC_PlayerDenied(string _reason)
	{
		ErrorWindow errorWindow = (ErrorWindow)this.windowManager.GetWindow(ErrorWindow.windowID);
		errorWindow.Title = "Server disconnected you:";
		errorWindow.Message = "Reason: " + _reason;
		this.windowManager.Open(errorWindow, true);
	}

	[RPC]
	public void RPC_PlayerLogin(NetworkViewID _viewId, NetworkPlayer _networkPlayer, string _playerName, string _playerID, string _token, string _version, string _compatibilityVersion)
	{
		if (this.gameManager != null)
		{
			this.gameManager.PlayerLogin(_viewId, _networkPlayer, _playerName, _playerID, _token, _compatibilityVersion);
		}
	}

	[RPC]
	public void RPC_AddScoreServer(int _entityId, int _zombieKills, int _playerKills, int _otherTeamnumber)
	{
		if (this.gameManager != null)
		{
			this.gameManager.AddScoreServer(_entityId, _zombieKills, _playerKills, _otherTeamnumber);
		}
	}

	[RPC]
	public void RPC_ReloadGun(int _entityId, float _warmupTime)
	{
		if (this.gameManager != null)
		{
			this.gameManager.ReloadGun(_entityId, _warmupTime);
		}
	}

	[RPC]
	public void RPC_SetWorldTime(int worldTimeUpper, int worldTimeLower, int _timeOfDayInc)
	{
		if (this.gameManager != null)
		{
			this.gameManager.SetWorldTime(worldTimeUpper, worldTimeLower, _timeOfDayInc);
		}
	}

	[RPC]
	public void RPC_ExplosionServer(int _clrIdx, Vector3 _position, Vector3 _blockPos, Quaternion _rotation, byte[] _explosionData, int _playerIdx, float _delay, bool _bRemoveBlockAtExplPos)
	{
		if (this.gameManager != null)
		{
			this.gameManager.ExplosionServer(_clrIdx, _position, new Vector3i(_blockPos), _rotation, _explosionData, _playerIdx, _delay, _bRemoveBlockAtExplPos);
		}
	}

	[RPC]
	public void RPC_DropEntityItemServer(int _itemRawData, int _count, Vector3 _dropPos, Vector3 _initialMotion, Vector3 _randomPosAdd, float _lifetime, int _entityId)
	{
		if (this.gameManager != null)
		{
			this.gameManager.DropEntityItemServer(_itemRawData, _count, _dropPos, _initialMotion, _randomPosAdd, _lifetime, _entityId);
		}
	}

	[RPC]
	public void RPC_AddVelocityToEntity(int _entityId, Vector3 _addVel)
	{
		if (this.gameManager != null)
		{
			this.gameManager.AddVelocityToEntity(_entityId, _addVel);
		}
	}

	[RPC]
	public void RPC_CollectEntityServer(int _itemId, int _playerId)
	{
		if (this.gameManager != null)
		{
			this.gameManager.CollectEntityServer(_itemId, _playerId);
		}
	}

	[RPC]
	public void RPC_CollectEntityClient(int _itemId, int _playerId)
	{
		if (this.gameManager != null)
		{
			this.gameManager.CollectEntityClient(_itemId, _playerId);
		}
	}

	[RPC]
	public void RPC_RemoveEntityServer(int _entityId, byte _reason)
	{
		if (this.gameManager != null)
		{
			this.gameManager.RemoveEntityServer(_entityId, (EnumRemoveEntityReason)_reason);
		}
	}

	[RPC]
	public void RPC_RemoveEntityClient(int _itemId, byte _reason)
	{
		if (this.gameManager != null)
		{
			this.gameManager.RemoveEntityClient(_itemId, (EnumRemoveEntityReason)_reason);
		}
	}

	[RPC]
	public void RPC_ExplosionClient(int _clrIdx, Vector3 _center, Quaternion _rotation, bool valid1, int x1, int y1, int z1, int _fullBlock1, bool valid2, int x2, int y2, int z2, int _fullBlock2, bool valid3, int x3, int y3, int z3, int _fullBlock3, bool valid4, int x4, int y4, int z4, int _fullBlock4, bool valid5, int x5, int y5, int z5, int _fullBlock5, bool valid6, int x6, int y6, int z6, int _fullBlock6, bool valid7, int x7, int y7, int z7, int _fullBlock7, bool valid8, int x8, int y8, int z8, int _fullBlock8, bool valid9, int x9, int y9, int z9, int _fullBlock9, bool valid0, int x0, int y0, int z0, int _fullBlock0, int expType)
	{
		if (this.gameManager != null)
		{
			this.gameManager.ExplosionClient(_clrIdx, _center, _rotation, valid1, x1, y1, z1, _fullBlock1, valid2, x2, y2, z2, _fullBlock2, valid3, x3, y3, z3, _fullBlock3, valid4, x4, y4, z4, _fullBlock4, valid5, x5, y5, z5, _fullBlock5, valid6, x6, y6, z6, _fullBlock6, valid7, x7, y7, z7, _fullBlock7, valid8, x8, y8, z8, _fullBlock8, valid9, x9, y9, z9, _fullBlock9, valid0, x0, y0, z0, _fullBlock0, expType);
		}
	}

	[RPC]
	public void RPC_SpawnParticleEffect(int _type, string _name, Vector3 _pos, float _light, float _colR, float _colG, float _colB, string _soundName, bool _bCreateColliders, int _entityThatCausedIt)
	{
		if (this.gameManager != null)
		{
			this.gameManager.SpawnParticleEffect(_type, _name, _pos, _light, _colR, _colG, _colB, _soundName, _bCreateColliders, _entityThatCausedIt);
		}
	}

	[RPC]
	public void RPC_PlaySoundAtPosition(Vector3 _pos, string _audioClipName, int _mode, int _distance)
	{
		if (this.gameManager != null)
		{
			this.gameManager.PlaySoundAtPosition(_pos, _audioClipName, _mode, _distance);
		}
	}

	[RPC]
	public void RPC_ShowInfoText(string _txt, int _timeInSec)
	{
		if (this.gameManager != null)
		{
			this.gameManager.ShowInfoText(_txt, _timeInSec);
		}
	}

	[RPC]
	public void RPC_ChatMessage(string _msg, int _teamNo, string _playerName, bool _bOpenWdw)
	{
		if (this.gameManager != null)
		{
			this.gameManager.ChatMessage(_msg, _teamNo, _playerName, _bOpenWdw);
		}
	}

	/// <summary>
	/// The server finds the caller's entity name by matching the sender's NetworkPlayer to a client
	/// and that client's entity id to a world player. The name stays empty if no match is found.
	/// Only the first word of the command is checked against the player's allowed list, so "kick
	/// bob" is checked as "kick". Allowed commands either run locally or are sent back to the
	/// caller to run. Messages use the given player name when no entity name was found.
	/// </summary>
	[RPC]
	public void RPC_ServerCommand(string _playerName, string _cmd, NetworkMessageInfo _networkInfo)
	{
		bool allowed = false;
		if (this.gameManager == null)
		{
			return;
		}
		NetworkPlayer sender = _networkInfo.sender;
		string entityName = string.Empty;
		foreach (ClientInfo clientInfo in this.connectedClients.Values)
		{
			if (clientInfo.networkPlayer == sender)
			{
				for (int i = 0; i < this.gameManager.World.playerEntities.list.Count; i++)
				{
					if (this.gameManager.World.playerEntities.list[i].entityId == this.GetEntityIdForClientId(clientInfo.clientId))
					{
						entityName = this.gameManager.World.playerEntities.list[i].EntityName;
						break;
					}
				}
				if (entityName.Length > 0)
				{
					break;
				}
			}
		}
		string playerId = SingletonMonoBehaviour<Authenticator>.Instance.GetPlayerId(entityName);
		if (playerId.Length > 0)
		{
			string[] allowedCommandsList = this.gameManager.adminTools.GetAllowedCommandsList(playerId);
			for (int j = 0; j < allowedCommandsList.Length; j++)
			{
				if (allowedCommandsList[j] == _cmd.Split(new char[]
				{
					' '
				})[0])
				{
					allowed = true;
					break;
				}
			}
		}
		if (allowed)
		{
			ConsoleCommand command = this.gameManager.m_GUIConsole.getCommand(_cmd);
			// Commands marked to run on the client are sent back to the caller through RPC_Console
			// with execute set to true, and they are not run here.
			if (command != null && Network.isServer && command.IsExecuteOnClient)
			{
				this.gameManager.GetRPCNetworkView().RPC("RPC_Console", sender, new object[]
				{
					_cmd,
					true
				});
			}
			else
			{
				this.gameManager.m_GUIConsole.ExecuteCmdFromClient(sender, entityName, _cmd);
			}
			this.gameManager.m_GUIConsole.SendResult(string.Format(Localization.Get("msgServer26"), _cmd, (entityName.Length <= 0) ? _playerName : entityName));
		}
		else
		{
			this.gameManager.GetRPCNetworkView().RPC("RPC_Console", sender, new object[]
			{
				string.Format(Localization.Get("msgServer24"), _cmd, (entityName.Length <= 0) ? _playerName : entityName),
				false
			});
			this.gameManager.m_GUIConsole.SendResult(string.Format(Localization.Get("msgServer25"), _cmd, (entityName.Length <= 0) ? _playerName : entityName));
		}
	}

	/// <summary>
	/// With _bExecute set to true, the line is placed in the console command line. Otherwise it is
	/// logged and shown as a result.
	/// </summary>
	[RPC]
	public void RPC_Console(string _line, bool _bExecute)
	{
		if (_bExecute)
		{
			this.gameManager.m_GUIConsole.addMsgToCommandline(_line);
		}
		else
		{
			Log.Out(_line);
			this.gameManager.m_GUIConsole.SendResult(_line);
		}
	}

	[RPC]
	public void RPC_TELockServer(int _x, int _y, int _z, int _lootEntityId, int _entityIdThatOpenedIt)
	{
		if (this.gameManager != null)
		{
			this.gameManager.TELockServer(_x, _y, _z, _lootEntityId, _entityIdThatOpenedIt);
		}
	}

	[RPC]
	public void RPC_TEUnlockServer(int _x, int _y, int _z, int _lootEntityId)
	{
		if (this.gameManager != null)
		{
			this.gameManager.TEUnlockServer(_x, _y, _z, _lootEntityId);
		}
	}

	[RPC]
	public void RPC_TEAccessClient(int _x, int _y, int _z, int _lootEntityId, int _entityIdThatOpenedIt)
	{
		if (this.gameManager != null)
		{
			this.gameManager.TEAccessClient(_x, _y, _z, _lootEntityId, _entityIdThatOpenedIt);
		}
	}

	[RPC]
	public void RPC_DropContentOfLootContainer(int _x, int _y, int _z, int _entityId)
	{
		if (this.gameManager != null)
		{
			this.gameManager.DropContentOfLootContainer(_x, _y, _z, _entityId);
		}
	}

	/// <summary>
	/// On the server, bytes are passed to the client's channel 1 queue only when the RPC sender is
	/// the NetworkPlayer stored for that client id. A client feeds its own channel 1 queue and
	/// ignores _clientId.
	/// </summary>
	[RPC]
	public void RPC_RawData_Ch1(int _clientId, byte[] _data, NetworkMessageInfo _networkInfo)
	{
		if (this.isServer)
		{
			PackageQueue clientConnection = this.GetNetConnection(_clientId, 1);
			// Indexes connectedClients[_clientId] again after GetNetConnection has already done
			// the same lookup.
			if (clientConnection != null && this.connectedClients[_clientId].networkPlayer == _networkInfo.sender)
			{
				clientConnection.Read(_data);
			}
		}
		else if (this.ClientChannel1 != null)
		{
			this.ClientChannel1.Read(_data);
		}
	}

	/// <summary>
	/// Works the same way as RPC_RawData_Ch1, but for channel 2.
	/// </summary>
	[RPC]
	public void RPC_RawData_Ch2(int _clientId, byte[] _data, NetworkMessageInfo _networkInfo)
	{
		if (this.isServer)
		{
			PackageQueue clientConnection = this.GetNetConnection(_clientId, 2);
			if (clientConnection != null && this.connectedClients[_clientId].networkPlayer == _networkInfo.sender)
			{
				clientConnection.Read(_data);
			}
		}
		else if (this.ClientChannel2 != null)
		{
			this.ClientChannel2.Read(_data);
		}
	}

	/// <summary>
	/// Plays incoming voice data through the USpeaker on the entity's "USpeak" child. It does
	/// nothing on dedicated servers, when voice chat is off, or when the world, entity, child or
	/// component is missing.
	/// </summary>
	[RPC]
	public void RPC_USpeak_vc(int entityId, byte[] data)
	{
		if (this.gameManager == null || this.gameManager.World == null || GameManager.IsDedicatedServer || !GamePrefs.GetBool(EnumGamePrefs.OptionsVoiceChatEnabled))
		{
			return;
		}
		EntityView entityView = this.gameManager.World.GetEntity(entityId);
		if (entityView != null)
		{
			Transform transform = entityView.transform.Find("USpeak");
			if (transform != null)
			{
				USpeaker uspeaker;
				if ((uspeaker = transform.GetComponent<USpeaker>()) != null)
				{
					uspeaker.ReceiveAudio(data);
				}
			}
		}
	}

	/// <summary>
	/// Accepts the call and does nothing.
	/// </summary>
	[RPC]
	public void RPC_USpeak_init(int entityId, int data)
	{
	}
}
