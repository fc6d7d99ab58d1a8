using System;

public class Prefab
{
	public void CopyIntoLocal(ChunkCluster _cluster, Vector3i _destinationPos, bool _bOverwriteExisting)
	{
		throw new NotImplementedException("issue 5");
	}

	public void SnapTerrainToArea(ChunkCluster _cluster, Vector3i _pos)
	{
		throw new NotImplementedException("issue 5");
	}
}
