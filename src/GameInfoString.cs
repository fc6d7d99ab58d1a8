/// <summary>
/// Keys of the values set in gameServerInfo.
/// </summary>
public enum GameInfoString
{
	IP,
	GUID,
	CountryCode,
	GameType,
	GameName,
	LevelName,
	SteamID,
	GameMode
}
