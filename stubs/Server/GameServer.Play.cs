// Stand-in for the game server: a room's card table (its own players in the other seats, deal, turns, exchange, ranks, result, continue, leave, resume).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

public partial class GameServer
{
	public partial class Account
	{
		// Rounds finished as king, queen, people, vice slave and slave.
		public int[] RankCounts = new int[5];
	}

	public partial class Room
	{
		// Round of the running game (1..Rounds), -1 between its rounds, 0 while no game runs.
		public int Round;
		public List<int>[] Hands = new List<int>[4];
		// The plays on the table since the last collect, oldest first, and who made the last one.
		public List<List<int>> Rows = new List<List<int>>();
		public int Turn = -1, Last = -1;
		public bool[] Passed = new bool[4], Ready = new bool[4];
		// Each seat's rank per round of the game.
		public List<string>[] Ranks = new List<string>[4];
		// During an exchange: the cards each seat gives (null until chosen) and how many it must give.
		public List<int>[] Gives;
		public int[] GiveCount = new int[4];
		// After a result: 0 undecided, 1 out of the room, 2 plays on.
		public int[] Continue = new int[4];
		// Bumped when the table empties, so pending timers of an old game do nothing.
		public int Epoch;
		public bool Starting;
		// The owner (see OwnerOf).
		public Account Master;
	}

	public const int Rounds = 2, TurnTime = 15, ExchangeTime = 15, ContinueTime = 10000, GameExp = 50;
	// Seconds from seating (or continuing) to the deal, in which the player may still leave (the
	// client's scene load takes two), and from a round's last rank to the next deal.
	public float StartDelay = 5f, NextRoundDelay = 3f;
	static readonly string[] RankNames = { "king", "queen", "people", "vslave", "slave" };
	static readonly int[] RankWeights = { 2, 1, 0, -1, -2 };
	readonly Random _Random = new Random();
	readonly List<Timer> _Timers = new List<Timer>();

