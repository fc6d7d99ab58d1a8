using System.Collections.Generic;

/// <summary>
/// What the world data puts where the POI map shows a colour: the surface block and its decals,
/// the blocks that may stand on it, how high to fill, or a model.
/// </summary>
public class PoiMapElement
{
	public BlockValue m_BlockValue;

	public int m_YPosFill;

	public string m_sModelName;

	public List<PoiMapDecal> decals = new List<PoiMapDecal>();

	public List<PoiMapBlock> blocksOnTop = new List<PoiMapBlock>();

	/// <summary>
	/// One decal drawn by its chance, or null.
	/// </summary>
	public PoiMapDecal GetRandomDecal(System.Random _random)
	{
		foreach (PoiMapDecal decal in this.decals)
		{
			if (decal.prob > 0f && _random.NextDouble() < decal.prob)
			{
				return decal;
			}
		}
		return null;
	}

	public PoiMapDecal GetDecal(int _index)
	{
		return (_index < this.decals.Count) ? this.decals[_index] : null;
	}

	public PoiMapBlock GetRandomBlockOnTop(System.Random _random)
	{
		foreach (PoiMapBlock block in this.blocksOnTop)
		{
			if (_random.NextDouble() < block.prob)
			{
				return block;
			}
		}
		return null;
	}
}
