/*
 * Registers its commands once, at construction. The first word of a command line picks a command
 * by any of its names, and the words after it become the arguments. The answer lines go to the
 * lines list and the log for the local command line, or back to the asking client by RPC, one line
 * per call.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's console: finds and runs commands, from its own command line or for a client, and
/// keeps the lines it answered.
/// </summary>
public class GUIConsole
{
	/// <summary>
	/// Holds each command line echoed with "&gt; ", followed by its answer lines.
	/// </summary>
	public List<string> lines = new List<string>();

	private List<ConsoleCommand> commands = new List<ConsoleCommand>();

	private GameManager gameManager;

	public GUIConsole(GameManager _gameManager)
	{
		this.gameManager = _gameManager;
		// Of the registered commands, only version is marked to run on a client.
		this.commands.Add(new ConsoleCommand(false, this.help, "help"));
		this.commands.Add(new ConsoleCommand(false, this.say, "say"));
		this.commands.Add(new ConsoleCommand(false, this.listPlayers, "listplayers", "lp"));
		this.commands.Add(new ConsoleCommand(false, this.kick, "kick"));
		this.commands.Add(new ConsoleCommand(false, this.setTime, "settime"));
		this.commands.Add(new ConsoleCommand(true, (string[] _args) => new List<string> { "Game version " + GameManager.Version }, "version"));
	}

	/// <summary>
	/// The command a command line starts with, or null.
	/// </summary>
	public ConsoleCommand getCommand(string _command)
	{
		// Splits on single spaces, so a line that starts with a space has an empty first word,
		// which matches no command.
		string name = _command.Split(' ')[0];
		// Find returns the first match in registration order, so when two commands share a name,
		// the earlier one wins.
		return this.commands.Find((ConsoleCommand _c) => Array.IndexOf(_c.names, name) >= 0);
	}

	/// <summary>
	/// Runs a client's command here and answers the client line by line.
	/// </summary>
	public void ExecuteCmdFromClient(NetworkPlayer _sender, string _playerName, string _command)
	{
		// The command runs here, and each answer line reaches the sender as its own RPC_Console
		// call.
		foreach (string line in this.execute(_command))
		{
			this.gameManager.GetRPCNetworkView().RPC("RPC_Console", _sender, new object[] { line, false });
		}
	}

	public void SendResult(string _line)
	{
		this.lines.Add(_line);
		Log.Out(_line);
	}

	/// <summary>
	/// Puts the line on the command line and runs it, as a player would.
	/// </summary>
	public void addMsgToCommandline(string _line)
	{
		this.lines.Add("> " + _line);
		foreach (string line in this.execute(_line))
		{
			this.SendResult(line);
		}
	}

	private List<string> execute(string _command)
	{
		ConsoleCommand command = this.getCommand(_command);
		if (command == null)
		{
			return new List<string> { "Unknown command " + _command.Split(' ')[0] };
		}
		// RemoveEmptyEntries drops runs of spaces, so "kick  Bob" gives the arguments ["Bob"]. A
		// matched command means the first word is one of the non-empty names, so parts holds at
		// least one entry and the argument array is never negative in length.
		string[] parts = _command.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		string[] args = new string[parts.Length - 1];
		Array.Copy(parts, 1, args, 0, args.Length);
		return command.run(args);
	}

	private List<string> help(string[] _args)
	{
		List<string> result = new List<string>();
		foreach (ConsoleCommand command in this.commands)
		{
			result.Add(string.Join(", ", command.names));
		}
		return result;
	}

	private List<string> say(string[] _args)
	{
		this.gameManager.ChatMessage(string.Join(" ", _args), 0, "Server", false);
		return new List<string>();
	}

	private List<string> listPlayers(string[] _args)
	{
		List<string> result = new List<string>();
		foreach (EntityPlayer player in this.gameManager.World.playerEntities.list)
		{
			result.Add(string.Format("id={0}, {1}, pos={2}", player.entityId, player.EntityName, player.position));
		}
		result.Add("Total of " + this.gameManager.World.playerEntities.list.Count + " in the game");
		return result;
	}

	private List<string> kick(string[] _args)
	{
		// A missing argument stops the check before KickPlayer is called and gives the same answer
		// as an unknown name.
		if (_args.Length < 1 || !this.gameManager.KickPlayer(_args[0]))
		{
			return new List<string> { "Player not found" };
		}
		return new List<string> { "Kicked " + _args[0] };
	}

	private List<string> setTime(string[] _args)
	{
		ulong time;
		if (_args.Length < 1 || !ulong.TryParse(_args[0], out time))
		{
			return new List<string> { "Usage: settime <time>" };
		}
		// The 64-bit time is split into its upper and lower 32 bits, which SetWorldTime joins
		// again; 4294967297 gives 1 and 1. The world's current day speed is passed on unchanged.
		this.gameManager.SetWorldTime((int)(time >> 32), (int)(time & 0xFFFFFFFFUL), this.gameManager.World.timeOfDayIncPerSec);
		return new List<string> { "Time set to " + time };
	}
}
