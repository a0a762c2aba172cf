// Stand-in for the game server: the shop (sold from bundles/items.json), inventory use/equip/unequip, buffs and the treasure bonus.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

public partial class GameServer
{
	public partial class Account
	{
		// Quantity bought per item id, for the buy limits.
		public Dictionary<int, int> Bought = new Dictionary<int, int>();
		public List<Buff> Buffs = new List<Buff>();
		// When the treasure bonus is ready.
		public DateTime TreasureAt;
	}

	public class Buff
	{
		public int Id;
		// Null for a buff without time (type 1 in buffs.json).
		public DateTime? Until;
		internal Timer Timer;
	}

	/// <summary>
	/// One row of SC_SHOP_DATA: the item, the quantity it sells, its price in cookies (chips) or
	/// gold, and the most one account may buy (0 = no limit).
	/// </summary>
	public class ShopItem
	{
		public int Id, Quantity = 1, Cookie, Gold, Limit;
		public bool Recommend;
	}

	const int TreasureReward = 300;
	static readonly TimeSpan TreasureEvery = TimeSpan.FromMinutes(10);
	static readonly TimeSpan BuffTime = TimeSpan.FromHours(1);

	// The catalogue; rows whose item is missing from items.json are not sold.
	static readonly ShopItem[] Catalogue =
	{
		new ShopItem { Id = 1001, Cookie = 500, Recommend = true },
		new ShopItem { Id = 1002, Cookie = 800 },
		new ShopItem { Id = 401, Cookie = 1000, Limit = 1 },
		new ShopItem { Id = 2001, Cookie = 2000 },
		new ShopItem { Id = 2006, Cookie = 8000 },
		new ShopItem { Id = 5102, Gold = 20 },
	};
	// Usable items that start a buff: item id -> buff id.
	static readonly Dictionary<int, int> ItemBuffs = new Dictionary<int, int> { { 1001, 1 }, { 1002, 2 } };

	// The items and buffs of bundles/, read with the game's own parsers; the shop's tabs as sent.
	public readonly Dictionary<int, ItemEntry> ItemTable = new Dictionary<int, ItemEntry>();
	public readonly Dictionary<int, BuffEntry> BuffTable = new Dictionary<int, BuffEntry>();
	public readonly List<List<ShopItem>> ShopTabs = new List<List<ShopItem>> { new List<ShopItem>(), new List<ShopItem>() };

	void RegisterShop()
	{
		string items = Path.Combine(_Root, "bundles", "items.json"), buffs = Path.Combine(_Root, "bundles", "buffs.json");
		if (File.Exists(items))
			foreach (ItemEntry e in ItemsDB.BuildEntry(File.ReadAllText(items)))
				ItemTable[e.id] = e;
		if (File.Exists(buffs))
			foreach (BuffEntry e in BuffsDB.BuildEntry(File.ReadAllText(buffs)))
				BuffTable[e.id] = e;
		// Tab 0 sells for cookies, tab 1 for gold.
		foreach (ShopItem item in Catalogue)
			if (item.Id > 0 && ItemTable.ContainsKey(item.Id))
				ShopTabs[item.Cookie > 0 ? 0 : 1].Add(item);

		On(114, (s, pr) => SendShop(s));	// CS_SHOP_OPEN
		On(113, (s, pr) => Buy(s, pr.ReadUInt8() - 1, pr.ReadUInt8() - 1));	// CS_SHOP_BUY {tab+1, index+1}
		On(146, (s, pr) => UseItem(s, pr.ReadUInt16() - 1));	// CS_ITEM_USE_EX {slot+1, seat}
		On(130, (s, pr) => Unequip(s, pr.ReadUInt8() - 1));	// CS_ITEM_UNEQUIP_EX {equip slot+1}
		On(96, (s, pr) => Treasure(s));	// CS_TREASURE_BONUS_SELECT
	}

	// SC_SHOP_DATA, SC_BUY_LIMIT_EX and SC_BUY_FIRST_X2 (no first purchases: gold packs are never granted here).
	void SendShop(Session s)
	{
		Send(s, 145, w =>
		{
			w.WriteUInt8(ShopTabs.Count);
			foreach (List<ShopItem> tab in ShopTabs)
			{
				w.WriteUInt8(tab.Count);
				foreach (ShopItem item in tab)
				{
					w.WriteUInt32(item.Id);
					w.WriteUInt32(item.Quantity);
					w.WriteUInt32(0);	// time
					w.WriteUInt32(item.Gold);
					w.WriteUInt32(item.Cookie);
					w.WriteUInt32(0);	// struck-through price
					w.WriteUInt8(0);	// lock
					w.WriteUInt8(item.Recommend ? 1 : 0);
					w.WriteUInt8(0);	// new
					w.WriteUInt16(item.Limit);
					w.WriteUInt8(0);	// no name override
					w.WriteUInt8(0);	// no level requirement
				}
			}
		});
		SendBuyLimit(s);
		Send(s, 4100, w => w.WriteUInt8(0));
	}

