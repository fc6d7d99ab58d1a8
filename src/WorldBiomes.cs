using System;

public class WorldBiomes
{
	public PoiMapElement getPoiForColor(uint _color)
	{
		throw new NotImplementedException("issue 5");
	}
}
