/// <summary>
/// A block's six faces plus None; BlockFaceFlag gives each face bit 1 shifted by its value.
/// </summary>
public enum BlockFace
{
	Top,
	Bottom,
	North,
	South,
	West,
	East,
	None
}
