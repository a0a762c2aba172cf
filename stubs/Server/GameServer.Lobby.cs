// Stand-in for the game server: the lobby's rooms (create, join, quick join, match search), their seats and the room entry.
using System;
using System.Collections.Generic;

public partial class GameServer
{
	public partial class Session
	{
		// The room the account sits in; null in the lobby.
		public Room Room;
	}

	public partial class Account
	{
		public bool Bot;
	}

	public partial class Room
	{
		// Four seats; made on first entry, with the stand-in's bots in the seats the list counts.
		public Account[] Seats;
	}

	// SC_UPDATE_CONFIG_MATCH_SEARCH: whether the match search is open (see SetMatchSearch).
	public bool MatchSearch = true;
	int _NextRoomId = 100, _NextBotId = 900001;

	void RegisterLobby()
	{
		On(32, CreateRoom);	// CS_ROOM_CREATE
		On(33, JoinRoom);	// CS_ROOM_JOIN
		On(34, (s, pr) => QuickJoin(s, -1));	// CS_ROOM_QUICK_JOIN
		On(35, (s, pr) => QuickJoin(s, pr.ReadUInt8() - 1));	// CS_ROOM_QUICK_JOIN_SEARCH {cost+1}
		On(36, (s, pr) =>	// CS_ROOM_MATCH_SEARCH -> SC_ROOM_MATCH_SEARCH: the stakes (index+1) the chips cover
		{
			var fit = new List<int>();
			for (int i = 0; i < Costs.Length; i++)
				if (Costs[i] <= s.Account.Chip)
					fit.Add(i + 1);
			Send(s, 42, w =>
			{
				w.WriteUInt8(fit.Count);
				foreach (int i in fit)
					w.WriteUInt8(i);
			});
		});
	}

	/// <summary>
	/// SC_UPDATE_CONFIG_MATCH_SEARCH: open or closed, and the stake indices it offers.
	/// </summary>
	public void SendMatchSearchConfig(Session s)
	{
		Send(s, 25, w =>
		{
			w.WriteUInt8(MatchSearch ? 1 : 0);
			w.WriteUInt8(Costs.Length);
			for (int i = 0; i < Costs.Length; i++)
				w.WriteUInt8(i + 1);
		});
	}

	public void SetMatchSearch(bool open)
	{
		lock (Lock)
		{
			MatchSearch = open;
			SendToLobby(SendMatchSearchConfig);
		}
	}

	// CS_ROOM_CREATE {name, type+1, cost+1, time+1, pwd, slot+1}.
	void CreateRoom(Session s, PacketReader pr)
	{
		string name = pr.ReadString();
		pr.ReadUInt8();
		int cost = pr.ReadUInt8() - 1;
		pr.ReadUInt8();
		string pwd = pr.ReadString();
		int slot = pr.ReadUInt8() - 1;
		if (Seated(s))
			return;
		if (cost < 0 || cost >= Costs.Length || !CanPay(s, Costs[cost]))
			return;
		s.Account.ConfigCost = cost;
		OpenRoom(s, name, pwd, Costs[cost], slot);
	}

	// CS_ROOM_JOIN {room id, pwd}.
	void JoinRoom(Session s, PacketReader pr)
	{
		int id = pr.ReadUInt32();
		string pwd = pr.ReadString();
		if (Seated(s))
			return;
		Room room = Rooms.Find(r => r != null && r.Id == id);
		if (room == null)
			Dialog(s, "ไม่พบห้องนี้ค่ะ");
		else if (room.Password != pwd)
			Dialog(s, "รหัสผ่านไม่ถูกต้องค่ะ");
		else if (room.Players >= 4)
			Dialog(s, "ห้องเต็มแล้วค่ะ");
		else if (CanPay(s, room.Cost))
			EnterRoom(s, room);
	}

	// A room with a free seat, no password and a stake the chips cover (that stake when one is
	// asked for); without one, a new room at that stake (the lowest when none is asked for).
	void QuickJoin(Session s, int cost)
	{
		int chip = s.Account.Chip;
		if (Seated(s))
			return;
		if (cost >= Costs.Length)
			return;
		Room room = Rooms.Find(r => r != null && r.Password.Length == 0 && r.Players < 4 && r.Cost <= chip
			&& (cost < 0 || r.Cost == Costs[cost]));
		int stake = Costs[Math.Max(cost, 0)];
		if (room != null)
			EnterRoom(s, room);
		else if (CanPay(s, stake))
			OpenRoom(s, null, "", stake, -1);
	}

