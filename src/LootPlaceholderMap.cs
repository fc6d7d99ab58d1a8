using System.Collections.Generic;

/// <summary>
/// Placeholder blocks and the blocks that replace them, each with its weight.
/// </summary>
public class LootPlaceholderMap
{
	private Dictionary<int, List<KeyValuePair<BlockValue, float>>> candidates = new Dictionary<int, List<KeyValuePair<BlockValue, float>>>();

	public void Add(int _placeholderType, BlockValue _blockValue, float _weight)
	{
		if (!this.candidates.ContainsKey(_placeholderType))
		{
			this.candidates[_placeholderType] = new List<KeyValuePair<BlockValue, float>>();
		}
		this.candidates[_placeholderType].Add(new KeyValuePair<BlockValue, float>(_blockValue, _weight));
	}

	/// <summary>
	/// A placeholder becomes one of its blocks, drawn by weight; any other block stays.
	/// </summary>
	public BlockValue Replace(BlockValue _blockValue, System.Random _random)
	{
		List<KeyValuePair<BlockValue, float>> list;
		if (!this.candidates.TryGetValue(_blockValue.type, out list))
		{
			return _blockValue;
		}
		float total = 0f;
		foreach (KeyValuePair<BlockValue, float> candidate in list)
		{
			total += candidate.Value;
		}
		double pick = _random.NextDouble() * (double)total;
		foreach (KeyValuePair<BlockValue, float> candidate in list)
		{
			pick -= (double)candidate.Value;
			if (pick < 0.0)
			{
				return candidate.Key;
			}
		}
		return list[list.Count - 1].Key;
	}
}
