// Stand-in for the game server: an inbox per account (a gift, a text, a match result) and the event codes it knows.
using System;
using System.Collections.Generic;
using MiniJSON;

public partial class GameServer
{
	public partial class Account
	{
		// Made with the welcome mails on first use (see MailsOf).
		public List<Mail> Mails;
		public List<string> UsedCodes = new List<string>();
	}

	/// <summary>
	/// One mail. A gift holds ItemId/Quantity (and Gold/Chip), taken once (Received); a "result"
	/// mail holds the seats of a finished match in Result.
	/// </summary>
	public class Mail
	{
		public int Id, ItemId, Quantity, Gold, Chip;
		public string From = "", Icon = "", Type = "", Subject = "", Msg, Url, Created = DateTime.Now.ToString("yyyy-MM-dd HH:mm");
		public bool Read, Received;
		public List<Dictionary<string, object>> Result;

		// The content as the client reads it: the result's seats, else msg, url, item, gold, chip, received.
		public string Content()
		{
			if (Type == "result")
				return Json.Serialize(Result);
			var c = new Dictionary<string, object>();
			if (Msg != null)
				c["msg"] = Msg;
			if (Url != null)
				c["url"] = Url;
			if (ItemId > 0)
				c["item"] = new Dictionary<string, object> { { "item_id", ItemId }, { "quantity", Quantity } };
			if (Gold > 0)
				c["gold"] = Gold;
			if (Chip > 0)
				c["chip"] = Chip;
			if (ItemId > 0 || Gold > 0 || Chip > 0)
				c["received"] = Received;
			return Json.Serialize(c);
		}
	}

	/// <summary>
	/// An event code's reward: an item and quantity, or gold.
	/// </summary>
	public class EventCode
	{
		public int ItemId, Quantity, Gold;
	}

	public const int InboxMax = 50;
	// The event codes this server accepts, each once per account.
	public readonly Dictionary<string, EventCode> EventCodes = new Dictionary<string, EventCode>
	{
		{ "SLAVE", new EventCode { ItemId = 1001, Quantity = 2 } },
		{ "GOLD5", new EventCode { Gold = 5 } },
	};
	int _NextMailId = 1;

	void RegisterInbox()
	{
		On(102, (s, pr) => SendInbox(s));	// CS_REQUEST_INBOX {page}
		On(103, (s, pr) =>	// CS_READ_INBOX {id}: no reply
		{
			Mail m = FindMail(s, pr.ReadUInt32());
			if (m != null)
				m.Read = true;
		});
		On(105, (s, pr) =>	// CS_DELETE_INBOX {n, ids}: the new count, then the list the client keeps
		{
			int n = pr.ReadUInt16();
			for (int i = 0; i < n; i++)
				MailsOf(s.Account).Remove(FindMail(s, pr.ReadUInt32()));
			SendInboxNotify(s);
			SendInbox(s);
		});
		On(106, (s, pr) => TakeMail(s, FindMail(s, pr.ReadUInt32())));	// CS_GET_INBOX_ITEM {id}
		On(104, (s, pr) => UseEventCode(s, pr.ReadString()));	// CS_SEND_EVENT_CODE {code}
	}

	public List<Mail> MailsOf(Account a)
	{
		if (a.Mails == null)
		{
			a.Mails = new List<Mail>();
			Put(a.Mails, new Mail { From = "ทีมงาน", Icon = "gift", Subject = "ของขวัญต้อนรับ", Msg = "ยินดีต้อนรับสู่เกม รับของขวัญได้เลย", ItemId = 1001, Quantity = 2, Gold = 10 });
			Put(a.Mails, new Mail { From = "ทีมงาน", Icon = "news", Subject = "ข่าวสาร", Msg = "ติดตามข่าวสารได้ที่เว็บไซต์", Url = "https://links.example/news.php" });
			var seats = new List<Dictionary<string, object>>();
			for (int i = 0; i < 4; i++)
				seats.Add(new Dictionary<string, object>
				{
					{ "seat", i + 1 }, { "chip", (1 - i) * 100 }, { "chip_ex", 0 }, { "protect_chip", 0 },
					{ "username", i == 0 ? a.Username : "bot:" + (i + 1) }, { "weight", new List<object> { 2 - i, 1 - i } },
					{ "rank", new List<object> { Ranks[i], Ranks[i] } },
				});
			Put(a.Mails, new Mail { From = "ระบบ", Icon = "result", Type = "result", Subject = "ผลการเล่นล่าสุด", Result = seats });
		}
		return a.Mails;
	}

