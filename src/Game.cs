using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The game's hub, driven by the persistent Main: session data (user, room, lobby, rewards),
/// scene changes, login settings, dialogs and the shared overlays.
/// </summary>
internal class Game
{
	public class AnnounceData
	{
		public string _Message;
		public AnnounceChannel _Channel;
	}

	// Same order as ChatInput.ChatChannel; 0 is a server's plain announcement.
	public enum AnnounceChannel
	{
		GLOBAL,
		ROOM,
		SYSTEM,
	}

	public class DialogData
	{
		public string[] _DialogMessageChoice;
		public UIMessageBox.MessageBoxCallback _DialogMessageCallBack;
	}

	public enum SelectState
	{
		NONE,
		SEAT,
	}

	public const bool IAP_ENABLED = true;
	public const bool REDEEM_ENABLED = true;

	const float GAME_WIDTH = 1280f;
	const float GAME_HEIGHT = 720f;
	const int LOGIN_STEPS = 6;
	const float RANK_INTERVAL = 60f;
	const float ADS_COOLDOWN = 300f;
	const float WAITING_TIMEOUT = 15f;
	const int SHARE_PER_DAY = 3;
	const int REVIEW_AFTER_GAMES = 3;
	const string LINK_HOST = "https://links.example/";

	static Game _Instance;
	static Main _Main;
	static LoginController _Login;
	static FreeCookie _FreeCookie;
	static GameObject _FreezeGround;
	static int _FreezeCount;
	static bool _Waiting;
	static float _WaitingUntil;
	static GameObject _Progress;
	static int _ProgressStep;
	static Texture2D _DefaultAvatarTexture;
	static Sprite _DefaultAvatarSprite;
	static int _TargetSlot = -1;

	public static bool debug;
	public static Shop.ShopData[][] shopData;
	public static List<AnnounceData> announceList = new List<AnnounceData>();
	public static SelectState selectState = SelectState.NONE;

	User _User;
	Room _Room;
	Dictionary<int, RoomLobby> _Lobby = new Dictionary<int, RoomLobby>();
	ResourceManager _ResourceManager;
	UIMessageBox _MessageBox;
	Queue<Action> _Dialogs = new Queue<Action>();
	float _ServerRankTime;
	float _FriendRankTime;
	float _AdsTime;
	bool _ReviewShown;

	public Pritaza.IBundleLoader loader { get; set; }
	public User.ResumeData resumeData;
	public List<int> lobbyFlag;
	public List<int> gameCost;
	public int playerCount;
	public int markPlayAll = -1;
	public List<UIDailyBonus.DailyData> dailyUserData;
	public List<int[]> dailyUserRewardData;
	public DailyCookie dailyCookie = new DailyCookie();
	public List<UIInbox.Inbox> inboxData;
	public int inboxMax;
	public UIShortCut.ShortCutData[] shortcutData;
	public float treasureBonusTime;
	public bool treasureEnabled;
	public string Username, Password, FirstName, MiddleName, LastName, Gender;
	public AdminCommand server_command = new AdminCommand();
	public string dialogMessage;
	public DialogData dialogData;
	public bool reviewNeverShow;
	public string EventCode = string.Empty;
	public string RewardCode = string.Empty;

	Game() { }

	public static Game Instance
	{
		get { return _Instance ?? (_Instance = new Game()); }
	}

	public static Game GetInstance()
	{
		return Instance;
	}

	/// <summary>
	/// The first Main that exists (or a new one) is kept across scenes; it hosts the shared
	/// coroutines.
	/// </summary>
	public static Main getMain()
	{
		if (_Main == null) {
			Main[] found = UnityEngine.Object.FindObjectsOfType<Main>();
			_Main = found.Length > 0 ? found[0] : new GameObject("Main").AddComponent<Main>();
			UnityEngine.Object.DontDestroyOnLoad(_Main.gameObject);
		}
		return _Main;
	}

	// Lives on the persistent Main, so login and reconnects work from any scene.
	public static LoginController getLoginController()
	{
		if (_Login == null) {
			_Login = getMain().GetComponent<LoginController>();
			if (_Login == null)
				_Login = getMain().gameObject.AddComponent<LoginController>();
		}
		return _Login;
	}

