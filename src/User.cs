/*
 * Models one player: account fields, config, stats, buffs, inventory, equipment, stickers,
 * purchase flags, friend and ranking lists, and the avatar texture. Most collections start null
 * and are filled through their setters or Set methods, so the buff and inventory helpers need them
 * assigned first. Avatar loading starts from a User, a ranking row or a friend entry and goes into
 * UserProfile. UserProfile checks CacheImage, downloads through a coroutine on a miss, then pushes
 * the texture to whichever UI screens exist and to the caller's callback. If no image is available
 * once a download ends, another attempt is scheduled five seconds later.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class User {
    private bool _Online = true;
    private bool _Ready = false;
    private int _Reason;
    private List<FacebookFriend> _FacebookFriend;
    private int _FacebookFriendPlayedMax = 0;
    private int _FacebookFriendUnPlayedMax = 0;
    private List<UserRanking> _FriendRanking;
    private List<UserRanking> _ServerRanking;
    private List<UserRanking> _ServerTopRanking;
    private int _FriendRank;
    /// <summary>
    /// Two entries unless replaced through BeginnerPoint.
    /// </summary>
    private int[] _BeginnerPoint = new int[2];
    private List<DailyEvent> _DailyEvent;

    private UserData _UserData;
    private UserConfig _UserConfig;
    private UserStat _UserStat;
    private UserProfile _UserProfile;
    private List<BuffData> _UserBuff;
    private List<InventoryData> _UserInventory;
    private List<ItemData> _UserEquipment;
    private List<ItemData> _UserFakeEquipment;
    private List<StickerData> _UserSticker;
    private List<BuyLimitData> _UserBuyLimit;
    private Dictionary<int, bool> _UserBuyFirstx2;
    private Dictionary<int, bool> _UserBuyAlready;
    
    private Hashtable _UserPerm;

    /// <summary>
    /// A friend entry whose _Flag decides where its avatar is fetched from.
    /// </summary>
    public class FacebookFriend {
        public enum FilterMode {
            ALL,
            PLAYED,
            UNPLAYED,
            WAITTING,
            PLAYED_HIDE,
            UNPLAYED_HIDE
        }

        public string _ID;
        public string _Name;
        public User _User;
        public string _ImageURL;
        public FilterMode _Flag;

        public FacebookFriend ( ) {
        }

        /// <summary>
        /// Lazily creates a User named by the friend's _ID and reuses it on later calls, so its
        /// profile keeps the loaded image. PLAYED friends are fetched by ID and UNPLAYED ones from
        /// _ImageURL. Every other flag does nothing, and the callback never runs for it. wait is
        /// true, so the download is queued through Main.co instead of starting at once.
        /// </summary>
        public void RetrieveFacebookImage ( System.Action<Texture> callback ) {
            if (_User == null) {
                User.UserData ud = new UserData ();
                ud.username = _ID;
                _User = new User (ud);
            }

            if (_Flag == FilterMode.PLAYED)
                _User.Profile.ProcessRetrieveFacebookImage (Game.getMain(), _User.Data.username, true, callback);
            else if (_Flag == FilterMode.UNPLAYED)
                _User.Profile.ProcessRetrieveFacebookImageForOther (Game.getMain(), _ImageURL, true, callback);
        }
    }

    public class UserRanking {
        public int _UserID;
        public string _Username;
        public string _Displayname;
        public int _Honor;
        public int _Rank;
        public User _User;

        public UserRanking ( ) {
        }

        /// <summary>
        /// Builds its User lazily, as the friend entry does, but always fetches by username.
        /// displayname is assigned after construction because the User constructor overwrites it
        /// with the composed first, middle and last name.
        /// </summary>
        public void RetrieveFacebookImage ( System.Action<Texture> callback ) {
            if (_User == null) {
                User.UserData ud = new UserData ();
                ud.username = _Username;
                ud.user_id = _UserID;
                _User = new User (ud);
                _User.Data.displayname = _Displayname;
            }
            _User.Profile.ProcessRetrieveFacebookImage (Game.getMain(), _User.Data.username, true, callback);
        }
    }
    
    public class DailyEvent {
        public int _Index;
        public int _Val;
        public int _ValMax;

        public DailyEvent ( ) {
        }
    }

    /// <summary>
    /// With these defaults, passing a fresh UserData to the User constructor yields the display
    /// name "fn mn ln".
    /// </summary>
    public class UserData {
        public int user_id;
        public string username = "username";
        public string displayname = "-";
        public string first_name = "fn";
        public string middle_name = "mn";
        public string last_name = "ln";
        public int chip;
        public int gold;
        public int level;
        public int exp;
        public int exp_max;
        public int vip_level;
        public int vip_exp;
        public int bonus;
        public int bot;
        public int voice;
    }

    public class UserConfig {
        public int game_type;
        public int game_cost;
        public int game_time;
        public int game_member;
    }

    public class UserStat {
        public int play_all;
        public int play_king;
        public int play_king_combo;
        public int play_queen;
        public int play_queen_combo;
        public int play_people;
        public int play_vice_slave;
        public int play_vice_slave_combo;
        public int play_slave;
        public int play_slave_combo;
        public int play_leave;

        public long chip_max;
        public int honor;
        public int win;
        public int win_cont;
        public int login_cont;
    }

    /// <summary>
    /// Holds the display names and avatar texture. Avatar loads are cached in CacheImage and
    /// fanned out to whichever UI screens are present.
    /// </summary>
    public class UserProfile {
        /// <summary>
        /// Invoked with the avatar only in the Play scene, and only while the game state is
        /// WAITING.
        /// </summary>
        public delegate void UpdateUIStartImage(Texture tex);

        public string full_name = string.Empty;
        public string first_name = string.Empty;
        public string middle_name = string.Empty;
        public string last_name = string.Empty;
        public string link = string.Empty;
        public Texture image;
        public string gender = string.Empty;
        public string locale = string.Empty;
        private int _UserID;
        private UpdateUIStartImage _UpdateUIStartImage;

        public UserProfile ( int user_id, string username, string dp, string fn, string mn, string ln ) {
            _UserID = user_id;
            full_name = dp;
            first_name = fn;
            middle_name = mn;
            last_name = ln;
        }

        public UpdateUIStartImage updateUIStartImage {
            get { return _UpdateUIStartImage; }
            set { _UpdateUIStartImage = value; }
        }

        /// <summary>
        /// Makes at most four download attempts (delay_sec runs from 1 to 4) and stops at the first
        /// one with no error. Only a successful load sets image and stores the texture in
        /// CacheImage under key. on_finish runs in either case, and that is how callers learn the
        /// outcome.
        /// </summary>
        protected IEnumerator LoadImage ( MonoBehaviour mb, string key, string url, bool wait, System.Action<Texture> callback, System.Action on_finish ) {
            WWW www = null;
            int delay_sec = 1;
            while (delay_sec < 5) {
                www = new WWW (url);
                yield return www;
                if (www.error == null) break;

                System.Threading.Thread.Sleep (delay_sec);
                delay_sec++;
            }
            if (www != null && www.isDone && www.error == null) {
                image = www.texture;
                CacheImage.Set (key, www.texture);
            }
            if (on_finish != null) on_finish ();
        }

        /// <summary>
        /// Runs when a username download ends. If image is still null, the whole retrieval is rerun
        /// after five seconds, and this repeats for as long as no image is available.
        /// </summary>
        private void OnFinish ( MonoBehaviour mb, string username, bool wait, System.Action<Texture> callback ) {
            bool updated = UpdateAfterImageReady (username, callback);
            if (updated == false)
                mb.StartCoroutine (DelayTryProcessRetrieveFacebookImage (mb, username, wait, callback));
        }

        private IEnumerator DelayTryProcessRetrieveFacebookImage ( MonoBehaviour mb, string username, bool wait, System.Action<Texture> callback ) {
            yield return new WaitForSeconds (5f);
            ProcessRetrieveFacebookImage (mb, username, wait, callback);
        }

        /// <summary>
        /// Reads the cache first, so a cached avatar is delivered at once by the
        /// UpdateAfterImageReady call at the end. On a miss, null usernames and usernames
        /// containing ':' are never downloaded. With Facebook login, the Graph API is asked for
        /// JSON (redirect=false) that holds the picture URL in data.url; otherwise the picture URL
        /// is built directly. wait queues the coroutine with Main.co, keyed by URL, instead of
        /// starting it on mb. On a miss the final update returns false, so the callback comes only
        /// through OnFinish.
        /// </summary>
        public void ProcessRetrieveFacebookImage ( MonoBehaviour mb, string username, bool wait, System.Action<Texture> callback ) {
            image = CacheImage.Get (username);
            if (!CacheImage.Find (username)) {
                bool need_retrieve = false;
                if (username != null && username.IndexOf (":") == -1) {
                    need_retrieve = true;
                }

                if (need_retrieve) {
                    if (LoginController.UseFacebookLogin ()) {
                        Facebook.Unity.FB.API (
                            "/" + username + "/picture/?type=normal&width=100&height=100&redirect=false",
                            Facebook.Unity.HttpMethod.GET, result => {
                                if (result != null) {
                                    if (string.IsNullOrEmpty (result.Error)) {
                                        IDictionary<string, object> dic = result.ResultDictionary;
                                        if (dic != null) {
                                            // Expects data to be a dictionary holding a string
                                            // url; any other shape throws inside this callback.
                                            Dictionary<string, object> attr = dic ["data"] as Dictionary<string, object>;
                                            string url = (string)attr ["url"];
                                            if (wait)
                                                Main.co.addCo (url, LoadImage (mb, username, url, wait, callback, ()=>OnFinish(mb, username, wait, callback)));
                                            else
                                                mb.StartCoroutine (LoadImage (mb, username, url, wait, callback, ()=>OnFinish(mb, username, wait, callback)));
                                        }
                                    }
                                }
                            }
                        );
                    } else {
                        string url = string.Format ("https://graph.facebook.com/{0}/picture/?type=normal&width=100&height=100", username);
                        if (wait)
                            Main.co.addCo (url, LoadImage (mb, username, url, wait, callback, ()=>OnFinish(mb, username, wait, callback)));
                        else
                            mb.StartCoroutine (LoadImage (mb, username, url, wait, callback, ()=>OnFinish(mb, username, wait, callback)));
                    }
                }
            }

            UpdateAfterImageReady (username, callback);
        }

        /// <summary>
        /// Works like OnFinish, but the retry requests the same URL again and the UI is updated
        /// with an empty username.
        /// </summary>
        private void OnFinishForOther ( MonoBehaviour mb, string url, bool wait, System.Action<Texture> callback ) {
            bool updated = UpdateAfterImageReady (string.Empty, callback);
            if (updated == false)
                mb.StartCoroutine (DelayTryProcessRetrieveFacebookImageForOther (mb, url, wait, callback));
        }

        private IEnumerator DelayTryProcessRetrieveFacebookImageForOther ( MonoBehaviour mb, string url, bool wait, System.Action<Texture> callback ) {
            yield return new WaitForSeconds (5f);
            ProcessRetrieveFacebookImageForOther (mb, url, wait, callback);
        }

        public void ProcessRetrieveFacebookImageForOther ( MonoBehaviour mb, string url, bool wait, System.Action<Texture> callback ) {
            // URLs that are null, empty or shorter than eight characters are ignored: nothing
            // loads and the callback never runs.
            if (!string.IsNullOrEmpty (url) && url.Length >= 8) {
                // The cache key is the URL's last eight characters, so a URL ending in
                // avatar_ab12cd34.jpg gives cd34.jpg. Two URLs that end the same way share one
                // cache entry.
                string key = url.Substring (url.Length - 8, 8);
                image = CacheImage.Get (key);
                if (!CacheImage.Find (key)) {
                    if (wait)
                        Main.co.addCo (url, LoadImage (mb, key, url, wait, callback, ()=>OnFinishForOther(mb, url, wait, callback)));
                    else
                        mb.StartCoroutine (LoadImage (mb, key, url, wait, callback, ()=>OnFinishForOther(mb, url, wait, callback)));
                }
                // Delivers a cache hit at once. The username passed is empty, so screens that
                // match avatars by username receive "".
                UpdateAfterImageReady (string.Empty, callback);
            }
        }

        /// <summary>
        /// While image is null, returns false without touching any UI or the callback, and callers
        /// use that to decide on a retry. Otherwise it notifies, in order: the gear object and
        /// everything under info_data (UpdateGear with this profile's user ID), the result screen,
        /// the Play or Login scene UI, the user-info panel, the settings panel and finally
        /// callback. It then returns true.
        /// </summary>
        private bool UpdateAfterImageReady ( string username, System.Action<Texture> callback ) {
            if (image == null)
                return false;
            
            // Camera.main must exist here, since it is used before any check.
            GameObject cam = Camera.main.gameObject;
            GameObject gear = GameObject.Find ("gear");
            if (gear != null)
                gear.SendMessage ("UpdateGear", _UserID, SendMessageOptions.DontRequireReceiver);

            GameObject info = GameObject.Find ("info_data");
            if (info != null)
                info.BroadcastMessage ("UpdateGear", _UserID, SendMessageOptions.DontRequireReceiver);

            GameObject result = GameObject.Find ("ui_result");
            if (result != null) {
                UIResult ui = result.transform.Find ("root").GetComponent<UIResult> ();
                ui.UpdateImageAvatar (username, image);
            }

            // In the Play scene, the play object and the camera's UIPlay and ControlPlay
            // components are used without null checks, so they must exist there.
            if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Play") {
                GameObject play = GameObject.Find ("play");
                play.BroadcastMessage ("UpdateGear", _UserID, SendMessageOptions.DontRequireReceiver);

                UIPlay play_ui = cam.GetComponent<UIPlay> ();
                play_ui.UpdateRemoteImage (username, image);

                ControlPlay ctrl = cam.GetComponent<ControlPlay> ();
                if (ctrl.gameState == ControlPlay.GameStateType.WAITING) {
                    if (_UpdateUIStartImage != null)
                        _UpdateUIStartImage (image);
                }
            } else if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Login") {
                string prev_username = PlayerPrefs.GetString ("LoginUsername", string.Empty);
                // On the Login screen, the avatar is shown only for the saved last-login username
                // and never for a guest login.
                if (!prev_username.Equals (string.Empty) && username.Equals (prev_username) && !LoginController.IsGuestLogin ()) {
                    UILogin login_ui = cam.GetComponent<UILogin> ();
                    login_ui.UpdateLoginAvatar (image);
                }
            }

            UIUserInfo user_info_ui = UIUserInfo.Instance ();
            if (user_info_ui != null)
                user_info_ui.UpdateTexture (username, image);

            if (ResManage.found_setting)
                ResManage.ui_setting.info_object.UpdateAvatar (username, image);

            if (callback != null)
                callback (image);

            return true;
        }
    }

    public enum UserRank {
        KING,
        QUEEN,
        PEOPLE,
        VSLAVE,
        Slave
    }

    /// <summary>
    /// Stores five counts indexed by Rank, from KING to SLAVE; Rank.MAX equals 5, the array length.
    /// </summary>
    public class UserStatValue {
        public enum Rank {
            KING,
            QUEEN,
            PEOPLE,
            VSLAVE,
            SLAVE,
            MAX
        }

        private int[] _Values = new int[5];

        public UserStatValue ( int king, int queen, int people, int vslave, int slave ) {
            _Values [(int)(Rank.KING)] = king;
            _Values [(int)(Rank.QUEEN)] = queen;
            _Values [(int)(Rank.PEOPLE)] = people;
            _Values [(int)(Rank.VSLAVE)] = vslave;
            _Values [(int)(Rank.SLAVE)] = slave;
        }

        /// <summary>
        /// Returns the array itself, so writes through it change this object.
        /// </summary>
        public int[] value {
            get { return _Values; }
        }

        /// <summary>
        /// Each entry is its count divided by the largest count, computed as value × (100/max) /
        /// 100. Counts {2,4,0,1,3} give max 4, scale 25 and {0.5, 1, 0, 0.25, 0.75}.
        /// </summary>
        public float[] _ValuesPercent {
            get {
                // Starting max at 1 makes all-zero counts yield all zeros instead of dividing by
                // zero.
                int max = 1;
                for (int i = 0; i < _Values.Length; i++)
                    if (_Values [i] > max)
                        max = _Values [i];
                float scale = 100f / max;
                float[] out_value = new float[5];
                for (int i = 0; i < out_value.Length; i++)
                    out_value [i] = _Values [i] * scale / 100f;
                return out_value;
            }
        }
    }

    public class Rank {
        public int _Seat;
        public List<string> _Rank;
    }

    public class ResumeData {
        public int _RoundNo;
        public int _RequireSeat = -1;
        public List<int> _Status;
        public List<int> _Hand;
        public List<List<int>> _Table;
        public List<User.Rank> _Rank;
        public List<ControlPlay.SeatCard> _SeatCard;
        public List<int> _PassSeat;
    }

    public class InventoryData {
        public ItemData item;
        public int quantity;
    }

    public class BuyLimitData {
        public int item_id;
        public int quantity;
    }

    public enum UserEquipmentSlot {
        EQUIPMENT_SLOT_TOP,
        EQUIPMENT_SLOT_DOWN,
        EQUIPMENT_SLOT_LEFT,
        EQUIPMENT_SLOT_RIGHT,
        EQUIPMENT_SLOT_CENTER,
        EQUIPMENT_SLOT_FRAME,
        EQUIPMENT_SLOT_THEME,
        /// <summary>
        /// Has the value 7, one past the last real slot.
        /// </summary>
        EQUIPMENT_SLOT_MAX
    }

    public enum UserBuffType {
        /// <summary>
        /// Explicit values start at 1, so 0 is not a member of this enum.
        /// </summary>
        BUFF_TYPE_ALWAYS			= 1,
        BUFF_TYPE_DURATION_SEC		= 2,
        BUFF_TYPE_DURATION_REAL		= 3
    }

    /// <summary>
    /// Always starts the user online and not ready. It overwrites ud.displayname with the first,
    /// middle and last names joined by single spaces, so an empty middle name leaves two spaces.
    /// The same UserData object is kept, and the profile is built from the composed name.
    /// </summary>
    public User ( UserData ud ) {
        _Online = true;
        _Ready = false;
        ud.displayname = ud.first_name + " " + ud.middle_name + " " + ud.last_name;
        _UserData = ud;
        _UserProfile = new UserProfile (ud.user_id, ud.username, ud.displayname, ud.first_name, ud.middle_name, ud.last_name);
    }

    public List<FacebookFriend> FacebookFriends {
        get { return _FacebookFriend; }
        set { _FacebookFriend = value; }
    }

    public int FacebookFriendPlayedsMax {
        get { return _FacebookFriendPlayedMax; }
        set { _FacebookFriendPlayedMax = value; }
    }

    public int FacebookFriendUnPlayedsMax {
        get { return _FacebookFriendUnPlayedMax; }
        set { _FacebookFriendUnPlayedMax = value; }
    }

    /// <summary>
    /// For each given ID, scans the friend list from the end and flags the first match found there,
    /// which is the last entry with that ID. IDs not in the list are skipped, and _FacebookFriend
    /// must already be set. Example: the list [a, b, a] with ["a"] changes only index 2.
    /// </summary>
    public void UpdateFacebookFriend ( string[] username, FacebookFriend.FilterMode flag ) {
        foreach (string k in username) {
            int i = _FacebookFriend.Count;
            while (--i >= 0) {
                if (_FacebookFriend [i]._ID.Equals (k)) {
                    _FacebookFriend [i]._Flag = flag;
                    break;
                }
            }
        }
    }

    public List<UserRanking> FriendsRanking {
        get { return _FriendRanking; }
        set { _FriendRanking = value; }
    }

    public List<UserRanking> ServerRank {
        get { return _ServerRanking; }
        set { _ServerRanking = value; }
    }

    public List<UserRanking> ServerTopRank {
        get { return _ServerTopRanking; }
        set { _ServerTopRanking = value; }
    }

    public int FriendRank {
        get { return _FriendRank; }
        set { _FriendRank = value; }
    }

    public int[] BeginnerPoint {
        get { return _BeginnerPoint; }
        set { _BeginnerPoint = value; }
    }

    public List<DailyEvent> DailyEvents {
        get { return _DailyEvent; }
        set { _DailyEvent = value; }
    }

    public UserData Data {
		get { return _UserData; }
	}

    public UserConfig Config {
        get { return _UserConfig; }
    }

    public UserStat Stat {
        get { return _UserStat; }
    }

    public UserProfile Profile {
        get { return _UserProfile; }
    }

    /// <summary>
    /// Null until an avatar has been loaded or found in the cache.
    /// </summary>
    public Texture ProfileImage {
        get { return _UserProfile.image; }
    }
    
    public List<BuffData> UserBuff {
		get{ return _UserBuff; }
        set{
			_UserBuff = value;
		}
	}
	
    /// <summary>
    /// _UserBuff stays null until UserBuff is assigned, so this method and the other buff helpers
    /// need it set first.
    /// </summary>
    public void AddBuff ( BuffData buff ) {
        _UserBuff.Add (buff);
    }

    /// <summary>
    /// Removes only the first buff with this ID; any duplicates stay.
    /// </summary>
    public void RemoveBuff ( int buff_id ) {
        for (int i = 0; i < _UserBuff.Count; i++) {
            if (_UserBuff [i].buff_id == buff_id) {
                _UserBuff.RemoveAt (i);
                break;
            }
        }
    }
    
    /// <summary>
    /// Changes only the first matching buff, and an unknown ID is ignored.
    /// </summary>
    public void UpdateBuff ( int buff_id, float remain ) {
		for (int i=0; i<_UserBuff.Count; i++) {
			if (_UserBuff[i].buff_id == buff_id) {
				_UserBuff[i].remain = remain;
				break;	
			}
		}
	}
	
    /// <summary>
    /// Returns the first match, or null when there is none.
    /// </summary>
    public BuffData GetBuffByID ( int buff_id ) {
        for (int i=0; i<_UserBuff.Count; i++) {
            if(_UserBuff[i].buff_id == buff_id) {
                return _UserBuff[i];
            }
        }
        return null;
    }

    public List<InventoryData> Inventory {
        get { return _UserInventory; }
    }

    /// <summary>
    /// Returns null both when no inventory has been set and when no entry matches.
    /// </summary>
    public InventoryData GetItemInventoryByID ( int item_id ) {
        if (_UserInventory == null)
            return null;
        
        for (int i = 0; i < _UserInventory.Count; i++) {
            if (_UserInventory [i].item.item_id == item_id) {
                return _UserInventory [i];
            }
        }
        return null;
    }

    public List<ItemData> Equipment {
        get { return _UserEquipment; }
    }

    public List<ItemData> FakeEquipment {
        get { return _UserFakeEquipment; }
    }

    public List<StickerData> Sticker {
        get { return _UserSticker; }
    }

    public List<BuyLimitData> BuyLimit {
        get { return _UserBuyLimit; }
        set { _UserBuyLimit = value; }
    }

    public Dictionary<int,bool> BuyFirstx2 {
        get { return _UserBuyFirstx2; }
        set { _UserBuyFirstx2 = value; }
    }

    public Dictionary<int,bool> BuyAlready {
        get { return _UserBuyAlready; }
        set { _UserBuyAlready = value; }
    }

    public bool Online {
        get { return _Online; }
        set { _Online = value; }
    }

    public bool Ready {
        get { return _Ready; }
        set { _Ready = value; }
    }

    public int Reason {
        get { return _Reason; }
        set { _Reason = value; }
    }

    /// <summary>
    /// True only when vip_level and vip_exp are both zero.
    /// </summary>
    public bool IsNeverRefill ( ) {
        return _UserData.vip_level == 0 && _UserData.vip_exp == 0;
    }
    
    public void DoUserStat ( UserStat stat ) {
        _UserStat = stat;
    }

    public void SetUserConfig ( UserConfig config ) {
        _UserConfig = config;
    }

    /// <summary>
    /// For items whose ItemsDB entry is marked auto, turns autouse on if PlayerPrefs holds
    /// ItemAutouse followed by the item ID (item 42 → "ItemAutouse42"). It never turns autouse off,
    /// edits the passed items in place and then keeps the list itself.
    /// </summary>
    public void SetUserInventory ( List<InventoryData> inventory ) {
        for (int i=0; i<inventory.Count; i++) {
            InventoryData inv = inventory [i];
            ItemEntry item_entry = ItemsDB.GetItem (inv.item.item_id);
            if (item_entry != null) {
                if (item_entry.auto) {
                    string key = "ItemAutouse" + inv.item.item_id;
                    if (PlayerPrefs.HasKey (key))
                        inv.item.autouse = true;
                }
            }
        }
        _UserInventory = inventory;
    }

    /// <summary>
    /// Replaces both lists. FakeEquipment gets one new blank ItemData per equipment entry, so the
    /// two counts match.
    /// </summary>
    public void SetUserEquipment ( List<ItemData> equipment ) {
        _UserEquipment = equipment;
        _UserFakeEquipment = new List<ItemData> ();
        for (int i = 0; i < _UserEquipment.Count; i++) {
            _UserFakeEquipment.Add (new ItemData ());
        }
    }

    public void SetUserSticker ( List<StickerData> sticker ) {
        _UserSticker = sticker;
    }

    /// <summary>
    /// Bots (bot &gt; 0) never load an avatar. wait is false here, so the download coroutine starts
    /// directly on mb instead of being queued.
    /// </summary>
    public void RetrieveFacebookImage ( MonoBehaviour mb, System.Action<Texture> callback = null ) {
        if (_UserData.bot > 0) {
            return;
        }

        _UserProfile.ProcessRetrieveFacebookImage (mb, _UserData.username, false, callback);
    }

    /// <summary>
    /// Applies the same bot rule. The avatar comes from url and is cached under the URL's last
    /// eight characters.
    /// </summary>
    public void RetrieveFacebookImageForOther ( MonoBehaviour mb, string url, System.Action<Texture> callback ) {
        if (_UserData.bot > 0) {
            return;
        }

        _UserProfile.ProcessRetrieveFacebookImageForOther (mb, url, false, callback);
    }

    public Hashtable userPerm {
        get { return _UserPerm; }
        set { _UserPerm = value; }
    }
}
