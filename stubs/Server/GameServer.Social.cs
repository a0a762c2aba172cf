// Stand-in for the game server: Facebook friends' state, invites, hearts, beginner points, rankings, top-ranking user info, share token and bonus, review and achievements.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

public partial class GameServer
{
	public partial class Account
	{
		// Facebook ids this account invited, and the played friends it sent hearts to on HeartDay.
		public List<string> Invited = new List<string>();
		public List<string> Hearts = new List<string>();
		public string HeartDay = "";
		public bool Welcomed, Reviewed;
		public int LoginDays;
		public string LoginDay = "";

		public string DisplayName
		{
			get
			{
				string name = string.Join(" ", new[] { FirstName, MiddleName, LastName }.Where(n => n.Length > 0).ToArray());
				return name.Length > 0 ? name : Username;
			}
		}
	}

	public const int InviteBonus = 100, HeartBonus = 50, ShareBonus = 500;

	void RegisterSocial()
	{
		AddFriendAccounts();
		On(162, Invite);	// CS_INVITE_BONUS
		On(166, SendHearts);	// CS_BONUS_SEND_HEART
		On(161, (s, pr) =>	// CS_SHARE_BONUS {type}: the bonus for a post on the feed
		{
			pr.ReadUInt8();
			AddChip(s, ShareBonus);
			DailyEventStep(s, 1);	// the day's share mission
		});
		On(192, (s, pr) => Send(s, 4112, w => w.WriteString(Guid.NewGuid().ToString("N"))));	// CS_FB_SHARE_GET_TOKEN -> SC_FB_SHARE_TOKEN {a new token}
		On(101, (s, pr) =>	// CS_REVIEW
		{
			s.Account.Reviewed = true;
			Send(s, 242, w => w.WriteUInt8(1));	// SC_REVIEW
		});
		On(165, (s, pr) => SendServerRanking(s));	// CS_REQUEST_SERVER_RANKING
		On(164, (s, pr) =>	// CS_REQUEST_FRIEND_RANKING {username} -> that account's row, if it has one
		{
			Account a;
			if (!Accounts.TryGetValue(pr.ReadString(), out a))
				return;
			Send(s, 208, w =>	// SC_UPDATE_FRIEND_RANKING: username, honor (signed), user id, display name
			{
				w.WriteString(a.Username);
				w.WriteUInt32(a.Honor);
				w.WriteUInt32(a.UserId);
				w.WriteString(a.DisplayName);
			});
		});
		On(56, (s, pr) =>	// CS_REQUEST_TOPRANKING_USERINFO {user_id}
		{
			int id = pr.ReadUInt32();
			Account a = Accounts.Values.FirstOrDefault(x => x.UserId == id);
			if (a != null)
				Send(s, 51, w => WriteUserInfo(w, a));	// SC_USERINFO
		});
	}

	// The played friends of the friends file (GAME_FRIENDS_FILE, else stubs/Plugins/friends.json)
	// play here too: an account each, named by its Facebook id, with the honor the file gives.
	void AddFriendAccounts()
	{
		string file = Environment.GetEnvironmentVariable("GAME_FRIENDS_FILE");
		if (string.IsNullOrEmpty(file))
			file = Path.Combine(_Root, "stubs", "Plugins", "friends.json");
		var list = File.Exists(file) ? MiniJSON.Json.Deserialize(File.ReadAllText(file)) as List<object> : null;
		if (list == null)
			return;
		foreach (Dictionary<string, object> f in list.OfType<Dictionary<string, object>>())
		{
			if (!(f["played"] is bool) || !(bool)f["played"])
				continue;
			string[] name = ((string)f["name"]).Split(new[] { ' ' }, 2);
			Accounts[(string)f["id"]] = new Account
			{
				UserId = _NextUserId++, Username = (string)f["id"], FirstName = name[0], LastName = name.Length > 1 ? name[1] : "",
				Honor = f.ContainsKey("honor") ? Convert.ToInt32(f["honor"]) : 0, Welcomed = true
			};
		}
	}

	// The login's social part: the new-user post, the login-days achievement, the review flag,
	// beginner points and, for a Facebook account, its invited and hearted friends.
	void SendLoginSocial(Session s)
	{
		Account a = s.Account;
		if (!a.Welcomed)
		{
			a.Welcomed = true;
			Send(s, 209);	// SC_NEW_USER
		}
		string today = DateTime.Now.ToString("yyyy-MM-dd");
		if (a.LoginDay != today)
		{
			a.LoginDays = a.LoginDay == DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd") ? a.LoginDays + 1 : 1;
			a.LoginDay = today;
			Send(s, 241, w =>	// SC_UPDATE_ACHIEVEMENT: progress in hundredths of a percent, full at 10 days
			{
				w.WriteString("login_days");
				w.WriteUInt32(Math.Min(a.LoginDays, 10) * 1000);
			});
		}
		Send(s, 242, w => w.WriteUInt8(a.Reviewed ? 1 : 0));	// SC_REVIEW
		SendBeginnerPoint(s);
		if (a.Username.Contains(":"))
			return;
		if (a.HeartDay != today)
			a.Hearts.Clear();
		Send(s, 211, w =>	// SC_UPDATE_FACEBOOK_FRIEND
		{
			foreach (List<string> ids in new[] { a.Invited, a.Hearts })
			{
				w.WriteUInt16(ids.Count);
				foreach (string id in ids)
					w.WriteString(id);
			}
		});
	}

