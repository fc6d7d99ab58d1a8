/// <summary>
/// A block that may top an element; GetRandomBlockOnTop picks it by prob.
/// </summary>
public class PoiMapBlock
{
	public BlockValue blockValue;

	public float prob;
}
