using System;

public class PoiMapElement
{
	public BlockValue m_BlockValue;

	public int m_YPosFill;

	public string m_sModelName;

	public PoiMapDecal GetRandomDecal(Random _random)
	{
		throw new NotImplementedException("issue 5");
	}

	public PoiMapDecal GetDecal(int _index)
	{
		throw new NotImplementedException("issue 5");
	}

	public PoiMapBlock GetRandomBlockOnTop(Random _random)
	{
		throw new NotImplementedException("issue 5");
	}
}
