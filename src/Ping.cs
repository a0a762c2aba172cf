/// <summary>
/// Reports a signal strength for the game connection. SetGamePingConfig stores the interval, limits
/// and callbacks, which are exposed through properties, and each new GamePing is given this Ping.
/// While a GamePing exists, DoUpdate forwards to it and GetSignalStrange returns stableValue. After
/// RemoveGamePing, the strength starts at stableValue and counts down through DoUpdate.
/// </summary>
public class Ping
{
    GamePing _GamePing;
    float _CurTime;
    System.Action _DoBadTime;
    System.Action _DoTimeout;
    float _StableValue;
    float _MaxTimeout = 10;
    int _PingSec = 5;
    int _PingMax = 10;
    int _PingTimeout = 15;

    public Ping() { }

    public int pingSec { get { return _PingSec; } }
    public int pingMax { get { return _PingMax; } }
    public int pingTimeout { get { return _PingTimeout; } }
    public float stableValue
    {
        get { return _StableValue; }
        set { _StableValue = value; }
    }

    public System.Action do_bad_time
    {
        get { return _DoBadTime; }
        set { _DoBadTime = value; }
    }

    public System.Action do_timeout
    {
        get { return _DoTimeout; }
        set { _DoTimeout = value; }
    }

    public void SetGamePingConfig(int sec, int max, int timeout, System.Action do_bad_time, System.Action do_time_out)
    {
        _PingSec = sec;
        _PingMax = max;
        _PingTimeout = timeout;
        _DoBadTime = do_bad_time;
        _DoTimeout = do_time_out;
    }

    public void NewGamePing()
    {
        _GamePing = new GamePing(this);
    }

    public void StartNewState()
    {
        if (_GamePing != null) _GamePing.StartNewState();
    }

    public void DoUpdate()
    {
        if (_GamePing != null)
        {
            _GamePing.DoUpdateState();
        }
        else
        {
            _CurTime -= UnityEngine.Time.deltaTime;
            if (_CurTime < 0)
            {
                // The clamp keeps the reported strength from dropping below zero.
                _CurTime = 0;
            }
        }
    }

    public void RemoveGamePing()
    {
        _GamePing = null;
        // With a stableValue of 0.8, _CurTime starts at 8 seconds. The strength then falls from
        // 0.8 to 0 at 0.1 per second.
        _CurTime = _StableValue * _MaxTimeout;
    }

    public float GetSignalStrange()
    {
        if (_GamePing != null)
        {
            return _StableValue;
        }
        return _CurTime / _MaxTimeout;
    }
}
