using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's world: the blocks of World2, the entities in it and its seed.
/// </summary>
public class World : World2
{
	public int Seed;

	public EntityList<int, EntityPlayer> playerEntities = new EntityList<int, EntityPlayer>();

	public WorldBiomes gamePrefabs;

	public ulong worldTime;

	/// <summary>
	/// How far the time of day moves each second.
	/// </summary>
	public int timeOfDayIncPerSec = 20;

	/// <summary>
	/// The players connected to the server, as its client list last said.
	/// </summary>
	public List<NetPackage_ClientInfo.Entry> connectedPlayers = new List<NetPackage_ClientInfo.Entry>();

	/// <summary>
	/// Where players start, on the ground.
	/// </summary>
	public Vector3i SpawnPosition;

	private Dictionary<int, EntityView> entities = new Dictionary<int, EntityView>();

	private int localPlayerId = -1;

	public World(GameManager _gameManager, int _seed)
	{
		this.gameManager = _gameManager;
		this.Seed = _seed;
	}

	public const float Gravity = 9.81f;

	/// <summary>
	/// Seconds between two block ticks.
	/// </summary>
	public float tickInterval = 1f;

	private float untilTick;

	/// <summary>
	/// The world's frame: entities move every frame, blocks tick every tickInterval.
	/// </summary>
	public void Tick(float _deltaTime)
	{
		this.untilTick -= _deltaTime;
		if (this.untilTick <= 0f)
		{
			this.untilTick += this.tickInterval;
			foreach (ChunkCluster cluster in this.ChunkClusters)
			{
				foreach (Chunk chunk in cluster.GetChunks())
				{
					chunk.TickBlocks(this);
				}
			}
		}
		foreach (EntityView entity in this.GetEntities())
		{
			if (entity is Entity && this.GetEntity(entity.entityId) == entity)
			{
				this.UpdateEntity((Entity)entity, _deltaTime);
				EntityFallingBlock falling = entity as EntityFallingBlock;
				if (falling != null && (falling.onGround || falling.position.y < 0f))
				{
					this.landFallingBlock(falling);
				}
			}
		}
	}

	/// <summary>
	/// Moves an entity by its motion, with gravity, against the boxes of the blocks it does not
	/// pass through, then calls the blocks concerned: the one it lands on bounces it, the one it
	/// stands on is updated, the one its feet are in may slow it and, where the block asks for it,
	/// is walked on.
	/// </summary>
	public void UpdateEntity(Entity _e, float _deltaTime)
	{
		bool wasOnGround = _e.onGround;
		_e.motion.y -= World.Gravity * _deltaTime;
		Vector3 pos = _e.position;
		Vector3 move = _e.motion * _deltaTime;
		bool onGround = false;
		float y = pos.y + move.y;
		foreach (Bounds box in this.collidersAround(_e, pos, Mathf.Min(y, pos.y), Mathf.Max(y, pos.y) + _e.height))
		{
			if (move.y <= 0f && box.max.y <= pos.y + 0.001f && box.max.y >= y)
			{
				y = box.max.y;
				onGround = true;
			}
			else if (move.y > 0f && box.min.y >= pos.y + _e.height - 0.001f && box.min.y < y + _e.height)
			{
				y = box.min.y - _e.height;
				_e.motion.y = 0f;
			}
		}
		if (onGround)
		{
			_e.motion.y = 0f;
		}
		pos.y = y;
		Vector3 along = new Vector3(move.x, 0f, 0f);
		for (int axis = 0; axis < 2; axis++)
		{
			Vector3 next = pos + along;
			if (along != Vector3.zero && this.collidersAround(_e, next, next.y + 0.001f, next.y + _e.height).Exists((Bounds _b) => _b.max.y > next.y + 0.001f))
			{
				if (axis == 0)
				{
					_e.motion.x = 0f;
				}
				else
				{
					_e.motion.z = 0f;
				}
			}
			else
			{
				pos = next;
			}
			along = new Vector3(0f, 0f, move.z);
		}
		_e.position = pos;
		_e.onGround = onGround;
		_e.boundingBox = World.entityBox(_e, pos);
		_e.transform.position = pos;
		int x = MathUtils.FastFloor(pos.x);
		int z = MathUtils.FastFloor(pos.z);
		Vector3i below = new Vector3i(x, MathUtils.FastFloor(pos.y - 0.01f), z);
		Vector3i feet = new Vector3i(x, MathUtils.FastFloor(pos.y + 0.001f), z);
		BlockValue belowValue = this.GetBlock(below);
		if (onGround && !wasOnGround)
		{
			Block.list[belowValue.type].BounceEntity(this, below.x, below.y, below.z, belowValue, _e);
		}
		if (onGround)
		{
			Block.list[belowValue.type].OnEntityUpdate(this, below.x, below.y, below.z, belowValue, _e);
		}
		BlockValue feetValue = this.GetBlock(feet);
		Block feetBlock = Block.list[feetValue.type];
		feetBlock.SlowEntity(this, feet.x, feet.y, feet.z, feetValue, _e);
		if (feetBlock.needsOnEntityWalk)
		{
			feetBlock.OnEntityWalk(this, feet.x, feet.y, feet.z, feetValue, _e);
		}
	}

