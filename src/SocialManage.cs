/*
 * Posts game events to the player's Facebook feed, looks up friend names, sends app invites and
 * shares screenshots, keeping all its state in static fields. Each feed post goes through AutoFeed
 * or DoShareLink. On success its callback reports the share to the game server. On a Graph error
 * it spends one unit of _RequestCount, logs in again asking for publish_actions, and the login
 * callback re-runs the original public method. Invited friend tokens are stored in PlayerPrefs for
 * each user and are kept for the current day only.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using MiniJSON;

using Facebook.Unity;

public class SocialManage {
	/// <summary>
	/// Token from the last DoShareLink call, kept so LoginPermissionShareLinkCallback can repeat
	/// the same link post after a permission login.
	/// </summary>
	private static string _ShareLinkCurToken = string.Empty;

	/// <summary>
	/// Retry budget shared by all four post callbacks: each failed post subtracts one, and a retry
	/// happens only while the result is still zero or more. For example, starting at 1, the first
	/// failure leaves 0 and retries, and the second leaves -1 and stops.
	/// </summary>
	public static int _RequestCount = 0; // จำนวนครั้งที่เชื่อมต่อไป share

	/// <summary>
	/// Signed cookie amount of the pending end-game post; it is set back to 0 only after a
	/// successful post while a remote connection exists.
	/// </summary>
	static int _ParamEndGameAutoShare = 0;

	/// <summary>
	/// Set while a share-token request is out, so repeated taps show a wait dialog instead of
	/// sending again; DoShareLink clears it.
	/// </summary>
	static bool _IsAlreadyRequestToken = false;

	#region FacebookShare

	/// <summary>
	/// End Game
	/// </summary>
	/// 
	/// <param name="cookie">Cookie.</param>
	public static void EndGameAutoShare(int cookie)
	{
		if(!LoginController.UseFacebookLogin()) return;

		if(!Game.IsShareAllow("endgame")) {
			return;
		}

		string mark = "ได้รับ";
		// A negative amount picks the second wording and is made positive for the text, so -50 is
		// posted as 50 with the loss word.
		if(cookie < 0) {
			mark = "เสีย";
			cookie = -cookie; // Absolute
		}
		// The amount is kept with its sign so the post can be repeated after a permission login
		// with the same wording.
		_ParamEndGameAutoShare = mark.Equals("เสีย") ? -cookie : cookie;
		AutoFeed("เล่นไพ่สลาฟ "+mark+" "+cookie+" คุ๊กกี้", string.Empty, EndGameShareCallBack);
	}
	/// <summary>
	/// A null result is ignored, and a success is reported to the server only when a remote
	/// connection exists.
	/// </summary>
	private static void EndGameShareCallBack (IGraphResult result)
	{
		if(result != null) {
			if (result.Error == null) {
				Remote remote = GameNetwork.GetInstance().GetRemote();
				if(remote != null) {
					_ParamEndGameAutoShare = 0;

					// Send Share Success
					remote.GetPacket().SendShare(SocialManage.ShareType.END_GAME);
				}
			} else {
				_RequestCount--;
				if(_RequestCount < 0) {
					return;
				}
				MonoBehaviour.print("EndGameShareCallBack: " + result.Error);
				// The retry login's callback calls EndGameAutoShare again with the stored signed
				// amount, so the post is rebuilt with the same wording.
				if(FB.IsLoggedIn) { // ทำการ login ใหม่พร้อม request permission
					var perms = new List<string>(){"publish_actions"};
					FB.LogInWithPublishPermissions(perms, LoginPermissionEndGameShareCallback);
				}
			}
		}
	}
	static void LoginPermissionEndGameShareCallback(ILoginResult result)
	{
		// A retry happens only when the permission login had no error and the session is still
		// logged in.
		if(result.Error == null && FB.IsLoggedIn) {
			EndGameAutoShare(_ParamEndGameAutoShare);
		}
	}

	/// <summary>
	/// New User
	/// </summary>
	/// 
	public static void NewUserFeed()
	{
		if(!LoginController.UseFacebookLogin()) return;

		if(!Game.IsShareAllow("newuser")) {
			return;
		}

		// The share counter is updated before the post is sent, so a failed post still counts, and
		// each permission retry runs this method again and counts once more.
		Game.UpdateShareCount();

		Game game = Game.GetInstance();
		if(game == null) {
			return;
		}
		AutoFeed("ได้เข้าเล่นเกมสลาฟ ในดินแดนมหัศจรรย์แล้ว", "มาเล่นไพ่สลาฟกันเถอะ", NewUserFeedCallBack);
	}
	private static void NewUserFeedCallBack (IGraphResult result)
	{
		if(result != null) {
			if (result.Error == null) {
				Remote remote = GameNetwork.GetInstance().GetRemote();
				if(remote != null) {
					// Send Share Success
					remote.GetPacket().SendShare(SocialManage.ShareType.NEW_USER);
				}
			} else {
				_RequestCount--;
				if(_RequestCount < 0) {
					return;
				}
				MonoBehaviour.print("NewUserFeedCallBack: " + result.Error);
				if(FB.IsLoggedIn) { // ทำการ login ใหม่พร้อม request permission
					var perms = new List<string>(){"publish_actions"};
					FB.LogInWithPublishPermissions(perms, LoginPermissionNewUserFeedCallBack);
				}
			}
		}
	}
	static void LoginPermissionNewUserFeedCallBack(ILoginResult result)
	{
		// The retry re-enters NewUserFeed, so the share-allow check and count update run again
		// before the second post.
		if(result.Error == null && FB.IsLoggedIn) {
			NewUserFeed();
		}
	}

	/// <summary>
	/// New Level Share
	/// </summary>
	/// 
	public static void LevelUpShare()
	{
		if(!LoginController.UseFacebookLogin()) return;

		if(!Game.IsShareAllow("levelup")) {
			return;
		}

		Game.UpdateShareCount();

		Game game = Game.GetInstance();
		if(game == null) {
			return;
		}
		User user = game.GetUser();
		if(user == null) {
			return;
		}
		// The level comes from the current user's data at the moment of posting, so a retry posts
		// whatever level the user has then.
		AutoFeed("เล่นเกมสลาฟ ระดับเพิ่มขึ้นเป็น "+user.Data.level+" แล้ววว ~!", "มาเล่นไพ่สลาฟกันเถอะ", LevelUpShareCallBack);
	}
	private static void LevelUpShareCallBack (IGraphResult result)
	{
		if(result != null) {
			if (result.Error == null) {
				Remote remote = GameNetwork.GetInstance().GetRemote();
				if(remote != null) {
					// Send Share Success
					remote.GetPacket().SendShare(SocialManage.ShareType.LEVEL_UP);
				}
			} else {
				_RequestCount--;
				if(_RequestCount < 0) {
					return;
				}
				MonoBehaviour.print("LevelUpShareCallBack: " + result.Error);
				if(FB.IsLoggedIn) { // ทำการ login ใหม่พร้อม request permission
					var perms = new List<string>(){"publish_actions"};
					FB.LogInWithPublishPermissions(perms, LoginPermissionLevelUpShareCallBack);
				}
			}
		}
	}
	static void LoginPermissionLevelUpShareCallBack(ILoginResult result)
	{
		if(result.Error == null && FB.IsLoggedIn) {
			// The retry re-enters LevelUpShare, which re-checks the share permission and counts
			// the share again.
			LevelUpShare();
		}
	}

	/// <summary>
	/// Post to feed
	/// </summary>
	/// 
	private static void AutoFeed(string message, string desc, FacebookDelegate<IGraphResult> call_back)
	{
		if(!LoginController.UseFacebookLogin()) return;

		Dictionary<string, string> dict = new Dictionary<string, string>();
		dict["link"] = "http://slave.example";
		dict["message"] = message + " #สลาฟ #SlaveInWonderland #CARDSTUDIO";

		Dictionary<string, string> actionLink = new Dictionary<string, string>();
		actionLink["name"] = "ไพ่สลาฟ ในดินแดนมหัศจรรย์";
		actionLink["link"] = "https://www.facebook.com/YOUR_PAGE_ID";
		dict["actions"] = Json.Serialize(actionLink);

		FB.API("/me/feed", HttpMethod.POST, call_back, dict);
	}

	//============================================================

	public static string GetFacebookName(string username, Action<string> callback)
	{
		// Returns a display string at once. That is "-" for null, the name itself for names
		// holding ':' or when the user is not logged in through Facebook, and otherwise a loading
		// text while the real name is delivered later through the callback.
		if(username == null) {
			return "-";
		}
		if(username.IndexOf(":") != -1 || !LoginController.IsUserFacebookLogin()) {
			return username;
		}
		FB.API("/"+username+"?fields=first_name,middle_name,last_name", HttpMethod.GET, delegate(IGraphResult result) {
			if (result.Error == null) {
				var iResult = (IDictionary)Json.Deserialize(result.RawResult);
				if(iResult != null) {
					// Missing name parts stay empty but are still joined with spaces. For example,
					// first "Ann" and last "Lee" with no middle name give "Ann  Lee", with two
					// spaces.
					string first_name = string.Empty;
					string middle_name = string.Empty;
					string last_name = string.Empty;
					if(iResult["first_name"] != null) {
						first_name = iResult["first_name"].ToString();
					}
					if(iResult["middle_name"] != null) {
						middle_name = iResult["middle_name"].ToString();
					}
					if(iResult["last_name"] != null) {
						last_name = iResult["last_name"].ToString();
					}
					if(callback != null) {
						callback(first_name + " " + middle_name + " " + last_name);
					}
				}
			} else {
				// On a Graph error the callback receives "-". When the response does not
				// deserialize to a dictionary, the callback is not called at all.
				MonoBehaviour.print(string.Format("{0}: {1}", username, result.Error));
				if(callback != null) {
					callback("-");
				}
			}
		}, null);
		return "กำลังโหลด...";
	}

	//============================================================

	static string[] ReadFriendIDS(IDictionary<string, object> dict)
	{
		if(dict == null) {
			return null;
		}

		// The dialog result lists the chosen recipients in its "to" entry as one comma-separated
		// string, which is split into separate ids.
		string to = dict["to"].ToString();
		if(to == null) {
			return null;
		}
		return to.Split(new char[]{','});
	}

	/// <summary>
	/// Returns true as soon as the invite dialog is requested, not when friends are actually
	/// invited. The outcome is handled only inside the callback.
	/// </summary>
	public static bool InviteFriendByToken(string[] token)
	{
		if(!LoginController.UseFacebookLogin()) return false;

		FacebookDelegate<IAppRequestResult> call_back = delegate(IAppRequestResult result) { // เรียกเล่นใน facebook
			if(result != null) {
				if(!result.Cancelled) {
					IDictionary<string, object> result_dict = result.ResultDictionary;
					string[] friend_ids = ReadFriendIDS(result_dict);
					if(friend_ids != null) {
						Game game = Game.GetInstance();
						User user = game.GetUser();
						if(user != null) {

							// The tokens stored here are the ones passed in, while the server
							// packet below sends the ids returned by the dialog.
							AddAlreadyInviteToken(token); // เติมเพื่อน facebook ที่เลือกไปลงในนี้

							if(ResManage.found_friend) {
								ResManage.ui_friend.InviteComplete();
							}

							Remote remote = GameNetwork.GetInstance().GetRemote();
							if(remote != null) {
								remote.GetPacket().SendInvite(friend_ids); // เก็บเข้า receive ด้วย อยากให้เพื่อนเล่น
							}
						}
					}
				}
			} else {
				MonoBehaviour.print("Invite Friend By Token: Result is NULL");
			}
		};
		FB.AppRequest(
			"มาเล่นไพ่สลาฟกันเถอะ~*!!",
			token,
			null,
			null,
			null,
			string.Empty,
			"ไพ่สลาฟ ในดินแดนมหัศจรรย์",
			call_back
		);
		return true;
	}

	public static void ShareImage()
	{
		// Runs as a coroutine on the main game object so it can wait across frames for the
		// screenshot file.
		Game.getMain().StartCoroutine(CreateImageFile());
	}
	
	private static IEnumerator CreateImageFile()
	{
		string file = Application.persistentDataPath + "/screen.png";
		// The old file is deleted first so the existence check below waits for the new capture
		// instead of finding the previous one at once.
		try{
			System.IO.File.Delete(file);
		}catch(Exception e){
			MonoBehaviour.print(e.Message);
		}
		Application.CaptureScreenshot("screen.png");
		// The capture is written asynchronously, so the loop polls every half second and shares
		// only once the file exists.
		while(!System.IO.File.Exists (file)) {
			yield return new WaitForSeconds(0.5f);
		}
		ShareImageFromFile(file);
	}

	private static void ShareImageFromFile(string file)
	{
		Pritaza.Native.ShareImageFromFile(file, "นี่คือไพ่สลาฟในดินแดนมหัศจรรย์ อยากเล่นต้องลอง!!", "มาเล่นไพ่สลาฟกันเถอะ~*", "ไพ่สลาฟในดินแดนมหัศจรรย์");
	}

	#endregion


	//============================================================

	/// <summary>
	/// Invite Token
	/// 
	/// </summary>
	/// 
	static void AddAlreadyInviteToken(string[] token){
		if(token == null) {
			return;
		}
		User user = Game.Instance.GetUser();
		if(user == null) {
			return;
		}
		user.UpdateFacebookFriend(token, User.FacebookFriend.FilterMode.UNPLAYED_HIDE);
		string invite_keys = string.Empty;
		// Joins the tokens with commas and then drops the trailing comma, so ["a","b"] is stored
		// as "a,b". An empty array leaves the string empty and saves nothing.
		for(int i = 0; i < token.Length; i++) {
			invite_keys += token[i] + ",";
		}
		if(!invite_keys.Equals(string.Empty)) {
			invite_keys = invite_keys.Substring(0, invite_keys.Length - 1);
			// The day is stamped when this user has no stored list or it is from another day. Later
			// invites that day keep the first stamp and are added to the day's list.
			string stored = PlayerPrefs.GetString("Invite"+user.Data.username, string.Empty);
			bool notFound = stored.Equals(string.Empty) || !PlayerPrefs.GetString("InviteDay", string.Empty).Equals(DateTime.Now.ToString("yyyy-MM-dd"));
			if(notFound) {
				PlayerPrefs.SetString("InviteDay", DateTime.Now.ToString("yyyy-MM-dd"));
			} else {
				invite_keys = stored + "," + invite_keys;
			}
			PlayerPrefs.SetString("Invite"+user.Data.username, invite_keys);
			PlayerPrefs.Save();
		}
	}

	/// <summary>
	/// Returns null when no user is loaded, when the stored day is not today (after clearing the
	/// stored data), or when the list is empty.
	/// </summary>
	public static InviteTokenData GetAlreadyInviteToken(){
		User user = Game.Instance.GetUser();
		if(user == null) {
			return null;
		}
		string scan_day = PlayerPrefs.GetString("InviteDay", string.Empty);
		if(!scan_day.Equals(DateTime.Now.ToString("yyyy-MM-dd"))) { // Over date
			RemoveAlreadyInviteToken();
			return null;
		}
		string keys = PlayerPrefs.GetString("Invite"+user.Data.username, string.Empty);
		if(keys.Equals(string.Empty)) {
			return null;
		}
		string[] keys_array = keys.Split(new char[]{','});
		string data = string.Empty;
		// Wraps each stored token in single quotes, so "a,b" becomes "'a','b'" with _Count 2.
		for(int i = 0; i < keys_array.Length; i++) {
			string separate = string.Empty;
			if(i > 0) {
				separate = ",";
			}
			data += separate + "'" + keys_array[i] + "'";
		}

		return new InviteTokenData() {
			_Data = data,
			_Count = keys_array.Length
		};
	}

	/// <summary>
	/// The day key is shared by all users but is removed together with this user's list.
	/// </summary>
	static void RemoveAlreadyInviteToken(){
		User user = Game.Instance.GetUser();
		if(user == null) {
			return;
		}
		PlayerPrefs.DeleteKey("InviteDay");
		PlayerPrefs.DeleteKey("Invite"+user.Data.username);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Share Link
	/// 
	/// </summary>
	/// 
	public static void DoRequestShareToken(){
		if(!LoginController.UseFacebookLogin()) return;

		if(_IsAlreadyRequestToken == false) {
			Remote remote = GameNetwork.GetInstance().GetRemote();
			if(remote != null) {
				_IsAlreadyRequestToken = true;
				// The flag is set only when the request is actually sent, so with no remote
				// connection a later tap can try again.
				remote.GetPacket().SendFBShareGetToken();
			}
		} else {
			Game.GetInstance().DoDialogMessage("ระบบกำลังทำการแชร์\nกรุณารอสักครู่...");
		}
	}

	/// <summary>
	/// Posts the daily-bonus link built from a token. The token is stored first so a permission
	/// retry can repost it, and the request flag is cleared so another share can be requested.
	/// </summary>
	public static void DoShareLink(string token){ // !!!! LINK
		_ShareLinkCurToken = token;
		_IsAlreadyRequestToken = false;

		User user = Game.GetInstance().GetUser();

		Dictionary<string, string> dict = new Dictionary<string, string>();
		dict["link"] = "https://apps.facebook.com/YOUR_APP_ID?token="+token;
		dict["message"] = " #สลาฟ #SlaveInWonderland #CARDSTUDIO";
		dict["name"] = "โบนัสประจำวัน!";
		dict["description"] = "คลิกที่ลิงก์ด้านล่างเพื่อ 'เปิดหีบสมบัติ' ลุ้นรางวัลสูงสุดถึง 2 ล้านคุกกี้";
		dict["picture"] = "http://slave-game.example/game/logo/1.jpg";
		dict["caption"] = user.Data.first_name + " ได้รับโบนัสประจำวันใน 'เกมไพ่สลาฟ ในดินแดนมหัศจรรย์' และมีน้ำใจอันประเสริฐอยากจะแบ่งปันให้กับเพื่อนๆ";
		
		Dictionary<string, string> actionLink = new Dictionary<string, string>();
		actionLink["name"] = "ไพ่สลาฟ ในดินแดนมหัศจรรย์";
		actionLink["link"] = "https://apps.facebook.com/YOUR_APP_ID?token="+token;
		dict["actions"] = Json.Serialize(actionLink);
		
		FB.API("/me/feed", HttpMethod.POST, ShareLinkCallback, dict);
	}

	private static void ShareLinkCallback (IGraphResult result)
	{
		if(result != null) {
			if (result.Error == null) {
				Pritaza.Native.Toast("Share Finished");
				Game.GetInstance().DoDialogMessage("ระบบทำการแชร์ เรียบร้อยแล้ว");
			} else {
				_RequestCount--;
				// When the retry budget is used up, this early return also skips the error toast
				// below.
				if(_RequestCount < 0) {
					return;
				}
				MonoBehaviour.print("ShareLinkCallback: " + result.Error);
				if(FB.IsLoggedIn) { // ทำการ login ใหม่พร้อม request permission
					var perms = new List<string>(){"publish_actions"};
					FB.LogInWithPublishPermissions(perms, LoginPermissionShareLinkCallback);
				}
			}
		}
		// A success is shown once, above; a failed post that is retried also toasts its error.
		if (result != null && result.Error != null) {
			Pritaza.Native.Toast(result.Error);
		}
	}
	static void LoginPermissionShareLinkCallback(ILoginResult result)
	{
		if(result.Error == null && FB.IsLoggedIn) {
			DoShareLink(_ShareLinkCurToken);
		}
	}

	//=================================================

	public class InviteTokenData{
		public string _Data;
		public int _Count;
	}

	/// <summary>
	/// These numeric values are what the success callbacks send to the server with SendShare.
	/// </summary>
	public enum ShareType{
		END_GAME = 1, // เล่นจนหมดกระปุก
		NEW_USER = 2, // มี user ใหม่ในเกม
		LEVEL_UP = 3, // เพิ่มระดับใหม่
	}

	//=================================================

	public static void Clear(){
		// ไม่มีอะไร clear
	}
}
