using System;

public class GameServerInfo
{
	public GameServerInfo()
	{
	}

	public GameServerInfo(string _serialized)
	{
	}

	public bool IsValid { get; set; }

	public void BuildInfoFromString(string _serialized)
	{
		throw new NotImplementedException("issue 8");
	}

	public string GetValue(GameInfoString _key)
	{
		throw new NotImplementedException("issue 8");
	}

	public int GetValue(GameInfoInt _key)
	{
		throw new NotImplementedException("issue 8");
	}

	public bool GetValue(GameInfoBool _key)
	{
		throw new NotImplementedException("issue 8");
	}

	public void SetValue(GameInfoString _key, string _value)
	{
		throw new NotImplementedException("issue 8");
	}

	public void SetValue(GameInfoInt _key, int _value)
	{
		throw new NotImplementedException("issue 8");
	}

	public void SetValue(GameInfoBool _key, bool _value)
	{
		throw new NotImplementedException("issue 8");
	}

	public string GetPassword()
	{
		throw new NotImplementedException("issue 8");
	}
}
