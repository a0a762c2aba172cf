/*
 * Lazily builds and caches each info panel from a prefab under Resources/Info, parents all of them
 * below one scene-persistent root, and exposes each panel's controller component with a one-time
 * init() call. Each panel has three layers: a private GameObject field filled by a Get method
 * through BuildObject, a component property that finds the controller and initializes it on first
 * access, and a found_ flag that reports whether that component has been fetched yet. CloseAllUI
 * and CloseLastUI test those flags first, so closing never builds a panel that was not already
 * created.
 */
using UnityEngine;

public class ResManage {
    /// <summary>
    /// Creates the shared parent on first call; DontDestroyOnLoad keeps it, and every panel built
    /// under it, alive across scene loads. Unity's overloaded == treats a destroyed object as null,
    /// so a destroyed root would be recreated here.
    /// </summary>
    public static GameObject GetObjInfo() {
        if(_ObjInfo == null) {
            _ObjInfo = new GameObject();
            _ObjInfo.name = "info_data";
            // With no parent, this local position is also the world position; each panel's prefab
            // offset is applied relative to it.
            _ObjInfo.transform.localPosition = new Vector3(0, 0, -1002);
            GameObject.DontDestroyOnLoad(_ObjInfo);
        }
        return _ObjInfo;
    }
    private static GameObject _ObjInfo;

    /// <summary>
    /// Loads Info/&lt;pref&gt; from Resources, clones it under the shared root and names the clone
    /// exactly pref instead of Unity's default "(Clone)" suffix. A missing prefab makes Load return
    /// null, and Instantiate then throws.
    /// </summary>
    private static GameObject BuildObject(string pref) {
        GameObject pref_ = Resources.Load("Info/" + pref) as GameObject;
        GameObject ret = GameObject.Instantiate(pref_);
        ret.name = pref;
        // worldPositionStays false keeps the clone's local transform rather than preserving its
        // world placement; the next line then restores the prefab's authored local position
        // explicitly.
        ret.transform.SetParent(GetObjInfo().transform, false);
        ret.transform.localPosition = pref_.transform.localPosition;
        return ret;
    }

    /// <summary>
    /// Every Get method below follows one pattern: build on first call, or again if Unity has
    /// destroyed the cached object, then return the cached instance. The pairs differ only in field
    /// and prefab key.
    /// </summary>
    private static GameObject _Setting;
    public static GameObject GetUISetting() {
        if(_Setting == null) {
            _Setting = BuildObject("setting");
        }
        return _Setting;
    }

    private static GameObject _DailyEvent;
    public static GameObject GetUIDailyEvent() {
        if (_DailyEvent == null) {
            _DailyEvent = BuildObject("daily_event");
        }
        return _DailyEvent;
    }

    private static GameObject _Friend;
    public static GameObject GetUIFriend() {
        if (_Friend == null) {
            _Friend = BuildObject("friend");
        }
        return _Friend;
    }

    private static GameObject _Inventory;
    public static GameObject GetUIInventory_() {
        if (_Inventory == null) {
            _Inventory = BuildObject("inventory");
        }
        return _Inventory;
    }

    private static GameObject _QuickTutor;
    public static GameObject GetUIQuickTutor() {
        if (_QuickTutor == null) {
            _QuickTutor = BuildObject("quick_tutor");
        }
        return _QuickTutor;
    }

    private static GameObject _Ranking;
    public static GameObject GetUIRanking() {
        if (_Ranking == null) {
            _Ranking = BuildObject("ranking");
        }
        return _Ranking;
    }

    private static GameObject _Shop;
    public static GameObject GetUIShop_() {
        if (_Shop == null) {
            _Shop = BuildObject("shop");
        }
        return _Shop;
    }

    private static GameObject _Tutorial;
    public static GameObject GetUITutorial() {
        if (_Tutorial == null) {
            _Tutorial = BuildObject("tutorial");
        }
        return _Tutorial;
    }

    private static GameObject _InventoryTheme;
    public static GameObject GetUIInventoryTheme() {
        if (_InventoryTheme == null) {
            _InventoryTheme = BuildObject("inventory_theme");
        }
        return _InventoryTheme;
    }

    private static GameObject _Notice;
    public static GameObject GetUINotice() {
        if (_Notice == null) {
            _Notice = BuildObject("notice");
        }
        return _Notice;
    }