	// The refusal for a stake the chips can't cover: a dialog.
	bool CanPay(Session s, int cost)
	{
		if (s.Account.Chip >= cost)
			return true;
		Dialog(s, "คุกกี้ของคุณไม่พอสำหรับเดิมพัน " + cost + " ค่ะ");
		return false;
	}

	// The refusal for a player who already sits at a table: a dialog (one player, one room).
	bool Seated(Session s)
	{
		if (s.Room == null)
			return false;
		Dialog(s, "คุณอยู่ในห้องแล้วค่ะ");
		return true;
	}

	void Dialog(Session s, string text)
	{
		Send(s, 0, w => w.WriteString(text));	// SC_DIALOG
	}

	// A new room (named after its owner without a name) in that slot, or the first empty one, or a
	// new page of slots when none is left; announced to the lobby, with the account seated as owner.
	void OpenRoom(Session s, string name, string pwd, int cost, int slot)
	{
		Account a = s.Account;
		string owner = a.FirstName.Length > 0 ? a.FirstName : a.Username;
		var room = new Room { Id = _NextRoomId++, Name = name ?? owner, Owner = owner, Password = pwd, Cost = cost };
		if (slot < 0 || slot >= Rooms.Count || Rooms[slot] != null)
			slot = Rooms.IndexOf(null);
		if (slot < 0)
		{
			slot = Rooms.Count;
			Rooms.AddRange(new Room[6]);
			Rooms[slot] = room;
			SendToLobby(SendRoomList);
		}
		else
		{
			Rooms[slot] = room;
			SendToLobby(x => Send(x, 34, w => { w.WriteUInt32(slot + 1); WriteRoom(w, room); }));	// SC_ROOM_ADD
		}
		EnterRoom(s, room);
	}

	// Seats the account in the first free seat, sends it the room, gives the lobby the new count
	// and hands the seat to the table (SeatUser).
	void EnterRoom(Session s, Room room)
	{
		Account[] seats = SeatsOf(room);
		int seat = Array.IndexOf(seats, null);
		seats[seat] = s.Account;
		room.Players++;
		s.Room = room;
		int slot = Rooms.IndexOf(room);
		Send(s, 39, w =>	// SC_ROOM_ENTER_EX
		{
			w.WriteUInt32(room.Id);
			w.WriteUInt16(slot + 1);
			w.WriteUInt32(Array.Find(seats, x => x != null).UserId);	// owner
			w.WriteUInt16(Rounds);	// rounds per game
			w.WriteUInt32(room.Cost);
			w.WriteUInt32(0);	// time
			w.WriteUInt32(0);	// max time
			w.WriteUInt8(seat + 1);
			foreach (Account a in seats)
				WriteSeat(w, a);
			w.WriteString(room.Name);
		});
		SendRoomUpdate(room);	// (GameServer.Play)
		SeatUser(s, room);
	}

	// A room its last player left (the stand-in's players never leave the preset rooms) goes:
	// its slot stays, empty, and the lobby lists get SC_ROOM_REMOVE {slot+1}.
	void RemoveRoom(Room room)
	{
		int slot = Rooms.IndexOf(room);
		Rooms[slot] = null;
		SendToLobby(x => Send(x, 35, w => w.WriteUInt32(slot + 1)));
	}

	public Account[] SeatsOf(Room room)
	{
		if (room.Seats == null)
		{
			room.Seats = new Account[4];
			for (int i = 0; i < room.Players; i++)
			{
				int id = _NextBotId++;
				room.Seats[i] = new Account { UserId = id, Username = "bot:" + id, FirstName = i == 0 ? room.Owner : "บอท" + id % 1000, Bot = true };
			}
		}
		return room.Seats;
	}

	// SEATEX record: present, the player, ready, level, reason, bot, voice and the seven worn items;
	// without the voice it is the SEAT record.
	public static void WriteSeat(PacketWriter w, Account a, bool ready = false, bool voice = true)
	{
		w.WriteUInt8(a != null ? 1 : 0);
		if (a == null)
			return;
		w.WriteUInt32(a.UserId);
		w.WriteString(a.Username);
		w.WriteString(a.FirstName);
		w.WriteString(a.MiddleName);
		w.WriteString(a.LastName);
		w.WriteUInt8(ready ? 1 : 0);
		w.WriteUInt8(a.Level);
		w.WriteUInt8(0);	// reason
		w.WriteUInt8(a.Bot ? 1 : 0);
		if (voice)
			w.WriteUInt8(a.Voice);
		foreach (Item item in a.Equip)
			WriteItem(w, item);
	}

	// Every signed-in session keeps the lobby list (the client queues what comes outside the lobby).
	void SendToLobby(Action<Session> send)
	{
		foreach (Session x in Sessions)
			if (x.Account != null)
				send(x);
	}
}
