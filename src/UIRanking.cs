/*
 * Shows a ranking panel with two tabbed lists (list 0 for server ranking, list 1 for friends), a
 * three-slot podium and a countdown. Rows are cloned from a template and named after the username,
 * so a later update for the same user finds and refreshes that row instead of adding another.
 * Selecting a tab, which also happens on every open, asks the server or the lobby for fresh data
 * only when Game's ready flag for that tab is set. The data comes back through UpdateServerRanking
 * and UpdateFriendRanking. Update redraws the countdown every frame from the base values that init
 * records.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

public class UIRanking : IUI
{
    [SerializeField]
    private Text _Time = null;

    /// <summary>
    /// One root per tab, indexed by tab number; child 0 of each root is the container that holds
    /// that tab's rows.
    /// </summary>
    [SerializeField]
    private GameObject[] _Rect = null;

    /// <summary>
    /// Row template. It is cloned for every row and never shown itself.
    /// </summary>
    [SerializeField]
    private GameObject _Object = null;

    /// <summary>
    /// Podium slots indexed by rank minus one; _TopObjectAvatar holds the matching avatar images at
    /// the same indexes.
    /// </summary>
    [SerializeField]
    private GameObject[] _TopObject = null;
    
    [SerializeField]
    private GameObject[] _TopObjectAvatar = null;

    private GameObject _Ranking;
    private int _CurTab = 0;
    /// <summary>
    /// Number of tab lists that ResetObjectsRankAll empties; UpdateTabVisual handles exactly tabs 0
    /// and 1.
    /// </summary>
    private int _MaxTab = 2;

    /// <summary>
    /// Seconds left until the deadline, measured once in init; _FirstInitTime is the real time at
    /// that moment, and the countdown subtracts the time elapsed since then.
    /// </summary>
    private float _RemainTime = 0;
    private float _FirstInitTime = 0;

    public GameObject ranking
    {
        get { return _Ranking; }
    }

    private void OnClose(object[] args)
    {
        Close();
    }

    public override bool OnCheckOpen()
    {
        return true;
    }

    public override void OnOpen()
    {
        OnSelectTab(_CurTab);
    }

    public override void OnClose()
    {

    }

    /// <summary>
    /// Must run before the panel is opened, since every other method uses _Ranking, the lists and
    /// the podium that are set up here.
    /// </summary>
    public void init()
    {
        _Ranking = GameObject.Find("info_data/ranking");
        // The template is kept inactive under the panel, so each clone starts inactive and is
        // switched on only after it is placed in a list.
        _Object.SetActive(false);
        _Object.transform.SetParent(_Ranking.transform, false);

        UpdateTabVisual(_CurTab);

        ResetObjectsRankTop();
        ResetObjectsRankAll();

        _Ranking.SetActive(false);

        _RemainTime = (float)GetRemainTime();
        _FirstInitTime = Time.realtimeSinceStartup;
    }

    private void AddObjectRank(int tab, User.UserRanking d)
    {
        int _rank = d._Rank;
        string _username = d._Username;
        string _displayname = d._Displayname;
        int _honor = d._Honor;

        GameObject obj = null;
        
        // Rows are looked up by username inside the tab's container. An existing row keeps its
        // name, avatar and highlight, and only its points and rank are rewritten below.
        Transform node_find = _Rect[tab].transform.GetChild(0).Find(_username);
        if (node_find == null)
        {
            obj = Instantiate<GameObject>(_Object);
            obj.name = _username;
            obj.transform.Find("name").GetComponent<Text>().text = _displayname;

            // The avatar may arrive after the row has been destroyed by a reset; a destroyed Unity
            // object compares equal to null, so such a late reply is dropped.
            d.RetrieveFacebookImage((v) =>
            {
                if (obj != null && v != null)
                {
                    obj.transform.Find("avatar").GetComponent<Image>().sprite = Helper.GetSprite((Texture2D)v);
                }
            });

            // The highlight is turned on only for the row of the signed-in user.
            obj.transform.Find("selected").gameObject.SetActive(_username.Equals(Game.Instance.GetUser().Data.username));
            obj.transform.SetParent(_Rect[tab].transform.GetChild(0), false);
            obj.SetActive(true);
        }
        else
        {
            obj = node_find.gameObject;
        }

        obj.transform.Find("point").GetComponent<Text>().text = Helper.Number(_honor);
        
        SpriteNumber rank = obj.transform.Find("rank").GetComponent<SpriteNumber>();

        string rank_number = _rank.ToString();
        rank.Set(rank_number, 2);
        // The rank graphic shrinks with its digit count: rank 12345 (5 digits) is drawn at 0.5,
        // rank 1234 at 0.75, and rank 999 or shorter at full size.
        if (rank_number.Length > 4)
        {
            rank.transform.localScale = new Vector3(0.5f, 0.5f, 1f);
        }
        else if (rank_number.Length > 3)
        {
            rank.transform.localScale = new Vector3(0.75f, 0.75f, 1f);
        }
        else
        {
            rank.transform.localScale = new Vector3(1f, 1f, 1f);
        }
    }

    /// <summary>
    /// Orders the friend rows by using each entry's _Rank directly as the row's sibling index.
    /// Entries without a row yet are skipped, and moves are applied in list order.
    /// </summary>
    public void SortFriendRanking()
    {
        User user = Game.Instance.GetUser();
        if (user == null)
        {
            return;
        }

        List<User.UserRanking> friends_ranking = user.FriendsRanking;
        if (friends_ranking != null)
        {
            for (int i = 0; i < friends_ranking.Count; ++i)
            {
                Transform t = _Rect[1].transform.GetChild(0).Find(friends_ranking[i]._Username);
                if (t != null)
                {
                    t.SetSiblingIndex(friends_ranking[i]._Rank);
                }
            }
        }
    }

    private void AddObjectRankTop(User.UserRanking d)
    {
        int _rank = d._Rank;
        string _username = d._Username;
        string _displayname = d._Displayname;
        int _honor = d._Honor;

        // Only ranks 1 to 3 have a podium slot; any other rank is ignored. For example, rank 2
        // fills _TopObject[1].
        if (_rank < 1 || _rank > 3)
        {
            return;
        }

        int index = _rank - 1;
        GameObject go = _TopObject[index];
        go.transform.Find("name").GetComponent<Text>().text = _displayname;
        go.transform.Find("point").GetComponent<Text>().text = Helper.Number(_honor);

        d.RetrieveFacebookImage((v) =>
        {
            if (v != null)
            {
                GameObject avatar = _TopObjectAvatar[index];
                Image avatar_image = avatar.GetComponent<Image>();
                avatar_image.sprite = Helper.GetSprite((Texture2D)v);
            }
        });
    }

    /// <summary>
    /// Removes every row from the list of tab idx; the template itself lives under the panel, not
    /// in a list, so it is kept.
    /// </summary>
    private void ResetObjectsRank(int idx)
    {
        // DestroyImmediate is used so a refill in the same frame does not find the old rows by
        // name. It takes each row out of the list at once, so the rows are walked from the end.
        Transform list = _Rect[idx].transform.GetChild(0);
        for (int i = list.childCount - 1; i >= 0; --i)
        {
            Transform child = list.GetChild(i);
            if (child != null)
            {
                DestroyImmediate(child.gameObject);
            }
        }
    }

    private void ResetObjectsRankAll()
    {
        for (int i = 0; i < _MaxTab; ++i)
        {
            ResetObjectsRank(i);
        }
    }

    /// <summary>
    /// Clears the podium texts and puts the default avatar back into every avatar slot.
    /// </summary>
    private void ResetObjectsRankTop()
    {
        for (int i = 0; i < _TopObject.Length; ++i)
        {
            GameObject go = _TopObject[i];

            go.transform.Find("name").GetComponent<Text>().text = string.Empty;
            go.transform.Find("point").GetComponent<Text>().text = string.Empty;
        }

        for (int i = 0; i < _TopObjectAvatar.Length; ++i)
        {
            _TopObjectAvatar[i].GetComponent<Image>().sprite = Game.defaultAvatarSprite;
        }
    }

    /// <summary>
    /// Each list is optional. A null list leaves its part untouched, while a non-null list first
    /// empties the podium or the server tab and then rebuilds it. The friends tab is never touched
    /// here.
    /// </summary>
    public void UpdateServerRanking(List<User.UserRanking> data, List<User.UserRanking> data_top)
    {
        if (data_top != null)
        {
            ResetObjectsRankTop();
            for (int i = 0; i < data_top.Count; ++i)
            {
                AddObjectRankTop(data_top[i]);
            }
        }

        if (data != null)
        {
            ResetObjectsRank(0);
            for (int i = 0; i < data.Count; ++i)
            {
                AddObjectRank(0, data[i]);
            }
        }
    }
    
    /// <summary>
    /// Friend entries arrive one at a time and are added or refreshed in tab 1; their order is set
    /// separately by SortFriendRanking.
    /// </summary>
    public void UpdateFriendRanking(User.UserRanking d)
    {
        AddObjectRank(1, d);
    }

    public void OnSelectTab(int index)
    {
        // The tab is switched on screen before any checks, so it changes even with no connection
        // or no user.
        _CurTab = index;
        UpdateTabVisual(_CurTab);

        Remote remote = GameNetwork.GetInstance().GetRemote();
        if (remote == null)
        {
            return;
        }

        User user = Game.GetInstance().GetUser();
        if (user == null)
        {
            return;
        }

        // A request is sent only while Game reports that tab as ready, and Game's reset call for
        // that tab follows each send.
        if (_CurTab == 0 && Game.Instance.serverRankReady)
        {
            remote.GetPacket().SendRequestServerRanking();
            Game.Instance.ServerRankResetTime();
        }
        else if (_CurTab == 1 && Game.Instance.friendRankReady)
        {
            UILobby.RequestFriendRanking();
            Game.Instance.FriendRankResetTime();
        }
    }

    /// <summary>
    /// An index other than 0 or 1 hides both lists.
    /// </summary>
    private void UpdateTabVisual(int index)
    {
        _Rect[0].SetActive(index == 0);
        _Rect[1].SetActive(index == 1);
    }

    /// <summary>
    /// Empties the podium and both lists without hiding the panel or sending requests.
    /// </summary>
    public void Clear()
    {
        ResetObjectsRankTop();
        ResetObjectsRankAll();
    }

    private void Update()
    {
        _Time.text = GetCountdownTime();
    }

    private string GetCountdownTime()
    {
        // Remaining time minus the real time elapsed since init, cut to whole seconds. For
        // example, 3600 s left with 100.6 s elapsed gives 3499.4, which becomes 3499. Only init
        // sets the base values.
        long countdown = (long)(_RemainTime - (Time.realtimeSinceStartup - _FirstInitTime));
        return Helper.NumberBigTime(countdown);
    }

    /// <summary>
    /// Counts local-time seconds to the next deadline. From day 1 to 15 the deadline is the 16th at
    /// midnight; from day 16 it is the first of the next month at midnight. For example, on 20
    /// March the month has 31 days, so 31 March plus one day gives 1 April 00:00; on 15 March, 15 -
    /// 15 = 0 is not above zero, so the deadline is 16 March.
    /// </summary>
    private double GetRemainTime()
    {
        DateTime start = DateTime.Now;
        DateTime end;
        int days_month = DateTime.DaysInMonth(start.Year, start.Month);
        if (start.Day - 15 > 0)
        {
            end = new DateTime(start.Year, start.Month, days_month).AddDays(1);
        }
        else
        {
            end = new DateTime(start.Year, start.Month, 16);
        }

        // Adding the span to a second reading of Now and then subtracting start gives end minus
        // start plus the short gap between the two readings.
        DateTime end_add = DateTime.Now.Add(end - start);
        TimeSpan result = end_add - start;

        return result.TotalSeconds;
    }

    /// <summary>
    /// rank is 1-based: rank 1 reads top_ranks[0]. The info panel for that player opens only when
    /// no info panel exists; if one is already open, it is closed instead.
    /// </summary>
    public void DoShowStat(int rank)
    {
        User user = Game.Instance.GetUser();
        if (user == null)
        {
            return;
        }

        List<User.UserRanking> top_ranks = user.ServerTopRank;
        if (top_ranks == null || rank > top_ranks.Count)
        {
            return;
        }

        User.UserRanking top_rank = top_ranks[rank-1];
        UIUserInfo info = UIUserInfo.Instance();
        if (info == null)
        {
            UIUserInfo.OpenTopRankUser(top_rank._User);
            return;
        }

        info.Close();
    }
}
