using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Sets the game going: loads the preferences when it wakes, then at start either starts the
/// dedicated server (blocks, world, connections, anti-cheat) or logs the local user in as a client.
/// Runs the tasks that other threads hand to the main thread every frame.
/// </summary>
public class GameManager : MonoBehaviour, INetConnectionCallbacks
{
	public static bool IsDedicatedServer;

	/// <summary>
	/// The server generates the chunks this far around the spawn chunk.
	/// </summary>
	public const int SpawnChunkRadius = 4;

	public World World;

	public ChunkManager m_ChunkManager;

	public GUIConsole m_GUIConsole;

	public AdminTools adminTools;

	private Queue<SingleTask> singleTasks = new Queue<SingleTask>();

	private Dictionary<Vector3i, GameObject> blockParticles = new Dictionary<Vector3i, GameObject>();

	private Dictionary<Vector3i, int> lockedTileEntities = new Dictionary<Vector3i, int>();

	/// <summary>
	/// The container whose window was opened last.
	/// </summary>
	public Vector3i openContainer;

	protected void Awake()
	{
		GamePrefs.Load();
	}

	protected void Start()
	{
		GameManager.IsDedicatedServer = GamePrefs.GetBool(EnumGamePrefs.DedicatedServer);
		if (GameManager.IsDedicatedServer)
		{
			this.StartServer();
			return;
		}
		SingletonMonoBehaviour<Authenticator>.Instance.LoginUserOnStartup(new LoginUserCallback(this.onLoginUser));
	}

	protected void Update()
	{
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
		if (this.World == null)
		{
			return;
		}
		ConnectionManager connectionManager = SingletonMonoBehaviour<ConnectionManager>.Instance;
		if (GameManager.IsDedicatedServer && connectionManager.NetworkServer != null)
		{
			connectionManager.UpdateServerConnections();
		}
		this.World.Tick(Time.deltaTime);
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

	protected void OnApplicationQuit()
	{
		SingletonMonoBehaviour<ConnectionManager>.Instance.Shutdown();
		Log.Out("Game stopped");
	}

	public void StartServer()
	{
		Block.LoadDefinitions(Path.Combine(AppContext.BaseDirectory, "Data", "blocks.xml"));
		this.World = new World(this, GamePrefs.GetInt(EnumGamePrefs.WorldSeed));
		this.World.GenerateChunks(GameManager.SpawnChunkRadius);
		this.m_ChunkManager = new ChunkManager();
		this.World.blockPhysics = new BlockPhysics();
		this.World.blockPhysics.Initialize(this, this.World);
		int port = GamePrefs.GetInt(EnumGamePrefs.ServerPort);
		SingletonMonoBehaviour<ConnectionManager>.Instance.StartServer(port, this, new BasePackageQueue.AddSingleTaskHandler(this.AddSingleTask));
		SingletonMonoBehaviour<Authenticator>.Instance.OnStartAsServer(new Authenticator.OnKickPlayerDelegate(this.kickPlayer));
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
		GameObject effect = new GameObject("ParticleEffect " + _name);
		effect.transform.position = _blockPos.ToVector3();
		this.blockParticles[_blockPos] = effect;
	}

	public void RemoveBlockParticleEffect(Vector3i _blockPos)
	{
		GameObject effect;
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
		return this.lockedTileEntities.TryGetValue(_blockPos, out holder) ? holder : -1;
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
			Log.Error("Login failed: " + _message);
			return;
		}
		Log.Out(_message);
		SingletonMonoBehaviour<ConnectionManager>.Instance.Connect(GamePrefs.GetString(EnumGamePrefs.ConnectToServerIP), GamePrefs.GetInt(EnumGamePrefs.ConnectToServerPort), null);
	}

