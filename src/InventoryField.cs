using System;
using System.IO;

public struct InventoryField
{
	public ItemValue itemValue;

	public int count;

	public InventoryField(ItemValue _itemValue, int _count)
	{
	}

	public bool md0003()
	{
		throw new NotImplementedException("issue 6");
	}

	public void md0006(BinaryReader _br)
	{
		throw new NotImplementedException("issue 6");
	}

	public void md0007(BinaryWriter _bw)
	{
		throw new NotImplementedException("issue 6");
	}
}
