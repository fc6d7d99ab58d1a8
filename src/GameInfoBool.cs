/// <summary>
/// Keys of the values set in gameServerInfo.
/// </summary>
public enum GameInfoBool
{
	IsDedicated,
	UseNAT,
	IsPasswordProtected
}
