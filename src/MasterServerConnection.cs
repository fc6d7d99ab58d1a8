using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// What the server lists share: the local game's info, which a server publishes, and the mono
/// behaviour that runs their coroutines, kept by Connect.
/// </summary>
public class MasterServerConnection
{
	protected GameServerInfo LocalGameInfo = new GameServerInfo();

	protected MonoBehaviour mono;

	/// <summary>
	/// The info of the game this process hosts, before it connects and registers.
	/// </summary>
	public void SetLocalGameInfo(GameServerInfo _gameInfo)
	{
		this.LocalGameInfo = _gameInfo;
	}

	public virtual bool Connect(MonoBehaviour _mono)
	{
		this.mono = _mono;
		return true;
	}

	public virtual void Disconnect()
	{
	}

	public virtual IEnumerator RegisterGame(GameServerInfo _gameInfo)
	{
		yield break;
	}

	public virtual List<GameServerInfo> GetGameServerList()
	{
		return new List<GameServerInfo>();
	}

	public virtual void SetPlayerCount(int _count)
	{
		this.LocalGameInfo.SetValue(GameInfoInt.CurrentPlayers, _count);
	}

	public virtual void AddGameServer(GameServerInfo _gameInfo)
	{
	}
}
