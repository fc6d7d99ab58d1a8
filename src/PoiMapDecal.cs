public class PoiMapDecal
{
	public BlockFace face;

	public int textureIndex;
}
