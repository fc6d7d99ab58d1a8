public class ItemValue
{
	public int rawData;

	/// <summary>
	/// The block the item places; air for an item that places none.
	/// </summary>
	public BlockValue ToBlockValue()
	{
		if (this.rawData < ItemBase.FirstItemId)
		{
			return new BlockValue(this.rawData);
		}
		ItemBase item = ItemBase.GetItemClass(this.rawData);
		return (item != null && item.blockType >= 0) ? new BlockValue(item.blockType) : BlockValue.Air;
	}
}
