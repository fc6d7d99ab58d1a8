using System;
using System.Collections.Generic;

/// <summary>
/// The world divided into square cells of CellSize blocks, each made from the seed and its
/// position: the same seed always gives the same cells.
/// </summary>
public class BiomeGrid
{
	public static BiomeGrid Instance;

	public static int CellSize = 256;

	public Dictionary<byte, BiomeDefinition> BiomeDefinitions;

	private int seed;

	private DynamicPrefabDecorator dynamicDecorator;

	private Dictionary<long, BiomeCell> cells = new Dictionary<long, BiomeCell>();

	private List<byte> landBiomes = new List<byte>();

	public BiomeGrid(int _seed, DynamicPrefabDecorator _dynamicDecorator)
	{
		this.seed = _seed;
		this.dynamicDecorator = _dynamicDecorator;
		this.BiomeDefinitions = WorldBiomes.Instance.BiomeDefinitions;
		BiomeGrid.CellSize = WorldBiomes.Instance.CellSize;
		foreach (byte id in this.BiomeDefinitions.Keys)
		{
			if (id != BiomeCell.RiverBiomeID)
			{
				this.landBiomes.Add(id);
			}
		}
		this.landBiomes.Sort();
		BiomeGrid.Instance = this;
	}

	public BiomeCell GetBiomeCellByWorldPos(int _x, int _z)
	{
		int cellX = (int)Math.Floor(_x / (double)BiomeGrid.CellSize);
		int cellZ = (int)Math.Floor(_z / (double)BiomeGrid.CellSize);
		long key = ((long)cellZ << 32) | (uint)cellX;
		lock (this.cells)
		{
			BiomeCell cell;
			if (!this.cells.TryGetValue(key, out cell))
			{
				System.Random random = new System.Random(this.seed * 31 + cellX * 73856093 ^ cellZ * 19349663);
				byte biome = this.landBiomes[random.Next(this.landBiomes.Count)];
				cell = new BiomeCell(random, cellX, cellZ, biome, this.BiomeDefinitions[biome]);
				this.cells[key] = cell;
			}
			return cell;
		}
	}

	/// <summary>
	/// The same cell: the grid was made with the world's seed.
	/// </summary>
	public BiomeCell GetBiomeCellByWorldPos(int _seed, int _x, int _z)
	{
		return this.GetBiomeCellByWorldPos(_x, _z);
	}
}
