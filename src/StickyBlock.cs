/// <summary>
/// Only reports its top face as solid; all else comes from Block.
/// </summary>
public class StickyBlock : Block
{
	public StickyBlock()
	{
	}

	public override bool IsSolidTop()
	{
		return true;
	}
}
