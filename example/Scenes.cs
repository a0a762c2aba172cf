// The scene table: for each scene, which of the game's scripts it holds and on which object (all else is blank).
using System;
using System.Linq;
using UnityEngine;

public static class Scenes
{
	// Build order: Loading 0, Login 1, Lobby 2, Play 3, Intermission 4.
	public static void Register()
	{
		Host.AddScene("Loading", Loading);
		Host.AddScene("Login", Login);
		Host.AddScene("Lobby", Lobby);
		Host.AddScene("Play", Play);
		Host.AddScene("Intermission", Intermission);
		Prefabs.Register();
	}

	static void Loading()
	{
		Common();
		Add("loading", typeof(LoadingController)).GetComponent<LoadingController>()._Loading.AddComponent<UILoading>();
		Add("loading/_Loading/_Skip").SetActive(false);	// as in the prefab: shown when the loader offers the skip
		Add("debug_switch", typeof(DebugSwitch));
		// The maker's SDK objects live from the first scene on.
		foreach (GameObject sdk in new[] {
			Add("PRITAZA_SLAVE_IAPRemote", typeof(RemoteIAPController)),
			Add("PRITAZA_SLAVE_Redeem", typeof(RedeemController)),
			Add("PRITAZA_SLAVE_Banner", typeof(BannerController)),
			Add("PRITAZA_ADS", typeof(InterstitialController)) })
			UnityEngine.Object.DontDestroyOnLoad(sdk);
	}

	static void Login()
	{
		Common(typeof(UILogin));
		Add("bottom_menu/left");
		Add("logo/root/logo");
	}

	static void Lobby()
	{
		// The input fields come first: they start before UILobby hides their panels.
		Add("create_room", typeof(UICreateRoom));
		TextInput("create_room/name/input", 2, typeof(InputUICreateEvent));
		TextInput("create_room/password/input", 3, typeof(InputUICreateEvent));
		TextInput("password_object/key/input", 4, typeof(InputUIPasswordEvent));
		Common(typeof(UILobby), typeof(UIInfo), typeof(UIChat), typeof(UIDailyWheel));
		Add("camera/_DailyBonus/daily_wheel/roll", typeof(Roll));
		Add("camera/_DailyBonus/card/root", typeof(DailyObjectBehaviour));
		Add("lobby/room_data", typeof(UIRoomLobby), typeof(UIAnimateScale));
		Add("lobby/room_data/scroll_view", typeof(ControlRoomLobby));
		for (int i = 1; i <= 6; i++)
			Add("lobby/room_data/scroll_view/" + i + "/room", typeof(RoomObjectBehaviour));
		Add("player_count");
		Add("info");
		foreach (string bar in new[] { "chips/chips_bar", "gold/gold_bar", "energy/energy_bar" })
			Add("info/left/" + bar + "/text", typeof(TextMeshTrans2));
		Add("player_info", typeof(UIUserData));
		Add("left_menu");
		foreach (string part in new[] { "top", "down", "frame" })
			Add("left_menu/node/equip/" + part, typeof(EquipIcon));
		Add("left_menu/node/count/buffs/root", typeof(UIBuff));
		Add("left_menu/node/count/gift_button/daily_cookie/button", typeof(DailyCookieButton));
		// The bundle panels' buttons: the daily cookie's on the gift button, the 10-baht offer's with its product.
		Open("left_menu/node/count/gift_button/daily_cookie/button", "daily_cookie");
		Prefabs.Set(Open("right_menu/node/event_10bath_button", "event_10bath", typeof(Event10BathButton)).GetComponent<Event10BathButton>(), "_ProductID", Prefabs.OfferProduct);
		Add("left_menu/node/video", typeof(ControlVideoAds));
		Add("right_menu");
		Add("right_menu/node/theme", typeof(ThemeButton));
		// The player's own gear; tapping a worn part takes it off.
		Add("gear", typeof(Gear)).GetComponent<Gear>()._Code = 0;
		foreach (string part in new[] { "top", "down", "left", "right", "frame" })
			Add("gear/" + part, typeof(Unequip));
		Add("left_menu/node/inbox", typeof(InboxNotify));
		Chat();
		Add("gm_console/input", typeof(UnityEngine.UI.InputField), typeof(UIAdminInput));
	}

