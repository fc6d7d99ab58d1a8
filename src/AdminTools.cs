using System;

public class AdminTools
{
	public string[] GetAllowedCommandsList(string _playerId)
	{
		throw new NotImplementedException("issue 7");
	}
}
