using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using UnityEngine;

/// <summary>
/// A column of 16 x 256 x 16 blocks at chunk position X, Z: the blocks with their density, the
/// height of each column and the tile entities.
/// </summary>
public class Chunk : IChunk
{
	public const int Width = 16;

	public const int Height = 256;

	public int X;

	public int Z;

	public long Key;

	private BlockValue[] blocks = new BlockValue[Chunk.Width * Chunk.Height * Chunk.Width];

	private sbyte[] density = new sbyte[Chunk.Width * Chunk.Height * Chunk.Width];

	private byte[] stability = new byte[Chunk.Width * Chunk.Height * Chunk.Width];

	private byte[] heights = new byte[Chunk.Width * Chunk.Width];

	private byte[] terrainHeights = new byte[Chunk.Width * Chunk.Width];

	private Vector3[] terrainNormals = new Vector3[Chunk.Width * Chunk.Width];

	private EnumDecoAllowed[] decoAllowed = new EnumDecoAllowed[Chunk.Width * Chunk.Width];

	private Dictionary<Vector3i, TileEntityBase> tileEntities = new Dictionary<Vector3i, TileEntityBase>();

	private Dictionary<Vector3i, EntityBlockCreationData> blockEntities = new Dictionary<Vector3i, EntityBlockCreationData>();

	private HashSet<int> tickingBlocks = new HashSet<int>();

	/// <summary>
	/// The chunk's meshes for display, by the blocks' mesh index; built again after changes.
	/// </summary>
	public ChunkMesh[] meshes;

	public bool NeedsMesh = true;

	public const int MeshCount = 3;

	public Chunk()
	{
	}

	public Chunk(int _x, int _z)
	{
		this.X = _x;
		this.Z = _z;
		this.Key = Chunk.MakeKey(_x, _z);
	}

	public int ClrIdx { get; set; }

	/// <summary>
	/// Set on a chunk that came over the network.
	/// </summary>
	public bool IsFromNetwork { get; set; }

	public static long MakeKey(int _chunkX, int _chunkZ)
	{
		return ((long)_chunkZ << 32) | (uint)_chunkX;
	}

	private static int index(int _x, int _y, int _z)
	{
		return (_y << 8) | (_z << 4) | _x;
	}

	public BlockValue GetBlock(int _x, int _y, int _z)
	{
		return this.blocks[Chunk.index(_x, _y, _z)];
	}

	/// <summary>
	/// Sets a block at a chunk-local position and tells the blocks concerned: the old block that it
	/// was removed, the new one that it was added (or changed, for the same type), and the six
	/// neighbours that their neighbour changed. A new block waits for the physics to give it its
	/// stability; an emptied cell keeps its old one for the physics to clear from.
	/// </summary>
	public void SetBlock(World2 _world, int _x, int _y, int _z, BlockValue _blockValue)
	{
		BlockValue old = this.GetBlock(_x, _y, _z);
		int idx = Chunk.index(_x, _y, _z);
		byte oldStability = this.stability[idx];
		this.SetBlockRaw(_x + _z * Chunk.Width, _y, _blockValue);
		this.stability[idx] = (_blockValue.type == 0) ? oldStability : (byte)0;
		if (_world == null || old.Equals(_blockValue))
		{
			return;
		}
		Vector3i pos = this.ToWorldPos(new Vector3i(_x, _y, _z));
		if (old.type != _blockValue.type)
		{
			if (Block.list[old.type] != null)
			{
				Block.list[old.type].OnBlockRemoved(_world, this, pos, old);
			}
			if (Block.list[_blockValue.type] != null)
			{
				Block.list[_blockValue.type].OnBlockAdded(_world, this, pos, _blockValue);
			}
		}
		else if (Block.list[_blockValue.type] != null)
		{
			Block.list[_blockValue.type].OnBlockChanged(_world, this.ClrIdx, pos, old, _blockValue);
		}
		foreach (Vector3i direction in Vector3i.AllDirections)
		{
			Vector3i neighbourPos = pos + direction;
			BlockValue neighbour = _world.GetBlock(this.ClrIdx, neighbourPos);
			if (Block.list[neighbour.type] != null)
			{
				Block.list[neighbour.type].OnNeighborChanged(_world, this.ClrIdx, neighbourPos, neighbour, pos, _blockValue, old);
			}
		}
	}