	// {n, n x Facebook id}: a bonus for each friend not invited before.
	void Invite(Session s, PacketReader pr)
	{
		Account a = s.Account;
		int n = pr.ReadUInt8(), added = 0;
		for (int i = 0; i < n; i++)
		{
			string id = pr.ReadString();
			if (!a.Invited.Contains(id))
			{
				a.Invited.Add(id);
				added++;
			}
		}
		AddChip(s, added * InviteBonus);
		SendBeginnerPoint(s);
	}

	// {n, n x Facebook id}: a bonus for each played friend not sent a heart today.
	void SendHearts(Session s, PacketReader pr)
	{
		Account a = s.Account;
		string today = DateTime.Now.ToString("yyyy-MM-dd");
		if (a.HeartDay != today)
		{
			a.HeartDay = today;
			a.Hearts.Clear();
		}
		int n = pr.ReadUInt8(), added = 0;
		for (int i = 0; i < n; i++)
		{
			string id = pr.ReadString();
			if (!a.Hearts.Contains(id) && Accounts.ContainsKey(id))
			{
				a.Hearts.Add(id);
				added++;
			}
		}
		AddChip(s, added * HeartBonus);
	}

	void AddChip(Session s, int chip)
	{
		if (chip <= 0)
			return;
		s.Account.Chip += chip;
		Send(s, 18, w => w.WriteUInt32(s.Account.Chip));	// SC_UPDATE_CHIP
	}

	// Experience (a finished game gives some): each full bar is a level, and the next bar is 100 longer.
	public void GainExp(Session s, int exp)
	{
		Account a = s.Account;
		int level = a.Level;
		for (a.Exp += exp; a.Exp >= a.ExpMax && a.Level < 255; a.Level++)
		{
			a.Exp -= a.ExpMax;
			a.ExpMax += 100;
		}
		Send(s, 22, w => w.WriteUInt32(a.ExpMax));	// SC_UPDATE_EXP_MAX
		Send(s, 21, w => w.WriteUInt32(a.Exp));	// SC_UPDATE_EXP
		if (a.Level != level)
			Send(s, 20, w => w.WriteUInt8(a.Level));	// SC_UPDATE_LEVEL
	}

	// The friends invited, and how many of them have since signed in (an account here).
	void SendBeginnerPoint(Session s)
	{
		Account a = s.Account;
		Send(s, 119, w =>	// SC_UPDATE_BEGINNER_POINT
		{
			w.WriteUInt8(Math.Min(a.Invited.Count, 255));
			w.WriteUInt8(Math.Min(a.Invited.Count(Accounts.ContainsKey), 255));
		});
	}

	// The players' accounts by honor, highest first: the first 50 rows, and the first three for the podium.
	void SendServerRanking(Session s)
	{
		List<Account> ranked = Accounts.Values.Where(a => !a.Bot).OrderByDescending(a => a.Honor).ThenBy(a => a.UserId).Take(50).ToList();
		List<Account> top = ranked.Take(3).ToList();
		Send(s, 210, w =>	// SC_UPDATE_SERVER_RANKING
		{
			foreach (List<Account> list in new[] { ranked, top })
			{
				w.WriteUInt8(list.Count);
				for (int i = 0; i < list.Count; i++)
				{
					w.WriteUInt32(i + 1);
					w.WriteString(list[i].Username);
					w.WriteUInt32(list[i].Honor);
				}
			}
			foreach (List<Account> list in new[] { ranked, top })
				foreach (Account a in list)
				{
					w.WriteUInt32(a.UserId);
					w.WriteString(a.DisplayName);
				}
		});
	}

	// SC_USERINFO: id, name, level, honor, the five rank counts, games, username, VIP level.
	public static void WriteUserInfo(PacketWriter w, Account a)
	{
		w.WriteUInt32(a.UserId);
		w.WriteString(a.DisplayName);
		w.WriteUInt16(a.Level);
		w.WriteUInt32(a.Honor);
		foreach (int count in a.RankCounts)
			w.WriteUInt16(count);
		w.WriteUInt32(a.PlayAll);
		w.WriteString(a.Username);
		w.WriteUInt32(0);
	}
}
