using System;

public class SevenDaysServerList
{
	public bool isRefreshing;

	public void RefreshList()
	{
		throw new NotImplementedException("issue 8");
	}

	public void Cleanup()
	{
		throw new NotImplementedException("issue 8");
	}

	public void Dispose()
	{
		throw new NotImplementedException("issue 8");
	}
}
