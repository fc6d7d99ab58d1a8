/// <summary>
/// Kinds of game message; GameManager.GameMessage gives LeftGame its own wording.
/// </summary>
public enum EnumGameMessages
{
	LeftGame
}