	void RegisterPlay()
	{
		On(48, (s, pr) =>	// CS_SEAT_READY {ready}
		{
			int seat = SeatOf(s);
			if (seat < 0)
				return;
			s.Room.Ready[seat] = pr.ReadUInt8() == 1;
			ToTable(s.Room, 50, w => { w.WriteUInt8(seat + 1); w.WriteUInt8(s.Room.Ready[seat] ? 1 : 0); });	// SC_SEAT_READY
		});
		On(52, (s, pr) => LeaveRoom(s));	// CS_SEAT_LEAVE
		On(51, (s, pr) =>	// CS_SEAT_KICK {seat+1}: the owner stands a player up and out of the room
		{
			int seat = SeatOf(s), kick = pr.ReadUInt8() - 1;
			Room room = s.Room;
			if (seat < 0 || kick < 0 || kick > 3 || kick == seat || room.Seats[kick] == null || room.Round != 0)
				return;
			if (OwnerOf(room) != s.Account)
			{
				Dialog(s, "เฉพาะเจ้าของห้องเท่านั้นที่เตะผู้เล่นได้ค่ะ");
				return;
			}
			Session kicked = Humans(room).Find(x => x.Account == room.Seats[kick]);
			if (kicked != null)
				LeaveRoom(kicked);
			else
				Stand(room, kick);
		});
		On(53, (s, pr) =>	// CS_SEAT_MOVE {seat+1}: to an empty seat while the room waits
		{
			int seat = SeatOf(s), to = pr.ReadUInt8() - 1;
			Room room = s.Room;
			if (seat < 0 || to < 0 || to > 3 || to == seat || room.Round != 0)
				return;
			if (room.Seats[to] != null)
			{
				Dialog(s, "ที่นั่งนี้มีผู้เล่นแล้วค่ะ");
				return;
			}
			room.Seats[to] = s.Account;
			room.Seats[seat] = null;
			room.Ready[to] = room.Ready[seat];
			room.Ready[seat] = false;
			ToTable(room, 49, w => w.WriteUInt8(seat + 1));	// SC_SEAT_STAND
			ToTable(room, 48, w => { w.WriteUInt8(to + 1); WriteSeatPlain(w, room, to); });	// SC_SEAT_SIT
			ToTable(room, 38, w => w.WriteUInt32(OwnerOf(room).UserId));	// SC_ROOM_UPDATE_OWNER
		});
		On(54, (s, pr) =>	// CS_REQUEST_USERINFO {seat+1}
		{
			int seat = pr.ReadUInt8() - 1;
			Account a = s.Room != null && seat >= 0 && seat < 4 ? s.Room.Seats[seat] : null;
			if (a != null)
				Send(s, 51, w => WriteUserInfo(w, a));	// SC_USERINFO
		});
		On(99, (s, pr) =>	// CS_BOT_ALLOW {1}: the challenge taken, the stand-in's players fill the free seats
		{
			Room room = s.Room;
			if (pr.ReadUInt8() != 1 || room == null || room.Round != 0)
				return;
			for (int i = 0; i < 4; i++)
				if (room.Seats[i] == null)
				{
					int id = _NextBotId++;
					Account bot = room.Seats[i] = new Account { UserId = id, Username = "bot:" + id, FirstName = "บอท" + id % 1000, Bot = true };
					room.Players++;
					ToTable(room, 52, w => { w.WriteUInt8(i + 1); WriteSeat(w, bot); });	// SC_SEAT_SIT_EX
					ToTable(room, 50, w => { w.WriteUInt8(i + 1); w.WriteUInt8(1); });	// SC_SEAT_READY
				}
			SendRoomUpdate(room);
			StartSoon(room);
		});
		On(64, (s, pr) =>	// CS_PLAY {n, cards}; no cards is a pass
		{
			List<int> cards = ReadCards(pr);
			int seat = SeatOf(s);
			if (seat < 0 || seat != s.Room.Turn || s.Room.Gives != null)
				return;
			if (cards.Count > 0 ? !Move(s.Room, seat, cards) : !Pass(s.Room, seat))
			{
				SendTurn(s, s.Room);	// refused: the turn again, so the client's buttons come back
				return;
			}
			Advance(s.Room);
		});
		On(65, (s, pr) =>	// CS_EXCHANGE {n, cards}: what the king (2) or queen (1) gives back
		{
			List<int> cards = ReadCards(pr);
			int seat = SeatOf(s);
			Room room = s.Room;
			if (seat < 0 || room.Gives == null || room.Gives[seat] != null || room.GiveCount[seat] == 0)
				return;
			if (cards.Count != room.GiveCount[seat] || cards.Distinct().Count() != cards.Count || !cards.All(room.Hands[seat].Contains))
			{
				Send(s, 78, w => { w.WriteUInt8(1); w.WriteUInt16(ExchangeTime * 100); });	// SC_GAME_WAITING_EXCHANGE: again
				return;
			}
			room.Gives[seat] = cards;
			Exchange(room);
		});
		On(66, (s, pr) =>	// CS_END_GAME {1 continue, 0 close}
		{
			int cmd = pr.ReadUInt8();
			int seat = SeatOf(s);
			Room room = s.Room;
			if (seat < 0 || room.Round != 0 || room.Continue[seat] != 0)
				return;
			room.Continue[seat] = cmd == 1 ? 2 : 1;
			ToTable(room, 85, w => { w.WriteUInt8(seat + 1); w.WriteUInt8(room.Continue[seat]); });	// SC_GAME_CONTINUE_STATUS
			if (cmd != 1)
				LeaveRoom(s);
			else if (Humans(room).All(x => room.Continue[SeatOf(x)] == 2))
				foreach (Session x in Humans(room))
				{
					Send(x, 43, w =>	// SC_ROOM_CONTINUE {my seat, seats}: the Play scene again
					{
						w.WriteUInt8(SeatOf(x) + 1);
						foreach (Account a in room.Seats)
							WriteSeat(w, a);
					});
					SendSeats(x, room, 52);
				}
			if (room.Continue.Where((c, i) => room.Seats[i] != null).All(c => c == 2))
				StartSoon(room);
		});
		// A player gone while a game runs keeps the seat (a login resumes it); else the seat is let go.
		SessionClosed += s =>
		{
			int seat = SeatOf(s);
			if (seat >= 0 && s.Room.Round != 0)
				ToTable(s.Room, 37, w => { w.WriteUInt8(seat + 1); w.WriteUInt8(0); });	// SC_ROOM_STATUS: offline
			else if (seat >= 0)
				Stand(s.Room, seat);
		};
	}

