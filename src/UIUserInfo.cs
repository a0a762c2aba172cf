/*
 * Shows a single player-info panel and keeps a static cache of player records that outlives the
 * panel. OpenRoomUser and OpenTopRankUser create the panel from the "user_info" resource, record
 * which user id it shows and seed the cache, requesting missing details over the remote.
 * AddOrUpdateUserInfo merges records by user id. UpdateData and UpdateTexture redraw the panel
 * only when the id matches the one being shown, and Clear empties the cache.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIUserInfo : IUI
{
	public UIObjectButton _Close;

	/// <summary>
	/// User id shown by the open panel; UpdateData and UpdateTexture ignore any other id, and Clear
	/// resets it to 0.
	/// </summary>
	private int _CurrentUserInfoActive;

	/// <summary>
	/// Static, so cached records survive the panel being destroyed and are shared by every
	/// instance; each user id appears at most once because entries are only appended through
	/// AddOrUpdateUserInfo.
	/// </summary>
	private static List<Room.UserInfo> _UserInfoData = new List<Room.UserInfo>();

	public UIUserInfo()
	{
	}

	/// <summary>
	/// Linear search that returns the first record with this id, or null when none matches.
	/// </summary>
	static Room.UserInfo FindUserInfo(int user_id)
	{
		for (int i = 0; i < _UserInfoData.Count; i++)
		{
			Room.UserInfo userInfo = _UserInfoData[i];
			if (userInfo._UserID == user_id)
			{
				return userInfo;
			}
		}

		return null;
	}

	/// <summary>
	/// Same search keyed by username, for UpdateTexture, which receives a name rather than an id.
	/// </summary>
	static Room.UserInfo FindUserInfo(string username)
	{
		for (int i = 0; i < _UserInfoData.Count; i++)
		{
			Room.UserInfo userInfo = _UserInfoData[i];
			if (userInfo._Username.Equals(username))
			{
				return userInfo;
			}
		}

		return null;
	}

	/// <summary>
	/// A new id is appended as the passed object itself, while a known id keeps its existing object
	/// and has it updated through Update, so references already held to that record still point at
	/// the cached entry.
	/// </summary>
	public static void AddOrUpdateUserInfo(Room.UserInfo user_info)
	{
		Room.UserInfo userInfo = FindUserInfo(user_info._UserID);
		if (userInfo == null)
		{
			_UserInfoData.Add(user_info);
		}
		else
		{
			userInfo.Update(user_info);
		}
	}

	/// <summary>
	/// The vip flag picks the resource: true loads "Play/Info/info_player_frame_vip", false loads
	/// "Play/Info/info_player_frame".
	/// </summary>
	Sprite GetSpriteUserInfo(bool vip)
	{
		string file = string.Empty;
		if (vip)
		{
			file = "_vip";
		}

		return Resources.Load<Sprite>("Play/Info/info_player_frame" + file);
	}

	/// <summary>
	/// Opens the panel for the player in a room seat; it does nothing without a room, a seated user
	/// or a local user, or when a panel is already open.
	/// </summary>
	public static void OpenRoomUser(int seat)
	{
		Room room = Game.Instance.GetRoom();
		if (room == null)
		{
			return;
		}

		User seatUser = room.GetSeatUser(seat);
		if (seatUser == null)
		{
			return;
		}

		User user = Game.Instance.GetUser();
		if (user == null)
		{
			return;
		}

		UIUserInfo userInfo = Instance();
		if (userInfo != null)
		{
			return;
		}
		GameObject obj = Instantiate(Resources.Load("user_info")) as GameObject;
		// The name must be set before Instance() is called below, since Instance locates the panel
		// by this exact name.
		obj.name = "ui_user_info";

		userInfo = Instance();
		userInfo._CurrentUserInfoActive = seatUser.Data.user_id;

		Room.UserInfo data = FindUserInfo(seatUser.Data.user_id);
		// Only a user with no cached record gets one built; a cached record is reused as is and no
		// request is sent.
		if (data == null)
		{
			data = new Room.UserInfo();
			data._UserID = seatUser.Data.user_id;
			data._Username = seatUser.Data.username;
			data._DisplayName = seatUser.Data.displayname;
			data._Level = seatUser.Data.level;
			data._User = seatUser;

			// The local player's stats are available locally and are copied straight in; for any
			// other seat the details are requested over the remote by seat number.
			if (seatUser.Data.user_id == user.Data.user_id)
			{
				data._Honor = user.Stat.honor;
				data._PlayAll = user.Stat.play_all;
				User.UserStat stat = user.Stat;
				// Counts go in king, queen, people, vice slave, slave order, the same order
				// UpdateData reads back from index 0 to 4.
				data._UserStat = new User.UserStatValue(stat.play_king, stat.play_queen, stat.play_people, stat.play_vice_slave, stat.play_slave);
				data._VIPLevel = user.Data.vip_level;
			}
			else
			{
				Remote remote = GameNetwork.GetInstance().GetRemote();
				if (remote != null)
				{
					remote.GetPacket().SendRequestUserInfo(seat);
				}
			}

			AddOrUpdateUserInfo(data);
		}
	}

	/// <summary>
	/// Unlike OpenRoomUser there are no room checks, and a ranking info request is always sent,
	/// even when the user is already cached.
	/// </summary>
	public static void OpenTopRankUser(User user)
	{
		UIUserInfo userInfo = Instance();
		if (userInfo != null)
		{
			return;
		}
		GameObject obj = Instantiate(Resources.Load("user_info")) as GameObject;
		Vector3 pos = obj.transform.position;
		// Keeps the prefab's x and y but replaces z with -1031.
		obj.transform.position = new Vector3(pos.x, pos.y, -1031);
		obj.name = "ui_user_info";

		userInfo = Instance();
		userInfo._CurrentUserInfoActive = user.Data.user_id;

		Room.UserInfo data = FindUserInfo(user.Data.user_id);
		if (data == null)
		{
			data = new Room.UserInfo();
			data._UserID = user.Data.user_id;
			data._Username = user.Data.username;
			data._DisplayName = user.Data.displayname;
			data._Level = user.Data.level;
			data._User = user;

			AddOrUpdateUserInfo(data);
		}

		Remote remote = GameNetwork.GetInstance().GetRemote();
		if (remote != null)
		{
			remote.GetPacket().SendRequestTopRankingUserInfo(user.Data.user_id);
		}
	}

	/// <summary>
	/// Returns the UIUserInfo on the "root" child of the object named "ui_user_info", or null when
	/// no such object exists; a missing "root" child throws instead.
	/// </summary>
	public static UIUserInfo Instance()
	{
		GameObject rootUserInfo = GameObject.Find("ui_user_info");
		if (rootUserInfo == null)
		{
			return null;
		}
		return rootUserInfo.transform.Find("root").GetComponent<UIUserInfo>();
	}

	protected void Start()
	{
		_Close.SetCallBack(UIClose, null);

		Open();
	}

	private void UIClose(System.Object[] args)
	{
		Close();
	}

	public override bool OnCheckOpen()
	{
		return true;
	}

	public override void OnOpen()
	{
		User user = Game.Instance.GetUser();
		if (user == null)
		{
			return;
		}

		// The id is already set here because the opener assigns it right after Instantiate, and
		// Unity runs Start later than that code.
		UpdateData(_CurrentUserInfoActive);
	}

	public override void OnClose()
	{
		closeDestroy = true;
		// The component sits on the "root" child, so the parent is the "ui_user_info" object;
		// targeting it marks the whole panel rather than just this child.
		destroyObject = transform.parent.gameObject;
	}

	public void UpdateTexture(string username, Texture image)
	{
		Room.UserInfo data = FindUserInfo(username);
		if (data == null)
		{
			return;
		}

		// Only the user currently shown is redrawn; the avatar comes from Helper.GetImageAvatar on
		// the cached record's user.
		if (_CurrentUserInfoActive != data._UserID)
		{
			return;
		}

		Transform form = transform.Find("avatar");
		if (form == null)
		{
			return;
		}

		ClipMesh avatar = form.GetComponent<ClipMesh>();
		if (avatar == null)
		{
			return;
		}

		avatar.texture = Helper.GetImageAvatar(data._User);
	}

	/// <summary>
	/// Refreshes every label, bar and frame for the shown user and returns at once for any other
	/// id. The prefab must have all the named children, since Find results are used without null
	/// checks.
	/// </summary>
	public void UpdateData(int user_id)
	{
		if (_CurrentUserInfoActive != user_id)
		{
			return;
		}

		Room.UserInfo data = FindUserInfo(user_id);

		// Placeholders used when no record is cached: "-" for text and 0 for bars and counts.
		string name = "-";
		string level = "-";
		string honor = "-";
		string playAll = "-";

		float king = 0;
		float queen = 0;
		float people = 0;
		float vslave = 0;
		float slave = 0;
			
		float kingN = 0;
		float queenN = 0;
		float peopleN = 0;
		float vslaveN = 0;
		float slaveN = 0;

		Transform form = transform.Find("name");
		TMPro.TextMeshPro textName = form.GetComponent<TMPro.TextMeshPro>();
		form = transform.Find("level");
		TMPro.TextMeshPro textLevel = form.GetComponent<TMPro.TextMeshPro>();
		form = transform.Find("honor");
		TMPro.TextMeshPro textHonor = form.GetComponent<TMPro.TextMeshPro>();
		form = transform.Find("play_all");
		TMPro.TextMeshPro textPlayAll = form.GetComponent<TMPro.TextMeshPro>();

		form = transform.Find("node/1_bar");
		ClipMesh frameKing = form.GetComponent<ClipMesh>();
		TMPro.TextMeshPro textKing = form.Find("text_king").GetComponent<TMPro.TextMeshPro>();
		form = transform.Find("node/2_bar");
		ClipMesh frameQueen = form.GetComponent<ClipMesh>();
		TMPro.TextMeshPro textQueen = form.Find("text_queen").GetComponent<TMPro.TextMeshPro>();
		form = transform.Find("node/3_bar");
		ClipMesh framePeople = form.GetComponent<ClipMesh>();
		TMPro.TextMeshPro textPeople = form.Find("text_people").GetComponent<TMPro.TextMeshPro>();
		form = transform.Find("node/4_bar");
		ClipMesh framevSlave = form.GetComponent<ClipMesh>();
		TMPro.TextMeshPro textvSlave = form.Find("text_vslave").GetComponent<TMPro.TextMeshPro>();
		form = transform.Find("node/5_bar");
		ClipMesh frameSlave = form.GetComponent<ClipMesh>();
		TMPro.TextMeshPro textSlave = form.Find("text_slave").GetComponent<TMPro.TextMeshPro>();

		form = transform.Find("avatar");
		ClipMesh avatar = form.GetComponent<ClipMesh>();
		avatar.texture = Helper.GetImageAvatar(data != null ? data._User : null);

		if (data != null)
		{
			if (data._DisplayName != null)
			{
				name = Helper.GetNameFitWidth(data._DisplayName);
			}
			level = data._Level.ToString();
			honor = Helper.Number(data._Honor);
			playAll = Helper.Number(data._PlayAll);

			if (data._UserStat != null)
			{
				// Percentages set each bar's clipX, while the raw counts at the same indexes
				// become the bar texts; index 0 is king through 4 for slave.
				float[] values = data._UserStat._ValuesPercent;

				king = values[0];
				queen = values[1];
				people = values[2];
				vslave = values[3];
				slave = values[4];

				int[] valueCount = data._UserStat.value;

				kingN = valueCount[0];
				queenN = valueCount[1];
				peopleN = valueCount[2];
				vslaveN = valueCount[3];
				slaveN = valueCount[4];
			}
		}

		// overwrite
		textName.text = name;
		textLevel.text = level;
		textHonor.text = honor;
		textPlayAll.text = playAll;
		frameKing.clipX = king;
		frameQueen.clipX = queen;
		framePeople.clipX = people;
		framevSlave.clipX = vslave;
		frameSlave.clipX = slave;
		textKing.text = Helper.Number((int)kingN);
		textQueen.text = Helper.Number((int)queenN);
		textPeople.text = Helper.Number((int)peopleN);
		textvSlave.text = Helper.Number((int)vslaveN);
		textSlave.text = Helper.Number((int)slaveN);

		form = transform.Find("frame");
		SpriteRenderer frame = form.GetComponent<SpriteRenderer>();

		// No record gives the plain frame; otherwise a VIP level above 0 selects the VIP frame, so
		// level 0 also gives the plain one.
		frame.sprite = GetSpriteUserInfo(data == null ? false : data._VIPLevel > 0);
	}

	public static void Clear()
	{
		UIUserInfo userInfo = Instance();
		if (userInfo != null)
		{
			// With the id at 0, an open panel ignores updates for the user it was showing.
			userInfo._CurrentUserInfoActive = 0;
		}

		_UserInfoData.Clear();
	}
}