	void SendBuyLimit(Session s)
	{
		Send(s, 4106, w =>
		{
			w.WriteUInt8(s.Account.Bought.Count);
			foreach (KeyValuePair<int, int> b in s.Account.Bought)
			{
				w.WriteUInt32(b.Key);
				w.WriteUInt32(b.Value);
			}
		});
	}

	// Takes the price, adds the item; a used-up limit or too little money is refused with a dialog.
	void Buy(Session s, int tab, int index)
	{
		Account a = s.Account;
		if (tab < 0 || tab >= ShopTabs.Count || index < 0 || index >= ShopTabs[tab].Count)
		{
			Dialog(s, "ไม่พบสินค้านี้ค่ะ");
			return;
		}
		ShopItem item = ShopTabs[tab][index];
		int bought;
		a.Bought.TryGetValue(item.Id, out bought);
		if (item.Limit > 0 && bought >= item.Limit)
			Dialog(s, "สินค้านี้ซื้อครบจำนวนแล้วค่ะ");
		else if (a.Chip < item.Cookie)
			Dialog(s, "คุกกี้ของคุณไม่พอค่ะ");
		else if (a.Gold < item.Gold)
			Dialog(s, "โกลด์ของคุณไม่พอค่ะ");
		else
		{
			if (item.Cookie > 0)
			{
				a.Chip -= item.Cookie;
				Send(s, 18, w => w.WriteUInt32(a.Chip));	// SC_UPDATE_CHIP
			}
			else
			{
				a.Gold -= item.Gold;
				Send(s, 19, w => w.WriteUInt32(a.Gold));	// SC_UPDATE_GOLD
			}
			if (item.Limit > 0)
			{
				a.Bought[item.Id] = bought + 1;
				SendBuyLimit(s);
			}
			GiveItem(s, item.Id, item.Quantity);
			Dialog(s, "คุณซื้อไอเทมเรียบร้อยแล้ว");
		}
	}

	/// <summary>
	/// Adds to the inventory (onto a slot of the same item, else a new slot) with
	/// SC_INVENTORY_UPDATE_EX, and shows it with SC_NOTICE_ITEM_EX.
	/// </summary>
	public void GiveItem(Session s, int id, int quantity)
	{
		List<Item> inventory = s.Account.Inventory;
		Item item = inventory.Find(x => x.Id == id && x.Duration == 0);
		if (item == null)
		{
			item = new Item { Id = id, Quantity = 0 };
			inventory.Add(item);
		}
		item.Quantity += quantity;
		SendSlot(s, inventory.IndexOf(item), item);
		Send(s, 4102, w =>	// SC_NOTICE_ITEM_EX: an item
		{
			w.WriteUInt8(0);
			WriteSlot(w, new Item { Id = id, Duration = item.Duration, Quantity = quantity });
		});
	}

	// SC_INVENTORY_UPDATE_EX {slot+1, INVSLOT}; quantity 0 removes the slot.
	void SendSlot(Session s, int slot, Item item)
	{
		Send(s, 163, w =>
		{
			w.WriteUInt16(slot + 1);
			WriteSlot(w, item);
		});
	}

	// Takes one of the slot's items: equipment goes on (what was worn there comes back to the
	// inventory), a usable item starts its buff.
	void UseItem(Session s, int slot)
	{
		Account a = s.Account;
		ItemEntry entry;
		if (slot < 0 || slot >= a.Inventory.Count || !ItemTable.TryGetValue(a.Inventory[slot].Id, out entry) || entry.type == 3
			|| (entry.type == 2 && (entry.slot < 1 || entry.slot > 7)))
		{
			Dialog(s, "ไอเทมนี้ใช้ไม่ได้ค่ะ");
			return;
		}
		Item item = a.Inventory[slot];
		item.Quantity--;
		if (item.Quantity <= 0)
			a.Inventory.RemoveAt(slot);
		SendSlot(s, slot, item);
		if (entry.type == 2)
		{
			int at = entry.slot - 1;
			Item worn = a.Equip[at];
			a.Equip[at] = new Item { Id = item.Id, Duration = item.Duration };
			SendEquip(s, at);
			if (worn != null)
				PutBack(s, worn);
		}
		else
		{
			int buff;
			if (ItemBuffs.TryGetValue(item.Id, out buff) && BuffTable.ContainsKey(buff))
				AddBuff(s, buff);
		}
	}

