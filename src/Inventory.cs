using System;

public class Inventory
{
	public int holdingItemIdx;

	public InventoryField holdingItemStack { get; set; }

	public bool IsFlashlightOn { get; set; }

	public InventoryField GetItem(int _idx)
	{
		throw new NotImplementedException("issue 6");
	}

	public void SetItem(int _idx, InventoryField _item)
	{
		throw new NotImplementedException("issue 6");
	}

	public void SetHoldingItemIdxNoHolsterTime(int _idx)
	{
		throw new NotImplementedException("issue 6");
	}

	public void SetFlashlight(bool _on)
	{
		throw new NotImplementedException("issue 6");
	}
}
