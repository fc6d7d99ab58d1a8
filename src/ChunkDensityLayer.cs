public class ChunkDensityLayer
{
	/// <summary>
	/// The column offset of a chunk-local x and z, as Chunk's column methods take it.
	/// </summary>
	public static int CalcOffset(int _x, int _z)
	{
		return _x + _z * Chunk.Width;
	}
}
