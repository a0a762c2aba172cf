using System;
using System.Collections;

/// <summary>
/// Receives a connection's events. PacketManager is the only listener.
/// </summary>
interface IConnectionListener
{
	void ConnectionMade(Connection connection);
	void ConnectionLost(Connection connection);
	void ConnectionFailed(Connection connection);
	void PacketReceived(Connection connection, int packet_id, byte[] content);
}

/// <summary>
/// Base of a link to the game server: its state, the listener and the send buffer that one packet
/// (4-byte header and payload) is assembled in before it goes out.
/// </summary>
abstract class Connection
{
	protected enum State
	{
		DISCONNECTED = 0,
		CONNECTING,
		CONNECTED
	}

	// Written on the socket's thread (open) and read by the connect coroutine.
	protected volatile State _State = State.DISCONNECTED;
	protected bool _Failed;
	protected IConnectionListener _PacketListener;

	// Also the lock object of SendPacket. Room for the largest packet a 16-bit length describes.
	protected byte[] _SendBuff = new byte[4 + 65535];
	protected int _SendSize;
	protected byte[] _SendHeadBuff = new byte[4];

	public bool Failed { get { return _Failed; } }

	public void SetPacketListener(IConnectionListener listener)
	{
		_PacketListener = listener;
	}

	protected void CheckSend(int size)
	{
		if (_SendSize + size > _SendBuff.Length)
			Array.Resize(ref _SendBuff, _SendSize + size);
	}

	protected void AppendSend(byte[] src, int offset, int len)
	{
		Buffer.BlockCopy(src, offset, _SendBuff, _SendSize, len);
		_SendSize += len;
	}

	public abstract IEnumerator Connect(string host, int port);
	public abstract bool Connected();
	protected abstract void Send();
	public abstract void Disconnect();
	public abstract void ProcessEvents();
	public abstract void SendPacket(int packet_id, byte[] content);
	public abstract void SendPacket(int packet_id, byte[] content, int offset, int len);
}
