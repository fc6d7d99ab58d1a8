/// <summary>
/// An entity's belt: the slots it can hold an item from, and the one it holds.
/// </summary>
public class Inventory
{
	public InventoryField[] slots = new InventoryField[8];

	public int holdingItemIdx;

	public InventoryField holdingItemStack
	{
		get { return this.slots[this.holdingItemIdx]; }
	}

	public bool IsFlashlightOn { get; private set; }

	public InventoryField GetItem(int _idx)
	{
		return this.slots[_idx];
	}

	public void SetItem(int _idx, InventoryField _item)
	{
		this.slots[_idx] = _item;
	}

	public void SetHoldingItemIdxNoHolsterTime(int _idx)
	{
		this.holdingItemIdx = _idx;
	}

	public void SetFlashlight(bool _on)
	{
		this.IsFlashlightOn = _on;
	}
}
