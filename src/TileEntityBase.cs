using System.IO;

/// <summary>
/// Data kept beside one block of a chunk, at its chunk-local position.
/// </summary>
public class TileEntityBase
{
	protected Chunk chunk;

	public Vector3i localChunkPos;

	public TileEntityBase(Chunk _chunk)
	{
		this.chunk = _chunk;
	}

	/// <summary>
	/// A tile entity of the type that write stored, for the chunk reading it back.
	/// </summary>
	public static TileEntityBase Instantiate(TileEntityType _type, Chunk _chunk)
	{
		switch (_type)
		{
		case TileEntityType.Loot:
			return new LootContainerTileEntity(_chunk);
		case TileEntityType.SecureDoor:
			return new SecureDoorTileEntity(_chunk);
		}
		return new TileEntityBase(_chunk);
	}

	public Vector3i ToWorldPos()
	{
		return this.chunk.ToWorldPos(this.localChunkPos);
	}

	public virtual void read(BinaryReader _br)
	{
		this.localChunkPos = new Vector3i(_br.ReadInt32(), _br.ReadInt32(), _br.ReadInt32());
	}

	public virtual void write(BinaryWriter _bw)
	{
		_bw.Write(this.localChunkPos.x);
		_bw.Write(this.localChunkPos.y);
		_bw.Write(this.localChunkPos.z);
	}

	public virtual TileEntityType GetTileEntityType()
	{
		return TileEntityType.None;
	}
}
