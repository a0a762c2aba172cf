// Jobs of a round in the Play scene against the server stand-in's table: seating, deal, play, pass, the stand-in's players following, result, continue/leave, exchange, resume, player info.
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

public class PlayTests : IDisposable
{
	static ControlPlay Play { get { return Camera.main != null ? Camera.main.GetComponent<ControlPlay>() : null; } }

	static GameServer.Room Table { get { lock (World.Server.Lock) return World.Session != null ? World.Session.Room : null; } }

	static int ServerSeat { get { lock (World.Server.Lock) return Array.IndexOf(Table.Seats, World.Account); } }

	static string SeatSprite(int seat) { return GameObject.Find("console_start/root/seat/" + seat).GetComponent<SpriteRenderer>().sprite.name; }

	// Frames at the game's 30 a second, without waiting out each frame's real time.
	static void Until(Func<bool> done, float seconds = 20f)
	{
		var clock = Stopwatch.StartNew();
		while (!done())
		{
			if (clock.Elapsed.TotalSeconds > seconds)
				throw new TimeoutException("Screen:\n" + Host.Show());
			Host.Frame(1f / 30f);
			Thread.Sleep(3);
		}
	}

	// A tapped button shows its lock until the game resets it.
	static bool Enabled(string button)
	{
		return GameObject.Find(button + "/lock") == null;
	}

	// The hand is on screen and takes taps.
	static bool Ready()
	{
		return Play != null && Play.hand_card.Count > 0 && Play.hand_card.Values.All(c => c.state != CardObjectBehaviour.HandType.NONE);
	}

	static bool MyTurn()
	{
		return World.Scene == "Play" && Ready() && Play.isYouPlay() && Table != null && Table.Turn == ServerSeat && Table.Gives == null;
	}

	// The lobby's play button (quick join) to the Play scene; a challenge of the stand-in's players
	// (a room with free seats) is taken.
	static void Enter()
	{
		World.ToLobby();
		Host.Tap("lobby/room_data/button/play_button/play_button");
		Until(() => World.Scene == "Play" && Game.Instance.GetRoom() != null && Table != null);
		if (Table.Seats.Contains(null))
		{
			Until(() => Game.Instance.GetUIMessageBox().GetVisible());
			Host.Tap("msg_box/button1");
		}
	}

	// A new room made on an empty slot (one added to the lobby) to the Play scene, the challenge asked.
	static void Create()
	{
		World.ToLobby(setup: () => { lock (World.Server.Lock) World.Server.Rooms.Add(null); });
		int slot;
		lock (World.Server.Lock)
			slot = World.Server.Rooms.LastIndexOf(null);
		for (int page = 0; page < slot / 6; page++)
			Host.Tap("lobby/room_data/button/next");
		Host.Tap("lobby/room_data/scroll_view/" + (slot % 6 + 1) + "/room");
		Host.Tap("create_room/0/create");
		Until(() => World.Scene == "Play" && Game.Instance.GetUIMessageBox().GetVisible());
	}

	internal static void Dealt()
	{
		Enter();
		Until(MyTurn);
	}

	// A card tapped on screen: among cards of one rank, "name#n" is the n-th.
	static void Tap(CardObjectBehaviour card)
	{
		Transform hand = card.transform.parent;
		int n = 1 + Enumerable.Range(0, hand.childCount).Select(hand.GetChild).TakeWhile(t => t != card.transform).Count(t => t.name == card.name);
		Host.Tap(hand.name + "/" + card.name + "#" + n);
	}

	// The lowest card that beats the table's single (any card leads an empty table), or null.
	static CardObjectBehaviour Beating()
	{
		int top = Play.GetCardRequire().DefaultIfEmpty(0).Max();
		return Play.hand_card.Where(kv => kv.Key > top).OrderBy(kv => kv.Key).Select(kv => kv.Value).FirstOrDefault();
	}

