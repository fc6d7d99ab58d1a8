using System.Collections.Generic;

/// <summary>
/// The loaded chunks of one part of the world, by key.
/// </summary>
public class ChunkCluster
{
	public int ClusterIdx;

	private Dictionary<long, Chunk> chunks = new Dictionary<long, Chunk>();

	public ChunkCluster(int _clusterIdx)
	{
		this.ClusterIdx = _clusterIdx;
	}

	public int Count
	{
		get
		{
			lock (this.chunks)
			{
				return this.chunks.Count;
			}
		}
	}

	public List<Chunk> GetChunks()
	{
		lock (this.chunks)
		{
			return new List<Chunk>(this.chunks.Values);
		}
	}

	public Chunk GetChunkSync(int _chunkX, int _chunkZ)
	{
		return this.GetChunkSync(Chunk.MakeKey(_chunkX, _chunkZ));
	}

	public Chunk GetChunkSync(long _key)
	{
		lock (this.chunks)
		{
			Chunk chunk;
			this.chunks.TryGetValue(_key, out chunk);
			return chunk;
		}
	}

	public void AddChunkSync(Chunk _chunk)
	{
		_chunk.ClrIdx = this.ClusterIdx;
		lock (this.chunks)
		{
			this.chunks[_chunk.Key] = _chunk;
		}
	}

	public void SnapTerrainToPositionLocal(Vector3i _pos)
	{
		throw new System.NotImplementedException("issue 5");
	}
}