	/// <summary>
	/// The room entry's second half, after SC_ROOM_ENTER_EX: the others see the newcomer sit, the
	/// newcomer sees everyone sit (its own seat places the chairs) with their ready marks, who is
	/// online and the owner; then the game starts, or with free seats the stand-in's players first
	/// challenge the newcomer (SC_DIALOG_CODE 2).
	/// </summary>
	public void SeatUser(Session s, Room room)
	{
		int seat = SeatOf(s);
		room.Ready[seat] = false;
		foreach (Session x in Humans(room))
			if (x != s)
				Send(x, 52, w => { w.WriteUInt8(seat + 1); WriteSeat(w, s.Account); });	// SC_SEAT_SIT_EX
		SendSeats(s, room, 52);
		if (room.Seats.Contains(null))
			Send(s, 1, w => w.WriteUInt8(2));	// SC_DIALOG_CODE: bot challenge
		else
			StartSoon(room);
	}

	// Each seated player as SC_SEAT_SIT_EX (52) or SC_SEAT_SIT (48) with its ready mark and whether
	// it is online, then the owner (the first seated).
	void SendSeats(Session s, Room room, int sit)
	{
		for (int i = 0; i < 4; i++)
		{
			Account a = room.Seats[i];
			if (a == null)
				continue;
			bool online = a.Bot || Humans(room).Any(x => x.Account == a);
			Send(s, sit, w => { w.WriteUInt8(i + 1); if (sit == 52) WriteSeat(w, a); else WriteSeatPlain(w, room, i); });
			Send(s, 50, w => { w.WriteUInt8(i + 1); w.WriteUInt8(a.Bot || room.Ready[i] ? 1 : 0); });	// SC_SEAT_READY
			Send(s, 37, w => { w.WriteUInt8(i + 1); w.WriteUInt8(online ? 1 : 0); });	// SC_ROOM_STATUS
		}
		Send(s, 38, w => w.WriteUInt32(OwnerOf(room).UserId));	// SC_ROOM_UPDATE_OWNER
	}

	// SEAT record (SEATEX less the voice) of that seat.
	static void WriteSeatPlain(PacketWriter w, Room room, int seat)
	{
		Account a = room.Seats[seat];
		WriteSeat(w, a, a != null && (a.Bot || room.Ready[seat]), false);
	}

