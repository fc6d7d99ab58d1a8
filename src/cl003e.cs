using System.IO;

/// <summary>
/// The tile entity of a lockable container; entityId is the entity that has it open.
/// </summary>
public class cl003e : TileEntityBase
{
	public int entityId = -1;

	public cl003e(Chunk _chunk) : base(_chunk)
	{
	}

	public override void read(BinaryReader _br)
	{
		base.read(_br);
		this.entityId = _br.ReadInt32();
	}

	public override void write(BinaryWriter _bw)
	{
		base.write(_bw);
		_bw.Write(this.entityId);
	}

	public override TileEntityType GetTileEntityType()
	{
		return TileEntityType.Loot;
	}
}
