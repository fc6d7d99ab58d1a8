/// <summary>
/// Levels of decoration a spot allows, from everything to nothing.
/// </summary>
public enum EnumDecoAllowed
{
	Everything,
	NoBigOnlySmall,
	NoBigNoSmall,
	OnlySloped,
	TooSteep,
	Nothing
}