	static readonly string[] Ranks = { "king", "queen", "vslave", "slave" };

	void Put(List<Mail> mails, Mail m)
	{
		m.Id = _NextMailId++;
		mails.Add(m);
		if (mails.Count > InboxMax)
			mails.RemoveAt(0);
	}

	Mail FindMail(Session s, int id)
	{
		return MailsOf(s.Account).Find(m => m.Id == id);
	}

	// SC_UPDATE_INBOX_NOTIFY {unread, mails}.
	public void SendInboxNotify(Session s)
	{
		List<Mail> mails = MailsOf(s.Account);
		Send(s, 243, w =>
		{
			w.WriteUInt8(mails.FindAll(m => !m.Read).Count);
			w.WriteUInt8(mails.Count);
		});
	}

	// SC_UPDATE_INBOX {n, mails, max}.
	void SendInbox(Session s)
	{
		List<Mail> mails = MailsOf(s.Account);
		Send(s, 244, w =>
		{
			w.WriteUInt8(mails.Count);
			foreach (Mail m in mails)
			{
				w.WriteUInt32(m.Id);
				w.WriteString(m.From);
				w.WriteString(m.Icon);
				w.WriteString(m.Type);
				w.WriteString(m.Subject);
				w.WriteString(m.Content());
				w.WriteUInt8(m.Read ? 1 : 0);
				w.WriteString(m.Created);
			}
			w.WriteUInt32(InboxMax);
		});
	}

	// The mail's attachment, once: the item (with its notice), the gold and the chips.
	void TakeMail(Session s, Mail m)
	{
		if (m == null || m.Received || (m.ItemId == 0 && m.Gold == 0 && m.Chip == 0))
		{
			Dialog(s, "ไม่มีของให้รับในข้อความนี้ค่ะ");
			return;
		}
		m.Received = m.Read = true;
		if (m.ItemId > 0)
			GiveItem(s, m.ItemId, m.Quantity);
		AddGold(s, m.Gold);
		AddChip(s, m.Chip);
		if (m.Chip > 0)
			Send(s, 4102, w => { w.WriteUInt8(2); w.WriteUInt32(m.Chip); });	// SC_NOTICE_ITEM_EX: cookies
	}

	// Gold with SC_UPDATE_GOLD and its notice (SC_NOTICE_ITEM_EX).
	void AddGold(Session s, int gold)
	{
		if (gold <= 0)
			return;
		s.Account.Gold += gold;
		Send(s, 19, w => w.WriteUInt32(s.Account.Gold));
		Send(s, 4102, w => { w.WriteUInt8(1); w.WriteUInt32(gold); });
	}

	// A code of the list not used yet by this account gives its reward; the answer is a dialog.
	void UseEventCode(Session s, string code)
	{
		code = code.Trim().ToUpperInvariant();
		EventCode reward;
		if (!EventCodes.TryGetValue(code, out reward))
			Dialog(s, "รหัสกิจกรรมไม่ถูกต้องค่ะ");
		else if (s.Account.UsedCodes.Contains(code))
			Dialog(s, "คุณใช้รหัสนี้ไปแล้วค่ะ");
		else
		{
			s.Account.UsedCodes.Add(code);
			if (reward.ItemId > 0)
				GiveItem(s, reward.ItemId, reward.Quantity);
			AddGold(s, reward.Gold);
			Dialog(s, "ได้รับรางวัลจากรหัสกิจกรรมแล้วค่ะ");
		}
	}
}
