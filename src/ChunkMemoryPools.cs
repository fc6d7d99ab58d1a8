/// <summary>
/// Holds one shared pool for chunks, reachable without an instance.
/// </summary>
public class ChunkMemoryPools
{
	public static ChunkPool<Chunk> PoolChunks = new ChunkPool<Chunk>();
}
