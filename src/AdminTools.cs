using System.Collections.Generic;
using System.IO;

/// <summary>
/// Who may run which server commands, from the admin data file: a player id, a colon and the
/// commands, one player a line; the id * gives commands to everyone.
/// </summary>
public class AdminTools
{
	private Dictionary<string, List<string>> allowed = new Dictionary<string, List<string>>();

	public AdminTools(string _path)
	{
		foreach (string line in File.ReadAllLines(_path))
		{
			int idx = line.IndexOf(':');
			if (idx <= 0 || line.StartsWith("#"))
			{
				continue;
			}
			this.allowed[line.Substring(0, idx).Trim()] = new List<string>(line.Substring(idx + 1).Split(new char[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries));
		}
	}

	public string[] GetAllowedCommandsList(string _playerId)
	{
		List<string> result = new List<string>();
		List<string> commands;
		if (this.allowed.TryGetValue("*", out commands))
		{
			result.AddRange(commands);
		}
		if (this.allowed.TryGetValue(_playerId, out commands))
		{
			result.AddRange(commands);
		}
		return result.ToArray();
	}
}
