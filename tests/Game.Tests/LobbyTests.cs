/*
 * Tests of the lobby screen, run with the game client against a server object in World.Server
 * whose room list is read and changed under World.Server.Lock. The job tests sign in and then
 * drive the screen by taps, using small helpers. Tile pages to a slot, InPlay waits for the Play
 * scene and returns the slot whose seats hold the user's account, and Dialog checks the message
 * box and dismisses it. The rule tests build Game's lobby table, a UIRoomLobby or the Pending
 * queue directly and check each one's bookkeeping.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LobbyTests {
	static RoomLobby Room(int id, int pwd = 0) {
		// Entries differ only in id, the name made from it and the password. The other fields are
		// fixed, so every filled tile in the paging test shows the same "2/4 100".
		return new RoomLobby(id, "room" + id, "bot", pwd, 0, 100, 0, 2, 0);
	}

	const string Data = "lobby/room_data/";

	static string Tmp(string path) {
		return GameObject.Find(path).GetComponent<TMPro.TextMeshPro>().text;
	}

	// The tile of a lobby slot, paged to with the next button.
	static string Tile(int slot) {
		// Starting from the first page, slot 13 takes 13 / 6 = 2 taps on next and lands in tile 13
		// % 6 + 1 = 2.
		for (int page = 0; page < slot / 6; page++)
			Host.Tap(Data + "button/next");
		return Data + "scroll_view/" + (slot % 6 + 1) + "/room";
	}

	static int FirstRoom(System.Predicate<GameServer.Room> fit) {
		// The index in the server's list is the slot, and it is -1 when nothing fits.
		lock (World.Server.Lock)
			return World.Server.Rooms.FindIndex(fit);
	}

	// Until the Play scene with the room the server seated the user in; that room's slot.
	static int InPlay() {
		Assert.True(World.Until(() => World.Scene == "Play" && Game.Instance.GetRoom() != null));
		// Returns the slot index, not the room id, so tests compare it with FirstRoom or a Tile
		// slot.
		return FirstRoom(r => r != null && r.Seats != null && System.Array.IndexOf(r.Seats, World.Account) >= 0);
	}

	static void Dialog(string text) {
		Assert.True(World.Until(() => Game.Instance.GetUIMessageBox().GetVisible()));
		// A prefix match, so the message may carry more text after it.
		Assert.StartsWith(text, Tmp("msg_box/text"));
		Host.Tap("msg_box/button1");
	}

	// ---- Jobs ----

	[Fact]
	public void RoomListShowsTheServersSlotsPagesByArrowsAndDotsAndTakesARoomMadeAndEmptiedMeanwhile() {
		World.ToLogin(() => {
			lock (World.Server.Lock) {
				// Pads the list with empty slots until it has at least 12 and at least one is
				// null. The other client's new room then has a free slot, and the list spans two
				// pages.
				while (World.Server.Rooms.Count < 12 || !World.Server.Rooms.Contains(null))
					World.Server.Rooms.Add(null);
				// The guest login finds this account by its key. Its user id is built from the
				// characters after the seventh in World.UserId.
				World.Server.Accounts["guest:" + World.UserId] = new GameServer.Account { UserId = 800000 + int.Parse(World.UserId.Substring(7)), Username = "guest:" + World.UserId, FirstName = "Tester", DailyDate = System.DateTime.Today };
			}
		});
		Host.Tap("login/root/bg_ui/play");
		Assert.True(World.Until(() => GameObject.Find("popup_login/root/guest") != null));
		Host.Tap("popup_login/root/guest");
		Assert.True(World.Until(() => World.Scene == "Intermission"));
		var other = new Remote();
		// The second client's coroutine is pumped here on the test thread, outside any frame loop.
		IEnumerator connect = other.Connect(World.Server.Url, 0);
		while (connect.MoveNext())
			System.Threading.Thread.Sleep(5);
		other.GetPacket().SendLoginGuestDevice("other-" + World.UserId, "", "Other", "", "", "android", 0, LoginController.ComeFrom.NONE);
		other.GetPacket().SendRoomCreate("ห้องเพื่อน", 0, 0, 0, "", -1);
		// The server must hold the friend's room before the lobby is loaded and checked.
		Assert.True(World.Until(() => FirstRoom(r => r != null && r.Name == "ห้องเพื่อน") >= 0));
		Assert.True(World.Until(() => World.Scene == "Lobby" && GameObject.Find(Data + "scroll_view/1/room") != null));
		World.Frames(2);

		Assert.True(int.Parse(Tmp("player_count")) >= 1);
		// Each of the first six tiles must show the server's players over 4, or nothing for an
		// empty slot, once the client catches up.
		Assert.True(World.Until(() => {
			lock (World.Server.Lock)
				return Enumerable.Range(0, 6).All(i => Tmp(Data + "scroll_view/" + (i + 1) + "/room/ppl")
					== (World.Server.Rooms[i] == null ? "" : World.Server.Rooms[i].Players + "/4"));
		}));
		int made = FirstRoom(r => r != null && r.Name == "ห้องเพื่อน");
		string tile = Tile(made);
		Assert.Equal("ห้องเพื่อน", Tmp(tile + "/name"));
		other.Disconnect();	// its last player gone, the room leaves the list (SC_ROOM_REMOVE)
		// The room leaves both the tile and the server's slot.
		Assert.True(World.Until(() => Tmp(tile + "/name") == ""));
		lock (World.Server.Lock)
			Assert.Null(World.Server.Rooms[made]);
		// Previous stops at the first page, so two taps reach page one from the page Tile left.
		// Slot numbers are one-based with three digits, so the next page starts at 007.
		Host.Tap(Data + "button/previous");
		Host.Tap(Data + "button/previous");
		Assert.Equal("001", Tmp(Data + "scroll_view/1/room/slot"));
		Host.Tap(Data + "button/next");
		Assert.Equal("007", Tmp(Data + "scroll_view/1/room/slot"));
		Host.Tap(Data + "room_box/dot/0");
		Assert.Equal("001", Tmp(Data + "scroll_view/1/room/slot"));
	}

	[Fact]
	public void AnEmptySlotOpensTheCreateDialogAndTheServerOpensTheRoomAtAStakeTheChipsCover() {
		// An extra empty slot added before sign-in, so FirstRoom(r => r == null) finds one.
		World.ToLobby(setup: () => { lock (World.Server.Lock) World.Server.Rooms.Add(null); });
		int slot = FirstRoom(r => r == null);
		string tile = Tile(slot);
		Host.Tap(tile);
		// Two taps on right raise the stake to 1000, as the next test shows step by step.
		Host.Tap("create_room/right");
		Host.Tap("create_room/right");
		// Set after the dialog is open, so the 700 chips are checked against the 1000 stake only
		// at create.
		lock (World.Server.Lock)
			World.Account.Chip = 700;
		Host.Tap("create_room/0/create");
		Dialog("คุกกี้ของคุณไม่พอสำหรับเดิมพัน 1000 ค่ะ");
		Assert.Equal("Lobby", World.Scene);

		Host.Tap(tile);
		// Back to 500 with password 99, a stake the chips cover. Client and server then both hold
		// stake setting 1.
		Host.Tap("create_room/left");
		Host.Call("create_room/password/input", "ChatInput.set_text", "99");
		Host.Tap("create_room/0/create");
		Assert.Equal(slot, InPlay());
		Assert.Equal(1, Game.Instance.GetUser().Config.game_cost);
		lock (World.Server.Lock) {
			GameServer.Room room = World.Server.Rooms[slot];
			Assert.Equal(new object[] { "Tester", "99", 500, 1 }, new object[] { room.Name, room.Password, room.Cost, World.Account.ConfigCost });
		}
		Assert.Equal(500, Game.Instance.GetRoom().GetGameCost());
	}

	[Fact]
	public void AShorterStakeListMovesTheCreateDialogsStakeOntoItsLast() {
		World.ToLobby(setup: () => { lock (World.Server.Lock) World.Server.Rooms.Add(null); });
		Host.Tap(Tile(FirstRoom(r => r == null)));
		ControlK k = GameObject.Find("create_room/k").GetComponent<ControlK>();
		World.Frames(1);
		Host.Tap("create_room/right");
		Assert.True(World.Until(() => k.currentCost == "500"));
		Host.Tap("create_room/right");
		Assert.True(World.Until(() => k.currentCost == "1,000"));
		Remote remote = GameNetwork.GetInstance().GetRemote();
		// A list without 1,000 moves the stake onto its last entry, 500, and marks it as the
		// maximum.
		remote.DoRoomConfig(new List<int> { 150, 500 });
		remote.DoUpdateConfig(Game.Instance.GetUser().Config);
		Assert.Equal("500", k.currentCost);
		Assert.True(k.isMax);
	}

	[Fact]
	public void TheSpecialSlotShowsItsSpriteAndTheKeyCountAndARoomIsMadeOnIt() {
		// Empties the special slot, so its tile is a free slot that opens the special create
		// panel.
		InventoryTests.ToLobby(a => { lock (World.Server.Lock) World.Server.Rooms[World.Server.SpecialSlot] = null; }, 401, 401);
		string tile = Tile(World.Server.SpecialSlot);
		Assert.Equal("create_room1", GameObject.Find(tile).GetComponent<SpriteRenderer>().sprite.name);
		Host.Tap(tile);
		UICreateRoom create = GameObject.Find("create_room").GetComponent<UICreateRoom>();
		Assert.True(create._Special.activeSelf && !create._Normal.activeSelf);
		Assert.Equal("2", Tmp("create_room/1/text"));
		Host.Tap("create_room/1/create");
		Assert.Equal(World.Server.SpecialSlot, InPlay());
	}

	[Fact]
	public void ALockedRoomAsksThePasswordRefusesAWrongLengthAndJoinsWithTheRightOne() {
		World.ToLobby();
		int slot = FirstRoom(r => r != null && r.Password == "1234");
		Host.Tap(Tile(slot));
		Assert.NotNull(GameObject.Find("password_object"));
		// A two-digit password is refused with a dialog, and the password box stays for the next
		// try.
		Host.Call("password_object/key/input", "ChatInput.set_text", "12");
		Host.Tap("password_object/ok");
		Dialog("รหัสผ่านไม่ถูกต้องค่ะ");
		Host.Call("password_object/key/input", "ChatInput.set_text", "1234");
		Host.Tap("password_object/ok");
		Assert.Equal(slot, InPlay());
		lock (World.Server.Lock)
			Assert.Equal(World.Server.Rooms[slot].Id, Game.Instance.GetRoom().GetRoomID());
	}

	[Fact]
	public void QuickJoinSeatsTheUserInAnOpenRoomTheChipsCoverAndRefusesASecond() {
		World.ToLobby();
		// The second tap comes once the user is already seated and must only bring the "already in
		// room" dialog.
		Host.Tap(Data + "button/play_button/play_button");
		Host.Tap(Data + "button/play_button/play_button");
		int slot = InPlay();
		bool challenge;
		lock (World.Server.Lock) {
			GameServer.Room room = World.Server.Rooms[slot];
			Assert.Equal("", room.Password);
			Assert.True(room.Cost <= World.Account.Chip);
			Assert.Equal(room.Id, Game.Instance.GetRoom().GetRoomID());
			// Free seats bring a challenge dialog first, which has to be dismissed before the
			// second one.
			challenge = room.Seats.Contains(null);
		}
		if (challenge)
			Dialog("มีทหารไพ่มาท้าสู้");	// a room with free seats: the stand-in's players come first
		Dialog("คุณอยู่ในห้องแล้วค่ะ");
		lock (World.Server.Lock)
			Assert.Single(World.Server.Rooms, r => r != null && r.Seats != null && r.Seats.Contains(World.Account));
	}

	[Fact]
	public void MatchSearchIsClosedUntilTheServerOpensItThenARowJoinsThatStake() {
		// Set before sign-in, so the client starts with match search closed.
		World.ToLobby(setup: () => World.Server.MatchSearch = false);
		const string button = Data + "button/play_button/match_search_button";
		Host.Tap(button);
		Dialog("ระบบยังไม่เปิดให้บริการค่ะ");
		World.Server.SetMatchSearch(true);
		// Frames for the opened state to reach the client before the second tap.
		World.Frames(3);
		Host.Tap(button);
		const string rows = "info_data/match_search/root/_Content/";
		Assert.True(World.Until(() => GameObject.Find(rows).transform.childCount == 3));
		// Row 2 holds the 1,000 stake and row 1 holds 500, which the click joins.
		Assert.Equal("1,000", GameObject.Find(rows + "2/cost").GetComponent<Text>().text);
		Host.Call(rows + "1", "MatchSearchRoom.DoClick");
		InPlay();
		Assert.Equal(500, Game.Instance.GetRoom().GetGameCost());
	}

	// ---- Rules ----

	[Fact]
	public void LobbyTableKeepsEmptySlotsInOrderAndFindsRoomsBySlotAndId() {
		World.Fresh();
		Game game = Game.Instance;
		RoomLobby a = Room(7), b = Room(9);
		// A null entry keeps its place, so b stays at slot 2. Slot lookups past the end give null,
		// and id lookups skip empty slots.
		new Remote().DoRoomList(new[] { a, null, b });
		Assert.Equal(new[] { a, null, b }, game.GetRoomLobby().Values);
		Assert.Same(b, game.GetRoomFromLobbyByRoomSlot(2));
		Assert.Null(game.GetRoomFromLobbyByRoomSlot(1));
		Assert.Null(game.GetRoomFromLobbyByRoomSlot(5));
		Assert.Same(b, game.GetRoomFromLobbyByRoomID(9));
		Assert.Null(game.GetRoomFromLobbyByRoomID(8));
		// Removing empties the slot instead of shifting the rest down.
		game.RemoveRoomFromLobby(0);
		Assert.Equal(new RoomLobby[] { null, null, b }, game.GetRoomLobby().Values);
		Assert.Null(game.GetRoomFromLobbyByRoomID(7));
	}

	[Fact]
	public void RoomListPagesBySixAndStopsAtEitherEnd() {
		World.Fresh();
		new GameObject("camera", typeof(Camera)).tag = "MainCamera";
		Game game = Game.Instance;
		game.ClearLobby();
		// Thirteen slots with slot 4 empty and slot 2 locked by password 4, so there are 13 / 6
		// rounded up = 3 pages and dots.
		for (int i = 0; i < 13; i++)
			game.AddRoomToLobby(i, i == 4 ? null : Room(100 + i, i == 2 ? 4 : 0));
		game.lobbyFlag = Enumerable.Repeat(0, 13).ToList();
		var data = (GameObject)Object.Instantiate(Resources.Load("room_data"));
		var ui = data.AddComponent<UIRoomLobby>();
		for (int i = 1; i <= 6; i++)
			data.transform.Find("scroll_view/" + i + "/room").gameObject.AddComponent<RoomObjectBehaviour>();
		// One frame so the new components start before UpdateRoomData fills the tiles.
		Host.Frame(0.02f);
		ui.UpdateRoomData();

		Assert.Equal(3, data.transform.Find("room_box/dot").Cast<Transform>().Count(t => t.name != "destroy"));
		Assert.Equal("001 room100 2/4 100", Slot(data, 1));
		// An empty slot shows only its number, since Slot drops empty texts.
		Assert.Equal("005", Slot(data, 5));
		Assert.True(data.transform.Find("scroll_view/3/room/mkey").GetComponent<SpriteRenderer>().enabled);
		// TapDot returns false at either end. -1 moves forward a page, and 1 moves back.
		Assert.False(ui.TapDot(1));
		Assert.True(ui.TapDot(-1));
		Assert.Equal("007 room106 2/4 100", Slot(data, 1));
		Assert.True(ui.TapDot(-1));
		Assert.Equal("013 room112 2/4 100", Slot(data, 1));
		// The third page holds only slot 13, so tiles 2 to 6 are hidden.
		Assert.False(data.transform.Find("scroll_view/2/room").gameObject.activeSelf);
		Assert.False(ui.TapDot(-1));
		Assert.True(ui.SelectDot(0));
		Assert.Equal("002 room101 2/4 100", Slot(data, 2));
	}

	// Slot number, name, players and stake of the tile in place n.
	static string Slot(GameObject data, int n) {
		Transform room = data.transform.Find("scroll_view/" + n + "/room");
		// Empty fields are left out, so an empty tile reads as its slot number alone.
		return string.Join(" ", new[] { "slot", "name", "ppl", "k" }
			.Select(c => room.Find(c).GetComponent<TMPro.TextMeshPro>().text).Where(s => s != ""));
	}

	/// <summary>
	/// Has the same three handlers the test calls on Remote, and logs each one it is given.
	/// </summary>
	public class Recorder {
		public List<string> Calls = new List<string>();
		public void DoRoomAdd(int slot, RoomLobby rl) { Calls.Add("add " + slot + " " + rl.GetID()); }
		public void DoRoomUpdate(int slot, int players, int status) { Calls.Add("update " + slot + " " + players); }
		public void DoRoomRemove(int slot) { Calls.Add("remove " + slot); }
	}

	[Fact]
	public void RoomUpdatesOutsideTheLobbyWaitInOrderAndReplayOnce() {
		// After Fresh the scene is not the Lobby, so the three calls leave the lobby table empty
		// and wait under "Lobby".
		World.Fresh();
		Game.Instance.ClearLobby();
		var remote = new Remote();
		remote.DoRoomAdd(3, Room(42));
		remote.DoRoomUpdate(3, 4, 1);
		remote.DoRoomRemove(3);
		Assert.Empty(Game.Instance.GetRoomLobby());

		var replay = new Recorder();
		Pending.Call("Lobby", replay);
		// Replayed in the order they came.
		Assert.Equal(new[] { "add 3 42", "update 3 4", "remove 3" }, replay.Calls);
		var again = new Recorder();
		// The first Call emptied the queue, so nothing replays twice.
		Pending.Call("Lobby", again);
		Assert.Empty(again.Calls);

		remote.DoRoomUpdate(1, 2, 0);
		remote.DoRoomUpdate(1, 3, 0);
		// CallLast replays only the newest waiting call, so the earlier update with 2 players is
		// dropped.
		Pending.CallLast("Lobby", again);
		Assert.Equal(new[] { "update 1 3" }, again.Calls);
	}
}
