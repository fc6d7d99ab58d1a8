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

	private Dictionary<int, EntityView> entities = new Dictionary<int, EntityView>();

	private int localPlayerId = -1;

	public World(GameManager _gameManager, int _seed)
	{
		this.gameManager = _gameManager;
		this.Seed = _seed;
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

	public void SetLocalPlayer(int _entityId)
	{
		this.localPlayerId = _entityId;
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
		this.entities[_entity.entityId] = _entity;
		if (_entity is EntityPlayer)
		{
			this.playerEntities.Add(_entity.entityId, (EntityPlayer)_entity);
		}
	}

	/// <summary>
	/// Removes an entity from the world and the scene.
	/// </summary>
	public void md005e(int _entityId, EnumRemoveEntityReason _reason)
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
	public static int md003e(int _v)
	{
		return _v >> 4;
	}

	/// <summary>
	/// The chunk of a world y: chunks are 256 high.
	/// </summary>
	public static int md003f(int _v)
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
