// Stand-in for the game server: accounts kept in memory, the login conversation, ping and the lobby's room list.
using System.Collections.Generic;

public partial class GameServer
{
	public class Item
	{
		public int Id;
		public int Duration;
		public int Quantity = 1;
	}

	public partial class Account
	{
		public int UserId;
		public string Username;
		public string FirstName = "", MiddleName = "", LastName = "";
		public int Chip = 5000, Gold = 50, Level = 1, Exp, ExpMax = 100, Voice;
		public int PlayAll, Win, Honor;
		public long ChipMax = 5000;
		// 0-based indices of the last room settings (type, stake, time).
		public int ConfigType, ConfigCost, ConfigTime;
		public List<Item> Inventory = new List<Item>();
		// Slots top, down, left, right, center, frame, theme; null = empty.
		public Item[] Equip = new Item[7];
		public List<int> Stickers = new List<int>();
		// 45 shortcut slots: type (0 none, 1 sticker, 2 item) and id.
		public int[] ShortcutType = new int[45], ShortcutId = new int[45];
	}

	public partial class Room
	{
		public int Id;
		public string Name, Owner = "", Password = "";
		public int Cost, Players, Status;
	}

	// Accounts by username.
	public readonly Dictionary<string, Account> Accounts = new Dictionary<string, Account>();
	// The stakes; the lowest is a quarter of the chip help (600), the client's figure for the help
	// being four lowest stakes less the chips held.
	public readonly int[] Costs = { 150, 500, 1000 };
	// The lobby list in order; a null entry is an empty slot.
	public readonly List<Room> Rooms = new List<Room>
	{
		new Room { Id = 1, Name = "ห้องมือใหม่", Owner = "bot1", Cost = 150, Players = 3 },
		new Room { Id = 2, Name = "สลาฟในป่า", Owner = "bot2", Cost = 500, Players = 2 },
		null,
		new Room { Id = 3, Name = "ขาใหญ่", Owner = "bot3", Cost = 1000, Players = 1 },
		new Room { Id = 4, Name = "ห้องลับ", Owner = "bot4", Cost = 150, Players = 2, Password = "1234" },
		null,
		null, null, null, null, null, null	// a second page of empty slots
	};
	// The slot (0-based) that SC_ROOM_LIST_FLAG marks special (1): its own sprites and create dialog.
	public int SpecialSlot = 5;
	int _NextUserId = 1001;

	void RegisterLogin()
	{
		On(0, (s, pr) => Login(s, pr, 0));	// CS_LOGIN
		On(1, (s, pr) => Login(s, pr, 1));	// CS_LOGIN_GUEST
		On(3, (s, pr) => Login(s, pr, 3));	// CS_LOGIN_GUEST_BIND
		On(4, (s, pr) => Login(s, pr, 4));	// CS_LOGIN_GUEST_DEVICE
		On(5, (s, pr) => Send(s, 250));	// CS_PING_TIME -> SC_PING_TIME
	}

	// Reads the login fields up to the version (the rest is not needed), finds or makes the account
	// and sends the login packets.
	void Login(Session s, PacketReader pr, int packet_id)
	{
		pr.ReadUInt8();
		pr.ReadString();	// platform
		string guest = packet_id == 1 || packet_id == 3 ? pr.ReadString() : "";
		string user = guest, first = "", middle = "", last = "";
		if (packet_id != 1)
		{
			user = pr.ReadString();
			pr.ReadString();	// password
			first = pr.ReadString();
			middle = pr.ReadString();
			last = pr.ReadString();
		}
		pr.ReadUInt8();	// force
		if (!Admit(s, pr.ReadString()))	// version
			return;
		// Guest names hold a ':', so the client never looks them up as Facebook ids.
		string username = packet_id == 0 ? user : guest.Length > 0 ? guest : "guest:" + user;

		Account account;
		if (!Accounts.TryGetValue(username, out account))
		{
			account = new Account { UserId = _NextUserId++, Username = username, FirstName = first, MiddleName = middle, LastName = last };
			Accounts[username] = account;
		}
		TakeOver(s, account);
		SendLogin(s);
		Announce(s);
	}

