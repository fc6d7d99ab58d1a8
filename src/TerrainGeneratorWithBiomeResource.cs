using System;
using UnityEngine;

public class TerrainGeneratorWithBiomeResource
{
	public virtual void Init(World _world, IBiomeProvider _biomeProvider, int _seed)
	{
		throw new NotImplementedException("issue 5");
	}

	public virtual byte GetTerrainHeightAt(int _x, int _z, BiomeDefinition _bd, float _biomeIntensity)
	{
		throw new NotImplementedException("issue 5");
	}

	public virtual sbyte GetDensityAt(int _xWorld, int _yWorld, int _zWorld, BiomeDefinition _bd, float _biomeIntensity)
	{
		throw new NotImplementedException("issue 5");
	}

	public virtual Vector3 GetTerrainNormalAt(int _xWorld, int _zWorld, BiomeDefinition _bd, float _biomeIntensity)
	{
		throw new NotImplementedException("issue 5");
	}

	protected virtual bool isTerrainAt(int _xzOffs, int _y)
	{
		throw new NotImplementedException("issue 5");
	}

	protected virtual void fillDensityInBlock(Chunk _chunk, int _xzOffs, int _y, BlockValue _blockValue)
	{
		throw new NotImplementedException("issue 5");
	}
}
