/// <summary>
/// A block a biome may scatter, with its probability and rotation bound.
/// </summary>
public class BiomeBlockDecoration
{
	public BlockValue m_BlockValue;

	public float m_Prob;

	public int randomRotateMax;
}
