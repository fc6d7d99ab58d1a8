using System;

public class ItemBase
{
	public static ItemValue GetItem(string _name)
	{
		throw new NotImplementedException("issue 6");
	}
}
