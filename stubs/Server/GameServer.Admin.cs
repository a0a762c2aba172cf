// Stand-in for the game server: the "gm" permission for the accounts its settings mark gm.
using System;
using System.Collections.Generic;

public partial class GameServer
{
	// Account usernames with the "gm" permission: GAME_GM_USERS, split by commas (a guest is "guest:<id>").
	public readonly List<string> GmUsers = new List<string>((Environment.GetEnvironmentVariable("GAME_GM_USERS") ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries));

	void SendUserPerm(Session s)
	{
		if (GmUsers.Contains(s.Account.Username))
			Send(s, 247, w => { w.WriteUInt8(1); w.WriteString("gm"); });	// SC_UPDATE_USER_PERM
	}
}
