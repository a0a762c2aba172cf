using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using WebSocketSharp.Server;
using Xunit;

// The network core's rules, driven through Remote over a real WebSocket to a small peer on loopback.
public class NetworkTests : IDisposable
{
	// Sends its frames as soon as the client is open, then closes the link if asked.
	class Peer : WebSocketBehavior
	{
		internal byte[][] Frames;
		internal bool Close;

		protected override void OnOpen()
		{
			foreach (byte[] frame in Frames)
				Send(frame);
			// The close a little later: under load websocket-sharp may report a close on the heels of the
			// frames before it has handed them to the client's listener (seen once in a full run).
			if (Close)
				System.Threading.Tasks.Task.Delay(200).ContinueWith(t => Sessions.CloseSession(ID));
		}
	}

	WebSocketServer _Peer;
	int _ClientDrops;

	public NetworkTests()
	{
		World.Fresh();
		// The message box places its buttons under the main camera.
		new UnityEngine.GameObject("camera", typeof(UnityEngine.Camera)).tag = "MainCamera";
	}

	public void Dispose()
	{
		GameNetwork.GetInstance().ClearRemote();
		_Peer?.Stop();
	}

	// u16 payload length (or the given one), u16 id, payload.
	static byte[] Frame(int id, Action<PacketWriter> write, int length = -1)
	{
		var w = new PacketWriter();
		write(w);
		byte[] payload = w.ToArray();
		if (length < 0)
			length = payload.Length;
		byte[] frame = new byte[4 + payload.Length];
		frame[0] = (byte)length;
		frame[1] = (byte)(length >> 8);
		frame[2] = (byte)id;
		frame[3] = (byte)(id >> 8);
		Buffer.BlockCopy(payload, 0, frame, 4, payload.Length);
		return frame;
	}

	// A new peer on a free port; its url.
	string StartPeer(bool peerCloses, params byte[][] frames)
	{
		_Peer?.Stop();
		var probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		_Peer = new WebSocketServer(IPAddress.Loopback, port);
		_Peer.AddWebSocketService<Peer>("/", p => { p.Frames = frames; p.Close = peerCloses; });
		_Peer.Start();
		return "ws://127.0.0.1:" + port + "/";
	}

	// A new peer, a Remote connected to it and attached to GameNetwork as LoginController does (no
	// server callback), counting the client callback.
	Remote Connect(bool peerCloses, params byte[][] frames)
	{
		string url = StartPeer(peerCloses, frames);
		int port = new Uri(url).Port;
		var remote = new Remote();
		IEnumerator connecting = remote.Connect(url, port);
		Until(() => !connecting.MoveNext());
		Assert.True(remote.Connected());
		// A second Connect while the link is up is refused.
		Assert.Null(remote.Connect(url, port));
		GameNetwork.GetInstance().SetRemote(remote, null, () => _ClientDrops++);
		return remote;
	}

	static void Until(Func<bool> done)
	{
		var clock = Stopwatch.StartNew();
		while (!done())
		{
			Assert.True(clock.Elapsed.TotalSeconds < 5, "timed out");
			Thread.Sleep(5);
		}
	}

	// Main's per-frame network step until done, then a few more frames, in which a repeated report would show.
	static void Frames(Func<bool> done)
	{
		Until(() => { GameNetwork.GetInstance().ProcessNetworkEvents(false); return done(); });
		for (int i = 0; i < 5; i++)
		{
			Thread.Sleep(10);
			GameNetwork.GetInstance().ProcessNetworkEvents(false);
		}
	}

