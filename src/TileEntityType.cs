public enum TileEntityType
{
	/// <summary>
	/// 0, the value a field of this type holds until it is set.
	/// </summary>
	None,
	Loot,
	SecureDoor
}
