using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MasterServerConnection
{
	protected GameServerInfo LocalGameInfo;

	protected MonoBehaviour mono;

	public virtual bool Connect(MonoBehaviour _mono)
	{
		throw new NotImplementedException("issue 8");
	}

	public virtual void Disconnect()
	{
		throw new NotImplementedException("issue 8");
	}

	public virtual IEnumerator RegisterGame(GameServerInfo _gameInfo)
	{
		throw new NotImplementedException("issue 8");
	}

	public virtual List<GameServerInfo> GetGameServerList()
	{
		throw new NotImplementedException("issue 8");
	}

	public virtual void SetPlayerCount(int _count)
	{
		throw new NotImplementedException("issue 8");
	}

	public virtual void AddGameServer(GameServerInfo _gameInfo)
	{
		throw new NotImplementedException("issue 8");
	}
}
