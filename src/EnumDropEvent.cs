public enum EnumDropEvent
{
	Harvest,
}
