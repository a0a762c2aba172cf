// Stand-in for the game server: the day's state per account (daily wheel, missions and their rewards, chip help, free cookies, daily cookie), the ad network's reward calls and the events of bundles/event.json.
using System;
using System.Collections.Generic;
using System.IO;
using MiniJSON;
using WebSocketSharp.Server;

public partial class GameServer
{
	public partial class Account
	{
		// The day the daily wheel was last taken, the days in a row so far and the slots (1-based)
		// won on the earlier days of that run (the last four).
		public DateTime DailyDate;
		public int DailyStreak;
		public List<int> DailySlots = new List<int>();
		// Daily missions of DailyEventDate: progress per mission.
		public DateTime DailyEventDate;
		public int[] DailyEvents = new int[DailyEventMax.Length];
		public DateTime ChipHelpDate;
		// Energy (bonus points), which the missions give.
		public int Bonus;
		// The daily cookie pass: days left and the day of the last claim.
		public int CookieDays;
		public DateTime CookieDate;
		public Dictionary<string, EventWheel> Wheels = new Dictionary<string, EventWheel>();
	}

	public class EventWheel
	{
		// The eight prizes in wheel order; Won is the won slot (1-based) not yet claimed, else 0.
		public List<Item> Prizes;
		public int Won;
	}

	/// <summary>
	/// One entry of bundles/event.json: texts, what a spin takes (Cond), what the event gives
	/// (Reward), the wheel's prizes and the gold for a spin over an unclaimed prize or a new board.
	/// </summary>
	public class GameEvent
	{
		public string Id, Name, Start, End, Title, Detail;
		public List<Item> Cond, Reward, Wheel;
		public int WheelCost, RefreshCost;
	}

	// Daily wheel rewards: eight slots per day of a run of days in a row.
	public static readonly int[][] DailyRewards =
	{
		new[] { 200, 400, 600, 800, 1000, 1200, 1400, 1600 },
		new[] { 1200, 1400, 1600, 1800, 2000, 2200, 2400, 2600 },
		new[] { 2200, 2400, 2600, 2800, 3000, 3200, 3400, 3600 },
		new[] { 3200, 3400, 3600, 3800, 4000, 4200, 4400, 4600 },
		new[] { 4500, 5000, 5500, 6000, 6500, 7000, 7500, 8000 },
	};
	// Missions (index+1 on the wire): the first entry of the day (the daily wheel), a share.
	public static readonly int[] DailyEventMax = { 1, 1 };
	// Each mission's reward: chips, gold and energy (the client's list shows 30 and 2 energy).
	static readonly int[][] DailyEventRewards = { new[] { 0, 0, 30 }, new[] { 0, 0, 2 } };
	// The day's chip help: offered below this many chips (as the client's offer says), which it tops up to.
	const int ChipHelpChips = 600;
	// The chips a watched ad gives (AdReward).
	public const int AdChips = 500;
	const int CookiePassGold = 50, CookiePassDays = 30, CookieChips = 600000;

	public readonly List<GameEvent> Events = new List<GameEvent>();
	readonly Random _Luck = new Random();

	void RegisterDaily()
	{
		string file = Path.Combine(_Root, "bundles", "event.json");
		if (File.Exists(file))
			foreach (object o in (List<object>)Json.Deserialize(File.ReadAllText(file)))
			{
				var e = (Dictionary<string, object>)o;
				Events.Add(new GameEvent
				{
					Id = Text(e, "id"), Name = Text(e, "name"), Start = Text(e, "start"), End = Text(e, "end"),
					Title = Text(e, "title"), Detail = Text(e, "detail"),
					Cond = Items(e, "cond"), Reward = Items(e, "reward"), Wheel = Items(e, "wheel"),
					WheelCost = e.ContainsKey("wheel_cost") ? Convert.ToInt32(e["wheel_cost"]) : 0,
					RefreshCost = e.ContainsKey("refresh_cost") ? Convert.ToInt32(e["refresh_cost"]) : 0,
				});
			}

		On(97, (s, pr) => DailySelect(s));	// CS_DAILY_BONUS_SELECT
		On(98, (s, pr) => ChipHelp(s, pr.ReadString()));	// CS_DAY_EVENT_RECEIVE {key}
		On(167, (s, pr) => DailyCookie(s, pr.ReadString()));	// CS_DAILY_COOKIE {"buy"|"get"}
		On(168, (s, pr) => Send(s, 4103, w =>	// CS_REQUEST_EVENT_DATA -> SC_EVENT_DATA_EX
		{
			w.WriteUInt8(Events.Count);
			foreach (GameEvent e in Events)
			{
				w.WriteString(e.Id);
				w.WriteString(e.Name);
				w.WriteString(e.Start);
				w.WriteString(e.End);
				WriteList(w, e.Cond);
				WriteList(w, e.Reward);
			}
		}));
		On(169, (s, pr) => Wheel(s, pr.ReadString(), pr.ReadString()));	// CS_EVENT_WHEEL {id, cmd}
		On(170, (s, pr) =>	// CS_REQUEST_EVENT_DETAIL_DATA {id} -> SC_UPDATE_EVENT_DETAIL_EX
		{
			GameEvent e = Events.Find(x => x.Id == pr.ReadString());
			if (e != null)
				Send(s, 4105, w => { w.WriteString(e.Title); w.WriteString(e.Detail); WriteList(w, e.Cond); WriteList(w, e.Reward); });
		});
	}

