using System;
using UnityEngine;

public class GUIConsole
{
	public ConsoleCommand getCommand(string _command)
	{
		throw new NotImplementedException("issue 7");
	}

	public void ExecuteCmdFromClient(NetworkPlayer _sender, string _playerName, string _command)
	{
		throw new NotImplementedException("issue 7");
	}

	public void SendResult(string _line)
	{
		throw new NotImplementedException("issue 7");
	}

	public void addMsgToCommandline(string _line)
	{
		throw new NotImplementedException("issue 7");
	}
}
