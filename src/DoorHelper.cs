using System;

public class DoorHelper
{
	public static bool IsDoorOpen(byte _meta)
	{
		throw new NotImplementedException("issue 3");
	}
}
