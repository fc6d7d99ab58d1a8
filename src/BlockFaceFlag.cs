/// <summary>
/// One bit a face, in BlockFace's order.
/// </summary>
[System.Flags]
public enum BlockFaceFlag
{
	None = 0,
	Top = 1,
	Bottom = 2,
	North = 4,
	South = 8,
	West = 16,
	East = 32,
	All = 63
}
