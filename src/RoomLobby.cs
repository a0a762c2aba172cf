/*
 * Summary of one room as listed in the lobby: id, name, owner name, password length, game
 * settings, player count and status, all given to the constructor. Only the player count and
 * status can change afterwards, through the two setters. IsLock treats any positive password
 * length as a locked room. GetRoomStatus casts the stored integer straight to RoomStatus.
 */
using UnityEngine;


public class RoomLobby
{
    public enum RoomStatus
    {
        NONE = 0,
        PLAYED,
        CONTINUE
    }

    private int _ID;    // 房間ID
    private string _Name;   // 房間名
    private string _Owner;  // 房主名, 保持字串型態, 因為有可能是 Facebook 的名字
    private int _PWDLength; // 密碼長度   (0代表為空)
    private int _Type;  // 遊戲型態(Route)
    private int _Cost;  // 遊戲花費(Route)
    private int _Time;  // 遊戲時間(Route)
    private int _Player;    // 有多少玩家在內
    private int _Status;  // 這個房間的狀態

    public RoomLobby(int id, string name, string owner, int pwd_length, int game_type, int game_cost, int game_time, int player_count, int status)
    {
        _ID = id;
        _Name = name;
        _Owner = owner;
        _PWDLength = pwd_length;
        _Type = game_type;
        _Cost = game_cost;
        _Time = game_time;
        _Player = player_count;
        _Status = status;
    }

    public bool IsLock()
    {
        return _PWDLength > 0 ? true : false;
    }

    public int GetID()
    {
        return _ID;
    }

    public string GetName()
    {
        return _Name;
    }

    public string GetOwnerName()
    {
        return _Owner;
    }

    public int GetPWDLength()
    {
        return _PWDLength;
    }

    public int GetGameType()
    {
        return _Type;
    }

    public int GetGameCost()
    {
        return _Cost;
    }

    public int GetGameTime()
    {
        return _Time;
    }

    public int GetPlayerCount()
    {
        return _Player;
    }

    public RoomStatus GetRoomStatus()
    {
        // No range check: a stored value other than 0 to 2 gives an unnamed enum value that
        // matches none of the named cases.
        return (RoomStatus)_Status;
    }
    
    public void SetPlayerCount(int player)
    {
        _Player = player;
    }

    public void SetStatus(int status)
    {
        _Status = status;
    }
}
