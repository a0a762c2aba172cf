// Stand-in for the maker's SDK (namespace Pritaza): native helpers, notifications, the platform sign-in (one local user), tracker fields and store product details.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Pritaza
{
	public static class Native
	{
		public static void Toast(string message)
		{
			Debug.Log("[Toast] " + message);
		}

		public static int GetApiLevel()
		{
			return 26;
		}

		public static int GetDeviceMemory()
		{
			return (int)(GC.GetTotalMemory(false) >> 20);
		}

		public static void ShareImageFromFile(string file, string text, string subject, string title)
		{
			Debug.Log(string.Format("[Share] {0} | {1} | {2} | {3}", file, text, subject, title));
		}
	}

	public static class Notification
	{
		public static void Login(string userId)
		{
			Debug.Log("[Notification] login " + userId);
		}

		public static void Logout()
		{
			Debug.Log("[Notification] logout");
		}

		public static void Add(string key, string message, int delaySeconds)
		{
			Debug.Log(string.Format("[Notification] {0} in {1}s: {2}", key, delaySeconds, message));
		}
	}

	public class GameSocialUser
	{
		public string id;
		public string name;
	}

	// Platform sign-in: signed in as the local user (GAME_USER_ID / GAME_USER_NAME) when one is named.
	public static class GameSocial
	{
		public static readonly Dictionary<string, double> Achievements = new Dictionary<string, double>();
		public static readonly Dictionary<string, long> LeaderBoards = new Dictionary<string, long>();

		public static GameSocialUser user
		{
			get { return new GameSocialUser { id = PluginRunner.UserId, name = PluginRunner.UserName }; }
		}

		public static bool IsAuthenticated()
		{
			return PluginRunner.UserId != null;
		}

		public static void UpdateAchievementHelper(string id, double progress, Action<bool> callback = null)
		{
			Achievements[id] = progress;
			Debug.Log(string.Format("[GameSocial] achievement {0} = {1}", id, progress));
			if (callback != null) callback(true);
		}

		public static void UpdateLeaderBoard(string id, long score, Action<bool> callback = null)
		{
			long best;
			if (!LeaderBoards.TryGetValue(id, out best) || score > best)
				LeaderBoards[id] = score;
			Debug.Log(string.Format("[GameSocial] leaderboard {0} = {1}", id, score));
			if (callback != null) callback(true);
		}

		// The platform's own screens: nothing is drawn, the kept values are printed.
		public static void ShowLeaderBoard(string id = null)
		{
			Debug.Log("[GameSocial] leaderboards: " + LeaderBoards.Count);
			foreach (var e in LeaderBoards)
				if (id == null || id == e.Key) Debug.Log(string.Format("[GameSocial] leaderboard {0}: {1}", e.Key, e.Value));
		}

		public static void ShowAchievements()
		{
			Debug.Log("[GameSocial] achievements: " + Achievements.Count);
			foreach (var e in Achievements) Debug.Log(string.Format("[GameSocial] achievement {0}: {1}", e.Key, e.Value));
		}
	}

	public static class TrackerFields
	{
		public static string CustomDimension(int index)
		{
			return "&cd" + index;
		}
	}

	public class ProductDetails
	{
		public string price;
		public string title;
		public string description;
	}

	// Store catalogue: knows no prices, so each product shows "-" and its id as title and description.
	public class RemoteIap_v3
	{
		public static readonly RemoteIap_v3 instance = new RemoteIap_v3();

		public ProductDetails GetProductDetails(string productId)
		{
			return new ProductDetails { price = "-", title = productId, description = productId };
		}
	}
}