	/// <summary>
	/// A login while the account still sits at a table: SC_ROOM_ENTER with the table, and while a
	/// round runs SC_GAME_RESUME and whose turn it is. False when the account sits nowhere.
	/// </summary>
	public bool ResumeSeat(Session s)
	{
		Room room = Rooms.Find(r => r != null && r.Seats != null && r.Seats.Contains(s.Account));
		if (room == null)
			return false;
		foreach (Session x in Sessions)
			if (x.Account == s.Account)
				x.Room = null;
		s.Room = room;
		int seat = SeatOf(s);
		Send(s, 36, w =>	// SC_ROOM_ENTER: as SC_ROOM_ENTER_EX with SEAT records and no name
		{
			w.WriteUInt32(room.Id);
			w.WriteUInt16(Rooms.IndexOf(room) + 1);
			w.WriteUInt32(OwnerOf(room).UserId);
			w.WriteUInt16(Rounds);
			w.WriteUInt32(room.Cost);
			w.WriteUInt32(0);
			w.WriteUInt32(0);
			w.WriteUInt8(seat + 1);
			for (int i = 0; i < 4; i++)
				WriteSeatPlain(w, room, i);
		});
		SendSeats(s, room, 48);
		foreach (Session x in Humans(room))
			if (x != s)
				Send(x, 37, w => { w.WriteUInt8(seat + 1); w.WriteUInt8(1); });	// SC_ROOM_STATUS: online again
		if (room.Round == 0)
		{
			room.Continue[seat] = 2;
			StartSoon(room);
		}
		if (room.Round <= 0)
			return true;
		Send(s, 64, w =>	// SC_GAME_RESUME
		{
			for (int i = 0; i < 4; i++)
				w.WriteUInt8(room.Seats[i] != null ? 1 : 0);
			w.WriteUInt8(room.Last + 1);
			w.WriteUInt8(4);
			for (int i = 0; i < 4; i++)
			{
				w.WriteUInt8(i + 1);
				w.WriteUInt8(room.Ranks[i].Count);
				foreach (string rank in room.Ranks[i])
					w.WriteString(rank);
			}
			w.WriteUInt8(room.Round);
			WriteCards(w, room.Hands[seat]);
			WriteSeatCards(w, room);
			w.WriteUInt8(room.Rows.Count);
			foreach (List<int> row in room.Rows)
				WriteCards(w, row);
			w.WriteUInt8(room.Passed.Count(p => p));
			for (int i = 0; i < 4; i++)
				if (room.Passed[i])
					w.WriteUInt8(i + 1);
		});
		SendMemo(s, room);
		if (room.Gives == null)
			SendTurn(s, room);
		else if (room.Gives[seat] == null)
			AskForCards(s, room);
		return true;
	}

	/// <summary>
	/// Stands the session up: the others see the seat empty, the session goes back to the lobby,
	/// and the game stops (a table left without people also drops its start).
	/// </summary>
	public void LeaveRoom(Session s)
	{
		int seat = SeatOf(s);
		if (seat < 0)
			return;
		Room room = s.Room;
		s.Room = null;
		Stand(room, seat);
		SendRoomList(s);
		Send(s, 17, w => w.WriteUInt8(0));	// SC_USER_ENTER_LOBBY
	}

	void Stand(Room room, int seat)
	{
		bool owner = room.Seats[seat] == OwnerOf(room);
		room.Seats[seat] = null;
		room.Players--;
		ToTable(room, 49, w => w.WriteUInt8(seat + 1));	// SC_SEAT_STAND
		if (owner && room.Players > 0)
			ToTable(room, 38, w => w.WriteUInt32(OwnerOf(room).UserId));	// SC_ROOM_UPDATE_OWNER
		if (room.Round != 0 || !room.Seats.Any(a => a != null && !a.Bot))
		{
			room.Epoch++;
			room.Round = 0;
			room.Gives = null;
			room.Starting = false;
			room.Status = 0;
		}
		if (room.Players == 0)
			RemoveRoom(room);	// (GameServer.Lobby)
		SendRoomUpdate(room);
	}

	void StartSoon(Room room)
	{
		if (room.Round != 0 || room.Starting)
			return;
		room.Starting = true;
		After(room, StartDelay, () =>
		{
			room.Starting = false;
			if (room.Round != 0 || room.Seats.Contains(null) || !Humans(room).Any())
				return;
			for (int i = 0; i < 4; i++)
			{
				room.Ranks[i] = new List<string>();
				room.Continue[i] = 0;
			}
			room.Status = 1;
			SendRoomUpdate(room);
			Deal(room, 1);
		});
	}

