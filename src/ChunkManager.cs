using System;

public class ChunkManager
{
	public void RemoveChunkObserver(ChunkManager.ChunkObserver _observer)
	{
		throw new NotImplementedException("issue 6");
	}

	public class ChunkObserver
	{
	}
}
