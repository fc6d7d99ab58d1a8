/// <summary>
/// Adds nothing to cl001c; its constructor only calls the base.
/// </summary>
public class PlainBlock : cl001c
{
	public PlainBlock() : base()
	{
	}
}