	// A shuffled deck, 13 cards each; round 1 opens with the holder of card 1 (the lowest), a later
	// round with the exchange between king and slave, queen and vice slave.
	void Deal(Room room, int round)
	{
		room.Round = round;
		List<int> deck = Enumerable.Range(1, 52).OrderBy(c => _Random.Next()).ToList();
		for (int i = 0; i < 4; i++)
		{
			room.Hands[i] = deck.GetRange(i * 13, 13);
			room.Hands[i].Sort();
			room.Passed[i] = false;
		}
		room.Rows.Clear();
		room.Last = -1;
		foreach (Session x in Humans(room))
		{
			List<int> hand = room.Hands[SeatOf(x)];
			Send(x, 65, w => { w.WriteUInt8(round); w.WriteUInt8(0); w.WriteUInt8(0); });	// SC_GAME_ROUND
			Send(x, 83, w => { w.WriteUInt8(round); WriteCards(w, hand); WriteSeatCards(w, room); });	// SC_GAME_START_ROUND
			SendMemo(x, room);
		}
		if (round == 1)
		{
			room.Turn = Array.FindIndex(room.Hands, h => h.Contains(1));
			ToTable(room, 66, w => { w.WriteUInt8(room.Turn + 1); w.WriteUInt32(TurnTime); });	// SC_GAME_TURN
			Advance(room);
			return;
		}
		room.Gives = new List<int>[4];
		for (int i = 0; i < 4; i++)
		{
			int rank = Array.IndexOf(RankNames, room.Ranks[i][round - 2]);
			int count = rank == 0 || rank == 4 ? 2 : rank == 1 || rank == 3 ? 1 : 0;
			List<int> hand = room.Hands[i];
			// The slaves give their best cards; the stand-in's king and queen give back their lowest.
			room.GiveCount[i] = rank <= 1 ? count : 0;
			if (rank > 1)
				room.Gives[i] = hand.GetRange(hand.Count - count, count);
			else if (room.Seats[i].Bot)
				room.Gives[i] = hand.GetRange(0, count);
		}
		foreach (Session x in Humans(room))
			AskForCards(x, room);
		Exchange(room);
	}

	// SC_UI_MEMO_DATA: the card memo of the 2s (type 1) and the aces (type 2) played so far.
	void SendMemo(Session s, Room room)
	{
		for (int type = 1; type <= 2; type++)
		{
			List<int> played = Enumerable.Range(type == 1 ? 49 : 45, 4).Where(c => !room.Hands.Any(h => h.Contains(c))).ToList();
			Send(s, 4097, w => { w.WriteUInt8(type); WriteCards(w, played); });
		}
	}

	void AskForCards(Session s, Room room)
	{
		int seat = SeatOf(s);
		if (room.GiveCount[seat] > 0)
			Send(s, 77, w => w.WriteUInt8(room.GiveCount[seat] == 2 ? 1 : 2));	// SC_GAME_ASK_FOR_CARD: 1 king, 2 queen
		Send(s, 78, w => { w.WriteUInt8(1); w.WriteUInt16(ExchangeTime * 100); });	// SC_GAME_WAITING_EXCHANGE
	}

