using System;

public class cl0043 : TileEntityBase
{
	public cl0043(Chunk _chunk) : base(_chunk)
	{
	}

	public void SetOwner(string _playerId)
	{
		throw new NotImplementedException("issue 3");
	}
}
