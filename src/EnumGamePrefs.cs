public enum EnumGamePrefs
{
	FavoriteServersList,
	VACEnabled,
	PlayerName,
	PlayerId,
	PlayerToken,
	DedicatedServer,
	ServerIsPublic,
	ConnectToServerIP,
	ConnectToServerPort,
	AutopilotMode,
	GameMode,
	OptionsVoiceChatEnabled,
	ServerPort,
	ServerMaxPlayerCount,
	WorldSeed
}
