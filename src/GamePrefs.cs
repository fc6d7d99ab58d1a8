using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// The game's preferences: defaults, changed by Set, written by Save to FilePath as name=value lines
/// and read back by Load.
/// </summary>
public class GamePrefs
{
	/// <summary>
	/// Where Save writes; the setting GAME_PREFS_FILE, else gameprefs.txt in the working folder.
	/// </summary>
	public static string FilePath = Environment.GetEnvironmentVariable("GAME_PREFS_FILE") ?? "gameprefs.txt";

	private static GamePrefs instance;

	private Dictionary<EnumGamePrefs, string> values = new Dictionary<EnumGamePrefs, string>
	{
		{ EnumGamePrefs.FavoriteServersList, string.Empty },
		{ EnumGamePrefs.VACEnabled, "true" },
		{ EnumGamePrefs.PlayerName, string.Empty },
		{ EnumGamePrefs.PlayerId, string.Empty },
		{ EnumGamePrefs.PlayerToken, string.Empty },
		{ EnumGamePrefs.DedicatedServer, "false" },
		{ EnumGamePrefs.ServerIsPublic, "true" },
		{ EnumGamePrefs.ConnectToServerIP, "127.0.0.1" },
		{ EnumGamePrefs.ConnectToServerPort, "26900" },
		{ EnumGamePrefs.AutopilotMode, "0" },
		{ EnumGamePrefs.GameMode, "Survival" },
		{ EnumGamePrefs.OptionsVoiceChatEnabled, "true" },
		{ EnumGamePrefs.ServerPort, "26900" },
		{ EnumGamePrefs.ServerMaxPlayerCount, "8" },
		{ EnumGamePrefs.WorldSeed, "12345" },
		{ EnumGamePrefs.GameName, "My Game" }
	};

	public static GamePrefs Instance
	{
		get
		{
			if (GamePrefs.instance == null)
			{
				GamePrefs.instance = new GamePrefs();
			}
			return GamePrefs.instance;
		}
	}

	public static string GetString(EnumGamePrefs _eProperty)
	{
		return GamePrefs.Instance.values[_eProperty];
	}

	public static int GetInt(EnumGamePrefs _eProperty)
	{
		return int.Parse(GamePrefs.GetString(_eProperty));
	}

	public static bool GetBool(EnumGamePrefs _eProperty)
	{
		return bool.Parse(GamePrefs.GetString(_eProperty));
	}

	public static void Set(EnumGamePrefs _eProperty, string _value)
	{
		GamePrefs.Instance.values[_eProperty] = _value ?? string.Empty;
	}

	/// <summary>
	/// Starts again from the defaults, then reads what Save wrote, if anything.
	/// </summary>
	public static void Load()
	{
		GamePrefs.instance = new GamePrefs();
		if (!File.Exists(GamePrefs.FilePath))
		{
			return;
		}
		foreach (string line in File.ReadAllLines(GamePrefs.FilePath))
		{
			int idx = line.IndexOf('=');
			EnumGamePrefs pref;
			if (idx > 0 && Enum.TryParse<EnumGamePrefs>(line.Substring(0, idx), out pref))
			{
				GamePrefs.Set(pref, line.Substring(idx + 1));
			}
		}
	}

	public void Save()
	{
		List<string> lines = new List<string>();
		foreach (KeyValuePair<EnumGamePrefs, string> pair in this.values)
		{
			lines.Add(pair.Key + "=" + pair.Value);
		}
		File.WriteAllLines(GamePrefs.FilePath, lines);
	}
}