	public static FreeCookie GetFreeCookie()
	{
		return _FreeCookie ?? (_FreeCookie = new FreeCookie());
	}

	/* ---- Driven by Main ---- */

	public void Start()
	{
		SoundManager.Init();
		GUIEx.SetupGUIEx(GetResourceManager().GetGUISkin(), GAME_WIDTH, GAME_HEIGHT);
		getLoginController();
	}

	public void Update()
	{
		UIObjectButton.ButtonUpdate();
		GUIEx.UpdateGUIEx();
		if (Input.GetKeyDown(KeyCode.Escape))
			ResManage.CloseLastUI();

		if (dialogMessage != null) {
			DialogData data = dialogData ?? new DialogData();
			DoDialogMessage(dialogMessage, data._DialogMessageChoice, data._DialogMessageCallBack);
			dialogMessage = null;
			dialogData = null;
		}
		ShowNextDialog();
		if (announceList.Count > 0)
			DoTryAnounce(false);
		if (_Waiting && Time.realtimeSinceStartup > _WaitingUntil)
			EnabledWaitingState(false);

		GameNetwork.GetInstance().GetPing().DoUpdate();
	}

	// The login progress text, at the bottom of the screen.
	public void OnGUI()
	{
		string text = getLoginController().progressText;
		if (!string.IsNullOrEmpty(text))
			GUIEx.Label(new Rect(0f, GAME_HEIGHT - 40f, GAME_WIDTH, 40f), text);
	}

	public void OnLevelWasLoaded(Main main)
	{
		// Leaving the table drops the room; back at login the session is over.
		if (IsSceneLobby() || IsSceneLogin())
			_Room = null;
		if (IsSceneLogin())
			_User = null;
		// The login progress (and its freeze) lasts until the lobby.
		if (IsSceneLobby())
			DropProgress(true);
		ChatInput.Clear();	// the chat's send times count from the scene's load
		SoundManager.AddBGM();
	}

	public void OnApplicationFocus(bool focus)
	{
		Remote remote = GameNetwork.GetInstance().GetRemote();
		if (remote != null && remote.Connected())
			remote.GetPacket().SendGamefocus(focus ? 1 : 0);
	}

	/* ---- Scenes ---- */

	public void LoadLevelByName(string name, bool ads)
	{
		Intermission.LoadLevel(name, ads);
	}

	public bool IsScenePlay() { return SceneManager.GetActiveScene().name == "Play"; }

	public bool IsSceneLobby() { return SceneManager.GetActiveScene().name == "Lobby"; }

	public bool IsSceneLogin() { return SceneManager.GetActiveScene().name == "Login"; }

	// Replays the Remote calls that arrived while another scene was loaded.
	public void DoSceneLobbyPendingTask()
	{
		Pending.Call("Lobby", GameNetwork.GetInstance().GetRemote());
	}

	public void DoScenePlayPendingTask()
	{
		Pending.Call("Play", GameNetwork.GetInstance().GetRemote());
	}

	// The shared chrome (top bar, left menu, player info) plays its tweens in and out.
	public void LobbyPlayIn() { Broadcast("PlayIn", "info", "left_menu", "player_info"); }

	public void LobbyPlayOut() { Broadcast("PlayOut", "info", "left_menu", "player_info"); }

	public void PlayPlayIn() { Broadcast("PlayIn", "info"); }

	static void Broadcast(string message, params string[] paths)
	{
		foreach (string path in paths) {
			GameObject obj = GameObject.Find(path);
			if (obj != null)
				obj.BroadcastMessage(message, SendMessageOptions.DontRequireReceiver);
		}
	}

	// The bottom bar of the scene, with the buttons that scene offers.
	public void AddBarDown()
	{
		if (GameObject.Find("bar_down") != null)
			return;
		GameObject obj = UnityEngine.Object.Instantiate(Resources.Load("BarDown/bar_down")) as GameObject;
		obj.name = "bar_down";
		List<string> icons = IsSceneLobby()
			? new List<string> { "free", "event", "ranking", "statis" }
			: new List<string> { "statis" };
		obj.GetComponent<BarDownController>().UpdateBarDown(icons);
	}