	// Once every seat's gift is known: the cards change hands, each client sees its own gift first
	// (it places the cards it gets where its given ones stood), then the slave leads.
	void Exchange(Room room)
	{
		if (room.Gives.Contains(null))
			return;
		var moves = new List<int[]>();
		for (int i = 0; i < 4; i++)
		{
			int rank = Array.IndexOf(RankNames, room.Ranks[i][room.Round - 2]);
			int to = Array.FindIndex(room.Ranks, r => r[room.Round - 2] == RankNames[4 - rank]);
			if (room.Gives[i].Count > 0)
				moves.Add(new[] { i, to });
		}
		foreach (int[] m in moves)
			room.Hands[m[0]].RemoveAll(room.Gives[m[0]].Contains);
		foreach (int[] m in moves)
		{
			room.Hands[m[1]].AddRange(room.Gives[m[0]]);
			room.Hands[m[1]].Sort();
		}
		foreach (Session x in Humans(room))
		{
			int seat = SeatOf(x);
			foreach (int[] m in moves.OrderBy(m => m[0] == seat ? 0 : 1))
				Send(x, 76, w => { w.WriteUInt8(m[0] + 1); w.WriteUInt8(m[1] + 1); WriteCards(w, room.Gives[m[0]]); });	// SC_GAME_EXCHANGE
			Send(x, 78, w => w.WriteUInt8(0));	// SC_GAME_WAITING_EXCHANGE: done
		}
		room.Gives = null;
		room.Turn = Array.FindIndex(room.Ranks, r => r[room.Round - 2] == RankNames[4]);
		ToTable(room, 66, w => { w.WriteUInt8(room.Turn + 1); w.WriteUInt32(TurnTime); });	// SC_GAME_TURN
		Advance(room);
	}

	// The stand-in's players take their turns by a plain rule (lead the lowest single card on an
	// empty table, else follow with the lowest cards that beat it, or pass) until a person's turn or
	// the round's end.
	void Advance(Room room)
	{
		while (room.Round > 0 && room.Gives == null && room.Seats[room.Turn].Bot)
		{
			int seat = room.Turn;
			List<int> cards = room.Rows.Count == 0 ? room.Hands[seat].GetRange(0, 1) : Follow(room.Hands[seat], room.Rows.Last());
			if (cards != null)
				Move(room, seat, cards);
			else
				Pass(room, seat);
		}
	}

	// The lowest cards of the hand that beat the table with its count: for each top card from the
	// lowest, the lowest others of its rank group (the game's Card groups); null when none beat it.
	static List<int> Follow(List<int> hand, List<int> table)
	{
		foreach (int top in hand.OrderBy(c => c))
		{
			List<int> cards = Card.GetCardInGroup(hand, top).Where(c => c < top).OrderBy(c => c).Take(table.Count - 1).ToList();
			cards.Add(top);
			if (cards.Count == table.Count && Beats(cards, table))
				return cards;
		}
		return null;
	}

	// A play: checked against the hand and the table, shown to everyone, then the next turn.
	bool Move(Room room, int seat, List<int> cards)
	{
		List<int> hand = room.Hands[seat];
		if (!cards.All(hand.Contains) || cards.Distinct().Count() != cards.Count || !Beats(cards, room.Rows.LastOrDefault()))
			return false;
		hand.RemoveAll(cards.Contains);
		room.Rows.Add(cards);
		room.Last = seat;
		ToTable(room, 67, w => { w.WriteUInt8(seat + 1); WriteCards(w, cards); });	// SC_GAME_PLAY
		foreach (int card in cards.Where(c => c >= 45))
			ToTable(room, 4098, w => { w.WriteUInt8(card >= 49 ? 1 : 2); w.WriteUInt8(card); });	// SC_UI_MEMO_UPDATE
		if (hand.Count == 0)
		{
			Rank(room, seat);
			if (room.Hands.Count(h => h.Count > 0) == 1)
			{
				EndRound(room);
				return true;
			}
		}
		NextTurn(room, seat);
		return true;
	}

	bool Pass(Room room, int seat)
	{
		if (room.Rows.Count == 0)
			return false;
		room.Passed[seat] = true;
		ToTable(room, 79, w => w.WriteUInt8(seat + 1));	// SC_GAME_PASS
		NextTurn(room, seat);
		return true;
	}

	/// <summary>
	/// Cards of one rank group, one to four; on a table they match its count with a higher top card,
	/// or three beat one and four beat two.
	/// </summary>
	public static bool Beats(List<int> cards, List<int> table)
	{
		if (cards.Count < 1 || cards.Count > 4 || cards.Any(c => c < 1 || c > 52 || (c - 1) / 4 != (cards[0] - 1) / 4))
			return false;
		if (table == null)
			return true;
		return cards.Count == table.Count ? cards.Max() > table.Max() : cards.Count == 3 && table.Count == 1 || cards.Count == 4 && table.Count == 2;
	}

