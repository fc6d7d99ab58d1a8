using System;

public class cl0044 : TileEntityBase
{
	public cl0044(Chunk _chunk) : base(_chunk)
	{
	}

	public bool IsUserAllowed(string _playerId)
	{
		throw new NotImplementedException("issue 3");
	}
}