	// One turn as a plain player: on an exchange give the lowest cards, else play the lowest card
	// that beats the table or pass.
	static void Turn()
	{
		if (Play.exchangeCard && (Play.askForCard == 0 || Play.askForCard == 1))
		{
			foreach (int id in Play.hand_card.Keys.OrderBy(id => id).Take(2 - Play.askForCard).ToList())
				Tap(Play.hand_card[id]);
			Host.Tap("exchange/bchange");
			return;
		}
		CardObjectBehaviour card = Play.GetCardRequire().Count == 1 ? Beating() : null;
		if (Play.GetCardRequire().Count == 0)
			card = Play.hand_card.OrderBy(kv => kv.Key).First().Value;
		if (card == null)
		{
			Host.Tap("console/bpass");
			return;
		}
		Tap(card);
		Host.Tap("console/bplay");
	}

	// Turns until the condition, e.g. the end of round 1 or the result.
	internal static void PlayUntil(Func<bool> done)
	{
		Until(() =>
		{
			if (done())
				return true;
			if (Ready() && (MyTurn() || Play.exchangeCard && Play.askForCard >= 0 && Table.Gives != null && Table.Gives[ServerSeat] == null))
			{
				Turn();
				World.Frames(1);
			}
			return false;
		}, 60f);
	}

	readonly float _StartDelay = World.Server.StartDelay, _NextRoundDelay = World.Server.NextRoundDelay;

	// The table's waits made short (its frames here run faster than real time); the room left after.
	public PlayTests()
	{
		World.Server.StartDelay = 2f;
		World.Server.NextRoundDelay = 1f;
	}

	public void Dispose()
	{
		lock (World.Server.Lock)
		{
			if (World.Session != null)
				World.Server.LeaveRoom(World.Session);
			World.Server.StartDelay = _StartDelay;
			World.Server.NextRoundDelay = _NextRoundDelay;
		}
	}

	[Fact]
	public void EnteringARoomSeatsEveryoneWithReadyMarksOnlineAndTheOwnerQueuedUntilPlayLoads()
	{
		World.ToLobby();
		Host.Tap("lobby/room_data/button/play_button/play_button");
		Until(() => World.Scene == "Intermission");	// the seats come meanwhile and wait in Pending
		Room room = null;
		Until(() => World.Scene == "Play" && (room = Game.Instance.GetRoom()) != null && room.GetUserOwner() != null && room.GetUserOwner().Ready);
		GameServer.Account[] seats;
		lock (World.Server.Lock)
			seats = (GameServer.Account[])Table.Seats.Clone();
		Assert.Equal(ServerSeat, room.MySeat);
		Assert.Equal(seats.Select(a => a == null ? 0 : a.UserId), Enumerable.Range(0, 4).Select(i => room.GetSeatUser(i) == null ? 0 : room.GetSeatUser(i).Data.user_id));
		Assert.Equal(seats.First(a => a != null).UserId, room.OwnerUserID);
		for (int i = 0; i < 4; i++)
			if (seats[i] != null && seats[i].Bot)
			{
				Assert.True(room.GetSeatUser(i).Ready && room.GetSeatUser(i).Online);
				Assert.Equal(room.GetSeatUser(i) == room.GetUserOwner() ? "seat_sit_owner" : "seat_sit", SeatSprite(i));
				Assert.NotNull(GameObject.Find("play/" + ControlPlay.FindChair(i) + "/player"));
			}
		Assert.NotNull(GameObject.Find("console_start/root/bout"));
	}

	[Fact]
	public void TheDealShowsTheHandAsCardsAndTheTurnGivesTheTimerAndThePlayConsole()
	{
		Dealt();
		lock (World.Server.Lock)
			Assert.Equal(Table.Hands[ServerSeat].OrderBy(c => c), Play.hand_card.Keys.OrderBy(c => c));
		Assert.Equal(Play.hand_card.Count, GameObject.Find("hand_card").transform.childCount);
		Assert.Equal(ControlPlay.GameStateType.PLAYING, Play.gameState);
		Assert.Equal("1/2", GameObject.Find("bonus_menu/root/round").GetComponent<TMPro.TextMeshPro>().text);
		Assert.Equal("15", GameObject.Find("play/0/time/root/bar_acc/text").GetComponent<TMPro.TextMeshPro>().text);
		Assert.Null(GameObject.Find("play/1/time/root"));
		Assert.NotNull(GameObject.Find("console/bg"));
		Assert.NotNull(GameObject.Find("console/bplay"));
		Assert.Null(GameObject.Find("console_start/root/bout"));
	}