	// CS_ITEM_UNEQUIP_EX: the worn item goes back to the inventory; an empty slot is left alone.
	void Unequip(Session s, int at)
	{
		Account a = s.Account;
		if (at < 0 || at >= a.Equip.Length || a.Equip[at] == null)
			return;
		Item worn = a.Equip[at];
		a.Equip[at] = null;
		SendEquip(s, at);
		PutBack(s, worn);
	}

	void PutBack(Session s, Item worn)
	{
		s.Account.Inventory.Add(new Item { Id = worn.Id, Duration = worn.Duration });
		SendSlot(s, s.Account.Inventory.Count - 1, s.Account.Inventory[s.Account.Inventory.Count - 1]);
	}

	// SC_EQUIPMENT_UPDATE_EX {user id, slot+1, ITEM} to the account and whoever shares its room.
	void SendEquip(Session s, int at)
	{
		Account a = s.Account;
		foreach (Session x in Sessions)
			if (x == s || (x.Account != null && s.Room != null && x.Room == s.Room))
				Send(x, 179, w =>
				{
					w.WriteUInt32(a.UserId);
					w.WriteUInt8(at + 1);
					WriteItem(w, a.Equip[at]);
				});
	}

	/// <summary>
	/// Starts the buff (SC_BUFF_ADD), or gives a running one its full time again (SC_BUFF_UPDATE);
	/// a timed buff ends by itself (SC_BUFF_REMOVE).
	/// </summary>
	public void AddBuff(Session s, int id)
	{
		Account a = s.Account;
		Buff buff = a.Buffs.Find(b => b.Id == id);
		bool running = buff != null;
		if (!running)
		{
			buff = new Buff { Id = id };
			a.Buffs.Add(buff);
		}
		if (BuffTable[id].type != 1)
		{
			buff.Until = DateTime.Now + BuffTime;
			if (buff.Timer != null)
				buff.Timer.Dispose();
			buff.Timer = new Timer(_ => { lock (Lock) RemoveBuff(a, id); }, null, BuffTime, Timeout.InfiniteTimeSpan);
		}
		if (running)
			Send(s, 4131, w => { w.WriteUInt32(id); w.WriteUInt32(Hundredths(buff.Until)); });	// SC_BUFF_UPDATE
		else
			Send(s, 4129, w => WriteBuff(w, buff));	// SC_BUFF_ADD
	}

	public void RemoveBuff(Account a, int id)
	{
		Buff buff = a.Buffs.Find(b => b.Id == id);
		if (buff == null)
			return;
		if (buff.Timer != null)
			buff.Timer.Dispose();
		a.Buffs.Remove(buff);
		Session s = Sessions.Find(x => x.Account == a);
		if (s != null)
			Send(s, 4130, w => w.WriteUInt32(id));	// SC_BUFF_REMOVE
	}

	// SC_BUFF_DATA: the account's buffs (login).
	public void SendBuffs(Session s)
	{
		Send(s, 4128, w =>
		{
			w.WriteUInt8(s.Account.Buffs.Count);
			foreach (Buff buff in s.Account.Buffs)
				WriteBuff(w, buff);
		});
	}

	static void WriteBuff(PacketWriter w, Buff buff)
	{
		w.WriteUInt32(buff.Id);
		w.WriteUInt32(Hundredths(buff.Until));
	}

	static int Hundredths(DateTime? until)
	{
		return until == null ? 0 : (int)Math.Max(0, (until.Value - DateTime.Now).TotalMilliseconds / 10);
	}

	/// <summary>
	/// SC_UPDATE_TREASURE_BONUS_TIME: hundredths of a second until the treasure is ready (0 = ready).
	/// </summary>
	public void SendTreasureTime(Session s)
	{
		Send(s, 114, w => w.WriteUInt32(Hundredths(s.Account.TreasureAt)));
	}

	// A ready treasure gives its chips (SC_TREASURE_BONUS_REWARD, SC_UPDATE_CHIP) and starts again;
	// either way the time left follows.
	void Treasure(Session s)
	{
		Account a = s.Account;
		if (DateTime.Now >= a.TreasureAt)
		{
			a.Chip += TreasureReward;
			a.TreasureAt = DateTime.Now + TreasureEvery;
			Send(s, 113, w => w.WriteUInt16(TreasureReward));
			Send(s, 18, w => w.WriteUInt32(a.Chip));
		}
		SendTreasureTime(s);
	}
}
