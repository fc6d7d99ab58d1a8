/// <summary>
/// Why an entity is removed: unloaded or despawned.
/// </summary>
public enum EnumRemoveEntityReason
{
	Unloaded,
	Despawned
}
