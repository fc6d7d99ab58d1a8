// The host's part of the engine: builds the objects that the game's scene holds, then runs frames
// until the game quits (Ctrl+C) or, with -frames N, for N frames. The process then ends, as the
// engine's does, whatever threads the game left running.
//   dotnet run --project host -- server [-frames N]
//   dotnet run --project host -- client [-frames N]
using System;
using System.Diagnostics;
using System.Threading;
using UnityEngine;

public static class Program
{
	public static int Main(string[] _args)
	{
		bool server = _args.Length > 0 && _args[0] == "server";
		int frames = int.MaxValue;
		int idx = Array.IndexOf(_args, "-frames");
		if (idx >= 0 && idx + 1 < _args.Length)
		{
			frames = int.Parse(_args[idx + 1]);
		}
		new GameObject("GameManager").AddComponent<GameManager>();
		new GameObject("GUIWindowManager").AddComponent<GUIWindowManager>();
		new GameObject("NGUIWindowManager").AddComponent<NGUIWindowManager>();
		new GameObject("ConnectionManager").AddComponent<ConnectionManager>();
		new GameObject("Authenticator").AddComponent<Authenticator>();
		GamePrefs.Set(EnumGamePrefs.DedicatedServer, server.ToString());
		bool stop = false;
		Console.CancelKeyPress += delegate(object _sender, ConsoleCancelEventArgs _e)
		{
			_e.Cancel = true;
			stop = true;
		};
		Stopwatch clock = Stopwatch.StartNew();
		float last = 0f;
		for (int i = 0; i < frames && !stop && !Application.isQuitting; i++)
		{
			Thread.Sleep(20);
			float now = (float)clock.Elapsed.TotalSeconds;
			Engine.Frame(now - last);
			last = now;
		}
		if (!Application.isQuitting)
		{
			Application.Quit();
		}
		Environment.Exit(0);
		return 0;
	}
}
