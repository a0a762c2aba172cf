/*
 * Runs the play-scene interface for a seated card game. It wires the play, pass, leave and
 * exchange buttons to ControlPlay or to network packets, and it keeps avatars, names and per-round
 * rank lists for the other three seats. It also plays end-of-round rank effects, result coin
 * effects and bonus-multiplier animations as timed coroutines. Seats are addressed by chair, a
 * view-relative index where chair 0 is the local player and chairs 1-3 map to
 * _ObjectSeat[chair-1]; ControlPlay.FindChair and FindSeat convert between room seats and chairs.
 * Rank sounds and bonus visuals are queued in lists, and each list is drained by one coroutine
 * that a flag keeps from starting twice.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class UIPlay : MonoBehaviour
{
	/// <summary>
	/// The continue button appears after a result. The AutoReduceTime countdown on
	/// _TextContinueButton is set when ShowContinueTime shows the button.
	/// </summary>
	[SerializeField] GameObject _ObjectContinueButton = null;
	[SerializeField] UnityEngine.UI.Text _TextContinueButton = null;
	/// <summary>
	/// Shown in the WAITING state only while room.continue_time is above 0; the countdown's
	/// callback hides it again.
	/// </summary>
	[SerializeField] GameObject _ObjectContinueTime = null;
	[SerializeField] UnityEngine.UI.Text _TextContinueTime = null;

	public ControlPlay controlPlay {
		get {
			return _ControlPlay;
		}
	}
	/// <summary>
	/// Static, so consoleStart can be read without an instance; it holds whatever the most recent
	/// Start found.
	/// </summary>
	private static GameObject _ConsoleStart = null;
	/// <summary>
	/// Display labels, eight in all, in the same id order as _BonusImageName.
	/// </summary>
	public static string[] _BonusString = {"เริ่มต้น X",
									"คิง2เกม X",
									"สลาฟ2เกม X",
									"สลาฟเตะคิง X",
									"ไพ่เมื่อจบเกม X",
									"ไพ่ในมือเมื่อจบเกม",
									"ตองมากกว่า1รอบ",
									"โฟร์!! X"};
	/// <summary>
	/// Sprite names under Play/EventIcon, indexed by bonus id 0-7. The debug key draws ids 1-7,
	/// because the int Random.Range excludes its upper bound. BonusVisual checks for the
	/// "slaverepking" entry to queue the special voice.
	/// </summary>
	public static string[] _BonusImageName = {"none",
						     "king2turn",
						     "slave2turn",
						     "slaverepking",
							"lastgame_ex",
							"slave_lastgame_ex",
							"big2turn",
							 "4_ex"};

	/// <summary>
	/// Filled in OnRoomStart from the logged-in user's honor stat.
	/// </summary>
	public int save_my_honor {
		get {
			return _SaveHonor;
		}
		set {
			_SaveHonor = value;
		}
	}

	/// <summary>
	/// Indexed by room seat and written by DoContinueStatus. The array itself is returned, so
	/// callers see later updates.
	/// </summary>
	public int[] continue_satus {
		get {
			return _ContinueStatus;
		}
	}

	private ControlPlay _ControlPlay;
	private GameObject _Play;
	private int _SaveHonor;
	private Sprite _BonusImage;
	/// <summary>
	/// Holds three entries, for chairs 1-3. Chair 0 has no entry; its rank lives in _MyRank and its
	/// objects under "play/0".
	/// </summary>
	private List<ObjectSeat> _ObjectSeat = new List<ObjectSeat>();
	private UIObjectButton _ButtonPlay;
	private UIObjectButton _ButtonPass;
	private UIObjectButton _ButtonSuggest;
	private UIObjectButton _ButtonOut;
	private UIObjectButton _ButtonExchange;
	/// <summary>
	/// Start captures these positions so that DoEnabledConsoleButton can undo the centering done by
	/// DoPassCenter and DoPlayCenter.
	/// </summary>
	private Vector3 _PosPlay = Vector3.zero;
	private Vector3 _PosPass = Vector3.zero;
	private GameObject _BGButton;
	private GameObject _Exchange;
	/// <summary>
	/// Rises by one on each debug B press. The first press gives 1, which goes straight to
	/// DoBonusUI; from the second press (value 2) the value is above 1 and is queued for the
	/// animation.
	/// </summary>
	private int _DebugBonusValue;

	/// <summary>
	/// Z rotations in degrees for the result coin effect, indexed by chair 0-3.
	/// </summary>
	private float[] _EndGameEffRot = { 
		247f,
		104f,
		69f,
		282f
	};
	private int[] _ContinueStatus = new int[Room.MAX_PLAYER];


	/// <summary>
	/// Holds the looping countdown tick while it plays; Update creates it when it finds none.
	/// </summary>
	private AudioSource _ExchangeTimeSound;
	/// <summary>
	/// Holds the local player's ranks, one per finished round, so round r is at index r-1.
	/// </summary>
	private List<string> _MyRank = new List<string>();
	/// <summary>
	/// True while TaskPlaySound is draining _SoundTask; new entries only start a drainer when it is
	/// false.
	/// </summary>
	private bool _IsPlaySound;
	private List<PlaySound> _SoundTask = new List<PlaySound>();
	/// <summary>
	/// Becomes true when a queued slave-replaces-king voice is used. From then on, later-round king
	/// and slave effects load their "_df" variants. OnRoomStart sets it back to false.
	/// </summary>
	private bool _IsSlaveRepKingOn;
	/// <summary>
	/// A one-shot voice override set by BonusVisual and consumed by the next UpdateObjectRank that
	/// plays effects.
	/// </summary>
	private SoundManager.VoiceType _EventBonusVoice = SoundManager.VoiceType.NONE;
	private List<BonusVisualData> _ListBonusVisual = new List<BonusVisualData>();
	/// <summary>
	/// True while BonusVisual is draining _ListBonusVisual.
	/// </summary>
	private bool _isBonusVisualStart;

	/// <summary>
	/// Builds the three remote seat records from the children "1", "2" and "3" under "play", and
	/// hides each avatar until AddSeatData fills that chair.
	/// </summary>
	void Awake()
	{
		_Play = GameObject.Find("play");

		_ObjectSeat.Clear();

		// i runs from 1 to 3, so list index i-1 is the chair number.
		for (int i = 1; i < 4; i++) {
			Transform t = _Play.transform.Find(i.ToString());

			ObjectSeat seat = new ObjectSeat();
			seat._Avatar = t.Find("player").gameObject;

			_ObjectSeat.Add(seat);

			seat._Avatar.SetActive(false);
		}
	}
	
	void Start()
	{
		// Keeps the device screen on for the whole game scene.
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		
		// ControlPlay comes from the main camera. Update and every button callback dereference it,
		// so they depend on Start having run.
		_ControlPlay = Camera.main.GetComponent<ControlPlay>();

		RetrieveFacebookData();

		GameObject o = GameObject.Find("console/bplay");
		_ButtonPlay = o.GetComponent<UIObjectButton>();
		_ButtonPlay.SetCallBack(OnPlay);
		_ButtonPlay.SetOneTimeActive(true);
		
		o = GameObject.Find("console/bpass");
		_ButtonPass = o.GetComponent<UIObjectButton>();
		_ButtonPass.SetCallBack(OnPass);
		_ButtonPass.SetOneTimeActive(true);

		_BGButton = GameObject.Find("console/bg");

		_ConsoleStart = GameObject.Find("console_start");

		o = _ConsoleStart.transform.Find("root/bout").gameObject;
		_ButtonOut = o.GetComponent<UIObjectButton>();
		_ButtonOut.SetCallBack(OnOut);
		_ButtonOut.SetOneTimeActive(true);
		
		o = GameObject.Find("exchange/bchange");
		_ButtonExchange = o.GetComponent<UIObjectButton>();
		_ButtonExchange.SetCallBack(OnExchange);
		_ButtonExchange.SetOneTimeActive(true);
		_ButtonExchange.Hide(false);
		
		_Exchange = GameObject.Find("exchange");
		_Exchange.SetActive(false);
		
		// Both consoles start hidden; UpdateConsoleState below shows the ones the current state
		// needs.
		DoDisableConsoleButton();
		DoDisableConsoleStartButton(false);

		_ObjectContinueButton.SetActive(false);
		_ObjectContinueTime.SetActive(false);
		
		// Run once here so that a scene entered mid-game, or while waiting, gets the right
		// controls at once.
		UpdateConsoleState();
		
		// Read after setup, before any centering call can move the buttons.
		_PosPlay = _ButtonPlay.transform.localPosition;
		_PosPass = _ButtonPass.transform.localPosition;
		
		Game.Instance.AddBarDown();
		UIInfo info = Camera.main.GetComponent<UIInfo>();
		if(info != null)
		{
			info.HideShopButton();
			info.HideHeartButton();
		}
		
		StartCoroutine(AnimIn());
		
		// Chair -1 with time 0 is broadcast to everything under "play" as the starting no-turn
		// values.
		ControlPlay.Dtime dt = new ControlPlay.Dtime();
		dt._Chair = -1;
		dt._Time = 0;
		
		GameObject.Find("play").BroadcastMessage("DoGameTurnEnabled", dt);
		
		Game.Instance.DoScenePlayPendingTask();

		// A pending redeem code opens the settings window on its redeem tab, the same as when
		// focus returns.
		if(Game.GetInstance().IsRedeemCode())
		{
			ResManage.ui_setting.ForceOnSelectTab(UISetting.TabIndex.REDEEM);
			ResManage.ui_setting.Open();
		}
		// OnRoomStart waits one frame before filling the room info.
		StartCoroutine(OnRoomStart());
	}

	private IEnumerator AnimIn()
	{
		// Waits to the end of the first frame before the play-in animation starts.
		yield return new WaitForEndOfFrame();
		Game.Instance.PlayPlayIn();
	}

	public static GameObject consoleStart {
		get {
			return _ConsoleStart;
		}
	}
	/// <summary>
	/// These wrappers pass true to re-arm a button through DoReset, or false to give it the
	/// selected visual.
	/// </summary>
	public void DoEnablePlayButton(bool set)
	{
		DoActiveButton(ref _ButtonPlay, set);
	}
	
	public void DoEnablePassButton(bool set)
	{
		DoActiveButton(ref _ButtonPass, set);
	}
	
	public void DoEnableSuggestButton(bool set)
	{		
	}
	
	public void DoEnableOutButton(bool set)
	{
		DoActiveButton(ref _ButtonOut, set);
	}
	
	public void DoEnableExchangeButton(bool set)
	{
		DoActiveButton(ref _ButtonExchange, set);
	}

	public void DoHidePass()
	{
		_ButtonPass.Hide(false);
	}

	public void DoHidePlay()
	{
		_ButtonPlay.Hide(false);
	}

	public UIObjectButton GetButtonPlay()
	{
		return _ButtonPlay;
	}

	public UIObjectButton GetButtonPass()
	{
		return _ButtonPass;
	}
	
	/// <summary>
	/// Moves the pass button to x = 0 and keeps its y and z, for a layout with one button.
	/// </summary>
	public void DoPassCenter()
	{
		_ButtonPass.transform.localPosition = new Vector3(0, _PosPass.y, _PosPass.z);
	}
	
	public void DoPlayCenter()
	{
		_ButtonPlay.transform.localPosition = new Vector3(0, _PosPlay.y, _PosPlay.z);
	}

	public void DoDisableConsoleButton()
	{
		_BGButton.SetActive(false);
		_ButtonPlay.Hide(false);
		_ButtonPass.Hide(false);
	}
	
	/// <summary>
	/// Shows the turn console and puts both buttons back where Start found them, undoing any
	/// centering.
	/// </summary>
	public void DoEnabledConsoleButton()
	{
		_BGButton.SetActive(true);
		_ButtonPlay.Hide(true);
		_ButtonPass.Hide(true);
		_ButtonPlay.transform.localPosition = _PosPlay;
		_ButtonPass.transform.localPosition = _PosPass;
	}

	/// <summary>
	/// With visual set, the leave button's parent scales out before it is deactivated; without it,
	/// the button is hidden at once.
	/// </summary>
	public void DoDisableConsoleStartButton(bool visual)
	{
		if(visual)
		{
			StartCoroutine(DoDisabledConsoleUI());
		}
		else
		{
			DoDisabledConsoleStart();
		}
		
	}
	
	/// <summary>
	/// Forces the scale animation to BACKWARD on every frame until it reports that the backward
	/// move has ended, and only then deactivates the console.
	/// </summary>
	IEnumerator DoDisabledConsoleUI()
	{
		bool ready = false;
		
		UIAnimateScale anim_scale = _ButtonOut.transform.parent.GetComponent<UIAnimateScale>();
		
		while(!ready) {
			if(anim_scale.moveState != UIAnimateScale.MoveState.BACKWARD)
			{
				anim_scale.moveState = UIAnimateScale.MoveState.BACKWARD;
			}
			
			ready = anim_scale.isEndBackward;
			
			yield return new WaitForEndOfFrame(); 
		}
		
		DoDisabledConsoleStart();
	}
	
	private void DoDisabledConsoleStart()
	{
		_ButtonOut.transform.parent.gameObject.SetActive(false);
		_ButtonOut.Hide(false);
	}
	
	/// <summary>
	/// Shows the leave button's parent and the button itself; the argument does not change what is
	/// shown.
	/// </summary>
	public void DoConnsoleStartOwnerButton(bool go)
	{
		_ButtonOut.transform.parent.gameObject.SetActive(true);
		_ButtonOut.Hide(true);
	}

	public void DoConnsoleStartPlayerButton(bool ready)
	{
		_ButtonOut.transform.parent.gameObject.SetActive(true);
		_ButtonOut.Hide(true);
	}
	
	/// <summary>
	/// A true value calls DoReset and false calls DoVisualSelect. The send callbacks pass true when
	/// a send did not go out, so the player can press again.
	/// </summary>
	private void DoActiveButton(ref UIObjectButton button, bool set)
	{
		if(set)
		{
			button.DoReset();
		}
		else
		{
			button.DoVisualSelect();
		}
	}
	
	private void OnPlay(object[] args)
	{
		// When SendPlay returns false, the button is re-armed; otherwise it stays in its pressed
		// state.
		bool ready = _ControlPlay.SendPlay();
		if(!ready)
		{
			DoEnablePlayButton(true);
		}
	}

	private void OnPass(object[] args)
	{
		bool ready = _ControlPlay.SendSuspend();
		if(!ready)
		{
			DoEnablePassButton(true);
		}
	}

	private void OnSuggest(object[] args)
	{		
		_ControlPlay.DoSuggest();
		DoEnableSuggestButton(true);
	}
	
	/// <summary>
	/// A user who is marked ready is first sent as not ready, and then the seat leave is sent; a
	/// user who is not ready only sends the leave.
	/// </summary>
	private void OnOut(object[] args)
	{
		Game game = Game.GetInstance();
		Room room = game.GetRoom();
		
		int my_seat = room.MySeat;
		User my_user = room.GetSeatUser(my_seat);
		
		Packet packet = GameNetwork.GetInstance().GetRemote().GetPacket();
		
		if(my_user.Ready)
		{			
			packet.SendSeatReady(false);
		}
		
		packet.SendSeatLeave();
	}
	
	/// <summary>
	/// Sends the opposite of the local user's current ready flag.
	/// </summary>
	private void OnUReady(object[] args)
	{
		Game game = Game.GetInstance();
		Room room = game.GetRoom();
		
		int my_seat = room.MySeat;
		User my_user = room.GetSeatUser(my_seat);
		
		Packet packet = GameNetwork.GetInstance().GetRemote().GetPacket();
		packet.SendSeatReady(!my_user.Ready);
	}
	
	private void OnExchange(object[] args)
	{
		bool ready = _ControlPlay.SendExchange();
		if(!ready)
		{
			DoActiveButton(ref _ButtonExchange, true);
		}
	}
	
	void Update()
	{
		if(Game.debug)
			{
			// These debug keys fake a rank for chair 0. Keys 1-5 set round 1 with each rank. E and
			// R set round 2 with king or slave, which takes the later-round effect path that does
			// not fly.
			if(Input.GetKeyDown(KeyCode.Alpha1)) {
				_ControlPlay.round = 1;
				UpdateObjectRank(0, "king", false);
			} else if(Input.GetKeyDown(KeyCode.Alpha2)) {
				_ControlPlay.round = 1;
				UpdateObjectRank(0, "queen", false);
			} else if(Input.GetKeyDown(KeyCode.Alpha3)) {
				_ControlPlay.round = 1;
				UpdateObjectRank(0, "people", false);
			} else if(Input.GetKeyDown(KeyCode.Alpha4)) {
				_ControlPlay.round = 1;
				UpdateObjectRank(0, "vslave", false);
			} else if(Input.GetKeyDown(KeyCode.Alpha5)) {
				_ControlPlay.round = 1;
				UpdateObjectRank(0, "slave", false);
			} else if(Input.GetKeyDown(KeyCode.E)) {
				_ControlPlay.round = 2;
				UpdateObjectRank(0, "king", false);
			} else if(Input.GetKeyDown(KeyCode.R)) {
				_ControlPlay.round = 2;
				UpdateObjectRank(0, "slave", false);
			} else if(Input.GetKeyDown(KeyCode.B)) {
				_DebugBonusValue++;
				DoBonusVisual(UnityEngine.Random.Range(1,8),_DebugBonusValue,0);
			} else if(Input.GetKeyDown(KeyCode.C)) {
				UIResult.TestResult();
			}
		}

        // The countdown runs only while it is non-zero and is clamped at 0, so it stops once it
        // reaches 0. The tick sound is kept in _ExchangeTimeSound while it runs (started again when
        // its clip has played out) and is stopped once the countdown stops.
		if(_ControlPlay.gameState == ControlPlay.GameStateType.PLAYING && _ControlPlay.waitingTime != 0f) {
			_ControlPlay.waitingTime -= Time.deltaTime;

			if(_ExchangeTimeSound == null)
				_ExchangeTimeSound = SoundManager.PlayAudioClip(SoundManager.SFXType.DOWN_TIME, Camera.main.transform.position, 1f, true);

			if(_ControlPlay.waitingTime < 0f)
				_ControlPlay.waitingTime = 0f;

			UpdateExchangeTime();
		} else if(_ExchangeTimeSound != null) {
			Destroy(_ExchangeTimeSound.gameObject);
		}
	}

    void OnApplicationFocus(bool focusStatus)
	{
		if(focusStatus && Game.GetInstance().IsRedeemCode())
		{
			ResManage.ui_setting.ForceOnSelectTab(UISetting.TabIndex.REDEEM);
			ResManage.ui_setting.Open();
		}
	}

	/// <summary>
	/// Rounds the remaining seconds up, so 2.3 shows "3" and 0.01 shows "1"; "0" appears only once
	/// Update has clamped the countdown to 0.
	/// </summary>
	public void UpdateExchangeTime() {
        Transform t = _Exchange.transform.Find("time/root/bar_acc/text");
        TMPro.TextMeshPro text = t.GetComponent<TMPro.TextMeshPro>();

        text.text = Mathf.Ceil(_ControlPlay.waitingTime).ToString();
    }

    private void RetrieveFacebookData()
	{
		Room room = Game.GetInstance().GetRoom();
		if(room != null)
			room.RetrieveFacebookDataAll();
	}

	/// <summary>
	/// Puts " -" after every rank, so ["king","slave"] gives "king -slave -"; an empty list gives
	/// "-".
	/// </summary>
	private string ReadRank(List<string> rank)
	{
		if(rank.Count <= 0)
			return "-";

		string s = string.Empty;
		for(int i = 0; i < rank.Count; i++) {
			s += rank[i] + " -";
		}
		return s;
	}

	/// <summary>
	/// Ends any tutorial, starts the coin effects at once, and opens the result panel after 2.5 s.
	/// </summary>
	public void DoResult(List<Room.Result> result)
	{
		ControlTutorial.end();
		DoVisualBonus(result);
		StartCoroutine(UIResult.Result(result, 2.5f));
	}	
	
	public void DoContinueTime(float time)
	{
		// Uses the same 2.5 s delay as the result panel, so the button appears with it.
		StartCoroutine(ShowContinueTime(2.5f, time));
	}

	IEnumerator ShowContinueTime(float delay, float time)
	{
		yield return new WaitForSeconds(delay);
		
		// Checked after the delay, because the scene or room may have changed while it waited.
		if(!Game.Instance.IsScenePlay())
		{
			yield break;
		}
		Room room = Game.Instance.GetRoom();
		if(room == null)
		{
			yield break;
		}
		
		room.continue_time = time;
		_TextContinueButton.GetComponent<AutoReduceTime>().Set(time, null);
		_ObjectContinueButton.SetActive(true);
	}
	
	public void DoContinueStatus(int seat, int status)
	{
		// seat is a room seat index from 0 to Room.MAX_PLAYER-1.
		_ContinueStatus[seat] = status;

		UIResult.UpdateContinueStatus();
	}
	
	public void DoButtonContinue()
	{
		Remote remote = GameNetwork.GetInstance().GetRemote();
		// Nothing is sent when there is no remote connection.
		if(remote != null)
			remote.GetPacket().SendEndGame(1);
	}
	
	/// <summary>
	/// Three passes start at 0, 0.25 and 0.45 s. Each pass replays every player's coin effect,
	/// which stacks the effect three times.
	/// </summary>
	private void DoVisualBonus(List<Room.Result> result)
	{
		StartCoroutine(AddVisualBonus(result, 0f));
		StartCoroutine(AddVisualBonus(result, 0.25f));
		StartCoroutine(AddVisualBonus(result, 0.45f));
	}

	/// <summary>
	/// Losers' "out" effects start at 0 s and step by 0.2 s. Winners' "in" effects start at 0.75 s
	/// plus 0.2 s for each winner beyond the first. With two winners and one loser, the loser's
	/// starts at 0, and the winners' start at 0.95 and 1.15 s. A result with zero chips gets no
	/// effect.
	/// </summary>
	private IEnumerator AddVisualBonus(List<Room.Result> result, float t) {
		yield return new WaitForSeconds(t);
		float r_in = 0f;
		float r_out = 0f;

		int count_plus = 0;
		for(int i = 0; i < result.Count; i++) {
			if(result[i]._Chip > 0)	
				count_plus++;
		}

		if(count_plus > 0) {
			r_in = 0.75f + (count_plus-1) * 0.2f;
		}

		for(int i = 0; i < result.Count; i++) {
			Room.Result r = result[i];
			int chair = ControlPlay.FindChair(r._Seat);
			float eff_rot = _EndGameEffRot[chair];

			float rs = -999f;
			if(r._Chip > 0) {
				rs = r_in;
				r_in += 0.2f;
				// The "in" effect sits at z -1 and the "out" effect at z 0.
				StartCoroutine(AddResultEffect("Play/Result/bonus_in", eff_rot, -1, rs));
				
			} else if(r._Chip < 0) {
				rs = r_out;
				r_out += 0.2f;
				StartCoroutine(AddResultEffect("Play/Result/bonus_out", eff_rot, 0, rs));
			}

		
		}
	}

	/// <summary>
	/// Each effect is parented to end_game_root, destroyed after 1 s, and plays one coin sound.
	/// </summary>
	private IEnumerator AddResultEffect(string path, float rot, float z, float t) {
		yield return new WaitForSeconds(t);
		GameObject root = GameObject.Find("end_game_root");
		GameObject eff = Instantiate(Resources.Load(path)) as GameObject;
		Destroy(eff, 1f);
		eff.transform.parent = root.transform;
		eff.transform.localPosition = new Vector3(0,0,z);
		eff.transform.localRotation = Quaternion.Euler(0f,0f,rot);

		SoundManager.PlayAudioClip(SoundManager.SFXType.RESULT_COIN, Camera.main.transform.position, 1f);
	}

	public void DoExchange()
	{
		_Exchange.SetActive(true);
		
		SoundManager.PlayAudioClip(SoundManager.SFXType.SWAP_CARD, Camera.main.transform.position, 1f);
		
		UpdateExchangeConsole();
	}

	/// <summary>
	/// An askForCard of 0 or 1 means the local player must hand over cards: 2 for 0 and 1 for 1.
	/// The format puts Helper.RankToString's name in {0} and the count in {1}. Any other value
	/// hides the button and shows the waiting text.
	/// </summary>
	public void UpdateExchangeConsole() {
        string exchange_text = string.Empty;

		if(_ControlPlay.askForCard == 0 || _ControlPlay.askForCard == 1) {
			_ButtonExchange.Hide(true);
			_ControlPlay.CheckExchangeButtonEnabled();

			exchange_text = string.Format("{0} กรุณาแลกไพ่ {1} ใบ", Helper.RankToString(_ControlPlay.askForCard), _ControlPlay.askForCard == 0 ? 2 : 1);
		} else {
			_ButtonExchange.Hide(false);
			exchange_text = "รอแปปนุงน๊าาาา...";
		}
        Transform t = _Exchange.transform.Find("change_card/sw");
        TMPro.TextMeshPro text = t.GetComponent<TMPro.TextMeshPro>();

        text.text = exchange_text;
    }

    /// <summary>
    /// Chair 0 reads _MyRank; other chairs read their seat record.
    /// </summary>
    private List<string> GetRankByChair(int chair) {
		if(chair == 0)
			return _MyRank;

		return GetObjectSeat(chair)._Rank;
	}

	/// <summary>
	/// Clears chairs 1-3, then walks the room seats starting at MySeat, so chair i holds seat
	/// (MySeat + i) % MAX_PLAYER. With MAX_PLAYER 4 and MySeat 2, chairs 1, 2 and 3 get seats 3, 0
	/// and 1. Chair 0, the local player, is skipped.
	/// </summary>
	public void UpdateSeatDataPosition() {
		Room room = Game.GetInstance().GetRoom();
		int iter = room.MySeat;
		
		for(int i = 0; i < Room.MAX_PLAYER; i++) {
			RemoveSeatData(i);
		}

		for(int i = 0; i < Room.MAX_PLAYER; i++) {
			User user = room.GetSeatUser(iter);

			if(user != null && i > 0) {
				AddSeatData(i, user);
			}

			iter = (iter+1) % Room.MAX_PLAYER;
		}
	}

	/// <summary>
	/// Chair 0 is ignored, and chair must be 1-3. The name is refreshed only when the profile is
	/// loaded; the picture is refreshed every time.
	/// </summary>
	public void AddSeatData(int chair, User user)
	{
		if(chair <= 0)
			return;
		
		ObjectSeat seat = _ObjectSeat[chair-1];
		seat._Avatar.SetActive(true);
		seat._User = user;

		if(user.Profile != null) {
			UpdateRemoteData(user.Data.username, user.Profile);
		}
		UpdateRemoteImage(user.Data.username, user.ProfileImage);

		// Both the gear object and everything under "play" get the user id for UpdateGear; a
		// missing receiver is allowed.
		GameObject.Find("gear").SendMessage("UpdateGear", user.Data.user_id, SendMessageOptions.DontRequireReceiver);
		GameObject.Find("play").BroadcastMessage("UpdateGear", user.Data.user_id, SendMessageOptions.DontRequireReceiver);
	}
	
	public void RemoveSeatData(int chair)
	{
		if(chair <= 0)
			return;
		
		ObjectSeat seat = _ObjectSeat[chair-1];
		seat._Avatar.SetActive(false);
		
		// Only the user reference is cleared; the rank list stays on the seat record.
		if (seat._User != null)
		{
			seat._User = null;
		}
	}

	/// <summary>
	/// seat here is a room seat, not a chair.
	/// </summary>
	public void AddSeatUI(int seat)
	{
		// The seats are looked up under the start console, as it is hidden during a game.
		GameObject o = _ConsoleStart.transform.Find("root/seat/" + seat).gameObject;
		SpriteRenderer sr = o.GetComponent<SpriteRenderer>();
		
		string name = "seat_sit";
		
		User me = Game.GetInstance().GetRoom().GetUserOwner();
		User user = Game.GetInstance().GetRoom().GetSeatUser(seat);
		// The owner sprite is used when this seat's user is the room owner returned by
		// GetUserOwner.
		if(me == user)
		{
			name = "seat_sit_owner";
		}
		
		sr.sprite = Resources.Load<Sprite>("Play/UIStart/" + name);
		SeatUIChangeAvarta(user, seat, user.ProfileImage);

		UpdatePlayerInRoom();
	}

	public void RemoveSeatUI(int seat)
	{
		// The seats are looked up under the start console, as it is hidden during a game.
		GameObject o = _ConsoleStart.transform.Find("root/seat/" + seat).gameObject;
		SpriteRenderer sr = o.GetComponent<SpriteRenderer>();
		
		sr.sprite = Resources.Load<Sprite>("Play/UIStart/seat_empty");
		
		User user = Game.GetInstance().GetRoom().GetSeatUser(seat);
		SeatUIChangeAvarta(user, seat, null);


		UpdatePlayerInRoom();
		
	}
	
	/// <summary>
	/// For a seated user, the update goes through a delegate stored on the profile. It is created
	/// on the first call, captures that call's seat, and is reused afterwards. An empty seat is
	/// updated directly.
	/// </summary>
	public void SeatUIChangeAvarta(User user, int seat, Texture tex)
	{
		if (user != null)
		{
			if (user.Profile.updateUIStartImage == null)
			{
				user.Profile.updateUIStartImage =  delegate (Texture t) {
					SeatUIChangeAvarta(seat, t);
				};
			}
			
			user.Profile.updateUIStartImage(tex);
		}
		else
		{
			SeatUIChangeAvarta(seat, tex);
		}
	}
	
	/// <summary>
	/// The texture comes from Helper.GetImageAvatar for whoever now sits in the seat. A missing
	/// avatar object is skipped.
	/// </summary>
	private void SeatUIChangeAvarta(int seat, Texture tex)
	{
		GameObject avatar = GameObject.Find("console_start/root/seat/" + seat+ "/avarta");
		if (avatar == null)
		{
			return;
		}
		
		ClipMesh cm = avatar.GetComponent<ClipMesh>();
		User user = Game.GetInstance().GetRoom().GetSeatUser(seat);
		cm.texture = Helper.GetImageAvatar(user);
	}
	
	private void UpdatePlayerInRoom()
	{
		Room room = Game.GetInstance().GetRoom();
		GameObject bonus_max_pc = GameObject.Find("bonus_menu/root/max_pc");
		TMPro.TextMeshPro text = bonus_max_pc.GetComponent<TMPro.TextMeshPro>();

		// The total is the three remote seats plus the local one, giving for example "2/4".
		text.text = room.GetPlayerCount() + "/" + (_ObjectSeat.Count+1);

	}
	

	/// <summary>
	/// Matches by username and skips empty chairs; returns null when no chair matches.
	/// </summary>
	private ObjectSeat GetObjectSeat(string username) {
		for(int i = 0; i < _ObjectSeat.Count; i++) {
			if(_ObjectSeat[i]._User == null)
				continue;

			if(_ObjectSeat[i]._User.Data.username == username) {
				return _ObjectSeat[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Only chairs 1-3 are valid, because chair 0 has no entry.
	/// </summary>
	public ObjectSeat GetObjectSeat(int chair) 
	{
		return _ObjectSeat[chair-1];
	}
	
	public Vector3 GetMyObjectPos() {
		GameObject g = GameObject.Find("gear");

		if(g == null)
			return Vector3.zero;

		return g.transform.position;
	}

	public void UpdateRemoteImage(string username, Texture tex)
	{
		// Users not seated in chairs 1-3 are ignored. The picture comes from
		// Helper.GetImageAvatar, and ControlActive's ui_color is applied when that component is
		// present.
		ObjectSeat seat = GetObjectSeat(username);

		if(seat == null)
			return;
	
		Transform t = seat._Avatar.transform.Find("avatar");
		if(t != null)
		{
			ClipMesh cm = t.GetComponent<ClipMesh>();
			cm.texture = Helper.GetImageAvatar(seat._User);
			
			ControlActive ca = t.GetComponent<ControlActive>();
			if(ca != null)
			{
				cm.color = ca.ui_color;
			}
		}
	}

	public void UpdateRemoteData(string username, User.UserProfile profile) {
		ObjectSeat seat = GetObjectSeat(username);
		
		if(seat == null)
			return;
		
		TMPro.TextMeshPro text = seat._Avatar.transform.Find("name").GetComponent<TMPro.TextMeshPro>();

		string name = Helper.GetNameFitWidth(profile.first_name, 
				      profile.middle_name,
				      profile.last_name);
		// Falls back to the username when Helper.GetNameFitWidth returns no name.
		if(name == null)
		{
			name = username;
		}

		text.text = name;
	}

	/// <summary>
	/// True once the chair has at least as many recorded ranks as the current round number. In
	/// round 2 with only ["king"] recorded, it returns false.
	/// </summary>
	public bool IsEndInRound(int chair) 
	{
		int round = _ControlPlay.round;
		if(chair == 0) {
			if(_MyRank.Count < round)
				return false;
		} else {
			ObjectSeat seat = GetObjectSeat(chair);
			if(seat._Rank.Count < round)
				return false;	
		}

		return true;

		
	}

	/// <summary>
	/// Appends, so calling it once per round keeps index round-1 in step with the round.
	/// </summary>
	public void UpdateRank(int chair, string rank) {
		
		if(chair == 0){
			_MyRank.Add(rank);
		}else{
			ObjectSeat seat = GetObjectSeat(chair);
			seat._Rank.Add(rank);
		}
	}

	/// <summary>
	/// "big" loads from Rank/Self; "small" or any other size loads from Rank/Remote.
	/// </summary>
	public static Sprite GetRankByName(string size, string rank) {
		if(size == "small")
			return Resources.Load<Sprite>("Rank/Remote/"+ rank);
		else if(size == "big")
			return Resources.Load<Sprite>("Rank/Self/" + rank);

		return Resources.Load<Sprite>("Rank/Remote/"+ rank);
	}
	
	/// <summary>
	/// Sets the large rank sprite on the chair's rank renderer: "play/0/rank" for the local player,
	/// or the avatar's sibling "rank" for others. It then sends Game a disabled ControlActive.Data
	/// for that chair.
	/// </summary>
	private void DoMarkRank(int chair, string rank)
	{
		ControlActive.Data d = new ControlActive.Data();
		d._Chair = chair;
		d._Enabled = false;
		
		Sprite icon = GetRankByName("big", rank);
		if(chair == 0)
		{
			SpriteRenderer sp_rank = GameObject.Find("play/0/rank").GetComponent<SpriteRenderer>();
			sp_rank.sprite = icon;
		}
		else
		{
			ObjectSeat seat = GetObjectSeat(chair);
			SpriteRenderer sp_rank = seat._Avatar.transform.parent.Find("rank").GetComponent<SpriteRenderer>();
			sp_rank.sprite = icon;
		}
		
		Game.Instance.DoGameActiveObject(d);
	}

	/// <summary>
	/// The timeline runs as follows. The first effect (rank + "1" + ex) appears at z -101 unless
	/// ignore1 is set. After 1.25 s it flies to the chair over 0.25 s and shrinks to zero, or, with
	/// no_move, the coroutine just waits 0.25 s. The second effect is then parented under the chair
	/// for 1 s, and after that the rank is marked, about 2.5 s in all. Resources that do not load
	/// are skipped.
	/// </summary>
	private IEnumerator EndEffect(int chair, string rank, string ex, bool ignore1, bool no_move) {
		GameObject obj = GameObject.Find("play/" + chair);
		GameObject effect_obj = null;
		UnityEngine.Object pref;

		if(!ignore1) {
			pref = Resources.Load("Play/Effect/End/" + rank + "1" + ex);
			if(pref != null) {
				effect_obj = Instantiate(pref) as GameObject;
				effect_obj.transform.localPosition = new Vector3(0,0, -100+-1);
			}
		}

		yield return new WaitForSeconds(1.25f);
		
		float max_t = 0.25f;
		
		if(!no_move){
			if(effect_obj != null) {
				
				Vector3 target = _ControlPlay.GetObjectPos(chair);
				Vector3 start = effect_obj.transform.localPosition;
				
				float t = 0f;
				// t is clamped to max_t, so the loop ends exactly at the target with scale 0.
				while(t != max_t) {
					t += Time.deltaTime;					
					
					if(t > max_t)
						t = max_t;

					float nm = t / max_t;

					effect_obj.transform.localPosition = Vector3.Lerp(start, target, nm);

					float scale_nm = (1f-nm);
					effect_obj.transform.localScale = new Vector3(scale_nm, scale_nm, 1f);

					yield return new WaitForEndOfFrame();
				}
				
			}
		}else{
			yield return new WaitForSeconds(max_t);
		}


		DestroyImmediate(effect_obj);

		pref = Resources.Load("Play/Effect/End/" + rank + "2" + ex);
		if(pref != null) {
			effect_obj = Instantiate(pref) as GameObject;
			effect_obj.transform.parent = obj.transform;
			effect_obj.transform.localPosition = new Vector3(0,0, -100+-1);

			Destroy(effect_obj, 1f);
		}

		yield return new WaitForSeconds(1f);
		
		DoMarkRank(chair, rank);
	}

	public void UpdateObjectRank(int chair, string rank , bool resume) {
		// Resumed states, "people", "vslave" and the empty rank used for clearing only set the
		// sprite, with no effect or sound.
		if(resume || rank.Equals("people") || rank.Equals("vslave") || rank.Equals(string.Empty)) {
			DoMarkRank(chair, rank);

		}else {

		SoundManager.SFXType sfx_type = SoundManager.SFXType.NONE;
		SoundManager.VoiceType voice_type = SoundManager.VoiceType.NONE;
		if(rank == "king") {
			sfx_type = SoundManager.SFXType.P_KING;
			voice_type = SoundManager.VoiceType.KING;
		} else if(rank == "queen") {
			sfx_type = SoundManager.SFXType.P_QUEEN;
			voice_type = SoundManager.VoiceType.QUEEN;
		} else if(rank == "people") {
			sfx_type = SoundManager.SFXType.P_PEOPLE;
			voice_type = SoundManager.VoiceType.PEOPLE;
		} else if(rank == "vslave") {
			sfx_type = SoundManager.SFXType.P_VSLAVE;
			voice_type = SoundManager.VoiceType.VSLAVE;
		} else if(rank == "slave") {
			sfx_type = SoundManager.SFXType.P_SLAVE;
			voice_type = SoundManager.VoiceType.SLAVE;
		}

		int voice = Helper.GetVoice(chair);

		// A pending slave-replaces-king voice replaces this rank's voice once and turns on the
		// "_df" effect variant until OnRoomStart.
		if(_EventBonusVoice != SoundManager.VoiceType.NONE) {
			voice_type = _EventBonusVoice;
			_EventBonusVoice = SoundManager.VoiceType.NONE;
			_IsSlaveRepKingOn = true;
		}
		
		// From round 2 on, king and slave stay in place instead of flying. A slave also skips the
		// first effect.
		if(_ControlPlay.round > 1) {
			if(rank.Equals("king") || rank.Equals("slave")) {

				string ex = string.Empty;

				bool ignore1 = false;

				if(_IsSlaveRepKingOn) {
					ex = "_df";
				}

				if(rank.Equals("slave")) {
					ignore1 = true;
				}

				StartCoroutine(EndEffect(chair, rank, ex, ignore1, true));
			} else {
				StartCoroutine(EndEffect(chair, rank, string.Empty, false, false));
			}
		} else {
			StartCoroutine(EndEffect(chair, rank, string.Empty, false, false));
		}
		
		_SoundTask.Add(new PlaySound() {
			_SFX = sfx_type,
			_Voice = voice_type,
			_Character = voice
		});

		// Queues the announcement and starts a drainer only when none is running, so announcements
		// never overlap.
		if(!_IsPlaySound) {
			_IsPlaySound = true;
			StartCoroutine(TaskPlaySound());
		}
		}
	}

	/// <summary>
	/// Plays one queued announcement every 1.5 s, with its effect sound halfway through the voice
	/// clip; a 2 s clip puts the sound at 1 s. No effect sound plays when no voice source is
	/// returned.
	/// </summary>
	private IEnumerator TaskPlaySound() {
		while(_SoundTask.Count > 0) {
			PlaySound sound = _SoundTask[0];
			_SoundTask.RemoveAt(0);

			/*play voice*/
			AudioSource src = SoundManager.PlayAudioClip(sound._Voice, sound._Character, Camera.main.transform.position, 1f);

			/*play sfx*/
			if(src != null)
				StartCoroutine(TaskSFXSound(sound._SFX, src.clip.length * 0.5f));

			yield return new WaitForSeconds(1.5f);
		}

		_IsPlaySound = false;
	}

	private IEnumerator TaskSFXSound(SoundManager.SFXType name , float t) {
		yield return new WaitForSeconds(t);
		SoundManager.PlayAudioClip(name, Camera.main.transform.position, 1f);
	}


	/// <summary>
	/// Marks chairs 0-3 with an empty rank and then resets active state under "play" and "gear".
	/// </summary>
	private void ClearObjectRank()
	{
		for(int i = 0; i < _ObjectSeat.Count+1; i++) {
			UpdateObjectRank(i, string.Empty, false);
		}
		
		GameObject.Find("play").BroadcastMessage("DoGameActiveReset");
		GameObject.Find("gear").BroadcastMessage("DoGameActiveReset");
	}

	/// <summary>
	/// Shows each chair's rank from the previous round. In round 3 it passes 2 and reads index 1;
	/// in round 1 the index is negative and the rank is blank.
	/// </summary>
	public void UpdateAccRank() {
		for(int i = 0; i < _ObjectSeat.Count+1; i++) {
			AddObjectAccRank(i, GetRankByRound(i, _ControlPlay.round-1));
		}
	}

	/// <summary>
	/// Chair i is converted to its room seat before the card count is read.
	/// </summary>
	public void UpdateAccCardCount() {
		for(int i = 0; i < _ObjectSeat.Count+1; i++) {
			AddObjectAccCardCount(i, _ControlPlay.GetSeatCard(ControlPlay.FindSeat(i)));
		}
	}

	private void AddObjectAccRank(int chair, string rank) {
		Sprite icon = GetRankByName("small", rank);
		GameObject play_acc_rank = GameObject.Find("play/" + chair + "/acc/rank");

		if(play_acc_rank != null) {
			SpriteRenderer sprite_rank = play_acc_rank.GetComponent<SpriteRenderer>();
			sprite_rank.sprite = icon;
		}		
	}

	public void AddObjectAccCardCount(int chair, int count) {
		string count_text = count.ToString();
		// -1 shows no number, while the card icon still shows.
		if(count == -1)
			count_text = string.Empty;

		GameObject play_acc_card_o = GameObject.Find("play/" + chair + "/acc/card");
		SpriteRenderer sprite_card = play_acc_card_o.GetComponent<SpriteRenderer>();
		sprite_card.sprite = Resources.Load<Sprite>("Play/card_count");

		GameObject play_acc_card = play_acc_card_o.transform.Find("count").gameObject;
		if(play_acc_card != null) {
			TMPro.TextMeshPro text_card = play_acc_card.GetComponent<TMPro.TextMeshPro>();
			text_card.text = count_text;
		}
		
	}

	private string GetRankByRound(int chair, int round) {
		int i = round-1;
		if(chair == 0) {
			if(i < 0 || _MyRank.Count <= i)
				return string.Empty;

			return _MyRank[i];
		} else {
			if(i < 0 || GetObjectSeat(chair)._Rank.Count <= i)
				return string.Empty;
			
			return GetObjectSeat(chair)._Rank[i];
		}
	}

	public void DoPrepareNewRound()
	{
		// The previous rank is shown before the clear, because ClearObjectRank leaves the rank
		// lists untouched and only blanks the sprites.
		UpdateAccRank();
		ClearObjectRank();
	}

	public void DoEndExchange() {
		_Exchange.SetActive(false);
	}

	/// <summary>
	/// Does nothing without a room, a seated local user, a remote and ControlPlay. WAITING shows
	/// the leave button and, when set, the continue countdown. PLAYING shows the turn console only
	/// on the local player's turn.
	/// </summary>
	public void UpdateConsoleState()
	{
		Game game = Game.GetInstance();
		Room room = game.GetRoom();
		
		if(room != null)
		{
			int my_seat = room.MySeat;
			User my_user = room.GetSeatUser(my_seat);
			
			if(my_user != null)
			{
				Remote remote = GameNetwork.GetInstance().GetRemote();
				if(remote != null && _ControlPlay != null)
				{
					
					ControlPlay.GameStateType state = _ControlPlay.gameState;
					
					switch(state)
					{
					case ControlPlay.GameStateType.WAITING:
						bool owner = room.GetUserOwner() == my_user;
						if(!owner)
						{
							DoConnsoleStartPlayerButton(my_user.Ready);
						}
						else
						{
							DoConnsoleStartOwnerButton(room.GetReadyGo());
						}

						if(room.continue_time > 0)
						{
							_TextContinueTime.GetComponent<AutoReduceTime>().Set(room.continue_time, 
							()=>{
								if(_ObjectContinueTime != null)
								{
									_ObjectContinueTime.SetActive(false);
								}
							});

							_ObjectContinueTime.SetActive(true);
						}
						break;
						
					case ControlPlay.GameStateType.PLAYING:
						
						if(my_seat == _ControlPlay.playingSeat)
						{
							DoEnabledConsoleButton();
							_ControlPlay.CheckPlayButtonEnabled();
						}
						else
						{
							DoDisableConsoleButton();
						}
						
						_ControlPlay.UpdateCardCanPlay();
						
						break;
						
					default:
						break;
					}
				}
			}
		}
	}

	private void DoBonusUI(int bonus_id, int bonus_value) {
		// bonus_id must be 0-7 to index _BonusImageName.
		_BonusImage = Resources.Load<Sprite>("Play/EventIcon/" + _BonusImageName[bonus_id]);

		GameObject obj = GameObject.Find("bonus_menu/root/bonus_value");
		SpriteNumber s = obj.GetComponent<SpriteNumber>();
		s.Set("x" + bonus_value, 1);

		obj = GameObject.Find("bonus_menu/root/bonus_icon");
		SpriteRenderer sp = obj.GetComponent<SpriteRenderer>();
		sp.sprite = _BonusImage;
	}

	/// <summary>
	/// Values above 1 are queued with the voice of the seat's chair and animated in turn. Lower
	/// values update the bonus menu at once, without animation.
	/// </summary>
	public void DoBonusVisual(int bonus_id, int bonus_value, int seat) {
		if(bonus_value > 1) {
			
			_ListBonusVisual.Add(new BonusVisualData(){ id = bonus_id, value = bonus_value, voice = Helper.GetVoice(ControlPlay.FindChair(seat))});

			if(_isBonusVisualStart)
				return;

			StartCoroutine(BonusVisual());

		} else {
			DoBonusUI(bonus_id, bonus_value);
		}


	}

	/// <summary>
	/// Each entry spawns bonus_effect and reveals "x" and then each child of "num", one every 0.2
	/// s. With two digit children, reveals fall at 0, 0.2 and 0.4 s, the effect is destroyed at 3.6
	/// s, and the menu updates at 1.6 s. The next entry starts 1 s later.
	/// </summary>
	private IEnumerator BonusVisual() {
		_isBonusVisualStart = true;
		while(true) {
			if(_ListBonusVisual.Count <= 0) {
				_isBonusVisualStart = false;
				break;
			}

			int id = _ListBonusVisual[0].id;
			int bonus_value = _ListBonusVisual[0].value;
			int voice = _ListBonusVisual[0].voice;

			string number = bonus_value.ToString();
			/* Remove Top Bonus */
			_ListBonusVisual.RemoveAt(0);

			// Sets the one-shot voice override that the next UpdateObjectRank uses.
			if(_BonusImageName[id] == "slaverepking") {
				_EventBonusVoice = SoundManager.VoiceType.SLAVE_REP_KING;
			}

			GameObject obj = Instantiate(Resources.Load("Play/bonus_effect")) as GameObject;
			GameObject bonus = obj.transform.Find("num").gameObject;
			bonus.GetComponent<SpriteNumber>().Set(number, 3);

			List<GameObject> objs = new List<GameObject>();
			GameObject x = obj.transform.Find("x").gameObject;
			objs.Add(x);
			foreach(Transform i in bonus.transform)
			{
				objs.Add(i.gameObject);
			}

			float t = 3f;
			float real_t = 1f;
			float delay = 0.2f;

 			for(int i = 0; i < objs.Count; i++) {
				GameObject g = objs[i];
				g.GetComponent<Renderer>().enabled = false;


				StartCoroutine(DoBonusVisualDelay(g, i*delay));
			}

			t += objs.Count * delay;
			real_t += objs.Count * delay;

			Destroy(obj, t);

			StartCoroutine(DoBonusUIDelay(id, bonus_value, voice, real_t));

			yield return new WaitForSeconds(1f);
		}
	}

	/// <summary>
	/// Scales the menu digits, but not "x", up to 1.5 and back at 3 units per second, about 0.17 s
	/// each way. It then plays the bonus sound and voice and writes the new multiplier and stake.
	/// </summary>
	private IEnumerator DoBonusUIDelay(int bonus_id, int bonus_value, int voice, float t) {
		yield return new WaitForSeconds(t);
		GameObject obj = GameObject.Find("bonus_menu/root/bonus_value");

		float cur_t = 0f;
		float size = 0.5f; 
		float v = 3f;

		while(cur_t != size) {
			cur_t += UnityEngine.Time.deltaTime * v;
			
			if(cur_t >= size)
				cur_t = size;
			
			foreach(Transform s in obj.transform) {
				if(s.name != "x"){
					s.transform.localScale = new Vector3(1+cur_t,1+cur_t, 1f);
				}
			}
			
			yield return new WaitForEndOfFrame();
		}
		
		while(cur_t != 0) {
			cur_t -= UnityEngine.Time.deltaTime * v;
			
			if(cur_t < 0)
				cur_t = 0f;
			
			foreach(Transform s in obj.transform) {
				if(s.name != "x"){
					s.transform.localScale = new Vector3(1+cur_t,1+cur_t, 1f);
				}
			}

			yield return new WaitForEndOfFrame();
		}

		SoundManager.PlayAudioClip(SoundManager.SFXType.BONUS, Camera.main.transform.position, 1);
		SoundManager.PlayAudioClip(SoundManager.VoiceType.BONUS, voice, Camera.main.transform.position, 1);

		DoBonusUI(bonus_id, bonus_value);
		DoUpdateK(bonus_value, true);
	}

	/// <summary>
	/// Shows the stake as room cost times bonus; with no room the cost is 100, so a bonus of 4
	/// shows Helper.Number(400). tran picks the TextMeshTrans component over plain TextMeshPro.
	/// </summary>
	private void DoUpdateK(int bonus, bool tran)  {
		Room room = Game.GetInstance().GetRoom();
		int cost = 100;
		if(room != null)
			cost = room.GetGameCost();

		GameObject k = GameObject.Find("bonus_menu/root/k");
		if(tran) {
			TextMeshTrans t = k.GetComponent<TextMeshTrans>();
			t.text = Helper.Number(cost * bonus);
		} else{
			TMPro.TextMeshPro t = k.GetComponent<TMPro.TextMeshPro>();
			t.text = Helper.Number(cost * bonus);
		}
	}
	
	/// <summary>
	/// Copies the hidden renderer's sprite onto a bonus_anim child and removes the original
	/// SpriteRenderer, so only the animated copy shows.
	/// </summary>
	private IEnumerator DoBonusVisualDelay(GameObject obj, float t) {
		yield return new WaitForSeconds(t);
		GameObject n = Instantiate(Resources.Load("Play/bonus_anim")) as GameObject;  
		SpriteRenderer sp = obj.GetComponent<SpriteRenderer>();
		
		

		n.GetComponent<SpriteRenderer>().sprite = sp.sprite;
		n.transform.parent = obj.transform;

		Destroy(sp);
	}

	public void UpdateRound(int round) {
		Room room = Game.Instance.GetRoom();

		
		if(room == null)
				return;
		
		int round_all = room.GetGameType();

		GameObject obj = GameObject.Find("bonus_menu/root/round");
		TMPro.TextMeshPro t = obj.GetComponent<TMPro.TextMeshPro>();
		// Shows "round/total", with the total taken from room.GetGameType().
		t.text = round + "/" + round_all;
	}

	/// <summary>
	/// After one frame, fills the bonus menu with the base stake (bonus 1), the slot text and the
	/// clipped room name. It then clears the slave-replaces-king flag and records the user's honor.
	/// </summary>
	private IEnumerator OnRoomStart() {
		yield return new WaitForEndOfFrame();
		
		
		Game.UpdateUIInfoData();
		
		Room room = Game.GetInstance().GetRoom();
		
		int slot = 0;
		string name = string.Empty;
		if(room != null)
		{
			slot = room.GetRoomSlot();
			name = room.GetRoomName();
		}
				
		DoUpdateK(1, false);
		
		GameObject obj = GameObject.Find("bonus_menu/root/room_no");
		TMPro.TextMeshPro t = obj.GetComponent<TMPro.TextMeshPro>();
		t.text = RoomObjectBehaviour.GetSlotStr(slot);
		
		obj = GameObject.Find("bonus_menu/root/room_name");
		t = obj.GetComponent<TMPro.TextMeshPro>();
		t.text = name;
		Helper.ClipText(t, 1.7f);
		
		//reset slave
		_IsSlaveRepKingOn = false;
		User user = Game.Instance.GetUser();
		if(user != null)
		{
			save_my_honor = user.Stat.honor;
		}
	}
	
	/// <summary>
	/// Holds one remote chair: its avatar object, the seated user and one rank per finished round.
	/// </summary>
	public class ObjectSeat {
		public GameObject _Empty;
		public GameObject _Avatar;
		public User _User;
		public List<string> _Rank = new List<string>();
	}

	/// <summary>
	/// One queued rank announcement, with an effect sound, a voice and the voice's character index.
	/// </summary>
	public class PlaySound {
		public SoundManager.SFXType _SFX;
		public SoundManager.VoiceType _Voice;
		public int _Character;
	}

	/// <summary>
	/// One queued bonus animation: bonus id, multiplier value and voice character.
	/// </summary>
	public class BonusVisualData {
		public int id;
		public int value;
		public int voice;
	}
}
