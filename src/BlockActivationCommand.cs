/// <summary>
/// One command a block offers to the player looking at it.
/// </summary>
public struct BlockActivationCommand
{
	public string text;

	public string icon;

	public bool enabled;

	public BlockActivationCommand(string _text, string _icon, bool _enabled)
	{
		this.text = _text;
		this.icon = _icon;
		this.enabled = _enabled;
	}
}
