/*
 * Drives the daily features through the lobby UI against the test server, and also checks a few
 * rules offline. Those features are the login wheel, daily missions, the chip help, the cookie
 * pass, free-cookie offers, rewarded videos, event wheels and the notice toasts. The job tests
 * reach the lobby through World.ToLobby or InventoryTests.ToLobby, then tap paths and wait with
 * World.Until. Server-side state is read or changed only under World.Server.Lock. The offline rule
 * tests build just enough state, either with OfflineLobby or with Offline plus World.Fresh, and
 * then call components or Remote handlers directly. Dialog, Spin and OffSlot are shared by both
 * groups to read message boxes, run wheels to their stop and measure where a wheel landed.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class DailyTests {
	static string Tmp(string path) {
		return GameObject.Find(path).GetComponent<TMPro.TextMeshPro>().text;
	}

	static string Text(string path) {
		return GameObject.Find(path).GetComponent<Text>().text;
	}

	// The box's text, then a tap on its button (0 or 1).
	static string Dialog(int button) {
		// Waits until the box is visible, so the text is read from the current message. The tap
		// closes it and may queue the next one.
		Assert.True(World.Until(() => Game.Instance.GetUIMessageBox().GetVisible()));
		string text = Tmp("msg_box/text");
		Host.Tap("msg_box/button" + (button + 1));
		return text;
	}

	// A child that is there, without making a blank of that name.
	static Transform Child(string parent, string name) {
		// Looks through the direct children with a LINQ scan and returns null when no child has
		// that name.
		return GameObject.Find(parent).transform.Cast<Transform>().FirstOrDefault(t => t.name == name);
	}

	// Frames until done (a wheel turns by frames, not by time).
	static void Spin(System.Func<bool> done) {
		// The loop is capped at 3000 frames of 1/30 s, about 100 simulated seconds. The assert
		// after it fails the test if the wheel has not stopped by then.
		for (int i = 0; i < 3000 && !done(); i++)
			Host.Frame(1f / 30f);
		Assert.True(done());
	}

	// The wheel's angle off the middle of a slot's 45-degree sector.
	static float OffSlot(string wheel, int slot) {
		float z = GameObject.Find(wheel).transform.eulerAngles.z;
		// Maps the angle into [-180, 180). C# % keeps the sign of a negative operand, so 540 is
		// added before the second %. For example, z = 10 and slot 7 gives 10 - 315 = -305, then
		// -305 % 360 = -305, then +540 = 235, then % 360 = 235, then -180 = 55.
		return ((z - slot * 45f) % 360f + 540f) % 360f - 180f;
	}

	// ---- Jobs ----

	[Fact]
	public void TheDaysFirstLoginSpinsTheWheelForItsChipsAndTheSecondGoesToTheLobby() {
		World.ToLobby(dailyWheel: true);
		UILobby lobby = Camera.main.GetComponent<UILobby>();
		Assert.Equal(UILobby.SceneState.DAILY, lobby.currentSceneState);
		User user = Game.Instance.GetUser();
		Host.Tap("camera/_DailyBonus/daily_wheel/roll");
		Assert.True(World.Until(() => Game.Instance.dailyUserData[0]._Select > 0));
		// _Select is 1-based, so the slot index is one less. The expected balance is the 5000
		// starting chips this test assumes plus that slot's reward on day 0.
		int slot = Game.Instance.dailyUserData[0]._Select - 1, chips = 5000 + GameServer.DailyRewards[0][slot];
		// The day's first entry is a mission: its reward is energy.
		Assert.True(World.Until(() => user.Data.chip == chips && user.DailyEvents[0]._Val == 1 && user.Data.bonus == 30));
		Spin(() => GameObject.Find("button_get(Clone)") != null);
		Assert.Equal(Helper.changeWheelBonus(GameServer.DailyRewards[0][slot], 1) + " คุกกี้", Tmp("camera/_DailyBonus/card/root/text"));
		// The wheel must stop within half of a 45-degree sector on either side of the slot's
		// middle. The upper bound is 22.6 to leave a little margin at the edge.
		Assert.InRange(OffSlot("camera/_DailyBonus/daily_wheel/roll/wheel", slot), -22.5f, 22.6f);
		Host.Tap("button_get(Clone)");
		Assert.True(World.Until(() => lobby.currentSceneState == UILobby.SceneState.NONE && GameObject.Find("lobby") != null));

		// The second login reuses the same user id through GAME_USER_ID. This makes it the same
		// day's second entry, so no wheel is offered and the balance from the first spin is kept.
		string id = World.UserId;
		World.ToLobby(dailyWheel: true, setup: () => System.Environment.SetEnvironmentVariable("GAME_USER_ID", id));
		Assert.Equal(UILobby.SceneState.NONE, Camera.main.GetComponent<UILobby>().currentSceneState);
		Assert.Null(Game.Instance.dailyUserData);
		Assert.Equal(chips, Game.Instance.GetUser().Data.chip);
	}

	[Fact]
	public void DailyMissionsShowAndTheChipHelpTopsUpThenQuickJoins() {
		// With 300 chips the account has too few for the chip help threshold, which the next
		// dialog reports as 600.
		InventoryTests.ToLobby(a => a.Chip = 300);
		User user = Game.Instance.GetUser();
		Assert.Equal(new[] { "0/1", "0/1" }, user.DailyEvents.Select(e => e._Val + "/" + e._ValMax));
		Host.Call("camera", "UILobby.OnOpenEvent");
		Assert.Equal("เล่นเกมต่อเนื่อง", Tmp("info_data/daily_event/box/0/head"));
		Assert.Equal("0/1", Tmp("info_data/daily_event/box/1/collect"));
		// Advances the server's daily event for this session under the lock. The lobby should then
		// show 1/1 without a reload.
		lock (World.Server.Lock)
			World.Server.DailyEventStep(World.Session, 1);
		Assert.True(World.Until(() => Tmp("info_data/daily_event/box/1/collect") == "1/1"));

		// Fewer chips than four of the lowest stake: the day's chip help, then a quick join.
		Assert.StartsWith("คุณเหลือต่ำกว่า 600 คุกกี้", Dialog(0));
		// The help brings the balance up to the threshold: 600 - 300 = 300. That matches the 600
		// checked once the quick join has reached Play.
		Assert.Equal("วันนี้คุณได้รับการช่วยเหลือ 300 คุกกี้", Dialog(0));
		Assert.True(World.Until(() => World.Scene == "Play" && Game.Instance.GetRoom() != null));
		Assert.Equal(600, user.Data.chip);
		Host.Call("camera", "UIPlay.OnOut");
		Assert.True(World.Until(() => World.Scene == "Lobby"));
	}

	[Fact]
	public void TheDailyCookiePassIsBoughtThenClaimed() {
		InventoryTests.ToLobby();
		const string button = "left_menu/node/count/gift_button/daily_cookie/button", panel = "daily_cookie";
		Assert.Equal("ซื้อคุกกี้รายวัน", Text(button + "/Text"));
		Host.Tap(button);
		Host.Call(panel, "UIDailyCookie.DoSendBuy");
		// A bought pass starts at 30 days, and claiming it drops the count to 29.
		Assert.True(World.Until(() => Game.Instance.dailyCookie.dailyCookieTotalDay == 30));
		Assert.Equal("รับคุกกี้", Text(button + "/600k"));
		Assert.Equal(0, Game.Instance.GetUser().Data.gold);
		Host.Call(panel, "UIDailyCookie.DoSendGet");
		Assert.True(World.Until(() => Game.Instance.dailyCookie.dailyCookieReceived && Text(panel + "/_TextDay") == "29 วัน"));
		Assert.Equal("เหลือ 29 วัน", Text(button + "/Text"));
		// 605000 is the 5000 starting chips assumed elsewhere in these tests plus the 600000
		// claim.
		Assert.Equal(605000, Game.Instance.GetUser().Data.chip);
	}

	[Fact]
	public void OutOfChipsTheFreeCookieOffersGoShopThenFriendsThenVideo() {
		// Setting ChipHelpDate to today marks the day's help as already taken. The flow then skips
		// the help and goes straight to the shop, friends and video offers.
		InventoryTests.ToLobby(a => { a.Chip = 100; a.ChipHelpDate = System.DateTime.Today; });
		// Each Dialog(1) taps the second button and so declines the offer. Dialog(0) on the last
		// box ends the chain and leaves the free-cookie state at NONE.
		Assert.Equal("เงินไม่พอ ต้องการเติมเงิน?", Dialog(1));
		Assert.Equal("ต้องการชวนเพื่อนเพื่อรับคุกกี้ฟรี?", Dialog(1));
		Assert.StartsWith("คุณไม่สามารถเล่นได้แล้ว", Dialog(0));
		Assert.Equal(FreeCookie.FreeCookieState.NONE, Game.GetFreeCookie()._state);
		Assert.False(Game.Instance.GetUIMessageBox().GetVisible());
	}

	[Fact]
	public void RewardedVideosShowTheirMessageUpToTheSessionsCapAndTheServerGivesAdsChips() {
		World.ToLobby(facebook: true);
		User user = Game.Instance.GetUser();
		int chips = user.Data.chip;
		const string video = "left_menu/node/video";
		// Five videos are watched, each with 115 frames before and after its message box. After
		// the fifth, the video button is gone, and the server adds AdChips once per video.
		for (int i = 0; i < 5; i++) {
			Assert.NotNull(GameObject.Find(video));
			Host.Call(video, "ControlVideoAds.OnRequestVideoAds");
			World.Frames(115);
			Assert.Equal("ดูวีดีโอจบแล้ว", Dialog(0));
			World.Frames(115);
		}
		Assert.Null(GameObject.Find(video));
		Assert.True(World.Until(() => user.Data.chip == chips + 5 * GameServer.AdChips));

		// The out-of-chips offers' video gives chips too.
		lock (World.Server.Lock) {
			World.Account.Chip = 100;
			World.Account.ChipHelpDate = System.DateTime.Today;
			World.Server.OfferChips(World.Session);
		}
		Dialog(1);
		Dialog(1);
		Assert.StartsWith("คุณไม่สามารถเล่นได้แล้ว", Dialog(0));
		Assert.True(World.Until(() => user.Data.chip == 100 + GameServer.AdChips));
	}

	[Fact]
	public void EventsOpenTheirWheelToSpinClaimRefreshAndShowTheDetail() {
		// Two of item 401 are given as one stacked entry, and each spin uses one of them.
		InventoryTests.ToLobby(401, 401);
		Host.Call("bar_down", "BarDownController.OnClickEvent");
		const string list = "info_data/event/root/_Content", wheel = "event_wheel1";
		Assert.True(World.Until(() => Child(list, "0") != null));
		Assert.Equal("วงล้อนำโชค", Text(list + "/0/name"));
		Assert.Equal("เริ่ม 1 ม.ค.", Text(list + "/0/start"));
		Host.Tap(list + "/0");
		Assert.True(World.Until(() => GameObject.Find(wheel) != null && GameObject.Find(wheel + "/cond/0").GetComponent<ItemObjectBehaviour>()._ItemID == 401));
		Assert.Equal("หมุนวงล้อด้วยกุญแจ 1 ดอก แล้วกดรับไอเทมที่ได้", Tmp(wheel + "/_HowTo0"));

		// A spin takes a key and stops on the slot the server chose.
		Host.Tap(wheel + "/root/roll");
		User user = Game.Instance.GetUser();
		Assert.True(World.Until(() => user.GetItemInventoryByID(401).quantity == 1));
		// The wheel state is read under the lock. Won is the 1-based slot the server picked, and
		// the claim resets it to 0.
		GameServer.EventWheel state;
		lock (World.Server.Lock)
			state = World.Account.Wheels["wheel1"];
		Spin(() => GameObject.Find(wheel + "/_Already") != null);
		Assert.InRange(OffSlot(wheel + "/root/roll/wheel", state.Won - 1), -22.5f, 22.6f);
		GameServer.Item prize = state.Prizes[state.Won - 1];
		Host.Tap(wheel + "/_Get");
		Assert.True(World.Until(() => user.GetItemInventoryByID(prize.Id) != null && GameObject.Find(wheel + "/_Already") == null));
		lock (World.Server.Lock)
			Assert.Equal(0, state.Won);

		Host.Tap(wheel + "/_Refresh");
		Assert.StartsWith("เปลี่ยนกระดานทันที ต้องเสีย 10 โกลด์", Dialog(0));
		// The refresh costs 10 gold, so the gold goes from this account's starting 50 to 40.
		Assert.True(World.Until(() => user.Data.gold == 40));

		Host.Tap(wheel + "/_Detail");
		Assert.True(World.Until(() => GameObject.Find("event_detail") != null && Text("event_detail/root/_Title") == "วงล้อนำโชค"));
		Assert.Equal("ใช้กุญแจห้องพิเศษ 1 ดอก หมุนวงล้อรับไอเทม", Text("event_detail/root/_Detail"));
	}

	[Fact]
	public void TheFirstLobbyEntryLoadsTheNoticeBundleAndAGrantShowsTheItemToast() {
		InventoryTests.ToLobby();
		Assert.True(World.Until(() => GameObject.Find("notice_event(Clone)") != null));
		lock (World.Server.Lock)
			World.Server.GiveItem(World.Session, 1001, 2);
		Assert.True(World.Until(() => GameObject.Find("notice_item(Clone)") != null));
		Assert.Equal("คุณได้รับ คุกกี้เพิ่มโชค จำนวน 2 ชิ้น", Text("notice_item(Clone)/root/_TextObject"));
	}

	// ---- Rules ----

	// The Lobby scene without a server, opening on the daily wheel of five new days (or of these days, the first taken).
	static void OfflineLobby(int days = 5, int taken = 0) {
		// The loader is built with null. Day entries before `taken` are marked with _Select 1, and
		// days past the fifth reuse the fifth reward list through Math.Min(i, 4).
		World.Start("Lobby", () => {
			Game.Instance.loader = new Pritaza.U5RemoteBundleLoader(null);
			Game.Instance.dailyUserData = Enumerable.Range(0, days).Select(i => new UIDailyBonus.DailyData { _Index = i, _Select = i < taken ? 1 : 0 }).ToList();
			Game.Instance.dailyUserRewardData = Enumerable.Range(0, days).Select(i => GameServer.DailyRewards[System.Math.Min(i, 4)]).ToList();
			UILobby.initSceneState = UILobby.SceneState.DAILY;
		});
		// Waits a few frames so the lobby's DAILY state has built the wheel before any tap.
		World.Frames(3);
	}

	[Fact]
	public void TheDailyWheelStopsInsideItsSlotsSector() {
		OfflineLobby();
		Host.Tap("camera/_DailyBonus/daily_wheel/roll");
		// There is no server here, so the reward reply for slot 0 is fed to the wheel directly
		// after the roll tap.
		Camera.main.GetComponent<UIDailyWheel>().DoDailyBonusReward(0);
		Spin(() => GameObject.Find("camera/_DailyBonus/card/root") != null);
		Assert.InRange(OffSlot("camera/_DailyBonus/daily_wheel/roll/wheel", 0), -22.5f, 22.6f);
	}

	[Fact]
	public void ARunOfDaysLongerThanTheFiveMarkersLightsTheLastAndTheWheelStillSpins() {
		OfflineLobby(6, 5);
		// The multiplier shows the full run of six days even though only five markers exist.
		Assert.Equal("x 6", Tmp("camera/_DailyBonus/multi/cross"));
		Host.Tap("camera/_DailyBonus/daily_wheel/roll");
		Camera.main.GetComponent<UIDailyWheel>().DoDailyBonusReward(0);
		Spin(() => GameObject.Find("camera/_DailyBonus/card/root") != null);
	}

	// The card daily screen marks a day row for a list of no days or of more days than its five rows.
	[Fact]
	public void TheCardDailyScreenMarksARowForAnEmptyOrALongerDayList() {
		// Each case starts from World.Fresh and loads the daily_effect prefab itself, because no
		// scene is loaded.
		foreach (int days in new[] { 0, 7 }) {
			World.Fresh();
			Object.Instantiate(Resources.Load("daily_effect")).name = "daily_effect";
			Game.Instance.dailyUserData = Enumerable.Range(0, days).Select(i => new UIDailyBonus.DailyData { _Index = i, _Select = 1 }).ToList();
			new GameObject("camera").AddComponent<UIDailyBonus>().Init();
			// With no days the marker sits on the first row. With seven days it sits on the fifth
			// and last row, selected4.
			Assert.Equal(days == 0 ? "selected0" : "selected4", GameObject.Find("selected(Clone)").transform.parent.name);
		}
	}

	[Fact]
	public void TheDailyCookieButtonOffersTheClaimUntilReceived() {
		OfflineLobby();
		var remote = new Remote();
		const string button = "left_menu/node/count/gift_button/daily_cookie/button";
		// The first call is the claim-ready state, with the label empty and the "ready" animator
		// flag set. The second call is the claimed state, with the day count shown and the flag
		// cleared.
		remote.DoDailyCookie(false, 30, "เหลือ 30 วัน");
		Assert.Equal(new[] { "รับคุกกี้", "" }, new[] { Text(button + "/600k"), Text(button + "/Text") });
		Assert.True(GameObject.Find(button).GetComponent<Animator>().GetBool("ready"));
		remote.DoDailyCookie(true, 29, "เหลือ 29 วัน");
		Assert.Equal(new[] { "", "เหลือ 29 วัน" }, new[] { Text(button + "/600k"), Text(button + "/Text") });
		Assert.False(GameObject.Find(button).GetComponent<Animator>().GetBool("ready"));
		Assert.Equal(29, Game.Instance.dailyCookie.dailyCookieTotalDay);
	}

	// No scene and no server: a user with these chips and the main camera (the message box's buttons need it).
	static void Offline(int chips) {
		World.Fresh();
		Game.Instance.NewUser(new User.UserData { chip = chips });
		new GameObject("camera", typeof(Camera)).tag = "MainCamera";
	}

	[Fact]
	public void FreeCookieStepsThroughItsOffersAndABoughtItemEndsIt() {
		Offline(500);
		Game.Instance.gameCost = new List<int> { 100 };
		FreeCookie free = Game.GetFreeCookie();
		// With 500 chips against a single stake of 100, the offers run through friends and then a
		// room the chips cover, and they end in NONE.
		free.CallFreeCookie(0, 1, 0, 0);
		Assert.Equal("ต้องการชวนเพื่อนเพื่อรับคุกกี้ฟรี?", Dialog(1));
		// No video without the bankrupt flag: a room the chips cover instead.
		Assert.StartsWith("คุณไม่สามารถเล่นในระดับปัจจุบันได้", Dialog(1));
		Assert.Equal(FreeCookie.FreeCookieState.NONE, free._state);

		// After a game the offers wait for the lobby; a bought item ends them.
		free.CallFreeCookie(1, 0, 0, 1);
		Assert.Equal(FreeCookie.FreeCookieState.NEXT, free._state);
		Assert.False(Game.Instance.GetUIMessageBox().GetVisible());
		new Remote().DoDialog("คุณซื้อไอเทมเรียบร้อยแล้ว");
		Assert.Equal(FreeCookie.FreeCookieState.NONE, free._state);
	}

	[Fact]
	public void TheAidShownIsFourFirstStakesLessTheChips() {
		Offline(1200);
		new Remote().DoDialogCode(3);
		// The first call runs before gameCost is set, and no box is shown. The aid text appears
		// only after the stakes are known.
		Assert.False(Game.Instance.GetUIMessageBox().GetVisible());
		Game.Instance.gameCost = new List<int> { 500, 1000 };
		new Remote().DoDialogCode(3);
		// The aid is four times the first stake less the chips held: 4 × 500 - 1200 = 800.
		Assert.Equal("วันนี้คุณได้รับการช่วยเหลือ 800 คุกกี้", Dialog(1));
	}
}
