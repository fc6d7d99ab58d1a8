public enum EnumRemoveEntityReason
{
	Unloaded,
}
