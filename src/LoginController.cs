using UnityEngine;
using System.Collections;
using MiniJSON;
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine.SceneManagement;

public class LoginController : MonoBehaviour
{
	private int _TryConnectMax = 1;
	private float _TryConnectTime = 3f;

	public string progressText {
		get { return _ProgressText; }
		set { _ProgressText = value; }
	}

	public static string _Version;

	private string _LoadStr = "กำลังโหลดข้อมูล";
	private string _ProgressText;
	private int _TryConnect;

	private static string _AppID;

	private ComeFrom _ComeFrom;

	public enum ComeFrom
	{
		NONE,
		DEEPLINK
	}

	private string[] _UserExcluded;

	private void OnInitComplete()
	{
		this.enabled = true;
	}

	private void OnHideUnity(bool isGameShown)
	{
		if (!isGameShown) {
			// Pause the game - we will need to hide
			Time.timeScale = 0;
		} else {
			// Resume the game - we're getting focus again
			Time.timeScale = 1;
		}
	}

	public static bool IsUserFacebookLogin()
	{
		return UseFacebookLogin() && !IsGuestLogin();
	}

	public static bool UseFacebookLogin()
	{

		bool use_fb = false;

		use_fb = true;

		if (use_fb) {
			int api = Pritaza.Native.GetApiLevel();
			if (api < 15) {
				use_fb = false;
			}
		}


		return use_fb;
	}

	public static void UpdateVersion()
	{
		_Version = "release";

		_Version = Game.Instance.GetForceServer(_Version);
	}

	protected string GetAppID()
	{
		if (_Version != null) {
			if (_Version == "beta") {
				return FacebookSettings.AppIds [1];
			}

			if (_Version == "release") {
				return FacebookSettings.AppIds [0];
			}
		}

		return null;
	}

	protected void Awake()
	{
		UpdateVersion();

		if (!UseFacebookLogin()) {
			return;
		}

		_AppID = GetAppID();

		if (_AppID == null) {
			Game.GetInstance().DoDialogMessage("เกิดข้อผิดพลาด (0) NULL version กรุณาแจ้งทีมงานโดยด่วน");
			return;
		}

		this.enabled = false;

		FacebookInit();
	}

	protected IEnumerator checkConniction()
	{
		WWW downloadWww = new WWW("https://www.google.com");

		yield return downloadWww;

		if (downloadWww.error != null && downloadWww.error != string.Empty) {
			DoShowErrorDialog("ไม่สามารถเชื่อมต่อได้ กรุณาตรวจสอบอินเตอร์เน็ต\nแล้วลองใหม่อีกครั้งค่ะ [2]", 2);
		} else {
			FacebookInit();
		}
	}

	protected void FacebookInit() {
		if (!FB.IsInitialized) {
			//facebook init
			FB.Init (_AppID, true, true, true, false, true, null, "en_US", onHideUnity: OnHideUnity, onInitComplete: OnInitComplete);
		}
	}

	public static bool IsGuestLogin()
	{
		return PlayerPrefs.GetString("LoginMode", string.Empty).Equals("guest");
	}

	public string IAPError()
	{
		return null;
	}

	public void DoLogin(string mode) {
		_ProgressText = _LoadStr;
		Login(mode);
	}

	public void DoLogout()
	{
		// Facebook Logout
		if (UseFacebookLogin())
		{
			if (FB.IsLoggedIn) {
				FB.LogOut();
			}
		}

		PlayerPrefs.DeleteKey("LoginUsername");
		PlayerPrefs.DeleteKey("LoginMode");

		_ComeFrom = ComeFrom.NONE;

		if (Game.Instance.IsRelease()) {
			Pritaza.Notification.Logout();
		}

		PlayerPrefs.SetInt("Voice", 0);
	}

	protected void AuthenticateCallback(bool success)
	{
		if (success) {
			if (IsGuestLogin()) {
				Login("guest");
			}
		}
		else {
			string str = "คุณล็อกอินไม่สำเร็จ\nไม่สามารถเข้าระบบขาจรได้ค่ะ [3]";

			#if UNITY_ANDROID
			str = "กรุณาเชื่อมต่อ Google Play ก่อน";
			#endif

			DoShowErrorDialog(str, 3);
		}
	}

