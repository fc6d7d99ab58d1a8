using System.Collections.Generic;

/// <summary>
/// A command of the console: its names, whether a client runs it rather than the server, and
/// what it does with its arguments, answering in lines.
/// </summary>
public class ConsoleCommand
{
	public delegate List<string> Run(string[] _args);

	public string[] names;

	public Run run;

	public ConsoleCommand(bool _executeOnClient, Run _run, params string[] _names)
	{
		this.IsExecuteOnClient = _executeOnClient;
		this.run = _run;
		this.names = _names;
	}

	public bool IsExecuteOnClient { get; private set; }
}
