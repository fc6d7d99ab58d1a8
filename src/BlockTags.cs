/// <summary>
/// Marks for blocks: doors, windows, growable plants and ladders.
/// </summary>
public enum BlockTags
{
	Door,
	Window,
	GrowablePlant,
	Ladder
}
