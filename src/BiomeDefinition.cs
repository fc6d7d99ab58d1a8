using System.Collections.Generic;

/// <summary>
/// A biome as the world data defines it: its blocks, its terrain module, its decoration and its
/// sub-biomes, each chosen where its noise (at freq) falls below prob.
/// </summary>
public class BiomeDefinition
{
	public byte BiomeID;

	public string m_sBiomeName;

	public float freq;

	public float prob;

	public List<BiomeDefinition> subbiomes = new List<BiomeDefinition>();

	public TGMAbstract m_Terrain;

	public List<BiomePrefabDecoration> m_DecoPrefabs = new List<BiomePrefabDecoration>();

	public List<BiomeBlockDecoration> m_DecoBlocks = new List<BiomeBlockDecoration>();

	public BlockValue m_SurfaceBlock;

	public BlockValue m_SubSurfaceBlock;

	public BlockValue m_StoneBlock;

	/// <summary>
	/// Empty cells up to this height are filled with m_WaterBlock; -1 for none.
	/// </summary>
	public int m_WaterLevel = -1;

	public BlockValue m_WaterBlock;
}
