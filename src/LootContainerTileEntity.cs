using System.IO;

/// <summary>
/// The tile entity of a lockable container: its loot entity's id and what it holds.
/// </summary>
public class LootContainerTileEntity : TileEntityBase
{
	public int entityId = -1;

	public InventoryField[] items = new InventoryField[16];

	public LootContainerTileEntity(Chunk _chunk) : base(_chunk)
	{
	}

	public override void read(BinaryReader _br)
	{
		base.read(_br);
		this.entityId = _br.ReadInt32();
		for (int i = 0; i < this.items.Length; i++)
		{
			this.items[i].Read(_br);
		}
	}

	public override void write(BinaryWriter _bw)
	{
		base.write(_bw);
		_bw.Write(this.entityId);
		foreach (InventoryField item in this.items)
		{
			item.Write(_bw);
		}
	}

	public override TileEntityType GetTileEntityType()
	{
		return TileEntityType.Loot;
	}
}
