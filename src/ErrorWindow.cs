/// <summary>
/// Shows an error: its title and its message.
/// </summary>
public class ErrorWindow : BaseWindow
{
	public static string windowID = "errorWindow";

	public string Title;

	public string Message;

	public ErrorWindow() : base(ErrorWindow.windowID, 0, 0, true)
	{
	}

	public override void OnOpen()
	{
		Log.Error(this.Title + " " + this.Message);
	}
}
