using System;

public class LootPlaceholderMap
{
	public BlockValue Replace(BlockValue _blockValue, Random _random)
	{
		throw new NotImplementedException("issue 5");
	}
}
