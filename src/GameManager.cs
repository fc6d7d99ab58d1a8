/*
 * Holds the game's central state and the entry points that change it. Awake loads the preferences
 * and makes the console and admin tools. Start chooses between the server path and the client
 * path. Each frame, Update first empties the queue of tasks handed in from other threads; once a
 * world exists, it also serves connections, ticks the world and, on a client, builds chunk meshes.
 * Methods ending in Server change the world here and pass the change on to clients, while methods
 * ending in Client apply what arrives. The state they share is the world, the particle and
 * container-lock tables, and the connection manager's client table.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Sets the game going: loads the preferences when it wakes, then at start either starts the
/// dedicated server (blocks, the world generated around spawn, physics, connections, anti-cheat,
/// the server list) or logs the local user in as a client.
/// Runs the tasks that other threads hand to the main thread every frame.
/// </summary>
public class GameManager : MonoBehaviour, INetConnectionCallbacks
{
	/// <summary>
	/// Set from the preferences in Start and false until then.
	/// </summary>
	public static bool IsDedicatedServer;

	/// <summary>
	/// PlayerLogin denies any client that does not send exactly this string.
	/// </summary>
	public const string Version = "Alpha 9.2";

	/// <summary>
	/// The game's own info, as the server lists and logging-in clients get it.
	/// </summary>
	public GameServerInfo gameServerInfo;

	public List<string> chatMessages = new List<string>();

	/// <summary>
	/// The server list the server registers with.
	/// </summary>
	public SteamMasterServer masterServer;

	public string infoText;

	/// <summary>
	/// The server generates the chunks this far around the spawn chunk.
	/// </summary>
	public const int SpawnChunkRadius = 4;

	public World World;

	public ChunkManager m_ChunkManager;

	public GUIConsole m_GUIConsole;

	public AdminTools adminTools;

	/// <summary>
	/// Shared between threads: AddSingleTask enqueues and Update dequeues, each under a lock on the
	/// queue itself.
	/// </summary>
	private Queue<SingleTask> singleTasks = new Queue<SingleTask>();

	/// <summary>
	/// One effect object per block position; RemoveBlockParticleEffect and Cleanup destroy the
	/// objects.
	/// </summary>
	private Dictionary<Vector3i, GameObject> blockParticles = new Dictionary<Vector3i, GameObject>();

	/// <summary>
	/// Maps a container's position to the id of the entity holding it; TELockServer sets entries,
	/// and TEUnlockServer and Cleanup remove them.
	/// </summary>
	private Dictionary<Vector3i, int> lockedTileEntities = new Dictionary<Vector3i, int>();

	/// <summary>
	/// The container whose window was opened last.
	/// </summary>
	public Vector3i openContainer;

	protected void Awake()
	{
		GamePrefs.Load();
		this.m_GUIConsole = new GUIConsole(this);
		this.adminTools = new AdminTools(Path.Combine(AppContext.BaseDirectory, "Data", "admins.txt"));
	}

	protected void Start()
	{
		// Read here rather than in Awake, because GamePrefs.Load runs in Awake.
		GameManager.IsDedicatedServer = GamePrefs.GetBool(EnumGamePrefs.DedicatedServer);
		if (GameManager.IsDedicatedServer)
		{
			this.StartServer();
			return;
		}
		// A client carries on in onLoginUser once the login has answered.
		SingletonMonoBehaviour<Authenticator>.Instance.LoginUserOnStartup(new LoginUserCallback(this.onLoginUser));
	}

	protected void Update()
	{
		// Each task is taken under the lock but run outside it, so a task may add further tasks,
		// and those run in this same loop.
		while (true)
		{
			SingleTask task;
			lock (this.singleTasks)
			{
				if (this.singleTasks.Count == 0)
				{
					break;
				}
				task = this.singleTasks.Dequeue();
			}
			task();
		}
		// Until a world exists, only queued tasks run.
		if (this.World == null)
		{
			return;
		}
		ConnectionManager connectionManager = SingletonMonoBehaviour<ConnectionManager>.Instance;
		if (connectionManager.NetworkServer != null)
		{
			connectionManager.UpdateServerConnections();
		}
		this.World.Tick(Time.deltaTime);
		// A dedicated server builds no chunk meshes.
		if (!GameManager.IsDedicatedServer)
		{
			foreach (Chunk chunk in this.World.ChunkCache.GetChunks())
			{
				if (chunk.NeedsMesh)
				{
					chunk.BuildMeshes(this.World);
				}
			}
		}
	}

	/// <summary>
	/// Once the game scene has loaded, a client creates its world, which the server fills, starts
	/// its channels and asks the server to enter the game and to spawn its player.
	/// </summary>
	protected void OnLevelWasLoaded(int _level)
	{
		// Returns on a server or in any other scene; only a client in SceneGame sets up here.
		if (Network.isServer || !Application.loadedLevelName.Equals("SceneGame"))
		{
			return;
		}
		Block.LoadDefinitions(Path.Combine(AppContext.BaseDirectory, "Data", "blocks.xml"));
		this.World = new World(this, GamePrefs.GetInt(EnumGamePrefs.WorldSeed));
		ConnectionManager connectionManager = SingletonMonoBehaviour<ConnectionManager>.Instance;
		connectionManager.StartClient(new BasePackageQueue.AddSingleTaskHandler(this.AddSingleTask));
		string name = GamePrefs.GetString(EnumGamePrefs.PlayerName);
		// Enter and spawn are sent one after the other on channel 1. The server answers the first
		// in RequestToEnterGame with the entities that exist and the second in
		// RequestToSpawnPlayer with a new player.
		connectionManager.ClientChannel1.Send(new NetPackage_RequestToEnterGame(ConnectionManager.LocalConnectionId, name));
		// Asks for the plain EntityPlayer class, no skin, and a chunk view of SpawnChunkRadius.
		connectionManager.ClientChannel1.Send(new NetPackage_RequestToSpawnPlayer(ConnectionManager.LocalConnectionId, name, typeof(EntityPlayer).Name, string.Empty, GameManager.SpawnChunkRadius));
	}

	protected void OnApplicationQuit()
	{
		// Only StartServer sets masterServer, so a client skips this step.
		if (this.masterServer != null)
		{
			this.masterServer.Disconnect();
		}
		SingletonMonoBehaviour<ConnectionManager>.Instance.Shutdown();
		Log.Out("Game stopped");
	}

	public void StartServer()
	{
		// Block definitions load before the world is made and its chunks around spawn are
		// generated.
		Block.LoadDefinitions(Path.Combine(AppContext.BaseDirectory, "Data", "blocks.xml"));
		this.World = new World(this, GamePrefs.GetInt(EnumGamePrefs.WorldSeed));
		this.World.GenerateChunks(GameManager.SpawnChunkRadius);
		this.m_ChunkManager = new ChunkManager();
		// Physics is given this manager and the world, so it is made after both exist.
		this.World.blockPhysics = new BlockPhysics();
		this.World.blockPhysics.Initialize(this, this.World);
		int port = GamePrefs.GetInt(EnumGamePrefs.ServerPort);
		this.gameServerInfo = new GameServerInfo();
		this.gameServerInfo.SetValue(GameInfoString.GameName, GamePrefs.GetString(EnumGamePrefs.GameName));
		this.gameServerInfo.SetValue(GameInfoString.GameMode, GamePrefs.GetString(EnumGamePrefs.GameMode));
		// The level name comes from the seed: seed 42 gives "World 42".
		this.gameServerInfo.SetValue(GameInfoString.LevelName, "World " + this.World.Seed);
		this.gameServerInfo.SetValue(GameInfoInt.Port, port);
		this.gameServerInfo.SetValue(GameInfoInt.MaxPlayers, GamePrefs.GetInt(EnumGamePrefs.ServerMaxPlayerCount));
		this.gameServerInfo.SetValue(GameInfoBool.IsDedicated, GamePrefs.GetBool(EnumGamePrefs.DedicatedServer));
		// Connections start after the server info is filled in; work from their threads comes back
		// through AddSingleTask.
		SingletonMonoBehaviour<ConnectionManager>.Instance.StartServer(port, this, new BasePackageQueue.AddSingleTaskHandler(this.AddSingleTask));
		SingletonMonoBehaviour<Authenticator>.Instance.OnStartAsServer(new Authenticator.OnKickPlayerDelegate(this.kickPlayer));
		this.masterServer = new SteamMasterServer();
		this.masterServer.SetLocalGameInfo(this.gameServerInfo);
		// The game is registered with the list by coroutine only when connecting to the list
		// succeeds.
		if (this.masterServer.Connect(this))
		{
			this.StartCoroutine(this.masterServer.RegisterGame(this.gameServerInfo));
			Log.Out("Registered the game with the server list as " + this.gameServerInfo.GetValue(GameInfoString.GameName));
		}
		// Unity's own network server starts as well, with the same port and player limit and no
		// NAT.
		Network.InitializeServer(GamePrefs.GetInt(EnumGamePrefs.ServerMaxPlayerCount), port, false);
		Log.Out(string.Format("Server started: game port {0}, world seed {1}, {2} chunks generated around spawn {3}", port, this.World.Seed, this.World.ChunkCache.Count, this.World.SpawnPosition));
	}

	/// <summary>
	/// Keeps a task that another thread hands in, to run it on the main thread in the next frame.
	/// </summary>
	public void AddSingleTask(SingleTask _task)
	{
		lock (this.singleTasks)
		{
			this.singleTasks.Enqueue(_task);
		}
	}

	public void AddBlockParticleEffect(Vector3i _blockPos, string _name)
	{
		// The effect is an empty named object placed at the block position.
		GameObject effect = new GameObject("ParticleEffect " + _name);
		effect.transform.position = _blockPos.ToVector3();
		this.blockParticles[_blockPos] = effect;
	}

	public void RemoveBlockParticleEffect(Vector3i _blockPos)
	{
		GameObject effect;
		// Nothing happens when there is no effect at the position.
		if (this.blockParticles.TryGetValue(_blockPos, out effect))
		{
			UnityEngine.Object.Destroy(effect);
			this.blockParticles.Remove(_blockPos);
		}
	}

	/// <summary>
	/// The entity that holds the lock of the container at a position, or -1.
	/// </summary>
	public int GetTileEntityLockHolder(Vector3i _blockPos)
	{
		int holder;
		// -1 means the container is not locked.
		return this.lockedTileEntities.TryGetValue(_blockPos, out holder) ? holder : -1;
	}

	private IEnumerator explodeLater(int _clrIdx, Vector3 _position, Vector3i _blockPos, Quaternion _rotation, byte[] _explosionData, int _playerIdx, float _delay, bool _bRemoveBlockAtExplPos)
	{
		yield return new WaitForSeconds(_delay);
		// Runs with a delay of 0, so ExplosionServer does not schedule the explosion again.
		this.ExplosionServer(_clrIdx, _position, _blockPos, _rotation, _explosionData, _playerIdx, 0f, _bRemoveBlockAtExplPos);
	}

	private IEnumerator destroyLater(GameObject _go, float _seconds)
	{
		yield return new WaitForSeconds(_seconds);
		UnityEngine.Object.Destroy(_go);
	}

	private void onLoginUser(string _playerName, bool _bSuccess, string _message)
	{
		if (!_bSuccess)
		{
			// Without a window manager, the failure goes only to the log.
			GUIWindowManager windows = (GUIWindowManager)UnityEngine.Object.FindObjectOfType(typeof(GUIWindowManager));
			if (windows == null)
			{
				Log.Error("Login failed: " + _message);
				return;
			}
			// Uses the error window registered in GUIWindowManager.Awake and opens it as modal.
			ErrorWindow error = (ErrorWindow)windows.GetWindow(ErrorWindow.windowID);
			error.Title = "Login failed:";
			error.Message = _message;
			windows.Open(error, true);
			return;
		}
		Log.Out(_message);
		// NAT setup runs as a coroutine, and the connect call does not wait for it.
		this.StartCoroutine(SteamMasterServer.SetUpNAT());
		SingletonMonoBehaviour<ConnectionManager>.Instance.Connect(GamePrefs.GetString(EnumGamePrefs.ConnectToServerIP), GamePrefs.GetInt(EnumGamePrefs.ConnectToServerPort), null);
	}

	private void kickPlayer(string _playerName, bool _isBanned, DateTime _banExpire)
	{
		// The ban is only logged; the player is then kicked by name like any other kick.
		Log.Out("Kicking player " + _playerName + (_isBanned ? (", banned until " + _banExpire) : string.Empty));
		this.KickPlayer(_playerName);
	}

	/// <summary>
	/// Disconnects the client whose player has the name; false when there is none.
	/// </summary>
	public bool KickPlayer(string _playerName)
	{
		foreach (EntityPlayer player in this.World.playerEntities.list)
		{
			ClientInfo client = this.clientOfEntity(player.entityId);
			// Names are compared through ToLower, so case is ignored; a player without a connected
			// client is passed over.
			if (player.EntityName.ToLower() == _playerName.ToLower() && client != null)
			{
				ConnectionManager connectionManager = SingletonMonoBehaviour<ConnectionManager>.Instance;
				// Removes the player and then the client's entry; the method returns after the
				// first match, so when two players share a name, only the first one in the list is
				// kicked.
				connectionManager.RemovePlayer(client.clientId, false);
				connectionManager.connectedClients.Remove(client.clientId);
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// The connected client whose player is the entity, or null.
	/// </summary>
	private ClientInfo clientOfEntity(int _entityId)
	{
		ConnectionManager connectionManager = SingletonMonoBehaviour<ConnectionManager>.Instance;
		// With no client table, no entity has a client.
		if (connectionManager.connectedClients == null)
		{
			return null;
		}
		foreach (ClientInfo client in connectionManager.connectedClients.Values)
		{
			// A linear search that asks the connection manager for each client's entity.
			if (connectionManager.GetEntityIdForClientId(client.clientId) == _entityId)
			{
				return client;
			}
		}
		return null;
	}

	/// <summary>
	/// On the server, sends the RPC on to every client.
	/// </summary>
	private void toOthers(string _rpc, params object[] _args)
	{
		// Nothing is sent on a client.
		if (Network.isServer)
		{
			this.GetRPCNetworkView().RPC(_rpc, RPCMode.Others, _args);
		}
	}

	/// <summary>
	/// The view the game's RPCs go through: the connection manager's, whose object receives them.
	/// </summary>
	public NetworkView GetRPCNetworkView()
	{
		return SingletonMonoBehaviour<ConnectionManager>.Instance.networkView;
	}

	public void Cleanup()
	{
		if (this.World != null)
		{
			// Every entity is removed as unloaded before the world is dropped.
			foreach (EntityView entity in this.World.GetEntities())
			{
				this.World.RemoveEntity(entity.entityId, EnumRemoveEntityReason.Unloaded);
			}
		}
		foreach (GameObject effect in this.blockParticles.Values)
		{
			UnityEngine.Object.Destroy(effect);
		}
		this.blockParticles.Clear();
		this.lockedTileEntities.Clear();
		// With no world, Update only runs queued tasks.
		this.World = null;
		Log.Out("Game cleaned up");
	}

	public bool HasBlockParticleEffect(Vector3i _blockPos)
	{
		return this.blockParticles.ContainsKey(_blockPos);
	}

	public void GameMessage(EnumGameMessages _type, Entity _mainEntity, Entity _otherEntity)
	{
		// Only LeftGame has its own wording; any other type prints its enum name. The message goes
		// out with team -1 and no sender name.
		string message = (_type == EnumGameMessages.LeftGame) ? (_mainEntity.EntityName + " left the game") : _type.ToString();
		this.ChatMessage(message, -1, string.Empty, false);
	}

	public void RemoveEntityServer(int _entityId, EnumRemoveEntityReason _reason)
	{
		this.World.RemoveEntity(_entityId, _reason);
		ConnectionManager connectionManager = SingletonMonoBehaviour<ConnectionManager>.Instance;
		if (connectionManager.connectedClients != null)
		{
			// The entity is removed here first; clients hear of it on channel 1 only when a client
			// table exists.
			connectionManager.SendToAllConnectedClients(1, new NetPackage_EntityRemove(_entityId, _reason));
		}
	}

	public void RemoveEntityClient(int _entityId, EnumRemoveEntityReason _reason)
	{
		this.World.RemoveEntity(_entityId, _reason);
	}

	public void PlayerLogin(NetworkViewID _viewId, NetworkPlayer _networkPlayer, string _playerName, string _playerID, string _token, string _compatibilityVersion)
	{
		NetworkView view = this.GetRPCNetworkView();
		// The versions must match exactly, and a mismatched client is denied before any
		// authentication.
		if (_compatibilityVersion != GameManager.Version)
		{
			view.RPC("RPC_PlayerDenied", _networkPlayer, new object[] { "Version mismatch: the server runs " + GameManager.Version + ", the client " + _compatibilityVersion });
			return;
		}
		// The answer arrives later in the callback, which captures the view and the network player
		// it needs.
		SingletonMonoBehaviour<Authenticator>.Instance.AuthenticateUser(_playerName, _playerID, _token, delegate(string _userName, bool _bAllowed)
		{
			if (!_bAllowed)
			{
				Log.Out("Denied login of " + _userName);
				view.RPC("RPC_PlayerDenied", _networkPlayer, new object[] { "Authentication of " + _userName + " failed" });
				return;
			}
			// Only an authenticated user gets a client id, which is sent back with the server info
			// as text and an anti-cheat token.
			int clientId = SingletonMonoBehaviour<ConnectionManager>.Instance.AddClient(view, _networkPlayer);
			Log.Out(string.Format("Allowed login of {0} as client {1}", _userName, clientId));
			// Without server info, an empty one is made and sent.
			view.RPC("RPC_PlayerAllowed", _networkPlayer, new object[] { clientId, (this.gameServerInfo ?? new GameServerInfo()).ToString(), SingletonMonoBehaviour<Authenticator>.Instance.GenerateAntiCheatUserToken(_userName) });
		});
	}

	public void AddScoreServer(int _entityId, int _zombieKills, int _playerKills, int _otherTeamnumber)
	{
		Entity entity = this.World.GetEntity(_entityId) as Entity;
		if (entity == null)
		{
			return;
		}
		entity.KilledZombies += _zombieKills;
		entity.KilledPlayers += _playerKills;
		// A zombie kill scores 1 and a player kill 5, but player kills score nothing when the
		// other team number is not 0 and equals the entity's own. For example, 2 zombies and 1
		// player of team 3, killed by a team 1 entity, add 7; with the entity on team 3, they add
		// 2. The kill counters rise in both cases.
		entity.Score += _zombieKills + ((_otherTeamnumber != 0 && _otherTeamnumber == entity.TeamNumber) ? 0 : 5 * _playerKills);
		entity.bPlayerStatsChanged = true;
	}

	public void ReloadGun(int _entityId, float _warmupTime)
	{
		Entity entity = this.World.GetEntity(_entityId) as Entity;
		if (entity != null)
		{
			// The gun is ready at engine time plus warmup: warmup 2 at time 10 gives 12. Clients
			// are told even when the entity is missing here.
			entity.reloadingUntil = Time.time + _warmupTime;
		}
		this.toOthers("RPC_ReloadGun", _entityId, _warmupTime);
	}

	public void SetWorldTime(int _worldTimeUpper, int _worldTimeLower, int _timeOfDayInc)
	{
		// Casting through uint stops the lower half from being sign-extended: upper 1 and lower -1
		// give 8589934591.
		this.World.worldTime = ((ulong)(uint)_worldTimeUpper << 32) | (uint)_worldTimeLower;
		this.World.timeOfDayIncPerSec = _timeOfDayInc;
		this.toOthers("RPC_SetWorldTime", _worldTimeUpper, _worldTimeLower, _timeOfDayInc);
	}

	public void ExplosionServer(int _clrIdx, Vector3 _position, Vector3i _blockPos, Quaternion _rotation, byte[] _explosionData, int _playerIdx, float _delay, bool _bRemoveBlockAtExplPos)
	{
		// A positive delay reschedules the explosion through explodeLater and returns.
		if (_delay > 0f)
		{
			this.StartCoroutine(this.explodeLater(_clrIdx, _position, _blockPos, _rotation, _explosionData, _playerIdx, _delay, _bRemoveBlockAtExplPos));
			return;
		}
		// The first three bytes of the data give radius, damage and effect type; any byte that is
		// missing defaults to 3, 50 or 0.
		int radius = (_explosionData.Length > 0) ? _explosionData[0] : 3;
		int damage = (_explosionData.Length > 1) ? _explosionData[1] : 50;
		int expType = (_explosionData.Length > 2) ? _explosionData[2] : 0;
		List<Vector3i> changed = new List<Vector3i>();
		// Walks the cube around the block but keeps only a ball: radius 1 reaches the 6 face
		// neighbours and no edge cells, as 1+1 > 1.
		for (int x = -radius; x <= radius; x++)
		{
			for (int y = -radius; y <= radius; y++)
			{
				for (int z = -radius; z <= radius; z++)
				{
					Vector3i pos = _blockPos + new Vector3i(x, y, z);
					// Skips the centre unless told to remove it, and skips cells already of type
					// 0, so only cells that really change are listed.
					if (x * x + y * y + z * z > radius * radius || (pos == _blockPos && !_bRemoveBlockAtExplPos) || this.World.GetBlock(_clrIdx, pos).type == 0)
					{
						continue;
					}
					this.World.SetBlockRPC(_clrIdx, pos, BlockValue.Air);
					changed.Add(pos);
				}
			}
		}
		foreach (EntityView view in this.World.GetEntities())
		{
			Entity entity = view as Entity;
			// Flat damage for every entity within the radius of the explosion position; health at
			// or below 0 marks the entity dead.
			if (entity != null && Vector3.Distance(entity.position, _position) <= radius)
			{
				entity.Health -= damage;
				if (entity.Health <= 0)
				{
					entity.SetDead();
				}
			}
		}
		this.SpawnParticleEffect(expType, "explosion", _position, 1f, 1f, 1f, 1f, "explosion", false, _playerIdx);
		List<object> args = new List<object> { _clrIdx, _position, _rotation };
		// The client RPC has exactly 10 cell slots, each made of a flag, x, y, z and a block value
		// of 0. Only the first 10 changed cells are sent, and the rest are filled with unflagged
		// zeros; 3 changes give 3 flagged slots and 7 empty ones.
		for (int i = 0; i < 10; i++)
		{
			Vector3i pos = (i < changed.Count) ? changed[i] : Vector3i.zero;
			args.AddRange(new object[] { i < changed.Count, pos.x, pos.y, pos.z, 0 });
		}
		// The effect type goes last, to match ExplosionClient's last parameter.
		args.Add(expType);
		this.toOthers("RPC_ExplosionClient", args.ToArray());
	}

	public void ExplosionClient(int _clrIdx, Vector3 _center, Quaternion _rotation, bool valid1, int x1, int y1, int z1, int _fullBlock1, bool valid2, int x2, int y2, int z2, int _fullBlock2, bool valid3, int x3, int y3, int z3, int _fullBlock3, bool valid4, int x4, int y4, int z4, int _fullBlock4, bool valid5, int x5, int y5, int z5, int _fullBlock5, bool valid6, int x6, int y6, int z6, int _fullBlock6, bool valid7, int x7, int y7, int z7, int _fullBlock7, bool valid8, int x8, int y8, int z8, int _fullBlock8, bool valid9, int x9, int y9, int z9, int _fullBlock9, bool valid0, int x0, int y0, int z0, int _fullBlock0, int expType)
	{
		// Rebuilds the ten slots in the order the server packed them.
		bool[] valid = new bool[] { valid1, valid2, valid3, valid4, valid5, valid6, valid7, valid8, valid9, valid0 };
		int[] x = new int[] { x1, x2, x3, x4, x5, x6, x7, x8, x9, x0 };
		int[] y = new int[] { y1, y2, y3, y4, y5, y6, y7, y8, y9, y0 };
		int[] z = new int[] { z1, z2, z3, z4, z5, z6, z7, z8, z9, z0 };
		int[] full = new int[] { _fullBlock1, _fullBlock2, _fullBlock3, _fullBlock4, _fullBlock5, _fullBlock6, _fullBlock7, _fullBlock8, _fullBlock9, _fullBlock0 };
		for (int i = 0; i < 10; i++)
		{
			if (valid[i])
			{
				// Sets only the flagged slots, using the raw block value sent; ExplosionServer
				// sends 0 for each slot.
				this.World.SetBlockRPC(_clrIdx, new Vector3i(x[i], y[i], z[i]), new BlockValue { rawData = full[i] });
			}
		}
		this.SpawnParticleEffect(expType, "explosion", _center, 1f, 1f, 1f, 1f, "explosion", false, -1);
	}

	public void DropEntityItemServer(int _itemRawData, int _count, Vector3 _dropPos, Vector3 _initialMotion, Vector3 _randomPosAdd, float _lifetime, int _entityId)
	{
		EntityCreationData ecd = new EntityCreationData();
		ecd.entityClass = typeof(EntityItem).Name;
		// Takes the next id and advances the shared counter.
		ecd.id = EntityFactory.nextEntityID++;
		System.Random random = this.World.GetRand();
		// Each axis moves by a random fraction of the matching randomPosAdd component: 0.5 on x
		// with a draw of 0.4 moves x by 0.2.
		ecd.pos = _dropPos + new Vector3(_randomPosAdd.x * (float)random.NextDouble(), _randomPosAdd.y * (float)random.NextDouble(), _randomPosAdd.z * (float)random.NextDouble());
		ecd.itemStack = new InventoryField(new ItemValue { rawData = _itemRawData }, _count);
		ecd.lifetime = _lifetime;
		EntityView entity = EntityFactory.CreateEntity(ecd);
		entity.motion = _initialMotion;
		// Spawned here first, then announced to clients on channel 1 with the same creation data.
		this.World.SpawnEntityInWorld(entity, true);
		ConnectionManager connectionManager = SingletonMonoBehaviour<ConnectionManager>.Instance;
		if (connectionManager.connectedClients != null)
		{
			connectionManager.SendToAllConnectedClients(1, new NetPackage_EntitySpawn(ecd));
		}
	}

	public void AddVelocityToEntity(int _entityId, Vector3 _addVel)
	{
		EntityView entity = this.World.GetEntity(_entityId);
		if (entity != null)
		{
			entity.motion += _addVel;
		}
	}

	public void CollectEntityServer(int _itemId, int _playerId)
	{
		// Ignores ids that are not items.
		if (!(this.World.GetEntity(_itemId) is EntityItem))
		{
			return;
		}
		ClientInfo client = this.clientOfEntity(_playerId);
		// A player with a connected client is told of the pickup by RPC; any other player is
		// served here.
		if (client != null)
		{
			this.GetRPCNetworkView().RPC("RPC_CollectEntityClient", client.networkPlayer, new object[] { _itemId, _playerId });
		}
		else
		{
			this.CollectEntityClient(_itemId, _playerId);
		}
		// In either case, the item is then removed here and on all clients.
		this.RemoveEntityServer(_itemId, EnumRemoveEntityReason.Despawned);
	}

	public void CollectEntityClient(int _itemId, int _playerId)
	{
		EntityItem item = this.World.GetEntity(_itemId) as EntityItem;
		Entity player = this.World.GetEntity(_playerId) as Entity;
		// Does nothing without the item, the player and the crafting inventory UI.
		if (item == null || player == null || NGuiInvGridCrafting.Instance == null)
		{
			return;
		}
		// Moves what fits into the bag and the belt, changing the item's stack in place through
		// ref.
		NGuiInvGrid.TransferItemStackToBagAndBeltNoUpdate(NGuiInvGridCrafting.Instance.uiBag, NGuiInvGridCrafting.Instance.uiQuickAccess, ref item.itemStack);
		NGuiInvGridCrafting.Instance.uiBag.UpdateContent();
		NGuiInvGridCrafting.Instance.uiQuickAccess.UpdateContent();
		player.PlayOneShot("item_pickup", false);
		// Removed here only when everything was taken; a stack that is only partly taken stays.
		if (item.itemStack.IsEmpty())
		{
			this.World.RemoveEntity(_itemId, EnumRemoveEntityReason.Despawned);
		}
	}

	public void SpawnParticleEffect(int _type, string _name, Vector3 _pos, float _light, float _colR, float _colG, float _colB, string _soundName, bool _bCreateColliders, int _entityThatCausedIt)
	{
		GameObject effect = new GameObject("ParticleEffect " + _name);
		effect.transform.position = _pos;
		// A coroutine destroys the effect object after 5 seconds.
		this.StartCoroutine(this.destroyLater(effect, 5f));
		if (_soundName != null)
		{
			this.PlaySoundAtPosition(_pos, _soundName, 0, 1);
		}
	}

	public void PlaySoundAtPosition(Vector3 _pos, string _audioClipName, int _mode, int _distance)
	{
		AudioSource source = this.GetComponent<AudioSource>() ?? this.gameObject.AddComponent<AudioSource>();
		source.PlayOneShot(_audioClipName);
	}

	public void ShowInfoText(string _txt, int _timeInSec)
	{
		this.infoText = _txt;
		Log.Out("Info: " + _txt);
	}

	public void ChatMessage(string _msg, int _teamNo, string _playerName, bool _bOpenWdw)
	{
		// A named sender goes in front, as in "Server: hi"; clients get the message and the name
		// separately.
		string line = string.IsNullOrEmpty(_playerName) ? _msg : (_playerName + ": " + _msg);
		this.chatMessages.Add(line);
		Log.Out("Chat: " + line);
		this.toOthers("RPC_ChatMessage", _msg, _teamNo, _playerName, _bOpenWdw);
	}

	public void TELockServer(int _x, int _y, int _z, int _lootEntityId, int _entityIdThatOpenedIt)
	{
		Vector3i pos = new Vector3i(_x, _y, _z);
		int holder;
		// A different holder blocks the opening, while the same entity may open the container
		// again.
		if (this.lockedTileEntities.TryGetValue(pos, out holder) && holder != _entityIdThatOpenedIt)
		{
			Log.Out(string.Format("Container at {0} is in use by entity {1}", pos, holder));
			return;
		}
		// Takes or renews the lock, then opens the container for the opener: by RPC for a
		// connected client, here otherwise.
		this.lockedTileEntities[pos] = _entityIdThatOpenedIt;
		ClientInfo client = this.clientOfEntity(_entityIdThatOpenedIt);
		if (client != null)
		{
			this.GetRPCNetworkView().RPC("RPC_TEAccessClient", client.networkPlayer, new object[] { _x, _y, _z, _lootEntityId, _entityIdThatOpenedIt });
			return;
		}
		this.TEAccessClient(_x, _y, _z, _lootEntityId, _entityIdThatOpenedIt);
	}

	public void TEUnlockServer(int _x, int _y, int _z, int _lootEntityId)
	{
		// Unlocks the container whoever holds it; a position that is not locked leaves the table
		// as it is.
		this.lockedTileEntities.Remove(new Vector3i(_x, _y, _z));
	}

	public void TEAccessClient(int _x, int _y, int _z, int _lootEntityId, int _entityIdThatOpenedIt)
	{
		// Records the position in openContainer before the loot window opens.
		this.openContainer = new Vector3i(_x, _y, _z);
		if (NGUIWindowManager.Instance != null)
		{
			NGUIWindowManager.Instance.Open(EnumNGUIWindow.Loot);
		}
	}

	public void DropContentOfLootContainer(int _x, int _y, int _z, int _entityId)
	{
		LootContainerTileEntity container = this.World.GetTileEntity(new Vector3i(_x, _y, _z)) as LootContainerTileEntity;
		if (container == null)
		{
			return;
		}
		for (int i = 0; i < container.items.Length; i++)
		{
			// Each non-empty slot drops as an item one block above the block's corner plus half a
			// block on x and z, spread by up to half a block on x and z, and the slot is then
			// emptied.
			if (!container.items[i].IsEmpty())
			{
				this.DropEntityItemServer(container.items[i].itemValue.rawData, container.items[i].count, new Vector3(_x + 0.5f, _y + 1f, _z + 0.5f), Vector3.zero, new Vector3(0.5f, 0f, 0.5f), Constants.DroppedItemLifetime, _entityId);
				container.items[i] = default(InventoryField);
			}
		}
	}

	public void RequestToEnterGame(int _clientId, string _name)
	{
		Log.Out(string.Format("Client {0} ({1}) enters the game", _clientId, _name));
		// Catches the new client up on channel 1 with every entity present; each creation data
		// carries class, id, position, rotation and name.
		PackageQueue connection = SingletonMonoBehaviour<ConnectionManager>.Instance.GetNetConnection(_clientId, 1);
		foreach (EntityView entity in this.World.GetEntities())
		{
			EntityCreationData ecd = new EntityCreationData { entityClass = entity.GetType().Name, id = entity.entityId, pos = entity.position, rot = entity.rotation, entityName = (entity is Entity) ? ((Entity)entity).EntityName : string.Empty };
			connection.Send(new NetPackage_EntitySpawn(ecd));
		}
	}

	public void RequestToSpawnPlayer(int _clientId, string _name, string _className, string _skinTexture, int _chunkViewDim)
	{
		ConnectionManager connectionManager = SingletonMonoBehaviour<ConnectionManager>.Instance;
		System.Type playerClass = System.Type.GetType(_className);
		EntityCreationData ecd = new EntityCreationData();
		// A class name that resolves to an EntityPlayer type is kept; anything else, including an
		// unknown name, falls back to EntityPlayer.
		ecd.entityClass = (playerClass != null && typeof(EntityPlayer).IsAssignableFrom(playerClass)) ? _className : typeof(EntityPlayer).Name;
		ecd.id = EntityFactory.nextEntityID++;
		// Offset half a block on x and z from the spawn position.
		ecd.pos = this.World.SpawnPosition.ToVector3() + new Vector3(0.5f, 0f, 0.5f);
		ecd.entityName = _name;
		EntityPlayer player = (EntityPlayer)EntityFactory.CreateEntity(ecd);
		this.World.SpawnEntityInWorld(player, true);
		// Links the client to the entity, which clientOfEntity and entity-based sends rely on.
		connectionManager.RegisterClientEntity(_clientId, player.entityId);
		if (this.masterServer != null)
		{
			// The server list gets the new player count.
			this.masterServer.SetPlayerCount(this.World.playerEntities.list.Count);
		}
		Log.Out(string.Format("Spawned player {0} for client {1} as entity {2} at {3}", _name, _clientId, player.entityId, this.World.SpawnPosition));
		if (this.m_ChunkManager != null)
		{
			// The player gets an observer of chunks within the view size around spawn; each of its
			// chunks that is loaded goes to the client on channel 2.
			player.ChunkObserver = this.m_ChunkManager.AddChunkObserver(this.World.SpawnPosition, _chunkViewDim);
			PackageQueue chunks = connectionManager.GetNetConnection(_clientId, 2);
			foreach (long key in player.ChunkObserver.GetChunkKeys())
			{
				Chunk chunk = this.World.ChunkCache.GetChunkSync(key);
				if (chunk != null && chunks != null)
				{
					chunks.Send(new NetPackage_Chunk(chunk));
				}
			}
		}
		// Every connected client, the new one included, learns of the spawn.
		connectionManager.SendToAllConnectedClients(1, new NetPackage_EntitySpawn(ecd));
	}

	public void SimpleRPC(int _entityId, SimpleRPCType _type, bool _bExeLocal, bool _bOnlyLocal)
	{
		Entity entity = this.World.GetEntity(_entityId) as Entity;
		// Die marks the entity dead; any other type marks it alive.
		if (_bExeLocal && entity != null)
		{
			if (_type == SimpleRPCType.Die)
			{
				entity.SetDead();
			}
			else
			{
				entity.SetAlive();
			}
		}
		ConnectionManager connectionManager = SingletonMonoBehaviour<ConnectionManager>.Instance;
		// Passed on to every client except the entity's own, unless the call is local only.
		if (!_bOnlyLocal && connectionManager.connectedClients != null)
		{
			connectionManager.SendToAllConnectedClientsExceptEntityId(1, _entityId, new NetPackage_SimpleRPC(_entityId, _type));
		}
	}
}