	public void RemoveProgress()
	{
		DropProgress(false);
	}

	static void DropProgress(bool unfreeze)
	{
		if (_Progress == null)
			return;
		UnityEngine.Object.Destroy(_Progress);
		_Progress = null;
		if (unfreeze)
			EnabledFreezeGround(false);
	}

	/// <summary>
	/// Shows a login step: the text under the screen and a progress bar that moves one step per
	/// call. At the table (a user stat after a game) no bar starts: its freeze would last until the Lobby.
	/// </summary>
	public static void SetLoginDisplayDialog(string text)
	{
		getLoginController().progressText = text;
		if (_Progress == null && Instance.IsScenePlay())
			return;
		if (_Progress == null) {
			_Progress = UnityEngine.Object.Instantiate(Resources.Load("progress")) as GameObject;
			_Progress.name = "progress";
			UnityEngine.Object.DontDestroyOnLoad(_Progress);
			_ProgressStep = 0;
		}
		_ProgressStep++;
		_Progress.GetComponent<ProgressController>().UpdateProgress(text, Mathf.Min(100f, _ProgressStep * 100f / LOGIN_STEPS));
	}

	// Screen size changed: the freeze ground is fitted to the new aspect.
	public void DoUIPosition()
	{
		if (_FreezeGround != null)
			_FreezeGround.GetComponent<FreezeGround>().UpdateScreen();
	}

	/* ---- Theme ---- */

	public string UsingTheme
	{
		get { return PlayerPrefs.GetString("CurrentTheme", "theme_default"); }
	}

	public void ChangeTheme(string themeIcon)
	{
		PlayerPrefs.SetString("CurrentTheme", themeIcon);
		PlayerPrefs.Save();
		if (loader != null)
			getMain().StartCoroutine(LoadTheme(themeIcon));
	}

	// The theme's bundle is loaded, then the music restarts from it.
	IEnumerator LoadTheme(string theme)
	{
		yield return loader.Setup((progress, count, total, name) => { }, new List<string> { theme });
		SoundManager.AddBGM(true);
	}

	/* ---- User, room and lobby ---- */

	public User GetUser() { return _User; }

	public User NewUser(User.UserData data)
	{
		_User = new User(data);
		return _User;
	}

	public bool IsYou(string username)
	{
		return _User != null && _User.Data.username == username;
	}

	public Room GetRoom() { return _Room; }

	public void SetRoom(Room r) { _Room = r; }

	public void ClearLobby() { _Lobby.Clear(); }

	// The table holds every slot of the list in order; null is an empty slot, shown as "create a room".
	public void AddRoomToLobby(int slot, RoomLobby rl) { _Lobby[slot] = rl; }

	public void RemoveRoomFromLobby(int slot) { _Lobby[slot] = null; }

	public RoomLobby GetRoomFromLobbyByRoomSlot(int slot)
	{
		RoomLobby rl;
		return _Lobby.TryGetValue(slot, out rl) ? rl : null;
	}

	public RoomLobby GetRoomFromLobbyByRoomID(int roomId)
	{
		foreach (RoomLobby rl in _Lobby.Values)
			if (rl != null && rl.GetID() == roomId)
				return rl;
		return null;
	}

	public Dictionary<int, RoomLobby> GetRoomLobby() { return _Lobby; }

	// Rankings are asked for at most once per interval.
	public bool serverRankReady { get { return Time.realtimeSinceStartup >= _ServerRankTime; } }

	public bool friendRankReady { get { return Time.realtimeSinceStartup >= _FriendRankTime; } }

	public void ServerRankResetTime() { _ServerRankTime = Time.realtimeSinceStartup + RANK_INTERVAL; }

	public void FriendRankResetTime() { _FriendRankTime = Time.realtimeSinceStartup + RANK_INTERVAL; }

