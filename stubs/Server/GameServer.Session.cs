// Stand-in for the game server: the session's own events (an outdated client, a second login of an account, the announcement, a dropped link).
using System;

public partial class GameServer
{
	public string UpdateLink = "https://links.example/update.php";

	// An outdated client (below the setting GAME_MIN_VERSION; unset: any is let in) gets
	// SC_FORCE_UPDATE {text, link} instead of a login, and the link closes.
	bool Admit(Session s, string version)
	{
		string min = Environment.GetEnvironmentVariable("GAME_MIN_VERSION");
		Version have, need;
		if (min == null || !Version.TryParse(version, out have) || !Version.TryParse(min, out need) || have >= need)
			return true;
		Send(s, 8, w => { w.WriteString("กรุณาอัปเดตเกมเป็นเวอร์ชั่น " + min); w.WriteString(UpdateLink); });
		Drop(s);
		return false;
	}

	// An account logged in again elsewhere: its other sessions get SC_DIALOG_ERROR and are closed.
	void TakeOver(Session s, Account account)
	{
		foreach (Session other in Sessions.FindAll(x => x != s && x.Account == account))
		{
			Send(other, 7, w => w.WriteString("บัญชีนี้เข้าสู่ระบบจากที่อื่น"));
			other.Account = null;
			Drop(other);
		}
		s.Account = account;
	}

	// The setting GAME_ANNOUNCE (if set) to a session after its login: SC_ANNOUNCE {text, channel 0, the server's own}.
	void Announce(Session s)
	{
		string text = Environment.GetEnvironmentVariable("GAME_ANNOUNCE");
		if (!string.IsNullOrEmpty(text))
			Send(s, 4, w => { w.WriteString(text); w.WriteUInt8(0); });
	}

	/// <summary>
	/// Closes the session's link with no word, as a lost network does.
	/// </summary>
	public void Drop(Session s)
	{
		_Http.WebSocketServices["/game"].Sessions.CloseSession(s.Socket.ID);
	}
}