	/// <summary>
	/// Sets a block at column offset x + z * 16 without telling any block. The world's own blocks
	/// are its ground: a block set this way is grounded (stability 15), unless liquid.
	/// </summary>
	public void SetBlockRaw(int _xzOffs, int _y, BlockValue _blockValue)
	{
		int x = _xzOffs % Chunk.Width;
		int z = _xzOffs / Chunk.Width;
		int idx = Chunk.index(x, _y, z);
		this.blocks[idx] = _blockValue;
		this.NeedsMesh = true;
		Block block = (Block.list != null && _blockValue.type < Block.list.Length) ? Block.list[_blockValue.type] : null;
		this.stability[idx] = (byte)((_blockValue.type != 0 && (block == null || !block.blockMaterial.IsLiquid)) ? 15 : 0);
		if (block != null && block.needsTicks)
		{
			this.tickingBlocks.Add(idx);
		}
		else
		{
			this.tickingBlocks.Remove(idx);
		}
		if (_blockValue.type != 0 && _y > this.heights[_xzOffs])
		{
			this.heights[_xzOffs] = (byte)_y;
		}
		else if (_blockValue.type == 0 && _y == this.heights[_xzOffs])
		{
			int y = _y;
			while (y > 0 && this.blocks[Chunk.index(x, y, z)].type == 0)
			{
				y--;
			}
			this.heights[_xzOffs] = (byte)y;
		}
	}

	/// <summary>
	/// Gives each block that asked for ticks its tick.
	/// </summary>
	public void TickBlocks(World2 _world)
	{
		foreach (int idx in new List<int>(this.tickingBlocks))
		{
			BlockValue bv = this.blocks[idx];
			Vector3i pos = this.ToWorldPos(new Vector3i(idx & 15, idx >> 8, (idx >> 4) & 15));
			Block.list[bv.type].OnBlockTick(_world, this.ClrIdx, pos, bv, false);
		}
	}

	/// <summary>
	/// Builds the chunk's meshes: each block's shape draws itself, a cube face by face where the
	/// neighbour leaves the face open, lit by the light of the cell and its neighbours.
	/// </summary>
	public void BuildMeshes(World2 _world)
	{
		ChunkMesh[] result = new ChunkMesh[Chunk.MeshCount];
		for (int i = 0; i < result.Length; i++)
		{
			result[i] = new ChunkMesh();
		}
		BlockValue[] neighbours = new BlockValue[6];
		for (int idx = 0; idx < this.blocks.Length; idx++)
		{
			BlockValue bv = this.blocks[idx];
			Block block = Block.list[bv.type];
			if (bv.type == 0 || block == null)
			{
				continue;
			}
			Vector3i pos = this.ToWorldPos(new Vector3i(idx & 15, idx >> 8, (idx >> 4) & 15));
			BlockShapeCube cube = block.shape as BlockShapeCube;
			bool visible = cube == null || cube.IsRenderDecoration();
			for (int face = 0; face < 6; face++)
			{
				neighbours[face] = _world.GetBlock(this.ClrIdx, pos + Vector3i.AllDirections[face]);
				visible = visible || cube.isRenderFace(bv, (BlockFace)face, neighbours[face]);
			}
			if (!visible)
			{
				continue;
			}
			LightingAround lighting = new LightingAround();
			lighting[LightingAround.Pos.Middle] = _world.GetLighting(pos);
			for (int face = 0; face < 6; face++)
			{
				lighting[(LightingAround.Pos)(face + 1)] = _world.GetLighting(pos + Vector3i.AllDirections[face]);
			}
			if (cube != null)
			{
				cube.renderFaces(bv, pos.ToVector3(), neighbours, lighting, result);
			}
			else
			{
				block.shape.renderFull(bv, pos.ToVector3(), null, lighting, result);
			}
		}
		this.meshes = result;
		this.NeedsMesh = false;
	}

	public byte GetStability(int _x, int _y, int _z)
	{
		return this.stability[Chunk.index(_x, _y, _z)];
	}

	public void SetStability(int _x, int _y, int _z, byte _stability)
	{
		this.stability[Chunk.index(_x, _y, _z)] = _stability;
	}

	public sbyte GetDensity(int _x, int _y, int _z)
	{
		return this.density[Chunk.index(_x, _y, _z)];
	}

	public sbyte GetDensity(int _xzOffs, int _y)
	{
		return this.density[(_y << 8) | _xzOffs];
	}

	public void SetDensity(int _xzOffs, int _y, sbyte _density)
	{
		this.density[(_y << 8) | _xzOffs] = _density;
	}

	/// <summary>
	/// The height of the highest block of the column that is not air.
	/// </summary>
	public byte GetHeight(int _x, int _z)
	{
		return this.heights[_x + _z * Chunk.Width];
	}

	public byte GetTerrainHeight(int _x, int _z)
	{
		return this.terrainHeights[_x + _z * Chunk.Width];
	}

	public void SetTerrainHeight(int _x, int _z, byte _height)
	{
		this.terrainHeights[_x + _z * Chunk.Width] = _height;
	}

	public Vector3 GetTerrainNormal(int _x, int _z)
	{
		return this.terrainNormals[_x + _z * Chunk.Width];
	}

	public void SetTerrainNormal(int _x, int _z, Vector3 _normal)
	{
		this.terrainNormals[_x + _z * Chunk.Width] = _normal;
	}