    private static GameObject _Inbox;
    public static GameObject GetUIInbox() {
        if (_Inbox == null) {
            _Inbox = BuildObject("inbox");
        }
        return _Inbox;
    }

    private static GameObject _InboxDetail;
    public static GameObject GetUIInboxDetail() {
        if (_InboxDetail == null) {
            _InboxDetail = BuildObject("inbox_detail");
        }
        return _InboxDetail;
    }

    private static GameObject _MatchSearch;
    public static GameObject GetUIMatchSearch() {
        if (_MatchSearch == null) {
            _MatchSearch = BuildObject("match_search");
        }
        return _MatchSearch;
    }

    private static GameObject _Event;
    public static GameObject GetUIEvent() {
        if (_Event == null) {
            _Event = BuildObject("event");
        }
        return _Event;
    }

    /// <summary>
    /// Component accessors find a child named root, take the controller there, and call init() once
    /// per cached component; access after destruction rebuilds and re-inits. If the prefab lacks a
    /// root child, Transform.Find returns null and the chained GetComponent throws.
    /// </summary>
    private static UISetting setting; public static UISetting ui_setting { get {
        if (setting == null){
            // Reading this property alone is enough to build the panel: GetUISetting instantiates
            // the prefab if needed before init() runs.
            setting = GetUISetting().transform.Find("root").GetComponent<UISetting>();
            setting.init();
        }
        return setting;
    }}
    /// <summary>
    /// Unlike the other panels, daily_event, quick_tutor and notice carry their controller on the
    /// clone itself rather than on a root child.
    /// </summary>
    private static UIDailyEvent daily_event; public static UIDailyEvent ui_daily_event { get {
        if (daily_event == null){
            daily_event = GetUIDailyEvent().GetComponent<UIDailyEvent>();
            daily_event.init();
        }
        return daily_event;
    }}
    private static UIFriend friend; public static UIFriend ui_friend { get {
        if (friend == null){
            friend = GetUIFriend().transform.Find("root").GetComponent<UIFriend>();
            friend.init();
        }
        return friend;
    }}
    private static UIInventory inventory; public static UIInventory ui_inventory { get {
        if (inventory == null){
            inventory = GetUIInventory_().transform.Find("root").GetComponent<UIInventory>();
            inventory.init();
        }
        return inventory;
    }}
    private static UIQuickTutor quick_tutor; public static UIQuickTutor ui_quick_tutor { get {
        if (quick_tutor == null){
            quick_tutor = GetUIQuickTutor().GetComponent<UIQuickTutor>();
            quick_tutor.init();
        }
        return quick_tutor;
    }}
    private static UIRanking ranking; public static UIRanking ui_ranking { get {
        if (ranking == null){
            ranking = GetUIRanking().transform.Find("root").GetComponent<UIRanking>();
            ranking.init();
        }
        return ranking;
    }}
    private static UIShop shop; public static UIShop ui_shop { get {
        if (shop == null){
            shop = GetUIShop_().transform.Find("root").GetComponent<UIShop>();
            shop.init();
        }
        return shop;
    }}
    private static UITutorial tutorial; public static UITutorial ui_tutorial { get {
        if (tutorial == null){
            tutorial = GetUITutorial().transform.Find("root").GetComponent<UITutorial>();
            tutorial.init();
        }
        return tutorial;
    }}
    private static UIInventoryTheme inventory_theme; public static UIInventoryTheme ui_inventory_theme { get {
        if (inventory_theme == null){
            inventory_theme = GetUIInventoryTheme().transform.Find("root").GetComponent<UIInventoryTheme>();
            inventory_theme.init();
        }
        return inventory_theme;
    }}
    private static UINotice notice; public static UINotice ui_notice { get {
        if (notice == null){
            notice = GetUINotice().GetComponent<UINotice>();
            notice.init();
        }
        return notice;
    }}
    private static UIInbox inbox; public static UIInbox ui_inbox { get {
        if (inbox == null){
            inbox = GetUIInbox().transform.Find("root").GetComponent<UIInbox>();
            inbox.init();
        }
        return inbox;
    }}
    private static UIInboxDetail inbox_detail; public static UIInboxDetail ui_inbox_detail { get {
        if (inbox_detail == null){
            inbox_detail = GetUIInboxDetail().transform.Find("root").GetComponent<UIInboxDetail>();
            inbox_detail.init();
        }
        return inbox_detail;
    }}
    private static UIMatchSearch match_search; public static UIMatchSearch ui_match_search { get {
        if (match_search == null){
            match_search = GetUIMatchSearch().transform.Find("root").GetComponent<UIMatchSearch>();
            match_search.init();
        }
        return match_search;
    }}
    private static UIEvent event_; public static UIEvent ui_event { get {
        if (event_ == null){
            event_ = GetUIEvent().transform.Find("root").GetComponent<UIEvent>();
            event_.init();
        }
        return event_;
    }}
    private static UIBeginner beginner;
    /// <summary>
    /// The found_ flags test only the cached component fields, never the GameObjects, so they stay
    /// false until a ui_ property is read even if a Get method already built the panel, and turn
    /// false once Unity destroys the component.
    /// </summary>
    public static bool found_setting { get { return setting != null; }}
    public static bool found_daily_event { get { return daily_event != null; }}
    public static bool found_friend { get { return friend != null; }}
    public static bool found_inventory { get { return inventory != null; }}
    public static bool found_quick_tutor { get { return quick_tutor != null; }}
    public static bool found_ranking { get { return ranking != null; }}
    public static bool found_shop { get { return shop != null; }}
    public static bool found_tutorial { get { return tutorial != null; }}
    public static bool found_inventory_theme { get { return inventory_theme != null; }}
    public static bool found_notice { get { return notice != null; }}
    public static bool found_inbox { get { return inbox != null; }}
    public static bool found_inbox_detail { get { return inbox_detail != null; }}
    public static bool found_match_search { get { return match_search != null; }}
    public static bool found_event { get { return event_ != null; }}
    public static bool found_beginner{ get { return beginner != null; }}

