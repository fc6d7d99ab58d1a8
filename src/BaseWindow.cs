/// <summary>
/// A window of the game's screen, known to the window manager by its id.
/// </summary>
public class BaseWindow
{
	public string id;

	public bool isOpen;

	public bool isModal;

	public BaseWindow(string _id, int _w, int _h, bool _bDrawBackground)
	{
		this.id = _id;
	}

	public virtual void OnOpen()
	{
	}

	public virtual void OpenKeypad()
	{
	}

	public virtual void CloseKeypad()
	{
	}
}
