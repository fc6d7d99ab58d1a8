using System.Collections.Generic;

public class BiomeDefinition
{
	public byte BiomeID;

	public float freq;

	public float prob;

	public List<BiomeDefinition> subbiomes;

	public TGMAbstract m_Terrain;

	public List<BiomePrefabDecoration> m_DecoPrefabs;

	public List<BiomeBlockDecoration> m_DecoBlocks;
}
