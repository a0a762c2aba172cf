using System;
using System.Collections;
using System.Collections.Generic;
using WebSocketSharp;

class WebSocketConnection : Connection
{
    WebSocket _Socket;
    string _Error;

    Queue<byte[]> _Messages = new Queue<byte[]>();

    public override IEnumerator Connect(string host, int port)
    {
        var url = new Uri(host);

        // Throws for a scheme other than ws or wss, or when not DISCONNECTED, before any state is
        // reset.
        ConnectChecker(url);

        // A socket left open by a failed link is closed before its error is cleared, so its close
        // does not count against the new one.
        if (_Socket != null)
            _Socket.Close();
        _SendSize = 0;
        _Failed = false;
        _Error = null;

        _State = State.CONNECTING;
        _Socket = new WebSocket(url.ToString());
        // Messages are only queued here, on the socket's thread. ProcessEvents hands them to the listener.
        _Socket.OnMessage += (sender, e) =>
        {
            lock (_Messages)
                _Messages.Enqueue(e.RawData);
        };
        _Socket.OnOpen += (sender, e) =>
        {
            _State = State.CONNECTED;

            if (_PacketListener != null)
            {
                _PacketListener.ConnectionMade(this);
            }
        };
        _Socket.OnError += (sender, e) =>
        {
            _Error = e.Message;
        };
        // websocket-sharp reports a refused connect and a close by the server through OnClose only.
        _Socket.OnClose += (sender, e) =>
        {
            if (_Error == null) _Error = "closed " + e.Code;
        };

        _Socket.ConnectAsync();

        // Yields each frame until OnOpen sets CONNECTED or OnError/OnClose records a message.
        while (_State == State.CONNECTING && _Error == null)
            yield return 0;
    }
    void NativeSend()
    {
        // Copies only the filled part of the buffer, so each WebSocket frame carries exactly one
        // packet.
        var data = new byte[_SendSize];
        Buffer.BlockCopy(_SendBuff, 0, data, 0, _SendSize);
        _Socket.Send(data);
        _SendSize = 0;
    }

    byte[] NativeRecv()
    {
        lock (_Messages)
        {
            if (_Messages.Count == 0)
                return null;
            return _Messages.Dequeue();
        }
    }

    void NativeClose()
    {
        _Socket.Close();
    }

    string NativeGetError()
    {
        return _Error;
    }

    bool NativeIsAlive()
    {
        if (_Socket == null)
            return false;
        return _Socket.IsAlive;
    }

    void ConnectChecker(Uri url)
    {
        var schema = url.Scheme;
        if (!schema.Equals("ws")
             && !schema.Equals("wss"))
        {
            throw new ArgumentException("Unsupported protocol: " + schema);
        }

        if (_State != State.DISCONNECTED)
        {
            throw new InvalidOperationException();
        }
    }

    public override bool Connected()
    {
        return (_State == State.CONNECTED);
    }

    protected override void Send()
    {
        // Send the data
        NativeSend();
    }

    /// <summary>
    /// An explicit close is also reported to the listener as ConnectionLost.
    /// </summary>
    public override void Disconnect()
    {
        //상태관리가 아닌 예외나 명시적으로 끊으면 서버에서 DisconnectedFromGame 이후 클라이언트에서 계속 재접속
        NativeClose();
        _State = State.DISCONNECTED;

        if (_PacketListener != null)
        {
            _PacketListener.ConnectionLost(this);
        }
    }

    override public void ProcessEvents()
    {
        // Get new messages
        var data = NativeRecv();
        // At most one message per call, so a backlog drains one per frame.
        if (data != null)
        {
            PacketBreaker(data);
        }

        // Check for errors
        var error = NativeGetError();
        // Any recorded error marks the link failed and reports it as lost, once.
        if (error != null)
        {
            _Error = null;
            _Failed = true;
            _State = State.DISCONNECTED;

            if (_PacketListener != null)
            {
                _PacketListener.ConnectionLost(this);
            }
        }
    }

    override public void SendPacket(int packet_id, byte[] content)
    {
        SendPacket(packet_id, content, 0, content.Length);
    }

    override public void SendPacket(int packet_id, byte[] content, int offset, int len)
    {
        // The lock keeps the header and payload of one packet together in the shared send buffer.
        lock (_SendBuff)
        {
            CheckSend(4 + len);

            // Little-endian 16-bit length, then id. Length 300 gives 0x2C, 0x01. Values above
            // 65535 keep only their low 16 bits.
            _SendHeadBuff[0] = (byte)(len);
            _SendHeadBuff[1] = (byte)(len >> 8);
            _SendHeadBuff[2] = (byte)(packet_id);
            _SendHeadBuff[3] = (byte)(packet_id >> 8);

            AppendSend(_SendHeadBuff, 0, 4);
            AppendSend(content, offset, len);

            Send();
        }
    }

    void PacketBreaker(byte[] datas)
    {
        // Bytes 0x05, 0x00 mean a 5-byte payload, so the frame must be 9 bytes.
        var payload_size = datas[0] | (datas[1] << 8);

        // A size mismatch fails the connection and drops the frame.
        if (payload_size != (datas.Length - 4))
        {
            _Failed = true;
            _State = State.DISCONNECTED;

            if (_PacketListener != null)
            {
                _PacketListener.ConnectionFailed(this);
            }
            return;
        }

        var packet_id = datas[2] | (datas[3] << 8);

        if (_PacketListener != null)
        {
            // The payload is copied out only when a listener exists.
            var content = new byte[payload_size];
            Buffer.BlockCopy(datas, 4, content, 0, payload_size);

            _PacketListener.PacketReceived(this, packet_id, content);
        }
    }
}