	/// <summary>
	/// Uses the inventory item on a seat. A negative seat first asks for one: the next seat tapped
	/// (RemoteObject) is the target.
	/// </summary>
	public void DoUseItem(int slot, int seat)
	{
		if (seat < 0) {
			_TargetSlot = slot;
			selectState = SelectState.SEAT;
			return;
		}
		Remote remote = GameNetwork.GetInstance().GetRemote();
		if (remote != null)
			remote.GetPacket().SendItemUse(slot, seat);
	}

	public static void DoSelectTarget(object[] args)
	{
		selectState = SelectState.NONE;
		int slot = _TargetSlot;
		_TargetSlot = -1;
		if (slot >= 0)
			Instance.DoUseItem(slot, (int)args[0]);
	}

	// Seat highlighting on the table and on every gear.
	public void DoGameActiveObject(ControlActive.Data d)
	{
		GameObject play = GameObject.Find("play");
		if (play != null)
			play.BroadcastMessage("DoGameActiveObject", d, SendMessageOptions.DontRequireReceiver);
		foreach (Gear gear in UnityEngine.Object.FindObjectsOfType<Gear>())
			gear.ActiveGearObject(d);
	}

	public ResourceManager GetResourceManager()
	{
		return _ResourceManager ?? (_ResourceManager = new ResourceManager());
	}

	/* ---- Login and server ---- */

	public void SetLoginArgument(string user, string pwd, string first, string middle, string last, string gender, string version)
	{
		Username = user;
		Password = pwd;
		FirstName = first;
		MiddleName = middle;
		LastName = last;
		Gender = gender;
		// A web login names its server version itself.
		if (!string.IsNullOrEmpty(version))
			LoginController._Version = version;
	}

	/// <summary>
	/// The server of the current server name (release, beta, alpha) is set by GAME_SERVER_&lt;NAME&gt;,
	/// a ws:// URL.
	/// </summary>
	public Packet.Config GetNetworkConfig()
	{
		string key = "GAME_SERVER_" + (LoginController._Version ?? GetForceServer("release")).ToUpperInvariant();
		string url = Environment.GetEnvironmentVariable(key);
		if (string.IsNullOrEmpty(url))
			throw new InvalidOperationException(key + " is not set");
		return new Packet.Config(url, new Uri(url).Port);
	}

	public string GetForceServer(string current)
	{
		return PlayerPrefs.GetString("ForceServer", current);
	}

