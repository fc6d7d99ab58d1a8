/// <summary>
/// Decorates a chunk in a world from three further chunks and a seed.
/// </summary>
public interface IWorldDecorator
{
	void DecorateChunkOverlapping(World _world, Chunk _chunk, Chunk _cXp1Z, Chunk _cXZp1, Chunk _cXp1Zp1, int _seed);
}
