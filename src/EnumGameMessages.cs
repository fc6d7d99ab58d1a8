public enum EnumGameMessages
{
	LeftGame,
}
