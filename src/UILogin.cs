/*
 * Builds the login screen from a prefab at startup, wires its buttons, and on Play sends the
 * player to Facebook login, guest login or a choice popup. Awake caches the login controller that
 * the handlers call. Start sets the Play sprite and the logout button state from the saved
 * username and the platform. When Facebook login is in use, Play first only shows a wait message,
 * and WaitForFBinit switches it to DoLoginAlt once the SDK is ready.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;

using UnityEngine.UI;

using Facebook.Unity;

public class UILogin : MonoBehaviour {
	LoginController 	_LoginController;

	UIObjectButton 		_BLogin;
	UIObjectButton 		_BCom;
	UIObjectButton 		_BHelp;
	UIObjectButton 		_BSetting;
	UIObjectButton 		_BLogout;

	UIObjectButton 		_BBugReport;

	protected void Awake()
	{
		_LoginController = Game.getLoginController();

	}

	protected void Start()
	{

		Game.Instance.server_command.Do();
		Game.Instance.AddBarDown();

		string path = "login_mobile";

		GameObject root = (GameObject)Instantiate(Resources.Load("Login/" + path));
		// The rename matters because GetAvatar looks the avatar up by the path
		// "login/root/bg_ui/avatar".
		root.name = "login";

		Transform tsf;

		tsf = root.transform.Find("root/bg_ui/play");
		_BLogin = tsf.GetComponent<UIObjectButton>();
		_BLogin.SetOneTimeActive(true);
		// While the Facebook SDK is not yet initialized, Play only shows a wait message;
		// WaitForFBinit replaces this callback later.
		if(LoginController.UseFacebookLogin())
		{
			if (!FB.IsInitialized) 
			{
				_BLogin.SetCallBack(DoLoginWait);
			}
			else
			{
				_BLogin.SetCallBack(DoLoginAlt);
			}
		}
		else
		{
			_BLogin.SetCallBack(DoLoginAlt);
		}

		Image play_image = _BLogin.GetComponent<Image>();
		play_image.sprite = Resources.Load<Sprite>("Login/play");

		tsf = root.transform.Find("root/bg_bar/help");
		_BHelp = tsf.GetComponent<UIObjectButton>();
		_BHelp.SetCallBack(doHelp);

		tsf = root.transform.Find("root/bg_bar/setting");
		_BSetting = tsf.GetComponent<UIObjectButton>();
		_BSetting.SetCallBack(doSetting);

		tsf = root.transform.Find("root/bg_bar/bug_report");
		_BBugReport = tsf.GetComponent<UIObjectButton>();
		_BBugReport.SetCallBack(OnBug);

		tsf = root.transform.Find("root/bg_ui/comunity");
		_BCom = tsf.GetComponent<UIObjectButton>();
		_BCom.SetCallBack(doComunity);

		tsf = root.transform.Find("root/bg_bar/exit");
		_BLogout = tsf.GetComponent<UIObjectButton>();
		_BLogout.SetCallBack(doLogout);

		// Setting transform.parent keeps the world position, so each link button's prefab
		// localPosition is saved first and restored after reparenting under bottom_menu/left.
		GameObject bottom_left = GameObject.Find("bottom_menu/left");
		GameObject asset_ins = (GameObject)Instantiate(Resources.Load("selderio"));
		asset_ins.name = "selderio";

		Vector3 pos = asset_ins.transform.localPosition;
		asset_ins.transform.parent = bottom_left.transform;
		asset_ins.transform.localPosition = pos;
		asset_ins.GetComponent<UIObjectButton>().SetCallBack(OnSeldeRio);
    
		asset_ins = (GameObject)Instantiate(Resources.Load("valtanor"));
		asset_ins.name = "valtanor";

		pos = asset_ins.transform.localPosition;
		asset_ins.transform.parent = bottom_left.transform;
		asset_ins.transform.localPosition = pos;
		asset_ins.GetComponent<UIObjectButton>().SetCallBack(OnValtanor);
      
		asset_ins = (GameObject)Instantiate(Resources.Load("omg"));
		asset_ins.name = "omg";

		pos = asset_ins.transform.localPosition;
		asset_ins.transform.parent = bottom_left.transform;
		asset_ins.transform.localPosition = pos;
		asset_ins.GetComponent<UIObjectButton>().SetCallBack(OnOMG);

		string platform = LoginController.GetPlatform();
		string user_name = PlayerPrefs.GetString("LoginUsername", string.Empty);
		bool load_fb_image = false;
		// Outside web, having no saved username counts as logged out, and the logout button is
		// then shown selected and made non-interactive.
		if(!user_name.Equals(string.Empty) || platform.Equals("web"))
		{
			// On web the Facebook path is always taken, even when the guest flag is set; elsewhere
			// only when Facebook login is in use, as DoLoginAlt decides.
			if(platform.Equals("web") || LoginController.IsUserFacebookLogin())
			{
				play_image.sprite = Resources.Load<Sprite>("Login/play_facebook");

				load_fb_image = true;
				LoadFacebookImage(user_name);
			}
			else
			{
				if(platform.Equals("android"))
				{
					play_image.sprite = Resources.Load<Sprite>("Login/play_gpgs");
				}
				else if(platform.Equals("ios"))
				{
					play_image.sprite = Resources.Load<Sprite>("Login/play_gamecenter");
				}

				GameSocialController.TryUpdateGuestLoginTexture();
			}
		}
		else
		{
			_BLogout.SetOneTimeActive(true);
			_BLogout.DoVisualSelect();
			Button logout = _BLogout.GetComponent<Button> ();
			logout.interactable = false;
		}

		StartCoroutine (VoiceIntro ());

		// The wait coroutine runs only when Facebook login is in use, so load_fb_image has no
		// effect otherwise.
		if (LoginController.UseFacebookLogin()) 
		{
			print("WaitForFBinit Start");
			StartCoroutine(WaitForFBinit(load_fb_image, user_name));
		}
	}

	/// <summary>
	/// Waits until the end of the frame, then plays the welcome voice with the stored Voice
	/// preference (0 when unset) at the main camera's position.
	/// </summary>
	IEnumerator VoiceIntro()
	{
		yield return new WaitForEndOfFrame ();

		int voice = PlayerPrefs.GetInt ("Voice", 0);
		SoundManager.PlayAudioClip(SoundManager.VoiceType.WELCOME, voice, Camera.main.transform.position, 1 );
		
	}

	/// <summary>
	/// Returns the screen to its logged-out look: the ground freeze is turned off, progress is
	/// removed, Play is reset and the default avatar is shown.
	/// </summary>
	public void Reset()
	{
		Game.EnabledFreezeGround(false);
		Game.Instance.RemoveProgress();

		ResetLoginButton ();

		UpdateLoginAvatar (null);
	}

	void OnSeldeRio(params object[] args){
		Application.OpenURL ("https://links.example/studio.php");
	}
	void OnValtanor(params object[] args){
		Application.OpenURL ("https://links.example/partner1.php");
	}
	void OnOMG(params object[] args){
		Application.OpenURL ("https://links.example/partner2.php");
	}

	void OnBug(params object[] args){
		Game.Instance.DoOpenURLBugReport ();
	}

	/// <summary>
	/// Only resets the logout button and shows the default avatar; the Facebook picture is
	/// requested in WaitForFBinit when load_fb_image is set.
	/// </summary>
	protected void LoadFacebookImage(string user_name) 
	{
		_BLogout.DoReset();
		UpdateLoginAvatar(null);
	}

	/// <summary>
	/// Polls every frame until FB.IsInitialized, then points Play at DoLoginAlt, passes any deep
	/// link to the controller and, for a Facebook user, builds a User from the saved username and
	/// asks it to retrieve its image.
	/// </summary>
	IEnumerator WaitForFBinit(bool load_fb_image, string user_name) 
	{
		while(!FB.IsInitialized)
		{
			yield return new WaitForEndOfFrame();
		}


		if (_BLogin != null)
			_BLogin.SetCallBack(DoLoginAlt);
		
		_LoginController.OnDeepLink();
		
		if(load_fb_image)
		{
			User fb_user = new User(new User.UserData() { username = user_name });
			fb_user.RetrieveFacebookImage(this, null);
		}
		print("WaitForFBinit Complete");
	}

	/// <summary>
	/// A null texture falls back to the default avatar. The texture is cast to Texture2D and
	/// becomes a sprite that covers all of it, with a centred pivot. If the avatar object is
	/// absent, nothing happens.
	/// </summary>
	public void UpdateLoginAvatar(Texture tex)
	{
		Image icon = GetAvatar ();

		if (icon == null) {
			return;
		}
		if (tex == null) {
			tex = Game.defaultAvatarTexture;
		}

		icon.sprite = Sprite.Create
				(
					(Texture2D)tex,
					new Rect (0f, 0f, tex.width, tex.height),
					new Vector2 (0.5f, 0.5f)
				);
	}

	public Image GetAvatar()
	{
		GameObject obj = GameObject.Find("login/root/bg_ui/avatar");
		if(obj == null)
		{
			return null;
		}
		return obj.GetComponent<Image>();
	}

	/// <summary>
	/// Resets Play so it can be pressed again and shows a waiting dialog.
	/// </summary>
	public void DoLoginWait(params object[] args)
	{
		_BLogin.DoReset();

		Game.Instance.DoDialogMessage("กำลังกำหนดค่าตั้งต้น\nรอสักครู่นะคะ");
	}

	/// <summary>
	/// Web always uses Facebook. Elsewhere, when there is a saved username or Facebook login is not
	/// in use, Facebook is chosen only if it is in use and the guest flag is off; otherwise guest
	/// is chosen. Example: on android with no saved username and Facebook in use, none of these
	/// cases applies, so the popup opens.
	/// </summary>
	public void DoLoginAlt(params object[] args)
	{
		string platform = LoginController.GetPlatform();
		string user_name = PlayerPrefs.GetString("LoginUsername", string.Empty);

		if(!user_name.Equals(string.Empty) || platform.Equals("web") || !LoginController.UseFacebookLogin())
		{
			if(platform.Equals("web"))
			{
				DoLoginFaceBook(args);
			}
			else
			{
				if(LoginController.UseFacebookLogin() && !LoginController.IsGuestLogin())
				{
					DoLoginFaceBook(args);
				}
				else
				{
					DoLoginGuest(args);
				}
			}
		}
		else
		{
			OpenPopupLogin();
		}
	}

	public void ResetLoginButton()
	{
		if (_BLogin != null) {
			_BLogin.DoReset ();
		}
	}

	/// <summary>
	/// Relies on the implicit bool conversion of UnityEngine.Object, which is true when an object
	/// named popup_login is found.
	/// </summary>
	public bool IsPopupLoginExists(){
		return GameObject.Find ("popup_login");
	}

	/// <summary>
	/// At most one popup exists at a time. Its buttons route through DoLoginFaceBook and
	/// DoLoginGuest, which close it and turn the ground freeze off again.
	/// </summary>
	void OpenPopupLogin(){
		if (IsPopupLoginExists ())
			return;
				GameObject popup_obj = (GameObject)Instantiate (Resources.Load ("Login/popup_login"));
				popup_obj.name = "popup_login";
				popup_obj.transform.Find ("root/facebook").GetComponent<UIObjectButton> ().SetCallBack (DoLoginFaceBook);
				popup_obj.transform.Find ("root/guest").GetComponent<UIObjectButton> ().SetCallBack (DoLoginGuest);
				Game.EnabledFreezeGround (true);
	}
	public void ClosePopupLogin()
	{
		GameObject popup_obj = GameObject.Find("popup_login");
		if(popup_obj == null)
		{
			return;
		}

		Destroy(popup_obj);

		Game.EnabledFreezeGround(false);
	}

	void DoLoginFaceBook(params object[] args)
	{
		ClosePopupLogin();
		DoLogin("facebook");
	}

	void DoLoginGuest(params object[] args)
	{
		ClosePopupLogin();
		DoLogin("guest");
	}

	void doComunity(params object[] args)
	{
		Game.Instance.DoOpenURLFacebookFanpage();
	}

	void doHelp(params object[] args)
	{
		ResManage.ui_tutorial.Open();
	}

	void doSetting(params object[] arg)
	{
		ResManage.ui_setting.Open();
	}

	/// <summary>
	/// Disables the logout button the same way Start does, logs out through the controller, resets
	/// the screen, restores the plain Play sprite and then clears Info.
	/// </summary>
	void doLogout(params object[] arg)
	{
		_BLogout.SetOneTimeActive(true);
		_BLogout.DoVisualSelect();
		Button logout = _BLogout.GetComponent<Button> ();
		logout.interactable = false;

		DoLogout();
		Reset();

		Image play_image = _BLogin.GetComponent<Image>();
		play_image.sprite = Resources.Load<Sprite>("Login/play");
		Info.Clear();

	}

	void DoLogin(string mode)
	{
		_LoginController.DoLogin(mode);
	}

	void DoLogout(){

		_LoginController.DoLogout ();

	}
	
	/// <summary>
	/// The Menu key toggles the settings panel, and ResManage.CloseAllUI is called before the panel
	/// opens.
	/// </summary>
	protected void Update()
	{
		if(Input.GetKeyDown(KeyCode.Menu))
		{
			if(!ResManage.ui_setting.isActiveAndEnabled)
			{
				ResManage.CloseAllUI();
				ResManage.ui_setting.Open();
			}
			else
			{
				ResManage.ui_setting.Close();
			}
		}
	}
}
