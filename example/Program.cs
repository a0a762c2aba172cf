// The start: the server stand-in on loopback, the settings, the scene table, frames and the typed input.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;

static class Program
{
	/// <summary>
	/// Target frame length of 1/30 s, about 33 ms; the loop sleeps off whatever part of it a frame
	/// leaves unused.
	/// </summary>
	const float Step = 1f / 30f;

	static int Main()
	{
		GameServer server = GameServer.Start(0);
		// All three server names point at the one loopback server, so whichever name
		// GetNetworkConfig builds its GAME_SERVER_ key from finds a URL.
		foreach (string name in new[] { "RELEASE", "BETA", "ALPHA" })
			Environment.SetEnvironmentVariable("GAME_SERVER_" + name, server.Url);
		Environment.SetEnvironmentVariable("GAME_WEB_HOST", "127.0.0.1:" + server.Port);
		Default("GAME_USER_ID", "local-user");
		Default("GAME_USER_NAME", "Player");
		// A first run each time unless a data folder is given; laid out as on a device, so that the
		// screenshots' Pictures folder (four up) stays in it.
		Default("GAME_DATA_PATH", Path.Combine(Path.GetTempPath(), "game-example-" + Process.GetCurrentProcess().Id, "Android", "data", "game", "files"));
		Console.WriteLine("Server stand-in at " + server.Url);

		// A background thread blocks on console reads, so the frame loop never waits for input.
		// End of input queues "quit", which ends the run.
		var lines = new BlockingCollection<string>();
		new Thread(() => {
			string line;
			while ((line = Console.ReadLine()) != null)
				lines.Add(line);
			lines.Add("quit");
		}) { IsBackground = true }.Start();

		Scenes.Register();
		Host.Start("Loading");

		var clock = Stopwatch.StartNew();
		double last = 0, waitUntil = 0;
		while (!Host.Quitted)
		{
			double now = clock.Elapsed.TotalSeconds;
			string line;
			// Lines are taken only once any wait has passed. With "wait 2" read at now = 5,
			// waitUntil becomes 7, this loop stops, and frames keep running until 7.
			while (now >= waitUntil && lines.TryTake(out line))
			{
				if (Run(line.Trim(), out float wait))
				{
					server.Stop();
					return 0;
				}
				waitUntil = now + wait;
			}
			// The first frame gets the time since the clock started, because last starts at 0.
			Host.Frame((float)(now - last));
			last = now;
			// The sleep is the rest of the step after the frame's work. A frame starting at 1.000
			// s and done at 1.010 s sleeps (1.0333 - 1.010) × 1000, about 23 ms.
			int sleep = (int)((now + Step - clock.Elapsed.TotalSeconds) * 1000);
			if (sleep > 0)
				Thread.Sleep(sleep);
		}
		Host.Frame(Step);
		server.Stop();
		return 0;
	}

	static void Default(string name, string value)
	{
		// An empty value counts as unset, so it is replaced too.
		if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable(name)))
			Environment.SetEnvironmentVariable(name, value);
	}

	// One input line; true for quit. A wait holds the next lines back for that many seconds.
	static bool Run(string line, out float wait)
	{
		wait = 0;
		if (line.Length == 0 || line.StartsWith("#"))
			return false;
		// The first word is the command. Without a second word, rest is null; commands that need
		// it then throw into the catch below.
		string[] part = line.Split(new[] { ' ' }, 2);
		string rest = part.Length > 1 ? part[1].Trim() : null;
		try
		{
			switch (part[0])
			{
				case "quit":
					return true;
				case "wait":
					// Invariant culture, so "0.5" parses the same under any locale.
					wait = float.Parse(rest, System.Globalization.CultureInfo.InvariantCulture);
					break;
				case "show":
					Console.Write(Host.Show(rest));
					break;
				case "tap":
					Host.Tap(rest);
					break;
				case "drag":
					string[] ends = rest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
					Host.Drag(ends[0], ends[1]);
					break;
				case "type":
					string[] pathAndText = rest.Split(new[] { ' ' }, 2);
					if (!Host.Type(pathAndText[0], pathAndText.Length > 1 ? pathAndText[1] : ""))
						Console.WriteLine("type: no input field at " + pathAndText[0]);
					break;
				case "key":
					Host.Key(rest);
					break;
				case "gui":
					Host.Gui(rest);
					break;
				case "call":
					string[] words = rest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
					object result = Host.Call(words[0], words[1], words.Skip(2).ToArray());
					// IEnumerator results, such as coroutines, are not printed.
					if (result != null && !(result is System.Collections.IEnumerator))
						Console.WriteLine(result);
					break;
				default:
					Console.WriteLine("unknown input: " + line + " (tap, drag, call, type, key, gui, show, wait, quit)");
					break;
			}
		}
		catch (Exception e)
		{
			// A failing command only prints its error; input goes on.
			Console.WriteLine(part[0] + ": " + e.Message);
		}
		return false;
	}
}