	private void Login(string mode) {

		if (mode.Equals("guest")) {
			if (UseFacebookLogin()) {
				if (FB.IsLoggedIn) {
					DoLogout();
				}
			}

			if (Pritaza.GameSocial.IsAuthenticated()) {
				LoginGuest();
			}
			else {
				AuthenticateCallback(false);
				return;
			}
		}
		else {
			#if UNITY_EDITOR || UNITY_WEBPLAYER
			FacebookLogin();
			#else
			if (UseFacebookLogin()) {
				FacebookLogin();
			}
			else {
				WebAndEditorLogin();
			}
			#endif
		}

		PlayerPrefs.SetString("LoginMode", mode);
	}

	public void RequestFacebookFriend(string[] invite_username, string[] request_username) {

		_UserExcluded = request_username;

		string exclude_param = string.Empty;
		int unplayed_max = 0;
		
		User user = Game.Instance.GetUser ();
		user.FacebookFriends = null;

		SocialManage.InviteTokenData data = SocialManage.GetAlreadyInviteToken ();

		if (data != null) {
			exclude_param = "&excluded_ids=[" + data._Data + "]";
			unplayed_max = data._Count;
		}

		user.FacebookFriendUnPlayedsMax = unplayed_max;
		//*this search is not included logged user.
		FB.API("/me/friends", HttpMethod.GET, RequestFacebookFriendAcceptCallback);
		FB.API("/me/invitable_friends?fields=id,name,picture.height(100).width(100)&limit=1000" + exclude_param, HttpMethod.GET, RequestFacebookFriendNotAcceptCallback);
	}

	protected void RequestFacebookFriendAcceptCallback(IGraphResult result)
	{
		if (result.Error == null)
		{
			IDictionary dict = Json.Deserialize(result.RawResult) as IDictionary;

			if (dict != null) {
				User user = Game.GetInstance().GetUser();
				if (user == null) {
					return;
				}
				List<object> friends = dict["data"] as List<object>;

				print("your friends accept app: " + friends.Count);

				if (user.FacebookFriends == null) {
					user.FacebookFriends = new List<User.FacebookFriend>();
				}

				for (int i=0; i<friends.Count; ++i) {
					Dictionary<string, object> friend = friends[i] as Dictionary<string, object>;
					string id = (string)friend["id"];
					
					User.FacebookFriend ff = new User.FacebookFriend {
						_ID = id,
						_Name = (string)friend["name"],
						_Flag = User.FacebookFriend.FilterMode.PLAYED
					};
					
					user.FacebookFriends.Add(ff);
				}

				//set played count
				user.FacebookFriendPlayedsMax = friends.Count;

				if (_UserExcluded != null) {
					user.UpdateFacebookFriend(_UserExcluded, User.FacebookFriend.FilterMode.PLAYED_HIDE);
				}
			}
		}
	}

	protected void RequestFacebookFriendNotAcceptCallback(IGraphResult result)
	{
		if (result.Error == null)
		{
			IDictionary dict = Json.Deserialize(result.RawResult) as IDictionary;

			if (dict != null) {
				User user = Game.GetInstance().GetUser();
				if (user == null) {
					return;
				}
				List<object> friends = dict["data"] as List<object>;
				
				print("your friends not accept app: " + friends.Count);
				
				if (user.FacebookFriends == null) {
					user.FacebookFriends = new List<User.FacebookFriend>();
				}
				
				for (int i=0; i<friends.Count; ++i) {
					Dictionary<string, object> friend = friends[i] as Dictionary<string, object>;
					Dictionary<string, object> info = friend["picture"] as Dictionary<string, object>;
					Dictionary<string, object> info_data = info["data"] as Dictionary<string, object>;
					
					User.FacebookFriend ff = new User.FacebookFriend {
						_ID = (string)friend["id"],
						_Name = (string)friend["name"],
						_ImageURL = (string)info_data["url"],
						_Flag = User.FacebookFriend.FilterMode.UNPLAYED
					};
					
					user.FacebookFriends.Add(ff);
				}

				//set unplayed count
				user.FacebookFriendUnPlayedsMax += friends.Count;
			}
		}
	}

	protected void FacebookLogin() {

		List<string> perms = new List<string> (){"user_friends"};

		if (!FB.IsLoggedIn) {

			FB.LogInWithReadPermissions(
				permissions: perms,
				callback: LoginFacebookCallback)
				;

		} else {
			FB.API ("/me?fields=id,first_name,middle_name,last_name,gender&access_token=" + AccessToken.CurrentAccessToken.TokenString, HttpMethod.GET, APIFacebookCallback);
		}
	}

