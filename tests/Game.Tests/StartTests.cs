using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StartTests
{
	// The text of the object at path, as the screen (Host.Show) shows it.
	static string Text(string path)
	{
		// Only the first line of Host.Show is read, and the text is what follows its first ": ".
		// For example, "text: 1,000 " gives "1,000", and a line with no ": " gives "".
		string line = Host.Show(path).Split('\n')[0];
		int at = line.IndexOf(": ");
		return at < 0 ? "" : line.Substring(at + 2).Trim();
	}

	/// <summary>
	/// This is null while no msg_box object exists, so tests can wait on Dialog != null.
	/// </summary>
	static string Dialog { get { return GameObject.Find("msg_box") != null ? Text("msg_box/text") : null; } }

	/// <summary>
	/// Tests compare this instance before and after a reconnect to detect that a new UILobby was
	/// created.
	/// </summary>
	static UILobby Lobby { get { return Camera.main != null ? Camera.main.GetComponent<UILobby>() : null; } }

	[Fact]
	public void StartLoadsTheBundlesThenAGuestReachesTheLobbyWithTheAccountsChipsAndTheRooms()
	{
		World.Start();
		var tips = new HashSet<string>();
		// The tip changes during loading, so it is sampled every frame; checking it only at the
		// end would miss the earlier tips.
		Assert.True(World.Until(() => {
			GameObject tip = GameObject.Find("loading/_Loading/_TipObject");
			if (tip != null)
				tips.Add(tip.GetComponent<Text>().text);
			return World.Scene == "Login";
		}));
		Assert.Contains("กำลังตรวจสอบ", tips);
		Assert.Contains("กำลังเริ่มเกม", tips);
		Assert.Equal("theme_default", ItemsDB.GetItem(5101).icon);
		Assert.True(BuffsDB.db.Count > 1 && StickerDB.db.Count > 1 && StickerPackDB.GetPack(1) != null);

		World.ToLobby();
		GameServer.Account account = World.Account;
		Assert.Equal("guest:" + World.UserId, Game.Instance.GetUser().Data.username);
		Assert.Equal("Tester", Game.Instance.GetUser().Data.displayname.Trim());
		// "N0" inserts the current culture's group separators, so 12345 is shown as 12,345 under
		// an invariant or English culture.
		Assert.Equal(account.Chip.ToString("N0"), Text("info/left/chips/chips_bar/text"));
		Assert.Equal(account.Gold.ToString(), Text("info/left/gold/gold_bar/text"));
		Assert.Equal(World.Server.Rooms[0].Name, Game.Instance.GetRoomFromLobbyByRoomSlot(0).GetName());
		// Lobby slot 0 is displayed as row 1 with a three-digit number.
		Assert.Equal("001", Text("lobby/room_data/scroll_view/1/room/slot"));
	}

	// A start whose web files are only the version file with that text.
	static void StartOnVersionFile(string version, Action check)
	{
		// The "N" format gives 32 hex digits with no hyphens, so each call gets its own folder.
		string root = Path.Combine(Path.GetTempPath(), "game-bad-version-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(Path.Combine(root, "stubs", "Server", "www", "game"));
		File.WriteAllText(Path.Combine(root, "stubs", "Server", "www", "game", "bundle190.json"), version);
		string repo = Environment.GetEnvironmentVariable("GAME_ROOT"), web = Environment.GetEnvironmentVariable("GAME_WEB_HOST");
		Environment.SetEnvironmentVariable("GAME_ROOT", root);
		// GAME_ROOT points at the temporary root only during this Start call, so World.Server and
		// later tests keep the repo root.
		GameServer bad = GameServer.Start(0);
		Environment.SetEnvironmentVariable("GAME_ROOT", repo);
		try
		{
			// This is set before World.Start so that the new client fetches its web files from the
			// bad server.
			Environment.SetEnvironmentVariable("GAME_WEB_HOST", "127.0.0.1:" + bad.Port);
			World.Start();
			check();
		}
		finally
		{
			// It runs even when check throws, so later tests see the original web host.
			Environment.SetEnvironmentVariable("GAME_WEB_HOST", web);
			bad.Stop();
		}
	}

	[Fact]
	public void AVersionFileWithoutTheAndroidKeyLeavesTheLoadingScreen()
	{
		StartOnVersionFile("{\"ios\":\"1\"}", () => {
			// With a condition that never holds, this simply runs frames for 1.5 seconds.
			World.Until(() => false, 1.5f);
			Assert.Equal("Loading", World.Scene);
			Assert.Equal("กำลังรับข้อมูลเวอร์ชั่น", Text("loading/_Loading/_TipObject"));
			Assert.Null(Dialog);
			Assert.Null(Game.Instance.loader);
		});
	}

	[Fact]
	public void WithoutTheRedirectFileTheBundlesFailToTheErrorDialog()
	{
		StartOnVersionFile("{\"android\":\"1\"}", () => {
			Assert.True(World.Until(() => Dialog != null));
			// The expected text contains a literal backslash followed by n, not a line break.
			Assert.Equal("การโหลดข้อมูลมีปัญหา\\nลองใหม่อีกครั้ง?", Dialog);
			Assert.False(Game.Instance.loader.IsReady());
			Host.Tap("msg_box/button1");
			Assert.True(Host.Quitted);
		});
	}

	// The deep link's query (LoginController.DeepLinkCallback): a flag, a repeat, an '=' inside a value, a trailing '&'.
	[Fact]
	public void ADeepLinksQueryReadsFlagsRepeatsAndValuesWithAnEqualsSign()
	{
		// Traced case: request_ids appears twice and the last value, "2", is kept; debug has no
		// '=' and maps to ""; token is split at its first '=', so "YWI=" survives; the trailing
		// '&' adds no key, which leaves 3 keys.
		var query = Helper.GetURIParams("https://game.example/app/?request_ids=1&request_ids=2&debug&token=YWI=&");
		Assert.Equal("2", query["request_ids"]);
		Assert.Equal("", query["debug"]);
		Assert.Equal("YWI=", query["token"]);
		Assert.Equal(3, query.Count);
		Assert.Empty(Helper.GetURIParams("https://game.example/app/?"));
	}

	[Fact]
	public void GoingHomeEndsTheSessionAtLoginAndLogoutForgetsTheUser()
	{
		World.ToLobby();
		GameServer.Session session = World.Session;
		Info info = ResManage.ui_setting.info_object;
		Host.Call("info_data/setting/root/" + info.name, "Info.DoHome");
		Assert.True(World.Until(() => World.Scene == "Login" && GameObject.Find("login/root/bg_bar/exit") != null));
		Assert.Null(GameNetwork.GetInstance().GetRemote());
		Assert.Null(Game.Instance.GetUser());
		// The server drops the session on its own threads, so the check reads Sessions under
		// Server.Lock and waits up to 3 seconds.
		Assert.True(World.Until(() => { lock (World.Server.Lock) return !World.Server.Sessions.Contains(session); }, 3f));
		Assert.Equal("guest:" + World.UserId, PlayerPrefs.GetString("LoginUsername"));
		Assert.True(GameObject.Find("login/root/bg_bar/exit").GetComponent<Button>().interactable);

		// Exit clears all three saved login keys and then disables itself.
		Host.Tap("login/root/bg_bar/exit");
		Assert.False(PlayerPrefs.HasKey("LoginUsername"));
		Assert.False(PlayerPrefs.HasKey("LoginMode"));
		Assert.False(PlayerPrefs.HasKey("LoginDisplayName"));
		Assert.False(GameObject.Find("login/root/bg_bar/exit").GetComponent<Button>().interactable);
	}

	[Fact]
	public void ALinkDroppedUnderTheClientReconnectsAndReturnsToTheLobby()
	{
		World.ToLobby();
		GameServer.Session before = World.Session;
		UILobby lobby = Lobby;
		World.Server.Drop(before);
		var dialogs = new HashSet<string>();
		Assert.True(World.Until(() => {
			if (Dialog != null)
				dialogs.Add(Dialog);
			// Both a new UILobby and a new server session are required, so the test does not pass
			// on the old lobby.
			return Lobby != null && Lobby != lobby && World.Session != null && World.Session != before;
		}, 15f));
		Assert.Contains("กำลังเชื่อมต่อใหม่\\nกรุณารอสักครู่...", dialogs);
		Assert.True(GameNetwork.GetInstance().GetRemote().Connected());
	}

	[Fact]
	public void ServerDialogsShowTheirTextAndAnErrorGoesBackToLogin()
	{
		Environment.SetEnvironmentVariable("GAME_ANNOUNCE", "ปิดปรับปรุงเวลาเที่ยงคืน");
		try
		{
			World.ToLobby();
		}
		finally
		{
			// Setting the variable to null removes it, so the announcement applies only to the
			// world started above.
			Environment.SetEnvironmentVariable("GAME_ANNOUNCE", null);
		}
		Assert.True(World.Until(() => Host.Show("bottom_menu/left/root/chat").Contains("ปิดปรับปรุงเวลาเที่ยงคืน")));
		Assert.Empty(Game.announceList);

		// ToLobby gave the account today's DailyDate, so the server replies that the reward has
		// already been taken.
		Host.Call("camera", "UIDailyWheel.DailyBonusSelect");
		Assert.True(World.Until(() => Dialog != null && Dialog.Contains("วันนี้คุณรับรางวัลประจำวันไปแล้ว")));
		Host.Tap("msg_box/button1");
		Assert.True(World.Until(() => !Game.Instance.GetUIMessageBox().GetVisible()));

		// The same account logs in from another device: this one is told and sent back to Login.
		var other = new Remote();
		Game.getMain().StartCoroutine(other.Connect(World.Server.Url, World.Server.Port));
		Assert.True(World.Until(() => other.Connected()));
		// This logs in with the same World.UserId from a second connection.
		other.GetPacket().SendLoginGuestDevice(World.UserId, "", "Tester", "", "", "app", 0, LoginController.ComeFrom.NONE);
		Assert.True(World.Until(() => Dialog == "บัญชีนี้เข้าสู่ระบบจากที่อื่น"));
		Host.Tap("msg_box/button1");
		Assert.True(World.Until(() => World.Scene == "Login" && GameNetwork.GetInstance().GetRemote() == null));
		other.Disconnect();
	}

	[Fact]
	public void AForcedUpdateOpensTheLinkAndStaysAtLogin()
	{
		// The minimum version must be set before the client starts logging in, and 99.0 is meant
		// to exceed the client's version.
		Environment.SetEnvironmentVariable("GAME_MIN_VERSION", "99.0");
		try
		{
			World.ToLogin();
			Host.Tap("login/root/bg_ui/play");
			Assert.True(World.Until(() => GameObject.Find("popup_login/root/guest") != null));
			Host.Tap("popup_login/root/guest");
			Assert.True(World.Until(() => Dialog == "กรุณาอัปเดตเกมเป็นเวอร์ชั่น 99.0"));
			Host.Tap("msg_box/button1");
			Assert.Contains(World.Server.UpdateLink, Host.OpenedUrls);
			Assert.True(World.Until(() => GameNetwork.GetInstance().GetRemote() == null));
			Assert.Equal("Login", World.Scene);
			Assert.Null(Game.Instance.GetUser());
		}
		finally
		{
			Environment.SetEnvironmentVariable("GAME_MIN_VERSION", null);
		}
	}
}
