/*
 * Drives the lobby's ranking board end to end through Host calls against the in-process game
 * server, and checks one rule, the season countdown. Each flow first sets the server-side account
 * under World.Server.Lock. It then triggers UI handlers by name and polls with World.Until,
 * because the server's replies arrive over later frames. Screen text and list rows are read
 * through SocialTests.Text and SocialTests.Rows, so the hierarchy paths used here must match what
 * those helpers expect.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class RankingTests
{
	/// <summary>
	/// Root of the ranking panel; the podium sits under /top and the two boards under /server/list
	/// and /friend/list, where rows are named by username.
	/// </summary>
	const string Ranking = "info_data/ranking/root";
	/// <summary>
	/// Key shared by the GameSocial achievement dictionary and the console lines checked below.
	/// </summary>
	const string LoginDays = "login_days";

	/// <summary>
	/// Read on every access, so each test sees the user of its own session rather than a captured
	/// one.
	/// </summary>
	static User User { get { return Game.Instance.GetUser(); } }

	[Fact]
	public void RankingsListTheServerAndFriendRowsByHonorAndThePodiumOpensTheUserInfo()
	{
		World.ToLobby(facebook: true);
		// The account is shared with the server, so writes to it go under the server's lock.
		lock (World.Server.Lock)
			World.Account.Honor = 100;	// above the many new accounts of the other tests
		Host.Call("bar_down", "BarDownController.OnClickServerRanking");
		// Polled because the board fills only after the server answers.
		Assert.True(World.Until(() => SocialTests.Text(Ranking + "/top/1/name") == "Somchai Jaidee"));
		Assert.Equal("Malee Suksan", SocialTests.Text(Ranking + "/top/2/name"));
		// Expected points go through Helper.Number so they use the same formatting as the panel's
		// text.
		Assert.Equal(Helper.Number(1200), SocialTests.Text(Ranking + "/server/list/100001/point"));
		Assert.Contains(World.UserId, SocialTests.Rows(Ranking + "/server/list"));

		Host.Call(Ranking, "UIRanking.OnSelectTab", "1");
		// Tab 1 is the friend board; its three rows are the two fixture friends plus the player.
		Assert.True(World.Until(() => User.FriendsRanking != null && User.FriendsRanking.Count == 3));
		// With 1200, 300 and 100 honor, sorting by _Rank puts 100001 first, 100002 second and the
		// player last.
		Assert.Equal(new[] { "100001", "100002", World.UserId }, User.FriendsRanking.OrderBy(r => r._Rank).Select(r => r._Username));
		Assert.Equal(World.Account.UserId, User.FriendsRanking.Single(r => r._Username == World.UserId)._UserID);
		Assert.Equal(Helper.Number(300), SocialTests.Text(Ranking + "/friend/list/100002/point"));

		// Asks for the stats of podium slot 1; the info panel then shows that player's 1200 honor.
		Host.Call(Ranking, "UIRanking.DoShowStat", "1");
		Assert.True(World.Until(() => SocialTests.Text("ui_user_info/root/honor") == Helper.Number(1200)));
		Assert.Equal("Somchai Jaidee", SocialTests.Text("ui_user_info/root/name"));
	}

	[Fact]
	public void AServerRankingUpdateRebuildsTheBoardInRankOrder()
	{
		World.ToLobby(facebook: true);
		lock (World.Server.Lock)
			World.Account.Honor = 100;
		Host.Call("bar_down", "BarDownController.OnClickServerRanking");
		// Waits for the player's own row, then snapshots the row order for comparison after the
		// refresh.
		Assert.True(World.Until(() => SocialTests.Rows(Ranking + "/server/list").Contains(World.UserId)));
		string[] rows = SocialTests.Rows(Ranking + "/server/list");
		Assert.True(rows.Length >= 3);
		lock (World.Server.Lock)
			World.Account.Honor = 150;
		// A direct request makes the server send the board again with the raised honor.
		GameNetwork.GetInstance().GetRemote().GetPacket().SendRequestServerRanking();
		Assert.True(World.Until(() => SocialTests.Text(Ranking + "/server/list/" + World.UserId + "/point") == Helper.Number(150)));
		// Only the player's point changed, so the rebuilt board keeps the same rows in the same
		// order.
		Assert.Equal(rows, SocialTests.Rows(Ranking + "/server/list"));
	}

	[Fact]
	public void TheServersAchievementReachesGameSocialAndTheBarOpensItsScreens()
	{
		// Toast and GameSocial calls log to the console; restoring the writer in finally keeps a
		// failed assertion from leaving later tests writing into this buffer.
		var output = new StringWriter();
		TextWriter console = Console.Out;
		Console.SetOut(output);
		try
		{
			World.ToLobby();
			// The login-days value of 10 must already have reached GameSocial by the time the
			// lobby is reached.
			Assert.Equal(10.0, Pritaza.GameSocial.Achievements[LoginDays]);
			Host.Call("bar_down", "BarDownController.OnClickAchievement");
			Host.Call("bar_down", "BarDownController.OnClickLeaderboard");
		}
		finally
		{
			Console.SetOut(console);
		}
		Assert.Contains("[Toast] Update : " + LoginDays, output.ToString());
		Assert.Contains("[GameSocial] achievement " + LoginDays + ": 10", output.ToString());
		Assert.Contains("[GameSocial] leaderboards: 0", output.ToString());
	}

	// Rules

	[Fact]
	public void TheSeasonCountdownEndsAtMidnightOfTheSixteenthOrTheFirst()
	{
		World.Fresh();
		var ranking = new GameObject("ranking").AddComponent<UIRanking>();
		// GetRemainTime is non-public, so it is invoked by reflection; it returns the seconds left
		// in the season.
		var remain = (double)typeof(UIRanking).GetMethod("GetRemainTime", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(ranking, null);
		// Adding 30 s moves an end that falls just short of midnight onto the new day. For
		// example, on the 10th the end is the 16th at 00:00; on the 20th of December it is January
		// 1st, which AddMonths(1).Month gives as 1.
		DateTime now = DateTime.Now, end = now.AddSeconds(remain + 30);
		Assert.Equal(now.Day <= 15 ? 16 : 1, end.Day);
		Assert.Equal(now.Day <= 15 ? now.Month : now.AddMonths(1).Month, end.Month);
		Assert.Equal(0, end.Hour);
		Assert.Equal(0, end.Minute);
	}
}
