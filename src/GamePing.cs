using System;

/// <summary>
/// The ping of one link: every pingSec seconds it sends CS_PING_TIME, and any packet received
/// after that counts as the answer (SC_PING_TIME comes back at once). No answer after pingMax
/// seconds calls do_bad_time once, none after pingTimeout calls do_timeout. Times are real time,
/// so slow or fast frames don't change them.
/// </summary>
class GamePing
{
	Ping _Owner;
	DateTime _Next;
	DateTime _Sent;
	int _Received;
	bool _Waiting;
	bool _Bad;

	public GamePing(Ping owner)
	{
		_Owner = owner;
		_Owner.stableValue = 1f;
		StartNewState();
	}

	/// <summary>
	/// The answer came (or a new link starts): the next ping goes out pingSec seconds from now.
	/// </summary>
	public void StartNewState()
	{
		_Waiting = false;
		_Bad = false;
		_Next = DateTime.UtcNow.AddSeconds(_Owner.pingSec);
	}

	public void DoUpdateState()
	{
		Remote remote = GameNetwork.GetInstance().GetRemote();
		if (remote == null || !remote.Connected())
			return;
		Packet packet = remote.GetPacket();
		DateTime now = DateTime.UtcNow;

		if (!_Waiting)
		{
			if (now >= _Next)
			{
				_Waiting = true;
				_Sent = now;
				_Received = packet.Received;
				packet.SendPingTime();
			}
			return;
		}

		double wait = (now - _Sent).TotalSeconds;
		if (packet.Received != _Received)
		{
			_Owner.stableValue = Math.Max(0f, 1f - (float)wait / _Owner.pingMax);
			StartNewState();
		}
		else if (wait >= _Owner.pingTimeout)
		{
			_Owner.stableValue = 0f;
			StartNewState();
			if (_Owner.do_timeout != null)
				_Owner.do_timeout();
		}
		else if (wait >= _Owner.pingMax && !_Bad)
		{
			_Bad = true;
			if (_Owner.do_bad_time != null)
				_Owner.do_bad_time();
		}
	}
}
