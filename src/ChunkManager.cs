using System.Collections.Generic;

/// <summary>
/// Keeps the observers of the world's chunks: each player sees the chunks within its view
/// distance of where it is.
/// </summary>
public class ChunkManager
{
	public List<ChunkManager.ChunkObserver> observers = new List<ChunkManager.ChunkObserver>();

	public ChunkManager.ChunkObserver AddChunkObserver(Vector3i _position, int _viewDim)
	{
		ChunkManager.ChunkObserver observer = new ChunkManager.ChunkObserver { position = _position, viewDim = _viewDim };
		this.observers.Add(observer);
		return observer;
	}

	public void RemoveChunkObserver(ChunkManager.ChunkObserver _observer)
	{
		this.observers.Remove(_observer);
	}

	public class ChunkObserver
	{
		public Vector3i position;

		public int viewDim;

		/// <summary>
		/// The chunks within the view distance, by key.
		/// </summary>
		public List<long> GetChunkKeys()
		{
			List<long> keys = new List<long>();
			int cx = World.toChunkXZ(this.position.x);
			int cz = World.toChunkXZ(this.position.z);
			for (int x = cx - this.viewDim; x <= cx + this.viewDim; x++)
			{
				for (int z = cz - this.viewDim; z <= cz + this.viewDim; z++)
				{
					keys.Add(Chunk.MakeKey(x, z));
				}
			}
			return keys;
		}
	}
}
