using System;
using UnityEngine;

/// <summary>
/// The world as its blocks see it: blocks by world position in the chunk clusters, with the hooks
/// that setting a block calls.
/// </summary>
public class World2
{
	public ChunkClusterList ChunkClusters = new ChunkClusterList();

	public ChunkCluster ChunkCache;

	public bool isEditor;

	protected GameManager gameManager;

	/// <summary>
	/// The physics told of the blocks placed and removed, where it runs.
	/// </summary>
	public BlockPhysics blockPhysics;

	private System.Random rand = new System.Random();

	public World2()
	{
		this.ChunkCache = new ChunkCluster(0);
		this.ChunkClusters.Add(this.ChunkCache);
	}

	public BlockValue GetBlock(int _x, int _y, int _z)
	{
		return this.GetBlock(0, _x, _y, _z);
	}

	public BlockValue GetBlock(Vector3i _pos)
	{
		return this.GetBlock(0, _pos.x, _pos.y, _pos.z);
	}

	public BlockValue GetBlock(int _clrIdx, Vector3i _pos)
	{
		return this.GetBlock(_clrIdx, _pos.x, _pos.y, _pos.z);
	}

	public BlockValue GetBlock(int _clrIdx, int _x, int _y, int _z)
	{
		Chunk chunk = this.getChunk(_clrIdx, _x, _y, _z);
		if (chunk == null)
		{
			return BlockValue.Air;
		}
		return chunk.GetBlock(_x & 15, _y, _z & 15);
	}

	public void SetBlockRPC(Vector3i _blockPos, BlockValue _blockValue)
	{
		this.SetBlockRPC(0, _blockPos, _blockValue);
	}

	/// <summary>
	/// Sets a block, and tells the physics that a block was placed or removed.
	/// </summary>
	public void SetBlockRPC(int _clrIdx, Vector3i _blockPos, BlockValue _blockValue)
	{
		Chunk chunk = this.getChunk(_clrIdx, _blockPos.x, _blockPos.y, _blockPos.z);
		if (chunk == null)
		{
			return;
		}
		int oldType = chunk.GetBlock(_blockPos.x & 15, _blockPos.y, _blockPos.z & 15).type;
		chunk.SetBlock(this, _blockPos.x & 15, _blockPos.y, _blockPos.z & 15, _blockValue);
		if (this.blockPhysics == null)
		{
			return;
		}
		if (_blockValue.type == 0 && oldType != 0)
		{
			this.blockPhysics.OnBlockRemoved(_blockPos.x, _blockPos.y, _blockPos.z);
		}
		else if (_blockValue.type != 0 && _blockValue.type != oldType)
		{
			this.blockPhysics.OnBlockPlaced(_blockPos.x, _blockPos.y, _blockPos.z, _blockValue);
		}
	}

	/// <summary>
	/// The brighter of the cell's two lights, 0 to 1.
	/// </summary>
	public float GetLightBrightness(Vector3i _blockPos)
	{
		Lighting lighting = this.GetLighting(_blockPos);
		return Mathf.Max(lighting.sun, lighting.block) / 15f;
	}

	/// <summary>
	/// The light of a cell: the open sky, 15, less what each block above takes (a block that takes
	/// 255 takes all); and the strongest light of the block or, one less, of its neighbours.
	/// </summary>
	public Lighting GetLighting(Vector3i _blockPos)
	{
		Chunk chunk = this.getChunk(0, _blockPos.x, 0, _blockPos.z);
		if (chunk == null || _blockPos.y < 0 || _blockPos.y >= Chunk.Height)
		{
			return new Lighting(15, 0);
		}
		int x = _blockPos.x & 15;
		int z = _blockPos.z & 15;
		float sun = 15f;
		for (int y = chunk.GetHeight(x, z); y > _blockPos.y && sun > 0f; y--)
		{
			BlockValue above = chunk.GetBlock(x, y, z);
			if (above.type != 0)
			{
				sun -= Block.list[above.type].GetLightAttenuation() / 17f;
			}
		}
		BlockValue bv = chunk.GetBlock(x, _blockPos.y, z);
		int light = Block.list[bv.type].GetLightValue(bv);
		foreach (Vector3i direction in Vector3i.AllDirections)
		{
			BlockValue neighbour = this.GetBlock(_blockPos + direction);
			light = Math.Max(light, Block.list[neighbour.type].GetLightValue(neighbour) - 1);
		}
		return new Lighting((byte)Math.Max(0, (int)Math.Round(sun)), (byte)light);
	}

	public TileEntityBase GetTileEntity(Vector3i _blockPos)
	{
		Chunk chunk = this.getChunk(0, _blockPos.x, _blockPos.y, _blockPos.z);
		if (chunk == null)
		{
			return null;
		}
		return chunk.GetTileEntity(World.toBlock(_blockPos));
	}

	public bool IsEditor()
	{
		return this.isEditor;
	}

	public IChunk GetChunkSync(int _chunkX, int _chunkY, int _chunkZ)
	{
		if (_chunkY != 0)
		{
			return null;
		}
		return this.ChunkCache.GetChunkSync(_chunkX, _chunkZ);
	}

	public GameManager GetGameManager()
	{
		return this.gameManager;
	}

	public System.Random GetRand()
	{
		return this.rand;
	}

	/// <summary>
	/// How well the block is held up, 0 to 15; 15 is grounded.
	/// </summary>
	public byte GetStability(int _x, int _y, int _z)
	{
		Chunk chunk = this.getChunk(0, _x, _y, _z);
		return (chunk != null) ? chunk.GetStability(_x & 15, _y, _z & 15) : (byte)0;
	}

	public byte GetStability(Vector3i _pos)
	{
		return this.GetStability(_pos.x, _pos.y, _pos.z);
	}

	public void SetStability(int _x, int _y, int _z, byte _stability)
	{
		Chunk chunk = this.getChunk(0, _x, _y, _z);
		if (chunk != null)
		{
			chunk.SetStability(_x & 15, _y, _z & 15, _stability);
		}
	}

	/// <summary>
	/// The block leaves its cell and falls as an entity until it lands on a block, where it is set
	/// again.
	/// </summary>
	public void AddFallingBlock(int _x, int _y, int _z, bool _bCheckStability)
	{
		Vector3i pos = new Vector3i(_x, _y, _z);
		BlockValue bv = this.GetBlock(pos);
		if (bv.type == 0 || (_bCheckStability && this.GetStability(pos) > 0))
		{
			return;
		}
		this.SetBlockRPC(pos, BlockValue.Air);
		EntityFallingBlock falling = new GameObject("FallingBlock").AddComponent<EntityFallingBlock>();
		falling.entityId = EntityFactory.nextEntityID++;
		falling.blockValue = bv;
		falling.width = 0.98f;
		falling.depth = 0.98f;
		falling.height = 0.98f;
		falling.position = new Vector3(_x + 0.5f, _y, _z + 0.5f);
		((World)this).SpawnEntityInWorld(falling, true);
	}

	private Chunk getChunk(int _clrIdx, int _x, int _y, int _z)
	{
		if (_y < 0 || _y >= Chunk.Height || _clrIdx < 0 || _clrIdx >= this.ChunkClusters.Count)
		{
			return null;
		}
		return this.ChunkClusters[_clrIdx].GetChunkSync(_x >> 4, _z >> 4);
	}
}