    /// <summary>
    /// Closes every open overlay regardless of stacking: the login popup, detail views located by
    /// name, the user info panel, each cached panel that is active and enabled, and all event
    /// wheels.
    /// </summary>
    public static void CloseAllUI() {
        UILogin login = Camera.main.GetComponent<UILogin>();
        if(login != null) if(login.IsPopupLoginExists()) {
            login.ClosePopupLogin();
            login.ResetLoginButton();
        }
        // item_detail, theme_preview and event_detail are located with GameObject.Find, which
        // returns only active objects, so an inactive detail panel is skipped.
        GameObject item_detail = GameObject.Find("item_detail");
        if(item_detail != null) {
            UIItemDetail temp = item_detail.transform.Find("root").GetComponent<UIItemDetail>();
            temp.Close();
        }
        GameObject theme_preview = GameObject.Find("theme_preview");
        if(theme_preview != null) {
            UIThemePreview temp = theme_preview.transform.Find("root").GetComponent<UIThemePreview>();
            temp.Close();
        }
        UIUserInfo user_info = UIUserInfo.Instance();
        if(user_info != null) user_info.Close();
        // Each found_ check comes first so a panel never built is left alone; reading ui_setting
        // directly would instantiate and init the prefab only to close it. isActiveAndEnabled then
        // limits Close to panels currently shown.
        if(found_setting) if(ui_setting.isActiveAndEnabled) ui_setting.Close();
        if(found_daily_event) if(ui_daily_event.isActiveAndEnabled) ui_daily_event.Close();
        if(found_friend) if(ui_friend.isActiveAndEnabled) ui_friend.Close();
        if(found_inventory) if(ui_inventory.isActiveAndEnabled) ui_inventory.Close();
        if(found_quick_tutor) if(ui_quick_tutor.isActiveAndEnabled) ui_quick_tutor.Close();
        if(found_ranking) if(ui_ranking.isActiveAndEnabled) ui_ranking.Close();
        if(found_shop) if(ui_shop.isActiveAndEnabled) ui_shop.Close();
        if (found_tutorial) if(ui_tutorial.isActiveAndEnabled) ui_tutorial.Close();
        if(found_inventory_theme) if(ui_inventory_theme.isActiveAndEnabled) ui_inventory_theme.Close();
        if(found_notice) if(ui_notice.isActiveAndEnabled) ui_notice.Close();
        if(found_inbox_detail) if(ui_inbox_detail.isActiveAndEnabled) ui_inbox_detail.Close();
        if(found_inbox) if(ui_inbox.isActiveAndEnabled) ui_inbox.Close();
        if(found_match_search) if(ui_match_search.isActiveAndEnabled) ui_match_search.Close();
        if(found_event) if(ui_event.isActiveAndEnabled) ui_event.Close();
        GameObject event_detail = GameObject.Find("event_detail");
        if(event_detail != null) {
            UIEventDetail temp = event_detail.transform.Find("root").GetComponent<UIEventDetail>();
            temp.Close();
        }
        // FindObjectsOfType returns only active objects, so every active wheel instance is closed,
        // however many exist.
        UIEventWheel[] event_wheel_objs = Object.FindObjectsOfType<UIEventWheel>();
        foreach(UIEventWheel o in event_wheel_objs) {
            o.Close();
        }
    }

