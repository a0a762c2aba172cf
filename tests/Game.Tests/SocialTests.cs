/*
 * Tests Facebook login, the friend panel's played and unplayed tabs, invites, hearts, beginner
 * points, share posts, the review prompt and the daily share rule. All of these run against the
 * in-process server and its fixture friends 100001 to 100004. Text and Rows are shared with
 * RankingTests. Text takes the first line of Host.Show and returns what follows the first ': '.
 * Rows lets a frame pass so that rows destroyed this frame are gone before it lists the child
 * names. Flows end by polling the client user with World.Until and then checking World.Account on
 * the server.
 */
using System;
using System.IO;
using System.Linq;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SocialTests
{
	const string Friend = "info_data/friend/root";

	static User User { get { return Game.Instance.GetUser(); } }

	static string Today { get { return DateTime.Now.ToString("yyyy-MM-dd"); } }

	internal static string Text(string path)
	{
		// For example, a first line "point: 1,200" gives "1,200", and a line without ": " gives an
		// empty string.
		string line = Host.Show(path).Split('\n')[0];
		int i = line.IndexOf(": ");
		return i < 0 ? "" : line.Substring(i + 2).Trim();
	}

	// The rows (their names) of a list, once this frame's destroyed rows are gone.
	internal static string[] Rows(string path)
	{
		World.Frames(1);
		return GameObject.Find(path).transform.Cast<Transform>().Select(t => t.name).ToArray();
	}

	static void OpenFriends(int tab)
	{
		// This opens the friend panel; tab 0 lists unplayed friends and tab 1 played ones.
		Host.Call("bar_down", "BarDownController.OnClickFree");
		Host.Call(Friend, "UIFriend.OnSelectTab", tab.ToString());
	}

	[Fact]
	public void FacebookLoginReachesTheLobbyAndFailsWithTheDialogWhenNoUserIsNamed()
	{
		World.ToLobby(facebook: true);
		Assert.Equal(World.UserId, User.Data.username);
		Assert.Equal("facebook", PlayerPrefs.GetString("LoginMode"));
		Assert.Equal("Tester", World.Account.FirstName);

		World.ToLogin();
		// With no user named in GAME_USER_ID, the Facebook login fails with a dialog whose text
		// ends in [0], and the game stays on Login.
		Environment.SetEnvironmentVariable("GAME_USER_ID", null);
		Host.Tap("login/root/bg_ui/play");
		Host.Tap("popup_login/root/facebook");
		Assert.True(World.Until(() => Text("msg_box/text").EndsWith("[0]")));
		Assert.False(FB.IsLoggedIn);
		Assert.Equal("Login", World.Scene);
	}

	[Fact]
	public void FriendsListThePlayedAndUnplayedTabsWithSearchAndSelectAll()
	{
		World.ToLobby(facebook: true);
		OpenFriends(0);
		// Unplayed friends are 100003 and 100004, and both start selected, so 2 of 50 invite slots
		// are used.
		Assert.Equal(new[] { "100003", "100004" }, Rows(Friend + "/unplayed/list"));
		Assert.Equal("Niran Thongdee", Text(Friend + "/unplayed/list/100003/root/name"));
		Assert.Equal("2/50", Text(Friend + "/_DisplaySelect"));
		Host.Call(Friend, "UIFriend.OnSelectTab", "1");
		Assert.Equal(new[] { "100001", "100002" }, Rows(Friend + "/played/list"));
		// The search keeps only the played friend that matches "mal".
		Host.Call(Friend, "UIFriend.OnInputChange", "mal");
		Assert.Equal(new[] { "100002" }, Rows(Friend + "/played/list"));
		Host.Tap(Friend + "/_SelectAll");
		Host.Call(Friend, "UIFriend.OnSelectedAllChange", Friend + "/_SelectAll");
		// After the select-all tap and its handler, no friend is selected.
		Assert.Equal("0/50", Text(Friend + "/_DisplaySelect"));
	}

	[Fact]
	public void InviteRequestsTheUnplayedFriendsKeepsThemForTheDayAndEarnsTheBonus()
	{
		World.ToLobby(facebook: true);
		OpenFriends(0);
		Host.Call(Friend, "UIFriend.DoSendInvite");
		// Invited ids are stored under "Invite" plus the username, dated by InviteDay, so they
		// stay off the list for the rest of the day.
		Assert.Equal("100003,100004", PlayerPrefs.GetString("Invite" + World.UserId));
		Assert.Equal(Today, PlayerPrefs.GetString("InviteDay"));
		Assert.Empty(Rows(Friend + "/unplayed/list"));
		// The login's new-user post earned its share bonus first.
		Assert.True(World.Until(() => User.Data.chip == 5000 + GameServer.ShareBonus + 2 * GameServer.InviteBonus));
		Assert.Equal(new[] { "100003", "100004" }, World.Account.Invited);
	}

	[Fact]
	public void HeartsToThePlayedFriendsHideThemAndTheServerKeepsThemForTheDay()
	{
		World.ToLobby(facebook: true);
		OpenFriends(1);
		Host.Call(Friend, "UIFriend.DoSendInvite");
		// On the played tab the same send gives hearts instead; both friends are flagged
		// PLAYED_HIDE and leave the list.
		Assert.Equal(2, User.FacebookFriends.Count(f => f._Flag == User.FacebookFriend.FilterMode.PLAYED_HIDE));
		Assert.Empty(Rows(Friend + "/played/list"));
		// 5000 starting chips, plus the login's share bonus, plus one heart bonus per friend.
		Assert.True(World.Until(() => User.Data.chip == 5000 + GameServer.ShareBonus + 2 * GameServer.HeartBonus));
		Assert.Equal(new[] { "100001", "100002" }, World.Account.Hearts);
		Assert.Equal(Today, World.Account.HeartDay);
	}

	[Fact]
	public void BeginnerPointsCountTheInvitesOnTheBeginnerPages()
	{
		World.ToLobby(facebook: true);
		OpenFriends(0);
		// One frame passes before the beginner pages are read.
		World.Frames(1);
		Assert.StartsWith("ชวนเพื่อน", Text(Friend + "/_Beginner/0/text_desc"));
		Assert.Equal("0", Text(Friend + "/_Beginner/_BeginnerInvite"));
		Host.Call(Friend, "UIFriend.DoSendInvite");
		// BeginnerPoint[0] counts the two invites.
		Assert.True(World.Until(() => User.BeginnerPoint[0] == 2));
		Assert.Equal("2", Text(Friend + "/_Beginner/_BeginnerInvite"));
		Host.Call(Friend + "/_Beginner", "UIBeginner.OnNext");
		Assert.Equal("0", Text(Friend + "/_Beginner/_BeginnerAccept"));
		// The second page's accept counter is 0 and its accept_15 mark stays hidden.
		Assert.False(ResManage.ui_friend.transform.Find("_Beginner/1/accept_15").gameObject.activeSelf);
	}

	[Fact]
	public void NewUserAndLevelUpPostsEarnTheShareBonusAndShareAndCaptureWriteImages()
	{
		World.ToLobby(facebook: true);
		// The new-user post after login earns the first share bonus.
		Assert.True(World.Until(() => User.Data.chip == 5000 + GameServer.ShareBonus));
		lock (World.Server.Lock)
			World.Server.GainExp(World.Session, 100);
		Assert.True(World.Until(() => User.Data.level == 2 && User.Data.chip == 5000 + 2 * GameServer.ShareBonus));
		Assert.Equal(2, PlayerPrefs.GetInt("ShareCount"));

		SocialManage.ShareImage();
		Assert.True(World.Until(() => File.Exists(Path.Combine(Application.persistentDataPath, "screen.png"))));
		// The button and CaptureScreen share one object; tapping it writes a slave*.png into a
		// Pictures folder reached relative to persistentDataPath.
		new GameObject("capture", typeof(UIObjectButton), typeof(CaptureScreen));
		World.Frames(1);
		Host.Tap("capture");
		string pictures = Path.Combine(Application.persistentDataPath, "../../../../Pictures/SlaveScreenshot");
		Assert.True(World.Until(() => Directory.Exists(pictures) && Directory.GetFiles(pictures, "slave*.png").Length > 0));
	}

	[Fact]
	public void AShareLinkPostThatSucceedsShowsItsDialogOnce()
	{
		World.ToLobby(facebook: true);
		SocialManage.DoRequestShareToken();
		// A successful share shows its confirmation; once it is dismissed, no second box appears.
		Assert.True(World.Until(() => Game.Instance.GetUIMessageBox().GetVisible() && Text("msg_box/text") == "ระบบทำการแชร์ เรียบร้อยแล้ว"));
		Host.Tap("msg_box/button1");
		World.Frames(2);
		Assert.False(Game.Instance.GetUIMessageBox().GetVisible());
	}

	[Fact]
	public void ReviewShowsInTheLobbyAfterThreeFinishedGamesAndReviewingTellsTheServer()
	{
		using (new PlayTests())	// the table's short waits
		{
			PlayTests.Dealt();
			for (int game = 1; game <= 3; game++)
			{
				PlayTests.PlayUntil(() => User.Stat.play_all == game);	// SC_USER_STAT after the result
				Assert.Null(GameObject.Find("progress"));	// no login bar (and its input freeze) over the table
				// Continue is pressed only between games; after the third game the result screen
				// is closed instead.
				if (game < 3)
					Host.Call("camera", "UIPlay.DoButtonContinue");
			}
			Assert.True(World.Until(() => GameObject.Find("ui_result") != null));
			Host.Tap("ui_result/root/close");
			// Three finished games bring the review prompt into the lobby.
			Assert.True(World.Until(() => World.Scene == "Lobby" && GameObject.Find("review") != null));
		}
		Host.Call("review", "UIReview.DoSendMail");
		Assert.StartsWith("mailto:support@studio.example", Host.OpenedUrls.Last());
		Host.Call("review", "UIReview.DoReview");
		Assert.EndsWith("review.php", Host.OpenedUrls.Last());
		// The flag is reset so that the poll waits for DoReview's exchange with the server to set
		// it again; the server account then records the review.
		Game.Instance.reviewNeverShow = false;
		Assert.True(World.Until(() => Game.Instance.reviewNeverShow));
		Assert.True(World.Account.Reviewed);
		Assert.Null(GameObject.Find("review"));
	}

	// Rules

	[Fact]
	public void FriendFiltersSplitPlayedUnplayedAndHiddenAndTheTabsListOnlyTheirOwn()
	{
		// This stays on the Login scene and sets up the user and the Facebook login by hand.
		World.ToLogin();
		Game.Instance.NewUser(new User.UserData { username = World.UserId });
		FB.LogInWithReadPermissions();
		// 100003, invited today, is left out; 100002, passed in the hidden list, becomes
		// PLAYED_HIDE.
		PlayerPrefs.SetString("InviteDay", Today);
		PlayerPrefs.SetString("Invite" + World.UserId, "100003");
		Game.getLoginController().RequestFacebookFriend(new string[0], new[] { "100002" });
		Assert.Equal(new[] { "100001:PLAYED", "100002:PLAYED_HIDE", "100004:UNPLAYED" }, User.FacebookFriends.Select(f => f._ID + ":" + f._Flag));
		// The unplayed total still counts 2, including the friend invited today.
		Assert.Equal(2, User.FacebookFriendUnPlayedsMax);

		UIFriend ui = ResManage.ui_friend;
		ui.Open();
		ui.OnSelectTab((int)UIFriend.TabIndex.PLAYED);
		Assert.Equal(new[] { "100001" }, Rows(Friend + "/played/list"));
		ui.OnSelectTab((int)UIFriend.TabIndex.UNPLAYED);
		// The search ignores case: "PRA" matches 100004, and "som" matches no unplayed friend.
		ui.OnInputChange("PRA");
		Assert.Equal(new[] { "100004" }, Rows(Friend + "/unplayed/list"));
		ui.OnInputChange("som");
		Assert.Empty(Rows(Friend + "/unplayed/list"));
	}

	[Fact]
	public void InvitesAreCappedAtMaxInviteAndKeptOnlyForTheirDay()
	{
		World.ToLogin();
		Game.Instance.NewUser(new User.UserData { username = World.UserId });
		FB.LogInWithReadPermissions();
		Game.getLoginController().RequestFacebookFriend(new string[0], new string[0]);
		// With a cap of one, 100003 is selected on open, so checking 100004 is undone and it is
		// not added to the invites.
		UIFriend._MaxInvite = 1;
		ResManage.ui_friend.Open();
		Assert.Equal("1/1", Text(Friend + "/_DisplaySelect"));
		Toggle second = GameObject.Find(Friend + "/unplayed/list/100004/root/mark").GetComponent<Toggle>();
		second.isOn = true;
		ResManage.ui_friend.OnCheckedFriend(second);
		Assert.False(second.isOn);
		Assert.False(ResManage.ui_friend.FindInvite("100004"));

		PlayerPrefs.SetString("Invite" + World.UserId, "a,b");
		PlayerPrefs.SetString("InviteDay", Today);
		SocialManage.InviteTokenData data = SocialManage.GetAlreadyInviteToken();
		// Stored ids come back quoted and comma-joined: "a,b" becomes 'a','b' with a count of 2.
		Assert.Equal("'a','b'", data._Data);
		Assert.Equal(2, data._Count);
		// A stale InviteDay returns null and deletes the stored invites.
		PlayerPrefs.SetString("InviteDay", DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd"));
		Assert.Null(SocialManage.GetAlreadyInviteToken());
		Assert.False(PlayerPrefs.HasKey("Invite" + World.UserId));
	}

	[Fact]
	public void IsShareAllowTakesThreePostsADayAndANewDayStartsOver()
	{
		World.Fresh();
		// Three posts are allowed in one day; the fourth is refused, whatever its kind.
		for (int i = 0; i < 3; i++)
		{
			Assert.True(Game.IsShareAllow("levelup"));
			Game.UpdateShareCount();
		}
		Assert.False(Game.IsShareAllow("newuser"));
		// Backdating ShareDay starts a new day, so posting is allowed again and the count restarts
		// at 1.
		PlayerPrefs.SetString("ShareDay", DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd"));
		Assert.True(Game.IsShareAllow("newuser"));
		Game.UpdateShareCount();
		Assert.Equal(1, PlayerPrefs.GetInt("ShareCount"));
	}
}
