/*
 * Shows the user's friend ranking in five reusable rows driven by a scrollbar. UpdateFriendData
 * blanks every row, copies the ranking into _FriendData and resets the scrollbar range.
 * DrawFriendData then fills up to five rows from the scrollbar index. Init must run first to find
 * the scrollbar, and all five rows must already be registered through AddFriendObject.
 */
using UnityEngine;
using System.Collections.Generic;

public class ControlFriendRankBox : MonoBehaviour
{
    ScrollBar _ScrollBar;
    int _ROW = 5;
    int _MAX_ROW;
    FriendRankObjectBehaviour[] _FriendObject = new FriendRankObjectBehaviour[5];
    List<User.FriendRanking> _FriendData = new List<User.FriendRanking>();

    public void Init()
    {
        _ScrollBar = transform.Find("scrollbar/value").GetComponent<ScrollBar>();
        _ScrollBar.SetUp(_ROW, DrawFriendData, true);
    }
    public void AddFriendObject(int k, FriendRankObjectBehaviour friend_obj)
    {
        _FriendObject[k] = friend_obj;
    }

    public void UpdateFriendData()
    {
        User user = Game.GetInstance().GetUser();
        if (user == null)
        {
            return;
        }
        for (int k = 0; k < _FriendObject.Length; ++k)
        {
            _FriendObject[k].UpdateDisplay(k, null);
        }
        _FriendData.Clear();
        if (user.FriendsRanking != null)
        {
            for (int i = 0; i < user.FriendsRanking.Count; ++i)
            {
                _FriendData.Add(user.FriendsRanking[i]);
            }
        }
        _MAX_ROW = _FriendData.Count;
        _ScrollBar.SetMaxRow(_MAX_ROW);
        DrawFriendData();
    }

    public void DrawFriendData()
    {
        // With fewer than five entries only that many rows are drawn; the others stay blank from
        // the clearing loop in UpdateFriendData.
        int end = _FriendData.Count < _ROW ? _FriendData.Count : _ROW;
        int k = 0;
        for (int i = (int)_ScrollBar.getIndex; i < end + (int)_ScrollBar.getIndex; ++i)
        {
            _FriendObject[k].UpdateDisplay(i, _FriendData[i]);
            ++k;
        }
    }
}
