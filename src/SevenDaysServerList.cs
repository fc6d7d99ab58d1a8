/*
 * RefreshList adds the lobbies at once, then asks for the internet list. Each server that responds
 * starts a rules query and raises pendingRules, and each query's end lowers it. When the list
 * completes, and again after each query ends, isRefreshing becomes pendingRules > 0.
 */
using ManagedSteam;
using ManagedSteam.SteamTypes;

/// <summary>
/// Refreshes a server list from Steam: the lobbies and the game servers registered there, each
/// read from its "gameinfo" and handed to the list's owner.
/// </summary>
public class SevenDaysServerList : MatchmakingServerListResponse
{
	public bool isRefreshing;

	private MasterServerConnection owner;

	private int pendingRules;

	public SevenDaysServerList(MasterServerConnection _owner)
	{
		this.owner = _owner;
	}

	public void RefreshList()
	{
		// After Dispose the owner is null and a refresh does nothing.
		if (this.owner == null)
		{
			return;
		}
		this.isRefreshing = true;
		foreach (SteamID lobby in Steam.Instance.Matchmaking.RequestLobbyList())
		{
			string info = Steam.Instance.Matchmaking.GetLobbyData(lobby, "gameinfo");
			// Lobbies without gameinfo data are skipped.
			if (!string.IsNullOrEmpty(info))
			{
				this.owner.AddGameServer(new GameServerInfo(info));
			}
		}
		Steam.Instance.MatchmakingServers.RequestInternetServerList(this);
	}

	public override void ServerResponded(uint _ip, ushort _queryPort)
	{
		this.pendingRules++;
		Steam.Instance.MatchmakingServers.ServerRules(_ip, _queryPort, new SevenDaysServerList.GameInfoRules(this));
	}

	public override void RefreshComplete()
	{
		this.isRefreshing = this.pendingRules > 0;
	}

	public void Cleanup()
	{
		this.isRefreshing = false;
		this.pendingRules = 0;
	}

	public void Dispose()
	{
		this.owner = null;
	}

	/// <summary>
	/// Reads one server's "gameinfo" rule.
	/// </summary>
	private class GameInfoRules : MatchmakingRulesResponse
	{
		private SevenDaysServerList list;

		private string info;

		public GameInfoRules(SevenDaysServerList _list)
		{
			this.list = _list;
		}

		public override void RulesResponded(string _rule, string _value)
		{
			// Other rules are ignored; if gameinfo comes more than once, the last value is kept.
			if (_rule == "gameinfo")
			{
				this.info = _value;
			}
		}

		/// <summary>
		/// A failed query still counts as done, but nothing is added.
		/// </summary>
		public override void RulesFailedToRespond()
		{
			this.done();
		}

		public override void RulesRefreshComplete()
		{
			// Answers that come after Dispose are dropped, but they are still counted as done.
			if (this.info != null && this.list.owner != null)
			{
				this.list.owner.AddGameServer(new GameServerInfo(this.info));
			}
			this.done();
		}

		private void done()
		{
			this.list.pendingRules--;
			this.list.isRefreshing = this.list.pendingRules > 0;
		}
	}
}