	public void SetForceServer(string server)
	{
		PlayerPrefs.SetString("ForceServer", server);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Logs in again with the stored arguments (force 1 resumes the session). The box has no
	/// button: LoginController clears it once the new link is up.
	/// </summary>
	public void DoReconnect(int mode)
	{
		Debug.Log("Reconnect (" + (mode == 1 ? "ping timeout" : "link lost") + ")");
		ShowDialog(null, "กำลังเชื่อมต่อใหม่\nกรุณารอสักครู่...", null, new string[] { null, null });
		getLoginController().ServerLogin(1);
	}

	public void DisconnectBox(string message)
	{
		UIMessageBox box = GetUIMessageBox();
		if (box.GetVisible())
			box.Clear();
		DoDialogMessage(message, new string[] { "ตกลง" }, (b, button) => {
			b.Clear();
			getLoginController().SendToLogin();
		});
	}

	public bool IsRelease()
	{
		return LoginController._Version == "release";
	}

	public string GetVersionString()
	{
		return GameData.BundleVersion + " (" + LoginController._Version + ")";
	}

	public string GetIAPServerID()
	{
		return LoginController._Version;
	}

	/* ---- Dialogs and overlays ---- */

	public UIMessageBox GetUIMessageBox()
	{
		return _MessageBox ?? (_MessageBox = new UIMessageBox());
	}

	public void DoDialogMessage(string msg)
	{
		DoDialogMessage(msg, null, null);
	}

	// Without a callback any button closes the box; with one, the callback must close it.
	public void DoDialogMessage(string msg, string[] choices, UIMessageBox.MessageBoxCallback cb)
	{
		ShowDialog(cb, msg, null, choices ?? new string[] { "ตกลง" });
	}

	public void ShowUIMessageBox(UIMessageBox.MessageBoxCallback cb, string msg, Texture logo, string[] choices)
	{
		ShowDialog(cb, msg, logo, choices);
	}

	// Dialogs wait in turn for the single box; a dialog is also the reply that ends waiting.
	void ShowDialog(UIMessageBox.MessageBoxCallback cb, string msg, Texture logo, string[] choices)
	{
		EnabledWaitingState(false);
		_Dialogs.Enqueue(() => GetUIMessageBox().ShowSetParams(cb, msg, logo, choices));
		ShowNextDialog();
	}

	void ShowNextDialog()
	{
		if (_Dialogs.Count > 0 && !GetUIMessageBox().GetVisible())
			_Dialogs.Dequeue()();
	}

	// A box closed without a callback refreshes the page around a web build.
	public void RefreshWeb()
	{
		if (LoginController.GetPlatform() == "web")
			Application.ExternalCall("refreshWeb");
	}

	/// <summary>
	/// Announcements go to the chat as system lines, with the popup line when the chat is closed.
	/// Without a chat in the scene they wait, unless forced, which shows them as dialogs.
	/// </summary>
	public static void DoTryAnounce(bool force)
	{
		GameObject obj = GameObject.Find("chat/window/chat_box");
		ChatText chat = obj != null ? obj.GetComponent<ChatText>() : null;
		if (chat == null && !force)
			return;
		while (announceList.Count > 0) {
			AnnounceData a = announceList[0];
			announceList.RemoveAt(0);
			if (chat == null) {
				Instance.DoDialogMessage(a._Message);
				continue;
			}
			chat.AddChat(string.Empty, a._Message, ChatInput.ChatChannel.SYSTEM);
			UIChat ui = Camera.main != null ? Camera.main.GetComponent<UIChat>() : null;
			if (ui != null && !ui.isChatOpen)
				ui.doAutoChat(a._Message, Enum.IsDefined(typeof(AnnounceChannel), a._Channel) ? (ChatInput.ChatChannel)a._Channel : ChatInput.ChatChannel.SYSTEM);
		}
	}

	/// <summary>
	/// Calls come in true/false pairs; the full-screen input blocker shows while any is open.
	/// </summary>
	public static void EnabledFreezeGround(bool enabled)
	{
		_FreezeCount = Math.Max(0, _FreezeCount + (enabled ? 1 : -1));
		if (_FreezeGround == null) {
			if (_FreezeCount == 0)
				return;
			_FreezeGround = UnityEngine.Object.Instantiate(Resources.Load("freeze_ground"), new Vector3(0f, 0f, -1300f), Quaternion.identity) as GameObject;
			_FreezeGround.name = "freeze_ground";
			UnityEngine.Object.DontDestroyOnLoad(_FreezeGround);
		}
		_FreezeGround.SetActive(_FreezeCount > 0);
	}

	/// <summary>
	/// Input is blocked while a request waits for its reply; the next dialog or a timeout ends it.
	/// </summary>
	public static void EnabledWaitingState(bool enabled)
	{
		if (enabled)
			_WaitingUntil = Time.realtimeSinceStartup + WAITING_TIMEOUT;
		if (enabled == _Waiting)
			return;
		_Waiting = enabled;
		EnabledFreezeGround(enabled);
	}

	/* ---- UI refresh hooks ---- */

	public static void UpdateUIUserData()
	{
		foreach (UIUserData ui in UnityEngine.Object.FindObjectsOfType<UIUserData>())
			ui.UpdateStatValues();
	}

	public static void UpdateUIInfoData()
	{
		UIInfo info = Camera.main != null ? Camera.main.GetComponent<UIInfo>() : null;
		if (info != null)
			info.UpdateInfoValue();
	}

	// The equipment icons on the left menu.
	public static void UpdateIconEquip()
	{
		Broadcast("UpdateIconEquip", "left_menu");
	}

	public static void UpdateGearData(Gear.DataUpdate d)
	{
		foreach (Gear gear in UnityEngine.Object.FindObjectsOfType<Gear>())
			gear.UpdateGearData(d);
	}

	public UIMemo GetUIMemo() { return FindFirst<UIMemo>(); }

	public InboxNotify GetInboxNotify() { return FindFirst<InboxNotify>(); }

	public Event10BathButton GetEvent10BathButton() { return FindFirst<Event10BathButton>(); }

	static T FindFirst<T>() where T : UnityEngine.Object
	{
		T[] found = UnityEngine.Object.FindObjectsOfType<T>();
		return found.Length > 0 ? found[0] : null;
	}

	public static Texture defaultAvatarTexture
	{
		get { return _DefaultAvatarTexture ?? (_DefaultAvatarTexture = Resources.Load("Gear/avatar_default") as Texture2D); }
	}

	public static Sprite defaultAvatarSprite
	{
		get { return _DefaultAvatarSprite ?? (_DefaultAvatarSprite = Helper.GetSprite((Texture2D)defaultAvatarTexture)); }
	}

	/* ---- Links ---- */

	public void DoOpenURLBugReport() { Application.OpenURL(LINK_HOST + "bug.php"); }

	public void DoOpenURLFacebookFanpage() { Application.OpenURL(LINK_HOST + "fanpage.php"); }

	public void DoOpenURLFacebookGroup() { Application.OpenURL(LINK_HOST + "group.php"); }

	public void DoOpenURLOfficialSite() { Application.OpenURL(LINK_HOST); }

	public void DoOpenURLOtherGame() { Application.OpenURL(LINK_HOST + "games.php"); }

	public void DoOpenURLReview() { Application.OpenURL(LINK_HOST + "review.php"); }

	/* ---- Ads, review, redeem, share, leaderboard ---- */

	// One interstitial per cooldown.
	public bool IsShowAds() { return Time.realtimeSinceStartup >= _AdsTime; }

	public void AddAdsCooldown() { _AdsTime = Time.realtimeSinceStartup + ADS_COOLDOWN; }

	public void ShowReview()
	{
		if (GameObject.Find("review") != null)
			return;
		GameObject obj = UnityEngine.Object.Instantiate(Resources.Load("review")) as GameObject;
		obj.name = "review";
	}

	// Once a session, after a few games, until the player has reviewed.
	public void DoShowReview()
	{
		if (reviewNeverShow || _ReviewShown || _User == null || _User.Stat == null || markPlayAll < 0)
			return;
		if (_User.Stat.play_all - markPlayAll < REVIEW_AFTER_GAMES)
			return;
		_ReviewShown = true;
		ShowReview();
	}

	public void ReviewNotShowInYourLife()
	{
		reviewNeverShow = true;
		Remote remote = GameNetwork.GetInstance().GetRemote();
		if (remote != null)
			remote.GetPacket().SendReview();
		GameObject obj = GameObject.Find("review");
		if (obj != null)
			UnityEngine.Object.Destroy(obj);
		DoOpenURLReview();
	}

	public bool IsRedeemCode()
	{
		return !string.IsNullOrEmpty(EventCode) || !string.IsNullOrEmpty(RewardCode);
	}

	// Automatic posts are limited per day.
	public static bool IsShareAllow(string key)
	{
		string today = DateTime.Now.ToString("yyyy-MM-dd");
		return PlayerPrefs.GetString("ShareDay", string.Empty) != today || PlayerPrefs.GetInt("ShareCount", 0) < SHARE_PER_DAY;
	}

	public static void UpdateShareCount()
	{
		string today = DateTime.Now.ToString("yyyy-MM-dd");
		int count = PlayerPrefs.GetString("ShareDay", string.Empty) == today ? PlayerPrefs.GetInt("ShareCount", 0) : 0;
		PlayerPrefs.SetString("ShareDay", today);
		PlayerPrefs.SetInt("ShareCount", count + 1);
		PlayerPrefs.Save();
	}

	public void ShowLeaderBoard(Action<bool> cb)
	{
		bool signed_in = Pritaza.GameSocial.IsAuthenticated();
		if (signed_in)
			Pritaza.GameSocial.ShowLeaderBoard();
		if (cb != null)
			cb(signed_in);
	}

	public void ShowAchievement(Action<bool> cb)
	{
		bool signed_in = Pritaza.GameSocial.IsAuthenticated();
		if (signed_in)
			Pritaza.GameSocial.ShowAchievements();
		if (cb != null)
			cb(signed_in);
	}
}
