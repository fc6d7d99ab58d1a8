using UnityEngine;

/// <summary>
/// Fills chunks with terrain: for each column the biome and the height, then the blocks and the
/// density of every cell, the surface normal and what decoration the slope allows.
/// </summary>
public class TerrainGeneratorWithBiomeResource
{
	protected World world;

	protected IBiomeProvider biomeProvider;

	protected int seed;

	public virtual void Init(World _world, IBiomeProvider _biomeProvider, int _seed)
	{
		this.world = _world;
		this.biomeProvider = _biomeProvider;
		this.seed = _seed;
	}

	public void GenerateTerrain(Chunk _chunk)
	{
		for (int x = 0; x < Chunk.Width; x++)
		{
			for (int z = 0; z < Chunk.Width; z++)
			{
				int worldX = _chunk.GetBlockWorldPosX(x);
				int worldZ = _chunk.GetBlockWorldPosZ(z);
				int xzOffs = ChunkDensityLayer.CalcOffset(x, z);
				float intensity;
				BiomeDefinition bd = this.biomeProvider.GetBiomeAt(worldX, worldZ, out intensity);
				this.GetTerrainHeightAt(worldX, worldZ, bd, intensity);
				int top = 0;
				for (int y = 0; y < Chunk.Height; y++)
				{
					if (!this.isTerrainAt(xzOffs, y))
					{
						// A water level of -1, the world.xml default, fills no cell with water,
						// since y starts at 0.
						BlockValue fill = (y <= bd.m_WaterLevel) ? bd.m_WaterBlock : BlockValue.Air;
						_chunk.SetBlockRaw(xzOffs, y, fill);
						_chunk.SetDensity(xzOffs, y, this.GetDensityAt(worldX, y, worldZ, bd, intensity));
						continue;
					}
					// Ends as the highest terrain cell of the column, or 0 if the column has none.
					top = y;
					BlockValue block = bd.m_StoneBlock;
					// A terrain cell with no terrain right above is surface. With terrain at y + 1
					// but none at y + 4 it is subsurface. For terrain up to y = 60: 60 is surface,
					// 57 to 59 subsurface, and everything below is stone.
					if (!this.isTerrainAt(xzOffs, y + 1))
					{
						block = bd.m_SurfaceBlock;
					}
					else if (!this.isTerrainAt(xzOffs, y + 4))
					{
						block = bd.m_SubSurfaceBlock;
					}
					_chunk.SetBlockRaw(xzOffs, y, block);
					this.fillDensityInBlock(_chunk, xzOffs, y, block);
				}
				_chunk.SetTerrainHeight(x, z, (byte)top);
				Vector3 normal = this.GetTerrainNormalAt(worldX, worldZ, bd, intensity);
				_chunk.SetTerrainNormal(x, z, normal);
				// For a unit normal, y is the cosine of the slope. Under 0.5 is steeper than 60
				// degrees; under 0.8 is steeper than about 37 degrees.
				_chunk.SetDecoAllowedAt(x, z, (normal.y < 0.5f) ? EnumDecoAllowed.TooSteep : ((normal.y < 0.8f) ? EnumDecoAllowed.OnlySloped : EnumDecoAllowed.Everything));
			}
		}
	}

	public virtual byte GetTerrainHeightAt(int _x, int _z, BiomeDefinition _bd, float _biomeIntensity)
	{
		return 0;
	}

	public virtual sbyte GetDensityAt(int _xWorld, int _yWorld, int _zWorld, BiomeDefinition _bd, float _biomeIntensity)
	{
		return MarchingCubes.DensityAir;
	}

	public virtual Vector3 GetTerrainNormalAt(int _xWorld, int _zWorld, BiomeDefinition _bd, float _biomeIntensity)
	{
		return Vector3.up;
	}

	/// <summary>
	/// These defaults give no terrain, so the base class fills every cell with air or water.
	/// </summary>
	protected virtual bool isTerrainAt(int _xzOffs, int _y)
	{
		return false;
	}

	protected virtual void fillDensityInBlock(Chunk _chunk, int _xzOffs, int _y, BlockValue _blockValue)
	{
		_chunk.SetDensity(_xzOffs, _y, -128);
	}
}
