// Stand-in for the maker's SDK controllers (billing answers unpaid, redeem refuses, ads show nothing and report watched, tracker prints).
using System;
using System.Collections.Generic;
using Pritaza;
using UnityEngine;

// Billing: a purchase never completes. Only a test's TestSetPaid(true) makes it report paid, the way the vendor
// does: to the game server (GET /vendor/iap), which then grants and tells the client.
public class RemoteIAPController : MonoBehaviour
{
	static RemoteIAPController instance;
	static bool paid;
	string user;
	string serverId;

	protected void Awake()
	{
		instance = this;
	}

	public static RemoteIAPController GetInstance()
	{
		if (instance == null) {
			var go = new GameObject("PRITAZA_SLAVE_IAPRemote");
			DontDestroyOnLoad(go);
			instance = go.AddComponent<RemoteIAPController>();
		}
		return instance;
	}

	public static void TestSetPaid(bool value)
	{
		paid = value;
	}

	public bool IsReady()
	{
		return true;
	}

	public ProductDetails GetProductDetails(string productId)
	{
		return RemoteIap_v3.instance.GetProductDetails(productId);
	}

	public void SetUser(string user)
	{
		this.user = user;
	}

	public void SetServerId(string serverId)
	{
		this.serverId = serverId;
	}

	public void PurchaseAndTracker(string productId)
	{
		if (!paid) {
			Debug.Log("[IAP] " + productId + ": not paid");
			return;
		}
		Vendor.Tell("iap", user, serverId, "product=" + Vendor.Escape(productId));
	}
}

// Redeem server: refuses every code; the refusal goes to the game server (GET /vendor/redeem ... result=refused),
// which answers the client with a dialog, as the vendor's results do.
public class RedeemController : MonoBehaviour
{
	string user;
	string serverId;

	public void SetGameUserAndServerId(string user, string serverId)
	{
		this.user = user;
		this.serverId = serverId;
	}

	public void SubmitRedeemCode(string code)
	{
		Debug.Log("[Redeem] " + code + ": refused");
		Vendor.Tell("redeem", user, serverId, "code=" + Vendor.Escape(code) + "&result=refused");
	}
}

// Rewarded video: shows nothing; each show is reported watched to the game's OnUpdateVideoAds/OnClosedVideoAds.
public class VideoAdsController
{
	const int Max = 5;
	static readonly VideoAdsController instance = new VideoAdsController();
	int watched;

	public static VideoAdsController GetInstance()
	{
		return instance;
	}

	public bool IsReady()
	{
		return true;
	}

	public void SetGameUserAndServerId(string user, string serverId)
	{
	}

	public void RetrieveVideoDisplayCondition()
	{
		PluginRunner.Report("SetShowData", watched, Max);
	}

	public void ShowVideoAds()
	{
		watched++;
		Debug.Log("[VideoAds] watched " + watched);
		PluginRunner.Report("OnUpdateVideoAds", true, "ดูวีดีโอจบแล้ว");
		PluginRunner.Report("OnClosedVideoAds");
	}
}

public class InterstitialController : MonoBehaviour
{
	public void ShowInterstitialAds()
	{
		Debug.Log("[Interstitial] shown (nothing drawn)");
		PluginRunner.Report("OnInterstitialCompleted");
	}
}

public class BannerController : MonoBehaviour
{
	public void DoShow(bool show)
	{
		Debug.Log("[Banner] " + (show ? "show" : "hide"));
	}
}

public static class TrackerController
{
	static readonly Tracker tracker = new Tracker();

	public static Tracker GetTracker()
	{
		return tracker;
	}

	// Fields set with Set stay; those set with SetAndResetAfterSend go with the next event only.
	public class Tracker
	{
		readonly Dictionary<string, string> fields = new Dictionary<string, string>();
		readonly Dictionary<string, string> once = new Dictionary<string, string>();

		public void Set(string key, string value)
		{
			fields[key] = value;
		}

		public void SetAndResetAfterSend(string key, string value)
		{
			once[key] = value;
		}

		public void SendEvent(string category, string action, string label, long value = 0)
		{
			var all = new List<string>();
			foreach (var f in fields) all.Add(f.Key + "=" + f.Value);
			foreach (var f in once) all.Add(f.Key + "=" + f.Value);
			once.Clear();
			Debug.Log(string.Format("[Tracker] {0}/{1}/{2}/{3} {4}", category, action, label, value, string.Join(" ", all.ToArray())));
		}
	}
}

public static class GameSocialController
{
	public static void TryUpdateGuestLoginTexture()
	{
	}
}

// Reports a vendor result to the game server stand-in on this machine (the engine's WWW maps the host).
internal static class Vendor
{
	internal static string Escape(string s)
	{
		return Uri.EscapeDataString(s ?? "");
	}

	internal static void Tell(string kind, string user, string serverId, string query)
	{
		string url = string.Format("http://vendor.example/vendor/{0}?user={1}&server={2}&{3}", kind, Escape(user), Escape(serverId), query);
		PluginRunner.Fetch(url, www => Debug.Log("[Vendor] " + kind + ": " + (string.IsNullOrEmpty(www.error) ? "sent" : www.error)));
	}
}
