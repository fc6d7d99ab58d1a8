using System.Collections.Generic;
using System.Xml.Linq;

/// <summary>
/// A kind of item. Every block is an item whose raw data is its type; the items the definitions
/// name follow from ItemBase.FirstItemId on.
/// </summary>
public class ItemBase
{
	public const int FirstItemId = 4096;

	private static Dictionary<string, ItemBase> byName = new Dictionary<string, ItemBase>();

	private static Dictionary<int, ItemBase> byId = new Dictionary<int, ItemBase>();

	public string name;

	public int id;

	public int stackNumber = 64;

	/// <summary>
	/// The block the item places, or -1.
	/// </summary>
	public int blockType = -1;

	public static void LoadDefinitions(XElement _root)
	{
		ItemBase.byName.Clear();
		ItemBase.byId.Clear();
		foreach (XElement element in _root.Elements("item"))
		{
			ItemBase item = new ItemBase();
			item.name = (string)element.Attribute("name");
			item.id = ItemBase.FirstItemId + ItemBase.byId.Count;
			item.stackNumber = (int?)element.Attribute("stack") ?? 64;
			string block = (string)element.Attribute("block");
			if (block != null)
			{
				item.blockType = Block.GetBlockByName(block).blockID;
			}
			ItemBase.byName[item.name] = item;
			ItemBase.byId[item.id] = item;
		}
	}

	public static ItemValue GetItem(string _name)
	{
		ItemBase item;
		if (ItemBase.byName.TryGetValue(_name, out item))
		{
			return new ItemValue { rawData = item.id };
		}
		Block block = Block.GetBlockByName(_name);
		if (block != null)
		{
			return new ItemValue { rawData = block.blockID };
		}
		Log.Error("Unknown item '" + _name + "'");
		return null;
	}

	/// <summary>
	/// The item of a raw value, or null for a block.
	/// </summary>
	public static ItemBase GetItemClass(int _rawData)
	{
		ItemBase item;
		ItemBase.byId.TryGetValue(_rawData, out item);
		return item;
	}

	public static int GetStackNumber(int _rawData)
	{
		ItemBase item = ItemBase.GetItemClass(_rawData);
		return (item != null) ? item.stackNumber : 64;
	}
}