	/// <summary>
	/// A falling block that reached the ground is set in the first empty cell from where it lies.
	/// </summary>
	private void landFallingBlock(EntityFallingBlock _falling)
	{
		this.RemoveEntity(_falling.entityId, EnumRemoveEntityReason.Despawned);
		if (_falling.position.y < 0f)
		{
			return;
		}
		Vector3i cell = new Vector3i(MathUtils.FastFloor(_falling.position.x), (int)Math.Round(_falling.position.y), MathUtils.FastFloor(_falling.position.z));
		while (cell.y < Chunk.Height && this.GetBlock(cell).type != 0)
		{
			cell.y++;
		}
		this.SetBlockRPC(cell, _falling.blockValue);
	}

	private static Bounds entityBox(Entity _e, Vector3 _pos)
	{
		return BoundsUtil.GetCube(_pos.x - _e.width / 2f, _pos.y, _pos.z - _e.depth / 2f, _pos.x + _e.width / 2f, _pos.y + _e.height, _pos.z + _e.depth / 2f);
	}

	/// <summary>
	/// The boxes of the blocks the entity cannot pass, under its footprint at pos, in the cells from
	/// minY to maxY; a block with a solid top is a floor at its top even where it has no box.
	/// </summary>
	private List<Bounds> collidersAround(Entity _e, Vector3 _pos, float _minY, float _maxY)
	{
		List<Bounds> result = new List<Bounds>();
		Bounds footprint = World.entityBox(_e, _pos);
		for (int bx = MathUtils.FastFloor(footprint.min.x); bx <= MathUtils.FastFloor(footprint.max.x - 0.0001f); bx++)
		{
			for (int bz = MathUtils.FastFloor(footprint.min.z); bz <= MathUtils.FastFloor(footprint.max.z - 0.0001f); bz++)
			{
				for (int by = MathUtils.FastFloor(_minY) - 1; by <= MathUtils.FastFloor(_maxY); by++)
				{
					BlockValue bv = this.GetBlock(bx, by, bz);
					Block block = Block.list[bv.type];
					if (bv.type == 0 || block == null)
					{
						continue;
					}
					if (!block.CanPassThrough(bv, BlockFace.None))
					{
						foreach (Bounds box in block.GetBounds(bv, new Vector3(bx, by, bz)))
						{
							if (box.max.x > footprint.min.x && box.min.x < footprint.max.x && box.max.z > footprint.min.z && box.min.z < footprint.max.z)
							{
								result.Add(box);
							}
						}
					}
					else if (block.IsSolidTop())
					{
						result.Add(BoundsUtil.GetCube(bx, by + 1f, bz, bx + 1f, by + 1f, bz + 1f));
					}
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Generates the chunks within a radius of the spawn point of the first biome cell: the terrain
	/// of each, then the decoration of each, which needs its +X, +Z and +X+Z neighbours. What was
	/// generated is the world's ground.
	/// </summary>
	public void GenerateChunks(int _radius)
	{
		this.gamePrefabs = WorldBiomes.Instance;
		DynamicPrefabDecorator prefabs = new DynamicPrefabDecorator(this.gamePrefabs);
		BiomeGeneratorFromBiomeCellData biomes = new BiomeGeneratorFromBiomeCellData(this.Seed, prefabs);
		Vector2 spawn = BiomeGrid.Instance.GetBiomeCellByWorldPos(BiomeGrid.CellSize / 2, BiomeGrid.CellSize / 2).SpawnPoint;
		this.SpawnPosition = new Vector3i((int)spawn.x, 0, (int)spawn.y);
		int _chunkX = World.toChunkXZ(this.SpawnPosition.x);
		int _chunkZ = World.toChunkXZ(this.SpawnPosition.z);
		TerrainFromBiomeCellData terrain = new TerrainFromBiomeCellData();
		terrain.Init(this, biomes, this.Seed);
		WorldDecoratorFromBiomeCellData decorator = new WorldDecoratorFromBiomeCellData(biomes, prefabs);
		for (int x = _chunkX - _radius; x <= _chunkX + _radius; x++)
		{
			for (int z = _chunkZ - _radius; z <= _chunkZ + _radius; z++)
			{
				Chunk chunk = new Chunk(x, z);
				terrain.GenerateTerrain(chunk);
				this.ChunkCache.AddChunkSync(chunk);
			}
		}
		foreach (Chunk chunk in this.ChunkCache.GetChunks())
		{
			Chunk xp1 = this.ChunkCache.GetChunkSync(chunk.X + 1, chunk.Z);
			Chunk zp1 = this.ChunkCache.GetChunkSync(chunk.X, chunk.Z + 1);
			Chunk xzp1 = this.ChunkCache.GetChunkSync(chunk.X + 1, chunk.Z + 1);
			decorator.DecorateChunkOverlapping(this, chunk, xp1, zp1, xzp1, this.Seed);
		}
		foreach (Chunk chunk in this.ChunkCache.GetChunks())
		{
			for (int xz = 0; xz < Chunk.Width * Chunk.Width; xz++)
			{
				for (int y = 0; y < Chunk.Height; y++)
				{
					chunk.SetBlockRaw(xz, y, chunk.GetBlock(xz % Chunk.Width, y, xz / Chunk.Width));
				}
			}
		}
		Chunk spawnChunk = this.ChunkCache.GetChunkSync(_chunkX, _chunkZ);
		this.SpawnPosition.y = spawnChunk.GetHeight(World.toBlockXZ(this.SpawnPosition.x), World.toBlockXZ(this.SpawnPosition.z)) + 1;
	}

	public EntityView GetEntity(int _entityId)
	{
		EntityView entity;
		this.entities.TryGetValue(_entityId, out entity);
		return entity;
	}

	public List<EntityView> GetEntities()
	{
		return new List<EntityView>(this.entities.Values);
	}

	public int GetLocalPlayerId()
	{
		return this.localPlayerId;
	}

	/// <summary>
	/// A client's world is remote: the server holds the real one.
	/// </summary>
	public bool IsRemote()
	{
		return !Network.isServer && !GameManager.IsDedicatedServer;
	}

	public void SpawnEntityInWorld(EntityView _entity, bool _bSpawnedOnServer)
	{
		_entity.world = this;
		this.entities[_entity.entityId] = _entity;
		if (this.IsRemote() && _entity is EntityPlayer && ((Entity)_entity).EntityName == GamePrefs.GetString(EnumGamePrefs.PlayerName))
		{
			this.localPlayerId = _entity.entityId;
		}
		if (_entity is EntityPlayer)
		{
			this.playerEntities.Add(_entity.entityId, (EntityPlayer)_entity);
		}
	}

	/// <summary>
	/// Removes an entity from the world and the scene.
	/// </summary>
	public void RemoveEntity(int _entityId, EnumRemoveEntityReason _reason)
	{
		EntityView entity = this.GetEntity(_entityId);
		if (entity == null)
		{
			return;
		}
		this.entities.Remove(_entityId);
		this.playerEntities.Remove(_entityId);
		UnityEngine.Object.Destroy(entity.gameObject);
	}

	/// <summary>
	/// The chunk of a world x or z.
	/// </summary>
	public static int toChunkXZ(int _v)
	{
		return _v >> 4;
	}

	/// <summary>
	/// The chunk of a world y: chunks are 256 high.
	/// </summary>
	public static int toChunkY(int _v)
	{
		return _v >> 8;
	}

	public static Vector3i toBlock(Vector3i _pos)
	{
		return new Vector3i(_pos.x & 15, _pos.y, _pos.z & 15);
	}

	public static Vector3i toBlock(int _x, int _y, int _z)
	{
		return new Vector3i(_x & 15, _y, _z & 15);
	}

	public static int toBlockXZ(int _v)
	{
		return _v & 15;
	}
}
