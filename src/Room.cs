/*
 * Holds the client-side state of one game room. This covers its settings, a fixed array of
 * MAX_PLAYER seats holding User objects, the owner's cached seat, two bet counters and a
 * countdown. Seats are filled and emptied through DoSeatSit and DoSeatStand, which both go through
 * SetSeatUser so the cached owner seat follows the seat array. Setting OwnerUserID rescans the
 * seats for the same reason. Lookups scan the seats in order and return -1 or null when nothing
 * matches. Seating a user also asks it to fetch a profile image through the UIPlay component on
 * the main camera.
 */
using UnityEngine;

using System.Collections.Generic;

public class Room
{
    public const int MIN_PLAYER = 4;    // 可以開始的最小玩家數(除了控制遊戲開始外, 並沒有作用, 可以 3-4)
    public const int MAX_PLAYER = 4;    // 可以進入的最大玩家數(玩牌時, 會與此設定相關, 移放於此)
    /// <summary>
    /// Plain data record. Update copies every field from another UserInfo except _User, so the User
    /// this record is linked to is kept.
    /// </summary>
    public class UserInfo
    {
        public int _UserID = 0;
        public string _Username;
        public string _DisplayName;
        public int _Level = 0;
        public int _VIPLevel = 0;
        public int _Honor = 0;
        public int _PlayAll = 0;
        public User.UserStatValue _UserStat;

        public User _User;

        public void Update(UserInfo info)
        {
            _UserID = info._UserID;
            _Username = info._Username;
            _DisplayName = info._DisplayName;
            _Level = info._Level;
            _VIPLevel = info._VIPLevel;
            _Honor = info._Honor;
            _PlayAll = info._PlayAll;
            _UserStat = info._UserStat;
        }
    }
    public class Result
    {
        public int _Seat = 0;
        public int _Chip = 0;
        public int _ChipEx = 0;
        public int _ChipProtect = 0;
        public List<int> _Weight;
        public string _UserName;
        public List<string> _Rank;

        public User _User;
    }
    private int _RoomID;            // 房間ID
    private int _OwnerUserID;       // 持有者 UserID
    /// <summary>
    /// -1 whenever the owner is not in any seat; GetUserOwner then returns null.
    /// </summary>
    private int _OwnerSeat;         // 持有者座位
    private int _GameType;          // 遊戲形態
    private int _GameCost;          // 遊戲籌碼門檻
    private int _GameTime;          // 遊戲時間
    private int _GameMaxTime;       // 遊戲最大時間
    private int _MySeat;            // 我的座位
    private int _RoomSlot;          // 房間號碼牌
    private string _RoomName;       // 房間名稱
    /// <summary>
    /// Indexed by seat number 0 to MAX_PLAYER-1; a null entry is an empty seat.
    /// </summary>
    private User[] _UserSeat;       // 座位上的玩家
    private int _Card3DownCount;    // 三張牌時計算剩餘可下注次數
    private int _Card4DownCount;    // 四張牌時計算剩餘可下注次數
    private float _ContinueTime;    // 剩餘時間(含 ContinueCurTime)
    private float _ContinueCurTime; // 剩餘時間從開始進入...

    public Room(int room_id, int room_slot, string room_name, int owner_id, int game_type, int game_cost, int game_time, int game_max_time, int my_seat)
    {
        _RoomID = room_id;
        _RoomSlot = room_slot;
        _RoomName = room_name;
        _OwnerUserID = owner_id;
        _GameType = game_type;
        _GameCost = game_cost;
        _GameTime = game_time;
        _GameMaxTime = game_max_time;
        _MySeat = my_seat;
        // The array must exist before ClearSeatUser, which writes null into every slot and resets
        // the owner seat to -1.
        _UserSeat = new User[MAX_PLAYER];

        ClearSeatUser();
    }

    public int card3_downcount
    {
        get
        {
            return _Card3DownCount;
        }
        set
        {
            _Card3DownCount = value;
        }
    }

    public int card4_downcount
    {
        get
        {
            return _Card4DownCount;
        }
        set
        {
            _Card4DownCount = value;
        }
    }

    /// <summary>
    /// Setting stores the duration together with the current real time; reading returns what is
    /// left, clamped to 0. Example: set to 30 at realtime 100, read at 112 gives 18, read at 135
    /// gives 0.
    /// </summary>
    public float continue_time
    {
        get
        {
            float time = Time.realtimeSinceStartup - _ContinueCurTime;
            if (time > _ContinueTime)
                return 0F;

            return _ContinueTime - time;
        }
        set
        {
            _ContinueCurTime = Time.realtimeSinceStartup;
            _ContinueTime = value;
        }
    }

    public int GetRoomID()
    {
        return _RoomID;
    }

    public int GetGameType()
    {
        return _GameType;
    }

    public int GetGameCost()
    {
        return _GameCost;
    }

    public int GetGameTime()
    {
        return _GameTime;
    }

    public int GetGameMaxTime()
    {
        return _GameMaxTime;
    }

    public int GetRoomSlot()
    {
        return _RoomSlot;
    }

    public string GetRoomName()
    {
        return _RoomName;
    }

    public int MySeat
    {
        get
        {
            return _MySeat;
        }
        set
        {
            _MySeat = value;
        }
    }