	// The next seat after this one still holding cards and not passed; when none but the last
	// player is left, the table is collected and the last player (or the next one holding cards) leads.
	void NextTurn(Room room, int seat)
	{
		for (int i = 1; i <= 4; i++)
		{
			int next = (seat + i) % 4;
			if (next == room.Last)
				break;
			if (room.Hands[next].Count > 0 && !room.Passed[next])
			{
				GiveTurn(room, next);
				return;
			}
		}
		int lead = room.Last;
		while (room.Hands[lead].Count == 0)
			lead = (lead + 1) % 4;
		ToTable(room, 68, w => { w.WriteUInt8(room.Last + 1); w.WriteUInt8(0); });	// SC_GAME_COLLECT
		room.Rows.Clear();
		room.Last = -1;
		Array.Clear(room.Passed, 0, 4);
		GiveTurn(room, lead);
	}

	void GiveTurn(Room room, int seat)
	{
		room.Turn = seat;
		ToTable(room, 66, w => { w.WriteUInt8(seat + 1); w.WriteUInt32(TurnTime); });	// SC_GAME_TURN
	}

	void SendTurn(Session s, Room room)
	{
		Send(s, 66, w => { w.WriteUInt8(room.Turn + 1); w.WriteUInt32(TurnTime); });	// SC_GAME_TURN
	}

	// The next rank in the order hands empty: king, queen, vice slave; the last one left is slave.
	void Rank(Room room, int seat)
	{
		int done = room.Ranks.Count(r => r.Count == room.Round);
		string rank = done == 3 ? RankNames[4] : RankNames[done < 2 ? done : 3];
		room.Ranks[seat].Add(rank);
		room.Seats[seat].RankCounts[Array.IndexOf(RankNames, rank)]++;
		ToTable(room, 71, w => { w.WriteUInt8(seat + 1); w.WriteString(rank); });	// SC_GAME_RANK
	}

	// The last hand is the slave; the table and hands are cleared. The game's last round ends in the
	// result: per round king +2, queen +1, vice slave -1, slave -2 times the stake.
	void EndRound(Room room)
	{
		int slave = Array.FindIndex(room.Hands, h => h.Count > 0);
		Rank(room, slave);
		room.Hands[slave].Clear();
		ToTable(room, 68, w => { w.WriteUInt8(slave + 1); w.WriteUInt8(1); });	// SC_GAME_COLLECT: table and hands
		for (int type = 1; type <= 2; type++)
			ToTable(room, 4099, w => w.WriteUInt8(type));	// SC_UI_MEMO_CLOSE
		room.Rows.Clear();
		room.Last = room.Turn = -1;
		if (room.Round < Rounds)
		{
			int next = room.Round + 1;
			room.Round = -1;
			After(room, NextRoundDelay, () => Deal(room, next));
			return;
		}
		room.Round = 0;
		room.Status = 0;
		SendRoomUpdate(room);
		var chips = new int[4];
		for (int i = 0; i < 4; i++)
		{
			Account a = room.Seats[i];
			chips[i] = room.Ranks[i].Sum(r => RankWeights[Array.IndexOf(RankNames, r)]) * room.Cost;
			a.Chip = Math.Max(0, a.Chip + chips[i]);
			a.PlayAll++;
			if (chips[i] > 0)
				a.Win++;
		}
		ToTable(room, 86, w =>	// SC_GAME_RESULT_EX
		{
			w.WriteUInt8(4);
			for (int i = 0; i < 4; i++)
			{
				w.WriteString(room.Seats[i].Username);
				w.WriteUInt8(i + 1);
				w.WriteUInt32(chips[i]);
				w.WriteUInt32(0);	// extra
				w.WriteUInt32(0);	// protected
				w.WriteUInt8(Rounds);
				foreach (string r in room.Ranks[i])
					w.WriteUInt16(RankWeights[Array.IndexOf(RankNames, r)]);
				w.WriteUInt8(Rounds);
				foreach (string r in room.Ranks[i])
					w.WriteString(r);
			}
		});
		foreach (Session x in Humans(room))
		{
			Send(x, 18, w => w.WriteUInt32(x.Account.Chip));	// SC_UPDATE_CHIP
			GainExp(x, GameExp);
			SendUserStat(x);	// SC_USER_STAT: the game counted
			OfferChips(x, 1);	// (GameServer.Daily) low chips: the chip help or the free-cookie offers
		}
		ToTable(room, 84, w => w.WriteUInt32(ContinueTime));	// SC_GAME_CONTINUE_TIME
		for (int i = 0; i < 4; i++)
			if (room.Seats[i].Bot)
			{
				int seat = i;
				room.Continue[i] = 2;
				ToTable(room, 85, w => { w.WriteUInt8(seat + 1); w.WriteUInt8(2); });	// SC_GAME_CONTINUE_STATUS
			}
	}

