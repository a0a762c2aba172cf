using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Text, number and small UI helpers shared by the screens.
/// </summary>
public static class Helper
{
	static readonly string[] _RankName = { "คิง", "ควีน", "ประชาชน", "รองสลาฟ", "สลาฟ" };
	const int NAME_FIT = 14;

	// Thousands-separated: 1234567 gives "1,234,567", -500 gives "-500".
	public static string Number(this int v) { return v.ToString("#,0"); }

	public static string Number(long v) { return v.ToString("#,0"); }

	// Values from "below" up are cut to K or M with the given decimals: 12500 gives "12.5K".
	static string Abbreviate(long v, long below, string format)
	{
		long a = Math.Abs(v);
		if (a < below)
			return Number(v);
		if (a < 1000000)
			return (v / 1000d).ToString(format) + "K";
		return (v / 1000000d).ToString(format) + "M";
	}

	public static string ShortNumber(int v) { return Abbreviate(v, 10000, "0.#"); }

	public static string VeryShortNumber(int v) { return Abbreviate(v, 1000, "0.#"); }

	public static string VeryVeryShortNumber(int v) { return Abbreviate(v, 1000, "0"); }

	// Days and hours for long spans, else a digital clock; a passed time shows as zero.
	public static string NumberBigTime(long seconds)
	{
		if (seconds < 0)
			seconds = 0;
		if (seconds >= 86400)
			return string.Format("{0} วัน {1} ชั่วโมง", seconds / 86400, seconds % 86400 / 3600);
		return DrawDigitTime(seconds);
	}

	// The two largest units: "2d 3h", "3h 5m", "5m 10s", "10s".
	public static string NumberShortTimeEN(long seconds)
	{
		if (seconds >= 86400)
			return string.Format("{0}d {1}h", seconds / 86400, seconds % 86400 / 3600);
		if (seconds >= 3600)
			return string.Format("{0}h {1}m", seconds / 3600, seconds % 3600 / 60);
		if (seconds >= 60)
			return string.Format("{0}m {1}s", seconds / 60, seconds % 60);
		return seconds + "s";
	}

	// "hh:mm:ss" from an hour up, else "mm:ss".
	public static string DrawDigitTime(double seconds)
	{
		long s = (long)Math.Max(0d, seconds);
		if (s >= 3600)
			return string.Format("{0:00}:{1:00}:{2:00}", s / 3600, s % 3600 / 60, s % 60);
		return string.Format("{0:00}:{1:00}", s / 60, s % 60);
	}

	public static string changeWheelBonus(int reward, int multi)
	{
		return Number(reward * multi);
	}

	public static string RankToString(int rank)
	{
		return (rank >= 0 && rank < _RankName.Length) ? _RankName[rank] : string.Empty;
	}

	// Long names are cut with ".." so they fit a name label.
	public static string GetNameFitWidth(string name)
	{
		if (name == null || name.Length <= NAME_FIT)
			return name;
		return name.Substring(0, NAME_FIT - 2) + "..";
	}

	public static string GetNameFitWidth(string first, string middle, string last)
	{
		return GetNameFitWidth(NameTrim(first, middle, last));
	}

	// The non-empty parts joined by one space; null when all are empty.
	public static string NameTrim(string first, string middle, string last)
	{
		List<string> parts = new List<string>();
		foreach (string p in new string[] { first, middle, last })
			if (!string.IsNullOrEmpty(p) && p.Trim().Length > 0)
				parts.Add(p.Trim());
		return parts.Count > 0 ? string.Join(" ", parts.ToArray()) : null;
	}

	// Cuts the text in place until it is no wider than maxWidth, ending it with "..".
	public static void ClipText(TMPro.TextMeshPro t, float maxWidth)
	{
		string text = t.text;
		if (t.bounds.size.x <= maxWidth)
			return;
		while (text.Length > 0) {
			text = text.Substring(0, text.Length - 1);
			t.text = text + "..";
			if (t.bounds.size.x <= maxWidth)
				return;
		}
	}

