// Stand-in for the game server: one loopback port with the game's WebSocket protocol at /game and the web files the client fetches over HTTP.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using WebSocketSharp;
using WebSocketSharp.Server;

/// <summary>
/// Core of the stand-in. Each part of the game lives in its own partial file with a method named Register...()
/// that the constructor calls, and that adds its packet handlers with On(). Handlers run one at a
/// time under Lock, which also guards every list and account here.
/// </summary>
public partial class GameServer
{
	public delegate void Handler(Session session, PacketReader pr);

	/// <summary>
	/// One connected client; Account is set by its login.
	/// </summary>
	public partial class Session
	{
		internal Client Socket;
		public Account Account;
	}

	public readonly object Lock = new object();
	public readonly List<Session> Sessions = new List<Session>();
	public event Action<Session> SessionClosed;
	public int Port { get; private set; }
	public string Url { get { return "ws://127.0.0.1:" + Port + "/game"; } }

	readonly Dictionary<int, Handler> _Handlers = new Dictionary<int, Handler>();
	readonly HttpServer _Http;
	readonly string _Root = FindRoot();

	GameServer(int port)
	{
		foreach (MethodInfo m in typeof(GameServer).GetMethods(BindingFlags.Instance | BindingFlags.NonPublic))
			if (m.Name.StartsWith("Register") && m.GetParameters().Length == 0)
				m.Invoke(this, null);
		Port = port;
		_Http = new HttpServer(IPAddress.Loopback, port);
		_Http.OnGet += ServeFile;
		_Http.AddWebSocketService<Client>("/game", c => c.Server = this);
		_Http.Start();
	}

	/// <summary>
	/// Starts on 127.0.0.1:port; port 0 picks a free one (see Port).
	/// </summary>
	public static GameServer Start(int port)
	{
		if (port == 0)
		{
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
		}
		return new GameServer(port);
	}

	public void Stop()
	{
		_Http.Stop();
	}

	public static void Main(string[] args)
	{
		GameServer server = Start(args.Length > 0 ? int.Parse(args[0]) : 0);
		Console.WriteLine("Game server stand-in at " + server.Url);
		Thread.Sleep(Timeout.Infinite);
	}

	/// <summary>
	/// The handler for a CS_ packet id (client to server).
	/// </summary>
	public void On(int packet_id, Handler handler)
	{
		_Handlers[packet_id] = handler;
	}

	/// <summary>
	/// Sends one SC_ packet as one WebSocket message: u16 LE payload length, u16 LE id, payload.
	/// </summary>
	public void Send(Session session, int packet_id, Action<PacketWriter> write = null)
	{
		var writer = new PacketWriter();
		if (write != null)
			write(writer);
		byte[] payload = writer.ToArray();
		byte[] frame = new byte[4 + payload.Length];
		frame[0] = (byte)payload.Length;
		frame[1] = (byte)(payload.Length >> 8);
		frame[2] = (byte)packet_id;
		frame[3] = (byte)(packet_id >> 8);
		Buffer.BlockCopy(payload, 0, frame, 4, payload.Length);
		session.Socket.SendFrame(frame);
	}

	void Receive(Session session, byte[] frame)
	{
		if (frame.Length < 4 || (frame[0] | frame[1] << 8) != frame.Length - 4)
		{
			Console.WriteLine("Server: bad frame of " + frame.Length + " bytes");
			return;
		}
		int id = frame[2] | frame[3] << 8;
		byte[] payload = new byte[frame.Length - 4];
		Buffer.BlockCopy(frame, 4, payload, 0, payload.Length);
		lock (Lock)
		{
			Handler handler;
			if (!_Handlers.TryGetValue(id, out handler))
			{
				Console.WriteLine("Server: no handler for packet " + id);
				return;
			}
			try
			{
				handler(session, new PacketReader(payload));
			}
			catch (Exception e)
			{
				Console.WriteLine("Server: packet " + id + ": " + e);
			}
		}
	}

	internal class Client : WebSocketBehavior
	{
		internal GameServer Server;
		Session _Session;

		protected override void OnOpen()
		{
			_Session = new Session { Socket = this };
			lock (Server.Lock)
				Server.Sessions.Add(_Session);
		}

		protected override void OnMessage(MessageEventArgs e)
		{
			if (e.IsBinary)
				Server.Receive(_Session, e.RawData);
		}

		protected override void OnClose(CloseEventArgs e)
		{
			lock (Server.Lock)
			{
				Server.Sessions.Remove(_Session);
				if (Server.SessionClosed != null)
					Server.SessionClosed(_Session);
			}
		}

		internal void SendFrame(byte[] frame)
		{
			if (State == WebSocketState.Open)
				Send(frame);
		}
	}

	// Web files: /slave/bundle190/<version>/json/<name>.json from bundles/ (json/ itself: the JSON array
	// of their names), any other path from www/; /ads/reward is the ad network's call.
	void ServeFile(object sender, HttpRequestEventArgs e)
	{
		string path = e.Request.Url.AbsolutePath;
		if (path == "/ads/reward")
		{
			AdReward(e);
			return;
		}
		Match bundle = Regex.Match(path, "^/slave/bundle190/[^/]+/json/([^/]*)$");
		string file = bundle.Success
			? Path.Combine(_Root, "bundles", bundle.Groups[1].Value)
			: Path.Combine(_Root, "stubs", "Server", "www", Uri.UnescapeDataString(path.TrimStart('/')));
		bool index = bundle.Success && bundle.Groups[1].Value.Length == 0;
		if (!File.Exists(file) && !index)
		{
			e.Response.StatusCode = 404;
			e.Response.Close();
			return;
		}
		e.Response.ContentType = file.EndsWith(".json") || index ? "application/json" : "application/octet-stream";
		byte[] body = index
			? System.Text.Encoding.UTF8.GetBytes(MiniJSON.Json.Serialize(Array.ConvertAll(Directory.GetFiles(file, "*.json"), Path.GetFileNameWithoutExtension)))
			: File.ReadAllBytes(file);
		e.Response.ContentLength64 = body.Length;
		e.Response.OutputStream.Write(body, 0, body.Length);
		e.Response.Close();
	}

	// The repo's root: GAME_ROOT, else the first folder holding Assembly-CSharp.csproj above the
	// program or the current directory.
	static string FindRoot()
	{
		string root = Environment.GetEnvironmentVariable("GAME_ROOT");
		if (!string.IsNullOrEmpty(root))
			return root;
		foreach (string start in new[] { AppDomain.CurrentDomain.BaseDirectory, Environment.CurrentDirectory })
			for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
				if (File.Exists(Path.Combine(dir.FullName, "Assembly-CSharp.csproj")))
					return dir.FullName;
		return Environment.CurrentDirectory;
	}
}
