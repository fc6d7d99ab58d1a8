using System;

/// <summary>
/// The game's log: one line a message on standard output, with the time and its level.
/// </summary>
public class Log
{
	private static object lockObject = new object();

	public static void Out(string _s)
	{
		Log.write("INF", _s);
	}

	public static void Warning(string _s)
	{
		Log.write("WRN", _s);
	}

	public static void Error(string _s)
	{
		Log.write("ERR", _s);
	}

	private static void write(string _level, string _s)
	{
		lock (Log.lockObject)
		{
			Console.WriteLine(DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss") + " " + _level + " " + _s);
		}
	}
}
