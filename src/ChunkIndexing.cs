public class ChunkIndexing
{
	/// <summary>
	/// The column offset of a chunk-local x and z.
	/// </summary>
	public static int toChunkXZ(int _x, int _z)
	{
		return _x + _z * Chunk.Width;
	}
}