	// The room's owner: the first seated, who stays the owner across seat moves; once the owner
	// leaves, whoever sits in the lowest seat.
	static Account OwnerOf(Room room)
	{
		if (room.Master == null || Array.IndexOf(room.Seats, room.Master) < 0)
			room.Master = Array.Find(room.Seats, x => x != null);
		return room.Master;
	}

	// The seat (0-based) of a session at its room's table, or -1.
	static int SeatOf(Session s)
	{
		return s.Room != null && s.Room.Seats != null ? Array.IndexOf(s.Room.Seats, s.Account) : -1;
	}

	// The connected people at this table.
	List<Session> Humans(Room room)
	{
		return Sessions.FindAll(x => x.Room == room && x.Account != null);
	}

	void ToTable(Room room, int packet_id, Action<PacketWriter> write)
	{
		foreach (Session x in Humans(room))
			Send(x, packet_id, write);
	}

	// SC_ROOM_UPDATE {slot+1, players, status} to the lobby lists.
	public void SendRoomUpdate(Room room)
	{
		int slot = Rooms.IndexOf(room);
		if (slot >= 0)
			SendToLobby(x => Send(x, 33, w => { w.WriteUInt32(slot + 1); w.WriteUInt8(room.Players); w.WriteUInt8(room.Status); }));
	}

	static List<int> ReadCards(PacketReader pr)
	{
		var cards = new List<int>();
		for (int n = pr.ReadUInt8(); n > 0; n--)
			cards.Add(pr.ReadUInt8());
		return cards;
	}

	static void WriteCards(PacketWriter w, List<int> cards)
	{
		w.WriteUInt8(cards.Count);
		foreach (int card in cards)
			w.WriteUInt8(card);
	}

	// SEATCARDS: the cards in each seated hand.
	static void WriteSeatCards(PacketWriter w, Room room)
	{
		w.WriteUInt8(room.Seats.Count(a => a != null));
		for (int i = 0; i < 4; i++)
			if (room.Seats[i] != null)
			{
				w.WriteUInt8(i + 1);
				w.WriteUInt8(room.Hands[i] != null ? room.Hands[i].Count : 0);
			}
	}

	// Runs the action under Lock after that many seconds, unless the room's table has emptied since.
	void After(Room room, float seconds, Action action)
	{
		int epoch = room.Epoch;
		Timer timer = null;
		timer = new Timer(_ =>
		{
			lock (Lock)
			{
				_Timers.Remove(timer);
				if (room.Epoch != epoch)
					return;
				try
				{
					action();
				}
				catch (Exception e)
				{
					Console.WriteLine("Server: table of room " + room.Id + ": " + e);
				}
			}
		}, null, (int)(seconds * 1000), Timeout.Infinite);
		_Timers.Add(timer);
	}
}