    public int OwnerUserID
    {
        get
        {
            return _OwnerUserID;
        }
        set
        {
            // Rescans the seats because the new owner may already be seated; if they are not,
            // _OwnerSeat stays -1 until SetSeatUser seats them.
            _OwnerUserID = value;

            _OwnerSeat = -1;
            for (int index = 0; index < MAX_PLAYER; ++index)
            {
                User user = _UserSeat[index];

                if (user != null && user.Data.user_id == _OwnerUserID)
                {
                    _OwnerSeat = index;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Returns the first seat whose user has this id, or -1 when no seated user matches.
    /// </summary>
    public int GetSeatByUserID(int user_id)
    {
        for (int index = 0; index < MAX_PLAYER; ++index)
        {
            User user = _UserSeat[index];
            if (user != null && user.Data.user_id == user_id)
                return index;
        }

        return -1;
    }

    public User GetUserByUserID(int user_id)
    {
        for (int index = 0; index < MAX_PLAYER; ++index)
        {
            User user = _UserSeat[index];
            if (user != null && user.Data.user_id == user_id)
                return user;
        }

        return null;
    }

    public User GetUserByUserName(string username)
    {
        for (int index = 0; index < MAX_PLAYER; ++index)
        {
            User user = _UserSeat[index];
            if (user != null && user.Data.username == username)
                return user;
        }

        return null;
    }

    /// <summary>
    /// Counts non-empty seats, the same count CountSitPlayerInRoom makes for GetReadyGo.
    /// </summary>
    public int GetPlayerCount()
    {
        int count = 0;
        for (int index = 0; index < MAX_PLAYER; ++index)
        {
            if (_UserSeat[index] != null)
                count++;
        }

        return count;
    }

    private int CountSitPlayerInRoom()
    {
        int count = 0;
        for (int index = 0; index < MAX_PLAYER; ++index)
        {
            User user = _UserSeat[index];
            if (user != null)
                count++;
        }

        return count;
    }

    public bool GetReadyGo()
    {
        int ready = 0;
        for (int index = 0; index < MAX_PLAYER; ++index)
        {
            User user = _UserSeat[index];
            if (user != null && user.Ready)
                ready++;
        }

        // Every seated player must be ready and there must be at least MIN_PLAYER of them. With
        // MIN_PLAYER and MAX_PLAYER both 4, three seated and ready players give false; four seated
        // with three ready also give false.
        if (ready == CountSitPlayerInRoom() && ready >= MIN_PLAYER)
            return true;

        return false;
    }

    public void ClearSeatUser()
    {
        for (int seat = 0; seat < MAX_PLAYER; ++seat)
        {
            _UserSeat[seat] = null;
        }
        _OwnerSeat = -1;
    }

    public void DoSeatSit(int seat, User user)
    {
        SetSeatUser(seat, user);
    }

    public void DoSeatStand(int seat)
    {
        SetSeatUser(seat, null);
    }

    /// <summary>
    /// Out-of-range seats trip the debug assert and are then ignored. Seating the owner records
    /// their seat, and emptying the owner's seat resets it to -1.
    /// </summary>
    private void SetSeatUser(int seat, User user)
    {
        DebugEx.Assert(seat >= 0 && seat < MAX_PLAYER, "seat >= 0 && seat < _UserMax");

        if (seat < 0 || seat >= MAX_PLAYER)
            return;

        _UserSeat[seat] = user;

        if (user != null)
        {
            if (user.Data.user_id == _OwnerUserID)
                _OwnerSeat = seat;

            // Only real users reach here, so standing up never triggers an image fetch.
            RetrieveFacebookData(user);
        }
        else
            if (_OwnerSeat == seat)
            _OwnerSeat = -1;
    }

    public void DoSeatReady(int seat, bool ready)
    {
        DebugEx.Assert(seat >= 0 && seat < MAX_PLAYER, "seat >= 0 && seat < _UserMax");

        if (seat < 0 || seat >= MAX_PLAYER)
            return;

        User user = _UserSeat[seat];
        if (user != null)
            user.Ready = ready;
    }

    /// <summary>
    /// Updates the seated user's online flag and, when UIPlay is on the main camera, redraws that
    /// user's picture by username. An empty or out-of-range seat does nothing.
    /// </summary>
    public void DoRoomStatus(int seat, bool online)
    {
        DebugEx.Assert(seat >= 0 && seat < MAX_PLAYER, "seat >= 0 && seat < _UserMax");

        if (seat < 0 || seat >= MAX_PLAYER)
            return;

        User user = _UserSeat[seat];

        if (user != null)
        {
            user.Online = online;

            UIPlay ui = Camera.main.GetComponent<UIPlay>();
            if (ui != null)               
                ui.UpdateRemoteImage(user.Data.username, user.ProfileImage);
        }
    }

    public User GetSeatUser(int seat)
    {
        DebugEx.Assert(seat >= 0 && seat < MAX_PLAYER, "seat >= 0 && seat < Room.MAX_PLAYER");

        if (seat < 0 || seat >= MAX_PLAYER)
            return null;

        return _UserSeat[seat];
    }

    public User GetUserOwner()
    {
        if (_OwnerSeat >= 0 && _OwnerSeat < MAX_PLAYER)
            return _UserSeat[_OwnerSeat];

        return null;
    }

    /// <summary>
    /// Walks every seat; empty ones are skipped inside RetrieveFacebookData.
    /// </summary>
    public void RetrieveFacebookDataAll()
    {
        for (int index = 0; index < MAX_PLAYER; ++index)
        {
            RetrieveFacebookData(_UserSeat[index]);
        }
    }

    private void RetrieveFacebookData(User user)
    {
        if (user == null)
            return;

        // The local player is skipped when logged in as a guest.
        if (Game.Instance.IsYou(user.Data.username))
        {
            if (LoginController.IsGuestLogin())
                return;
        }

        UIPlay ui = Camera.main.GetComponent<UIPlay>();
        if (ui != null)
        {
            // Fetches only when no image is held yet, so calling this again for the same user does
            // not fetch twice.
            if (user.ProfileImage == null)
            {
                user.RetrieveFacebookImage(ui, null);
            }
        }
    }
}
