public class PoiMapDecal
{
	public BlockFace face;

	public int textureIndex;

	/// <summary>
	/// How likely GetRandomDecal picks it; 0 for decals only asked for by index.
	/// </summary>
	public float prob;
}