	private void kickPlayer(string _playerName, bool _isBanned, DateTime _banExpire)
	{
		Log.Out("Kicking player " + _playerName + (_isBanned ? (", banned until " + _banExpire) : string.Empty));
		ConnectionManager connectionManager = SingletonMonoBehaviour<ConnectionManager>.Instance;
		foreach (EntityPlayer player in this.World.playerEntities.list)
		{
			if (player.EntityName.ToLower() != _playerName)
			{
				continue;
			}
			foreach (KeyValuePair<int, int> pair in connectionManager.mapClientToEntity)
			{
				if (pair.Value == player.entityId)
				{
					connectionManager.RemovePlayer(pair.Key, false);
					connectionManager.connectedClients.Remove(pair.Key);
					return;
				}
			}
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
		throw new NotImplementedException("issue 7");
	}

	public bool HasBlockParticleEffect(Vector3i _blockPos)
	{
		return this.blockParticles.ContainsKey(_blockPos);
	}

	public void GameMessage(EnumGameMessages _type, Entity _mainEntity, Entity _otherEntity)
	{
		throw new NotImplementedException("issue 7");
	}

	public void RemoveEntityServer(int _entityId, EnumRemoveEntityReason _reason)
	{
		throw new NotImplementedException("issue 7");
	}

	public void RemoveEntityClient(int _entityId, EnumRemoveEntityReason _reason)
	{
		throw new NotImplementedException("issue 7");
	}

	public void PlayerLogin(NetworkViewID _viewId, NetworkPlayer _networkPlayer, string _playerName, string _playerID, string _token, string _compatibilityVersion)
	{
		throw new NotImplementedException("issue 7");
	}

	public void AddScoreServer(int _entityId, int _zombieKills, int _playerKills, int _otherTeamnumber)
	{
		throw new NotImplementedException("issue 7");
	}

	public void ReloadGun(int _entityId, float _warmupTime)
	{
		throw new NotImplementedException("issue 7");
	}

	public void SetWorldTime(int _worldTimeUpper, int _worldTimeLower, int _timeOfDayInc)
	{
		throw new NotImplementedException("issue 7");
	}

	public void ExplosionServer(int _clrIdx, Vector3 _position, Vector3i _blockPos, Quaternion _rotation, byte[] _explosionData, int _playerIdx, float _delay, bool _bRemoveBlockAtExplPos)
	{
		throw new NotImplementedException("issue 7");
	}

	public void ExplosionClient(int _clrIdx, Vector3 _center, Quaternion _rotation, bool valid1, int x1, int y1, int z1, int _fullBlock1, bool valid2, int x2, int y2, int z2, int _fullBlock2, bool valid3, int x3, int y3, int z3, int _fullBlock3, bool valid4, int x4, int y4, int z4, int _fullBlock4, bool valid5, int x5, int y5, int z5, int _fullBlock5, bool valid6, int x6, int y6, int z6, int _fullBlock6, bool valid7, int x7, int y7, int z7, int _fullBlock7, bool valid8, int x8, int y8, int z8, int _fullBlock8, bool valid9, int x9, int y9, int z9, int _fullBlock9, bool valid0, int x0, int y0, int z0, int _fullBlock0, int expType)
	{
		throw new NotImplementedException("issue 7");
	}

	public void DropEntityItemServer(int _itemRawData, int _count, Vector3 _dropPos, Vector3 _initialMotion, Vector3 _randomPosAdd, float _lifetime, int _entityId)
	{
		EntityCreationData ecd = new EntityCreationData();
		ecd.entityClass = typeof(EntityItem).Name;
		ecd.id = EntityFactory.nextEntityID++;
		System.Random random = this.World.GetRand();
		ecd.pos = _dropPos + new Vector3(_randomPosAdd.x * (float)random.NextDouble(), _randomPosAdd.y * (float)random.NextDouble(), _randomPosAdd.z * (float)random.NextDouble());
		ecd.itemStack = new InventoryField(new ItemValue { rawData = _itemRawData }, _count);
		ecd.lifetime = _lifetime;
		EntityView entity = EntityFactory.CreateEntity(ecd);
		entity.fd00a2 = _initialMotion;
		this.World.SpawnEntityInWorld(entity, true);
	}

	public void AddVelocityToEntity(int _entityId, Vector3 _addVel)
	{
		throw new NotImplementedException("issue 7");
	}

	public void CollectEntityServer(int _itemId, int _playerId)
	{
		throw new NotImplementedException("issue 7");
	}

	public void CollectEntityClient(int _itemId, int _playerId)
	{
		throw new NotImplementedException("issue 7");
	}

	public void SpawnParticleEffect(int _type, string _name, Vector3 _pos, float _light, float _colR, float _colG, float _colB, string _soundName, bool _bCreateColliders, int _entityThatCausedIt)
	{
		GameObject effect = new GameObject("ParticleEffect " + _name);
		effect.transform.position = _pos;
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
		throw new NotImplementedException("issue 7");
	}

	public void ChatMessage(string _msg, int _teamNo, string _playerName, bool _bOpenWdw)
	{
		throw new NotImplementedException("issue 7");
	}

	public void TELockServer(int _x, int _y, int _z, int _lootEntityId, int _entityIdThatOpenedIt)
	{
		Vector3i pos = new Vector3i(_x, _y, _z);
		int holder;
		if (this.lockedTileEntities.TryGetValue(pos, out holder) && holder != _entityIdThatOpenedIt)
		{
			Log.Out(string.Format("Container at {0} is in use by entity {1}", pos, holder));
			return;
		}
		this.lockedTileEntities[pos] = _entityIdThatOpenedIt;
		this.TEAccessClient(_x, _y, _z, _lootEntityId, _entityIdThatOpenedIt);
	}

	public void TEUnlockServer(int _x, int _y, int _z, int _lootEntityId)
	{
		this.lockedTileEntities.Remove(new Vector3i(_x, _y, _z));
	}

	public void TEAccessClient(int _x, int _y, int _z, int _lootEntityId, int _entityIdThatOpenedIt)
	{
		this.openContainer = new Vector3i(_x, _y, _z);
		if (NGUIWindowManager.Instance != null)
		{
			NGUIWindowManager.Instance.Open(EnumNGUIWindow.Loot);
		}
	}

	public void DropContentOfLootContainer(int _x, int _y, int _z, int _entityId)
	{
		throw new NotImplementedException("issue 7");
	}

	public void RequestToEnterGame(int _clientId, string _name)
	{
		Log.Out(string.Format("Client {0} ({1}) enters the game", _clientId, _name));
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
		ecd.entityClass = (playerClass != null && typeof(EntityPlayer).IsAssignableFrom(playerClass)) ? _className : typeof(EntityPlayer).Name;
		ecd.id = EntityFactory.nextEntityID++;
		ecd.pos = this.World.SpawnPosition.ToVector3() + new Vector3(0.5f, 0f, 0.5f);
		ecd.entityName = _name;
		EntityPlayer player = (EntityPlayer)EntityFactory.CreateEntity(ecd);
		this.World.SpawnEntityInWorld(player, true);
		connectionManager.RegisterClientEntity(_clientId, player.entityId);
		Log.Out(string.Format("Spawned player {0} for client {1} as entity {2} at {3}", _name, _clientId, player.entityId, this.World.SpawnPosition));
		if (this.m_ChunkManager != null)
		{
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
		connectionManager.SendToAllConnectedClients(1, new NetPackage_EntitySpawn(ecd));
	}

	public void SimpleRPC(int _entityId, SimpleRPCType _type, bool _bExeLocal, bool _bOnlyLocal)
	{
		Entity entity = this.World.GetEntity(_entityId) as Entity;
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
		if (!_bOnlyLocal && connectionManager.connectedClients != null)
		{
			connectionManager.SendToAllConnectedClientsExceptEntityId(1, _entityId, new NetPackage_SimpleRPC(_entityId, _type));
		}
	}
}
