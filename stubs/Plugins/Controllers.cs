// Stand-in for the maker's SDK controllers (billing answers unpaid, redeem refuses, ads show nothing, report watched and have the game server give the reward, tracker prints).
using System;
using System.Collections.Generic;
using Pritaza;
using UnityEngine;

// Billing: a purchase never completes. Only a test's TestSetPaid(true) makes it report paid, which it records in
// Paid (the product ids); nothing is granted anywhere.
public class RemoteIAPController : MonoBehaviour
{
	public static readonly List<string> Paid = new List<string>();
	static RemoteIAPController instance;
	static bool paid;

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
	}

	public void SetServerId(string serverId)
	{
	}

	public void PurchaseAndTracker(string productId)
	{
		Debug.Log("[IAP] " + productId + (paid ? ": paid (test)" : ": not paid"));
		if (paid)
			Paid.Add(productId);
	}
}

// Redeem: refuses every code and tells the player so with a toast; nothing is granted.
public class RedeemController : MonoBehaviour
{
	public void SetGameUserAndServerId(string user, string serverId)
	{
	}

	public void SubmitRedeemCode(string code)
	{
		Debug.Log("[Redeem] " + code + ": refused");
		Native.Toast("รหัสนี้ใช้ไม่ได้ค่ะ");
	}
}

// Rewarded video: shows nothing; each show is reported watched to the game's OnUpdateVideoAds/OnClosedVideoAds, and
// the ad network calls the game server's reward (GET /ads/reward with the user and server id that the game gave).
public class VideoAdsController
{
	const int Max = 5;
	static readonly VideoAdsController instance = new VideoAdsController();
	static string user, server;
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
		VideoAdsController.user = user;
		server = serverId;
	}

	// The ad network's call to the game server for a watched ad of that kind (none before the game gave its user).
	internal static void Reward(string ad)
	{
		if (!string.IsNullOrEmpty(user))
			PluginRunner.Fetch("https://server.example/ads/reward?ad=" + ad + "&user=" + Uri.EscapeDataString(user) + "&server=" + Uri.EscapeDataString(server ?? ""),
				www => Debug.Log("[Ads] " + ad + " watched by " + user + ", the server's answer: " + (www.error ?? "200 OK")));
	}

	// The answer goes to the game's static ControlVideoAds.SetShowData: its button hides itself until then.
	public void RetrieveVideoDisplayCondition()
	{
		System.Type.GetType("ControlVideoAds, Assembly-CSharp").GetMethod("SetShowData").Invoke(null, new object[] { watched, Max });
	}

	public void ShowVideoAds()
	{
		watched++;
		Debug.Log("[VideoAds] watched " + watched);
		Reward("video");
		PluginRunner.Report("OnUpdateVideoAds", true, "ดูวีดีโอจบแล้ว");
		PluginRunner.Report("OnClosedVideoAds");
	}
}

public class InterstitialController : MonoBehaviour
{
	public void ShowInterstitialAds()
	{
		Debug.Log("[Interstitial] shown (nothing drawn)");
		VideoAdsController.Reward("interstitial");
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
