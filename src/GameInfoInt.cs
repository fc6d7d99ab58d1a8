/// <summary>
/// Keys of the values set in gameServerInfo.
/// </summary>
public enum GameInfoInt
{
	Port,
	CurrentPlayers,
	MaxPlayers
}