	protected void LoginFacebookCallback(ILoginResult result) {



		if (result.Error == null && FB.IsLoggedIn) {
			FB.API ("/me?fields=id,first_name,middle_name,last_name,gender&access_token=" + AccessToken.CurrentAccessToken.TokenString, HttpMethod.GET, APIFacebookCallback);
		}
		else {
			DoShowErrorDialog("ไม่สามารถเชื่อมต่อได้ กรุณาตรวจสอบอินเตอร์เน็ต\nแล้วลองใหม่อีกครั้งค่ะ [0]", 0);
		}
	}

	private void DoShowErrorDialog(string message, int error)
	{
		Game.GetInstance ().DoDialogMessage (message, new string[] {
			"ตกลง"
		}, (box, button) => {
			if (error == 2) {
				StartCoroutine(checkConniction());
			}
			else {
				SendToLogin();
			}

			//affter use data
			box.Clear();
		});
	}

	public void SendToLogin()
	{
		if (SceneManager.GetActiveScene().name == "Login") {
			UILogin ui_login = Camera.main.GetComponent<UILogin>();
			ui_login.Reset();
		}
		else {
			Game.GetInstance().LoadLevelByName("Login", false);
		}
	}

	protected void APIFacebookCallback(IGraphResult result) {
		if (result.Error == null) {

			IDictionary dict = Json.Deserialize (result.RawResult) as IDictionary;

			if (dict != null) {
				string id = string.Empty;
				string first_name = string.Empty;
				string middle_name = string.Empty;
				string last_name = string.Empty;
				string gender = "none"; //male ?female : none

				if (dict ["id"] != null) {
					id = dict ["id"].ToString (); 
				}

				if (dict ["first_name"] != null) {
					first_name = dict ["first_name"].ToString (); 
				}
				
				if (dict ["middle_name"] != null) {
					middle_name = dict ["middle_name"].ToString (); 
				}
				
				if (dict ["last_name"] != null) {
					last_name = dict ["last_name"].ToString (); 
				}

				if (dict ["gender"] != null) {
					if (dict ["gender"].Equals("male") || dict ["gender"].Equals("female")) {
						gender = dict ["gender"].ToString (); 
					}
				}

				Game.GetInstance ().SetLoginArgument (id, AccessToken.CurrentAccessToken.TokenString, first_name, middle_name, last_name, gender, _Version);
				ServerLogin(0);
			}
			else {
				_ProgressText = "Json Deserialize Error: " + result.RawResult;
			}
		} else {
			DoShowErrorDialog("ไม่สามารถเชื่อมต่อได้ กรุณาตรวจสอบอินเตอร์เน็ต\nแล้วลองใหม่อีกครั้งค่ะ [1]", 1);
		}
	}

	protected void WebAndEditorLogin() {
		_ProgressText = "กำลังล๊อคอิน";

		if (!Application.isEditor) {
			RequireLoginArgumentFromJavascript ();
		}
		else {
			Game.GetInstance().SetLoginArgument("testplayer", "1", "Test", "Demo", "Player", "male", _Version);
			ServerLogin(0);
		}
	}

	protected void LoginGuest() {

		_ProgressText = "กำลังล๊อคอิน";
		string id = string.Empty;
		string name = string.Empty;
		
		id = Pritaza.GameSocial.user.id;
		name = Pritaza.GameSocial.user.name;

		GameSocialController.TryUpdateGuestLoginTexture();

		Game.GetInstance().SetLoginArgument(id, string.Empty, name, string.Empty, string.Empty, "none", _Version);
		ServerLogin(0);
	}

	protected void RequireLoginArgumentFromJavascript()
	{
		Application.ExternalCall ("requireLoginArgumentFromJavascript");
	}

	protected void RecvLoginArgumentFromJavascript(string args) {
		if (args != null && args != string.Empty) {
			IDictionary dict = Json.Deserialize (args) as IDictionary;

			if (dict != null) {
				string user = string.Empty;
				string pwd = string.Empty;
				string first_name = string.Empty;
				string middle_name = string.Empty;
				string last_name = string.Empty;
				string version = string.Empty;
				string gender = "none"; //male ?female : none
				
				if (dict ["user"] != null) {
					user = dict ["user"].ToString (); 
				}
				
				if (dict ["pwd"] != null) {
					pwd = dict ["pwd"].ToString (); 
				}

				if (dict ["first_name"] != null) {
					first_name = dict ["first_name"].ToString (); 
				}
				
				if (dict ["middle_name"] != null) {
					middle_name = dict ["middle_name"].ToString (); 
				}
				
				if (dict ["last_name"] != null) {
					last_name = dict ["last_name"].ToString (); 
				}

				if (dict ["version"] != null) {
					version = dict ["version"].ToString (); 
				}
				
				if (dict ["gender"] != null) {
					if (dict ["gender"].Equals("male") || dict ["gender"].Equals("female")) {
						gender = dict ["gender"].ToString (); 
					}
				}
				
				Game.GetInstance ().SetLoginArgument (user, pwd, first_name, middle_name, last_name, gender, version);
				ServerLogin(0);
			}
			else {
				_ProgressText = "Json Deserialize Error: " + args;
			}
		}
	}