	[Fact]
	public void TappedCardsThatBeatTheTableEnablePlayWhichMovesThemToTheTable()
	{
		Dealt();
		var table = Play.GetCardRequire();
		// On a single, a tap takes a triple of that rank whole (three beat one): the lowest beating card of a smaller group.
		int id = table.Count == 0 ? Play.hand_card.Keys.Min()
			: Play.hand_card.Keys.Where(c => c > table.Max() && Play.hand_card.Keys.Count(k => (k - 1) / 4 == (c - 1) / 4) < 3).Min();
		CardObjectBehaviour card = Play.hand_card[id];
		var pair = Play.hand_card.Keys.GroupBy(c => (c - 1) / 4).FirstOrDefault(g => g.Count() >= 2 && g.Min() > table.DefaultIfEmpty(0).Max());
		if (table.Count == 1 && pair != null)
		{
			// A pair on a single: both tapped, Play stays off; the second untapped again.
			CardObjectBehaviour a = Play.hand_card[pair.ElementAt(0)], b = Play.hand_card[pair.ElementAt(1)];
			Tap(a);	// a triple is taken whole: three beat one
			if (Play.card_select.Count == 1)
				Tap(b);
			else
				Tap(Play.card_select.Last());
			Assert.Equal(2, Play.card_select.Count);
			Assert.False(Enabled("console/bplay"));
			foreach (CardObjectBehaviour c in Play.card_select.ToList())
				Tap(c);
		}
		Assert.False(Enabled("console/bplay"));
		Tap(card);
		Assert.Equal(new[] { id }, Play.card_select.Select(c => c.card_id));
		Assert.True(Enabled("console/bplay"));
		Host.Tap("console/bplay");
		Until(() => !Play.hand_card.ContainsKey(id));
		Transform onTable = GameObject.Find("BGS/table").transform;
		Assert.Contains(id, Enumerable.Range(0, onTable.childCount).Select(i => onTable.GetChild(i).GetComponent<CardObjectBehaviour>()).Where(c => c != null).Select(c => c.card_id));
		lock (World.Server.Lock)
			Assert.DoesNotContain(id, Table.Hands[ServerSeat]);
	}

	[Fact]
	public void PassIsRefusedOnAnEmptyTableElseTheChairShowsItsPassMark()
	{
		Dealt();
		if (Play.GetCardRequire().Count == 0)
		{
			Assert.Null(GameObject.Find("console/bpass"));	// a lead has no pass
			Host.Call("camera", "UIPlay.OnPass");
			World.Frames(10);
			Assert.True(Play.isYouPlay());
			lock (World.Server.Lock)
				Assert.False(Table.Passed[ServerSeat]);
			return;
		}
		ControlActive chair = GameObject.Find("play/0").GetComponent<ControlActive>();
		Assert.Equal(Color.white, chair.ui_color);
		Host.Tap("console/bpass");
		Until(() => !chair.ui_color.Equals(Color.white));	// SC_GAME_PASS: out of this trick (until the table is collected)
		Assert.Equal(new Color(0.5f, 0.5f, 0.5f), chair.ui_color);
		Assert.True(GameObject.Find("play/0/pass").GetComponent<Renderer>().enabled);
	}

