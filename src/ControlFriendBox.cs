/*
 * Shows the user's Facebook friends in a scrollable list of five reusable rows. UpdateFriendData
 * rebuilds the flag-filtered list from the user's friends, Search narrows that list by name into
 * the drawn list, and DrawFriendData copies entries from the scrollbar index into the rows. Init
 * must run before either update, since both use the scrollbar. All five rows must be registered
 * through AddFriendObject first, because every update blanks each of them.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class ControlFriendBox : MonoBehaviour
{
    /// <summary>
    /// Also the type of each friend's _Flag; ALL is the one value that lets every friend through in
    /// UpdateFriendData, the others keep only friends with that exact flag.
    /// </summary>
    public enum FilterMode
    {
        ALL = 0,
        PLAYED,
        UNPLAYED,
        WAITTING,
        PLAYED_HIDE,
        UNPLAYED_HIDE
    }

    ScrollBar _ScrollBar;
    int _ROW = 5;
    int _MAX_ROW;
    /// <summary>
    /// Five slots, matching _ROW; AddFriendObject fills them by index, and every slot must be
    /// filled before an update calls UpdateDisplay on each.
    /// </summary>
    FriendObjectBehaviour[] _FriendObject = new FriendObjectBehaviour[5];
    /// <summary>
    /// _FilterData holds the friends that pass the flag filter; _DrawData is the part of it that
    /// matches the search text, and it is what the rows show.
    /// </summary>
    List<User.FacebookFriend> _DrawData = new List<User.FacebookFriend>();
    List<User.FacebookFriend> _FilterData = new List<User.FacebookFriend>();
    int _FriendFilterCount;
    int _FriendMax;

    FilterMode _CurFilter;
    string _CurSearchText = string.Empty;

    public int friendMax
    {
        get { return this._FriendMax; }
    }
    public int friendFilterCount
    {
        get { return this._FriendFilterCount; }
    }
    public FilterMode curFilter
    {
        get { return this._CurFilter; }
    }

    public void Init()
    {
        _ScrollBar = GameObject.Find("info_data/friend/scrollbar/value").GetComponent<ScrollBar>();
        _ScrollBar.SetUp(_ROW, DrawFriendData, true);
    }
    public void AddFriendObject(int k, FriendObjectBehaviour friend_obj)
    {
        _FriendObject[k] = friend_obj;
    }
    public void UpdateFriendData()
    {
        this.UpdateFriendData(this._CurFilter);
    }
    public void UpdateFriendData(FilterMode filter)
    {
        User user = Game.GetInstance().GetUser();
        if (user == null)
        {
            return;
        }

        this._CurFilter = filter;
        for (int k = 0; k < _FriendObject.Length; ++k)
        {
            _FriendObject[k].UpdateDisplay(k, null);
        }

        _FilterData.Clear();
        if (user.FacebookFriends != null)
        {
            for (int i = 0; i < user.FacebookFriends.Count; ++i)
            {
                User.FacebookFriend fb_friend = user.FacebookFriends[i];
                if (this._CurFilter != FilterMode.ALL)
                {
                    if (fb_friend._Flag != this._CurFilter)
                    {
                        continue;
                    }
                }
                _FilterData.Add(fb_friend);
            }
        }

        // The filter count is taken before any search is applied; the max is the sum of the user's
        // two reported totals, not the size of this list.
        this._FriendFilterCount = _FilterData.Count;
        this._FriendMax = user.FacebookFriendPlayedsMax + user.FacebookFriendUnPlayedsMax;

        // A separate copy, so Search can clear and refill _DrawData without emptying _FilterData.
        // The stored search text is not reapplied here; a later Search call narrows the list
        // again.
        _DrawData = new List<User.FacebookFriend>(_FilterData);
        _MAX_ROW = _DrawData.Count;
        _ScrollBar.SetMaxRow(_MAX_ROW);
        DrawFriendData();
    }
    public void DrawFriendData()
    {
        // Draws at most five rows from the scrollbar index: with 12 entries and index 7, rows 0 to
        // 4 get entries 7 to 11. The index must stay within Count minus end for the reads to stay
        // in the list.
        int end = _DrawData.Count < _ROW ? _DrawData.Count : _ROW;
        int k = 0;
        for (int i = (int)_ScrollBar.getIndex; i < end + (int)_ScrollBar.getIndex; ++i)
        {
            _FriendObject[k].UpdateDisplay(i, _DrawData[i]);
            ++k;
        }
    }
    public void Search()
    {
        this.Search(this._CurSearchText);
    }
    public void Search(string text)
    {
        this._CurSearchText = text;

        for (int k = 0; k < _FriendObject.Length; ++k)
        {
            _FriendObject[k].UpdateDisplay(k, null);
        }

        _DrawData.Clear();
        for (int i = 0; i < _FilterData.Count; ++i)
        {
            // Null or empty text keeps every filtered friend; otherwise the match is a
            // case-insensitive substring, so "an" matches both "Daniel" and "ANNA".
            if (text == null || text.Equals(string.Empty) == true || _FilterData[i]._Name.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0)
            {
                _DrawData.Add(_FilterData[i]);
            }
        }
        _MAX_ROW = _DrawData.Count;
        _ScrollBar.SetMaxRow(_MAX_ROW);
        DrawFriendData();
    }
}
