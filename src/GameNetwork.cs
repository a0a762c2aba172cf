/*
 * Holds one shared game connection and its ping monitor. GetInstance creates the instance on first
 * use. SetRemote installs a Remote and two disconnect callbacks, notes whether it is already
 * connected, and creates or drops the game ping to match. Each ProcessNetworkEvents call pumps the
 * remote's events. When a remote that was seen connected reports disconnected, it runs the client
 * callback and keeps the remote. If ServerDisconnect is set, it instead clears the remote, resets
 * the flag and runs the server callback. It then updates the ping unless update_ping is false.
 */
using System.Net.Sockets;

/// <summary>
/// 게임 통신 담당
/// 로그인 통신
/// 게임 통신
/// </summary>
class GameNetwork
{
    //네트워크 클라이언트 관련
    protected static GameNetwork _Network = null;

    /// <summary>
    /// Set only when SetRemote sees a connected remote, and cleared after a disconnect is handled,
    /// so the callbacks run once per link.
    /// </summary>
    bool _RemoteStatus;
    Remote _Remote;

    System.Action _DoAfterServerDisconnected;
    System.Action _DoAfterClientDisconnected;
    public enum ConnectStatus
    {
        CONNECT,
        RECONNECT
    }

    public GameNetwork() { }

    public static GameNetwork GetInstance()
    {
        if (_Network == null)
        {
            _Network = new GameNetwork();
        }
        return _Network;
    }

    public void SetRemote(Remote r, System.Action server_disconnected, System.Action client_disconnected)
    {
        _Remote = r;
        _RemoteStatus = false;
        _DoAfterServerDisconnected = server_disconnected;
        _DoAfterClientDisconnected = client_disconnected;
        if (r != null && r.Connected())
        {
            _RemoteStatus = true;
        }
        // 핑 할당
        if (r != null)
        {
            _Ping.NewGamePing();
        }
        else
        {
            _Ping.RemoveGamePing();
        }
    }

    public Remote GetRemote()
    {
        return _Remote;
    }

    public void ClearRemote()
    {
        Remote remote = GetRemote();
        if (remote != null)
        {
            if (remote.Connected())
            {
                remote.Disconnect();
            }
            // Passing null also drops both callbacks and removes the game ping.
            SetRemote(null, null, null);
        }
    }

    /// <summary>
    /// 서버 측이 연결을 끊었는지
    /// </summary>
    bool _ServerDisconnect;
    public bool ServerDisconnect
    {
        get { return _ServerDisconnect; }
        set { _ServerDisconnect = value; }
    }

    /// <summary>
    /// 네트워크 상황을 업데이트한다.
    /// </summary>
    public void ProcessNetworkEvents(bool update_ping = true)
    {
        Remote remote = GetRemote();
        if (remote != null)
        {
            remote.ProcessEvents();

            if (remote.Disconnected() && _RemoteStatus == true)
            {
                if (_ServerDisconnect == false)
                {
                    //클라이언트가 능동적으로 끊었다면 재접속 지원
                    if (_DoAfterClientDisconnected != null)
                        _DoAfterClientDisconnected();
                }
                else
                {
                    //서버가 끊었다면 Clear해준다.
                    // ClearRemote drops the callbacks, so the server one is kept to be called after it.
                    System.Action server_disconnected = _DoAfterServerDisconnected;
                    ClearRemote();
                    // Reset so that a later remote's disconnect counts as client-side unless the
                    // flag is set again.
                    _ServerDisconnect = false;

                    if (server_disconnected != null)
                        server_disconnected();
                }
                _RemoteStatus = false;
            }
        }
        if (update_ping == true) _Ping.DoUpdate();
    }

    Ping _Ping = new Ping();
    public Ping GetPing()
    {
        return _Ping;
    }
}
