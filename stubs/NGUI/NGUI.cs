// Stand-ins for NGUI's NGUITools, UIDraggablePanel and Localization, and USpeak's USpeaker (outside
// UI and voice libraries; not those libraries): only the members the game calls, doing their plain
// work. Localization reads key=value lines from Data/Localization.txt beside the program.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class NGUITools
{
	public static bool GetActive(GameObject _go)
	{
		return _go && _go.activeSelf;
	}
}

public class UIDraggablePanel : MonoBehaviour
{
	public int scrollbarUpdates;

	public void UpdateScrollbars(bool _recalculateBounds)
	{
		this.scrollbarUpdates++;
	}
}

public class Localization : MonoBehaviour
{
	private static Dictionary<string, string> values;

	public static string Get(string _key)
	{
		if (Localization.values == null)
		{
			Dictionary<string, string> read = new Dictionary<string, string>();
			string path = Path.Combine(AppContext.BaseDirectory, "Data", "Localization.txt");
			if (File.Exists(path))
			{
				foreach (string line in File.ReadAllLines(path))
				{
					int idx = line.IndexOf('=');
					if (idx > 0 && !line.StartsWith("#"))
					{
						read[line.Substring(0, idx).Trim()] = line.Substring(idx + 1).Trim();
					}
				}
			}
			Localization.values = read;
		}
		string value;
		return Localization.values.TryGetValue(_key, out value) ? value : _key;
	}
}

public class USpeaker : MonoBehaviour
{
	public readonly List<byte[]> received = new List<byte[]>();

	public void ReceiveAudio(byte[] _data)
	{
		this.received.Add(_data);
	}
}
