/*
 * Sticker picker that groups the user's stickers into packs, shows up to six pack tabs, and fills
 * a 15-slot grid one scroll page at a time. UpdateSticker rebuilds the packs from user.Sticker
 * with the recent list first, sets the tab icons and calls UpdateStickerSet. UpdateStickerSet
 * fills the grid for the scroll bar's page and then resizes the bar through UpdateMaxRow. The
 * selected pack is _Pack[_CurSelectTab + _TabIndex], where _TabIndex is the first pack shown in
 * the tab strip and _CurSelectTab is a position within it. Stickers passed to UpdateRecent wait in
 * _RecentTmp and reach the recent list and PlayerPrefs only when SaveRecent runs on a tab click.
 */
using UnityEngine;
using System.Collections.Generic;

class UISticker : MonoBehaviour
{
    /// <summary>
    /// cur_page_count is the scroll bar's row limit for the pack, and cur_page_select is the grid
    /// page last shown for it.
    /// </summary>
    public class PackData
    {
        public int pack_id;
        public List<int> sticker;
        public int cur_page_count;
        public int cur_page_select;
    }

    /// <summary>
    /// Set in Awake, so it holds the most recently awakened instance.
    /// </summary>
    static public UISticker _Sticker = null;

    public GameObject _ScrollBarObj;
    UIObjectButton _StickerTab0 = null;
    UIObjectButton _StickerTab1 = null;
    UIObjectButton _StickerTab2 = null;
    UIObjectButton _StickerTab3 = null;
    UIObjectButton _StickerTab4 = null;
    UIObjectButton _StickerTab5 = null;
    /// <summary>
    /// Tab position i shows pack _TabIndex + i. DoClickTab's indices rely on the order the tabs are
    /// added in Start.
    /// </summary>
    List<UIObjectButton> _Tab = new List<UIObjectButton>();
    /// <summary>
    /// This is a position in the tab strip, not a pack index. It is -1 when nothing is selected,
    /// and it can fall outside 0..5 after the strip scrolls.
    /// </summary>
    int _CurSelectTab = -1;
    GameObject _StickerSet = null;
    ScrollBar _ScrollBar = null;
    List<PackData> _Pack = new List<PackData>();
    /// <summary>
    /// Index of the first pack shown in the tab strip, taken from TabBar.curIndex.
    /// </summary>
    int _TabIndex = 0;
    private int MAX_ROW = 3;
    private int STICKER_PAGE_COUNT = 15;
    // recent
    PackData _Recent = new PackData();
    /// <summary>
    /// Stickers used since the last save, oldest first, with no duplicates.
    /// </summary>
    List<int> _RecentTmp = new List<int>();
    /// <summary>
    /// Also the number of PlayerPrefs keys read and written, "sticker_recent0" to
    /// "sticker_recent29".
    /// </summary>
    int _MAX_RECENT = 30;

    protected void Awake()
    {
        _Sticker = this;
        // Looked up in Awake, before any Start runs.
        _StickerSet = transform.Find("sticker_set").gameObject;
    }

    // Use this for initialization
    protected void Start()
    {
        // setup recent
        LoadRecent();

        // LoadRecent has already run at this point, so _Recent is filled before UpdateSticker adds
        // it as pack 0. Scrolling the bar calls UpdateStickerSet to refill the grid.
        _ScrollBar = _ScrollBarObj.GetComponent<ScrollBar>();
        _ScrollBar.SetUp(MAX_ROW, UpdateStickerSet);
        _ScrollBar.SetMovePoint(1);
        GameObject obj = null;

        obj = transform.Find("tab0").gameObject;
        _StickerTab0 = obj.GetComponent<UIObjectButton>();
        _StickerTab0.SetCallBack(doStickerTab0);
        _StickerTab0.SetOneTimeActive(true);

        obj = transform.Find("tab1").gameObject;
        _StickerTab1 = obj.GetComponent<UIObjectButton>();
        _StickerTab1.SetCallBack(doStickerTab1);
        _StickerTab1.SetOneTimeActive(true);

        obj = transform.Find("tab2").gameObject;
        _StickerTab2 = obj.GetComponent<UIObjectButton>();
        _StickerTab2.SetCallBack(doStickerTab2);
        _StickerTab2.SetOneTimeActive(true);

        obj = transform.Find("tab3").gameObject;
        _StickerTab3 = obj.GetComponent<UIObjectButton>();
        _StickerTab3.SetCallBack(doStickerTab3);
        _StickerTab3.SetOneTimeActive(true);

        obj = transform.Find("tab4").gameObject;
        _StickerTab4 = obj.GetComponent<UIObjectButton>();
        _StickerTab4.SetCallBack(doStickerTab4);
        _StickerTab4.SetOneTimeActive(true);

        obj = transform.Find("tab5").gameObject;
        _StickerTab5 = obj.GetComponent<UIObjectButton>();
        _StickerTab5.SetCallBack(doStickerTab5);
        _StickerTab5.SetOneTimeActive(true);

        // Tab positions 0 to 5 match the numbers passed to DoClickTab.
        _Tab.Add(_StickerTab0); _Tab.Add(_StickerTab1); _Tab.Add(_StickerTab2);
        _Tab.Add(_StickerTab3); _Tab.Add(_StickerTab4); _Tab.Add(_StickerTab5);

        UpdateSticker();
    }