	public EnumDecoAllowed GetDecoAllowedAt(int _x, int _z)
	{
		return this.decoAllowed[_x + _z * Chunk.Width];
	}

	public void SetDecoAllowedAt(int _x, int _z, EnumDecoAllowed _value)
	{
		this.decoAllowed[_x + _z * Chunk.Width] = _value;
	}

	public int GetBlockWorldPosX(int _x)
	{
		return this.X * Chunk.Width + _x;
	}

	public int GetBlockWorldPosZ(int _z)
	{
		return this.Z * Chunk.Width + _z;
	}

	public Vector3i ToWorldPos(Vector3i _localPos)
	{
		return new Vector3i(this.X * Chunk.Width + _localPos.x, _localPos.y, this.Z * Chunk.Width + _localPos.z);
	}

	public TileEntityBase GetTileEntity(Vector3i _localPos)
	{
		TileEntityBase te;
		this.tileEntities.TryGetValue(_localPos, out te);
		return te;
	}

	public void AddTileEntity(TileEntityBase _te)
	{
		this.tileEntities[_te.localChunkPos] = _te;
	}

	public void RemoveTileEntityAt<T>(World2 _world, Vector3i _localPos) where T : TileEntityBase
	{
		if (this.GetTileEntity(_localPos) is T)
		{
			this.tileEntities.Remove(_localPos);
		}
	}

	/// <summary>
	/// The model of the block at a world position, where it has one.
	/// </summary>
	public EntityBlockCreationData GetBlockEntity(Vector3i _blockPos)
	{
		EntityBlockCreationData blockEntity;
		this.blockEntities.TryGetValue(World.toBlock(_blockPos), out blockEntity);
		return blockEntity;
	}

	public void SetBlockEntity(Vector3i _blockPos, EntityBlockCreationData _blockEntity)
	{
		if (_blockEntity == null)
		{
			this.blockEntities.Remove(World.toBlock(_blockPos));
			return;
		}
		this.blockEntities[World.toBlock(_blockPos)] = _blockEntity;
	}

	public void write(BinaryWriter _bw)
	{
		_bw.Write(this.X);
		_bw.Write(this.Z);
		MemoryStream packed = new MemoryStream();
		using (BinaryWriter bw = new BinaryWriter(new DeflateStream(packed, CompressionLevel.Fastest, true)))
		{
			foreach (BlockValue bv in this.blocks)
			{
				bw.Write(bv.type);
				bw.Write(bv.meta);
				bw.Write(bv.meta2);
				bw.Write(bv.rotation);
				bw.Write((byte)((bv.ischild ? 8 : 0) | (int)bv.parentoffset));
				bw.Write(bv.cost);
			}
			foreach (sbyte d in this.density)
			{
				bw.Write(d);
			}
			bw.Write(this.terrainHeights);
			foreach (EnumDecoAllowed deco in this.decoAllowed)
			{
				bw.Write((byte)deco);
			}
		}
		_bw.Write((int)packed.Length);
		_bw.Write(packed.GetBuffer(), 0, (int)packed.Length);
		_bw.Write(this.tileEntities.Count);
		foreach (TileEntityBase te in this.tileEntities.Values)
		{
			_bw.Write((byte)te.GetTileEntityType());
			te.write(_bw);
		}
	}

	public void read(BinaryReader _br, uint _flags)
	{
		this.X = _br.ReadInt32();
		this.Z = _br.ReadInt32();
		this.Key = Chunk.MakeKey(this.X, this.Z);
		byte[] packed = _br.ReadBytes(_br.ReadInt32());
		this.heights = new byte[Chunk.Width * Chunk.Width];
		using (BinaryReader br = new BinaryReader(new DeflateStream(new MemoryStream(packed), CompressionMode.Decompress)))
		{
			for (int i = 0; i < this.blocks.Length; i++)
			{
				BlockValue bv = new BlockValue(br.ReadInt32());
				bv.meta = br.ReadByte();
				bv.meta2 = br.ReadByte();
				bv.rotation = br.ReadByte();
				byte flags = br.ReadByte();
				bv.ischild = (flags & 8) != 0;
				bv.parentoffset = (BlockFace)(flags & 7);
				bv.cost = br.ReadByte();
				this.SetBlockRaw(i & 255, i >> 8, bv);
			}
			for (int i = 0; i < this.density.Length; i++)
			{
				this.density[i] = br.ReadSByte();
			}
			this.terrainHeights = br.ReadBytes(this.terrainHeights.Length);
			for (int i = 0; i < this.decoAllowed.Length; i++)
			{
				this.decoAllowed[i] = (EnumDecoAllowed)br.ReadByte();
			}
		}
		this.tileEntities.Clear();
		int count = _br.ReadInt32();
		for (int i = 0; i < count; i++)
		{
			TileEntityBase te = TileEntityBase.Instantiate((TileEntityType)_br.ReadByte(), this);
			te.read(_br);
			this.AddTileEntity(te);
		}
	}
}
