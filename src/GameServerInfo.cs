using System;
using System.Collections.Generic;

/// <summary>
/// What a server list tells of a game: string, number and flag values by key. Its string form is
/// key=value pairs joined by commas, the values escaped, so it holds no backtick and no ';'.
/// </summary>
public class GameServerInfo
{
	private Dictionary<GameInfoString, string> strings = new Dictionary<GameInfoString, string>();

	private Dictionary<GameInfoInt, int> ints = new Dictionary<GameInfoInt, int>();

	private Dictionary<GameInfoBool, bool> bools = new Dictionary<GameInfoBool, bool>();

	private string password;

	public GameServerInfo()
	{
	}

	public GameServerInfo(string _serialized)
	{
		this.BuildInfoFromString(_serialized);
	}

	/// <summary>
	/// The string it was built from was an info's string form.
	/// </summary>
	public bool IsValid { get; private set; }

	public void BuildInfoFromString(string _serialized)
	{
		this.IsValid = false;
		foreach (string pair in (_serialized ?? string.Empty).Split(','))
		{
			int idx = pair.IndexOf('=');
			if (idx <= 0)
			{
				return;
			}
			string key = pair.Substring(0, idx);
			string value = Uri.UnescapeDataString(pair.Substring(idx + 1));
			GameInfoString s;
			GameInfoInt i;
			GameInfoBool b;
			int number;
			bool flag;
			if (Enum.TryParse<GameInfoString>(key, out s))
			{
				this.strings[s] = value;
			}
			else if (Enum.TryParse<GameInfoInt>(key, out i) && int.TryParse(value, out number))
			{
				this.ints[i] = number;
			}
			else if (Enum.TryParse<GameInfoBool>(key, out b) && bool.TryParse(value, out flag))
			{
				this.bools[b] = flag;
			}
			else
			{
				return;
			}
		}
		this.IsValid = true;
	}

	public string GetValue(GameInfoString _key)
	{
		string value;
		return this.strings.TryGetValue(_key, out value) ? value : string.Empty;
	}

	public int GetValue(GameInfoInt _key)
	{
		int value;
		this.ints.TryGetValue(_key, out value);
		return value;
	}

	public bool GetValue(GameInfoBool _key)
	{
		bool value;
		this.bools.TryGetValue(_key, out value);
		return value;
	}

	public void SetValue(GameInfoString _key, string _value)
	{
		this.strings[_key] = _value ?? string.Empty;
	}

	public void SetValue(GameInfoInt _key, int _value)
	{
		this.ints[_key] = _value;
	}

	public void SetValue(GameInfoBool _key, bool _value)
	{
		this.bools[_key] = _value;
	}

	public string GetPassword()
	{
		return this.password;
	}

	public override string ToString()
	{
		List<string> pairs = new List<string>();
		foreach (KeyValuePair<GameInfoString, string> pair in this.strings)
		{
			pairs.Add(pair.Key + "=" + Uri.EscapeDataString(pair.Value));
		}
		foreach (KeyValuePair<GameInfoInt, int> pair in this.ints)
		{
			pairs.Add(pair.Key + "=" + pair.Value);
		}
		foreach (KeyValuePair<GameInfoBool, bool> pair in this.bools)
		{
			pairs.Add(pair.Key + "=" + pair.Value);
		}
		return string.Join(",", pairs).Replace("`", "%60");
	}

	/// <summary>
	/// Two infos are of the same game when they have the same address and port.
	/// </summary>
	public override bool Equals(object _obj)
	{
		GameServerInfo other = _obj as GameServerInfo;
		return other != null && other.GetValue(GameInfoString.IP) == this.GetValue(GameInfoString.IP) && other.GetValue(GameInfoInt.Port) == this.GetValue(GameInfoInt.Port);
	}

	public override int GetHashCode()
	{
		return this.GetValue(GameInfoString.IP).GetHashCode() ^ this.GetValue(GameInfoInt.Port);
	}
}
