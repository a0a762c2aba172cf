/*
 * Runs the lobby screen. Awake finds the lobby and chat roots and wires the quick-join and
 * match-search buttons. Start applies the pending static scene state, then wires the create-room
 * and password dialogs, which stay hidden until CreateRoom or KeyPassword opens them.
 * ChangeSceneState switches between the lobby (Init shows it and plays the intro, Final hides it)
 * and the daily wheel on the main camera. Room create, join and quick-join requests go out through
 * the network remote's Packet, and each send is skipped when no remote exists; a debug-only OnGUI
 * panel lists friends and friend rankings.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UILobby : MonoBehaviour
{
	/// <summary>
	/// Set through initSceneState before this component starts; Start passes it to ChangeSceneState
	/// and then resets it to NONE, so a later lobby start falls back to NONE unless it is set
	/// again.
	/// </summary>
	private static	SceneState	_InitSceneState = SceneState.NONE;
	
	/// <summary>
	/// Update's debug toggle casts 0 and 1 to this enum, so it relies on NONE being 0 and DAILY
	/// being 1.
	/// </summary>
	public enum SceneState {
		NONE,
		DAILY
	}
	
	private GameObject	_Lobby;
	private GameObject	_Chat;
	private UIObjectButton	_ButtonPlay;
	private UIObjectButton	_ButtonMatchSearch;
	
	private SceneState	_SceneState;
	
	private GameObject	_CreateObject;
	private GameObject	_PasswordObject;
	
	private UIObjectButton	_CreateLeft;
	private UIObjectButton	_CreateRight;
	
	private UIObjectButton	_PasswordOK;
	private UIObjectButton	_PasswordClose;
	
	private TMPro.TextMeshPro	_CreateName;
	private TMPro.TextMeshPro	_CreatePassword;
	
	private TMPro.TextMeshPro	_PasswordKey;
	
	private ControlK	_CreateK;
	/// <summary>
	/// Stays -1 until CreateRoom stores a slot, and is sent as it is with SendRoomCreate.
	/// </summary>
	private int		_CreateSlot = -1;
	/// <summary>
	/// Set by KeyPassword; OnPasswordOK looks the room up again by this id before joining.
	/// </summary>
	private	int		_SelectRoomID;
	
	/// <summary>
	/// Static, so the quick tutorial opens at most once per run, however often Init runs.
	/// </summary>
	private static	bool	_IsOpenUIQuickTutor = false;
	/// <summary>
	/// Init sets this before it starts the notice fetch, so the fetch runs at most once per run
	/// unless other code clears the flag.
	/// </summary>
	public	static	bool	_IsOpenUINotice	    = false;
	private	Pritaza.IBundleLoader	_NoticeLoader;
	
	public 	GameObject	lobby
	{
		get {
			return _Lobby;
		}
	}
	
	protected void Awake()
	{
		_Lobby		= GameObject.Find("lobby");
		_Chat		= GameObject.Find("chat");
		
		_ButtonPlay = GameObject.Find("lobby/room_data/button/play_button/play_button").GetComponent<UIObjectButton>();
		_ButtonPlay.SetCallBack(SendRoomQuickJoin, null);
		
		_ButtonMatchSearch = GameObject.Find("lobby/room_data/button/play_button/match_search_button").GetComponent<UIObjectButton>();
		_ButtonMatchSearch.SetCallBack(SendRoomQuickJoinSearch, null);
	}
	
	public static SceneState	initSceneState
	{
		set {
			_InitSceneState = value;
		}
	}
	
	public SceneState 	currentSceneState
	{
		get {
			return _SceneState;
		}
	}
	
	protected void Start()
	{
		// _SceneState starts at its default NONE, so a NONE request calls Init without finalizing
		// the daily wheel.
		ChangeSceneState(_InitSceneState);
		_InitSceneState = SceneState.NONE;
		
		_CreateObject   = GameObject.Find("create_room");
		_PasswordObject = GameObject.Find("password_object");

		GameObject obj = GameObject.Find("create_room/left");
		_CreateLeft = obj.GetComponent<UIObjectButton>();
		_CreateLeft.SetOneTimeActive(true);
		_CreateLeft.SetCallBack(OnCreateLeft, null);
		obj = GameObject.Find("create_room/right");
		_CreateRight = obj.GetComponent<UIObjectButton>();
		_CreateRight.SetOneTimeActive(true);
		_CreateRight.SetCallBack(OnCreateRight, null);

		obj = GameObject.Find("password_object/ok");
		_PasswordOK = obj.GetComponent<UIObjectButton>();
		_PasswordOK.SetCallBack(OnPasswordOK, null);
		obj = GameObject.Find("password_object/close");
		_PasswordClose = obj.GetComponent<UIObjectButton>();
		_PasswordClose.SetCallBack(OnPasswordClose, null);

		obj = GameObject.Find("create_room/name/input");
		_CreateName = obj.GetComponent<TMPro.TextMeshPro>();

		// The saved game_cost becomes the starting index of the K control; without a user it
		// starts at 0.
		int k = 0;
		Game game = Game.GetInstance();
		User user = game.GetUser();
		if (user != null) {
			k = user.Config.game_cost;
		}
		obj = GameObject.Find("create_room/k");
		_CreateK = obj.GetComponent<ControlK>();
		_CreateK.currentIndex = k;
		UpdateCreateKControl();
		
		obj = GameObject.Find("create_room/password/input");
		_CreatePassword = obj.GetComponent<TMPro.TextMeshPro>();

		obj = GameObject.Find("password_object/key/input");
		_PasswordKey = obj.GetComponent<TMPro.TextMeshPro>();

		Game.Instance.AddBarDown();
		
		// The dialogs are hidden only after all their children were found, because GameObject.Find
		// does not return inactive objects.
		_CreateObject.SetActive(false);
		_PasswordObject.SetActive(false);

		UpdatePlayerCount();
		Game.Instance.DoSceneLobbyPendingTask();
		// OnLobbyStart waits for the end of the frame before it fills the room list and the
		// default room name.
		StartCoroutine(OnLobbyStart());
	}
	
	public void UpdatePlayerCount()
	{
		// Does nothing when no player_count object exists.
		GameObject obj = GameObject.Find("player_count");
		if (obj != null) {
			var txt = obj.GetComponent<TMPro.TextMeshPro>();
			txt.text = Helper.Number(Game.Instance.playerCount);
		}
	}

	protected void Update()
	{
		// Debug keys: P flips between NONE and DAILY by casting 1 or 0 to SceneState.
		if (Game.debug == true) {
			if (Input.GetKeyDown(KeyCode.P)) {
				int n = (_SceneState == SceneState.NONE) ? 1 : 0;
				ChangeSceneState((SceneState)n);
			}
			else if (Input.GetKeyDown(KeyCode.E)) {
				SocialManage.DoRequestShareToken();
			}
			else if (Input.GetKeyDown(KeyCode.R)) {
				Game.Instance.ShowReview();
			}
			else if (Input.GetKeyDown(KeyCode.N)) {
			}
			else if (Input.GetKeyDown(KeyCode.C)) {
				UIResult.TestResult();
			}
		}
		// Polled every frame; end_game is cleared before ShowShop, so one set flag opens the shop
		// once.
		if( Game.GetFreeCookie().end_game == 1 ){
			Game.GetFreeCookie().end_game = 0;
			Game.GetFreeCookie().ShowShop();
		}
	}
	/// <summary>
	/// On regaining focus with a pending redeem code, this opens settings on the redeem tab, as the
	/// end of Init does.
	/// </summary>
	private void OnApplicationFocus( bool focusStatus ){
		if (focusStatus && Game.GetInstance().IsRedeemCode()) {
			ResManage.ui_setting.ForceOnSelectTab(UISetting.TabIndex.REDEEM);
			ResManage.ui_setting.Open();
		}
	}
	
	/// <summary>
	/// Toggles the daily event panel by its current active state.
	/// </summary>
	public void OnOpenEvent(object[] args)
	{
		if (!ResManage.ui_daily_event.gameObject.activeSelf)
		{
			ResManage.ui_daily_event.Open();
		}
		else
		{
			ResManage.ui_daily_event.Close();
		}
	}
	
	/// <summary>
	/// Moves cur by point within len and wraps. Example: len 5, cur 4, point 1 gives 0. With cur 0
	/// and point -1, the sum is negative, so cur becomes 5 + -1 = 4. A negative sum gives len +
	/// point whatever cur is, and if len + point is also negative, cur is left unchanged.
	/// </summary>
	public static int GetSelectIndex(int len, ref int cur, int point)
	{
		if (cur + point >= 0) {
			cur = (cur + point) % len;
		}
		else if (len + point >= 0) {
			cur = len + point;
		}
		return cur;
	}

	private void OnCreateClose(object[] args)
	{
		CloseUI(_CreateObject);
	}

	/// <summary>
	/// Create callback handed to UICreateRoom.DoSetUp by CreateRoom. It sends the name from the
	/// ChatInput on the name object, the K index, the password text and the stored slot. It saves
	/// the K index as the user's game_cost so the next Start restores it, and closes the dialog
	/// even when no remote exists.
	/// </summary>
	public void OnCreateCreate(object[] args)
	{
		ChatInput.FocusChat(-1);
		Remote remote = GameNetwork.GetInstance().GetRemote();
		ChatInput name = _CreateName.GetComponent<ChatInput>();
		if (remote != null) {
			print(name.text);
			Packet packet = remote.GetPacket();
			packet.SendRoomCreate(name.text, 0, _CreateK.currentIndex, 0, _CreatePassword.text, _CreateSlot);
			
			User user = Game.Instance.GetUser();
			if (user != null) {
				User.UserConfig userConfig = user.Config;
				userConfig.game_cost = _CreateK.currentIndex;
			}
		}
		CloseUI(_CreateObject);
	}
	
	/// <summary>
	/// Shared close path of the create and password dialogs: unfreezes the ground, resets chat
	/// focus and hides the given object.
	/// </summary>
	private void CloseUI(GameObject obj)
	{
		Game.EnabledFreezeGround(false);
		ChatInput.FocusChat(-1);
		obj.SetActive(false);
	}
	
	private void OnCreateLeft(object[] args)
	{
		// Without gameCost loaded, the arrow buttons change nothing.
		if (Game.GetInstance().gameCost == null) {
			return;
		}
		// The left button moves forward and the right button moves back. UpdateCreateKControl
		// relies on this pairing: the left button marks isMin and the right button marks isMax.
		_CreateK.MoveNext();
		UpdateCreateKControl();
	}
	private void OnCreateRight(object[] args)
	{
		if (Game.GetInstance().gameCost == null) {
			return;
		}
		_CreateK.MovePrevious();
		UpdateCreateKControl();
	}
	/// <summary>
	/// The left button shows as selected while the K control is at its minimum and the right one
	/// while at its maximum; otherwise each is reset. Nothing changes while gameCost is null.
	/// </summary>
	public void UpdateCreateKControl()
	{
		if (Game.GetInstance().gameCost != null) {
			if (_CreateK.isMin) {
				_CreateLeft.DoVisualSelect();
			}
			else {
				_CreateLeft.DoReset();
			}
			if (_CreateK.isMax) {
				_CreateRight.DoVisualSelect();
			}
			else {
				_CreateRight.DoReset();
			}
		}
	}
	
	/// <summary>
	/// Only the length of the typed key is compared with the room's password length. A match sends
	/// the join and closes the dialog; a mismatch sets dialogMessage and keeps it open. If the room
	/// is no longer in the lobby list, nothing happens.
	/// </summary>
	public void OnPasswordOK(object[] args)
	{
		ChatInput.FocusChat(-1);
		RoomLobby room = Game.GetInstance().GetRoomFromLobbyByRoomID(_SelectRoomID);
		if (room != null) {
			if (_PasswordKey.text.Length == room.GetPWDLength()) {
				JoinRoom(_SelectRoomID, _PasswordKey.text);
			}
			else {
				Game.Instance.dialogMessage = "รหัสผ่านไม่ถูกต้องค่ะ";
			}
		}
	}
	
	private void OnPasswordClose(object[] args)
	{
		Game.EnabledFreezeGround(false);
		ChatInput.FocusChat(-1);
		_PasswordObject.SetActive(false);
	}
	
	/// <summary>
	/// Wires the dialog's close and create callbacks, freezes the ground and stores the slot that
	/// OnCreateCreate later sends.
	/// </summary>
	public void CreateRoom(int slot, int special)
	{
		_CreateObject.GetComponent<UICreateRoom>().DoSetUp(special, OnCreateClose, OnCreateCreate);

		Game.EnabledFreezeGround(true);
		_CreateSlot = slot;
		_CreateObject.SetActive(true);
		ChatInput.FocusChat(2);
	}
	
	/// <summary>
	/// Does nothing until Start has found the K control.
	/// </summary>
	public void UpdateCreateK()
	{
		if (_CreateK != null) {
			_CreateK.UpdateGameCost();
		}
	}
	
	/// <summary>
	/// Re-enables this component, so Update and OnGUI run again after Final's view switch.
	/// </summary>
	public void Init()
	{
		enabled = true;

		_Lobby.SetActive(true);
		_Chat.SetActive(true);
		
		if( !_IsOpenUINotice ){
			_IsOpenUINotice = true;
			Cosub.StartCosub(this, NoticeCheckVersion());
		}
		
		StartCoroutine(AnimIn());

		Game.Instance.DoShowReview();

		User user = Game.GetInstance().GetUser();
		// The quick tutorial only opens for users of level 1 or below.
		if (user != null && user.Data.level <= 1 && !_IsOpenUIQuickTutor) {
			_IsOpenUIQuickTutor = true;
			ResManage.ui_quick_tutor.Open();
		}
		
		if (Game.GetInstance().IsRedeemCode())
		{
			ResManage.ui_setting.ForceOnSelectTab(UISetting.TabIndex.REDEEM);
			ResManage.ui_setting.Open();
		}
	}

		
	/// <summary>
	/// Fetches the notice JSON and stops quietly on a request error, a body that is not a JSON
	/// object, or a missing or non-string android entry.
	/// </summary>
	private IEnumerator NoticeCheckVersion()
	{
		var www = new WWW( "https://news.example/game/news188.json" );
		yield return www;
		
		if( string.IsNullOrEmpty( www.error ) == false ){
			yield break;
		}
		
		var json = Pritaza.MiniJSON.jsonDecode( www.text ) as Hashtable;
		if( json == null ){
			yield break;
		}
		var version = json["android"] as string;
		if( version == null ){
			yield break;
		}
		
		// The version string from the JSON becomes part of the redirect path. If the redirect
		// finds no address (its last yield is then its request), NoticeSetup receives a null path.
		var redirect = LoadingController.GetRedirectURL("slave/news188/" + version + "/");
		yield return redirect;
		
		string path = null;
		// The path is taken only when the redirect's last yielded value is a string.
		if( redirect != null && redirect.Current is string ){
			path = redirect.Current.ToString();
		}
		NoticeSetup( path );
	}
	
	/// <summary>
	/// The loader reports the asset names; each name is loaded from the notice bundle and
	/// instantiated when it loads. A null name list loads nothing.
	/// </summary>
	private void NoticeSetup(string path)
	{
		var loader = NoticeBundleLoader.New( path );
		loader.Setup( (string[] assets_name) => {
			if( assets_name != null ){
				for( int i = 0;i < assets_name.Length;i++ ){
					loader.LoadBundle( assets_name[i], "notice", (Object obj) => {
						if( obj != null ){
							Instantiate( obj );
						}
					} );
				}
			}
		} );
	}
	
	/// <summary>
	/// Waits to the end of the frame before LobbyPlayIn, and sets the room_data scale animation to
	/// FORWARD only when its state is not NONE.
	/// </summary>
	private IEnumerator AnimIn()
	{
		yield return new WaitForEndOfFrame();
		
		Game.Instance.LobbyPlayIn();
		
		GameObject obj = GameObject.Find("lobby/room_data");
		if( obj != null ){
			UIAnimateScale anim = obj.GetComponent<UIAnimateScale>();
			if( anim.moveState != UIAnimateScale.MoveState.NONE ){
				anim.moveState = UIAnimateScale.MoveState.FORWARD;
			}
		}
		
	}
	
	/// <summary>
	/// Forces the room_data animation backward, hides the lobby and chat at once, and calls
	/// LobbyPlayOut at the end of the frame.
	/// </summary>
	public void Final()
	{
		GameObject obj = GameObject.Find("lobby/room_data");
		if( obj != null ){
			UIAnimateScale anim = obj.GetComponent<UIAnimateScale>();
			if( anim.moveState != UIAnimateScale.MoveState.BACKWARD ){
				anim.moveState = UIAnimateScale.MoveState.BACKWARD;
			}
		}
		
		_Lobby.SetActive(false);
		_Chat.SetActive(false);
		
		StartCoroutine(AnimOut());
	}
	
	private IEnumerator AnimOut()
	{
		yield return new WaitForEndOfFrame();
		
		Game.Instance.LobbyPlayOut();
	}
	
	/// <summary>
	/// Stores the new state first. For NONE it finalizes and disables the daily wheel only when
	/// leaving DAILY, then calls Init; any other state calls Final, and DAILY then starts the
	/// wheel. A DAILY to DAILY request runs Final and the wheel's Init again.
	/// </summary>
	public void ChangeSceneState(SceneState state)
	{
		SceneState old = _SceneState;
		
		_SceneState = state;
		
		GameObject cameraObj = Camera.main.gameObject;
		if (state == SceneState.NONE) {
			if (old == SceneState.DAILY) {
				UIDailyWheel uiMain = cameraObj.GetComponent<UIDailyWheel>();
				uiMain.Final();
				uiMain.enabled = false;
			}
			
			Init();
		}
		else {
			Final();
			
			if (state == SceneState.DAILY) {
				UIDailyWheel uiMain = cameraObj.GetComponent<UIDailyWheel>();
				uiMain.Init();
			}
		}
	}
	
	private void LobbyPlaying()
	{
	}
	
	private void SendRoomQuickJoinSearch( object[] args )
	{
		ResManage.ui_match_search.Open();
	}
	
	/// <summary>
	/// Sends a quick join only when a user exists, the main camera carries a UILobby and a remote
	/// exists; otherwise the press does nothing.
	/// </summary>
	private void SendRoomQuickJoin(object[] args)
	{
		User user = Game.GetInstance().GetUser();
		if (user != null) {
			GameObject cameraObj = Camera.main.gameObject;
			UILobby uiLobby = cameraObj.GetComponent<UILobby>();
			if (uiLobby != null) {
				Remote remote = GameNetwork.GetInstance().GetRemote();
				if (remote != null) {
					Packet packet = remote.GetPacket();
					packet.SendRoomQuickJoin();
				}
			}
		}
	}
	
	public void JoinRoom(int room_id, string password)
	{
		Remote 	remote 	= GameNetwork.GetInstance().GetRemote();
		// Without a remote nothing is sent, and the password dialog still closes.
		if (remote != null) {
			Packet 	packet 	= remote.GetPacket();
			packet.SendRoomJoin(room_id, password);
		}
		CloseUI(_PasswordObject);
	}
	
	/// <summary>
	/// Opens the password dialog for the given room; OnPasswordOK or OnPasswordClose finishes it.
	/// </summary>
	public void KeyPassword(int room_id)
	{
		Game.EnabledFreezeGround(true);
		_SelectRoomID = room_id;
		
		_PasswordObject.SetActive(true);
		ChatInput.FocusChat(4);
	}
	
	/// <summary>
	/// Refreshes the info data and room list, then prefills the room-name input with the user's
	/// trimmed display name.
	/// </summary>
	private IEnumerator OnLobbyStart()
	{
		yield return new WaitForEndOfFrame();
		Game.UpdateUIInfoData();
		
		Transform room_data = _Lobby.transform.Find("room_data");
		UIRoomLobby room_lobby = room_data.GetComponent<UIRoomLobby>();
		room_lobby.UpdateRoomData();
		
		Game game = Game.GetInstance();
		User user = game.GetUser();
		if (user != null) {
			ChatInput chat = _CreateName.GetComponent<ChatInput>();
			chat.text = user.Data.displayname.Trim();
		}
	}

    // ----------------------------------------
    // Show UIFriendList
    // ----------------------------------------
    private bool		is_show_ui_friend = false;
    private int			tab_friend_index = 0;
    private Vector2		scroll_pos = Vector2.zero;
    
    /// <summary>
    /// Debug only. The social button toggles the panel together with the ground freeze. Both tabs
    /// share scroll_pos, and the view height is 30 per row, never less than 330; for example, 15
    /// rows give 450.
    /// </summary>
    protected	void	OnGUI(){
        if (!Game.debug){
            return;
        }
        if ( GUI.Button(new Rect(500f, Screen.height - 35,100f,30f), "social") ){
			is_show_ui_friend = !is_show_ui_friend;
			Game.EnabledFreezeGround(is_show_ui_friend);
        }
        if (is_show_ui_friend){
			GUIEx.BeginGroup(new Rect(390,160,500,400));
			GUIEx.Box(new Rect(0,0,500,400),"social");
			if (GUIEx.Button(new Rect(5, 30, 100, 30), "Friend")){
				tab_friend_index = 0;
			}
			if (GUIEx.Button(new Rect(110, 30, 100, 30), "Friend Rank")){
				// Rankings are requested only when none have been loaded yet.
				tab_friend_index = 1;
				User user = Game.GetInstance().GetUser();
				if (user != null && user.FriendsRanking == null){
					RequestFriendRanking();
				}
			}
			if (GUIEx.Button(new Rect(215, 30, 100, 30), "Invite")){
			}
			if (tab_friend_index == 0) {
				List<User.FacebookFriend> friends = Game.GetInstance().GetUser().FacebookFriends;
				if (friends != null) {
					float area_height = 330;
					float view_height = friends.Count*30;
					if (view_height > area_height) {
						area_height = view_height;
					}
					scroll_pos = GUI.BeginScrollView (new Rect(0,60,500,330), scroll_pos, new Rect(0, 0, 480, area_height));
					for (int u=0; u < friends.Count; ++u){
						GUIEx.Label(new Rect(5,u*30,480,30), "("+(u+1)+") ID: "+friends[u]._ID+" Name: "+friends[u]._Name);
					}
					GUI.EndScrollView();
				}
			}
			else if (tab_friend_index == 1){
				List<User.UserRanking> rankings = Game.GetInstance().GetUser().FriendsRanking;
				if (rankings != null){					
					float area_height = 330;
					float view_height = rankings.Count*30;
					if (view_height > area_height) {
						area_height = view_height;
					}
					scroll_pos = GUI.BeginScrollView (new Rect(0,60,500,330), scroll_pos, new Rect(0, 0, 480, area_height));
					for (int u=0; u < rankings.Count; ++u){
						GUIEx.Label(new Rect(5,u*30,480,30), "("+(u+1)+") Name: "+GetFriendName(rankings[u]._Username)+" Honor: "+rankings[u]._Honor);
					}
					GUI.EndScrollView();
				}
			}
			
			GUIEx.EndGroup();
		}
	}
	
	/// <summary>
	/// Returns the user's own display name for their username; otherwise it looks for a friend
	/// whose _ID matches, and returns null when there is no friend list or no match.
	/// </summary>
	public static string GetFriendName(string username)
	{
		User user = Game.GetInstance().GetUser();
		if (user.Data.username == username) {
			return user.Data.displayname;
		}
		
		List<User.FacebookFriend> friends = user.FacebookFriends;
		if (friends == null) {
			return null;
		}
		for (int u=0; u < friends.Count; ++u){
			if (friends[u]._ID == username){
				return friends[u]._Name;
			}
		}
		return null;
	}
	
	/// <summary>
	/// Sends the user's own ranking request first, then the friend requests through a coroutine on
	/// Game.getMain(), because this static method has no component of its own to run it.
	/// </summary>
	public static void RequestFriendRanking()
	{
		var my_user_info = Game.GetInstance().GetUser();
		if (GameNetwork.GetInstance().GetRemote() == null) {
			return;
		}
		GameNetwork.GetInstance().GetRemote().GetPacket().SendRequestFriendRanking (my_user_info.Data.username);

		List<User.FacebookFriend> friends = Game.GetInstance().GetUser().FacebookFriends;
		if (friends == null || GameNetwork.GetInstance().GetRemote().GetPacket() == null) {
			return;
		}

		Game.getMain().StartCoroutine(SendRequestFriendsRanking(friends));
	}

	/// <summary>
	/// Requests rankings only for friends flagged PLAYED or PLAYED_HIDE, waiting 0.1 s after each;
	/// three such friends are sent at about 0, 0.1 and 0.2 s.
	/// </summary>
	private static IEnumerator SendRequestFriendsRanking(List<User.FacebookFriend> friends){

		for (int u=0; u < friends.Count; ++u) {
		
			if (friends[u]._Flag == User.FacebookFriend.FilterMode.PLAYED ||
				friends[u]._Flag == User.FacebookFriend.FilterMode.PLAYED_HIDE) {
					GameNetwork.GetInstance().GetRemote().GetPacket().SendRequestFriendRanking (friends[u]._ID);
					yield return new WaitForSeconds(0.1f);
			}
		}
	}
}
