/// <summary>
/// Events on which drops happen; harvest is the only one defined.
/// </summary>
public enum EnumDropEvent
{
	Harvest
}