	[Fact]
	public void AStandInPlayerBeatsASingleLedByThePlayerWithItsLowestCardThatDoes()
	{
		Dealt();
		// The player's lead on the server (the client may still show its last lead: the stand-ins answer at once).
		PlayUntil(() => MyTurn() && Play.GetCardRequire().Count == 0 && Table.Rows.Count == 0);
		World.Frames(60);	// the client takes in the plays meanwhile, and its hand regroups (a tap during that is undone)
		int led = Play.hand_card.Keys.Min(), next;
		int[] hand;
		lock (World.Server.Lock)
		{
			next = Enumerable.Range(1, 3).Select(i => (ServerSeat + i) % 4).First(i => Table.Hands[i].Count > 0);
			hand = Table.Hands[next].ToArray();
		}
		Tap(Play.hand_card[led]);
		Host.Tap("console/bplay");
		Until(() => { lock (World.Server.Lock) return !Table.Hands[ServerSeat].Contains(led); });
		int beat = hand.Where(c => c > led).DefaultIfEmpty(0).Min();	// none: it passes
		lock (World.Server.Lock)
			Assert.Equal(hand.Where(c => c != beat), Table.Hands[next]);
	}

	static string Text(string path)
	{
		return GameObject.Find(path).GetComponent<TMPro.TextMeshPro>().text;
	}

	[Fact]
	public void TheGameEndsInRanksAndTheResultWithEachChipChangeAndItsCloseLeavesTheRoomWithTheFreeCookieOffersForLowChips()
	{
		Dealt();
		lock (World.Server.Lock)
		{
			World.Account.Chip = 0;	// the game ends below four lowest stakes unless the player wins 600
			World.Account.ChipHelpDate = DateTime.Today;
		}
		PlayUntil(() => Play.exchangeCard);	// round 2 opens with the exchange
		PlayUntil(() => GameObject.Find("ui_result") != null);
		GameServer.Account[] seats;
		lock (World.Server.Lock)
			seats = (GameServer.Account[])Table.Seats.Clone();
		int chip = World.Account.Chip;
		foreach (Room.Result r in Play.gameResult)
		{
			int weight = r._Weight.Sum();
			Assert.Equal(new[] { 2, 1, -1, -2 }[new[] { "king", "queen", "vslave", "slave" }.ToList().IndexOf(r._Rank[0])], r._Weight[0]);
			Assert.Equal(weight * World.Server.Costs[0], r._Chip);
			Assert.Equal(seats[r._Seat].Username, r._UserName);
			int row = Play.gameResult.IndexOf(r);
			Assert.Equal(Helper.Number(weight), Text("ui_result/root/seat/" + row + "/sw"));
		}
		Assert.Equal(new[] { "king", "queen", "slave", "vslave" }, Play.gameResult.Select(r => r._Rank[1]).OrderBy(r => r));
		Assert.Equal(chip, Game.Instance.GetUser().Data.chip);
		Until(() => Text("info/left/chips/chips_bar/text") == Helper.Number(chip));
		bool low = chip < 4 * World.Server.Costs[0];
		Until(() => Game.GetFreeCookie().end_game == (low ? 1 : 0));	// SC_FREE_COOKIE, kept for the Lobby
		Host.Tap("ui_result/root/close");	// CS_END_GAME 0: out of the room
		Until(() => World.Scene == "Lobby");
		lock (World.Server.Lock)
			Assert.Null(World.Session.Room);
		if (low)
		{
			Until(() => Game.Instance.GetUIMessageBox().GetVisible());
			Assert.Equal("เงินไม่พอ ต้องการเติมเงิน?", Text("msg_box/text"));
		}
	}

	[Fact]
	public void APlayerWhoLeavesBeforeTheResultBoardIsBuiltStillGetsARowWithTheScores()
	{
		Dealt();
		PlayUntil(() => Play.gameResult != null);	// SC_GAME_RESULT: the board is built 2.5 s later
		Room.Result gone = Play.gameResult.First(r => r._Seat != Game.Instance.GetRoom().MySeat);
		GameNetwork.GetInstance().GetRemote().DoSeatStand(gone._Seat + 1);	// SC_SEAT_STAND meanwhile
		Until(() => GameObject.Find("ui_result") != null);
		World.Frames(5);
		foreach (Room.Result r in Play.gameResult)
			Assert.Equal(Helper.Number(r._Weight.Sum()), Text("ui_result/root/seat/" + Play.gameResult.IndexOf(r) + "/sw"));
		Assert.Equal(gone._UserName, gone._User.Data.username);
	}

