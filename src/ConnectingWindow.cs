using System;

public class ConnectingWindow : BaseWindow
{
	public static string windowID;

	public ConnectingWindow() : base(ConnectingWindow.windowID, 0, 0, true)
	{
	}

	public void SetText(string _text)
	{
		throw new NotImplementedException("issue 8");
	}

	public void SetSubText(string _text)
	{
		throw new NotImplementedException("issue 8");
	}

	public void SetCancelCallback(ConnectingWindow.CancelCallback _cb)
	{
		throw new NotImplementedException("issue 8");
	}

	public void SetTimeout(float _seconds)
	{
		throw new NotImplementedException("issue 8");
	}

	public delegate void CancelCallback();
}