	public void ServerLogin(int force)
	{
		Game game = Game.GetInstance();
		_TryConnect = 0;
		StartCoroutine(ConnectCoroutine(game.Username, game.Password, game.FirstName, game.MiddleName, game.LastName, game.Gender, force));
	}

	private IEnumerator ConnectCoroutine(string user, string pwd, string first_name, string middle_name, string last_name, string gender, int force)
	{
		_ProgressText = "กำลังติดต่อเซิฟเวอร์";
		Game game = Game.GetInstance();
		GameNetwork.GetInstance().ClearRemote();
		Remote remote = new Remote();
		Packet.Config pc = game.GetNetworkConfig();
		yield return StartCoroutine(remote.Connect(pc.host, pc.port));

		if (remote.Connected()) {
			LoginToServer(remote, user, pwd, first_name, middle_name, last_name, gender, force);
		}
		else {
			++_TryConnect;
			if (_TryConnect <= _TryConnectMax) {
				int round = (int)_TryConnectTime;
				while (round > 0) {
					yield return new WaitForSeconds(1f);
					--round;
				}
				StartCoroutine(ConnectCoroutine(game.Username, game.Password, game.FirstName, game.MiddleName, game.LastName, game.Gender, force));
			} else {
				_ProgressText = null;
				game.DisconnectBox ("ไม่สามารถติดต่อเซิฟเวอร์ได้ ตรวจสอบการเชื่อมต่อ\nแล้วลองใหม่อีกครั้ง");
			}
		}
	}

	private IEnumerator ClearMessageBox() {
		yield return new WaitForSeconds(1f);
		Game.GetInstance().GetUIMessageBox().Clear();
	}

	private void LoginToServer(Remote remote, string user, string pwd, string first_name, string middle_name, string last_name, string gender, int force)
	{
		Game game = Game.GetInstance();

		if (force == 1 && game.GetUIMessageBox().GetVisible()) {
			StartCoroutine(ClearMessageBox());
		}

		_ProgressText = "รอรับข้อมูลจากเซิฟเวอร์";
		Packet packet = remote.GetPacket();

		if (IsGuestLogin()) {

			string bind_username = PlayerPrefs.GetString("GuestUsername", string.Empty);
			if (bind_username.Equals(string.Empty)) {
				packet.SendLoginGuestDevice(user, pwd, first_name, middle_name, last_name, GetPlatform(), force, _ComeFrom);
			} else {
				packet.SendLoginGuestBind(bind_username, user, pwd, first_name, middle_name, last_name, GetPlatform(), force);
			}
		} else {
			packet.SendLogin(user, pwd, first_name, middle_name, last_name, GetPlatform(), gender, force, _ComeFrom);
		}

		GameNetwork.GetInstance().SetRemote(remote, null,
		                                    ()=>
		{
			Game.GetInstance().DoReconnect(0);
		}
		);
		
	}

	public static string GetLoginTypeStr() {
		if (IsGuestLogin()) {
			if (GetPlatform().Equals("android")) {
				return "gp";
			}
			else if (GetPlatform().Equals("ios")) {
				return "gc";
			}
			return "gt";
		}
		else {
			return "fb";
		}
	}

	public static string GetPlatform() {

		string platform = "app";

		#if UNITY_EDITOR || UNITY_WEBPLAYER
		platform = "web"; //test over facebook
		#elif UNITY_ANDROID
		platform = "android";
		#elif UNITY_IPHONE
		platform = "ios";
		#endif

		return platform;
	}

	protected void OnLevelWasLoaded()
	{
		_ProgressText = null;
	}

	public void OnDeepLink()
	{
		FB.GetAppLink(DeepLinkCallback);
	}

	private void DeepLinkCallback(IAppLinkResult response)
	{
		if(response != null && response.RawResult != null && !string.IsNullOrEmpty(response.TargetUrl))
		{
			 print("DeepLinkCallback: " + response.TargetUrl);

			var res = Helper.GetURIParams(response.TargetUrl);
			string request_ids;
			if(res.TryGetValue("request_ids", out request_ids))
			{
				_ComeFrom = ComeFrom.DEEPLINK;
			}
		}
	}
}
