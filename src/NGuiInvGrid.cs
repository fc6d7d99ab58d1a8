using UnityEngine;

/// <summary>
/// A grid of inventory slots on the screen, showing the slots it is given.
/// </summary>
public class NGuiInvGrid : MonoBehaviour
{
	public InventoryField[] items = new InventoryField[0];

	/// <summary>
	/// How often the grid was redrawn from its slots.
	/// </summary>
	public int contentUpdates;

	/// <summary>
	/// Moves what fits of the stack into the bag, then the belt: onto stacks of the same item up to
	/// the item's stack size, then into empty slots. What does not fit stays in the stack. True
	/// when anything moved.
	/// </summary>
	public static bool TransferItemStackToBagAndBeltNoUpdate(NGuiInvGrid _bag, NGuiInvGrid _belt, ref InventoryField _stack)
	{
		if (_stack.IsEmpty())
		{
			return false;
		}
		int start = _stack.count;
		int stackNumber = ItemBase.GetStackNumber(_stack.itemValue.rawData);
		InventoryField[][] grids = new InventoryField[][] { _bag.items, _belt.items };
		for (int pass = 0; pass < 2 && _stack.count > 0; pass++)
		{
			foreach (InventoryField[] slots in grids)
			{
				for (int i = 0; i < slots.Length && _stack.count > 0; i++)
				{
					bool same = !slots[i].IsEmpty() && slots[i].itemValue.rawData == _stack.itemValue.rawData;
					if (pass == 0 ? !same : !slots[i].IsEmpty())
					{
						continue;
					}
					int moved = System.Math.Min(_stack.count, stackNumber - (same ? slots[i].count : 0));
					if (moved > 0)
					{
						slots[i] = new InventoryField(_stack.itemValue, (same ? slots[i].count : 0) + moved);
						_stack.count -= moved;
					}
				}
			}
		}
		return _stack.count < start;
	}

	public void UpdateContent()
	{
		this.contentUpdates++;
	}
}