	/// <summary>
	/// Takes the text out of t and returns it as lines no wider than width, each but the last ending
	/// in a newline; the caller appends them back. Words break at spaces, or anywhere when one word
	/// alone is too wide (Thai has no spaces).
	/// </summary>
	public static List<string> WarpText(TMPro.TextMeshPro t, float width)
	{
		string source = t.text ?? string.Empty;
		List<string> lines = new List<string>();
		foreach (string paragraph in source.Split('\n')) {
			string line = string.Empty;
			int i = 0;
			while (i < paragraph.Length) {
				int end = paragraph.IndexOf(' ', i);
				string word = end < 0 ? paragraph.Substring(i) : paragraph.Substring(i, end - i + 1);
				t.text = line + word;
				if (t.bounds.size.x <= width || line.Length == 0 && word.Length == 1) {
					line += word;
					i += word.Length;
				} else if (line.Length > 0) {
					lines.Add(line.TrimEnd() + "\n");
					line = string.Empty;
				} else {
					// One word wider than the line: take the characters that fit.
					int n = 1;
					while (n < word.Length) {
						t.text = word.Substring(0, n + 1);
						if (t.bounds.size.x > width)
							break;
						n++;
					}
					lines.Add(word.Substring(0, n) + "\n");
					i += n;
				}
			}
			lines.Add(line + "\n");
		}
		string last = lines[lines.Count - 1];
		lines[lines.Count - 1] = last.Substring(0, last.Length - 1);
		t.text = string.Empty;
		return lines;
	}

	public static Texture GetImageAvatar(User u)
	{
		if (u != null && u.ProfileImage != null)
			return u.ProfileImage;
		return Game.defaultAvatarTexture;
	}

	public static Sprite GetSprite(Texture2D t)
	{
		if (t == null)
			return null;
		return Sprite.Create(t, new Rect(0f, 0f, t.width, t.height), new Vector2(0.5f, 0.5f));
	}

	public static User.UserData GetUserData(User u)
	{
		return u.Data;
	}

	// Chair 0 is the local player, whose voice is stored at login; other chairs use the seated user's.
	public static int GetVoice(int chair)
	{
		Room room = Game.Instance.GetRoom();
		if (chair != 0 && room != null) {
			User u = room.GetSeatUser(ControlPlay.FindSeat(chair));
			if (u != null)
				return u.Data.voice;
		}
		return PlayerPrefs.GetInt("Voice", 0);
	}

	public static void ShakeTable()
	{
		GameObject table = GameObject.Find("BGS/table");
		if (table != null)
			Game.getMain().StartCoroutine(Shake(table.transform, 0.4f, 0.08f));
	}

	public static void ShakeCamera()
	{
		if (Camera.main != null)
			Game.getMain().StartCoroutine(Shake(Camera.main.transform, 0.3f, 0.05f));
	}

	static IEnumerator Shake(Transform t, float time, float power)
	{
		Vector3 origin = t.localPosition;
		for (float left = time; left > 0f && t != null; left -= Time.deltaTime) {
			t.localPosition = origin + new Vector3(UnityEngine.Random.Range(-power, power), UnityEngine.Random.Range(-power, power), 0f);
			yield return null;
		}
		if (t != null)
			t.localPosition = origin;
	}

	// Phones are wider than 3:2; tablets are 4:3 or 16:10.
	public static bool isPhone()
	{
		float w = Screen.width, h = Screen.height;
		return Mathf.Max(w, h) / Mathf.Max(1f, Mathf.Min(w, h)) > 1.5f;
	}

	public static void Toast(string msg)
	{
		Pritaza.Native.Toast(msg);
	}

	public static void NotifyAdd(string key, string message, int delaySeconds)
	{
		Pritaza.Notification.Add(key, message, delaySeconds);
	}

	// A mail to support whose body carries the player and client details.
	public static void SendEmailWithInfo(string to, string subject)
	{
		User user = Game.Instance.GetUser();
		string body = string.Format("\n\n----\nuser: {0}\nversion: {1}\nplatform: {2}",
			user != null ? user.Data.user_id.ToString() : PlayerPrefs.GetString("LoginUserID", "-"),
			Game.Instance.GetVersionString(), LoginController.GetPlatform());
		Application.OpenURL("mailto:" + to + "?subject=" + Uri.EscapeDataString(subject) + "&body=" + Uri.EscapeDataString(body));
	}

	public static Dictionary<string, string> GetURIParams(string url)
	{
		return Renrito.Utils.QueryString.Parse(url);
	}
}
