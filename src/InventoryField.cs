using System.IO;

/// <summary>
/// A stack of items in one slot.
/// </summary>
public struct InventoryField
{
	public ItemValue itemValue;

	public int count;

	public InventoryField(ItemValue _itemValue, int _count)
	{
		this.itemValue = _itemValue;
		this.count = _count;
	}

	/// <summary>
	/// Nothing is left in the slot.
	/// </summary>
	public bool IsEmpty()
	{
		return this.itemValue == null || this.count <= 0;
	}

	public void Read(BinaryReader _br)
	{
		int rawData = _br.ReadInt32();
		this.count = _br.ReadInt32();
		this.itemValue = (rawData < 0) ? null : new ItemValue { rawData = rawData };
	}

	public void Write(BinaryWriter _bw)
	{
		_bw.Write((this.itemValue == null) ? -1 : this.itemValue.rawData);
		_bw.Write(this.count);
	}
}
