/// <summary>
/// Shows that a connection is being made, with a way to cancel it and a time limit.
/// </summary>
public class ConnectingWindow : BaseWindow
{
	public delegate void CancelCallback();

	public static string windowID = "connectingWindow";

	public string text;

	public string subText;

	public float timeout;

	public ConnectingWindow.CancelCallback cancelCallback;

	public ConnectingWindow() : base(ConnectingWindow.windowID, 0, 0, true)
	{
	}

	public void SetText(string _text)
	{
		this.text = _text;
	}

	public void SetSubText(string _text)
	{
		this.subText = _text;
	}

	public void SetCancelCallback(ConnectingWindow.CancelCallback _cb)
	{
		this.cancelCallback = _cb;
	}

	/// <summary>
	/// Seconds until the window gives up; below 0 it waits for ever.
	/// </summary>
	public void SetTimeout(float _seconds)
	{
		this.timeout = _seconds;
	}
}
