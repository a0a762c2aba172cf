/*
 * Translates between the game's Remote object and a binary message protocol in both directions. To
 * send, a public Send method opens a message with BeginSend(id), writes fields through the
 * returned PacketWriter in a fixed order, and closes it with EndSend. To receive, the constructor
 * fills the inherited _Mapper table so that each server id points to a Recv handler. Each handler
 * reads fields in wire order, mostly through the shared ReadData helpers, and shifts one-based
 * indexes to zero-based. It then usually calls VerifyReadEnd and hands the values to a Do method
 * on _Remote, which also receives the connect and disconnect events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Supplies the protocol layout on top of PacketManager: the id enum, the handler table, the
/// writers and the readers. The reading, writing and dispatch primitives (BeginSend, EndSend,
/// _Mapper, PacketReader) all come from the base class and its companions.
/// </summary>
internal class Packet : PacketManager
{
	/// <summary>
	/// Plain host and port pair filled by the constructor as given, with no range or null checks.
	/// </summary>
	public class Config
	{
		public string host;

		public int port;

		public Config(string h, int p)
		{
			host = h;
			port = p;
		}
	}

	/// <summary>
	/// Message ids for both directions: CS_ names are written by the Send methods and SC_ names are
	/// keys in _Mapper. The two groups reuse the same numbers (CS_LOGIN and SC_DIALOG are both 0),
	/// so an id only has meaning together with its direction, and every use casts it to int. The SC
	/// ids reach 4131, so _Mapper is indexed with values far above one byte.
	/// </summary>
	private enum PacketId
	{
		CS_LOGIN = 0,
		CS_LOGIN_GUEST = 1,
		CS_LUA = 2,
		CS_LOGIN_GUEST_BIND = 3,
		CS_LOGIN_GUEST_DEVICE = 4,
		CS_PING_TIME = 5,
		CS_ROOM_CREATE = 32,
		CS_ROOM_JOIN = 33,
		CS_ROOM_QUICK_JOIN = 34,
		CS_ROOM_QUICK_JOIN_SEARCH = 35,
		CS_ROOM_MATCH_SEARCH = 36,
		CS_SEAT_READY = 48,
		CS_SEAT_GO = 49,
		CS_SEAT_INVITE = 50,
		CS_SEAT_KICK = 51,
		CS_SEAT_LEAVE = 52,
		CS_SEAT_MOVE = 53,
		CS_REQUEST_USERINFO = 54,
		CS_GAME_FOCUS = 55,
		CS_REQUEST_TOPRANKING_USERINFO = 56,
		CS_PLAY = 64,
		CS_EXCHANGE = 65,
		CS_END_GAME = 66,
		CS_CHAT = 80,
		CS_EMOTION = 81,
		CS_STICKER = 82,
		CS_TREASURE_BONUS_SELECT = 96,
		CS_DAILY_BONUS_SELECT = 97,
		CS_DAY_EVENT_RECEIVE = 98,
		CS_BOT_ALLOW = 99,
		CS_SHORTCUT_UPDATE = 100,
		CS_REVIEW = 101,
		CS_REQUEST_INBOX = 102,
		CS_READ_INBOX = 103,
		CS_SEND_EVENT_CODE = 104,
		CS_DELETE_INBOX = 105,
		CS_GET_INBOX_ITEM = 106,
		CS_SHOP_OPEN_EX = 112,
		CS_SHOP_BUY = 113,
		CS_SHOP_OPEN = 114,
		CS_ITEM_UNEQUIP = 129,
		CS_ITEM_UNEQUIP_EX = 130,
		CS_ITEM_USE = 145,
		CS_ITEM_USE_EX = 146,
		CS_SHARE_BONUS = 161,
		CS_INVITE_BONUS = 162,
		CS_INVITE_BONUS_ACCEPT = 163,
		CS_REQUEST_FRIEND_RANKING = 164,
		CS_REQUEST_SERVER_RANKING = 165,
		CS_BONUS_SEND_HEART = 166,
		CS_DAILY_COOKIE = 167,
		CS_REQUEST_EVENT_DATA = 168,
		CS_EVENT_WHEEL = 169,
		CS_REQUEST_EVENT_DETAIL_DATA = 170,
		CS_FB_SHARE_GET_TOKEN = 192,
		CS_FB_SHARE_VERIFY = 193,
		CS_FB_SHARE_REQUEST_DATA = 194,
		/// <summary>
		/// Server-to-client ids start over from 0 here and overlap the client-to-server values
		/// above.
		/// </summary>
		SC_DIALOG = 0,
		SC_DIALOG_CODE = 1,
		SC_ERROR = 2,
		SC_ERROR_CODE = 3,
		SC_ANNOUNCE = 4,
		SC_LUA_RESULT = 5,
		SC_LUA_ERROR = 6,
		SC_DIALOG_ERROR = 7,
		SC_FORCE_UPDATE = 8,
		SC_USER_DATA = 16,
		SC_USER_ENTER_LOBBY = 17,
		SC_UPDATE_CHIP = 18,
		SC_UPDATE_GOLD = 19,
		SC_UPDATE_LEVEL = 20,
		SC_UPDATE_EXP = 21,
		SC_UPDATE_EXP_MAX = 22,
		SC_UPDATE_VIP = 23,
		SC_UPDATE_CONFIG = 24,
		SC_UPDATE_CONFIG_MATCH_SEARCH = 25,
		SC_ROOM_LIST = 32,
		SC_ROOM_UPDATE = 33,
		SC_ROOM_ADD = 34,
		SC_ROOM_REMOVE = 35,
		SC_ROOM_ENTER = 36,
		SC_ROOM_STATUS = 37,
		SC_ROOM_UPDATE_OWNER = 38,
		SC_ROOM_ENTER_EX = 39,
		SC_PLAYER_COUNT = 40,
		SC_ROOM_CONFIG = 41,
		SC_ROOM_MATCH_SEARCH = 42,
		SC_ROOM_CONTINUE = 43,
		SC_SEAT_SIT = 48,
		SC_SEAT_STAND = 49,
		SC_SEAT_READY = 50,
		SC_USERINFO = 51,
		SC_SEAT_SIT_EX = 52,
		SC_GAME_RESUME = 64,
		SC_GAME_ROUND = 65,
		SC_GAME_TURN = 66,
		SC_GAME_PLAY = 67,
		SC_GAME_COLLECT = 68,
		SC_GAME_SUSPEND = 69,
		SC_GAME_ROTATE = 70,
		SC_GAME_RANK = 71,
		SC_GAME_SCORE = 74,
		SC_GAME_SUMMARY = 75,
		SC_GAME_EXCHANGE = 76,
		SC_GAME_ASK_FOR_CARD = 77,
		SC_GAME_WAITING_EXCHANGE = 78,
		SC_GAME_PASS = 79,
		SC_GAME_RESULT = 80,
		SC_GAME_BONUS = 81,
		SC_GAME_COLLECT_HAND = 82,
		SC_GAME_START_ROUND = 83,
		SC_GAME_CONTINUE_TIME = 84,
		SC_GAME_CONTINUE_STATUS = 85,
		SC_GAME_RESULT_EX = 86,
		SC_CHAT = 96,
		SC_EMOTION = 97,
		SC_SYSMSG = 98,
		SC_SYSCODE = 99,
		SC_STICKER = 100,
		SC_TREASURE_BONUS_REWARD = 113,
		SC_UPDATE_TREASURE_BONUS_TIME = 114,
		SC_DAILY_BONUS_REWARD = 115,
		SC_DAILY_BONUS_FORCE_RECEIVE = 116,
		SC_DAILY_EVENT_DATA = 117,
		SC_DAILY_EVENT_UPDATE = 118,
		SC_UPDATE_BEGINNER_POINT = 119,
		SC_SHORTCUT_DATA = 120,
		SC_SHORTCUT_UPDATE = 121,
		SC_USER_STAT = 128,
		SC_UPDATE_PLAY_ALL = 129,
		SC_UPDATE_PLAY_WIN = 130,
		SC_UPDATE_PLAY_WIN_COMBO = 131,
		SC_UPDATE_PLAY_MOO = 132,
		SC_UPDATE_PLAY_MOO_COMBO = 133,
		SC_UPDATE_PLAY_LEAVE = 134,
		SC_UPDATE_CHIP_MAX = 135,
		SC_UPDATE_HONOR = 136,
		SC_UPDATE_BONUS = 137,
		SC_SHOP_DATA_EX = 144,
		SC_SHOP_DATA = 145,
		SC_INVENTORY_DATA = 160,
		SC_INVENTORY_UPDATE = 161,
		SC_INVENTORY_DATA_EX = 162,
		SC_INVENTORY_UPDATE_EX = 163,
		SC_EQUIPMENT_DATA = 176,
		SC_EQUIPMENT_UPDATE = 177,
		SC_EQUIPMENT_DATA_EX = 178,
		SC_EQUIPMENT_UPDATE_EX = 179,
		SC_STICKER_DATA = 192,
		SC_STICKER_UPDATE = 193,
		SC_UPDATE_FRIEND_RANKING = 208,
		SC_NEW_USER = 209,
		SC_UPDATE_SERVER_RANKING = 210,
		SC_UPDATE_FACEBOOK_FRIEND = 211,
		SC_UPDATE_EVENT_DETAIL = 212,
		SC_FRIEND_LIST = 224,
		SC_FRIEND_ADD = 225,
		SC_FRIEND_REMOVE = 226,
		SC_FRIEND_STATUS = 227,
		SC_FRIEND_REQUEST = 228,
		SC_FREE_COOKIE = 240,
		SC_UPDATE_ACHIEVEMENT = 241,
		SC_REVIEW = 242,
		SC_UPDATE_INBOX_NOTIFY = 243,
		SC_UPDATE_INBOX = 244,
		SC_ROOM_LIST_FLAG = 245,
		SC_ROOM_CONFIG_EX = 246,
		SC_UPDATE_USER_PERM = 247,
		SC_NOTICE_ITEM = 248,
		SC_PING_CONFIG = 249,
		SC_PING_TIME = 250,
		SC_UPDATE_DAILY_COOKIE = 251,
		SC_BUY_LIMIT = 252,
		SC_EVENT_DATA = 253,
		SC_UPDATE_EVENT_WHEEL = 254,
		SC_REWARD_EVENT_WHEEL = 255,
		/// <summary>
		/// From here the server ids leave the single-byte range and start at 4096.
		/// </summary>
		SC_EVENT_TRACKING = 4096,
		SC_UI_MEMO_DATA = 4097,
		SC_UI_MEMO_UPDATE = 4098,
		SC_UI_MEMO_CLOSE = 4099,
		SC_BUY_FIRST_X2 = 4100,
		SC_BUY_ALREADY = 4101,
		SC_NOTICE_ITEM_EX = 4102,
		SC_EVENT_DATA_EX = 4103,
		SC_UPDATE_EVENT_WHEEL_EX = 4104,
		SC_UPDATE_EVENT_DETAIL_EX = 4105,
		SC_BUY_LIMIT_EX = 4106,
		SC_FB_SHARE_TOKEN = 4112,
		SC_FB_SHARE_CONFIG = 4113,
		SC_FB_SHARE_UPDATE = 4114,
		SC_BUFF_DATA = 4128,
		SC_BUFF_ADD = 4129,
		SC_BUFF_REMOVE = 4130,
		SC_BUFF_UPDATE = 4131
	}

	/// <summary>
	/// Receives every decoded message and every connection event; set once in the constructor and
	/// not reassigned in this class.
	/// </summary>
	private Remote _Remote;

	/// <summary>
	/// _Remote is stored before PacketMapper runs because every registered handler calls into it. A
	/// null remote is stored without a check and would only fail when the first handler or
	/// connection event fires.
	/// </summary>
	public Packet(Remote remote)
	{
		_Remote = remote;
		PacketMapper();
	}

	/// <summary>
	/// Forwards the base class connect event to Remote; no state in this class changes.
	/// </summary>
	protected override void OnConnected()
	{
		_Remote.OnConnected();
	}

	/// <summary>
	/// Forwards the disconnect event to Remote; nothing here is reset.
	/// </summary>
	protected override void OnDisconnected()
	{
		_Remote.OnDisconnected();
	}

	/// <summary>
	/// Ties each SC id to the Recv method that parses it. Some enum ids get no entry:
	/// SC_INVENTORY_DATA, SC_INVENTORY_UPDATE, SC_EQUIPMENT_DATA and SC_EQUIPMENT_UPDATE are left
	/// out in favour of their _EX forms. A second assignment to the same index would replace the
	/// first, so each id should appear once.
	/// </summary>
	private void PacketMapper()
	{
		// All handlers share the (int packet_id, PacketReader pr) shape; none of the shown
		// handlers read packet_id.
		_Mapper[(int)PacketId.SC_DIALOG] = RecvDialog;
		_Mapper[(int)PacketId.SC_DIALOG_ERROR] = RecvDialogError;
		_Mapper[(int)PacketId.SC_FORCE_UPDATE] = RecvForceUpdate;
		_Mapper[(int)PacketId.SC_DIALOG_CODE] = RecvDialogCode;
		_Mapper[(int)PacketId.SC_ERROR] = RecvError;
		_Mapper[(int)PacketId.SC_ERROR_CODE] = RecvErrorCode;
		_Mapper[(int)PacketId.SC_ANNOUNCE] = RecvAnnounce;
		_Mapper[(int)PacketId.SC_LUA_RESULT] = RecvLUAResult;
		_Mapper[(int)PacketId.SC_LUA_ERROR] = RecvLUAError;
		_Mapper[(int)PacketId.SC_USER_DATA] = RecvUserData;
		_Mapper[(int)PacketId.SC_USER_ENTER_LOBBY] = RecvUserEnterLobby;
		_Mapper[(int)PacketId.SC_UPDATE_CHIP] = RecvUpdateChip;
		_Mapper[(int)PacketId.SC_UPDATE_GOLD] = RecvUpdateGold;
		_Mapper[(int)PacketId.SC_UPDATE_LEVEL] = RecvUpdateLevel;
		_Mapper[(int)PacketId.SC_UPDATE_EXP] = RecvUpdateEXP;
		_Mapper[(int)PacketId.SC_UPDATE_EXP_MAX] = RecvUpdateEXPMax;
		_Mapper[(int)PacketId.SC_UPDATE_VIP] = RecvUpdateVIP;
		_Mapper[(int)PacketId.SC_UPDATE_CONFIG] = RecvUpdateConfig;
		_Mapper[(int)PacketId.SC_UPDATE_CONFIG_MATCH_SEARCH] = RecvUpdateConfigMatchSearch;
		_Mapper[(int)PacketId.SC_ROOM_LIST] = RecvRoomList;
		_Mapper[(int)PacketId.SC_ROOM_UPDATE] = RecvRoomUpdate;
		_Mapper[(int)PacketId.SC_ROOM_ADD] = RecvRoomAdd;
		_Mapper[(int)PacketId.SC_ROOM_REMOVE] = RecvRoomRemove;
		_Mapper[(int)PacketId.SC_ROOM_ENTER] = RecvRoomEnter;
		_Mapper[(int)PacketId.SC_ROOM_ENTER_EX] = RecvRoomEnterEx;
		_Mapper[(int)PacketId.SC_PLAYER_COUNT] = RecvPlayerCount;
		_Mapper[(int)PacketId.SC_ROOM_CONFIG] = RecvRoomConfig;
		_Mapper[(int)PacketId.SC_ROOM_MATCH_SEARCH] = RecvRoomMatchSearch;
		_Mapper[(int)PacketId.SC_ROOM_STATUS] = RecvRoomStatus;
		_Mapper[(int)PacketId.SC_ROOM_UPDATE_OWNER] = RecvRoomUpdateOwner;
		_Mapper[(int)PacketId.SC_ROOM_CONTINUE] = RecvRoomContinue;
		_Mapper[(int)PacketId.SC_SEAT_SIT] = RecvSeatSit;
		_Mapper[(int)PacketId.SC_SEAT_SIT_EX] = RecvSeatSitEx;
		_Mapper[(int)PacketId.SC_SEAT_STAND] = RecvSeatStand;
		_Mapper[(int)PacketId.SC_SEAT_READY] = RecvSeatReady;
		_Mapper[(int)PacketId.SC_USERINFO] = RecvUserInfo;
		_Mapper[(int)PacketId.SC_GAME_RESUME] = RecvGameResume;
		_Mapper[(int)PacketId.SC_GAME_ROUND] = RecvGameRound;
		_Mapper[(int)PacketId.SC_GAME_START_ROUND] = RecvGameStartRound;
		_Mapper[(int)PacketId.SC_GAME_TURN] = RecvGameTurn;
		_Mapper[(int)PacketId.SC_GAME_PLAY] = RecvGamePlay;
		_Mapper[(int)PacketId.SC_GAME_COLLECT] = RecvGameCollect;
		_Mapper[(int)PacketId.SC_GAME_COLLECT_HAND] = RecvGameCollectHand;
		_Mapper[(int)PacketId.SC_GAME_SUSPEND] = RecvGameSuspend;
		_Mapper[(int)PacketId.SC_GAME_ROTATE] = RecvGameRotate;
		_Mapper[(int)PacketId.SC_GAME_RANK] = RecvGameRank;
		_Mapper[(int)PacketId.SC_GAME_SCORE] = RecvGameScore;
		_Mapper[(int)PacketId.SC_GAME_SUMMARY] = RecvGameSummary;
		_Mapper[(int)PacketId.SC_GAME_EXCHANGE] = RecvGameExchange;
		_Mapper[(int)PacketId.SC_GAME_ASK_FOR_CARD] = RecvGameAskForCard;
		_Mapper[(int)PacketId.SC_GAME_WAITING_EXCHANGE] = RecvGameWaitingExchange;
		_Mapper[(int)PacketId.SC_GAME_PASS] = RecvGamePass;
		_Mapper[(int)PacketId.SC_GAME_RESULT] = RecvGameResult;
		_Mapper[(int)PacketId.SC_GAME_BONUS] = RecvGameBonus;
		_Mapper[(int)PacketId.SC_GAME_CONTINUE_TIME] = RecvGameContinueTime;
		_Mapper[(int)PacketId.SC_GAME_CONTINUE_STATUS] = RecvGameContinueStatus;
		_Mapper[(int)PacketId.SC_GAME_RESULT_EX] = RecvGameResultEx;
		_Mapper[(int)PacketId.SC_CHAT] = RecvChat;
		_Mapper[(int)PacketId.SC_EMOTION] = RecvEmotion;
		_Mapper[(int)PacketId.SC_SYSMSG] = RecvSysMessage;
		_Mapper[(int)PacketId.SC_SYSCODE] = RecvSysCode;
		_Mapper[(int)PacketId.SC_STICKER] = RecvSticker;
		_Mapper[(int)PacketId.SC_TREASURE_BONUS_REWARD] = RecvTreasureBonusReward;
		_Mapper[(int)PacketId.SC_UPDATE_TREASURE_BONUS_TIME] = RecvUpdateTreasureBonusTime;
		_Mapper[(int)PacketId.SC_DAILY_BONUS_REWARD] = RecvDailyBonusReward;
		_Mapper[(int)PacketId.SC_DAILY_BONUS_FORCE_RECEIVE] = RecvDailyBonusForceReceive;
		_Mapper[(int)PacketId.SC_DAILY_EVENT_DATA] = RecvDailyEventData;
		_Mapper[(int)PacketId.SC_DAILY_EVENT_UPDATE] = RecvDailyEventUpdate;
		_Mapper[(int)PacketId.SC_UPDATE_BEGINNER_POINT] = RecvBeginnerPoint;
		_Mapper[(int)PacketId.SC_SHORTCUT_DATA] = RecvShortCutData;
		_Mapper[(int)PacketId.SC_SHORTCUT_UPDATE] = RecvShortCutUpdate;
		_Mapper[(int)PacketId.SC_USER_STAT] = RecvUserStat;
		_Mapper[(int)PacketId.SC_UPDATE_PLAY_ALL] = RecvUpdatePlayAll;
		_Mapper[(int)PacketId.SC_UPDATE_PLAY_WIN] = RecvUpdatePlayWin;
		_Mapper[(int)PacketId.SC_UPDATE_PLAY_WIN_COMBO] = RecvUpdatePlayWinCombo;
		_Mapper[(int)PacketId.SC_UPDATE_PLAY_MOO] = RecvUpdatePlayMoo;
		_Mapper[(int)PacketId.SC_UPDATE_PLAY_MOO_COMBO] = RecvUpdatePlayMooCombo;
		_Mapper[(int)PacketId.SC_UPDATE_PLAY_LEAVE] = RecvUpdatePlayLeave;
		_Mapper[(int)PacketId.SC_UPDATE_CHIP_MAX] = RecvUpdateChipMax;
		_Mapper[(int)PacketId.SC_UPDATE_HONOR] = RecvUpdateHonor;
		_Mapper[(int)PacketId.SC_UPDATE_BONUS] = RecvUpdateBonus;
		_Mapper[(int)PacketId.SC_SHOP_DATA] = RecvShopData;
		_Mapper[(int)PacketId.SC_SHOP_DATA_EX] = RecvShopDataEx;
		// The _EX inventory and equipment ids are bound to handlers named without the suffix, so a
		// handler's name alone does not tell which wire id it parses.
		_Mapper[(int)PacketId.SC_INVENTORY_DATA_EX] = RecvInventoryData;
		_Mapper[(int)PacketId.SC_INVENTORY_UPDATE_EX] = RecvInventoryUpdate;
		_Mapper[(int)PacketId.SC_EQUIPMENT_DATA_EX] = RecvEquipmentData;
		_Mapper[(int)PacketId.SC_EQUIPMENT_UPDATE_EX] = RecvEquipmentUpdate;
		_Mapper[(int)PacketId.SC_STICKER_DATA] = RecvStickerData;
		_Mapper[(int)PacketId.SC_STICKER_UPDATE] = RecvStickerUpdate;
		_Mapper[(int)PacketId.SC_UPDATE_FRIEND_RANKING] = RecvUpdateFriendRanking;
		_Mapper[(int)PacketId.SC_UPDATE_SERVER_RANKING] = RecvUpdateServerRanking;
		_Mapper[(int)PacketId.SC_UPDATE_FACEBOOK_FRIEND] = RecvUpdateFacebookFriend;
		_Mapper[(int)PacketId.SC_UPDATE_EVENT_DETAIL_EX] = RecvUpdateEventDetail;
		_Mapper[(int)PacketId.SC_NEW_USER] = RecvNewUser;
		_Mapper[(int)PacketId.SC_FRIEND_LIST] = RecvFriendList;
		_Mapper[(int)PacketId.SC_FRIEND_ADD] = RecvFriendAdd;
		_Mapper[(int)PacketId.SC_FRIEND_REMOVE] = RecvFriendRemove;
		_Mapper[(int)PacketId.SC_FRIEND_STATUS] = RecvFriendStatus;
		_Mapper[(int)PacketId.SC_FRIEND_REQUEST] = RecvFriendRequest;
		_Mapper[(int)PacketId.SC_FREE_COOKIE] = RecvFreeCookie;
		_Mapper[(int)PacketId.SC_UPDATE_ACHIEVEMENT] = RecvUpdateAchievement;
		_Mapper[(int)PacketId.SC_REVIEW] = RecvReview;
		_Mapper[(int)PacketId.SC_UPDATE_INBOX_NOTIFY] = RecvUpdateInboxNotify;
		_Mapper[(int)PacketId.SC_UPDATE_INBOX] = RecvUpdateInbox;
		_Mapper[(int)PacketId.SC_ROOM_LIST_FLAG] = RecvRoomListFlag;
		_Mapper[(int)PacketId.SC_ROOM_CONFIG_EX] = RecvRoomConfigEx;
		_Mapper[(int)PacketId.SC_UPDATE_USER_PERM] = RecvUpdateUserPerm;
		// Likewise only the _EX id of notice item, buy limit, event data, event wheel and event
		// detail reaches a handler; their plain ids have no entry.
		_Mapper[(int)PacketId.SC_NOTICE_ITEM_EX] = RecvNoticeItem;
		_Mapper[(int)PacketId.SC_PING_CONFIG] = RecvPingConfig;
		_Mapper[(int)PacketId.SC_PING_TIME] = RecvPingTime;
		_Mapper[(int)PacketId.SC_UPDATE_DAILY_COOKIE] = RecvDailyCookie;
		_Mapper[(int)PacketId.SC_BUY_LIMIT_EX] = RecvBuyLimit;
		_Mapper[(int)PacketId.SC_EVENT_DATA_EX] = RecvEventData;
		_Mapper[(int)PacketId.SC_UPDATE_EVENT_WHEEL_EX] = RecvUpdateEventWheel;
		_Mapper[(int)PacketId.SC_REWARD_EVENT_WHEEL] = RecvRewardEventWheel;
		_Mapper[(int)PacketId.SC_EVENT_TRACKING] = RecvEventTracking;
		_Mapper[(int)PacketId.SC_UI_MEMO_DATA] = RecvUIMemoData;
		_Mapper[(int)PacketId.SC_UI_MEMO_UPDATE] = RecvUIMemoUpdate;
		_Mapper[(int)PacketId.SC_UI_MEMO_CLOSE] = RecvUIMemoClose;
		_Mapper[(int)PacketId.SC_BUY_FIRST_X2] = RecvBuyFirstx2;
		_Mapper[(int)PacketId.SC_BUY_ALREADY] = RecvBuyAlready;
		_Mapper[(int)PacketId.SC_FB_SHARE_TOKEN] = RecvFBShareToken;
		_Mapper[(int)PacketId.SC_FB_SHARE_UPDATE] = RecvFBShareUpdate;
		_Mapper[(int)PacketId.SC_FB_SHARE_CONFIG] = RecvFBShareConfig;
		_Mapper[(int)PacketId.SC_BUFF_DATA] = RecvBuffData;
		_Mapper[(int)PacketId.SC_BUFF_ADD] = RecvBuffAdd;
		_Mapper[(int)PacketId.SC_BUFF_REMOVE] = RecvBuffRemove;
		_Mapper[(int)PacketId.SC_BUFF_UPDATE] = RecvBuffUpdate;
	}

	/// <summary>
	/// The order of the Write calls is the message layout: constant byte, platform, account
	/// strings, force, version string, gender, come_from and version code. Reordering the calls
	/// changes what is sent. force and come_from each go out as one byte.
	/// </summary>
	public void SendLogin(string user, string passwd, string first_name, string middle_name, string last_name, string platform, string gender, int force, LoginController.ComeFrom come_from)
	{
		PacketWriter packetWriter = BeginSend((int)PacketId.CS_LOGIN);
		// The same constant first byte opens all four login messages, ahead of the platform
		// string.
		packetWriter.WriteUInt8(2);
		packetWriter.WriteString(platform);
		packetWriter.WriteString(user);
		packetWriter.WriteString(passwd);
		packetWriter.WriteString(first_name);
		packetWriter.WriteString(middle_name);
		packetWriter.WriteString(last_name);
		packetWriter.WriteUInt8(force);
		// The version string here and the numeric version code at the end come from GameData, not
		// from the caller.
		packetWriter.WriteString(GameData.BundleVersion);
		packetWriter.WriteString(gender);
		packetWriter.WriteUInt8((int)come_from);
		packetWriter.WriteUInt32(GameData.BundleVersionCode);
		EndSend();
	}

	/// <summary>
	/// Shorter layout than SendLogin: constant byte, platform, guest id, force and version string
	/// only, with no name fields, gender, come_from or version code.
	/// </summary>
	public void SendLoginGuest(string guest, string platform, int force)
	{
		PacketWriter packetWriter = BeginSend((int)PacketId.CS_LOGIN_GUEST);
		packetWriter.WriteUInt8(2);
		packetWriter.WriteString(platform);
		packetWriter.WriteString(guest);
		packetWriter.WriteUInt8(force);
		packetWriter.WriteString(GameData.BundleVersion);
		EndSend();
	}

	/// <summary>
	/// Carries the guest id followed by the account fields. It ends with the version code like
	/// SendLogin but has no gender or come_from byte.
	/// </summary>
	public void SendLoginGuestBind(string guest, string user, string passwd, string first_name, string middle_name, string last_name, string platform, int force)
	{
		PacketWriter packetWriter = BeginSend((int)PacketId.CS_LOGIN_GUEST_BIND);
		packetWriter.WriteUInt8(2);
		packetWriter.WriteString(platform);
		packetWriter.WriteString(guest);
		packetWriter.WriteString(user);
		packetWriter.WriteString(passwd);
		packetWriter.WriteString(first_name);
		packetWriter.WriteString(middle_name);
		packetWriter.WriteString(last_name);
		packetWriter.WriteUInt8(force);
		packetWriter.WriteString(GameData.BundleVersion);
		packetWriter.WriteUInt32(GameData.BundleVersionCode);
		EndSend();
	}

	/// <summary>
	/// Same layout as SendLogin minus the gender string, sent under its own id.
	/// </summary>
	public void SendLoginGuestDevice(string user, string passwd, string first_name, string middle_name, string last_name, string platform, int force, LoginController.ComeFrom come_from)
	{
		PacketWriter packetWriter = BeginSend((int)PacketId.CS_LOGIN_GUEST_DEVICE);
		packetWriter.WriteUInt8(2);
		packetWriter.WriteString(platform);
		packetWriter.WriteString(user);
		packetWriter.WriteString(passwd);
		packetWriter.WriteString(first_name);
		packetWriter.WriteString(middle_name);
		packetWriter.WriteString(last_name);
		packetWriter.WriteUInt8(force);
		packetWriter.WriteString(GameData.BundleVersion);
		packetWriter.WriteUInt8((int)come_from);
		packetWriter.WriteUInt32(GameData.BundleVersionCode);
		EndSend();
	}

	/// <summary>
	/// Id-only message: BeginSend followed directly by EndSend sends an empty body, and the
	/// returned writer is not needed. The other parameterless Send methods follow the same pattern.
	/// </summary>
	public void SendPingTime()
	{
		BeginSend((int)PacketId.CS_PING_TIME);
		EndSend();
	}

	/// <summary>
	/// Sends the caller's text unchanged as one string.
	/// </summary>
	public void SendLUA(string lua)
	{
		PacketWriter packetWriter = BeginSend((int)PacketId.CS_LUA);
		packetWriter.WriteString(lua);
		EndSend();
	}

	/// <summary>
	/// Zero-based choices from the caller are sent as one-based. For example type 0, cost 2, time 1
	/// and slot 3 go out as 1, 3, 2 and 4. Name and password are strings, so an empty password is
	/// still written as a string field.
	/// </summary>
	public void SendRoomCreate(string room_name, int type, int cost, int time, string pwd, int slot)
	{
		PacketWriter packetWriter = BeginSend((int)PacketId.CS_ROOM_CREATE);
		packetWriter.WriteString(room_name);
		packetWriter.WriteUInt8(type + 1);
		packetWriter.WriteUInt8(cost + 1);
		packetWriter.WriteUInt8(time + 1);
		packetWriter.WriteString(pwd);
		packetWriter.WriteUInt8(slot + 1);
		EndSend();
	}

	/// <summary>
	/// The room id is written as a 32-bit value with no offset, unlike the index fields of
	/// SendRoomCreate.
	/// </summary>
	public void SendRoomJoin(int room_id, string pwd)
	{
		PacketWriter packetWriter = BeginSend((int)PacketId.CS_ROOM_JOIN);
		packetWriter.WriteUInt32(room_id);
		packetWriter.WriteString(pwd);
		EndSend();
	}

	public void SendRoomQuickJoin()
	{
		BeginSend((int)PacketId.CS_ROOM_QUICK_JOIN);
		EndSend();
	}

	/// <summary>
	/// cost_index is zero-based here and sent plus one, so index 0 goes out as 1.
	/// </summary>
	public void SendRoomQuickJoinSearch(int cost_index)
	{
		PacketWriter packetWriter = BeginSend((int)PacketId.CS_ROOM_QUICK_JOIN_SEARCH);
		packetWriter.WriteUInt8(cost_index + 1);
		EndSend();
	}

	public void SendRoomMatchSearch()
	{
		BeginSend((int)PacketId.CS_ROOM_MATCH_SEARCH);
		EndSend();
	}

	/// <summary>
	/// true is sent as 1 and false as 0.
	/// </summary>
	public void SendSeatReady(bool ready)
	{
		PacketWriter packetWriter = BeginSend((int)PacketId.CS_SEAT_READY);
		packetWriter.WriteUInt8(ready ? 1 : 0);
		EndSend();
	}

	public void SendSeatGo()
	{
		BeginSend((int)PacketId.CS_SEAT_GO);
		EndSend();
	}

	/// <summary>
	/// user_id goes out unchanged as 32 bits.
	/// </summary>
	public void SendSeatInvite(int user_id)
	{
		PacketWriter packetWriter = BeginSend((int)PacketId.CS_SEAT_INVITE);
		packetWriter.WriteUInt32(user_id);
		EndSend();
	}

	/// <summary>
	/// Seats are zero-based in the client and sent plus one: seat 0 goes out as 1 and seat 3 as 4.
	/// SendSeatMove and SendRequestUserInfo follow the same rule.
	/// </summary>
	public void SendSeatKick(int seat)
	{
		PacketWriter packetWriter = BeginSend((int)PacketId.CS_SEAT_KICK);
		packetWriter.WriteUInt8(seat + 1);
		EndSend();
	}

	public void SendSeatLeave()
	{
		BeginSend((int)PacketId.CS_SEAT_LEAVE);
		EndSend();
	}

	public void SendSeatMove(int seat)
	{
		PacketWriter packetWriter = BeginSend((int)PacketId.CS_SEAT_MOVE);
		packetWriter.WriteUInt8(seat + 1);
		EndSend();
	}

	public void SendRequestUserInfo(int seat)
	{
		PacketWriter packetWriter = BeginSend((int)PacketId.CS_REQUEST_USERINFO);
		packetWriter.WriteUInt8(seat + 1);
		EndSend();
	}

	/// <summary>
	/// The flag byte is passed through with no offset.
	/// </summary>
	public void SendGamefocus(int flag)
	{
		PacketWriter packetWriter = BeginSend((int)PacketId.CS_GAME_FOCUS);
		packetWriter.WriteUInt8(flag);
		EndSend();
	}

	public void SendRequestTopRankingUserInfo(int user_id)
	{
		PacketWriter packetWriter = BeginSend((int)PacketId.CS_REQUEST_TOPRANKING_USERINFO);
		packetWriter.WriteUInt32(user_id);
		EndSend();
	}

	/// <summary>
	/// Layout is a count byte followed by one byte per card id in list order. An empty list sends
	/// only the zero count.
	/// </summary>
	public void SendPlay(List<int> cards)
	{
		PacketWriter packetWriter = BeginSend((int)PacketId.CS_PLAY);
		packetWriter.WriteUInt8(cards.Count);
		for (int i = 0; i < cards.Count; i++)
		{
			packetWriter.WriteUInt8(cards[i]);
		}
		EndSend();
	}

	/// <summary>
	/// Takes card_id from each behaviour in list order and delegates to the int overload, so both
	/// overloads put the same bytes on the wire.
	/// </summary>
	public void SendExchange(List<CardObjectBehaviour> cards)
	{
		List<int> list = new List<int>();
		for (int i = 0; i < cards.Count; i++)
		{
			list.Add(cards[i].card_id);
		}
		SendExchange(list);
	}

	/// <summary>
	/// Same count-then-bytes layout as SendPlay, under CS_EXCHANGE.
	/// </summary>
	public void SendExchange(List<int> cards)
	{
		PacketWriter packetWriter = BeginSend((int)PacketId.CS_EXCHANGE);
		packetWriter.WriteUInt8(cards.Count);
		for (int i = 0; i < cards.Count; i++)
		{
			packetWriter.WriteUInt8(cards[i]);
		}
		EndSend();
	}

	/// <summary>
	/// cmd is written as one byte with no offset.
	/// </summary>
	public void SendEndGame(int cmd)
	{
		PacketWriter packetWriter = BeginSend((int)PacketId.CS_END_GAME);
		packetWriter.WriteUInt8(cmd);
		EndSend();
	}

	/// <summary>
	/// Extracts card_id in order and delegates, matching the int overload byte for byte.
	/// </summary>
	public void SendPlay(List<CardObjectBehaviour> cards)
	{
		List<int> list = new List<int>();
		for (int i = 0; i < cards.Count; i++)
		{
			list.Add(cards[i].card_id);
		}
		SendPlay(list);
	}

	/// <summary>
	/// The channel is sent plus one, and RecvChat and RecvSticker subtract one again. Channel 0
	/// goes out as 1 and comes back as 0.
	/// </summary>
	public void SendChat(int channel, string message)
	{
		PacketWriter packetWriter = BeginSend((int)PacketId.CS_CHAT);
		packetWriter.WriteUInt8(channel + 1);
		packetWriter.WriteString(message);
		EndSend();
	}

	/// <summary>
	/// Emotion ids are 16 bits here and in RecvEmotion.
	/// </summary>
	public void SendEmotion(int emo_id)
	{
		PacketWriter packetWriter = BeginSend((int)PacketId.CS_EMOTION);
		packetWriter.WriteUInt16(emo_id);
		EndSend();
	}

	/// <summary>
	/// Uses the same channel offset as SendChat, followed by a 16-bit sticker id.
	/// </summary>
	public void SendSticker(int channel, int sticker_id)
	{
		PacketWriter packetWriter = BeginSend((int)PacketId.CS_STICKER);
		packetWriter.WriteUInt8(channel + 1);
		packetWriter.WriteUInt16(sticker_id);
		EndSend();
	}

	public void SendTreasureBonusSelect()
	{
		BeginSend((int)PacketId.CS_TREASURE_BONUS_SELECT);
		EndSend();
	}

	public void SendDailyBonusSelect()
	{
		BeginSend((int)PacketId.CS_DAILY_BONUS_SELECT);
		EndSend();
	}

	public void SendDayEventReceive(string key)
	{
		PacketWriter packetWriter = BeginSend((int)PacketId.CS_DAY_EVENT_RECEIVE);
		packetWriter.WriteString(key);
		EndSend();
	}

	/// <summary>
	/// res is sent as a single byte with no offset.
	/// </summary>
	public void SendBotAllow(int res)
	{
		PacketWriter packetWriter = BeginSend((int)PacketId.CS_BOT_ALLOW);
		packetWriter.WriteUInt8(res);
		EndSend();
	}

	/// <summary>
	/// The slot is written without the plus-one offset used by most index fields;
	/// RecvShortCutUpdate also reads its index unshifted. The type goes out as its enum value in
	/// one byte and the id as 32 bits.
	/// </summary>
	public void SendShortcutUpdate(int slot, UIShortCut.ShortCutData data)
	{
		PacketWriter packetWriter = BeginSend((int)PacketId.CS_SHORTCUT_UPDATE);
		packetWriter.WriteUInt8(slot);
		packetWriter.WriteUInt8((int)data._Type);
		packetWriter.WriteUInt32(data._ID);
		EndSend();
	}

	public void SendReview()
	{
		BeginSend((int)PacketId.CS_REVIEW);
		EndSend();
	}

	/// <summary>
	/// The page number is sent as one byte with no offset.
	/// </summary>
	public void SendRequestInbox(int page)
	{
		PacketWriter packetWriter = BeginSend((int)PacketId.CS_REQUEST_INBOX);
		packetWriter.WriteUInt8(page);
		EndSend();
	}

	public void SendReadInbox(int inbox_id)
	{
		PacketWriter packetWriter = BeginSend((int)PacketId.CS_READ_INBOX);
		packetWriter.WriteUInt32(inbox_id);
		EndSend();
	}

	public void SendEventCode(string code)
	{
		PacketWriter packetWriter = BeginSend((int)PacketId.CS_SEND_EVENT_CODE);
		packetWriter.WriteString(code);
		EndSend();
	}

	/// <summary>
	/// The count here is 16 bits, wider than the one-byte counts of the other list messages. One
	/// 32-bit inbox id follows per entry, and an empty list sends only a zero count.
	/// </summary>
	public void SendDeleteInbox(List<int> delete)
	{
		PacketWriter packetWriter = BeginSend((int)PacketId.CS_DELETE_INBOX);
		packetWriter.WriteUInt16(delete.Count);
		for (int i = 0; i < delete.Count; i++)
		{
			packetWriter.WriteUInt32(delete[i]);
		}
		EndSend();
	}

	public void SendGetInboxItem(int inbox_id)
	{
		PacketWriter packetWriter = BeginSend((int)PacketId.CS_GET_INBOX_ITEM);
		packetWriter.WriteUInt32(inbox_id);
		EndSend();
	}

	public void SendShopOpen()
	{
		BeginSend((int)PacketId.CS_SHOP_OPEN);
		EndSend();
	}

	public void SendShopOpenEx()
	{
		BeginSend((int)PacketId.CS_SHOP_OPEN_EX);
		EndSend();
	}

	/// <summary>
	/// Both tab and index are zero-based in the caller and sent plus one, so the first item of the
	/// first tab is sent as 1, 1.
	/// </summary>
	public void SendShopBuy(int tab, int index)
	{
		PacketWriter packetWriter = BeginSend((int)PacketId.CS_SHOP_BUY);
		packetWriter.WriteUInt8(tab + 1);
		packetWriter.WriteUInt8(index + 1);
		EndSend();
	}

	/// <summary>
	/// Uses the _EX id; the slot is sent plus one.
	/// </summary>
	public void SendUnequipItem(int slot)
	{
		PacketWriter packetWriter = BeginSend((int)PacketId.CS_ITEM_UNEQUIP_EX);
		packetWriter.WriteUInt8(slot + 1);
		EndSend();
	}

	/// <summary>
	/// The slot is sent plus one as a 16-bit value, but the seat goes out unchanged as one byte.
	/// The two fields therefore follow different index conventions.
	/// </summary>
	public void SendItemUse(int slot, int seat)
	{
		PacketWriter packetWriter = BeginSend((int)PacketId.CS_ITEM_USE_EX);
		packetWriter.WriteUInt16(slot + 1);
		packetWriter.WriteUInt8(seat);
		EndSend();
	}

	/// <summary>
	/// The share type is sent as its enum value in one byte.
	/// </summary>
	public void SendShare(SocialManage.ShareType type)
	{
		PacketWriter packetWriter = BeginSend((int)PacketId.CS_SHARE_BONUS);
		packetWriter.WriteUInt8((int)type);
		EndSend();
	}

	/// <summary>
	/// A one-byte count taken from the array length is followed by each entry as a string. ToString
	/// on a string returns the same text, and a null element throws there before EndSend is
	/// reached.
	/// </summary>
	public void SendInvite(string[] data)
	{
		PacketWriter packetWriter = BeginSend((int)PacketId.CS_INVITE_BONUS);
		packetWriter.WriteUInt8(data.Length);
		for (int i = 0; i < data.Length; i++)
		{
			packetWriter.WriteString(data[i].ToString());
		}
		EndSend();
	}

	public void SendInviteAccept(string username)
	{
		PacketWriter packetWriter = BeginSend((int)PacketId.CS_INVITE_BONUS_ACCEPT);
		packetWriter.WriteString(username);
		EndSend();
	}

	public void SendRequestFriendRanking(string username)
	{
		PacketWriter packetWriter = BeginSend((int)PacketId.CS_REQUEST_FRIEND_RANKING);
		packetWriter.WriteString(username);
		EndSend();
	}

	public void SendRequestServerRanking()
	{
		BeginSend((int)PacketId.CS_REQUEST_SERVER_RANKING);
		EndSend();
	}

	/// <summary>
	/// Same one-byte count and string list layout as SendInvite.
	/// </summary>
	public void SendBonusSendHeart(List<string> data)
	{
		PacketWriter packetWriter = BeginSend((int)PacketId.CS_BONUS_SEND_HEART);
		packetWriter.WriteUInt8(data.Count);
		for (int i = 0; i < data.Count; i++)
		{
			packetWriter.WriteString(data[i]);
		}
		EndSend();
	}

	public void SendDailyCookie(string cmd)
	{
		PacketWriter packetWriter = BeginSend((int)PacketId.CS_DAILY_COOKIE);
		packetWriter.WriteString(cmd);
		EndSend();
	}

	public void SendRequestEventData()
	{
		BeginSend((int)PacketId.CS_REQUEST_EVENT_DATA);
		EndSend();
	}

	public void SendRequestEventDetailData(string id)
	{
		PacketWriter packetWriter = BeginSend((int)PacketId.CS_REQUEST_EVENT_DETAIL_DATA);
		packetWriter.WriteString(id);
		EndSend();
	}

	public void SendFBShareGetToken()
	{
		BeginSend((int)PacketId.CS_FB_SHARE_GET_TOKEN);
		EndSend();
	}

	public void SendFBShareVerify(string token)
	{
		PacketWriter packetWriter = BeginSend((int)PacketId.CS_FB_SHARE_VERIFY);
		packetWriter.WriteString(token);
		EndSend();
	}

	public void SendFBShareRequestData()
	{
		BeginSend((int)PacketId.CS_FB_SHARE_REQUEST_DATA);
		EndSend();
	}

	/// <summary>
	/// id is written before cmd.
	/// </summary>
	public void SendEventWheel(string id, string cmd)
	{
		PacketWriter packetWriter = BeginSend((int)PacketId.CS_EVENT_WHEEL);
		packetWriter.WriteString(id);
		packetWriter.WriteString(cmd);
		EndSend();
	}

	/// <summary>
	/// Reads one room entry in fixed order and widths: 32-bit id, name and owner strings, a
	/// one-byte password length, 16-bit type, 32-bit cost and time, then one-byte player count and
	/// status. Only the password length is read, not a password. Room lists and single room adds
	/// both use this layout.
	/// </summary>
	private RoomLobby ReadDataRoomLobby(PacketReader pr)
	{
		int id = pr.ReadUInt32();
		string name = pr.ReadString();
		string owner = pr.ReadString();
		int pwd_length = pr.ReadUInt8();
		int game_type = pr.ReadUInt16();
		int game_cost = pr.ReadUInt32();
		int game_time = pr.ReadUInt32();
		int player_count = pr.ReadUInt8();

		int status = pr.ReadUInt8();

		return new RoomLobby(id, name, owner, pwd_length, game_type, game_cost, game_time, player_count, status);
	}

	/// <summary>
	/// A 16-bit count is followed by one slot per room, each with a presence byte first. Only a
	/// presence byte of 1 reads an entry; any other value leaves that array slot null and reads
	/// nothing more. Example: count 3 with flags 1, 0, 1 gives [room, null, room].
	/// </summary>
	private RoomLobby[] ReadDataRoomLobbys(PacketReader pr)
	{
		int size = pr.ReadUInt16();
		RoomLobby[] rooms = new RoomLobby[size];

		for (int i = 0; i < size; i++)
		{
			int notnull = pr.ReadUInt8();
			RoomLobby data = null;
			if (notnull == 1)
			{
				data = ReadDataRoomLobby(pr);
			}

			rooms[i] = data;
		}

		return rooms;
	}

	/// <summary>
	/// Full shop entry: six 32-bit values, three one-byte flags where only 1 counts as true, and a
	/// 16-bit limit. Two optional tails follow, each behind a byte that must be 1: name,
	/// description and icon strings, then a one-byte level requirement. When a flag is not 1, that
	/// field keeps ShopData's default.
	/// </summary>
	private global::Shop.ShopData ReadDataShop(PacketReader pr)
	{
		global::Shop.ShopData data = new global::Shop.ShopData();
		data._ItemID = pr.ReadUInt32();
		data._Quantity = pr.ReadUInt32();
		data._Time = pr.ReadUInt32();
		data._Gold = pr.ReadUInt32();
		data._Cookie = pr.ReadUInt32();
		data._Fake = pr.ReadUInt32();
		data._Lock = pr.ReadUInt8() == 1;
		data._Recommend = pr.ReadUInt8() == 1;
		data._New = pr.ReadUInt8() == 1;
		data._Limit = pr.ReadUInt16();
		int metadata = pr.ReadUInt8();

		if (metadata == 1)
		{
			data._ItemEntry = new ItemEntry();
			data._ItemEntry.name = pr.ReadString();
			data._ItemEntry.desc = pr.ReadString();
			data._ItemEntry.icon = pr.ReadString();
		}
		int level = pr.ReadUInt8();
		if (level == 1)
		{
			data._LvReq = pr.ReadUInt8();
		}
		return data;
	}

	/// <summary>
	/// A one-byte count followed by that many full entries; count 0 yields an empty array.
	/// </summary>
	private global::Shop.ShopData[] ReadDataShops(PacketReader pr)
	{
		int size = pr.ReadUInt8();
		global::Shop.ShopData[] all = new global::Shop.ShopData[size];

		for (int i = 0; i < size; i++)
		{
			all[i] = ReadDataShop(pr);
		}
		return all;
	}

	/// <summary>
	/// Compact form of ReadDataShop: a 16-bit id and one-byte quantity, with no time, recommend,
	/// new or limit field, so those keep ShopData's defaults. The optional item entry and level
	/// tails follow the same presence-byte rule.
	/// </summary>
	private global::Shop.ShopData ReadDataShopEx(PacketReader pr)
	{
		global::Shop.ShopData data = new global::Shop.ShopData();
		data._ItemID = pr.ReadUInt16();
		data._Quantity = pr.ReadUInt8();
		data._Gold = pr.ReadUInt32();
		data._Cookie = pr.ReadUInt32();
		data._Fake = pr.ReadUInt32();
		data._Lock = pr.ReadUInt8() == 1;
		int metadata = pr.ReadUInt8();

		if (metadata == 1)
		{
			data._ItemEntry = new ItemEntry();
			data._ItemEntry.name = pr.ReadString();
			data._ItemEntry.desc = pr.ReadString();
			data._ItemEntry.icon = pr.ReadString();
		}
		int level = pr.ReadUInt8();
		if (level == 1)
		{
			data._LvReq = pr.ReadUInt8();
		}
		return data;
	}

	private global::Shop.ShopData[] ReadDataShopsEx(PacketReader pr)
	{
		int size = pr.ReadUInt8();
		global::Shop.ShopData[] all = new global::Shop.ShopData[size];

		for (int i = 0; i < size; i++)
		{
			all[i] = ReadDataShopEx(pr);
		}
		return all;
	}

	/// <summary>
	/// A leading byte of 1 marks an occupied seat; any other value returns null and reads nothing
	/// more. For a user the order is id, four name strings, ready flag, level, reason and bot byte,
	/// then seven equipment items. Ready and reason are not part of UserData and are set on the
	/// User after construction.
	/// </summary>
	private User ReadDataSeat(PacketReader pr)
	{
		bool isUser = pr.ReadUInt8() == 1;
		if (isUser)
		{
			User.UserData userdata = new User.UserData();

			userdata.user_id = pr.ReadUInt32();
			userdata.username = pr.ReadString();
			userdata.first_name = pr.ReadString();
			userdata.middle_name = pr.ReadString();
			userdata.last_name = pr.ReadString();
			bool ready = pr.ReadUInt8() == 1;
			userdata.level = pr.ReadUInt8();
			int reason = pr.ReadUInt8();
			userdata.bot = pr.ReadUInt8();

			User data = new User(userdata);
			data.Ready = ready;
			data.Reason = reason;
			data.SetUserEquipment(ReadDataEquip(pr));

			return data;
		}

		return null;
	}

	/// <summary>
	/// Same as ReadDataSeat with one extra voice byte after the bot byte. Reading with the wrong
	/// one of the two shifts every later field by one byte.
	/// </summary>
	private User ReadDataSeatEx(PacketReader pr)
	{
		bool isUser = pr.ReadUInt8() == 1;
		if (isUser)
		{
			User.UserData userdata = new User.UserData();

			userdata.user_id = pr.ReadUInt32();
			userdata.username = pr.ReadString();
			userdata.first_name = pr.ReadString();
			userdata.middle_name = pr.ReadString();
			userdata.last_name = pr.ReadString();
			bool ready = pr.ReadUInt8() == 1;
			userdata.level = pr.ReadUInt8();
			int reason = pr.ReadUInt8();
			userdata.bot = pr.ReadUInt8();
			userdata.voice = pr.ReadUInt8();

			User data = new User(userdata);
			data.Ready = ready;
			data.Reason = reason;
			data.SetUserEquipment(ReadDataEquip(pr));

			return data;
		}

		return null;
	}

	/// <summary>
	/// The seat count is fixed at four and not sent. The list always has four elements in seat
	/// order, with null for each empty seat.
	/// </summary>
	private List<User> ReadDataSeats(PacketReader pr)
	{
		List<User> seats = new List<User>();

		for (int i = 0; i < 4; i++)
		{
			seats.Add(ReadDataSeat(pr));
		}

		return seats;
	}

	/// <summary>
	/// Four seats in the Ex layout, the one that includes the voice byte.
	/// </summary>
	private List<User> ReadDataSeatsEx(PacketReader pr)
	{
		List<User> seats = new List<User>();

		for (int i = 0; i < 4; i++)
		{
			seats.Add(ReadDataSeatEx(pr));
		}

		return seats;
	}

	/// <summary>
	/// Reads seven equipment slots with no count on the wire. Each slot is an item id with an
	/// optional duration, as ReadDataItem decides.
	/// </summary>
	private List<ItemData> ReadDataEquip(PacketReader pr)
	{
		List<ItemData> result = new List<ItemData>();
		for (int i = 0; i < 7; i++)
		{
			result.Add(ReadDataItem(pr));
		}
		return result;
	}

	/// <summary>
	/// remain arrives as an integer count of hundredths and is divided by 100: a wire value of 250
	/// becomes 2.5. RecvBuffUpdate applies the same scale inline.
	/// </summary>
	private BuffData ReadDataBuff(PacketReader pr)
	{
		BuffData d = new BuffData();
		d.buff_id = pr.ReadUInt32();
		d.remain = pr.ReadUInt32();
		// The float divisor keeps fractions, so a wire value of 1 becomes 0.01 rather than 0.
		d.remain = d.remain / 100f;
		return d;
	}

	/// <summary>
	/// A one-byte count of buffs, each in ReadDataBuff's layout; a zero count gives an empty list.
	/// </summary>
	private List<BuffData> ReadDataBuffs(PacketReader pr)
	{
		List<BuffData> result = new List<BuffData>();
		int count = pr.ReadUInt8();
		for (int i = 0; i < count; i++)
		{
			result.Add(ReadDataBuff(pr));
		}
		return result;
	}

	/// <summary>
	/// A one-byte count of 16-bit sticker ids; each becomes a StickerData holding only the id.
	/// </summary>
	private List<StickerData> ReadDataSticker(PacketReader pr)
	{
		int size = pr.ReadUInt8();
		List<StickerData> stickers = new List<StickerData>();
		for (int i = 0; i < size; i++)
		{
			StickerData data = new StickerData();
			data.id = pr.ReadUInt16();
			stickers.Add(data);
		}
		return stickers;
	}

	/// <summary>
	/// A one-byte count followed by one byte per card; card values are kept as sent with no offset.
	/// </summary>
	private List<int> ReadDataCards(PacketReader pr)
	{
		List<int> cards = new List<int>();

		int size = pr.ReadUInt8();
		for (int i = 0; i < size; i++)
		{
			cards.Add(pr.ReadUInt8());
		}

		return cards;
	}

	/// <summary>
	/// Each pair is a seat byte shifted to zero-based and a card byte kept as is. Seat 1 on the
	/// wire becomes 0, and a zero seat byte would come out as -1.
	/// </summary>
	private List<ControlPlay.SeatCard> ReadDataSeatCards(PacketReader pr)
	{
		List<ControlPlay.SeatCard> cards = new List<ControlPlay.SeatCard>();

		int size = pr.ReadUInt8();
		for (int i = 0; i < size; i++)
		{
			ControlPlay.SeatCard scard = new ControlPlay.SeatCard();
			scard._Seat = pr.ReadUInt8() - 1;
			scard._Card = pr.ReadUInt8();
			cards.Add(scard);
		}

		return cards;
	}

	/// <summary>
	/// Reads the head of a resume message: four status bytes, one per seat, the required seat as
	/// sent, then a one-byte count of rank entries. Each entry has a seat byte and its own one-byte
	/// count of rank strings. RecvGameResume reads the rest of the payload after this returns.
	/// </summary>
	private User.ResumeData ReadDataResume(PacketReader pr)
	{
		User.ResumeData data = new User.ResumeData();
		data._Status = new List<int>();
		for (int i = 0; i < 4; i++)
		{
			data._Status.Add(pr.ReadUInt8());
		}
		data._RequireSeat = pr.ReadUInt8();
		data._Rank = new List<User.Rank>();
		int count = pr.ReadUInt8();
		for (int i = 0; i < count; i++)
		{
			User.Rank dataRank = new User.Rank();
			// This seat is read signed, unlike the unsigned seat bytes elsewhere, so byte values
			// above 127 come back negative.
			dataRank._Seat = pr.ReadInt8();
			dataRank._Rank = new List<string>();
			int rank_count = pr.ReadUInt8();
			for (int j = 0; j < rank_count; j++)
			{
				dataRank._Rank.Add(pr.ReadString());
			}
			data._Rank.Add(dataRank);
		}
		return data;
	}

	/// <summary>
	/// Scores are signed 32-bit values, so negative scores survive; the chip reader below uses
	/// unsigned reads.
	/// </summary>
	private List<int> ReadDataScores(PacketReader pr)
	{
		List<int> scores = new List<int>();
		int size = pr.ReadUInt8();
		for (int i = 0; i < size; i++)
		{
			scores.Add(pr.ReadInt32());
		}
		return scores;
	}

	private List<int> ReadDataChips(PacketReader pr)
	{
		List<int> chips = new List<int>();
		int size = pr.ReadUInt8();
		for (int i = 0; i < size; i++)
		{
			chips.Add(pr.ReadUInt32());
		}
		return chips;
	}

	/// <summary>
	/// Object initializer members run in written order, so the item is read before the quantity,
	/// matching the wire. Swapping the two members would change the parse.
	/// </summary>
	private User.InventoryData ReadDataInventorySlot(PacketReader pr)
	{
		return new User.InventoryData
		{
			item = ReadDataItem(pr),
			quantity = pr.ReadUInt32()
		};
	}

	/// <summary>
	/// The count here is 16 bits; each slot is a variable-size item followed by a 32-bit quantity.
	/// </summary>
	private List<User.InventoryData> ReadDataInventory(PacketReader pr)
	{
		List<User.InventoryData> inv = new List<User.InventoryData>();

		int length = pr.ReadUInt16();
		for (int i = 0; i < length; i++)
		{
			inv.Add(ReadDataInventorySlot(pr));
		}

		return inv;
	}

	/// <summary>
	/// An item id of zero or below marks an empty slot: the method returns an item with id 0 and
	/// reads no duration. An empty slot therefore takes one 32-bit field and a filled one two, so
	/// seven equipment slots span seven to fourteen fields.
	/// </summary>
	private ItemData ReadDataItem(PacketReader pr)
	{
		int item_id = pr.ReadUInt32();

		if (item_id <= 0)
		{
			return new ItemData
			{
				item_id = 0,
				autouse = false,
				duration = 0
			};
		}
		return new ItemData
		{
			item_id = item_id,
			duration = pr.ReadUInt32()
		};
	}

	/// <summary>
	/// A one-byte count of items in ReadDataItem's variable layout.
	/// </summary>
	private List<ItemData> ReadDataItems(PacketReader pr)
	{
		int size = pr.ReadUInt8();
		List<ItemData> items = new List<ItemData>();

		for (int i = 0; i < size; i++)
		{
			items.Add(ReadDataItem(pr));
		}

		return items;
	}

	/// <summary>
	/// Most handlers follow this pattern: read the fields in wire order, call VerifyReadEnd, then
	/// pass the values to the matching Do method on _Remote.
	/// </summary>
	private void RecvDialog(int packet_id, PacketReader pr)
	{
		string text = pr.ReadString();
		pr.VerifyReadEnd();

		_Remote.DoDialog(text);
	}

	private void RecvDialogError(int packet_id, PacketReader pr)
	{
		string text = pr.ReadString();
		pr.VerifyReadEnd();

		_Remote.DoDialogError(text);
	}

	/// <summary>
	/// The message text comes before the url, and both are passed on together.
	/// </summary>
	private void RecvForceUpdate(int packet_id, PacketReader pr)
	{
		string message = pr.ReadString();
		string url = pr.ReadString();
		pr.VerifyReadEnd();

		_Remote.DoDialogForceUpdate(message, url);
	}

	/// <summary>
	/// A single code byte passed on as read.
	/// </summary>
	private void RecvDialogCode(int packet_id, PacketReader pr)
	{
		int code = pr.ReadUInt8();
		pr.VerifyReadEnd();

		_Remote.DoDialogCode(code);
	}

	private void RecvError(int packet_id, PacketReader pr)
	{
		string text = pr.ReadString();
		pr.VerifyReadEnd();

		_Remote.DoError(text);
	}

	private void RecvErrorCode(int packet_id, PacketReader pr)
	{
		int code = pr.ReadUInt8();
		pr.VerifyReadEnd();

		_Remote.DoErrorCode(code);
	}

	/// <summary>
	/// The type byte after the text is optional. If reading it throws, the message is logged and
	/// type stays 0, so a text-only announce still reaches DoAnnounce. VerifyReadEnd runs after the
	/// catch and outside its protection.
	/// </summary>
	private void RecvAnnounce(int packet_id, PacketReader pr)
	{
		string text = pr.ReadString();
        int type = 0;
        try
        {
        	type = pr.ReadUInt8();
		}
		catch (Exception e)
		{
			MonoBehaviour.print("RecvAnnounce: " + e.Message);
		}
		pr.VerifyReadEnd();
		_Remote.DoAnnounce(text, type);
	}

	private void RecvLUAResult(int packet_id, PacketReader pr)
	{
		string text = pr.ReadString();
		pr.VerifyReadEnd();

		_Remote.DoLUAResult(text);
	}

	private void RecvLUAError(int packet_id, PacketReader pr)
	{
		string text = pr.ReadString();
		pr.VerifyReadEnd();

		_Remote.DoLUAError(text);
	}

	/// <summary>
	/// Field order: id, four name strings, chip, gold, level, exp, exp_max and bot, then an
	/// optional voice byte. If reading voice fails, the error is logged and voice keeps UserData's
	/// default, while the fields before it are already filled.
	/// </summary>
	private void RecvUserData(int packet_id, PacketReader pr)
	{
		User.UserData data = new User.UserData();
		data.user_id = pr.ReadUInt32();
		data.username = pr.ReadString();
		data.first_name = pr.ReadString();
		data.middle_name = pr.ReadString();
		data.last_name = pr.ReadString();
		data.chip = pr.ReadUInt32();
		data.gold = pr.ReadUInt32();
		data.level = pr.ReadUInt8();
		data.exp = pr.ReadUInt32();
		data.exp_max = pr.ReadUInt32();
		data.bot = pr.ReadUInt8();
        try
        {
        	data.voice = pr.ReadUInt8();
        }
        catch(Exception e)
		{
			MonoBehaviour.print("RecvUserData: " + e.Message);
		}

		pr.VerifyReadEnd();

		_Remote.DoUserData(data);
	}

	/// <summary>
	/// ads is one byte passed on unchanged.
	/// </summary>
	private void RecvUserEnterLobby(int packet_id, PacketReader pr)
	{
		int ads = pr.ReadUInt8();
		pr.VerifyReadEnd();

		_Remote.DoUserEnterLobby(ads);
	}

	private void RecvUpdateChip(int packet_id, PacketReader pr)
	{
		int chip = pr.ReadUInt32();
		pr.VerifyReadEnd();

		_Remote.DoUpdateChip(chip);
	}

	private void RecvUpdateGold(int packet_id, PacketReader pr)
	{
		int gold = pr.ReadUInt32();
		pr.VerifyReadEnd();

		_Remote.DoUpdateGold(gold);
	}

	private void RecvUpdateLevel(int packet_id, PacketReader pr)
	{
		int level = pr.ReadUInt8();
		pr.VerifyReadEnd();

		_Remote.DoUpdateLevel(level);
	}

	private void RecvUpdateEXP(int packet_id, PacketReader pr)
	{
		int exp = pr.ReadUInt32();
		pr.VerifyReadEnd();

		_Remote.DoUpdateEXP(exp);
	}

	private void RecvUpdateEXPMax(int packet_id, PacketReader pr)
	{
		int exp_max = pr.ReadUInt32();
		pr.VerifyReadEnd();

		_Remote.DoUpdateEXPMax(exp_max);
	}

	/// <summary>
	/// The level is read unsigned and exp signed, so exp can be negative.
	/// </summary>
	private void RecvUpdateVIP(int packet_id, PacketReader pr)
	{
		int level = pr.ReadUInt32();
		int exp = pr.ReadInt32();
		pr.VerifyReadEnd();

		_Remote.DoUpdateVIP(level, exp);
	}

	/// <summary>
	/// Three one-based choices become zero-based, the inverse of SendRoomCreate's offset: wire
	/// values 1, 3, 2 become type 0, cost 2 and time 1.
	/// </summary>
	private void RecvUpdateConfig(int packet_id, PacketReader pr)
	{
		User.UserConfig config = new User.UserConfig();
		config.game_type = pr.ReadUInt8() - 1;
		config.game_cost = pr.ReadUInt8() - 1;
		config.game_time = pr.ReadUInt8() - 1;
		pr.VerifyReadEnd();

		_Remote.DoUpdateConfig(config);
	}

	/// <summary>
	/// Only an active byte of 1 counts as true. The preference bytes keep their wire values, unlike
	/// the match search ids, which are shifted down by one.
	/// </summary>
	private void RecvUpdateConfigMatchSearch(int packet_id, PacketReader pr)
	{
		bool active = pr.ReadUInt8() == 1;
		List<int> pref = new List<int>();
		int size = pr.ReadUInt8();
		for (int i = 0; i < size; i++)
		{
			pref.Add(pr.ReadUInt8());
		}
		pr.VerifyReadEnd();

		_Remote.DoRoomUpdateConfigMatchSearch(active, pref);
	}

	/// <summary>
	/// Passes on the array from ReadDataRoomLobbys, null entries included.
	/// </summary>
	private void RecvRoomList(int packet_id, PacketReader pr)
	{
		RoomLobby[] rooms = ReadDataRoomLobbys(pr);
		pr.VerifyReadEnd();

		_Remote.DoRoomList(rooms);
	}

	/// <summary>
	/// A 16-bit count of one-byte flags, kept in wire order.
	/// </summary>
	private void RecvRoomListFlag(int packet_id, PacketReader pr)
	{
		List<int> flags = new List<int>();
		int size = pr.ReadUInt16();
		for (int i = 0; i < size; i++)
		{
			flags.Add(pr.ReadUInt8());
		}
		pr.VerifyReadEnd();

		_Remote.DoRoomListFlag(flags);
	}

	/// <summary>
	/// The slot is one-based on the wire and passed on zero-based, so slot 1 becomes 0. RecvRoomAdd
	/// and RecvRoomRemove use the same shift.
	/// </summary>
	private void RecvRoomUpdate(int packet_id, PacketReader pr)
	{
		int room_slot = pr.ReadUInt32();
		int player_count = pr.ReadUInt8();
		int status = pr.ReadUInt8();
		pr.VerifyReadEnd();

		_Remote.DoRoomUpdate(room_slot - 1, player_count, status);
	}

	private void RecvRoomUpdateOwner(int packet_id, PacketReader pr)
	{
		int user_id = pr.ReadUInt32();
		pr.VerifyReadEnd();

		_Remote.DoRoomUpdateOwner(user_id);
	}

	/// <summary>
	/// The slot comes before the room entry and is shifted down by one; the entry uses the same
	/// layout as the list form.
	/// </summary>
	private void RecvRoomAdd(int packet_id, PacketReader pr)
	{
		int slot = pr.ReadUInt32();
		RoomLobby data = ReadDataRoomLobby(pr);
		pr.VerifyReadEnd();

		_Remote.DoRoomAdd(slot - 1, data);
	}

	private void RecvRoomRemove(int packet_id, PacketReader pr)
	{
		int slot = pr.ReadUInt32();
		pr.VerifyReadEnd();

		_Remote.DoRoomRemove(slot - 1);
	}

	/// <summary>
	/// Room header fields come first, then this client's one-based seat, then four seats in
	/// ReadDataSeat's layout. This message form carries no room name.
	/// </summary>
	private void RecvRoomEnter(int packet_id, PacketReader pr)
	{
		int id = pr.ReadUInt32();
		int slot = pr.ReadUInt16();
		int owner_id = pr.ReadUInt32();
		int game_type = pr.ReadUInt16();
		int game_cost = pr.ReadUInt32();
		int game_time = pr.ReadUInt32();
		int game_max_time = pr.ReadUInt32();
		// My seat is 1-based on the wire and 0-based in the client.
		int my_seat = pr.ReadUInt8() - 1;
		List<User> users = ReadDataSeats(pr);
		pr.VerifyReadEnd();
		// A fixed literal stands as the room name for this message form. RecvRoomEnterEx reads the
		// name from the end of its message instead.
		string room_name = "เล่นสลาฟในป่า";
		_Remote.DoRoomEnter(new Room(id, slot, room_name, owner_id, game_type, game_cost, game_time, game_max_time, my_seat), users);
	}

	/// <summary>
	/// Same header as RecvRoomEnter, but the seats use the Ex layout with the voice byte, and a
	/// room name string follows the four seats. Because the name comes after the seats, any change
	/// in seat size moves where the name is read.
	/// </summary>
	private void RecvRoomEnterEx(int packet_id, PacketReader pr)
	{
		int id = pr.ReadUInt32();
		int slot = pr.ReadUInt16();
		int owner_id = pr.ReadUInt32();
		int game_type = pr.ReadUInt16();
		int game_cost = pr.ReadUInt32();
		int game_time = pr.ReadUInt32();
		int game_max_time = pr.ReadUInt32();
		int my_seat = pr.ReadUInt8() - 1;
		List<User> users = ReadDataSeatsEx(pr);
		string name = pr.ReadString();
		pr.VerifyReadEnd();

		_Remote.DoRoomEnter(new Room(id, slot, name, owner_id, game_type, game_cost, game_time, game_max_time, my_seat), users);
	}

	/// <summary>
	/// The seat is shifted to zero-based; the user list is four seats in the Ex layout.
	/// </summary>
	private void RecvRoomContinue(int packet_id, PacketReader pr)
	{
		int seat = pr.ReadUInt8() - 1;
		List<User> users = ReadDataSeatsEx(pr);
		pr.VerifyReadEnd();

		_Remote.DoRoomContinue(seat, users);
	}

	/// <summary>
	/// The player count is a 32-bit value passed on unchanged.
	/// </summary>
	private void RecvPlayerCount(int packet_id, PacketReader pr)
	{
		int count = pr.ReadUInt32();
		pr.VerifyReadEnd();

		_Remote.DoPlayerCount(count);
	}

	/// <summary>
	/// Entries are 16 bits here and 32 bits in RecvRoomConfigEx. Both end in the same DoRoomConfig
	/// call, so the receiver cannot tell which form arrived.
	/// </summary>
	private void RecvRoomConfig(int packet_id, PacketReader pr)
	{
		List<int> config = new List<int>();
		int size = pr.ReadUInt8();
		for (int i = 0; i < size; i++)
		{
			config.Add(pr.ReadUInt16());
		}
		pr.VerifyReadEnd();

		_Remote.DoRoomConfig(config);
	}

	private void RecvRoomConfigEx(int packet_id, PacketReader pr)
	{
		List<int> config = new List<int>();
		int size = pr.ReadUInt8();
		for (int i = 0; i < size; i++)
		{
			config.Add(pr.ReadUInt32());
		}
		pr.VerifyReadEnd();

		_Remote.DoRoomConfig(config);
	}

	/// <summary>
	/// Each id is one-based on the wire and stored zero-based, so 1 and 4 become 0 and 3.
	/// </summary>
	private void RecvRoomMatchSearch(int packet_id, PacketReader pr)
	{
		List<int> ids = new List<int>();
		int size = pr.ReadUInt8();
		for (int i = 0; i < size; i++)
		{
			ids.Add(pr.ReadUInt8() - 1);
		}
		pr.VerifyReadEnd();

		_Remote.DoRoomMatchSearch(ids);
	}

	/// <summary>
	/// Builds a set of permission names as Hashtable keys with the value true. Hashtable.Add throws
	/// on a key already present, so a name sent twice ends the handler before VerifyReadEnd and
	/// DoUpdateUserPerm.
	/// </summary>
	private void RecvUpdateUserPerm(int packet_id, PacketReader pr)
	{
		Hashtable perm = new Hashtable();
		int count = pr.ReadUInt8();
		for (int i = 0; i < count; i++)
		{
			perm.Add(pr.ReadString(), true);
		}
		pr.VerifyReadEnd();

		_Remote.DoUpdateUserPerm(perm);
	}

	/// <summary>
	/// Position 0 carries a full inventory slot; any other position carries only a 32-bit value,
	/// boxed as an int. The receiver gets a plain object and must tell the two cases apart by pos.
	/// </summary>
	private void RecvNoticeItem(int packet_id, PacketReader pr)
	{
		int pos = pr.ReadUInt8();
		object item;
		if (pos == 0)
		{
			item = ReadDataInventorySlot(pr);
		}
		else
		{
			item = pr.ReadUInt32();
		}
		pr.VerifyReadEnd();

		_Remote.DoNoticeItem(pos, item);
	}

	/// <summary>
	/// Three 16-bit values passed on in read order.
	/// </summary>
	private void RecvPingConfig(int packet_id, PacketReader pr)
	{
		int interval = pr.ReadUInt16();
		int danger = pr.ReadUInt16();
		// The timeout field is signed, while the interval and danger fields are unsigned.
		int timeout = pr.ReadInt16();
		pr.VerifyReadEnd();

		_Remote.DoPingConfig(interval, danger, timeout);
	}

	/// <summary>
	/// No fields are read; VerifyReadEnd runs before the Remote call.
	/// </summary>
	private void RecvPingTime(int packet_id, PacketReader pr)
	{
		pr.VerifyReadEnd();
		_Remote.DoPingTime();
	}

	/// <summary>
	/// Only a flag byte of 1 means received. The 32-bit day and the command string follow.
	/// </summary>
	private void RecvDailyCookie(int packet_id, PacketReader pr)
	{
		bool received = pr.ReadUInt8() == 1;
		int day = pr.ReadUInt32();
		string cmd = pr.ReadString();
		pr.VerifyReadEnd();
		_Remote.DoDailyCookie(received, day, cmd);
	}

	/// <summary>
	/// A one-byte count of item id and quantity pairs, both 32 bits.
	/// </summary>
	private void RecvBuyLimit(int packet_id, PacketReader pr)
	{
		int length = pr.ReadUInt8();
		List<User.BuyLimitData> stats = new List<User.BuyLimitData>();
		for (int i = 0; i < length; i++)
		{
			User.BuyLimitData data = new User.BuyLimitData();
			data.item_id = pr.ReadUInt32();
			data.quantity = pr.ReadUInt32();
			stats.Add(data);
		}
		pr.VerifyReadEnd();
		_Remote.DoBuyLimit(stats);
	}

	/// <summary>
	/// Each event is four strings followed by two inventory lists, condition first and reward
	/// second. The list counts are 16 bits each, inside the outer one-byte event count.
	/// </summary>
	private void RecvEventData(int packet_id, PacketReader pr)
	{
		int length = pr.ReadUInt8();
		var events = new List<UIEvent.EventData>();
		for (int i = 0; i < length; i++)
		{
			var data = new UIEvent.EventData();
			data.id = pr.ReadString();
			data.name = pr.ReadString();
			data.start = pr.ReadString();
			data.end = pr.ReadString();
			data.cond = ReadDataInventory(pr);
			data.reward = ReadDataInventory(pr);
			events.Add(data);
		}
		pr.VerifyReadEnd();
		_Remote.DoEventData(events);
	}

	/// <summary>
	/// Order: id, item list, condition list, wheel byte, then the remaining count and two costs as
	/// 32-bit values. Here the item list comes before the condition list.
	/// </summary>
	private void RecvUpdateEventWheel(int packet_id, PacketReader pr)
	{
		UIEventWheel.WheelData data = new UIEventWheel.WheelData();
		data.id = pr.ReadString();
		data.item = ReadDataInventory(pr);
		data.cond = ReadDataInventory(pr);
		data.wheel = pr.ReadUInt8();
		data.remain = pr.ReadUInt32();
		data.refresh_cost = pr.ReadUInt32();
		data.wheel_cost = pr.ReadUInt32();
		pr.VerifyReadEnd();
		_Remote.DoUpdateEventWheel(data);
	}

	/// <summary>
	/// id string, wheel byte and 32-bit cost, passed on in read order.
	/// </summary>
	private void RecvRewardEventWheel(int packet_id, PacketReader pr)
	{
		string id = pr.ReadString();
		int wheel = pr.ReadUInt8();
		int cost = pr.ReadUInt32();
		pr.VerifyReadEnd();
		_Remote.DoRewardEventWheel(id, wheel, cost);
	}

	/// <summary>
	/// The room index is passed as read with no one-based shift, and only a status byte of 1 is
	/// true.
	/// </summary>
	private void RecvRoomStatus(int packet_id, PacketReader pr)
	{
		int room_index = pr.ReadUInt8();
		bool status = pr.ReadUInt8() == 1;
		pr.VerifyReadEnd();

		_Remote.DoRoomStatus(room_index, status);
	}

	/// <summary>
	/// The seat number is passed on as read, without the minus-one shift that RecvRoomEnter applies
	/// to its own seat. The user is null when the seat's presence byte is not 1.
	/// </summary>
	private void RecvSeatSit(int packet_id, PacketReader pr)
	{
		int seat = pr.ReadUInt8();
		User user = ReadDataSeat(pr);
		pr.VerifyReadEnd();

		_Remote.DoSeatSit(seat, user);
	}

	/// <summary>
	/// Same as RecvSeatSit but with the voice byte in the seat layout; both forms end in DoSeatSit.
	/// </summary>
	private void RecvSeatSitEx(int packet_id, PacketReader pr)
	{
		int seat = pr.ReadUInt8();
		User user = ReadDataSeatEx(pr);
		pr.VerifyReadEnd();

		_Remote.DoSeatSit(seat, user);
	}

	private void RecvSeatStand(int packet_id, PacketReader pr)
	{
		int seat = pr.ReadUInt8();
		pr.VerifyReadEnd();

		_Remote.DoSeatStand(seat);
	}

	/// <summary>
	/// Seat as read, and a ready byte where only 1 is true.
	/// </summary>
	private void RecvSeatReady(int packet_id, PacketReader pr)
	{
		int seat = pr.ReadUInt8();
		bool ready = pr.ReadUInt8() == 1;
		pr.VerifyReadEnd();

		_Remote.DoSeatReady(seat, ready);
	}

	/// <summary>
	/// The five 16-bit role counts are read into locals before the 32-bit play total and combined
	/// into UserStatValue afterwards. Wire order is id, display name, 16-bit level, honor, the
	/// counts, play total, username, then VIP level.
	/// </summary>
	private void RecvUserInfo(int packet_id, PacketReader pr)
	{
		Room.UserInfo info = new Room.UserInfo();
		info._UserID = pr.ReadUInt32();
		info._DisplayName = pr.ReadString();
		info._Level = pr.ReadUInt16();
		info._Honor = pr.ReadUInt32();
		int king = pr.ReadUInt16();
		int queen = pr.ReadUInt16();
		int people = pr.ReadUInt16();
		int vslave = pr.ReadUInt16();
		int slave = pr.ReadUInt16();
		info._PlayAll = pr.ReadUInt32();
		info._UserStat = new User.UserStatValue(king, queen, people, vslave, slave);
		info._Username = pr.ReadString();
		info._VIPLevel = pr.ReadUInt32();
		pr.VerifyReadEnd();

		_Remote.DoUserInfo(info);
	}

	/// <summary>
	/// Continues where ReadDataResume stops: round number, the hand, seat cards, then a one-byte
	/// count of table groups, each a card list, then a one-byte count of pass seats.
	/// </summary>
	private void RecvGameResume(int packet_id, PacketReader pr)
	{
		User.ResumeData data = ReadDataResume(pr);
		data._RoundNo = pr.ReadUInt8();
		data._Hand = ReadDataCards(pr);
		data._SeatCard = ReadDataSeatCards(pr);

		data._Table = new List<List<int>>();
		int size = pr.ReadUInt8();
		for (int i = 0; i < size; i++)
		{
			data._Table.Add(ReadDataCards(pr));
		}

		size = pr.ReadUInt8();
		for (int i = 0; i < size; i++)
		{
			// _PassSeat is created only when the first pass seat is read. With a count of zero
			// nothing is assigned here, so DoGameResume receives whatever ResumeData holds by
			// default.
			if (data._PassSeat == null)
			{
				data._PassSeat = new List<int>();
			}
			// Pass seats keep their wire values, unlike the zero-based seats of the seat card
			// pairs.
			data._PassSeat.Add(pr.ReadUInt8());
		}
		pr.VerifyReadEnd();

		_Remote.DoGameResume(data);
	}

	private void RecvGameRound(int packet_id, PacketReader pr)
	{
		int round_no = pr.ReadUInt8();
		List<int> cards = ReadDataCards(pr);
		List<ControlPlay.SeatCard> seatCards = ReadDataSeatCards(pr);
		pr.VerifyReadEnd();

		// Only the round number is handed on. The cards and seat cards are still read here so that
		// the rest of the payload is consumed.
		_Remote.DoGameRound(round_no);
	}

	/// <summary>
	/// Reads the same layout as RecvGameRound but passes the cards and seat cards on as well.
	/// </summary>
	private void RecvGameStartRound(int packet_id, PacketReader pr)
	{
		int round_no = pr.ReadUInt8();
		List<int> cards = ReadDataCards(pr);
		List<ControlPlay.SeatCard> seatCards = ReadDataSeatCards(pr);
		pr.VerifyReadEnd();

		_Remote.DoGameStartRound(round_no, cards, seatCards);
	}

	/// <summary>
	/// The 32-bit time is divided by 1000 as a float, so 1500 becomes 1.5.
	/// </summary>
	private void RecvGameContinueTime(int packet_id, PacketReader pr)
	{
		int time = pr.ReadUInt32();
		pr.VerifyReadEnd();

		_Remote.DoGameContinueTime(time / 1000.0F);
	}

	private void RecvGameContinueStatus(int packet_id, PacketReader pr)
	{
		int seat = pr.ReadUInt8();
		int status = pr.ReadUInt8();
		pr.VerifyReadEnd();

		_Remote.DoGameContinueStatus(seat, status);
	}

	/// <summary>
	/// The time here is passed on as the raw integer, with none of the scaling RecvGameContinueTime
	/// applies.
	/// </summary>
	private void RecvGameTurn(int packet_id, PacketReader pr)
	{
		int seat = pr.ReadUInt8();
		int time = pr.ReadUInt32();
		pr.VerifyReadEnd();

		_Remote.DoGameTurn(seat, time);
	}

	/// <summary>
	/// A seat byte, then a one-byte count of card bytes, the same count-and-bytes shape that
	/// SendPlay writes.
	/// </summary>
	private void RecvGamePlay(int packet_id, PacketReader pr)
	{
		List<int> cards = new List<int>();
		int seat = pr.ReadUInt8();
		int size = pr.ReadUInt8();
		for (int i = 0; i < size; i++)
		{
			cards.Add(pr.ReadUInt8());
		}
		pr.VerifyReadEnd();

		_Remote.DoGamePlay(seat, cards);
	}

	/// <summary>
	/// Seat and flag bytes passed on as read.
	/// </summary>
	private void RecvGameCollect(int packet_id, PacketReader pr)
	{
		int seat = pr.ReadUInt8();
		int flag = pr.ReadUInt8();
		pr.VerifyReadEnd();

		_Remote.DoGameCollect(seat, flag);
	}

	private void RecvGameCollectHand(int packet_id, PacketReader pr)
	{
		pr.VerifyReadEnd();
		_Remote.DoGameCollectHand();
	}

	private void RecvGameSuspend(int packet_id, PacketReader pr)
	{
		int seat = pr.ReadUInt8();
		pr.VerifyReadEnd();

		_Remote.DoGameSuspend(seat);
	}

	/// <summary>
	/// move is read signed, so it can be negative.
	/// </summary>
	private void RecvGameRotate(int packet_id, PacketReader pr)
	{
		int move = pr.ReadInt8();
		pr.VerifyReadEnd();

		_Remote.DoGameRotate(move);
	}

	private void RecvGameRank(int packet_id, PacketReader pr)
	{
		int seat = pr.ReadUInt8();
		string rank = pr.ReadString();
		pr.VerifyReadEnd();

		_Remote.DoGameRank(seat, rank);
	}

	private void RecvGameScore(int packet_id, PacketReader pr)
	{
		pr.VerifyReadEnd();
		_Remote.DoGameScore();
	}

	private void RecvGameSummary(int packet_id, PacketReader pr)
	{
		pr.VerifyReadEnd();
		_Remote.DoGameSummary();
	}

	/// <summary>
	/// Wire order is send, receive, then the card list, but DoGameExchange takes send, cards,
	/// receive. The argument order differs from the read order.
	/// </summary>
	private void RecvGameExchange(int packet_id, PacketReader pr)
	{
		List<int> cards = new List<int>();
		int send = pr.ReadUInt8();
		int receive = pr.ReadUInt8();
		int size = pr.ReadUInt8();
		for (int i = 0; i < size; i++)
		{
			cards.Add(pr.ReadUInt8());
		}
		pr.VerifyReadEnd();

		_Remote.DoGameExchange(send, cards, receive);
	}

	private void RecvGameAskForCard(int packet_id, PacketReader pr)
	{
		int seat = pr.ReadUInt8();
		pr.VerifyReadEnd();

		_Remote.DoAskForCard(seat);
	}

	/// <summary>
	/// state is one byte and time is 16 bits when present.
	/// </summary>
	private void RecvGameWaitingExchange(int packet_id, PacketReader pr)
	{
		int state = pr.ReadUInt8();
		int time = 0;
		// The time field is present only when the state is above zero. With a zero state the
		// message ends after one byte and the time stays 0.
		if (state > 0)
		{
			time = pr.ReadUInt16();
		}
		pr.VerifyReadEnd();

		_Remote.DoWaitingExchange(state, time);
	}

	private void RecvGamePass(int packet_id, PacketReader pr)
	{
		int seat = pr.ReadUInt8();
		pr.VerifyReadEnd();

		_Remote.DoGamePass(seat);
	}

	private void RecvGameResult(int packet_id, PacketReader pr)
	{

	}

	/// <summary>
	/// A one-byte count of result records. Each holds a name, a seat byte, three signed 32-bit chip
	/// amounts, a one-byte count of signed 16-bit weights, and a one-byte count of rank strings,
	/// read in that order.
	/// </summary>
	private void RecvGameResultEx(int packet_id, PacketReader pr)
	{
		var results = new List<Room.Result>();
		var size = pr.ReadUInt8();

		for (int i = 0; i < size; i++)
		{
			var data = new Room.Result();
			data._UserName = pr.ReadString();
			data._Seat = pr.ReadUInt8();
			data._Chip = pr.ReadInt32();
			data._ChipEx = pr.ReadInt32();
			data._ChipProtect = pr.ReadInt32();
			var wsize = pr.ReadUInt8();
			data._Weight = new List<int>();
			for (int w = 0; w < wsize; w++)
			{
				data._Weight.Add(pr.ReadInt16());
			}
			var rsize = pr.ReadUInt8();
			data._Rank = new List<string>();
			for (int w = 0; w < rsize; w++)
			{
				data._Rank.Add(pr.ReadString());
			}
			results.Add(data);
		}

		pr.VerifyReadEnd();
		_Remote.DoGameResult(results);
	}

	/// <summary>
	/// The one-byte bonus id comes before the 32-bit amount.
	/// </summary>
	private void RecvGameBonus(int packet_id, PacketReader pr)
	{
		int bonus_id = pr.ReadUInt8();
		int bonus = pr.ReadUInt32();
        int seat = 0;
        // The seat byte is optional. A message without it leaves seat at 0 after logging.
        try
        {
        	seat = pr.ReadUInt8();
		}
		catch (Exception e)
		{
			MonoBehaviour.print("RecvGameBonus: " + e.Message);
		}
		pr.VerifyReadEnd();

		_Remote.DoGameBonus(bonus_id, bonus, seat);
	}

	/// <summary>
	/// The channel is one-based on the wire and passed on zero-based, undoing SendChat's offset.
	/// </summary>
	private void RecvChat(int packet_id, PacketReader pr)
	{
		int user_id = pr.ReadUInt32();
		string display_name = pr.ReadString();
		int channel = pr.ReadUInt8();
		string text = pr.ReadString();
		pr.VerifyReadEnd();

		_Remote.DoChat(user_id, display_name, channel - 1, text);
	}

	/// <summary>
	/// Seat as read, then a 16-bit emotion id.
	/// </summary>
	private void RecvEmotion(int packet_id, PacketReader pr)
	{
		int seat = pr.ReadUInt8();
		int emo_id = pr.ReadUInt16();
		pr.VerifyReadEnd();

		_Remote.DoEmotion(seat, emo_id);
	}

	private void RecvSysMessage(int packet_id, PacketReader pr)
	{
		string text = pr.ReadString();
		pr.VerifyReadEnd();

		_Remote.DoSysMessage(text);
	}

	private void RecvSysCode(int packet_id, PacketReader pr)
	{
		int code = pr.ReadUInt8();
		pr.VerifyReadEnd();

		_Remote.DoSysCode(code);
	}

	/// <summary>
	/// Same prefix as RecvChat with a 16-bit sticker id in place of the text; the channel is
	/// shifted down by one.
	/// </summary>
	private void RecvSticker(int packet_id, PacketReader pr)
	{
		int user_id = pr.ReadUInt32();
		string display_name = pr.ReadString();
		int channel = pr.ReadUInt8();
		int sticker_id = pr.ReadUInt16();
		pr.VerifyReadEnd();

		_Remote.DoSticker(user_id, display_name, channel - 1, sticker_id);
	}

	/// <summary>
	/// The reward amount is only 16 bits wide here.
	/// </summary>
	private void RecvTreasureBonusReward(int packet_id, PacketReader pr)
	{
		int chips = pr.ReadUInt16();
		pr.VerifyReadEnd();

		_Remote.DoTreasureBonusReward(chips);
	}

	/// <summary>
	/// 32-bit time passed on unscaled.
	/// </summary>
	private void RecvUpdateTreasureBonusTime(int packet_id, PacketReader pr)
	{
		int time = pr.ReadUInt32();
		pr.VerifyReadEnd();

		_Remote.DoUpdateTreasureBonusTime(time);
	}

	private void RecvDailyBonusReward(int packet_id, PacketReader pr)
	{
		int day = pr.ReadUInt8();
		pr.VerifyReadEnd();

		_Remote.DoDailyBonusReward(day);
	}

	/// <summary>
	/// One count drives two passes: first size select bytes, then size reward lists, each a
	/// one-byte count of 32-bit values. Entry i of data and entry i of items belong together.
	/// Example: size 2 reads select0 and select1, then n0 values, then n1 values.
	/// </summary>
	private void RecvDailyBonusForceReceive(int packet_id, PacketReader pr)
	{
		int size = pr.ReadUInt8();
		List<UIDailyBonus.DailyData> data = new List<UIDailyBonus.DailyData>();

		for (int i = 0; i < size; i++)
		{
			UIDailyBonus.DailyData daily = new UIDailyBonus.DailyData();
			// _Index comes from the loop position, not from the wire.
			daily._Index = i;
			daily._Select = pr.ReadUInt8();
			data.Add(daily);
		}

		List<int[]> items = new List<int[]>();

		for (int i = 0; i < size; i++)
		{
			int rewards = pr.ReadUInt8();
			int[] list = new int[rewards];

			for (int j = 0; j < rewards; j++)
			{
				list[j] = pr.ReadUInt32();
			}

			items.Add(list);
		}

		pr.VerifyReadEnd();

		_Remote.DoDailyBonusForceReceive(data, items);
	}

	/// <summary>
	/// The index is one-based on the wire and stored zero-based; value and maximum are single
	/// bytes.
	/// </summary>
	private void RecvDailyEventData(int packet_id, PacketReader pr)
	{
		int size = pr.ReadUInt8();
		List<User.DailyEvent> events = new List<User.DailyEvent>();

		for (int i = 0; i < size; i++)
		{
			User.DailyEvent e = new User.DailyEvent();
			int index = pr.ReadUInt8();
			e._Index = index - 1;
			e._Val = pr.ReadUInt8();
			e._ValMax = pr.ReadUInt8();
			events.Add(e);
		}

		pr.VerifyReadEnd();

		_Remote.DoDailyEventData(events);
	}

	/// <summary>
	/// The index is shifted down by one before the call, as in RecvDailyEventData.
	/// </summary>
	private void RecvDailyEventUpdate(int packet_id, PacketReader pr)
	{
		int index = pr.ReadUInt8();
		int val = pr.ReadUInt8();
		int max = pr.ReadUInt8();
		pr.VerifyReadEnd();

		_Remote.DoDailyEventUpdate(index - 1, val, max);
	}

	/// <summary>
	/// The two bytes are passed on as a two-element array, ad first.
	/// </summary>
	private void RecvBeginnerPoint(int packet_id, PacketReader pr)
	{
		int ad = pr.ReadUInt8();
		int num = pr.ReadUInt8();
		pr.VerifyReadEnd();
		_Remote.DoUpdateBeginnerPoint(new int[]
		{
			ad,
			num
		});
	}

	/// <summary>
	/// No count is sent: exactly 45 entries are read, each a type byte cast to ShortCutType and a
	/// 32-bit id. A type byte with no matching enum member is still cast without a check.
	/// </summary>
	private void RecvShortCutData(int packet_id, PacketReader pr)
	{
		int count = 45;
		UIShortCut.ShortCutData[] shortcuts = new UIShortCut.ShortCutData[count];
		for (int i = 0; i < count; i++)
		{
			UIShortCut.ShortCutData shortCutData = new UIShortCut.ShortCutData();
			shortCutData._Type = (UIShortCut.ShortCutType)pr.ReadUInt8();
			shortCutData._ID = pr.ReadUInt32();
			shortcuts[i] = shortCutData;
		}
		pr.VerifyReadEnd();
		_Remote.DoUpdateShortData(shortcuts);
	}

	/// <summary>
	/// The index is passed on without offset, matching SendShortcutUpdate, which writes its slot
	/// unshifted.
	/// </summary>
	private void RecvShortCutUpdate(int packet_id, PacketReader pr)
	{
		UIShortCut.ShortCutData shortCutData = new UIShortCut.ShortCutData();
		int index = pr.ReadUInt8();
		shortCutData._Type = (UIShortCut.ShortCutType)pr.ReadUInt8();
		shortCutData._ID = pr.ReadUInt32();
		pr.VerifyReadEnd();
		_Remote.DoUpdateShortUpdate(index, shortCutData);
	}

	/// <summary>
	/// Mixed widths: a 32-bit total, 16-bit role counts, one-byte king and slave combos, a 16-bit
	/// leave count, a 64-bit chip maximum, then four 32-bit values. Two combo fields are set
	/// locally and are not on the wire, so each read follows directly from the previous one.
	/// </summary>
	private void RecvUserStat(int packet_id, PacketReader pr)
	{
		User.UserStat stat = new User.UserStat();
		stat.play_all = pr.ReadUInt32();
		stat.play_king = pr.ReadUInt16();
		stat.play_king_combo = pr.ReadUInt8();
		stat.play_queen = pr.ReadUInt16();
		stat.play_queen_combo = 0x01; // ข้อมูล queen_combo ไม่จำเป็นต้องใช้
		stat.play_people = pr.ReadUInt16();
		stat.play_vice_slave = pr.ReadUInt16();
		stat.play_vice_slave_combo = 0x02; //client ใช้ 2 อยู่
		stat.play_slave = pr.ReadUInt16();
		stat.play_slave_combo = pr.ReadUInt8();
		stat.play_leave = pr.ReadUInt16();
		// chip_max is read as 64 bits, matching the long in RecvUpdateChipMax.
		stat.chip_max = pr.ReadUInt64();
		stat.honor = pr.ReadUInt32();
		stat.win = pr.ReadUInt32();
		stat.win_cont = pr.ReadUInt32();
		stat.login_cont = pr.ReadUInt32();
		pr.VerifyReadEnd();

		_Remote.DoUserStat(stat);
	}

	private void RecvUpdatePlayAll(int packet_id, PacketReader pr)
	{
		int all = pr.ReadUInt32();
		pr.VerifyReadEnd();

		_Remote.DoUpdatePlayAll(all);
	}

	/// <summary>
	/// Win and moo counts are 16 bits, while the total in RecvUpdatePlayAll is 32 bits.
	/// </summary>
	private void RecvUpdatePlayWin(int packet_id, PacketReader pr)
	{
		int win = pr.ReadUInt16();
		pr.VerifyReadEnd();

		_Remote.DoUpdatePlayWin(win);
	}

	private void RecvUpdatePlayWinCombo(int packet_id, PacketReader pr)
	{
		int win_combo = pr.ReadUInt8();
		pr.VerifyReadEnd();

		_Remote.DoUpdatePlayWinCombo(win_combo);
	}

	private void RecvUpdatePlayMoo(int packet_id, PacketReader pr)
	{
		int moo = pr.ReadUInt16();
		pr.VerifyReadEnd();

		_Remote.DoUpdatePlayMoo(moo);
	}

	private void RecvUpdatePlayMooCombo(int packet_id, PacketReader pr)
	{
		int moo_combo = pr.ReadUInt8();
		pr.VerifyReadEnd();

		_Remote.DoUpdatePlayMooCombo(moo_combo);
	}

	private void RecvUpdatePlayLeave(int packet_id, PacketReader pr)
	{
		int leave = pr.ReadUInt16();
		pr.VerifyReadEnd();

		_Remote.DoUpdatePlayLeave(leave);
	}

	private void RecvUpdateChipMax(int packet_id, PacketReader pr)
	{
		// The 64-bit value is kept as a long.
		long chip_max = pr.ReadUInt64();
		pr.VerifyReadEnd();

		_Remote.DoUpdateChipMax(chip_max);
	}

	private void RecvUpdateHonor(int packet_id, PacketReader pr)
	{
		int honor = pr.ReadUInt32();
		pr.VerifyReadEnd();

		_Remote.DoUpdateHonor(honor);
	}

	private void RecvUpdateBonus(int packet_id, PacketReader pr)
	{
		int bonus = pr.ReadUInt32();
		pr.VerifyReadEnd();

		_Remote.DoUpdateBonus(bonus);
	}

	/// <summary>
	/// Builds a jagged array: a one-byte tab count, then each tab as a one-byte count of entries in
	/// ReadDataShop's layout. Tabs can differ in length, and a count of 0 gives an empty outer
	/// array.
	/// </summary>
	private void RecvShopData(int packet_id, PacketReader pr)
	{
		int size = pr.ReadUInt8();
		global::Shop.ShopData[][] all = new global::Shop.ShopData[size][];
		for(int i = 0; i < size; i++)
		{
			all[i] = ReadDataShops(pr);
		}
		pr.VerifyReadEnd();

		_Remote.DoShopData(all);
	}

	/// <summary>
	/// Same jagged shape using the compact Ex entries; both forms reach DoShopData.
	/// </summary>
	private void RecvShopDataEx(int packet_id, PacketReader pr)
	{
		int size = pr.ReadUInt8();
		global::Shop.ShopData[][] all = new global::Shop.ShopData[size][];
		for (int i = 0; i < size; i++)
		{
			all[i] = ReadDataShopsEx(pr);
		}
		pr.VerifyReadEnd();

		_Remote.DoShopData(all);
	}

	/// <summary>
	/// A 16-bit count of slots, each an item plus a 32-bit quantity.
	/// </summary>
	private void RecvInventoryData(int packet_id, PacketReader pr)
	{
		List<User.InventoryData> inventory = ReadDataInventory(pr);
		pr.VerifyReadEnd();

		_Remote.DoInventoryData(inventory);
	}

	private void RecvInventoryUpdate(int packet_id, PacketReader pr)
	{
		// The inventory slot index is 16 bits and shifted to zero-based, so wire 1 becomes 0.
		int slot = pr.ReadUInt16() - 1;
		User.InventoryData data = ReadDataInventorySlot(pr);
		pr.VerifyReadEnd();

		_Remote.DoInventoryUpdate(slot, data);
	}

	/// <summary>
	/// Always seven items, with no count on the wire.
	/// </summary>
	private void RecvEquipmentData(int packet_id, PacketReader pr)
	{
		List<ItemData> equip = ReadDataEquip(pr);
		pr.VerifyReadEnd();

		_Remote.DoEquipmentData(equip);
	}

	/// <summary>
	/// A 32-bit user id comes before the one-byte slot, which is shifted to zero-based, then one
	/// item.
	/// </summary>
	private void RecvEquipmentUpdate(int packet_id, PacketReader pr)
	{
		int user_id = pr.ReadUInt32();
		int slot = pr.ReadUInt8() - 1;
		ItemData data = ReadDataItem(pr);
		pr.VerifyReadEnd();

		_Remote.DoEquipmentUpdate(user_id, slot, data);
	}

	private void RecvStickerData(int packet_id, PacketReader pr)
	{
		List<StickerData> stickers = ReadDataSticker(pr);
		pr.VerifyReadEnd();

		_Remote.DoStickerData(stickers);
	}

	/// <summary>
	/// A 16-bit sticker id and a flag byte, both passed on unchanged.
	/// </summary>
	private void RecvStickerUpdate(int packet_id, PacketReader pr)
	{
		int id = pr.ReadUInt16();
		int flag = pr.ReadUInt8();
		pr.VerifyReadEnd();

		_Remote.DoStickerUpdate(id, flag);
	}

	/// <summary>
	/// Read order is name, signed honor, id, display name, but DoUpdateFriendRanking receives id,
	/// name, display name, honor.
	/// </summary>
	private void RecvUpdateFriendRanking(int packet_id, PacketReader pr)
	{
		string name = pr.ReadString();
		int honor = pr.ReadInt32();
		int user_id = pr.ReadUInt32();
		string display_name = pr.ReadString();

		_Remote.DoUpdateFriendRanking(user_id, name, display_name, honor);
	}

	/// <summary>
	/// Two ranking lists are read first, each entry with a 32-bit rank, a username and a signed
	/// honor. Ids and display names follow later in a second pass. Example: count 2 and top_count 1
	/// read r0, r1, t0, then the ids and names for r0, r1, then t0.
	/// </summary>
	private void RecvUpdateServerRanking(int packet_id, PacketReader pr)
	{
		List<User.UserRanking> rankings = new List<User.UserRanking>();

		int count = pr.ReadUInt8();
		for (int i = 0; i < count; i++)
		{
			User.UserRanking ranking = new User.UserRanking();
			ranking._Rank = pr.ReadUInt32();
			ranking._Username = pr.ReadString();
			ranking._Honor = pr.ReadInt32();
			rankings.Add(ranking);
		}

		List<User.UserRanking> top_rankings = new List<User.UserRanking>();

		int top_count = pr.ReadUInt8();
		for (int j = 0; j < top_count; j++)
		{
			User.UserRanking top_ranking = new User.UserRanking();
			top_ranking._Rank = pr.ReadUInt32();
			top_ranking._Username = pr.ReadString();
			top_ranking._Honor = pr.ReadInt32();
			top_rankings.Add(top_ranking);
		}

		// Second pass: user ids and display names come after both lists and fill the entries
		// already created, in the same order.
		for (int k = 0; k < count; k++)
		{
			User.UserRanking cur = rankings[k];
			cur._UserID = pr.ReadUInt32();
			cur._Displayname = pr.ReadString();
		}

		for (int l = 0; l < top_count; l++)
		{
			User.UserRanking top_cur = top_rankings[l];
			top_cur._UserID = pr.ReadUInt32();
			top_cur._Displayname = pr.ReadString();
		}

		_Remote.DoUpdateServerRanking(rankings, top_rankings);
	}

	/// <summary>
	/// Two string lists, each with its own 16-bit count; the count variable is reused for the
	/// second list.
	/// </summary>
	private void RecvUpdateFacebookFriend(int packet_id, PacketReader pr)
	{
		int count = pr.ReadUInt16();
		string[] invite_username = new string[count];
		for (int i = 0; i < count; i++)
		{
			invite_username[i] = pr.ReadString();
		}
		count = pr.ReadUInt16();
		string[] request_username = new string[count];
		for (int j = 0; j < count; j++)
		{
			request_username[j] = pr.ReadString();
		}
		_Remote.DoUpdateFacebookFriends(invite_username, request_username);
	}

	/// <summary>
	/// Title and detail, then condition and reward inventories in the same order as RecvEventData.
	/// </summary>
	private void RecvUpdateEventDetail(int packet_id, PacketReader pr)
	{
		UIEventDetail.Data data = new UIEventDetail.Data();
		data.title = pr.ReadString();
		data.detail = pr.ReadString();
		data.cond = ReadDataInventory(pr);
		data.reward = ReadDataInventory(pr);
		_Remote.DoUpdateEventDetail(data);
	}

	/// <summary>
	/// No fields are read; the reader is left untouched.
	/// </summary>
	private void RecvNewUser(int packet_id, PacketReader pr)
	{
		_Remote.DoNewUser();
	}

	private void RecvFriendList(int packet_id, PacketReader pr)
	{

	}

	private void RecvFriendAdd(int packet_id, PacketReader pr)
	{

	}

	private void RecvFriendRemove(int packet_id, PacketReader pr)
	{

	}

	private void RecvFriendStatus(int packet_id, PacketReader pr)
	{

	}

	private void RecvFriendRequest(int packet_id, PacketReader pr)
	{

	}

	/// <summary>
	/// Four one-byte values passed on in read order.
	/// </summary>
	private void RecvFreeCookie(int packet_id, PacketReader pr)
	{
		int shop = pr.ReadUInt8();
		int friend = pr.ReadUInt8();
		int bankrupt = pr.ReadUInt8();
		int end_game = pr.ReadUInt8();
		_Remote.DoFreeCookie(shop, friend, bankrupt, end_game);
	}

	/// <summary>
	/// Progress is an integer in hundredths and is divided by 100.0 as a double, so 4250 becomes
	/// 42.5.
	/// </summary>
	private void RecvUpdateAchievement(int packet_id, PacketReader pr)
	{
		string key = pr.ReadString();
		int progress = pr.ReadUInt32();
		_Remote.DoUpdateAchievement(key, progress / 100.0);
	}

	private void RecvReview(int packet_id, PacketReader pr)
	{
		int review = pr.ReadUInt8();
		_Remote.DoUpdateReview(review);
	}

	/// <summary>
	/// Unread count and maximum, one byte each.
	/// </summary>
	private void RecvUpdateInboxNotify(int packet_id, PacketReader pr)
	{
		int unread = pr.ReadUInt8();
		int max = pr.ReadUInt8();
		_Remote.DoUpdateInboxNotify(unread, max);
	}

	/// <summary>
	/// A one-byte count of inbox records, then a trailing 32-bit max after the last record. Each
	/// record is a 32-bit id, five strings, a read byte and a creation time string.
	/// </summary>
	private void RecvUpdateInbox(int packet_id, PacketReader pr)
	{
		List<UIInbox.Inbox> list = new List<UIInbox.Inbox>();
		int count = pr.ReadUInt8();
		for (int i = 0; i < count; i++)
		{
			UIInbox.Inbox inbox = new UIInbox.Inbox();
			inbox.inbox_id = pr.ReadUInt32();
			inbox.from_name = pr.ReadString();
			inbox.icon = pr.ReadString();
			inbox.type = pr.ReadString();
			inbox.subject = pr.ReadString();
			inbox.content = pr.ReadString();
			inbox.read = pr.ReadUInt8();
			inbox.created_t = pr.ReadString();
			list.Add(inbox);
		}
		int max = pr.ReadUInt32();
		_Remote.DoUpdateInbox(list, max);
	}

	/// <summary>
	/// Three strings passed on in read order.
	/// </summary>
	private void RecvEventTracking(int packet_id, PacketReader pr)
	{
		string client_id = pr.ReadString();
		string ad_id = pr.ReadString();
		string ad_name = pr.ReadString();
		_Remote.DoEventTracking(client_id, ad_id, ad_name);
	}

	private void RecvUIMemoData(int packet_id, PacketReader pr)
	{
		// The card type is 1-based on the wire, so a wire value of 0 becomes -1.
		int card_type = pr.ReadUInt8() - 1;
		// A one-byte count of point bytes follows the card type; the points are kept as sent.
		int count = pr.ReadUInt8();
		List<int> points = new List<int>();
		for (int i = 0; i < count; i++)
		{
			points.Add(pr.ReadUInt8());
		}
		pr.VerifyReadEnd();
		_Remote.DoUIMemoData(card_type, points);
	}

	/// <summary>
	/// Same card type shift as RecvUIMemoData; the point byte is kept as sent.
	/// </summary>
	private void RecvUIMemoUpdate(int packet_id, PacketReader pr)
	{
		int card_type = pr.ReadUInt8() - 1;
		int card_point = pr.ReadUInt8();
		pr.VerifyReadEnd();
		_Remote.DoUIMemoUpdate(card_type, card_point);
	}

	/// <summary>
	/// Builds a set of 32-bit item ids, each with the value true. Dictionary.Add throws
	/// ArgumentException on a repeated id, so a duplicate stops the handler before DoBuyFirstx2 is
	/// called.
	/// </summary>
	private void RecvBuyFirstx2(int packet_id, PacketReader pr)
	{
		int size = pr.ReadUInt8();
		Dictionary<int, bool> newData = new Dictionary<int, bool>();

		for (int i = 0; i < size; i++)
		{
			newData.Add(pr.ReadUInt32(), true);
		}

		pr.VerifyReadEnd();
		_Remote.DoBuyFirstx2(newData);
	}

	/// <summary>
	/// Same set layout and duplicate rule as RecvBuyFirstx2, passed to DoBuyAlready.
	/// </summary>
	private void RecvBuyAlready(int packet_id, PacketReader pr)
	{
		int size = pr.ReadUInt8();
		Dictionary<int, bool> newData = new Dictionary<int, bool>();

		for (int i = 0; i < size; i++)
		{
			newData.Add(pr.ReadUInt32(), true);
		}

		pr.VerifyReadEnd();
		_Remote.DoBuyAlready(newData);
	}

	/// <summary>
	/// The card type is shifted down by one as in the other memo handlers.
	/// </summary>
	private void RecvUIMemoClose(int packet_id, PacketReader pr)
	{
		int card_type = pr.ReadUInt8() - 1;
		pr.VerifyReadEnd();
		_Remote.DoUIMemoClose(card_type);
	}

	private void RecvFBShareToken(int packet_id, PacketReader pr)
	{
		string token = pr.ReadString();
		pr.VerifyReadEnd();
		_Remote.DoFBShareToken(token);
	}

	/// <summary>
	/// Three 32-bit values, then two one-byte counters, in the argument order of DoFBShareConfig.
	/// </summary>
	private void RecvFBShareConfig(int packet_id, PacketReader pr)
	{
		int interval_reset = pr.ReadUInt32();
		int interval_try = pr.ReadUInt32();
		int cookie = pr.ReadUInt32();
		int limit = pr.ReadUInt8();
		int current = pr.ReadUInt8();
		pr.VerifyReadEnd();
		_Remote.DoFBShareConfig(interval_reset, interval_try, cookie, limit, current);
	}

	/// <summary>
	/// A 32-bit remaining value, then limit and current as single bytes.
	/// </summary>
	private void RecvFBShareUpdate(int packet_id, PacketReader pr)
	{
		int remain = pr.ReadUInt32();
		int limit = pr.ReadUInt8();
		int current = pr.ReadUInt8();

		pr.VerifyReadEnd();
		_Remote.DoFBShareUpdate(remain, limit, current);
	}

	/// <summary>
	/// A one-byte count of buffs, already scaled to units by ReadDataBuff.
	/// </summary>
	private void RecvBuffData(int packet_id, PacketReader pr)
	{
		List<BuffData> buffs = ReadDataBuffs(pr);

		pr.VerifyReadEnd();
		_Remote.DoBuffData(buffs);
	}

	/// <summary>
	/// A single buff with the same hundredths scaling as the list form.
	/// </summary>
	private void RecvBuffAdd(int packet_id, PacketReader pr)
	{
		BuffData buff = ReadDataBuff(pr);

		pr.VerifyReadEnd();
		_Remote.DoBuffAdd(buff);
	}

	/// <summary>
	/// Only the 32-bit id is sent.
	/// </summary>
	private void RecvBuffRemove(int packet_id, PacketReader pr)
	{
		int buff_id = pr.ReadUInt32();

		pr.VerifyReadEnd();
		_Remote.DoBuffRemove(buff_id);
	}

	/// <summary>
	/// remain is scaled by the same 100f divisor as in ReadDataBuff, so 6000 becomes 60.
	/// </summary>
	private void RecvBuffUpdate(int packet_id, PacketReader pr)
	{
		int buff_id = pr.ReadUInt32();
		int remain = pr.ReadUInt32();

		pr.VerifyReadEnd();
		_Remote.DoBuffUpdate(buff_id, remain / 100f);
	}
}
