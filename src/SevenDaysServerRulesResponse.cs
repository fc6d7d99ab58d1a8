public class SevenDaysServerRulesResponse : ManagedSteam.MatchmakingRulesResponse
{
	public SevenDaysServerRulesResponse(FavoriteServers _favorites, GameServerInfo _gameInfo)
	{
	}
}
