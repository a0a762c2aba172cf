/*
 * Tests of the hidden admin and debug features, driven as a player would through the Host helpers
 * (Tap, Type, Call by component and method name) and the World helpers that start the game at a
 * given screen. Each test checks the outcome in PlayerPrefs, in the text of UI objects, or in
 * LoginController._Version. The features covered are the logo-tap server switch, the server-side
 * GM mark and GM console, the debug switch, chat commands, the server name that picks the version
 * file and socket host, and the permission rules of the chat server switch and the GM console's
 * command parser.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class AdminTests {
	const string Chat = "bottom_menu/left/root/chat/";

	/// <summary>
	/// A missing object or Text component ends the test with an exception rather than a failed
	/// assertion.
	/// </summary>
	static string Text(string path) {
		return GameObject.Find(path).GetComponent<Text>().text;
	}

	// Lines typed into the lobby chat, opened first.
	static void Say(params string[] lines) {
		// The chat panel must be opened first, and two frames let it come up. Each line then goes
		// through ChatInput's text setter and doEnter, as if typed and sent.
		Host.Tap(Chat + "minimize");
		World.Frames(2);
		foreach (string line in lines) {
			Host.Call(Chat + "chat_input/input", "ChatInput.set_text", line);
			Host.Call(Chat + "chat_input/input", "ChatInput.doEnter");
		}
	}

	// ---- Jobs ----

	[Fact]
	public void NineLogoTapsOpenTheServerSwitchWhichKeepsItsChoiceForTheNextStart() {
		World.ToLogin();
		// Eight taps leave the console closed, and the ninth opens it.
		for (int i = 0; i < 8; i++)
			Host.Tap("logo/root/logo");
		Assert.Null(GameObject.Find("AdminConsole"));
		Host.Tap("logo/root/logo");
		World.Frames(1);
		Assert.Equal("Server: release", Text("AdminConsole/_Text"));
		// Two steps from release land on beta, and the choice is stored at once in ForceServer.
		Host.Call("AdminConsole", "AdminServerSelect.Next");
		Host.Call("AdminConsole", "AdminServerSelect.Next");
		Assert.Equal("Server: beta", Text("AdminConsole/_Text"));

		string server = PlayerPrefs.GetString("ForceServer");
		Assert.True(PlayerPrefs.HasKey("AdminConsole"));
		// The restart begins without the saved keys, so the setup puts the two values back before
		// the game starts. The console then reopens by itself, and the version follows the saved
		// server.
		World.ToLogin(() => {
			PlayerPrefs.SetString("ForceServer", server);
			PlayerPrefs.SetInt("AdminConsole", 1);
		});
		Assert.Equal("beta", LoginController._Version);
		Assert.Equal("Server: beta", Text("AdminConsole/_Text"));
		// Exit both closes the console and deletes the AdminConsole key, so the next start does
		// not reopen it.
		Host.Call("AdminConsole", "AdminServerSelect.Exit");
		World.Frames(1);
		Assert.Null(GameObject.Find("AdminConsole"));
		Assert.False(PlayerPrefs.HasKey("AdminConsole"));
	}

	[Fact]
	public void TheServerMarksAGmWhoseConsoleListsItems() {
		// The fake server's GM set is shared with its own thread, hence the lock. The entry is
		// keyed "guest:" plus the user id, and from it the server sends userPerm gm = true.
		World.ToLobby(setup: () => { lock (World.Server.Lock) World.Server.GmUsers.Add("guest:" + World.UserId); });
		Assert.Equal(true, Game.Instance.GetUser().userPerm["gm"]);
		// show_equipment answers with one [id,"name"] line per equipment item, so item 2001 must
		// appear with its name from ItemsDB.
		Assert.True(Host.Type("gm_console/input", "show_equipment"));
		Assert.Contains("\n[2001,\"" + ItemsDB.GetItem(2001).name + "\"]", Text("gm_console/input/_Object"));
		// A GM's "@b" in the chat switches the forced server to beta.
		Say("@b");
		Assert.Equal("beta", PlayerPrefs.GetString("ForceServer"));
	}

	[Fact]
	public void ThreeTapsSwitchGameDebugAndChatCommandsWorkInDebugOutsideRelease() {
		World.Start();
		for (int i = 0; i < 3; i++)
			Host.Tap("debug_switch");
		Assert.Equal(1, PlayerPrefs.GetInt("game_debug"));
		// Three taps set game_debug, after which the loading tip shows its caching details. The
		// literal backslash-n pairs are part of the shown text.
		Assert.True(World.Until(() => Host.Show("loading/_Loading/_TipObject").Contains("\\nCaching\\nEnabled: ")));

		// On beta, which is not release, "@" turns debug on, so "low" works as a debug command and
		// sets low_device. "!low" and "del" then remove low_device and ForceServer.
		World.ToLobby(setup: () => PlayerPrefs.SetString("ForceServer", "beta"));
		Say("@", "low");
		Assert.True(Game.debug);
		Assert.Equal(1, PlayerPrefs.GetInt("low_device"));
		Say("!low", "del");
		Assert.False(PlayerPrefs.HasKey("low_device"));
		Assert.False(PlayerPrefs.HasKey("ForceServer"));
	}

	// ---- Rules ----

	[Fact]
	public void TheServerNameChoosesTheVersionFileAndTheServerAddress() {
		World.Fresh();
		// Port 0 lets the system pick a free port. The environment variables point the game's web
		// host at this listener and each server name at its own socket address. All of them are
		// saved first and restored in the finally block.
		var web = new TcpListener(IPAddress.Loopback, 0);
		web.Start();
		string[] names = { "alpha", "beta", "release" };
		var kept = new Dictionary<string, string>();
		foreach (string key in new[] { "GAME_WEB_HOST", "GAME_SERVER_ALPHA", "GAME_SERVER_BETA", "GAME_SERVER_RELEASE" })
			kept[key] = Environment.GetEnvironmentVariable(key);
		try {
			Environment.SetEnvironmentVariable("GAME_WEB_HOST", "127.0.0.1:" + ((IPEndPoint)web.LocalEndpoint).Port);
			foreach (string name in names)
				Environment.SetEnvironmentVariable("GAME_SERVER_" + name.ToUpper(), "ws://127.0.0.1:1/" + name);
			foreach (string name in names) {
				World.Fresh();
				Game.Instance.SetForceServer(name);
				((GameObject)UnityEngine.Object.Instantiate(Resources.Load("loading"))).AddComponent<LoadingController>();
				// Frames of 0.02 s run until the loading screen has connected, for up to 5 s. The
				// first request line must name bundle190.json for release and bundle190_test.json
				// for alpha and beta, followed by a t= query.
				Assert.True(World.Until(() => { Host.Frame(0.02f); return web.Pending(); }, 5f));
				using (TcpClient client = web.AcceptTcpClient())
					Assert.StartsWith("GET /game/bundle190" + (name == "release" ? "" : "_test") + ".json?t=", new StreamReader(client.GetStream()).ReadLine());
				Assert.Equal(name, LoginController._Version);
				Assert.Equal("ws://127.0.0.1:1/" + name, Game.Instance.GetNetworkConfig().host);
			}
		}
		finally {
			web.Stop();
			foreach (var kv in kept)
				Environment.SetEnvironmentVariable(kv.Key, kv.Value);
		}
	}

	[Fact]
	public void ChatServerSwitchNeedsGmOrDevOrANonReleaseVersion() {
		World.Fresh();
		LoginController._Version = "release";
		// On release with no user, "@b" is an ordinary line. A user without permissions gets the
		// same result.
		Assert.Null(ChatInput.ChatBlock("@b"));
		User user = Game.Instance.NewUser(new User.UserData());
		Assert.Null(ChatInput.ChatBlock("@b"));
		user.userPerm = new Hashtable { { "gm", true } };
		// With gm the switch is made and GetForceServer gives beta in place of release.
		Assert.Equal("แก้ไข client เป็น beta\nกรุณาออกเข้าเกมใหม่", ChatInput.ChatBlock("@b"));
		Assert.Equal("beta", Game.Instance.GetForceServer("release"));
		// "@r" is the fourth line inside the chat window, so the rate block answers before the
		// command is read. Clear resets that window.
		Assert.StartsWith("รอ 5 วินาที", ChatInput.ChatBlock("@r"));

		ChatInput.Clear();
		user.userPerm = new Hashtable { { "dev", true } };
		Assert.Equal("แก้ไข client เป็น release\nกรุณาออกเข้าเกมใหม่", ChatInput.ChatBlock("@r"));
		user.userPerm = new Hashtable();
		Assert.Null(ChatInput.ChatBlock("@b"));
		// On a non-release version "@b" works without any permission, so the forced server becomes
		// beta again after the dev "@r".
		LoginController._Version = "alpha";
		Assert.NotNull(ChatInput.ChatBlock("@b"));
		Assert.Equal("beta", Game.Instance.GetForceServer("release"));
	}

	[Fact]
	public void ChatAtSwitchesDebugOnlyOutsideReleaseAndDebugCommandsNeedDebug() {
		World.Fresh();
		// InputUIChatEvent needs a main camera carrying UIChat, and its Start is run by hand.
		new GameObject("camera", typeof(Camera), typeof(UIChat)).tag = "MainCamera";
		new GameObject("input", typeof(InputUIChatEvent));
		Host.Call("input", "InputUIChatEvent.Start");
		var chat = GameObject.Find("input").GetComponent<InputUIChatEvent>();
		LoginController._Version = "release";
		// On release, "@" does not turn debug on, so "low" is not taken as a command.
		chat.OnInputEnter("@");
		chat.OnInputEnter("low");
		Assert.False(Game.debug);
		Assert.False(PlayerPrefs.HasKey("low_device"));
		LoginController._Version = "beta";
		// On beta the first "@" turns debug on and the second turns it off again, so "low" is
		// ignored.
		chat.OnInputEnter("@");
		Assert.True(Game.debug);
		chat.OnInputEnter("@");
		chat.OnInputEnter("low");
		Assert.False(Game.debug);
		Assert.False(PlayerPrefs.HasKey("low_device"));
	}

	[Fact]
	public void GmConsoleParsesTheCommandAndRefusesWithoutTheGmPermission() {
		World.Fresh();
		// The console's Start runs in the one frame after the InputField and UIAdminInput are
		// added.
		var console = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("gm"));
		console.name = "gm";
		console.AddComponent<InputField>();
		console.AddComponent<UIAdminInput>();
		World.Frames(1);
		// Three items replace the item database, so every listing below can be worked out by hand.
		ItemsDB.db = new List<ItemEntry> {
			new ItemEntry { id = 1, type = 2, sub_type = 1, slot = 3, name = "a" },
			new ItemEntry { id = 2, type = 2, sub_type = 1, slot = 4, name = "b" },
			new ItemEntry { id = 3, type = 1, sub_type = 2, slot = 0, name = "c" },
		};
		// Each reply is appended to the text of gm/_Object. The first reply comes with no user,
		// which is the refusal named in the test.
		Host.Type("gm", "show_item");
		Assert.Equal("\nคุณไม่มีสิทธิใช้งาน", Text("gm/_Object"));
		User user = Game.Instance.NewUser(new User.UserData());
		user.userPerm = new Hashtable { { "dev", true } };
		Host.Type("gm", "show_item");
		// dev alone does not give a listing, only a different reply.
		Assert.EndsWith("\nไม่พบคำสั่ง", Text("gm/_Object"));

		user.userPerm["gm"] = true;
		var replies = new[] {
			"show_item 2 1 4", "\n\n[2,\"b\"]",
			"show_item 2 1", "\n\n[1,\"a\"]\n[2,\"b\"]",
			"show_item 1", "\n\n[3,\"c\"]",
			"show_item 3", "\nไม่พบไอเทม",
			"show_item x", "\nคุณใส่พารามิเตอร์ไม่ถูกต้อง",
			"show_item 1  2", "\nคุณใส่พารามิเตอร์ไม่ถูกต้อง",
			"show_item 1 2 3 4", "\nคุณใส่พารามิเตอร์มากเกินกว่าที่กำหนด",
			"show_equipment", "\n\n[1,\"a\"]\n[2,\"b\"]",
			"show_item", "\nคุณไม่ได้ใส่พารามิเตอร์ ระบบจะแสดงไอเทมทุกชิ้นแทน\n\n[1,\"a\"]\n[2,\"b\"]\n[3,\"c\"]",
			"open", "\nไม่พบคำสั่ง",
		};
		// Each step compares only what the command appended. Arguments filter by type, sub_type
		// and slot: "2 1 4" keeps only item 2, "2 1" keeps items 1 and 2, and "1" keeps item 3. No
		// item has type 3, and show_equipment keeps type 2.
		for (int i = 0; i < replies.Length; i += 2) {
			string before = Text("gm/_Object");
			Host.Type("gm", replies[i]);
			Assert.Equal(replies[i + 1], Text("gm/_Object").Substring(before.Length));
		}
	}
}
