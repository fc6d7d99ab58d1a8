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

	/// <summary>
	/// Makes the terrain's surface of the column meet the position: solid there, air above.
	/// </summary>
	public void SnapTerrainToPositionLocal(Vector3i _pos)
	{
		Chunk chunk = this.GetChunkSync(_pos.x >> 4, _pos.z >> 4);
		if (chunk == null || _pos.y < 0 || _pos.y + 1 >= Chunk.Height)
		{
			return;
		}
		int xzOffs = ChunkDensityLayer.CalcOffset(_pos.x & 15, _pos.z & 15);
		chunk.SetDensity(xzOffs, _pos.y, -1);
		if (chunk.GetBlock(_pos.x & 15, _pos.y + 1, _pos.z & 15).type == 0)
		{
			chunk.SetDensity(xzOffs, _pos.y + 1, MarchingCubes.DensityAir);
		}
	}
}
