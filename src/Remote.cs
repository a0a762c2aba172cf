/*
 * Tracks a four-state connection lifecycle around one Packet and turns decoded server values into
 * changes to the game singleton, the current user, the room and scene UI components. Connect,
 * Disconnect and the OnConnected and OnDisconnected callbacks move the state forward, and
 * GetPacket and ProcessEvents assert that the state allows them. Handlers that touch the lobby or
 * the play scene first check which scene is loaded. If it is the wrong one, they give the call
 * with its arguments to Pending under the scene name and their own method name, then return. Many
 * play handlers get 1-based seat numbers from the server and subtract one before using them.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Facebook.Unity;

class Remote
{
	/// <summary>
	/// Normal cycle is DISCONNECTED to CONNECTING in Connect, CONNECTING to CONNECTED in
	/// OnConnected, CONNECTED to DISCONNECTING in Disconnect, then back to DISCONNECTED in
	/// OnDisconnected; OnDisconnected also accepts a direct drop from CONNECTED.
	/// </summary>
	private enum State
	{
		DISCONNECTED = 0,
		DISCONNECTING,
		CONNECTED,
		CONNECTING
	};

	/// <summary>
	/// Only changed by Connect, Disconnect, OnConnected and OnDisconnected; the constructor starts
	/// it at DISCONNECTED.
	/// </summary>
	private State				_State;

	/*---- Network ----*/
	private Packet				_Packet;

	/// <summary>
	/// The Packet is built with a reference to this instance, and the state starts disconnected so
	/// that Connect is the first valid call.
	/// </summary>
	public Remote()
	{
		_Packet = new Packet(this);
		_State = State.DISCONNECTED;
	}

	/// <summary>
	/// Callers may only fetch the packet while CONNECTED; the assert does not stop the return, so a
	/// wrong state still returns the packet in builds where the assert does nothing.
	/// </summary>
	public Packet GetPacket()
	{
		DebugEx.Assert(_State == State.CONNECTED, "_State == State.CONNECTED");
		return _Packet;
	}

	/// <summary>
	/// Returns the IEnumerator from Packet.Connect after moving to CONNECTING; the state becomes
	/// CONNECTED only when OnConnected is called later.
	/// </summary>
	public IEnumerator Connect(string host, int port)
	{
		DebugEx.Assert(_State == State.DISCONNECTED, "_State == State.DISCONNECTED");
		// Calling this in any state other than DISCONNECTED returns null instead of an enumerator,
		// so the caller must check for null before running it.
		if(_State != State.DISCONNECTED)
			return null;
		_State = State.CONNECTING;
		return _Packet.Connect(host, port);
	}

	/// <summary>
	/// Only acts from CONNECTED; the state stays DISCONNECTING until OnDisconnected brings it back
	/// to DISCONNECTED.
	/// </summary>
	public void Disconnect()
	{
		DebugEx.Assert(_State == State.CONNECTED, "_State == State.CONNECTED");
		if(_State != State.CONNECTED)
			return;
		_State = State.DISCONNECTING;
		_Packet.Disconnect();
	}

	/// <summary>
	/// Completes the CONNECTING step started by Connect; it does not check the packet's own
	/// connected flag.
	/// </summary>
	public void OnConnected()
	{
		DebugEx.Assert(_State == State.CONNECTING, "_State == State.CONNECTING");
		_State = State.CONNECTED;
	}

	/// <summary>
	/// Accepts both a requested disconnect (DISCONNECTING) and one the client did not ask for
	/// (still CONNECTED), and in either case makes Connect usable again.
	/// </summary>
	public void OnDisconnected()
	{
		DebugEx.Assert(_State == State.CONNECTED || _State == State.DISCONNECTING,
			"_State == State.CONNECTED || _State == State.DISCONNECTING");
		_State = State.DISCONNECTED;
	}

	public bool Disconnected()
	{
		return _State == State.DISCONNECTED;
	}

	/// <summary>
	/// Both conditions must hold, so a packet that reports connected while the state is still
	/// CONNECTING yields false until OnConnected runs.
	/// </summary>
	public bool Connected()
	{
		return _Packet.Connected && _State == State.CONNECTED;
	}

	/// <summary>
	/// Reads the packet's failure flag directly and does not look at _State.
	/// </summary>
	public bool ConnectFailed()
	{
		return _Packet.Failed;
	}

	/// <summary>
	/// Forwards to the packet; the assert means this should not run before Connect has been called.
	/// </summary>
	public void ProcessEvents()
	{
		DebugEx.Assert(_State != State.DISCONNECTED, "_State != State.DISCONNECTED");
		_Packet.ProcessEvents();
	}

	/*---- Dispatch Recv Command ----*/
	public void	DoDialog(string message)
	{
		// When the message equals this exact fixed literal and the free-cookie flow is waiting at
		// NEXT, that flow is reset to NONE before the message is shown; any other text is only
		// shown.
		if(message.Equals("คุณซื้อไอเทมเรียบร้อยแล้ว") &&
			Game.GetFreeCookie()._state == FreeCookie.FreeCookieState.NEXT) {
			Game.GetFreeCookie()._state = FreeCookie.FreeCookieState.NONE;
		}
		Game.GetInstance().DoDialogMessage(message);
	}

	public void DoDialogError(string message)
	{
		// Marks the server connection as dropped before showing the dialog; its single button
		// sends the player back to login and clears the box.
		GameNetwork.GetInstance().ServerDisconnect = true;

		Game.GetInstance().DoDialogMessage(message, new string[] { "หน้าแรก" },
			(UIMessageBox box, int button) => {
				Game.getLoginController().SendToLogin();
				box.Clear();
			});
	}

	public void DoDialogForceUpdate(string message, string link)
	{
		GameNetwork.GetInstance().ServerDisconnect = true;

		Game.GetInstance().DoDialogMessage(message, new string[] { "ตกลง" },
			(UIMessageBox box, int button) => {
				// An empty or null link skips opening a URL, but the return to login still
				// happens.
				if(link != null && !link.Equals(string.Empty))
					Application.OpenURL(link);
				Game.getLoginController().SendToLogin();
				box.Clear();
			});
	}

	public void DoDialogCode(int code)
	{
		// Code 1 offers extra cookies and sends a day-event request on button 0; code 2 plays a
		// sound and accepts a bot match on button 0; code 3 reports the aid amount and quick-joins
		// a room on button 0; other codes show nothing.
		if(code == 1) {
			Game.GetInstance().DoDialogMessage("คุณเหลือต่ำกว่า 600 คุกกี้ ต้องการจะรับเพิ่มไหม?",
				new string[] { "รับ", "ไม่รับ" },
				(UIMessageBox box, int button) => {
					if(button == 0) {
						Packet packet = GameNetwork.GetInstance().GetRemote().GetPacket();
						packet.SendDayEventReceive("day_chip_help");
					}
					box.Clear();
				});
		} else if(code == 2) {
			SoundManager.PlayAudioClip(SoundManager.SFXType.SOLDIER, Camera.main.transform.position, 1.0f);
			Game.GetInstance().DoDialogMessage("มีทหารไพ่มาท้าสู้..?!", new string[] { "มาเลย", "ยังก่อน.." },
				(UIMessageBox box, int button) => {
					if(button == 0) {
						Packet packet = GameNetwork.GetInstance().GetRemote().GetPacket();
						packet.SendBotAllow(1);
					}
					box.Clear();
				});
		} else if(code == 3) {
			var gameCost = Game.Instance.gameCost;
			if(gameCost != null && gameCost.Count > 0) {
				var user = Game.Instance.GetUser();
				if(user != null) {
					// Aid amount is four times the first game cost minus current chips, e.g. cost
					// 100 and 150 chips give 400 - 150 = 250; code 3 shows nothing if gameCost is
					// null or empty or there is no user.
					var cookie = (gameCost[0] * 4) - user.Data.chip;
					Game.GetInstance().DoDialogMessage(
						$"วันนี้คุณได้รับการช่วยเหลือ {cookie} คุกกี้", new string[] { "เล่นเลย", "ยังก่อน" },
						(UIMessageBox box, int button) => {
							if(button == 0) {
								Packet packet = GameNetwork.GetInstance().GetRemote().GetPacket();
								packet.SendRoomQuickJoin();
							}
							box.Clear();
						});
				}
			}
		}
	}

	public void DoError(string message)
	{
	}

	public void DoErrorCode(int code)
	{
	}

	public void DoAnnounce(string message, int channel)
	{
		// The channel integer is cast straight to the enum, so a value the enum does not define is
		// still stored.
		Game.announceList.Add(new Game.AnnounceData()
		{
			_Message = message,
			_Channel = (Game.AnnounceChannel)channel
		});
		Game.DoTryAnounce(false);
	}

	public void DoLUAResult(string message)
	{
	}

	public void DoLUAError(string message)
	{
	}

	/// <summary>
	/// Sets the request count to 1 before starting the feed; DoUpdateLevel and DoFBShareToken use
	/// the same pattern.
	/// </summary>
	public void DoNewUser()
	{
		SocialManage._RequestCount = 1;
		SocialManage.NewUserFeed();
	}

	/// <summary>
	/// The bankrupt offer is suppressed when the PRITAZA_ADS object is absent from the scene.
	/// </summary>
	public void DoFreeCookie(int shop, int friend, int bankrupt, int end_game)
	{
		if(bankrupt == 1) {
			GameObject obj = GameObject.Find("PRITAZA_ADS");
			if(obj == null)
				bankrupt = 0;
		}
		Game.GetFreeCookie().CallFreeCookie(shop, friend, bankrupt, end_game);
	}

	public void DoUpdateAchievement(string key, double progress)
	{
		Helper.Toast("Update : " + key);
		Pritaza.GameSocial.UpdateAchievementHelper(key, progress);
	}

	public void DoUpdateReview(int review)
	{
		// Any positive value sets the flag, and zero or a negative value clears it.
		Game.Instance.reviewNeverShow = (review > 0 ? true : false);
	}

	public void DoUpdateInboxNotify(int unread, int max)
	{
		MonoBehaviour.print($"Inbox: unread {unread} and max {max}");
		// Drops the inbox list that DoUpdateInbox cached, so that only the counts given to
		// InboxNotify are current.
		Game.Instance.inboxData = null;
		InboxNotify.DoUpdateData(unread, max);
	}

	public void DoUpdateInbox(List<UIInbox.Inbox> inbox, int max)
	{
		MonoBehaviour.print("Update Inbox");
		Game.Instance.inboxData = inbox;
		Game.Instance.inboxMax = max;
		// The inbox panel is refreshed only when ResManage reports it is loaded; otherwise the
		// data is just stored on Game.
		if(ResManage.found_inbox)
			ResManage.ui_inbox.DoUpdateData();
	}

	/// <summary>
	/// The server id comes from Game at call time, so it must already be set before DoUserData
	/// runs.
	/// </summary>
	private void SetIAP(RemoteIAPController ctrl, string user)
	{
		ctrl.SetUser(user);
		ctrl.SetServerId(Game.Instance.GetIAPServerID());
		MonoBehaviour.print("IAP Server ID: " + Game.Instance.GetIAPServerID());
	}

	private void SetRedeem(RedeemController ctrl, string user)
	{
		ctrl.SetGameUserAndServerId(user, Game.Instance.GetIAPServerID());
	}

	public void DoUpdateFacebookFriends(string[] invite_username, string[] request_username)
	{
		// Skips the request when the login is not a Facebook login or when no user is loaded yet.
		if(!LoginController.IsUserFacebookLogin())
			return;
		User user = Game.Instance.GetUser();
		if(user != null)
			Game.getLoginController().RequestFacebookFriend(invite_username, request_username);
	}

	public void DoUserData(User.UserData ud)
	{
		Game game = Game.GetInstance();

		Game.SetLoginDisplayDialog("กำลังโหลดข้อมูลตัวละคร");

		LoginController login = Game.getLoginController();
		// The saved guest username key is deleted as soon as a guest user's data arrives, before
		// the user object is created.
		bool isGuest = LoginController.IsGuestLogin();
		if(isGuest)
			PlayerPrefs.DeleteKey("GuestUsername");

		User user = game.NewUser(ud);
		if(user != null) {
			// Only non-guest users with no profile image yet get one fetched; the Facebook id is
			// sent to Info only while the Facebook SDK reports a login.
			if(user.ProfileImage == null && !isGuest)
				user.RetrieveFacebookImage(Game.getMain());

			string fbid = null;
			if(FB.IsLoggedIn)
				fbid = AccessToken.CurrentAccessToken.UserId;
			Info.UpdateInfo(user.Data.displayname, user.Data.user_id.ToString(), user.Data.level.ToString(), fbid);
		}
		PlayerPrefs.SetString("LoginUsername", ud.username);

		// The IAP controller is set only when IAP is enabled, the login controller reports no IAP
		// error, and the named scene object exists.
		if(Game.IAP_ENABLED && login.IAPError() == null) {
			GameObject obj = GameObject.Find("PRITAZA_SLAVE_IAPRemote");
			if(obj != null) {
				RemoteIAPController ctrl = obj.GetComponent<RemoteIAPController>();
				// The account id prefix depends on login type: gp@ for an Android guest, gc@ for
				// an iOS guest, fb@ for everyone else; a guest on any other platform is left
				// unset.
				if(isGuest) {
					if(LoginController.GetPlatform().Equals("android"))
						SetIAP(ctrl, "gp@" + ud.username);
					else if(LoginController.GetPlatform().Equals("ios"))
						SetIAP(ctrl, "gc@" + ud.username);
				} else
					SetIAP(ctrl, "fb@" + ud.username);
			}
		}

		if(Game.REDEEM_ENABLED) {
			var obj = GameObject.Find("PRITAZA_SLAVE_Redeem");
			if(obj != null) {
				var ctrl = obj.GetComponent<RedeemController>();
				if(isGuest) {
					if(LoginController.GetPlatform().Equals("android"))
						SetRedeem(ctrl, "gp@" + ud.username);
					else if(LoginController.GetPlatform().Equals("ios"))
						SetRedeem(ctrl, "gc@" + ud.username);
				} else
					SetRedeem(ctrl, "fb@" + ud.username);
			}
		}

		// Tracking runs only in release builds; custom dimension 1 is "vip" when vip_level is
		// above 0, otherwise "free".
		if(game.IsRelease()) {
			var userid = ud.user_id.ToString();
			Pritaza.Notification.Login(userid);
			var tracker = TrackerController.GetTracker();
			tracker.Set("&uid", userid);
			// This reads user.Data, so it relies on NewUser having returned a user.
			tracker.SetAndResetAfterSend(Pritaza.TrackerFields.CustomDimension(1), (user.Data.vip_level > 0 ? "vip" : "free"));
			if(LoginController.UseFacebookLogin() && !LoginController.IsGuestLogin())
				tracker.SetAndResetAfterSend(Pritaza.TrackerFields.CustomDimension(2), game.Gender);
			else
				tracker.SetAndResetAfterSend(Pritaza.TrackerFields.CustomDimension(2), "unknow");
		}

		PlayerPrefs.SetInt("Voice", ud.voice);

		// VideoAds
		string id = string.Empty;
		// Same prefix rule as the IAP and redeem blocks, repeated for the video ads controller; it
		// runs whether or not IAP or redeem are enabled.
		if(isGuest) {
			if(LoginController.GetPlatform().Equals("android"))
				id = "gp@" + ud.username;
			else if(LoginController.GetPlatform().Equals("ios"))
				id = "gc@" + ud.username;
		} else
			id = "fb@" + ud.username;
		VideoAdsController.GetInstance().SetGameUserAndServerId(id, Game.Instance.GetIAPServerID());

		// Vip level
		PlayerPrefs.SetInt("VipLevel", ud.vip_level);

		// เช็ค UI ด้วยเผื่อผ่านการเลือก vip ใน lobby
		var vipBth = game.GetEvent10BathButton();
		// The button is refreshed here as well as from DoUpdateVIP, so the lobby shows the VIP
		// status just loaded.
		if(vipBth != null)
			vipBth.UpdateStatus();
	}

	/// <summary>
	/// The ads argument is not used; the lobby is loaded with its init state set to NONE, unlike
	/// DoDailyBonusForceReceive which sets DAILY.
	/// </summary>
	public void DoUserEnterLobby(int ads)
	{
		Game.SetLoginDisplayDialog("กำลังเดินเข้าล็อบบี้");
		UILobby.initSceneState = UILobby.SceneState.NONE;
		Game.GetInstance().LoadLevelByName("Lobby", true);
	}

	public void DoUpdateChip(int chip)
	{
		User user = Game.GetInstance().GetUser();

		// A value equal to the current one returns early, so no UI refresh or animation plays for
		// repeated updates.
		int prev_chip = user.Data.chip;
		if(prev_chip == chip)
			return;

		user.Data.chip = chip;
		if(ResManage.found_match_search)
			ResManage.ui_match_search.Clear();

		if(ResManage.found_shop)
			ResManage.ui_shop.UpdateCookie();

		var info = Camera.main.GetComponent<UIInfo>();
		if(info != null) {
			info.UpdateCookie(false);
			// The direction comes from comparing old and new values, e.g. 500 to 800 plays
			// INCREASE and 800 to 500 plays DECREASE.
			info.UpdateCookieAnim((prev_chip < chip) ? (int)UIInfo.ANIM_CHIP.INCREASE : (int)UIInfo.ANIM_CHIP.DECREASE);
		}

		// The achievement call is made on every chip update at or above 3,000,000, not only when
		// first crossing it.
		if(user.Data.chip >= 3000000)
			Pritaza.GameSocial.UpdateAchievementHelper("com.selderio.slaveth.cookiebank", 100.0, CookieBankCallback);
	}

	protected void CookieBankCallback(bool success)
	{
	}

	public void DoUpdateGold(int gold)
	{
		User user = Game.GetInstance().GetUser();

		// Same early-return and animation pattern as DoUpdateChip, without the match-search reset
		// or achievement check.
		int prev_gold = user.Data.gold;
		if(prev_gold == gold)
			return;

		user.Data.gold = gold;

		if(ResManage.found_shop)
			ResManage.ui_shop.UpdateGold();

		var info = Camera.main.GetComponent<UIInfo>();
		if(info != null) {
			info.UpdateGold(false);
			info.UpdateGoldAnim((prev_gold < gold) ? (int)UIInfo.ANIM_GOLD.INCREASE : (int)UIInfo.ANIM_GOLD.DECREASE);
		}
	}

	public void DoUpdateLevel(int level)
	{
		User user = Game.GetInstance().GetUser();
		user.Data.level = level;

		if(ResManage.found_match_search)
			ResManage.ui_match_search.Clear();

		Game.UpdateUIUserData();

		// The level-up share is triggered on every level update, even if the level is unchanged.
		SocialManage._RequestCount = 1;
		SocialManage.LevelUpShare();
		Info.UpdateLevel(level.ToString());
	}

	public void DoUpdateEXP(int exp)
	{
		User user = Game.GetInstance().GetUser();
		user.Data.exp = exp;
		Game.UpdateUIUserData();
	}

	public void DoUpdateEXPMax(int exp_max)
	{
		User user = Game.GetInstance().GetUser();
		user.Data.exp_max = exp_max;
		Game.UpdateUIUserData();
	}

	public void DoUpdateVIP(int level, int exp)
	{
		User user = Game.GetInstance().GetUser();
		user.Data.vip_level = level;
		user.Data.vip_exp = exp;
		PlayerPrefs.SetInt("VipLevel", level);
		Game.UpdateUIUserData();

		var vipBth = Game.GetInstance().GetEvent10BathButton();
		if(vipBth != null)
			vipBth.UpdateStatus();
	}

	public void DoUpdateConfig(User.UserConfig config)
	{
		User user = Game.GetInstance().GetUser();
		user.SetUserConfig(config);

		UILobby lobby = Camera.main.GetComponent<UILobby>();
		if(lobby != null)
			lobby.UpdateCreateK();
	}

	public void DoRoomUpdateConfigMatchSearch(bool enabled, List<int> list)
	{
		UIMatchSearch.enabled = enabled;
		UIMatchSearch.config = list;
	}

	/// <summary>
	/// Clears the lobby first, then adds rooms using their array index as the slot; an empty array
	/// leaves the lobby empty.
	/// </summary>
	public void DoRoomList(RoomLobby[] lr)
	{
		Game game = Game.GetInstance();

		game.ClearLobby();
		int max = lr.Length;
		for(int i = 0; i < max; i++) {
			RoomLobby rl = lr[i];
			game.AddRoomToLobby(i, rl);
		}
	}

	public void DoRoomListFlag(List<int> room_flag)
	{
		Game game = Game.GetInstance();
		game.lobbyFlag = room_flag;
	}

	/// <summary>
	/// Returns whether the lobby room panel was found; callers ignore the result, and when the
	/// panel is missing nothing is refreshed.
	/// </summary>
	private bool UpdateRoomLobby()
	{
		GameObject room = GameObject.Find("lobby/room_data");
		if(room  != null) {
			UIRoomLobby ui_room = room.GetComponent<UIRoomLobby>();
			ui_room.UpdateRoomData();
			return true;
		}
		return false;
	}

	public void DoRoomUpdate(int room_slot, int seat, int status)
	{
		// Lobby-only update; outside the lobby the call is deferred with its arguments and nothing
		// is changed now.
		if(!Game.Instance.IsSceneLobby()) {
			Pending.Add("Lobby", "DoRoomUpdate", room_slot, seat, status);
			return;
		}

		Game game = Game.GetInstance();
		RoomLobby rl = game.GetRoomFromLobbyByRoomSlot(room_slot);
		// The seat argument is used as the room's player count and is not converted to a 0-based
		// index.
		if(rl == null)
			return;
		rl.SetPlayerCount(seat);
		rl.SetStatus(status);

		UpdateRoomLobby();
	}

	/// <summary>
	/// The new owner is marked ready and their seat UI is rebuilt after the console state is
	/// refreshed.
	/// </summary>
	public void DoRoomUpdateOwner(int user_id)
	{
		if(!Game.Instance.IsScenePlay()) {
			Pending.Add("Play", "DoRoomUpdateOwner", user_id);
			return;
		}

		Room room = Game.GetInstance().GetRoom();
		room.OwnerUserID = user_id;

		GameObject cam = Camera.main.gameObject;
		UIPlay up = cam.GetComponent<UIPlay>();
		up.UpdateConsoleState();

		// GetSeatByUserID supplies the seat index used here without subtracting one, unlike the
		// handlers that take a server seat number.
		int seat = room.GetSeatByUserID(user_id);
		User user = room.GetSeatUser(seat);
		user.Ready = true;
		up.AddSeatUI(seat);
	}

	public void DoRoomAdd(int slot, RoomLobby rl)
	{
		if(!Game.Instance.IsSceneLobby()) {
			Pending.Add("Lobby", "DoRoomAdd", slot, rl);
			return;
		}

		Game game = Game.GetInstance();
		game.AddRoomToLobby(slot, rl);

		UpdateRoomLobby();
	}

	public void DoRoomRemove(int slot)
	{
		if(!Game.Instance.IsSceneLobby()) {
			Pending.Add("Lobby", "DoRoomRemove", slot);
			return;
		}

		Game game = Game.GetInstance();
		game.RemoveRoomFromLobby(slot);

		UpdateRoomLobby();
	}

	/// <summary>
	/// Users are seated by list position (0, 1, 2, …) rather than by a server seat number, and the
	/// play scene is loaded after all seats are filled.
	/// </summary>
	public void DoRoomEnter(Room room, List<User> lu)
	{
		Game game = Game.GetInstance();
		game.SetRoom(room);

		int max = lu.Count;
		for (int i = 0; i < max; i++) {
			room.DoSeatSit(i, lu[i]);
		}

		game.LoadLevelByName("Play", false);
	}

	/// <summary>
	/// Reuses the current room: it empties the seats, stores my_seat as given without subtracting
	/// one, and then reseats by list position.
	/// </summary>
	public void DoRoomContinue(int my_seat, List<User> lu)
	{
		Game game = Game.GetInstance();
		Room room = game.GetRoom();
		room.ClearSeatUser();
		room.MySeat = my_seat;

		int max = lu.Count;
		for (int i = 0; i < max; i++) {
			room.DoSeatSit(i, lu[i]);
		}

		game.LoadLevelByName("Play", false);
	}

	public void DoPlayerCount(int count)
	{
		Game.Instance.playerCount = count;
		UILobby lobby = Camera.main.GetComponent<UILobby>();
		if(lobby != null)
			lobby.UpdatePlayerCount();
	}

	public void DoRoomConfig(List<int> cost)
	{
		Game.Instance.gameCost = cost;
	}

	public void DoRoomMatchSearch(List<int> list)
	{
		if(ResManage.found_match_search)
			ResManage.ui_match_search.UpdateData(list);
	}

	public void DoUpdateUserPerm(Hashtable perm)
	{
		User user = Game.Instance.GetUser();
		if(user == null)
			return;
		user.userPerm = perm;
	}

	public void DoNoticeItem(int type, object data)
	{
		UINoticeItem.Add((UINoticeItem.Type)type, data);
	}

	/// <summary>
	/// The first callback shows a toast warning about an unstable connection; the second reconnects
	/// only if this Remote still reports Connected when it fires.
	/// </summary>
	public void DoPingConfig(int sec, int max, int time_out)
	{
		GameNetwork.GetInstance().GetPing().SetGamePingConfig(sec, max, time_out,
			() => Pritaza.Native.Toast("การเชื่อมต่อไม่เสถียร.."),
			() => { if(this.Connected()) Game.Instance.DoReconnect(1); });
	}

	public void DoPingTime()
	{
	}

	public void DoDailyCookie(bool received, int day, string button_text)
	{
		Game game = Game.GetInstance();
		game.dailyCookie.dailyCookieReceived = received;
		game.dailyCookie.dailyCookieTotalDay = day;
		game.dailyCookie.button_text = button_text;

		// The button is found by its full hierarchy path and refreshed only if that object exists;
		// the stored values are updated either way.
		GameObject obj = GameObject.Find("left_menu/node/count/gift_button/daily_cookie/button");
		if(obj != null)
			obj.GetComponent<DailyCookieButton>().UpdateStatus();
	}

	public void DoBuyLimit(List<User.BuyLimitData> data)
	{
		User user = Game.Instance.GetUser();
		if(user != null) {
			user.BuyLimit = data;
			if(ResManage.found_shop)
				ResManage.ui_shop.UpdateData();
		}
	}

	public void DoEventData(List<UIEvent.EventData> data)
	{
		if(ResManage.found_event)
			ResManage.ui_event.UpdateData(data);
	}

	public void DoUpdateEventWheel(UIEventWheel.WheelData data)
	{
		// The wheel object is looked up by the name "event_" plus the id, e.g. id "7" finds
		// "event_7"; a missing object means the data is dropped.
		GameObject obj = GameObject.Find("event_" + data.id);
		if(obj != null)
			obj.GetComponent<UIEventWheel>().UpdateData(data);
	}

	public void DoRewardEventWheel(string id, int wheel, int cost)
	{
		GameObject obj = GameObject.Find("event_" + id);
		if(obj != null)
			obj.GetComponent<UIEventWheel>().DoReward(wheel, cost);
	}

	public void DoUpdateEventDetail(UIEventDetail.Data data)
	{
		GameObject obj = GameObject.Find("event_detail");
		if(obj != null)
			obj.transform.Find("root").GetComponent<UIEventDetail>().UpdateData(data);
	}

	/// <summary>
	/// The server seat is 1-based, so seat 1 updates room index 0.
	/// </summary>
	public void DoRoomStatus(int seat, bool online)
	{
		if(!Game.Instance.IsScenePlay()) {
			Pending.Add("Play", "DoRoomStatus", seat, online);
			return;
		}
		Room room = Game.GetInstance().GetRoom();
		if(room == null)
			return;
		room.DoRoomStatus(seat - 1, online);
	}

	public void DoSeatSit(int seat, User user)
	{
		if(!Game.Instance.IsScenePlay()) {
			Pending.Add("Play", "DoSeatSit", seat, user);
			return;
		}

		Room room = Game.GetInstance().GetRoom();
		DebugEx.Assert(room != null, "room != null");
		room.DoSeatSit(seat - 1, user);

		// this user is mine?
		bool bIsMe = false;
		// If the seated user is the local user, MySeat is stored in the 0-based form so later
		// chair mapping is done relative to it.
		if(user.Data.user_id == Game.GetInstance().GetUser().Data.user_id) {
			bIsMe = true;
			room.MySeat = seat - 1 ;
		}

		GameObject cam = Camera.main.gameObject;
		UIPlay up = cam.GetComponent<UIPlay>();
		if(up != null) {
			// The chair is the on-screen position from ControlPlay.FindChair, while AddSeatUI
			// takes the 0-based seat index.
			up.AddSeatData(ControlPlay.FindChair(seat - 1), user);
			up.AddSeatUI(seat - 1);
			if(bIsMe)
				up.UpdateSeatDataPosition();
			up.UpdateConsoleState();
			SoundManager.PlayAudioClip(SoundManager.SFXType.WARN_HEY, Camera.main.transform.position, 1.0f);
		}
	}

	public void DoSeatStand(int seat)
	{
		if(!Game.Instance.IsScenePlay()) {
			Pending.Add("Play", "DoSeatStand", seat);
			return;
		}
		Room room = Game.GetInstance().GetRoom();
		DebugEx.Assert(room != null, "room != null");
		room.DoSeatStand(seat - 1);

		GameObject cam = Camera.main.gameObject;
		UIPlay up = cam.GetComponent<UIPlay>();
		if(up != null) {
			up.RemoveSeatData(ControlPlay.FindChair(seat - 1));
			up.RemoveSeatUI(seat - 1);
			up.UpdateConsoleState();
		}
	}

	/// <summary>
	/// Unlike DoSeatSit and DoSeatStand, this calls UIPlay without checking for null.
	/// </summary>
	public void DoSeatReady(int seat, bool ready)
	{
		if(!Game.Instance.IsScenePlay()) {
			Pending.Add("Play", "DoSeatReady", seat, ready);
			return;
		}
		Room room = Game.GetInstance().GetRoom();
		DebugEx.Assert(room != null, "room != null");
		room.DoSeatReady(seat - 1, ready);

		GameObject cam = Camera.main.gameObject;
		UIPlay up = cam.GetComponent<UIPlay>();
		up.UpdateConsoleState();
	}

	public void DoUserInfo(Room.UserInfo info)
	{
		MonoBehaviour.print("recv info " + info._DisplayName + "/" + info._Username);

		UIUserInfo.AddOrUpdateUserInfo(info);	// lobby side

		UIUserInfo ui_info = UIUserInfo.Instance();		// play side
		if(ui_info != null) {
			ui_info.UpdateData(info._UserID);
		}
	}

	/// <summary>
	/// Always deferred through Pending to GameResume, even when the play scene is already loaded.
	/// </summary>
	public void DoGameResume(User.ResumeData data_resume)
	{
		Pending.Add("Play", "GameResume", data_resume);
	}

	/// <summary>
	/// Called by name through Pending; it stores the resume data on Game before
	/// ControlPlay.DoResume runs.
	/// </summary>
	public void GameResume(User.ResumeData data_resume)
	{
		Game game = Game.GetInstance();
		game.resumeData = data_resume;

		GameObject cam = Camera.main.gameObject;
		ControlPlay play = cam.GetComponent<ControlPlay>();
		play.DoResume();
	}

	public void DoGameRound(int round_no)
	{
		if(!Game.Instance.IsScenePlay()) {
			Pending.Add("Play", "DoGameRound", round_no);
			return;
		}

		GameObject cam = Camera.main.gameObject;
		ControlPlay play = cam.GetComponent<ControlPlay>();
		if(play != null) {	
			play.DoGameRound(round_no);
		}
	}

	public void DoGameStartRound(int round_no, List<int> cards, List<ControlPlay.SeatCard> seat_card)
	{
		if(!Game.Instance.IsScenePlay()) {
			Pending.Add("Play", "DoGameStartRound", round_no, cards, seat_card);
			return;
		}

		GameObject cam = Camera.main.gameObject;
		ControlPlay play = cam.GetComponent<ControlPlay>();
		if(play != null) {
			// The card list is sorted ascending in place before being passed on, so the caller's
			// list is changed as well.
			cards.Sort();
			play.DoGameStartRound(round_no, cards, seat_card);
		}
	}

	public void DoGameTurn(int seat, int time)
	{
		if(!Game.Instance.IsScenePlay()) {
			Pending.Add("Play", "DoGameTurn", seat, time);
			return;
		}

		GameObject cam = Camera.main.gameObject;
		ControlPlay play = cam.GetComponent<ControlPlay>();
		if(play != null) {
			play.DoGameTurn(seat - 1, time);
		}
	}

	public void DoGamePlay(int seat, List<int> cards)
	{
		if(!Game.Instance.IsScenePlay()) {
			Pending.Add("Play", "DoGamePlay", seat, cards);
			return;
		}

		GameObject cam = Camera.main.gameObject;
		ControlPlay play = cam.GetComponent<ControlPlay>();
		if(play != null) {
			play.DoGamePlay(seat - 1, cards);
		}
	}

	public void DoGameCollect(int seat, int flag)
	{
		if(!Game.Instance.IsScenePlay()) {
			Pending.Add("Play", "DoGameCollect", seat, flag);
			return;
		}

		GameObject cam = Camera.main.gameObject;
		ControlPlay play = cam.GetComponent<ControlPlay>();
		UIPlay up = cam.GetComponent<UIPlay>();
		if(play != null) {
			GameObject.Find("play").BroadcastMessage("DoGamePassEnabled", new ControlPass.Data() {
				_Val = -1, _Enabled = false });

			Room room = Game.GetInstance().GetRoom();
			// Four chairs are scanned; each chair that has a seated user not yet marked as
			// finished for the round is made active again after the pass markers are cleared with
			// _Val -1.
			for (int i = 0; i < 4; i++) {
				User user = room.GetSeatUser(ControlPlay.FindSeat(i));
				if (user != null && !up.IsEndInRound(i))
				{
					ControlActive.Data active = new ControlActive.Data();
					active._Chair = i;
					active._Enabled = true;
					Game.Instance.DoGameActiveObject(active);
				}
			}

			// The collecting seat is converted to 0-based only for this call; the loop above works
			// on chair positions.
			play.DoGameCollect(seat - 1, flag);
		}
	}

	/// <summary>
	/// Pending receives null as its single argument here, since this handler takes none.
	/// </summary>
	public void DoGameCollectHand()
	{
		if(!Game.Instance.IsScenePlay()) {
			Pending.Add("Play", "DoGameCollectHand", null);
			return;
		}

		GameObject cam = Camera.main.gameObject;
		ControlPlay play = cam.GetComponent<ControlPlay>();
		if(play != null) {
			play.DoGameCollectHand();
		}
	}

	public void DoGameSuspend(int seat)
	{
		if(!Game.Instance.IsScenePlay()) {
			Pending.Add("Play", "DoGameSuspend", seat);
			return;
		}

		GameObject cam = Camera.main.gameObject;
		ControlPlay play = cam.GetComponent<ControlPlay>();
		if(play != null){
			play.DoGameSuspend(seat - 1);
		}
	}

	public void DoGameRotate(int rotate)
	{
		if(!Game.Instance.IsScenePlay()) {
			Pending.Add("Play", "DoGameRotate", rotate);
			return;
		}

		GameObject cam = Camera.main.gameObject;
		ControlPlay play = cam.GetComponent<ControlPlay>();
		if(play != null) {
			// The ControlPlay lookup only serves as a check that the play scene is set up; the
			// rotation value goes to the table object by broadcast.
			GameObject.Find("BGS/table/rotate").BroadcastMessage("DoGameRotate", rotate);
		}
	}

	public void DoGameRank(int seat, string rank)
	{
		if(!Game.Instance.IsScenePlay()) {
			Pending.Add("Play", "DoGameRank", seat, rank);
			return;
		}

		GameObject cam = Camera.main.gameObject;
		ControlPlay play = cam.GetComponent<ControlPlay>();
		if(play != null) {
			play.DoGameRank(seat - 1, rank);
		}
		UIPlay up = cam.GetComponent<UIPlay>();
		Room room = Game.GetInstance().GetRoom();
		int my_seat = room.MySeat;
		int chair;
		// The local player's seat always maps to chair 0; any other seat goes through FindChair,
		// e.g. MySeat 2 and server seat 3 gives chair 0.
		if (my_seat == (seat - 1))
		{
			chair = 0;
		}
		else
		{
			chair = ControlPlay.FindChair(seat - 1);
		}
		up.UpdateRank(chair, rank);
		up.UpdateObjectRank(chair, rank, false);

		// Clears the pass marker for the ranked chair so a finished player no longer shows as
		// passed.
		GameObject.Find("play").BroadcastMessage("DoGamePassEnabled", new ControlPass.Data() {
			_Val = chair, _Enabled = false });
	}

	public void DoGameScore()
	{
	}

	public void DoGameSummary()
	{
	}

	public void DoGameExchange(int send, List<int> cards, int receive)
	{
		if(!Game.Instance.IsScenePlay()) {
			Pending.Add("Play", "DoGameExchange", send, cards, receive);
			return;
		}

		GameObject cam = Camera.main.gameObject;
		ControlPlay play = cam.GetComponent<ControlPlay>();
		if(play == null)
			return;
		// Any pending card request is cleared before the exchange; both send and receive seats are
		// converted from 1-based.
		play.askForCard = -1;
		play.DoGameExchange(send - 1, cards, receive - 1);
	}

	public void DoAskForCard(int rank)
	{
		if(!Game.Instance.IsScenePlay()) {
			Pending.Add("Play", "DoAskForCard", rank);
			return;
		}
		// Server ranks 1 and 2 become 0 and 1 and are stored; any other value leaves askForCard
		// unchanged.
		rank--;
		GameObject cam = Camera.main.gameObject;
		ControlPlay play = cam.GetComponent<ControlPlay>();
		if (rank == 0 || rank == 1)
		{
			play.askForCard = rank;
		}
	}

	public void DoWaitingExchange(int state, int time)
	{
		if(!Game.Instance.IsScenePlay()) {
			Pending.Add("Play", "DoWaitingExchange", state, time);
			return;
		}
		// Time arrives as an integer divided by 100, e.g. 250 becomes 2.5f.
		float sec = time / 100.0f;
		GameObject cam = Camera.main.gameObject;
		ControlPlay play = cam.GetComponent<ControlPlay>();
		// State 0 ends the exchange phase; any other value starts preparing the new round.
		play.exchangeCard = (state == 0) ? false : true;
		play.waitingTime = sec;
		if(!play.exchangeCard) {
			play.DoEndExchange();
		} else {
			play.DoPrepareNewRound();
		}
	}

	public void DoGamePass(int seat)
	{
		if(!Game.Instance.IsScenePlay()) {
			Pending.Add("Play", "DoGamePass", seat);
			return;
		}

		// Shows the pass marker on the passing player's chair and marks that chair inactive;
		// DoGameCollect later restores both.
		GameObject.Find("play").BroadcastMessage("DoGamePassEnabled", new ControlPass.Data() {
			_Val = ControlPlay.FindChair(seat - 1), _Enabled = true });

		ControlActive.Data active = new ControlActive.Data();
		active._Chair = ControlPlay.FindChair(seat - 1);
		active._Enabled = false;
		Game.Instance.DoGameActiveObject(active);
	}

	public void DoGameBonus(int id, int bonus, int seat)
	{
		if(!Game.Instance.IsScenePlay()) {
			Pending.Add("Play", "DoGameBonus", id, bonus, seat);
			return;
		}

		GameObject cam = Camera.main.gameObject;
		UIPlay play = cam.GetComponent<UIPlay>();
		if(play == null)
			return;
		// The 1-based server seat is decremented in place before the visual call.
		seat--;
		play.DoBonusVisual(id, bonus, seat);
	}

	public void DoGameContinueTime(float time)
	{
		if(!Game.Instance.IsScenePlay()) {
			Pending.Add("Play", "DoGameContinueTime", time);
			return;
		}

		GameObject cam = Camera.main.gameObject;
		ControlPlay play = cam.GetComponent<ControlPlay>();
		play.DoGameContinueTime(time);
	}

	public void DoGameContinueStatus(int seat, int status)
	{
		if(!Game.Instance.IsScenePlay()) {
			Pending.Add("Play", "DoGameContinueStatus", seat, status);
			return;
		}

		GameObject cam = Camera.main.gameObject;
		ControlPlay play = cam.GetComponent<ControlPlay>();
		play.DoGameContinueStatus(seat - 1, status);
	}

	public void DoGameResult(List<Room.Result> result)
	{
		if(!Game.Instance.IsScenePlay()) {
			Pending.Add("Play", "DoGameResult", result);
			return;
		}

		GameObject cam = Camera.main.gameObject;
		ControlPlay play = cam.GetComponent<ControlPlay>();
		if(play == null)
			return;

		// Each result's _Seat is made 0-based in place, so the list passed on no longer holds
		// server seat numbers.
		for (int i = 0; i < result.Count; i++) {
			result[i]._Seat = result[i]._Seat - 1;
		}

		play.DoGameResult(result);
	}

	public void DoChat(int user_id, string displayname, int channel, string message)
	{
		GameObject obj = GameObject.Find("chat/window/chat_box");
		if(obj == null)
			return;
		ChatText chat = obj.GetComponent<ChatText>();
		if(chat == null)
			return;

		chat.AddChat(displayname, message, (ChatInput.ChatChannel)channel);
		// System messages go only to the chat box; other channels also get a balloon and, if the
		// chat window is closed, a popup.
		if(channel != (int)ChatInput.ChatChannel.SYSTEM) {
			GameObject cam_play = GameObject.Find("play");
			if(cam_play != null) {
				User user = Game.GetInstance().GetRoom().GetUserByUserID(user_id);
				if(user != null) {
					// A balloon is shown only when the play object exists and the sender is in the
					// current room, placed at the chair mapped from their seat.
					int chair = ControlPlay.FindChair(Game.GetInstance().GetRoom().GetSeatByUserID(user_id));
					cam_play.BroadcastMessage("AddChat", new BalloonChat.Data() {
						_Chair = chair,
						_Text = message,
						_Channel = (ChatInput.ChatChannel)channel });
				}
			}

			UIChat uichat = Camera.main.GetComponent<UIChat>();
			// The popup text is the display name, a colon and a space, then the message.
			if(uichat != null && !uichat.isChatOpen) {
				uichat.doAutoChat(displayname + ": " + message, (ChatInput.ChatChannel)channel);
			}
		}
	}

	public void DoEmotion(int seat, int emo_id)
	{
	}

	public void DoSysMessage(string message)
	{
	}

	public void DoSysCode(int code)
	{
	}

	/// <summary>
	/// Same routing as DoChat, but the balloon carries a sticker id with empty text.
	/// </summary>
	public void DoSticker(int user_id, string displayname, int channel, int sticker_id)
	{
		GameObject obj = GameObject.Find("chat/window/chat_box");
		if(obj == null)
			return;
		ChatText chat = obj.GetComponent<ChatText>();
		if(chat == null)
			return;

		chat.AddSticker(displayname, sticker_id, (ChatInput.ChatChannel)channel);
		if(channel != (int)ChatInput.ChatChannel.SYSTEM) {
			GameObject cam_play = GameObject.Find("play");
			if(cam_play != null) {
				User user = Game.GetInstance().GetRoom().GetUserByUserID(user_id);
				if(user != null) {
					int chair = ControlPlay.FindChair(Game.GetInstance().GetRoom().GetSeatByUserID(user_id));
					cam_play.BroadcastMessage("AddSticker", new BalloonChat.Data() {
						_Chair = chair,
						_Text = string.Empty,
						sticker_id = sticker_id,
						_Channel = (ChatInput.ChatChannel)channel });
				}
			}

			UIChat uichat = Camera.main.GetComponent<UIChat>();
			if(uichat != null && !uichat.isChatOpen) {
				uichat.doAutoChatSticker(displayname, sticker_id, (ChatInput.ChatChannel)channel);
			}
		}
	}

	public void DoTreasureBonusReward(int reward)
	{
		GameObject cam = Camera.main.gameObject;
		UIInfo ui = cam.GetComponent<UIInfo>();
		if(ui != null) {
			ui.DoTreasureBonusReward(reward);
		}
	}

	public void DoUpdateTreasureBonusTime(int time)
	{
		// A time of 0 marks the treasure as ready and enables it; the time is stored for every
		// value.
		if(time == 0) {
			GameObject cam = Camera.main.gameObject;
			UIInfo ui = cam.GetComponent<UIInfo>();
			if(ui != null) {
				ui.TreasureReady(true);
			}
			Game.GetInstance().treasureEnabled = true;
		}
		// Same divide-by-100 scaling as DoWaitingExchange, e.g. 150 becomes 1.5f.
		Game.GetInstance().treasureBonusTime = time / 100.0f;
	}

	public void DoDailyBonusReward(int select)
	{
		Game game = Game.GetInstance();
		List<UIDailyBonus.DailyData> list = game.dailyUserData;
		if(list != null) {
			// The first entry whose _Select is still 0 takes the chosen value; later unselected
			// entries are left alone.
			for(int i = 0; i < list.Count; i++) {
				if(list[i]._Select == 0) {
					list[i]._Select = select;
					break;
				}
			}
		}
		GameObject cam = Camera.main.gameObject;
		UIDailyWheel ui = cam.GetComponent<UIDailyWheel>();
		if(ui != null) {
			// The wheel receives the selection as 0-based, while the stored daily data keeps the
			// server's 1-based value.
			ui.DoDailyBonusReward(select - 1);
		}

		// Schedules a local notification named "daily_reward" with a delay argument of 86400.
		Helper.NotifyAdd("daily_reward", "ถึงเวลารับของรางวัลประจำวันแล้วว~*", 86400);
	}

	public void DoDailyBonusForceReceive(List<UIDailyBonus.DailyData> data, List<int[]> reward)
	{
		Game game = Game.GetInstance();
		Game.SetLoginDisplayDialog("กำลังเดินเข้าล็อบบี้");
		game.dailyUserData = data;
		game.dailyUserRewardData = reward;
		// Setting DAILY before loading tells the lobby to open in the daily bonus state instead of
		// NONE.
		UILobby.initSceneState = UILobby.SceneState.DAILY;
		Game.GetInstance().LoadLevelByName("Lobby", false);
	}

	private void UpdateDailyEvent()
	{
		if(ResManage.found_daily_event)
			ResManage.ui_daily_event.UpdateData();
	}

	public void DoDailyEventData(List<User.DailyEvent> data)
	{
		User user = Game.GetInstance().GetUser();
		user.DailyEvents = data;

		UpdateDailyEvent();
	}

	public void DoDailyEventUpdate(int index, int value, int value_max)
	{
		User user = Game.GetInstance().GetUser();
		// The index refers to the list sent by DoDailyEventData, so that list must already exist.
		user.DailyEvents[index]._Val = value;
		user.DailyEvents[index]._ValMax = value_max;

		UpdateDailyEvent();
	}

	public void DoUpdateBeginnerPoint(int[] point)
	{
		User user = Game.GetInstance().GetUser();
		user.BeginnerPoint = point;
		if(ResManage.found_friend)
			ResManage.ui_friend.UpdateBeginnerData();
	}

	public void DoUpdateShortData(UIShortCut.ShortCutData[] data)
	{
		Game.Instance.shortcutData = data;
	}

	public void DoUpdateShortUpdate(int slot, UIShortCut.ShortCutData data)
	{
		UIShortCut.ShortCutData[] list = Game.Instance.shortcutData;
		// A slot at or beyond the array length is not stored, but the shortcut panel is still
		// refreshed.
		if(slot < list.Length) {
			list[slot] = data;
		}

		GameObject obj = GameObject.Find("right_menu/node/shortcut");
		if(obj != null) {
			UIShortCut ui = obj.GetComponent<UIShortCut>();
			ui.UpdateShortCut();
		}
	}

	public void DoUserStat(User.UserStat stat)
	{
		Game.SetLoginDisplayDialog("กำลังโหลดข้อมูลสถิติ");
		// A value of -1 means no mark yet, so only the first stats received set markPlayAll.
		if(Game.Instance.markPlayAll == -1)
			Game.Instance.markPlayAll = stat.play_all;

		if(stat.login_cont >= 10)	// first login continues 10 -> get achievement
			Pritaza.GameSocial.UpdateAchievementHelper("com.selderio.slaveth.unstoppable", 100.0);

		if(stat.win_cont >= 10)
			Pritaza.GameSocial.UpdateAchievementHelper("com.selderio.slaveth.invincible", 100.0);

		User user = Game.GetInstance().GetUser();
		user.DoUserStat(stat);
	}

	public void DoUpdatePlayAll(int all)
	{
	}

	public void DoUpdatePlayWin(int win)
	{
	}

	public void DoUpdatePlayWinCombo(int win_combo)
	{
	}

	public void DoUpdatePlayMoo(int moo)
	{
	}

	public void DoUpdatePlayMooCombo(int moo_combo)
	{
	}

	public void DoUpdatePlayLeave(int leave)
	{
	}

	public void DoUpdateChipMax(long chip_max)
	{
	}

	public void DoUpdateHonor(int honor)
	{
		User user = Game.Instance.GetUser();
		if(user != null) {
			user.Stat.honor = honor;
			if(ResManage.found_match_search)
				ResManage.ui_match_search.Clear();
			Game.UpdateUIUserData();
		}
	}

	public void DoUpdateBonus(int bonus)
	{
		User user = Game.GetInstance().GetUser();
		int prev_bonus = user.Data.bonus;
		// Same early return and animation direction as DoUpdateChip, applied to the bonus value.
		if(prev_bonus == bonus)
			return;

		user.Data.bonus = bonus;

		var info = Camera.main.GetComponent<UIInfo>();
		if(info != null) {
			info.UpdateBonus(false);
			info.UpdateBonusAnim((prev_bonus < bonus) ? (int)UIInfo.ANIM_BONUS.INCREASE : (int)UIInfo.ANIM_BONUS.DECREASE);
		}
	}

	public void DoShopData(Shop.ShopData[][] data)
	{
		Game.shopData = data;

		if(ResManage.found_shop)
			ResManage.ui_shop.UpdateData();
	}

	private void UpdateInventoryData()
	{
		if(ResManage.found_inventory)
			ResManage.ui_inventory.UpdateData();

		if(ResManage.found_inventory_theme)
			ResManage.ui_inventory_theme.UpdateData();
	}

	public void DoInventoryData(List<User.InventoryData> data)
	{
		Game game = Game.GetInstance();
		Game.SetLoginDisplayDialog("กำลังโหลดข้อมูลไอเทม");
		User user = game.GetUser();
		user.SetUserInventory(data);

		UpdateInventoryData();
	}

	public void DoInventoryUpdate(int slot, User.InventoryData data)
	{
		// Update inventory data.
		Game game = Game.GetInstance();
		User user = game.GetUser();
		List<User.InventoryData> list = user.Inventory;
		// A positive quantity appends when the slot is past the end of the list and replaces the
		// entry otherwise; a zero or negative quantity removes the entry at that slot.
		if(data.quantity > 0) {
			if(slot >= list.Count) {
				list.Add(data);
				// Newly appended items get autouse turned on when a saved preference key for their
				// item id exists, e.g. item 42 checks "ItemAutouse42".
				string ppkey_autouse = "ItemAutouse" + data.item.item_id;
				if(PlayerPrefs.HasKey(ppkey_autouse)) {
					data.item.autouse = true;
				}
			} else {
				list[slot] = data;
			}
		} else {
			list.RemoveAt(slot);
		}

		UpdateInventoryData();
	}

	public void DoEquipmentData(List<ItemData> data)
	{
		Game game = Game.GetInstance();
		Game.SetLoginDisplayDialog("กำลังโหลดข้อมูลอุปกรณ์สวมใส่");
		User user = game.GetUser();

		// Equipment slot 6 with item id 0 is given the fixed id 5101; the theme changes only if
		// that item's icon differs from the saved CurrentTheme value, which defaults to
		// "theme_default".
		if(data[6].item_id == 0) {
			data[6].item_id = 5101;
			string prev_theme = PlayerPrefs.GetString("CurrentTheme", "theme_default");
			ItemEntry item = ItemsDB.GetItem(data[6].item_id);
			if(!item.icon.Equals(prev_theme))
				Game.GetInstance().ChangeTheme(item.icon);
		}
		user.SetUserEquipment(data);

		// update icon on left_menu
		Game.UpdateIconEquip();

		if(ResManage.found_inventory_theme)
			ResManage.ui_inventory_theme.UpdateData();
	}

	public void DoEquipmentUpdate(int user_id, int slot, ItemData data)
	{
		Gear.DataUpdate dataUpdate				 = new Gear.DataUpdate();
		dataUpdate._UserID						= user_id;
		dataUpdate._Slot							= slot;
		dataUpdate._Data							= data;

		// For slot 6 an empty item gets id 5101 as in DoEquipmentData, but the theme is changed
		// without comparing it to the saved one.
		if(dataUpdate._Slot == 6) {
			if(dataUpdate._Data.item_id == 0)
				dataUpdate._Data.item_id = 5101;
			Game.GetInstance()
				.ChangeTheme(ItemsDB.GetItem(dataUpdate._Data.item_id).icon);
		}
		Game.UpdateGearData(dataUpdate);

		// update icon on left_menu
		Game.UpdateIconEquip();

		if(ResManage.found_inventory_theme)
			ResManage.ui_inventory_theme.UpdateData();
	}

	public void DoStickerData(List<StickerData> data)
	{
		Game game = Game.GetInstance();
		Game.SetLoginDisplayDialog("กำลังโหลดข้อมูลสติ๊กเกอร์");
		User user = game.GetUser();
		user.SetUserSticker(data);

		GameObject obj = GameObject.Find("chat/sticker_node");
		if(obj != null) {
			UISticker ui = obj.GetComponent<UISticker>();
			ui.UpdateSticker();
		}
	}

	public void DoStickerUpdate(int sticker_id, int flag)
	{
		Game game = Game.GetInstance();
		User user = game.GetUser();
		bool update = false;

		if(flag == 0) {	// sell
			for(int i = 0; i < user.Sticker.Count; i++) {
				if(user.Sticker[i].id == sticker_id) {
					user.Sticker.RemoveAt(i);
					update = true;
					break;
				}
			}
		} else if(flag == 1) {	// add
			StickerData data = new StickerData();
			data.id = sticker_id;
			user.Sticker.Add(data);
			update = true;
		}

		// The panel is refreshed only when the list changed; a sell also removes the id from the
		// recent sticker list.
		if(update) {
			GameObject obj = GameObject.Find("chat/sticker_node");
			if(obj != null) {
				UISticker ui = obj.GetComponent<UISticker>();
				ui.UpdateSticker();

				if(flag == 0)
					ui.recent.sticker.Remove(sticker_id);
			}
		}
	}

	public void DoUpdateFriendRanking(int user_id, string username, string displayname, int honor)
	{
		Game game = Game.GetInstance();
		User user = game.GetUser();

		if(user != null) {

			bool bUpdate = false;
			User.UserRanking data = null;

			// Creates the ranking list on first use so the search below always runs on a list.
			if(user.FriendsRanking == null)
				user.FriendsRanking = new List<User.UserRanking>();

			for(int i = 0; i < user.FriendsRanking.Count; i++) {
				if(user.FriendsRanking[i]._Username.Equals(username)) {
					data = user.FriendsRanking[i];
					if(user.FriendsRanking[i]._Honor != honor) {
						bUpdate = true;
						user.FriendsRanking[i]._Honor = honor;
					}
					break;
				}
			}

			// A username not already present is added with rank -1, which guarantees it differs
			// from its new rank and so gets a UI update.
			if(data == null) {
				data = new User.UserRanking();
				data._UserID =						user_id;
				data._Rank =						-1;
				data._Username =					username;
				data._Displayname =					displayname;
				data._Honor =						honor;
				user.FriendsRanking.Add(data);
				bUpdate = true;
			}

			if(bUpdate) {
				// Sorts by honor from highest to lowest; List.Sort is unstable, so friends with
				// equal honor may change order between updates.
				user.FriendsRanking.Sort((User.UserRanking a, User.UserRanking b) => {
					if(a._Honor > b._Honor)
						return -1;
					else if(a._Honor < b._Honor)
						return 1;
					return 0;
				});
				// Ranks are renumbered from 1 in sorted order, and only entries whose rank changed
				// are pushed to the UI, e.g. honors 30, 50 and 10 become 50 → 1, 30 → 2, 10 → 3.
				int rank = 1;
				for(int i = 0; i < user.FriendsRanking.Count; i++) {
					int prank = user.FriendsRanking[i]._Rank;
					user.FriendsRanking[i]._Rank = rank;
					if(prank != rank)
						ResManage.ui_ranking.UpdateFriendRanking(user.FriendsRanking[i]);
					rank++;
				}
			}

			// The entry that caused the update is always sent again, even if its rank did not
			// change, and then the UI list is re-sorted.
			if(bUpdate) {
				ResManage.ui_ranking.UpdateFriendRanking(data);
				ResManage.ui_ranking.SortFriendRanking();
			}
		}
	}

	public void DoUpdateServerRanking(List<User.UserRanking> data, List<User.UserRanking> data_top)
	{
		Game game = Game.GetInstance();
		User user = game.GetUser();

		if(user != null) {
			user.ServerRank = data;
			user.ServerTopRank = data_top;
			ResManage.ui_ranking.UpdateServerRanking(data, data_top);
		}
	}

	public void DoEventTracking(string key, string action, string label)
	{
		TrackerController.GetTracker().SendEvent(key, action, label);
	}

	public void DoUIMemoData(int card_type, List<int> points)
	{
		if(!Game.Instance.IsScenePlay()) {
			Pending.Add("Play", "DoUIMemoData", card_type, points);
			return;
		}

		MonoBehaviour.print("DoUIMemoData");
		UIMemo memo = Game.Instance.GetUIMemo();
		if(memo != null) {
			MonoBehaviour.print("DoUIMemoData: memo != null");
			memo.Clear((UIMemo.CardType)card_type);
			memo.EnabledUI((UIMemo.CardType)card_type, true);
			for(int i = 0; i < points.Count; i++) {
				memo.SetPoint((UIMemo.CardType)card_type, points[i], false);
			}
		}
	}

	public void DoUIMemoUpdate(int card_type, int card_point)
	{
		if(!Game.Instance.IsScenePlay()) {
			Pending.Add("Play", "DoUIMemoUpdate", card_type, card_point);
			return;
		}

		UIMemo memo = Game.Instance.GetUIMemo();
		if(memo != null) {
			memo.SetPoint((UIMemo.CardType)card_type, card_point);
		}
	}

	public void DoBuyFirstx2(Dictionary<int, bool> data)
	{
		User user = Game.Instance.GetUser();
		if(user != null) {
			user.BuyFirstx2 = data;
			if(ResManage.found_shop)
				ResManage.ui_shop.UpdateData();
		}
	}

	public void DoBuyAlready(Dictionary<int, bool> data)
	{
		User user = Game.Instance.GetUser();
		if(user != null) {
			user.BuyAlready = data;
			var obj = GameObject.Find("event_10bath");
			if(obj != null) {
				// The status script sits on the child named "root" under the event object, not on
				// the object itself.
				var go = obj.transform.Find("root");
				go.GetComponent<Event10BathStatus>().UpdateStatus();
			}
		}
	}

	public void DoUIMemoClose(int card_type)
	{
		if(!Game.Instance.IsScenePlay()) {
			Pending.Add("Play", "DoUIMemoClose", card_type);
			return;
		}

		UIMemo memo = Game.Instance.GetUIMemo();
		if(memo != null) {
			memo.EnabledUI((UIMemo.CardType)card_type, false);
		}
	}

	public void DoFBShareToken(string token)
	{
		SocialManage._RequestCount = 1;
		SocialManage.DoShareLink(token);
	}

	public void DoFBShareConfig(int give_reward, int get_reward, int give_success, int give_max, int get_max)
	{
		MonoBehaviour.print("give reward: " + give_reward + " get reward: " + get_reward +
			" success: " + give_success + " give max: " + give_max + " get max:" + get_max);
	}

	public void DoFBShareUpdate(int cooldown, int cur_give, int cur_get)
	{
		// Only logs the time of the next share, computed as now plus cooldown seconds, e.g. 3600
		// gives a time one hour later.
		var sec = TimeSpan.FromSeconds(cooldown);
		MonoBehaviour.print("share next time: " + DateTime.Now.Add(sec).ToString("yyyy-MM-dd HH:mm:ss") +
			" cur_give: " + cur_give + " cur_get: " + cur_get + " cooldown: " + cooldown);
	}

	/// <summary>
	/// The buff panel is found by path and refreshed if present; DoBuffData, DoBuffAdd,
	/// DoBuffRemove and DoBuffUpdate call this after changing the user's buffs.
	/// </summary>
	private void UpdateUIBuff()
	{
		var obj = GameObject.Find("left_menu/node/count/buffs/root");
		if(obj != null) {
			UIBuff ui = obj.GetComponent<UIBuff>();
			ui.UpdateBuff();
		}
	}

	/// <summary>
	/// Replaces the whole buff list, while the three methods below change one buff at a time; each
	/// does nothing when no user is loaded.
	/// </summary>
	public void DoBuffData(List<BuffData> buffs)
	{
		User user = Game.Instance.GetUser();
		if(user != null) {
			user.UserBuff = buffs;
			UpdateUIBuff();
		}
	}

	public void DoBuffAdd(BuffData buff)
	{
		User user = Game.Instance.GetUser();
		if(user != null) {
			user.AddBuff(buff);
			UpdateUIBuff();
		}
	}

	public void DoBuffRemove(int buff_id)
	{
		User user = Game.Instance.GetUser();
		if(user != null) {
			user.RemoveBuff(buff_id);
			UpdateUIBuff();
		}
	}

	public void DoBuffUpdate(int buff_id, float remain)
	{
		User user = Game.Instance.GetUser();
		if(user != null) {
			user.UpdateBuff(buff_id, remain);
			UpdateUIBuff();
		}
	}
}