	[Fact]
	public void AfterTheResultContinueDealsANewGameAndOutLeavesForTheLobby()
	{
		Dealt();
		PlayUntil(() => GameObject.Find("ui_result") != null);
		Until(() => GameObject.Find("camera/_ObjectContinueButton") != null);
		Host.Call("camera", "UIPlay.DoButtonContinue");
		Until(() => World.Scene == "Intermission");	// SC_ROOM_CONTINUE: Play again
		Until(() => World.Scene == "Play" && Camera.main.GetComponent<UIPlay>().controlPlay != null);	// started
		Assert.NotNull(GameObject.Find("console_start/root/bout"));
		Assert.Equal(ControlPlay.GameStateType.WAITING, Play.gameState);
		Host.Tap("console_start/root/bout");
		Until(() => World.Scene == "Lobby");
		lock (World.Server.Lock)
			Assert.True(World.Session.Room == null && World.Server.Rooms.All(r => r == null || r.Seats == null || !r.Seats.Contains(World.Account)));
	}

	[Fact]
	public void InTheSecondRoundTheKingGivesTwoCardsAndTheSlaveItsBestTwo()
	{
		Dealt();
		PlayUntil(() => { lock (World.Server.Lock) return Table.Round == -1; });
		lock (World.Server.Lock)	// the player made round 1's king, whatever its cards did
		{
			int king = Array.FindIndex(Table.Ranks, r => r[0] == "king");
			var mine = Table.Ranks[ServerSeat];
			Table.Ranks[ServerSeat] = Table.Ranks[king];
			Table.Ranks[king] = mine;
		}
		Until(() => Play.exchangeCard && Play.askForCard >= 0);
		Assert.Equal(0, Play.askForCard);
		Until(() => Ready() && GameObject.Find("exchange/change_card/sw") != null);
		Assert.EndsWith("กรุณาแลกไพ่ 2 ใบ", Text("exchange/change_card/sw"));
		var give = Play.hand_card.Keys.OrderBy(id => id).Take(2).ToList();
		int[] slaveHand;
		lock (World.Server.Lock)
			slaveHand = Table.Hands[Array.FindIndex(Table.Ranks, r => r[0] == "slave")].ToArray();
		foreach (int id in give)
			Tap(Play.hand_card[id]);
		Host.Tap("exchange/bchange");
		Until(() => !Play.exchangeCard && Ready());
		var hand = Play.hand_card.Keys.ToList();
		Assert.DoesNotContain(give[0], hand);
		Assert.DoesNotContain(give[1], hand);
		Assert.Contains(slaveHand.Max(), hand);
		lock (World.Server.Lock)
			Assert.Equal(Table.Hands[ServerSeat].OrderBy(c => c), hand.OrderBy(c => c));
	}

	[Fact]
	public void ALoginWhileTheRoundRunsRebuildsTheTable()
	{
		Dealt();
		Turn();
		Until(MyTurn);
		string user = World.UserId;
		int[] hand;
		World.Fresh();
		Environment.SetEnvironmentVariable("GAME_USER_ID", user);
		Host.Start("Loading");
		Until(() => World.Scene == "Login" && Facebook.Unity.FB.IsInitialized && GameObject.Find("login/root/bg_ui/play") != null);
		World.Frames(2);
		Host.Tap("login/root/bg_ui/play");
		Until(() => GameObject.Find("popup_login/root/guest") != null);
		Host.Tap("popup_login/root/guest");
		Until(() => World.Scene == "Play" && Ready() && Play.isYouPlay());
		lock (World.Server.Lock)
		{
			hand = Table.Hands[ServerSeat].ToArray();
			Assert.Equal(Table.Rows.Count > 0 ? Table.Rows.Last() : new System.Collections.Generic.List<int>(), Play.GetCardRequire());
		}
		Assert.Equal(hand.OrderBy(c => c), Play.hand_card.Keys.OrderBy(c => c));
		Assert.Equal(ControlPlay.GameStateType.PLAYING, Play.gameState);
		Assert.Equal(ServerSeat, Game.Instance.GetRoom().MySeat);
		Assert.NotNull(GameObject.Find("memo/2"));
	}