	static void Play()
	{
		// ControlPlay and UIInfo start before UIPlay, whose start uses both (it replays the queued round into ControlPlay).
		Common(typeof(ControlPlay), typeof(UIInfo), typeof(UIPlay), typeof(UIChat));
		Add("play");
		// The chairs (0 is the player's own): dimmed when out of the trick, turn mark and timer, pass and
		// waiting marks; a tap on another chair opens its info.
		for (int i = 0; i < 4; i++)
		{
			Add("play/" + i, typeof(ControlActive)).GetComponent<ControlActive>()._Chair = i;
			Add("play/" + i + "/playing", typeof(ControlPlaying)).GetComponent<ControlPlaying>()._Seat = i;
			Add("play/" + i + "/time", typeof(ControlTime));
			Add("play/" + i + "/pass", typeof(ControlPass)).GetComponent<ControlPass>()._Seat = i;
			Add("play/" + i + "/waiting", typeof(ControlWaiting)).GetComponent<ControlWaiting>()._Chair = i;
			if (i > 0)
				Add("play/" + i, typeof(RemoteObject));
		}
		Add("gear/active", typeof(ControlActive)).GetComponent<ControlActive>()._Chair = 0;
		// The card memo: marks for the 2s and the aces played.
		UIMemo memo = Add("memo", typeof(UIMemo)).GetComponent<UIMemo>();
		typeof(UIMemo).GetField("_Object", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(memo, new[] { Add("memo/2"), Add("memo/a") });
		Add("console");
		Add("console_start");
		// The waiting table's seats: a tap moves the player to an empty one, or (the owner's) kicks its player.
		for (int i = 0; i < 4; i++)
			Add("console_start/root/seat/" + i, typeof(ControlMiniAvatar));
		Add("exchange");
		Add("gear", typeof(Gear)).GetComponent<Gear>()._Code = 0;
		Add("bonus_menu");
		Add("end_game_root");
		Add("BGS/table/rotate");
		Add("info");
		foreach (string bar in new[] { "chips/chips_bar", "gold/gold_bar", "energy/energy_bar" })
			Add("info/left/" + bar + "/text", typeof(TextMeshTrans2));
		Add("capture", typeof(UIObjectButton), typeof(CaptureScreen));
		Chat();
		// A chat balloon over each chair.
		for (int i = 0; i < 4; i++)
			Add("play/" + i, typeof(BalloonChat)).GetComponent<BalloonChat>()._Chair = i;
	}

	// The chat panel (its input writes its own notices, the rate limit, into the chat box), the sticker
	// picker's fifteen cells and the shortcut bar's five slots, which stand apart on the right.
	static void Chat()
	{
		const string chat = "bottom_menu/left/root/chat/";
		GameObject box = Add(chat + "window/chat_box");
		Add(chat + "chat_input/input", typeof(ChatInput), typeof(InputUIChatEvent)).GetComponent<ChatInput>().ChatTextObj = box;
		// The picker and its cells hold just their scripts: the code gives them their tweens.
		var node = new GameObject("sticker_node", typeof(UISticker));
		node.transform.SetParent(Add(chat.TrimEnd('/')).transform, false);
		Transform set = Add(chat + "sticker_node/sticker_set").transform;
		for (int i = 0; i < 15; i++)
			new GameObject(i.ToString(), typeof(UIObjectButton), typeof(StickerObject)).transform.SetParent(set, false);
		Add("right_menu/node/shortcut", typeof(UIShortCut)).transform.localPosition = new Vector3(6f, 0f, 0f);
		for (int i = 0; i < UIShortCut._ROW; i++)
			Add("right_menu/node/shortcut/data/" + i, typeof(ShortCutDropFailed)).transform.localPosition = new Vector3(0f, 2f - i, 0f);
	}

	static void Intermission()
	{
		Common();
		Add("intermission", typeof(global::Intermission), typeof(UIIntermission));
	}

	// Main, and the main camera holding just the scripts that src/ reaches through Camera.main.
	static void Common(params Type[] cameraScripts)
	{
		Add("Main", typeof(Main));
		new GameObject("camera", new[] { typeof(Camera) }.Concat(cameraScripts).ToArray()).tag = "MainCamera";
	}

	// A text field of a lobby dialog: its focus id (UILobby focuses 2 and 4), its collider (the tap area,
	// and the width the field shows its text in) and its enter handler.
	static void TextInput(string path, int id, Type enter)
	{
		Add(path, typeof(ChatInput), typeof(BoxCollider), enter).GetComponent<ChatInput>()._InputID = id;
	}

	// The object at path with these scripts and an OpenUI that opens that asset of the bundle "event" (Prefabs).
	static GameObject Open(string path, string asset, params Type[] scripts)
	{
		OpenUI open = Add(path, scripts.Concat(new[] { typeof(OpenUI) }).ToArray()).GetComponent<OpenUI>();
		Prefabs.Set(open, "bundle_name", "event");
		Prefabs.Set(open, "asset_name", asset);
		return open.gameObject;
	}

	// The object at path (made with its parents as blanks) with these scripts.
	static GameObject Add(string path, params Type[] scripts)
	{
		Transform t = null;
		foreach (string name in path.Split('/'))
		{
			Transform next = t != null ? t.Find(name) : GameObject.Find("/" + name)?.transform;
			if (next == null)
			{
				next = new GameObject(name).transform;
				next.SetParent(t, false);
			}
			t = next;
		}
		foreach (Type s in scripts)
			t.gameObject.AddComponent(s);
		return t.gameObject;
	}
}