	void SendLogin(Session s)
	{
		Account a = s.Account;
		Send(s, 16, w =>	// SC_USER_DATA
		{
			w.WriteUInt32(a.UserId);
			w.WriteString(a.Username);
			w.WriteString(a.FirstName);
			w.WriteString(a.MiddleName);
			w.WriteString(a.LastName);
			w.WriteUInt32(a.Chip);
			w.WriteUInt32(a.Gold);
			w.WriteUInt8(a.Level);
			w.WriteUInt32(a.Exp);
			w.WriteUInt32(a.ExpMax);
			w.WriteUInt8(0);	// bot
			w.WriteUInt8(a.Voice);
		});
		SendUserPerm(s);
		Send(s, 249, w => { w.WriteUInt16(5); w.WriteUInt16(10); w.WriteUInt16(15); });	// SC_PING_CONFIG: interval, danger, timeout (s)
		SendUserStat(s);
		Send(s, 24, w => { w.WriteUInt8(a.ConfigType + 1); w.WriteUInt8(a.ConfigCost + 1); w.WriteUInt8(a.ConfigTime + 1); });	// SC_UPDATE_CONFIG
		Send(s, 162, w =>	// SC_INVENTORY_DATA_EX
		{
			w.WriteUInt16(a.Inventory.Count);
			foreach (Item item in a.Inventory)
				WriteSlot(w, item);
		});
		Send(s, 178, w => { foreach (Item item in a.Equip) WriteItem(w, item); });	// SC_EQUIPMENT_DATA_EX
		Send(s, 192, w =>	// SC_STICKER_DATA
		{
			w.WriteUInt8(a.Stickers.Count);
			foreach (int id in a.Stickers)
				w.WriteUInt16(id);
		});
		SendBuffs(s);	// SC_BUFF_DATA
		Send(s, 120, w =>	// SC_SHORTCUT_DATA
		{
			for (int i = 0; i < 45; i++)
			{
				w.WriteUInt8(a.ShortcutType[i]);
				w.WriteUInt32(a.ShortcutId[i]);
			}
		});
		Send(s, 246, w =>	// SC_ROOM_CONFIG_EX
		{
			w.WriteUInt8(Costs.Length);
			foreach (int cost in Costs)
				w.WriteUInt32(cost);
		});
		SendMatchSearchConfig(s);
		SendLoginSocial(s);
		SendInboxNotify(s);
		SendRoomList(s);
		SendDayState(s);
		if (!ResumeSeat(s))	// back to the table it still sits at, else:
			EnterLobbyOrWheel(s);	// SC_USER_ENTER_LOBBY or the daily wheel
	}

	// SC_USER_STAT: the account's games, chip record, honor and wins.
	public void SendUserStat(Session s)
	{
		Account a = s.Account;
		Send(s, 128, w =>	// SC_USER_STAT
		{
			w.WriteUInt32(a.PlayAll);
			for (int i = 0; i < 8; i++)	// king, king combo, queen, people, vice slave, slave, slave combo, leave
				if (i == 1 || i == 6) w.WriteUInt8(0); else w.WriteUInt16(0);
			w.WriteUInt32((int)a.ChipMax);
			w.WriteUInt32((int)(a.ChipMax >> 32));
			w.WriteUInt32(a.Honor);
			w.WriteUInt32(a.Win);
			w.WriteUInt32(0);	// win streak
			w.WriteUInt32(1);	// login days in a row
		});
	}

	/// <summary>
	/// The player count, the room flags and the whole room list, as the lobby needs them.
	/// </summary>
	public void SendRoomList(Session s)
	{
		Send(s, 40, w => w.WriteUInt32(Sessions.FindAll(x => x.Account != null).Count));	// SC_PLAYER_COUNT
		Send(s, 245, w =>	// SC_ROOM_LIST_FLAG
		{
			w.WriteUInt16(Rooms.Count);
			for (int i = 0; i < Rooms.Count; i++)
				w.WriteUInt8(i == SpecialSlot ? 1 : 0);
		});
		Send(s, 32, w =>	// SC_ROOM_LIST
		{
			w.WriteUInt16(Rooms.Count);
			foreach (Room room in Rooms)
			{
				w.WriteUInt8(room != null ? 1 : 0);
				if (room != null)
					WriteRoom(w, room);
			}
		});
	}

	// ROOM record of the lobby list.
	public static void WriteRoom(PacketWriter w, Room room)
	{
		w.WriteUInt32(room.Id);
		w.WriteString(room.Name);
		w.WriteString(room.Owner);
		w.WriteUInt8(room.Password.Length);
		w.WriteUInt16(0);
		w.WriteUInt32(room.Cost);
		w.WriteUInt32(0);	// type and time
		w.WriteUInt8(room.Players);
		w.WriteUInt8(room.Status);
	}

	// ITEM record: the id, and the duration only after a real id.
	public static void WriteItem(PacketWriter w, Item item)
	{
		w.WriteUInt32(item != null ? item.Id : 0);
		if (item != null && item.Id > 0)
			w.WriteUInt32(item.Duration);
	}

	// INVSLOT record: ITEM and quantity.
	public static void WriteSlot(PacketWriter w, Item item)
	{
		WriteItem(w, item);
		w.WriteUInt32(item.Quantity);
	}
}
