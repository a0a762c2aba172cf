// Stand-in for the game server: the session's own events (an outdated client, a second login of an account, announcements, a dropped link).
using System;

public partial class GameServer
{
	// The lowest client version let in (null: any); an older client is told to update.
	public string MinVersion;
	public string UpdateLink = "https://links.example/update.php";

	// An outdated client gets SC_FORCE_UPDATE {text, link} instead of a login, and the link closes.
	bool Admit(Session s, string version)
	{
		Version have, need;
		if (MinVersion == null || !Version.TryParse(version, out have) || !Version.TryParse(MinVersion, out need) || have >= need)
			return true;
		Send(s, 8, w => { w.WriteString("กรุณาอัปเดตเกมเป็นเวอร์ชั่น " + MinVersion); w.WriteString(UpdateLink); });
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

	/// <summary>
	/// A line to every logged-in player (SC_ANNOUNCE {text, channel}); channel 0 is the server's own.
	/// </summary>
	public void Announce(string text, int channel = 0)
	{
		lock (Lock)
			foreach (Session s in Sessions.FindAll(x => x.Account != null))
				Send(s, 4, w => { w.WriteString(text); w.WriteUInt8(channel); });
	}

	/// <summary>
	/// Closes the session's link with no word, as a lost network does.
	/// </summary>
	public void Drop(Session s)
	{
		_Http.WebSocketServices["/game"].Sessions.CloseSession(s.Socket.ID);
	}
}
