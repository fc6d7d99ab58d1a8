public class ErrorWindow : BaseWindow
{
	public static string windowID;

	public string Title;

	public string Message;

	public ErrorWindow() : base(ErrorWindow.windowID, 0, 0, true)
	{
	}
}