	static string Text(Dictionary<string, object> e, string key)
	{
		return e.ContainsKey(key) ? Convert.ToString(e[key]) : "";
	}

	static List<Item> Items(Dictionary<string, object> e, string key)
	{
		var list = new List<Item>();
		if (e.ContainsKey(key))
			foreach (Dictionary<string, object> i in (List<object>)e[key])
				list.Add(new Item { Id = Convert.ToInt32(i["item_id"]), Quantity = Convert.ToInt32(i["quantity"]) });
		return list;
	}

	// INVLIST: u16 count and the slots.
	static void WriteList(PacketWriter w, List<Item> items)
	{
		w.WriteUInt16(items.Count);
		foreach (Item item in items)
			WriteSlot(w, item);
	}

	/// <summary>
	/// At login: the day's missions, the daily cookie and the treasure time.
	/// </summary>
	public void SendDayState(Session s)
	{
		Account a = s.Account;
		if (a.DailyEventDate != DateTime.Today)
		{
			a.DailyEventDate = DateTime.Today;
			a.DailyEvents = new int[DailyEventMax.Length];
		}
		Send(s, 117, w =>	// SC_DAILY_EVENT_DATA
		{
			w.WriteUInt8(DailyEventMax.Length);
			for (int i = 0; i < DailyEventMax.Length; i++)
			{
				w.WriteUInt8(i + 1);
				w.WriteUInt8(a.DailyEvents[i]);
				w.WriteUInt8(DailyEventMax[i]);
			}
		});
		Send(s, 137, w => w.WriteUInt32(a.Bonus));	// SC_UPDATE_BONUS
		SendDailyCookie(s);
		SendTreasureTime(s);
	}

	/// <summary>
	/// The end of a login to the lobby: the daily wheel on the day's first login
	/// (SC_DAILY_BONUS_FORCE_RECEIVE), else SC_USER_ENTER_LOBBY and the chip offers.
	/// </summary>
	public void EnterLobbyOrWheel(Session s)
	{
		Account a = s.Account;
		if (a.DailyDate == DateTime.Today)
		{
			Send(s, 17, w => w.WriteUInt8(0));	// SC_USER_ENTER_LOBBY
			OfferChips(s);
			return;
		}
		int day = DailyDay(a);
		Send(s, 116, w =>	// SC_DAILY_BONUS_FORCE_RECEIVE: the days' taken slots (0 = not yet), then their rewards
		{
			w.WriteUInt8(DailyRewards.Length);
			for (int i = 0; i < DailyRewards.Length; i++)
				w.WriteUInt8(i < day ? a.DailySlots[a.DailySlots.Count - day + i] : 0);
			foreach (int[] rewards in DailyRewards)
			{
				w.WriteUInt8(rewards.Length);
				foreach (int chips in rewards)
					w.WriteUInt32(chips);
			}
		});
	}

	// Today's place (0-based) in the run of days in a row: a run goes on from yesterday and stays on
	// its last day from the fifth on.
	static int DailyDay(Account a)
	{
		int streak = a.DailyDate == DateTime.Today.AddDays(-1) ? a.DailyStreak : 0;
		return Math.Min(streak, DailyRewards.Length - 1);
	}

	// The wheel stops on a slot of today's rewards; its chips are added. Once a day.
	void DailySelect(Session s)
	{
		Account a = s.Account;
		if (a.DailyDate == DateTime.Today)
		{
			Dialog(s, "วันนี้คุณรับรางวัลประจำวันไปแล้วค่ะ");
			return;
		}
		int day = DailyDay(a);
		if (day == 0)
			a.DailySlots.Clear();
		int slot = _Luck.Next(DailyRewards[day].Length);
		a.DailyStreak = a.DailyDate == DateTime.Today.AddDays(-1) ? a.DailyStreak + 1 : 1;
		a.DailyDate = DateTime.Today;
		a.DailySlots.Add(slot + 1);
		if (a.DailySlots.Count > DailyRewards.Length - 1)
			a.DailySlots.RemoveAt(0);
		a.Chip += DailyRewards[day][slot];
		Send(s, 115, w => w.WriteUInt8(slot + 1));	// SC_DAILY_BONUS_REWARD
		Send(s, 18, w => w.WriteUInt32(a.Chip));
		DailyEventStep(s, 0);
	}

