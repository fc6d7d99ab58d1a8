using System;

public class BaseWindow
{
	public BaseWindow(string _id, int _w, int _h, bool _bDrawBackground)
	{
	}

	public virtual void OpenKeypad()
	{
		throw new NotImplementedException("issue 8");
	}

	public virtual void CloseKeypad()
	{
		throw new NotImplementedException("issue 8");
	}
}
