/// <summary>
/// A prefab, by name, that a biome's decoration may use, with its probability.
/// </summary>
public class BiomePrefabDecoration
{
	public string m_sPrefabName;

	public float m_Prob;
}