	[Fact]
	public void AFrameWhoseLengthFieldDoesNotMatchFailsTheLinkAsOneClientDrop()
	{
		Remote remote = Connect(false,
			Frame(250, w => { }),	// SC_PING_TIME
			Frame(0, w => w.WriteString("cut"), 9));	// SC_DIALOG, 5 bytes said to be 9
		Frames(() => remote.Disconnected());

		Assert.True(remote.ConnectFailed());
		Assert.False(remote.Connected());
		Assert.Equal(1, remote.GetPacket().Received);
		Assert.False(Game.Instance.GetUIMessageBox().GetVisible());
		Assert.Equal(1, _ClientDrops);
		Assert.Same(remote, GameNetwork.GetInstance().GetRemote());
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void AClientDropOrALostLinkCallsTheClientCallbackOnceAndKeepsTheRemote(bool peerCloses)
	{
		Remote remote = Connect(peerCloses);
		if (!peerCloses)
			remote.Disconnect();
		Frames(() => remote.Disconnected());
		// Once down, Disconnect does nothing.
		remote.Disconnect();
		Frames(() => true);

		Assert.Equal(1, _ClientDrops);
		Assert.Same(remote, GameNetwork.GetInstance().GetRemote());
	}

	[Fact]
	public void ADialogErrorMakesTheDropAServerDropThatClearsTheRemoteInsteadOfReconnecting()
	{
		Remote remote = Connect(true, Frame(7, w => w.WriteString("ปิดปรับปรุง")));	// SC_DIALOG_ERROR, then the peer closes
		Frames(() => GameNetwork.GetInstance().GetRemote() == null);

		Assert.True(remote.Disconnected());
		Assert.Equal(0, _ClientDrops);
		Assert.True(Game.Instance.GetUIMessageBox().GetVisible());
		Assert.False(GameNetwork.GetInstance().ServerDisconnect);

		// The flag was reset: the next plain drop is the client's again.
		Connect(true);
		Frames(() => _ClientDrops > 0);
		Assert.Equal(1, _ClientDrops);
	}

	[Fact]
	public void AServerDropCallsTheServerCallbackOnce()
	{
		Remote remote = Connect(true, Frame(7, w => w.WriteString("ปิดปรับปรุง")));	// SC_DIALOG_ERROR, then the peer closes
		int serverDrops = 0;
		GameNetwork.GetInstance().SetRemote(remote, () => serverDrops++, () => _ClientDrops++);
		Frames(() => GameNetwork.GetInstance().GetRemote() == null);

		Assert.Equal(1, serverDrops);
		Assert.Equal(0, _ClientDrops);
	}

	// Counts what a WebSocketConnection reports; closes nothing itself.
	class Listener : IConnectionListener
	{
		internal int Lost, Failed;
		public void ConnectionMade(Connection connection) { }
		public void ConnectionLost(Connection connection) { Lost++; }
		public void ConnectionFailed(Connection connection) { Failed++; }
		public void PacketReceived(Connection connection, int packet_id, byte[] content) { }
	}

	static void Open(WebSocketConnection connection, string url)
	{
		IEnumerator connecting = connection.Connect(url, new Uri(url).Port);
		Until(() => !connecting.MoveNext());
	}

	[Fact]
	public void ALinkClosedByThePeerIsReportedLostOnce()
	{
		var listener = new Listener();
		var connection = new WebSocketConnection();
		connection.SetPacketListener(listener);
		Open(connection, StartPeer(true));
		Assert.True(connection.Connected());
		Until(() => { connection.ProcessEvents(); return listener.Lost > 0; });
		for (int i = 0; i < 5; i++)
			connection.ProcessEvents();

		Assert.Equal(1, listener.Lost);
		Assert.True(connection.Failed);
	}

	[Fact]
	public void AConnectionClosedOrFailedConnectsAgainAndClosesItsOldSocket()
	{
		var listener = new Listener();
		var connection = new WebSocketConnection();
		connection.SetPacketListener(listener);
		string url = StartPeer(false, Frame(0, w => w.WriteString("cut"), 9));	// SC_DIALOG, 5 bytes said to be 9
		Open(connection, url);
		connection.Disconnect();

		// The close's error is not the new link's.
		Open(connection, url);
		Assert.True(connection.Connected());
		Until(() => { connection.ProcessEvents(); return listener.Failed > 0; });
		Assert.False(connection.Connected());

		// The failed link's socket is closed when it connects again.
		Open(connection, url);
		Assert.True(connection.Connected());
		Until(() => _Peer.WebSocketServices["/"].Sessions.Count == 1);
	}

	// The optional trailing fields (RecvAnnounce, RecvUserData, RecvGameBonus) catch the throw and read on.
	[Fact]
	public void AReadPastTheEndThrowsAndLeavesThePositionWhereItWas()
	{
		var pr = new PacketReader(new byte[] { 7, 3, 0, (byte)'a' });
		Assert.Equal(7, pr.ReadUInt8());
		Assert.Throws<EndOfStreamException>(() => pr.ReadString());
		Assert.Throws<EndOfStreamException>(() => pr.ReadUInt32());
		Assert.Equal(3, pr.ReadUInt16());
		Assert.Equal('a', pr.ReadUInt8());
		Assert.Throws<EndOfStreamException>(() => pr.ReadUInt8());
		pr.VerifyReadEnd();
	}
}
