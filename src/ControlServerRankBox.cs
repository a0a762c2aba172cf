/*
 * Shows the server ranking through five reusable row objects and a scrollbar. UpdateServerData
 * blanks every row, copies the user's ServerRank list into _ServerData, sets the scrollbar range
 * to its count and redraws. DrawServerData shows up to five entries starting at the scrollbar
 * index. Init must run before any update, and every row must be registered through
 * AddServerObject.
 */
using UnityEngine;
using System.Collections.Generic;

public class ControlServerRankBox : MonoBehaviour
{
    ScrollBar _ScrollBar;
    int _ROW = 5;
    int _MAX_ROW;
    ServerRankObjectBehaviour[] _ServerObject = new ServerRankObjectBehaviour[5];
    List<User.ServerRanking> _ServerData = new List<User.ServerRanking>();

    public void Init()
    {
        _ScrollBar = transform.Find("scrollbar/value").GetComponent<ScrollBar>();
        _ScrollBar.SetUp(_ROW, DrawServerData, true);
    }
    public void AddServerObject(int k, ServerRankObjectBehaviour server_obj)
    {
        _ServerObject[k] = server_obj;
    }

    public void UpdateServerData()
    {
        User user = Game.GetInstance().GetUser();
        if (user == null)
        {
            return;
        }
        for (int k = 0; k < _ServerObject.Length; ++k)
        {
            _ServerObject[k].UpdateDisplay(k, null);
        }
        _ServerData.Clear();
        if (user.ServerRank != null)
        {
            for (int i = 0; i < user.ServerRank.Count; ++i)
            {
                _ServerData.Add(user.ServerRank[i]);
            }
        }
        _MAX_ROW = _ServerData.Count;
        _ScrollBar.SetMaxRow(_MAX_ROW);
        DrawServerData();
    }

    public void DrawServerData()
    {
        // For example, three entries at index 0 fill rows 0 to 2; rows 3 and 4 keep the blank
        // state set at the start of UpdateServerData.
        int end = _ServerData.Count < _ROW ? _ServerData.Count : _ROW;
        int k = 0;
        for (int i = (int)_ScrollBar.getIndex; i < end + (int)_ScrollBar.getIndex; ++i)
        {
            _ServerObject[k].UpdateDisplay(i, _ServerData[i]);
            ++k;
        }
    }
}
