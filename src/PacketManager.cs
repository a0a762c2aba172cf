using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Owns the link to the game server (a new WebSocketConnection for each Connect), sends the
/// packets that Packet writes, and hands each received packet to its handler in _Mapper. Every
/// event reaches Packet on the main thread: the open is reported when the connect coroutine ends,
/// and the rest arrive through ProcessEvents and Disconnect.
/// </summary>
abstract class PacketManager : IConnectionListener
{
	protected delegate void Handler(int packet_id, PacketReader pr);

	// Index: SC_ packet id.
	protected Dictionary<int, Handler> _Mapper = new Dictionary<int, Handler>();

	Connection _Connection;
	PacketWriter _Writer;
	int _WriterId;
	bool _Opened;
	bool _Failed;

	/// <summary>
	/// Packets received so far; GamePing takes any new one as the answer to its ping.
	/// </summary>
	public int Received { get; private set; }

	public bool Connected
	{
		get { return _Connection != null && _Connection.Connected(); }
	}

	public bool Failed
	{
		get { return _Failed || (_Connection != null && _Connection.Failed); }
	}

	protected virtual void OnConnected() { }

	protected virtual void OnDisconnected() { }

	public IEnumerator Connect(string host, int port)
	{
		_Connection = new WebSocketConnection();
		_Connection.SetPacketListener(this);
		_Opened = false;
		_Failed = false;

		IEnumerator connecting = _Connection.Connect(host, port);
		while (connecting.MoveNext())
			yield return connecting.Current;

		if (_Connection.Connected())
		{
			_Opened = true;
			OnConnected();
		}
		else
		{
			_Failed = true;
		}
	}

	public void Disconnect()
	{
		if (_Connection != null)
			_Connection.Disconnect();
	}

	public void ProcessEvents()
	{
		if (_Connection != null)
			_Connection.ProcessEvents();
	}

	protected PacketWriter BeginSend(int packet_id)
	{
		_WriterId = packet_id;
		_Writer = new PacketWriter();
		return _Writer;
	}

	protected void EndSend()
	{
		if (Connected)
			_Connection.SendPacket(_WriterId, _Writer.ToArray());
		_Writer = null;
	}

	// Raised on the socket's thread; Connect reports the open once its coroutine ends.
	public void ConnectionMade(Connection connection) { }

	/// <summary>
	/// Reported once per open link, however often the connection repeats it.
	/// </summary>
	public void ConnectionLost(Connection connection)
	{
		if (!_Opened)
			return;
		_Opened = false;
		OnDisconnected();
	}

	/// <summary>
	/// A frame whose length does not match: the link is closed and reported lost.
	/// </summary>
	public void ConnectionFailed(Connection connection)
	{
		_Failed = true;
		connection.Disconnect();
	}

	public void PacketReceived(Connection connection, int packet_id, byte[] content)
	{
		Received++;
		Handler handler;
		if (!_Mapper.TryGetValue(packet_id, out handler))
		{
			DebugEx.Log("No handler for packet " + packet_id);
			return;
		}
		try
		{
			handler(packet_id, new PacketReader(content));
		}
		catch (Exception e)
		{
			DebugEx.Log("Packet " + packet_id + ": " + e);
		}
	}
}
