using System;

public class PrefabModelDecorator
{
	public Prefab prefab;

	public int iPlaceCount;

	public PrefabModelDecorator(Prefab _prefab, int _placeCount)
	{
	}

	public Vector3i GetSize()
	{
		throw new NotImplementedException("issue 5");
	}

	public void PrepareRotate()
	{
		throw new NotImplementedException("issue 5");
	}

	public void RotateY()
	{
		throw new NotImplementedException("issue 5");
	}

	public void CopyIntoWorldLocal(World _world, Chunk _chunk, Vector3i _pos)
	{
		throw new NotImplementedException("issue 5");
	}
}
