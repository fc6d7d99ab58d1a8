using System;
using System.Collections.Generic;

public class BiomeGrid
{
	public static BiomeGrid Instance;

	public static int CellSize;

	public Dictionary<byte, BiomeDefinition> BiomeDefinitions;

	public BiomeGrid(int _seed, DynamicPrefabDecorator _dynamicDecorator)
	{
	}

	public BiomeCell GetBiomeCellByWorldPos(int _x, int _z)
	{
		throw new NotImplementedException("issue 5");
	}

	public BiomeCell GetBiomeCellByWorldPos(int _seed, int _x, int _z)
	{
		throw new NotImplementedException("issue 5");
	}
}
