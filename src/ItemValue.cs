using System;

public class ItemValue
{
	public int rawData;

	public BlockValue ToBlockValue()
	{
		throw new NotImplementedException("issue 6");
	}
}
