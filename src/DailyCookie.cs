using UnityEngine;

/// <summary>
/// Holds daily cookie state set elsewhere: the received flag, total days and button text. It also
/// sends "buy" or "get" daily cookie requests through the remote's packet sender. Both sends do
/// nothing when there is no remote.
/// </summary>
public class DailyCookie 
{
	public bool dailyCookieReceived
	{
		set
		{
			_DailyCookieReceived = value;
		}
		get
		{
			return _DailyCookieReceived;
		}
	}

	public int dailyCookieTotalDay
	{
		set
		{
			_TotalDay = value;
		}
		
		get
		{
			return _TotalDay;
		}
	}
	
	public string button_text
	{
		get {
			return _ButtonText;
		}
		set {
			_ButtonText = value;
		}
	}
	
	private bool _DailyCookieReceived;
	private int _TotalDay;
	private string _ButtonText = string.Empty;
	
	public void SendBuy()
	{
		Remote remote = GameNetwork.GetInstance().GetRemote();
		if (remote != null)
		{
			remote.GetPacket().SendDailyCookie("buy");
		}
	}
	
	public void SendGet()
	{
		Remote remote = GameNetwork.GetInstance().GetRemote();
		if (remote != null)
		{
			remote.GetPacket().SendDailyCookie("get");
		}
	}
}