	/// <summary>
	/// One step of a daily mission (0-based), up to its goal: SC_DAILY_EVENT_UPDATE. The step that
	/// reaches the goal gives the mission's reward (SC_UPDATE_BONUS, SC_UPDATE_CHIP, SC_UPDATE_GOLD).
	/// </summary>
	public void DailyEventStep(Session s, int index)
	{
		Account a = s.Account;
		if (a.DailyEvents[index] >= DailyEventMax[index])
			return;
		a.DailyEvents[index]++;
		Send(s, 118, w => { w.WriteUInt8(index + 1); w.WriteUInt8(a.DailyEvents[index]); w.WriteUInt8(DailyEventMax[index]); });
		if (a.DailyEvents[index] < DailyEventMax[index])
			return;
		int[] reward = DailyEventRewards[index];
		a.Chip += reward[0];
		a.Gold += reward[1];
		a.Bonus += reward[2];
		Send(s, 137, w => w.WriteUInt32(a.Bonus));
		Send(s, 18, w => w.WriteUInt32(a.Chip));
		Send(s, 19, w => w.WriteUInt32(a.Gold));
	}

	/// <summary>
	/// Chips below the chip help's figure: the day's chip help offer (SC_DIALOG_CODE 1); once it is
	/// used, chips below four times the lowest stake: the free-cookie offers (SC_FREE_COOKIE: shop,
	/// friends, video; at a game's end flagged so, and the client keeps them for the Lobby).
	/// </summary>
	public void OfferChips(Session s, int endGame = 0)
	{
		Account a = s.Account;
		if (a.ChipHelpDate != DateTime.Today && a.Chip < ChipHelpChips)
			Send(s, 1, w => w.WriteUInt8(1));
		else if (a.Chip < Costs[0] * 4)
			Send(s, 240, w => { w.WriteUInt8(1); w.WriteUInt8(1); w.WriteUInt8(1); w.WriteUInt8(endGame); });
	}

	// "day_chip_help": once a day the chips go up to the chip help's figure. SC_DIALOG_CODE 3 comes
	// first, so the client shows the aid from the chips it still holds.
	void ChipHelp(Session s, string key)
	{
		Account a = s.Account;
		if (key != "day_chip_help" || a.ChipHelpDate == DateTime.Today || a.Chip >= ChipHelpChips)
		{
			Dialog(s, "วันนี้รับความช่วยเหลือไม่ได้แล้วค่ะ");
			return;
		}
		a.ChipHelpDate = DateTime.Today;
		a.Chip = ChipHelpChips;
		Send(s, 1, w => w.WriteUInt8(3));
		Send(s, 18, w => w.WriteUInt32(a.Chip));
	}

	// The ad network's call for a watched ad (GET /ads/reward?ad=video|interstitial&user=<platform>@<username>&server=<id>):
	// a video gives its chips, an interstitial only to a player out of chips (the free-cookie offer's video); the
	// account's sessions get SC_UPDATE_CHIP. An unknown user is 404.
	void AdReward(HttpRequestEventArgs e)
	{
		string user = e.Request.QueryString["user"] ?? "";
		Account a;
		lock (Lock)
			if (Accounts.TryGetValue(user.Substring(user.IndexOf('@') + 1), out a) && (e.Request.QueryString["ad"] == "video" || a.Chip < Costs[0] * 4))
			{
				a.Chip += AdChips;
				foreach (Session s in Sessions.FindAll(x => x.Account == a))
					Send(s, 18, w => w.WriteUInt32(a.Chip));
			}
		e.Response.StatusCode = a != null ? 200 : 404;
		e.Response.Close();
	}

	// SC_UPDATE_DAILY_COOKIE {nothing to claim today, days left, the button's text}.
	void SendDailyCookie(Session s)
	{
		Account a = s.Account;
		bool received = a.CookieDays == 0 || a.CookieDate == DateTime.Today;
		Send(s, 251, w =>
		{
			w.WriteUInt8(received ? 1 : 0);
			w.WriteUInt32(a.CookieDays);
			w.WriteString(a.CookieDays == 0 ? "ซื้อคุกกี้รายวัน" : "เหลือ " + a.CookieDays + " วัน");
		});
	}

