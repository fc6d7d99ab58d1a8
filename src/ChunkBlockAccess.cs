/*
 * Serves block lookups from a grid of chunks taken once from the world's chunk cache, so most
 * reads skip a cache query. Init records the origin chunk and fills the grid. GetBlock maps world
 * coordinates into that grid and falls back to the world for positions outside it. Clear empties
 * the grid between uses.
 */
using System;

public class ChunkBlockAccess : IBlockAccess
{
    private int originChunkX;
    private int originChunkZ;
    private Chunk[,] chunks;
    private World world;

    public ChunkBlockAccess(int _dim)
    {
        this.chunks = new Chunk[_dim, _dim];
    }

    /// <summary>
    /// Block coordinates become chunk coordinates by &gt;&gt; 4, which is 16 blocks per chunk and
    /// floors negatives, so x -1 is chunk -1. Only chunks the cache returns are written, so other
    /// slots keep earlier contents unless Clear was called first.
    /// </summary>
    public void Init(World world, int x, int y, int z, int sx, int sy, int sz)
    {
        this.world = world;
        this.originChunkX = x >> 4;
        this.originChunkZ = z >> 4;
        int endChunkX = sx >> 4;
        int endChunkZ = sz >> 4;
        for (int chunkX = this.originChunkX; chunkX <= endChunkX; chunkX++)
        {
            for (int chunkZ = this.originChunkZ; chunkZ <= endChunkZ; chunkZ++)
            {
                Chunk chunkSync = world.ChunkCache.GetChunkSync(chunkX, chunkZ);
                if (chunkSync != null)
                {
                    this.chunks[chunkX - this.originChunkX, chunkZ - this.originChunkZ] = chunkSync;
                }
            }
        }
    }

    public void Clear()
    {
        Array.Clear(this.chunks, 0, this.chunks.GetLength(0) * this.chunks.GetLength(1));
    }

    public BlockValue GetBlock(int _x, int _y, int _z)
    {
        if (_y < 0)
        {
            return BlockValue.Air;
        }
        if (_y >= Chunk.Height)
        {
            return BlockValue.Air;
        }
        int chunkX = (_x >> 4) - this.originChunkX;
        int chunkZ = (_z >> 4) - this.originChunkZ;
        if (chunkX < 0 || chunkX >= this.chunks.GetLength(0) || chunkZ < 0 || chunkZ >= this.chunks.GetLength(1))
        {
            return this.world.GetBlock(_x, _y, _z);
        }
        Chunk chunk = this.chunks[chunkX, chunkZ];
        if (chunk == null)
        {
            return BlockValue.Air;
        }
        // & 15 gives the column inside the chunk, e.g. x -1 maps to 15.
        return chunk.GetBlock(_x & 15, _y, _z & 15);
    }
}