    void UpdateMaxRow()
    {
        // Example: a pack of 31 stickers gives 3 + 30 / 15 = 5 rows and one of 15 gives 3. An
        // empty pack also gives 3, because integer division of -1 by 15 truncates to 0.
        if ((_CurSelectTab + _TabIndex) < 0 || (_CurSelectTab + _TabIndex) >= _Pack.Count)
            return;
        PackData p = _Pack[_CurSelectTab + _TabIndex];
        // The bar shows MAX_ROW rows and each row past them scrolls one page of 15 stickers, so a
        // pack counts MAX_ROW plus one for each page after its first.
        p.cur_page_count = MAX_ROW + (p.sticker.Count - 1) / STICKER_PAGE_COUNT;
        _ScrollBar.SetMaxRow(p.cur_page_count);
    }

    /// <summary>
    /// Returns -1 when no pack is selected. The slot plus the page offset must be below the pack's
    /// sticker count, because List indexing throws otherwise.
    /// </summary>
    public int GetStickerIDBySlot(int slot)
    {
        if ((_CurSelectTab + _TabIndex) < 0 || (_CurSelectTab + _TabIndex) >= _Pack.Count)
            return -1;
        PackData p = _Pack[_CurSelectTab + _TabIndex];
        // Slots are offset by 15 per page, as UpdateStickerSet lays them out.
        slot = slot + (p.cur_page_select * STICKER_PAGE_COUNT);
        return p.sticker[slot];
    }

    public PackData recent
    {
        get { return _Recent; }
        set { _Recent = value; }
    }

    #region recent
    /// <summary>
    /// Entry 0 is the newest, matching how SaveRecent stores them. Missing keys read as -1 and are
    /// skipped, and so are ids the user no longer owns. With no user, ValidateSticker fails for
    /// every id and the list stays empty.
    /// </summary>
    void LoadRecent()
    {
        _Recent.pack_id = -2;
        _Recent.sticker = new List<int>();
        for (int i = 0; i < _MAX_RECENT; i++)
        {
            int sticker_id = PlayerPrefs.GetInt("sticker_recent" + i, -1);
            if (sticker_id != -1 && ValidateSticker(sticker_id))
            {
                _Recent.sticker.Add(sticker_id);
            }
        }
    }