	[Fact]
	public void ARemoteChairShowsItsPlayerTheChallengeBringsPlayersAndTheMemoShowsThe2sAndAcesPlayed()
	{
		Create();
		Assert.Equal("มีทหารไพ่มาท้าสู้..?!", Text("msg_box/text"));
		Assert.Equal(1, Game.Instance.GetRoom().GetPlayerCount());
		Host.Tap("msg_box/button1");
		Until(() => Game.Instance.GetRoom().GetPlayerCount() == 4 && MyTurn());
		GameServer.Account other;
		lock (World.Server.Lock)
			other = Table.Seats[ControlPlay.FindSeat(1)];
		Host.Tap("play/1");
		Until(() => UIUserInfo.Instance() != null && Text("ui_user_info/root/name") == Helper.GetNameFitWidth(other.DisplayName));	// SC_USERINFO
		Assert.Equal(other.Level.ToString(), Text("ui_user_info/root/level"));
		Assert.Equal(other.PlayAll.ToString(), Text("ui_user_info/root/play_all"));

		Assert.NotNull(GameObject.Find("memo/2"));	// shown at the deal, no marks yet
		Assert.NotNull(GameObject.Find("memo/a"));
		Assert.Null(GameObject.Find("memo/2/0"));
		if (Play.GetCardRequire().Count == 0)
			Turn();
		else
		{
			Tap(Play.hand_card.OrderBy(kv => kv.Key).Last().Value);	// the highest card beats a single
			Host.Tap("console/bplay");
		}
		Until(() => !Play.isYouPlay());
		// The stand-ins answer at once; the client takes one message a frame, so its memo catches up.
		Until(() => {
			lock (World.Server.Lock)
				return Enumerable.Range(45, 8).All(c => Table.Hands.All(h => !h.Contains(c)) == (GameObject.Find(c >= 49 ? "memo/2/" + (c - 49) : "memo/a/" + (c - 45)) != null));
		});
	}

	[Fact]
	public void WhileTheRoomWaitsASeatTapMovesThePlayerWhoStaysOwnerAndTheOwnersTapKicksATakenSeatIsRefused()
	{
		World.Server.StartDelay = 60f;	// no deal while the seats change
		Create();
		Host.Tap("msg_box/button1");	// the challenge: the stand-in's players sit in seats 1..3
		Room room = Game.Instance.GetRoom();
		Until(() => room.GetPlayerCount() == 4);
		Assert.Equal(0, room.MySeat);
		Host.Tap("console_start/root/seat/2");	// the owner's tap on a player: kick?
		Until(() => Game.Instance.GetUIMessageBox().GetVisible());
		Assert.StartsWith("คุณต้องการเตะ", Text("msg_box/text"));
		Host.Tap("msg_box/button1");
		Until(() => room.GetSeatUser(2) == null && !Game.Instance.GetUIMessageBox().GetVisible());
		lock (World.Server.Lock)
			Assert.True(Table.Seats[2] == null && Table.Players == 3);
		GameNetwork.GetInstance().GetRemote().GetPacket().SendSeatMove(1);
		Until(() => Game.Instance.GetUIMessageBox().GetVisible());
		Assert.Equal("ที่นั่งนี้มีผู้เล่นแล้วค่ะ", Text("msg_box/text"));
		Host.Tap("msg_box/button1");
		Host.Tap("console_start/root/seat/2");	// an empty seat: the player moves there
		Until(() => room.MySeat == 2 && room.GetSeatUser(0) == null);
		lock (World.Server.Lock)
			Assert.Equal(2, ServerSeat);
		// Past the stand-in on seat 1 the mover stays the owner: one owner mark, and the kick still works.
		World.Frames(5);
		Assert.Equal(new[] { "seat_sit", "seat_sit_owner" }, new[] { SeatSprite(1), SeatSprite(2) });
		Host.Tap("console_start/root/seat/1");
		Until(() => Game.Instance.GetUIMessageBox().GetVisible());
		Host.Tap("msg_box/button1");
		Until(() => room.GetSeatUser(1) == null);
	}
}
