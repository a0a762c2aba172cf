// The tests' shared harness: one server stand-in per test process, the settings, the example's scene table, a fresh world per test.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class World
{
	static int _Users;

	/// <summary>
	/// The server stand-in on a free loopback port, started once for the whole test run.
	/// </summary>
	public static readonly GameServer Server = StartServer();

	static GameServer StartServer([CallerFilePath] string source = "")
	{
		// The server serves the repo's files; the test runner's folder may lie outside the repo.
		if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_ROOT")))
			Environment.SetEnvironmentVariable("GAME_ROOT", Path.GetFullPath(Path.Combine(Path.GetDirectoryName(source), "..", "..")));
		GameServer server = GameServer.Start(0);
		foreach (string name in new[] { "RELEASE", "BETA", "ALPHA" })
			Environment.SetEnvironmentVariable("GAME_SERVER_" + name, server.Url);
		Environment.SetEnvironmentVariable("GAME_WEB_HOST", "127.0.0.1:" + server.Port);
		// As on a device, so that the screenshots' Pictures folder (four up) stays in the test's folder.
		Environment.SetEnvironmentVariable("GAME_DATA_PATH", Path.Combine(Path.GetTempPath(), "game-tests-" + System.Diagnostics.Process.GetCurrentProcess().Id, "Android", "data", "game", "files"));
		Environment.SetEnvironmentVariable("GAME_USER_NAME", "Tester");
		AppDomain.CurrentDomain.DomainUnload += (sender, e) => server.Stop();
		return server;
	}

	/// <summary>
	/// The local user of this world (GAME_USER_ID): a new one, so a new server account, per Fresh().
	/// </summary>
	public static string UserId { get; private set; }

	public static string Scene { get { return SceneManager.GetActiveScene().name; } }

	/// <summary>
	/// A fresh world, as a new start of the program: no objects, no PlayerPrefs, the game's and the
	/// plug-ins' static state as at start, the scene table registered, and a new local user.
	/// </summary>
	public static void Fresh()
	{
		GC.KeepAlive(Server);
		GameNetwork.GetInstance().ClearRemote();
		Host.Reset();
		PlayerPrefs.DeleteAll();
		ResetStatics(typeof(Game).Assembly);
		ResetStatics(typeof(Facebook.Unity.FB).Assembly);
		Scenes.Register();
		UserId = "tester-" + ++_Users;
		Environment.SetEnvironmentVariable("GAME_USER_ID", UserId);
	}

	// Every static field back to its start value: cleared, then the type's initializer run again.
	static void ResetStatics(Assembly assembly)
	{
		foreach (Type t in assembly.GetTypes())
		{
			if (t.ContainsGenericParameters || t.Name.StartsWith("<PrivateImplementationDetails>"))
				continue;
			foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				if (!f.IsLiteral)
					f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
			if (t.TypeInitializer != null)
				t.TypeInitializer.Invoke(null, null);
		}
	}

	/// <summary>
	/// Fresh(), setup (e.g. PlayerPrefs kept from an earlier start), then the scene loaded as the
	/// program's start does.
	/// </summary>
	public static void Start(string scene = "Loading", Action setup = null)
	{
		Fresh();
		if (setup != null)
			setup();
		Host.Start(scene);
	}

	/// <summary>
	/// Frames in real time until done() holds; false after the timeout.
	/// </summary>
	public static bool Until(Func<bool> done, float timeoutSeconds = 10f)
	{
		return Host.RunUntil(done, timeoutSeconds);
	}

	public static void Frames(int count)
	{
		for (int i = 0; i < count; i++)
			Host.Frame(1f / 30f);
	}

	/// <summary>
	/// From the start (Loading) to the Login scene, its play button ready.
	/// </summary>
	public static void ToLogin(Action setup = null)
	{
		Start("Loading", setup);
		Must(() => Scene == "Login" && Facebook.Unity.FB.IsInitialized && GameObject.Find("login/root/bg_ui/play") != null, 10f, "the Login scene");
		Frames(2);
	}

	/// <summary>
	/// From the start to the Lobby as a guest (or with Facebook): play, that choice, the login, the
	/// lobby. The account is new; unless dailyWheel, it has taken today's daily wheel, so the lobby
	/// opens on the room list.
	/// </summary>
	public static void ToLobby(bool dailyWheel = false, bool facebook = false, Action setup = null)
	{
		ToLogin(setup);
		string choice = facebook ? "popup_login/root/facebook" : "popup_login/root/guest";
		if (!dailyWheel)
		{
			string username = facebook ? UserId : "guest:" + UserId;	// the server's name of the account (GameServer.Login)
			lock (Server.Lock)
				Server.Accounts[username] = new GameServer.Account { UserId = 800000 + _Users, Username = username, FirstName = "Tester", DailyDate = DateTime.Today };
		}
		Host.Tap("login/root/bg_ui/play");
		Must(() => GameObject.Find(choice) != null, 5f, "the login choice");
		Host.Tap(choice);
		Must(() => Scene == "Lobby" && Game.Instance.GetUser() != null, 15f, "the Lobby");
		Frames(3);
	}

	/// <summary>
	/// The server's account of the user logged in now.
	/// </summary>
	public static GameServer.Account Account
	{
		get
		{
			User user = Game.Instance.GetUser();
			lock (Server.Lock)
				return user != null && Server.Accounts.TryGetValue(user.Data.username, out GameServer.Account a) ? a : null;
		}
	}

	/// <summary>
	/// The server's session of this world's client (the last one opened).
	/// </summary>
	public static GameServer.Session Session
	{
		get { lock (Server.Lock) return Server.Sessions.LastOrDefault(s => s.Account != null && s.Account == Account); }
	}

	// Until, or fail with what is on the screen.
	static void Must(Func<bool> done, float timeoutSeconds, string what)
	{
		if (!Until(done, timeoutSeconds))
			throw new TimeoutException("Did not reach " + what + " (scene " + Scene + "). Screen:\n" + Host.Show());
	}
}
