using System.Collections.Generic;

/// <summary>
/// The rules of a favourite's server: its "gameinfo" updates the favourite, which keeps its address
/// and port, and goes back to the favourites.
/// </summary>
public class SevenDaysServerRulesResponse : ManagedSteam.MatchmakingRulesResponse
{
	private FavoriteServers favorites;

	private GameServerInfo gameInfo;

	private Dictionary<string, string> rules = new Dictionary<string, string>();

	public SevenDaysServerRulesResponse(FavoriteServers _favorites, GameServerInfo _gameInfo)
	{
		this.favorites = _favorites;
		this.gameInfo = _gameInfo;
	}

	public override void RulesResponded(string _rule, string _value)
	{
		this.rules[_rule] = _value;
	}

	public override void RulesRefreshComplete()
	{
		string info;
		if (!this.rules.TryGetValue("gameinfo", out info))
		{
			return;
		}
		GameServerInfo updated = new GameServerInfo(info);
		updated.SetValue(GameInfoString.IP, this.gameInfo.GetValue(GameInfoString.IP));
		updated.SetValue(GameInfoInt.Port, this.gameInfo.GetValue(GameInfoInt.Port));
		this.favorites.AddGameServer(updated);
	}
}
