using System;

public class SpawnPointList
{
	public void Set(Vector3i[] _points)
	{
		throw new NotImplementedException("issue 6");
	}

	public Vector3i[] GetCopy()
	{
		throw new NotImplementedException("issue 6");
	}
}