	// "buy": the pass for gold adds its days; "get": today's cookies, one day of the pass.
	void DailyCookie(Session s, string cmd)
	{
		Account a = s.Account;
		if (cmd == "buy")
		{
			if (a.Gold < CookiePassGold)
			{
				Dialog(s, "โกลด์ของคุณไม่พอค่ะ");
				return;
			}
			a.Gold -= CookiePassGold;
			a.CookieDays += CookiePassDays;
			Send(s, 19, w => w.WriteUInt32(a.Gold));
		}
		else if (cmd == "get")
		{
			if (a.CookieDays == 0 || a.CookieDate == DateTime.Today)
			{
				Dialog(s, "ไม่มีคุกกี้รายวันให้รับค่ะ");
				return;
			}
			a.CookieDays--;
			a.CookieDate = DateTime.Today;
			a.Chip += CookieChips;
			Send(s, 18, w => w.WriteUInt32(a.Chip));
			Send(s, 4102, w => { w.WriteUInt8(2); w.WriteUInt32(CookieChips); });	// SC_NOTICE_ITEM_EX: cookies
		}
		else
			return;
		SendDailyCookie(s);
	}

	// The event wheel: "update" sends the board; "wheel" takes the spin's items (and gold over an
	// unclaimed prize) and stops on a slot; "get" gives the won prize; "refresh" sells a new board.
	void Wheel(Session s, string id, string cmd)
	{
		Account a = s.Account;
		GameEvent e = Events.Find(x => x.Id == id);
		if (e == null || e.Wheel.Count == 0)
			return;
		EventWheel wheel;
		if (!a.Wheels.TryGetValue(id, out wheel))
			a.Wheels[id] = wheel = new EventWheel { Prizes = new List<Item>(e.Wheel) };
		if (cmd == "wheel")
		{
			int gold = wheel.Won > 0 ? e.WheelCost : 0;
			Item lack = e.Cond.Find(c => Count(a, c.Id) < c.Quantity);
			if (lack != null || a.Gold < gold)
			{
				Dialog(s, lack != null ? "ไอเทมสำหรับหมุนไม่พอค่ะ" : "โกลด์ของคุณไม่พอค่ะ");
				Send(s, 255, w => { w.WriteString(id); w.WriteUInt8(0); w.WriteUInt32(e.WheelCost); });	// SC_REWARD_EVENT_WHEEL: no spin
				return;
			}
			foreach (Item c in e.Cond)
				TakeItem(s, c.Id, c.Quantity);
			if (gold > 0)
			{
				a.Gold -= gold;
				Send(s, 19, w => w.WriteUInt32(a.Gold));
			}
			wheel.Won = _Luck.Next(wheel.Prizes.Count) + 1;
			Send(s, 255, w => { w.WriteString(id); w.WriteUInt8(wheel.Won); w.WriteUInt32(e.WheelCost); });	// SC_REWARD_EVENT_WHEEL
			return;
		}
		if (cmd == "get" && wheel.Won > 0)
		{
			Item prize = wheel.Prizes[wheel.Won - 1];
			wheel.Won = 0;
			GiveItem(s, prize.Id, prize.Quantity);
		}
		else if (cmd == "refresh")
		{
			if (a.Gold < e.RefreshCost)
			{
				Dialog(s, "โกลด์ของคุณไม่พอค่ะ");
				return;
			}
			a.Gold -= e.RefreshCost;
			Send(s, 19, w => w.WriteUInt32(a.Gold));
			wheel.Won = 0;
			for (int i = wheel.Prizes.Count - 1; i > 0; i--)
			{
				int j = _Luck.Next(i + 1);
				Item x = wheel.Prizes[i];
				wheel.Prizes[i] = wheel.Prizes[j];
				wheel.Prizes[j] = x;
			}
		}
		Send(s, 4104, w =>	// SC_UPDATE_EVENT_WHEEL_EX
		{
			w.WriteString(id);
			WriteList(w, wheel.Prizes);
			WriteList(w, e.Cond);
			w.WriteUInt8(wheel.Won);
			w.WriteUInt32((int)(DateTime.Today.AddDays(1) - DateTime.Now).TotalSeconds);	// the board's time left today
			w.WriteUInt32(e.RefreshCost);
			w.WriteUInt32(e.WheelCost);
		});
	}

	static int Count(Account a, int id)
	{
		int n = 0;
		foreach (Item item in a.Inventory)
			if (item.Id == id)
				n += item.Quantity;
		return n;
	}

	// Takes items from the inventory's slots of that item (SC_INVENTORY_UPDATE_EX per slot).
	void TakeItem(Session s, int id, int quantity)
	{
		List<Item> inventory = s.Account.Inventory;
		for (int i = inventory.Count - 1; i >= 0 && quantity > 0; i--)
		{
			Item item = inventory[i];
			if (item.Id != id)
				continue;
			int take = Math.Min(quantity, item.Quantity);
			item.Quantity -= take;
			quantity -= take;
			if (item.Quantity == 0)
				inventory.RemoveAt(i);
			SendSlot(s, i, item);
		}
	}
}