    /// <summary>
    /// Closes just one overlay per call, checking in a fixed priority order and returning true as
    /// soon as it closes something. Example: with both the inbox and its detail open, the first
    /// call closes inbox_detail and the second closes inbox.
    /// </summary>
    public static bool CloseLastUI() {
        UILogin login = Camera.main.GetComponent<UILogin>();
        if(login != null) if(login.IsPopupLoginExists()) {
            login.ClosePopupLogin();
            login.ResetLoginButton();
            return true;
        }
        GameObject item_detail = GameObject.Find("item_detail");
        if(item_detail != null) {
            UIItemDetail temp = item_detail.transform.Find("root").GetComponent<UIItemDetail>();
            temp.Close();

            return true;
        }
        GameObject theme_preview = GameObject.Find("theme_preview");
        if(theme_preview != null) {
            UIThemePreview temp = theme_preview.transform.Find("root").GetComponent<UIThemePreview>();
            temp.Close();
            return true;
        }
        UIUserInfo user_info = UIUserInfo.Instance();
        if(user_info != null) {
            user_info.Close();
            return true;
        }
        // The order here differs from CloseAllUI: the settings panel is not tested until every
        // other panel, the event detail and the wheels have been checked.
        if(found_daily_event) if(ui_daily_event.isActiveAndEnabled) {ui_daily_event.Close();return true;}
        if(found_friend) if(ui_friend.isActiveAndEnabled) {ui_friend.Close();return true;}
        if(found_inventory) if(ui_inventory.isActiveAndEnabled) {ui_inventory.Close();return true;}
        if(found_quick_tutor) if(ui_quick_tutor.isActiveAndEnabled) {ui_quick_tutor.Close();return true;}
        if (found_ranking) if(ui_ranking.isActiveAndEnabled) {ui_ranking.Close();return true;}
        if (found_shop) if(ui_shop.isActiveAndEnabled) { ui_shop.Close(); return true; }
        if (found_tutorial) if(ui_tutorial.isActiveAndEnabled) { ui_tutorial.Close(); return true; }
        if(found_inventory_theme) if(ui_inventory_theme.isActiveAndEnabled) {ui_inventory_theme.Close();return true;}
        if (found_notice) if(ui_notice.isActiveAndEnabled) { ui_notice.Close(); return true; }
        if(found_inbox_detail) if(ui_inbox_detail.isActiveAndEnabled) {ui_inbox_detail.Close();return true;}
        if(found_inbox) if(ui_inbox.isActiveAndEnabled) {ui_inbox.Close();return true;}
        if(found_match_search) if(ui_match_search.isActiveAndEnabled) {ui_match_search.Close();return true;}
        if(found_event) if(ui_event.isActiveAndEnabled) {ui_event.Close();return true;}
        GameObject event_detail = GameObject.Find("event_detail");
        if(event_detail != null) {
            UIEventDetail temp = event_detail.transform.Find("root").GetComponent<UIEventDetail>();
            temp.Close();
            return true;
        }
        UIEventWheel[] event_wheel_objs = Object.FindObjectsOfType<UIEventWheel>();
        // The return inside the loop means only the first wheel found is closed per call; the rest
        // wait for later calls.
        foreach(UIEventWheel o in event_wheel_objs) {
            o.Close();return true;
        }
        // Settings is the lowest-priority overlay, so it closes only when nothing else is open.
        if(found_setting) if(ui_setting.isActiveAndEnabled) { ui_setting.Close();return true; }
        // False means no overlay was open and nothing changed.
        return false;
    }
}
