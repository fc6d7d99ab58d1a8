/// <summary>
/// Places a prefab in the world up to a number of times, turned first if asked.
/// </summary>
public class PrefabModelDecorator
{
	public Prefab prefab;

	public int iPlaceCount;

	private Prefab rotated;

	public PrefabModelDecorator(Prefab _prefab, int _placeCount)
	{
		this.prefab = _prefab;
		this.iPlaceCount = _placeCount;
	}

	public Vector3i GetSize()
	{
		return (this.rotated ?? this.prefab).size;
	}

	public void PrepareRotate()
	{
		this.rotated = this.prefab.Clone();
	}

	public void RotateY()
	{
		this.rotated.RotateY();
	}

	public void CopyIntoWorldLocal(World _world, Chunk _chunk, Vector3i _pos)
	{
		(this.rotated ?? this.prefab).CopyIntoLocal(_world.ChunkClusters[_chunk.ClrIdx], _pos, false);
	}
}
