/*
 * Lets the user pick Facebook friends to invite (UNPLAYED tab) or to send hearts to (PLAYED tab).
 * Each tab keeps its own selection list, capped at _MaxInvite. UpdateData creates an empty
 * placeholder, named by friend id, for each friend that matches the tab and search. UpdateVisabled
 * fills in row content only for placeholders near the scroll position and destroys content that
 * has scrolled out of range. On open, both lists are pre-filled by AutoCheck. Clear resets the
 * selections and per-tab flags on close.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class UIFriend : IUI
{
	/// <summary>
	/// Cap per selection list; checking a friend past this count is undone in OnCheckedFriend.
	/// </summary>
	public static int			_MaxInvite = 50;

	public enum TabIndex : int
	{
		UNPLAYED,
		PLAYED,
		MAX
	};

	[SerializeField] GameObject[]				_Rect;
	[SerializeField] GameObject					_Object;
	[SerializeField] GameObject					_Empty;
	[SerializeField] Scrollbar					_Scrollbar;
	[SerializeField] InputField					_SearchInput;
	[SerializeField] Text						_DisplaySelect;
	[SerializeField] Text						_DisplayFriendCount;
	[SerializeField] Toggle						_SelectAll;
	[SerializeField] UIBeginner					_Beginner;

	GameObject					_Friend;
	List< string >				_ListInvite = new List<string>();
	List< string >				_ListSendHeart = new List<string>();

	TabIndex					_CurTabIndex;

	/// <summary>
	/// Per-tab state of the select-all toggle, restored when switching tabs and reset to true by
	/// Clear.
	/// </summary>
	bool[]						_CheckAllData = new bool[] {true, true};
	/// <summary>
	/// Per-tab flag that sends the scrollbar back to the top on the first visit to the tab after
	/// opening.
	/// </summary>
	bool[]						_ScrollBarReset = new bool[] {true, true};

	float						_BKScrollBarValue;

	List< User.FacebookFriend >	_VisabledListData = new List< User.FacebookFriend >();
	List< GameObject >			_VisabledListObject = new List< GameObject >();

	List< GameObject >			_FriendsObjectList = new List<GameObject>();
	/// <summary>
	/// Number of rows built on each side of the scroll position in UpdateVisabled.
	/// </summary>
	int							_ItemCreateCount = 6;

	public GameObject			friend { get { return _Friend; } }

	public override bool OnCheckOpen()
	{
		return true;
	}

	public override void OnOpen()
	{
		UpdateBeginnerData();
		AutoCheck(TabIndex.MAX);
		OnSelectTab((int)_CurTabIndex);
	}

	public override void OnClose()
	{
		Clear();
		if (Game.GetFreeCookie()._state == FreeCookie.FreeCookieState.NEXT)
		{
			Game.GetFreeCookie().ShowVideo();
		}
	}

	public void UpdateBeginnerData()
	{
		_Beginner.UpdateData();
	}

	public void init()
	{
		_Friend = GameObject.Find("info_data/friend");
		_Object.SetActive(false);
		// Both templates are kept inactive under the friend panel and are only cloned from.
		_Object.transform.SetParent(_Friend.transform, false);

		_Empty.SetActive(false);
		_Empty.transform.SetParent(_Friend.transform, false);

		UpdateTabVisual(_CurTabIndex);
		_Friend.SetActive(false);
	}

	void UpdateTabVisual(TabIndex index)
	{
		_Rect[0].SetActive(index == TabIndex.UNPLAYED);
		_Rect[1].SetActive(index == TabIndex.PLAYED);
	}

	public void UpdateData(TabIndex tab, string key)
	{
		User user = Game.Instance.GetUser();
		if (user == null)
			return;

		User.FacebookFriend.FilterMode mode = User.FacebookFriend.FilterMode.ALL;
		if (tab == TabIndex.UNPLAYED)
		{
			mode = User.FacebookFriend.FilterMode.UNPLAYED;
		}
		else if (tab == TabIndex.PLAYED)
		{
			mode = User.FacebookFriend.FilterMode.PLAYED;
		}

		List< User.FacebookFriend > list = user.FacebookFriends;
		if (list == null)
			return;
		
		for (int i=0; i<_FriendsObjectList.Count; i++)
		{
			Destroy(_FriendsObjectList[i]);
		}
		_FriendsObjectList.Clear();
		_VisabledListData.Clear();
		_VisabledListObject.Clear();

		for (int i=0; i<list.Count; i++)
		{
			User.FacebookFriend friend = list[i];
			if (friend._Flag == mode)
			{
				// An empty or null key matches everyone; otherwise the name must contain the key,
				// ignoring case.
				if (string.IsNullOrEmpty(key) || friend._Name.IndexOf(key, System.StringComparison.OrdinalIgnoreCase) >= 0)
				{
					// Only a bare placeholder is made here; UpdateVisabled adds the row content
					// when it scrolls into range.
					GameObject obj = Instantiate(_Empty);
					obj.name = friend._ID;
					obj.transform.SetParent(_Rect[(int)tab].transform.GetChild(0), false);
					obj.SetActive(true);
					_FriendsObjectList.Add(obj);
					_VisabledListData.Add(friend);
				}
			}
		}
		UpdateVisabled();
	}
	
	void Update()
	{
		float value = _Scrollbar.value;
		if (_BKScrollBarValue != value)
		{
			_BKScrollBarValue = value;
			UpdateVisabled();
		}
	}

	void UpdateVisabled()
	{
		float value = _Scrollbar.value;
		// A scrollbar value of 1 is the top. With 100 friends, value 0.5 gives offset 50 and
		// builds rows 44 to 55. Value 1 gives rows 0 to 5, and value 0 gives rows 94 to 99.
		int offset = (int)((1f - value) * _VisabledListData.Count);
		int start = 0;
		int end = _VisabledListData.Count;
		if (offset - _ItemCreateCount > 0)
		{
			start = offset - _ItemCreateCount;
		}
		if (offset + _ItemCreateCount < _VisabledListData.Count)
		{
			end = offset + _ItemCreateCount;
		}

		List< GameObject > list = new List<GameObject>();
		for (int i=start; i<end; i++)
		{
			User.FacebookFriend friend = _VisabledListData[i];
			GameObject obj = _FriendsObjectList[i];
			Transform root = obj.transform.Find("root");
			if (root == null)
			{
				// Clones the whole template, keeps only its "root" subtree for this placeholder
				// and destroys the rest.
				GameObject model = Instantiate(_Object);
				root = model.transform.Find("root");
				root.SetParent(null);
				Destroy(model);
				root.Find("name").GetComponent<Text>().text = friend._Name;
				bool is_checked = false;
				// The check mark mirrors whichever selection list matches the friend's tab.
				if (friend._Flag == User.FacebookFriend.FilterMode.UNPLAYED)
				{
					is_checked = FindInvite(friend._ID);
				}
				else if (friend._Flag == User.FacebookFriend.FilterMode.PLAYED)
				{
					is_checked = FindSendHeart(friend._ID);
				}
				root.Find("mark").GetComponent<Toggle>().isOn = is_checked;
				
				friend.RetrieveFacebookImage((Texture t)=>
				{
					// The image may arrive after the row has scrolled out and its root has been
					// destroyed, so it checks root first.
					if (root != null && t != null)
					{
						root.Find("avatar").GetComponent<Image>().sprite = Helper.GetSprite((Texture2D)t);
					}
				});
				root.SetParent(obj.transform, false);
				RectTransform rect = root.GetComponent<RectTransform>();
				rect.anchoredPosition = new Vector2(0f, 0f);
				root.gameObject.SetActive(true);
			}
			list.Add(root.parent.gameObject);
		}

		// Rows still in range are dropped from the old visible list, so only rows that left the
		// range remain there.
		for (int i=0; i<list.Count; i++)
		{
			for (int j=0; j<_VisabledListObject.Count; j++)
			{
				if (list[i] == _VisabledListObject[j])
				{
					_VisabledListObject.RemoveAt(j);
					break;
				}
			}
		}

		int count = _VisabledListObject.Count;
		while (--count >= 0)
		{
			// Destroys only the content. The placeholder stays in place so the row can be rebuilt
			// when it scrolls back.
			DestroyImmediate(_VisabledListObject[count].transform.Find("root").gameObject);
		}
		_VisabledListObject = list;
	}

	public void OnSelectTab(int index)
	{
		_SearchInput.text = string.Empty;
		_CurTabIndex = (TabIndex)index;
		UpdateTabVisual(_CurTabIndex);
		UpdateData(_CurTabIndex, null);

		// After the first visit, the scroll position is kept for the rest of this open.
		if (_ScrollBarReset[(int)_CurTabIndex])
		{
			_Scrollbar.value = 1f;
			_Scrollbar.GraphicUpdateComplete();
			_ScrollBarReset[(int)_CurTabIndex] = false;
		}

		_SelectAll.isOn = _CheckAllData[(int)_CurTabIndex];

		UpdateDisplaySelected();
		UpdateDisplayFriendCount();
	}

	public void OnInputChange(string text)
	{
		print("search : " + text);
		UpdateData(_CurTabIndex, text);
	}

	public void OnCheckedFriend(Toggle tog)
	{
		// The toggle sits under "root", which sits under the placeholder named with the friend's
		// id.
		string id = tog.transform.parent.parent.name;
		bool check = tog.isOn;
		if (_CurTabIndex == TabIndex.UNPLAYED)
		{
			if (check)
			{
				if (_ListInvite.Count < _MaxInvite)
				{
					AddInvite(id);
				}
				else
				{
					tog.isOn = false;
				}
			}
			else
			{
				RemoveInvite(id);
			}
		}
		else if (_CurTabIndex == TabIndex.PLAYED)
		{
			if (check)
			{
				if (_ListSendHeart.Count < _MaxInvite)
				{
					AddSendHeart(id);
				}
				else
				{
					tog.isOn = false;
				}
			}
			else
			{
				RemoveSendHeart(id);
			}
		}
	}
	
	/// <summary>
	/// Adding an id that is already listed does nothing, so each list holds each id once.
	/// </summary>
	public void AddInvite(string id)
	{
		if (FindInvite(id))
		{
			return;
		}
		_ListInvite.Add(id);
		UpdateDisplaySelected();
	}

	public void RemoveInvite(string id)
	{
		_ListInvite.Remove(id);
		UpdateDisplaySelected();
	}
	
	public void AddSendHeart(string id)
	{
		if (FindSendHeart(id))
		{
			return;
		}
		_ListSendHeart.Add(id);
		UpdateDisplaySelected();
	}
	
	public void RemoveSendHeart(string id)
	{
		_ListSendHeart.Remove(id);
		UpdateDisplaySelected();
	}

	public bool FindInvite(string id)
	{
		for (int i=0; i<_ListInvite.Count; i++)
		{
			if (_ListInvite[i].Equals(id))
			{
				return true;
			}
		}
		return false;
	}

	public bool FindSendHeart(string id)
	{
		for (int i=0; i<_ListSendHeart.Count; i++)
		{
			if (_ListSendHeart[i].Equals(id))
			{
				return true;
			}
		}
		return false;
	}

	void Clear()
	{
		for (int i=0; i<(int)TabIndex.MAX; i++)
		{
			_CheckAllData[i] = true;
			_ScrollBarReset[i] = true;
		}
		_ListSendHeart.Clear();
		_ListInvite.Clear();
	}

	public void DoSendInvite()
	{
		if (_CurTabIndex == TabIndex.UNPLAYED)
		{
			if (_ListInvite.Count > 0)
			{
				// Only the invite list is handed to SocialManage; this path does not call
				// InviteComplete.
				SocialManage.InviteFriendByToken(_ListInvite.ToArray());
			}
		}
		else if (_CurTabIndex == TabIndex.PLAYED)
		{
			if (_ListSendHeart.Count > 0)
			{
				Game game = Game.GetInstance();
				User user = game.GetUser();
				// Marks the chosen friends PLAYED_HIDE locally, so they no longer match the PLAYED
				// filter when the list is rebuilt.
				user.UpdateFacebookFriend(_ListSendHeart.ToArray(), User.FacebookFriend.FilterMode.PLAYED_HIDE);

				Remote remote = GameNetwork.GetInstance().GetRemote();
				if (remote != null)
				{
					remote.GetPacket().SendBonusSendHeart(_ListSendHeart);
				}
				InviteComplete();
			}
		}
	}

	/// <summary>
	/// Turns select-all back on and applies it, which re-selects the first friends still eligible
	/// and rebuilds the list.
	/// </summary>
	public void InviteComplete()
	{
		_SearchInput.text = string.Empty;
		_SelectAll.isOn = true;
		OnSelectedAllChange(_SelectAll);
		UpdateDisplayFriendCount();
	}

	void UpdateDisplaySelected()
	{
		int selected = 0;
		if (_CurTabIndex == TabIndex.UNPLAYED)
		{
			selected = _ListInvite.Count;
		}
		else if (_CurTabIndex == TabIndex.PLAYED)
		{
			selected = _ListSendHeart.Count;
		}
		_DisplaySelect.text = selected + "/" + _MaxInvite;
	}

	void UpdateDisplayFriendCount()
	{
		User user = Game.Instance.GetUser();
		if (user == null)
		{
			return;
		}
		// Total counts both played and unplayed friends, while current counts only the rows that
		// match this tab and search.
		int totalCount = user.FacebookFriendPlayedsMax + user.FacebookFriendUnPlayedsMax;
		int current = _VisabledListData.Count;
		_DisplayFriendCount.text = current + "/" + totalCount;
	}

	/// <summary>
	/// MAX fills both lists. Each list takes the first _MaxInvite friends with the matching flag,
	/// in the user's list order, replacing any earlier selection.
	/// </summary>
	void AutoCheck(TabIndex tab)
	{
		User user = Game.Instance.GetUser();
		if (user == null || user.FacebookFriends == null)
		{
			return;
		}
		int count = 0;

		if (tab == TabIndex.UNPLAYED || tab == TabIndex.MAX)
		{
			_ListInvite.Clear();
			for (int i=0; i<user.FacebookFriends.Count; i++)
			{
				if (count < _MaxInvite && user.FacebookFriends[i]._Flag == User.FacebookFriend.FilterMode.UNPLAYED)
				{
					count++;
					_ListInvite.Add(user.FacebookFriends[i]._ID);
				}
			}
		}
		count = 0;
		if (tab == TabIndex.PLAYED || tab == TabIndex.MAX)
		{
			_ListSendHeart.Clear();
			for (int i=0; i<user.FacebookFriends.Count; i++)
			{
				if (count < _MaxInvite && user.FacebookFriends[i]._Flag == User.FacebookFriend.FilterMode.PLAYED)
				{
					count++;
					_ListSendHeart.Add(user.FacebookFriends[i]._ID);
				}
			}
		}
	}

	void AutoUnCheck(TabIndex tab)
	{
		User user = Game.Instance.GetUser();
		if (user == null || user.FacebookFriends == null)
		{
			return;
		}
		if (tab == TabIndex.UNPLAYED || tab == TabIndex.MAX)
		{
			_ListInvite.Clear();
		}
		if (tab == TabIndex.PLAYED || tab == TabIndex.MAX)
		{
			_ListSendHeart.Clear();
		}
	}

	public void OnSelectedAllChange(Toggle tog)
	{
		bool check = tog.isOn;
		_CheckAllData[(int)_CurTabIndex] = check;
		if (check)
		{
			AutoCheck(_CurTabIndex);
		}
		else
		{
			AutoUnCheck(_CurTabIndex);
		}
		// Rebuilds the rows with the current search text so their check marks show the new
		// selection.
		UpdateData(_CurTabIndex, _SearchInput.text);
		UpdateDisplaySelected();
	}
}	