    /// <summary>
    /// Linear scan of the user's owned stickers. A null user counts as not owned.
    /// </summary>
    bool ValidateSticker(int id)
    {
        Game game = Game.GetInstance();
        User user = game.GetUser();
        if (user != null)
        {
            List<StickerData> stickerdata = user.Sticker;
            for (int i = 0; i < stickerdata.Count; i++)
            {
                if (stickerdata[i].id == id)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// A sticker that is already pending moves to the end. For example, [5, 7] becomes [7, 5] when
    /// 5 is used again.
    /// </summary>
    public void UpdateRecent(int sticker_id)
    {
        for (int i = 0; i < _RecentTmp.Count; i++)
        {
            if (_RecentTmp[i] == sticker_id)
            {
                _RecentTmp.RemoveAt(i);
                break;
            }
        }
        _RecentTmp.Add(sticker_id);
    }

    /// <summary>
    /// Each pending id is moved to the front in turn, so the last one used ends up first. For
    /// example, recent [1, 2] with pending [2, 3] becomes [2, 1] and then [3, 2, 1]. The list is
    /// then cut to 30, and all 30 keys are written, with -1 past the end so shorter lists overwrite
    /// older entries.
    /// </summary>
    public void SaveRecent()
    {
        // add tmp
        if (_RecentTmp.Count <= 0) return;
        for (int i = 0; i < _RecentTmp.Count; i++)
        {
            int sticker_id = _RecentTmp[i];

            // remove
            for (int j = 0; j < _Recent.sticker.Count; j++)
            {
                if (_Recent.sticker[j] == sticker_id)
                {
                    _Recent.sticker.RemoveAt(j);
                    break;
                }
            }
            // add front
            _Recent.sticker.Insert(0, sticker_id);
        }
        if (_Recent.sticker.Count > _MAX_RECENT)
        {
            _Recent.sticker.RemoveRange(_MAX_RECENT, _Recent.sticker.Count - _MAX_RECENT);
        }
        for (int i = 0; i < _MAX_RECENT; i++)
        {
            if (i < _Recent.sticker.Count)
            {
                PlayerPrefs.SetInt("sticker_recent" + i, _Recent.sticker[i]);
            }
            else
            {
                PlayerPrefs.SetInt("sticker_recent" + i, -1);
            }
        }
    }
    #endregion

    /// <summary>
    /// v is rounded away from zero (0.3 becomes 1 and -0.3 becomes -1) and then negated, so a
    /// positive value moves the tab strip back by that many tabs. The method returns true in every
    /// case.
    /// </summary>
    public bool TabTab(float v)
    {
		if (v > 0) {
			v = Mathf.Ceil(v);
		} else if (v < 0) {
			v = Mathf.Floor(v);
		}
        v = -v;
        TabBar tab = _StickerSet.GetComponent<TabBar>();
        tab.MoveTab((int)v);

        SetTabIndex(tab.curIndex);
        UpdateSticker();

        return true;
    }

    /// <summary>
    /// Shifts _CurSelectTab against the strip's move so the same pack stays selected. For example,
    /// moving _TabIndex from 0 to 2 turns position 3 into position 1, and both point at pack 3.
    /// </summary>
    void SetTabIndex(int index)
    {
        int old = _TabIndex;
        _TabIndex = index;

        int delta = 0;
        if (old != index)
        {
            delta = _TabIndex - old;
        }

        _CurSelectTab = _CurSelectTab - delta;
    }

    /// <summary>
    /// Every tab first gets Hide(false), and only tabs that have a pack get Hide(true). The grid
    /// uses the same pair for empty and filled slots.
    /// </summary>
    public void UpdateSticker()
    {
        for (int i = 0; i < _Tab.Count; i++)
        {
            _Tab[i].Hide(false);
        }
        Game game = Game.GetInstance();
        User user = game.GetUser();
        if (user == null)
            return;

        List<StickerData> stickerdata = user.Sticker;
        _Pack.Clear();               // empty the list first

        // recent
        _Pack.Add(_Recent);

        // Stickers missing from StickerDB or without a pack (-1) are skipped. The rest join the
        // pack that has the same id, and new packs follow in the order they first appear. The
        // recent list's id of -2 does not match any pack id returned here.
        if (stickerdata != null)
        {
            for (int i = 0; i < stickerdata.Count; i++)
            {
                StickerEntry entry = StickerDB.GetSticker(stickerdata[i].id);
                if (entry == null) continue;

                int pack_id = StickerPackDB.GetPackIDByStickerID(stickerdata[i].id);
                if (pack_id == -1) continue;

                bool found_pack = false;
                for (int j = 0; j < _Pack.Count; j++)
                {
                    if (_Pack[j].pack_id == pack_id)
                    {
                        _Pack[j].sticker.Add(stickerdata[i].id);
                        found_pack = true;

                        break;
                    }
                }
                if (!found_pack)
                {
                    PackData p = new PackData();
                    p.pack_id = pack_id;
                    p.sticker = new List<int>();
                    p.sticker.Add(stickerdata[i].id);
                    _Pack.Add(p);
                }
            }
        }

        TabBar tab = _StickerSet.GetComponent<TabBar>();
        tab._TabCountMax = _Pack.Count;

        // An out-of-range selection is reset to position 0, which is the first pack in the strip.
        if (_Pack.Count > 0)
        {
            if ((_CurSelectTab + _TabIndex) < 0 || (_CurSelectTab + _TabIndex) >= _Pack.Count)
                _CurSelectTab = 0;
        }
        else
        {
            _CurSelectTab = -1;
        }

        for (int i = 0; i < _Tab.Count; i++)
        {
            int index = _TabIndex + i;
            if (index >= 0 && index < _Pack.Count)
            {
                _Tab[i].UpdateStickerPackIconSprite(_Pack[index].pack_id);
                _Tab[i].Hide(true);
            }
        }
        // The highlight is drawn only when the selected position lies inside the six visible tabs.
        if (_CurSelectTab >= 0 && _CurSelectTab < _Tab.Count)
        {
            _Tab[_CurSelectTab].DoVisualSelect();
        }

        UpdateStickerSet();
    }

    /// <summary>
    /// The scroll bar's index is the grid page, and it is stored so GetStickerIDBySlot can add the
    /// same offset. Children "0" to "14" show stickers page*15 to page*15+14. On page 1, for
    /// example, they show stickers 15 to 29, and slots past the end of the pack are hidden.
    /// </summary>
    public void UpdateStickerSet()
    {
        if ((_CurSelectTab + _TabIndex) < 0 || (_CurSelectTab + _TabIndex) >= _Pack.Count)
            return;
        PackData p = _Pack[_CurSelectTab + _TabIndex];

        int index = (int)_ScrollBar.getIndex;
        p.cur_page_select = index;
        index = index * STICKER_PAGE_COUNT;
        for (int i = 0; i < STICKER_PAGE_COUNT; i++)
        {
            // set event
            GameObject obj = _StickerSet.transform.Find(i.ToString()).gameObject;

            // The hover tween is added once per slot. It scales the slot to 1.25 when the pointer
            // enters and back to 1 when it leaves, over 0.25 seconds each way.
            tween hover_tween = obj.GetComponent<tween>();
            if (hover_tween == null)
            {
                hover_tween = obj.AddComponent<tween>();
                hover_tween.start = new List<string>();
                hover_tween.start_param = new List<string>();
                hover_tween.start_obj = new List<GameObject>();
                hover_tween.mouse_param = new List<string>();
                hover_tween.in_ = new List<string>()
                {
                    "ScaleToEase",
                };
                hover_tween.in_param = new List<string>()
                {
                    "{\"x\":\"1.25\",\"y\":\"1.25\",\"z\":\"1.25\",\"time\":\"0.25\",\"fin\":\"\",\"ease\":\"easeOutBack\"}",
                };
                hover_tween.in_obj = new List<GameObject>()
                {   
                   obj 
                };
                hover_tween.out_ = new List<string>()
                {
                    "ScaleToEase",
                };
                hover_tween.out_param = new List<string>()
                {
                    "{\"x\":\"1\",\"y\":\"1\",\"z\":\"1\",\"time\":\"0.25\",\"fin\":\"\",\"ease\":\"easeInBack\"}",
                };
                hover_tween.out_obj = new List<GameObject>()
                {   
                   obj 
                };
                hover_tween.init();
            }
            
            // button
            UIObjectButton b = obj.GetComponent<UIObjectButton>();

            int sticker_index = index + i;
            if (sticker_index < p.sticker.Count)
            {
                b.Hide(true);
                b.UpdateStickerIconSprite(p.sticker[sticker_index]);

                // drag
                // Picker drags carry slot -1, so a drop onto the shortcut bar adds without
                // clearing any slot.
                b.SetDragEvent(null, new object[] { UIShortCut.ShortCutType.STICKER, p.sticker[sticker_index], -1 });
            }
            else
            {
                b.Hide(false);
            }
        }

        // Runs after the grid is filled, so the scroll limit follows the pack now selected.
        UpdateMaxRow();
    }

    void NoSelectStickerTab(int ignore)
    {
        for (int i = 0; i < _Tab.Count; i++)
        {
            if (_Tab[i].gameObject.activeSelf && i != ignore)
            {
                _Tab[i].Hide(true);
            }
        }
    }

    /// <summary>
    /// Scales are reset to 1 so a slot left enlarged by the hover tween does not carry into the new
    /// pack.
    /// </summary>
    public void UpdateStickerObjects()
    {
        foreach (Transform t in _StickerSet.transform)
        {
            if (t.gameObject != null)
                t.gameObject.transform.localScale = Vector3.one;
        }
        // Opening or reclicking the recent tab merges this session's stickers into it.
        if ((_CurSelectTab + _TabIndex) == 0)
        {
            SaveRecent();
        }

        // Hide(true) is called on every active tab except the selected one.
        NoSelectStickerTab(_CurSelectTab);
        UpdateStickerSet();
    }

    /// <summary>
    /// idx is a tab position, so the pack becomes _TabIndex + idx.
    /// </summary>
    void DoClickTab(int idx)
    {
        // Leaving the recent tab merges them too.
        if ((_CurSelectTab + _TabIndex) == 0)
            SaveRecent();
        _CurSelectTab = idx;
        UpdateStickerObjects();
    }

    /// <summary>
    /// Each tab callback only passes its own position to DoClickTab.
    /// </summary>
    void doStickerTab0(object[] args)
    {
        DoClickTab(0);
    }

    void doStickerTab1(object[] args)
    {
        DoClickTab(1);
    }

    void doStickerTab2(object[] args)
    {
        DoClickTab(2);
    }

    void doStickerTab3(object[] args)
    {
        DoClickTab(3);
    }

    void doStickerTab4(object[] args)
    {
        DoClickTab(4);
    }

    void doStickerTab5(object[] args)
    {
        DoClickTab(5);
    }

    /// <summary>
    /// Does nothing when the main camera has no UIChat.
    /// </summary>
    void OpenCallBack()
    {
        UIChat chat = Camera.main.GetComponent<UIChat>();
        if (chat != null)
        {
            chat.StickerCallBack();
        }
    }
}
