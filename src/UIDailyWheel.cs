/*
 * Runs the daily bonus wheel screen. Init shows the banner and panel, resets the five day markers
 * and the card, lights the current day, starts the Roll and the character animation, and scales
 * the panel in. Update drives the Roll only between Init and Final. DoDailyBonusReward stores
 * cur_select and stops the wheel on that slot after a delay, and DoPlayAnimHappy maps the slot
 * through eight-entry tables to an animation, effect, sound and voice. OnGetReward closes the card
 * and returns the lobby to SceneState.NONE, while Final hides the banner and scales the panel out.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIDailyWheel : MonoBehaviour 
{
	[HideInInspector]
	public GameObject _DailyBonus;

	/// <summary>
	/// Gates Update: Init sets it to true and Final sets it to false, so _Roll.Update runs only
	/// while the screen is up.
	/// </summary>
	private bool _IsRollEvent;

	/// <summary>
	/// The "on" objects of the five day markers, day_1 to day_5. Init turns all of them off and
	/// SetCurDay lights one.
	/// </summary>
	private GameObject[] _CurDay;
	public int cur_day = 0;
	public int cur_select = 0;
	public class DailyData
	{
		public int _Index;
		public int _Select; 
	}
	private GameObject card;

	private Roll _Roll;

	private Animator _Alice;
	private Animator _AliceEffect;
	private UIObjectButton _BGet; 
	/// <summary>
	/// Both tables are indexed by wheel slot, 0 to 7. The first gives the Animator "happy" value;
	/// the second marks which slots play the background effect (1 for slots 1, 4 and 7).
	/// </summary>
	private int[] _AnimNextState = {3,2,3,4,1,4,3,2};
	private int[] _AnimEffectNextState = {0, 1, 0, 0, 1, 0, 0, 1};

	/// <summary>
	/// Slot 4 is the only slot with the jackpot sound. _VoiceReward gives the voice clip for each
	/// slot.
	/// </summary>
	private SoundManager.SFXType[] _SFXReward = {SoundManager.SFXType.PRIZE_NORMAL, SoundManager.SFXType.PRIZE_NORMAL, SoundManager.SFXType.PRIZE_NORMAL, 
												SoundManager.SFXType.PRIZE_NORMAL, SoundManager.SFXType.PRIZE_JACKPOT, SoundManager.SFXType.PRIZE_NORMAL, 
												SoundManager.SFXType.PRIZE_NORMAL, SoundManager.SFXType.PRIZE_NORMAL};
	private SoundManager.GameVoiceType[] _VoiceReward = {SoundManager.GameVoiceType.REWARD2, SoundManager.GameVoiceType.REWARD3, SoundManager.GameVoiceType.REWARD2, 
														SoundManager.GameVoiceType.REWARD1, SoundManager.GameVoiceType.REWARD4, SoundManager.GameVoiceType.REWARD1, 
														SoundManager.GameVoiceType.REWARD2, SoundManager.GameVoiceType.REWARD3};

	public void Init()
	{
		_IsRollEvent = true;
		GameObject bannerObject = GameObject.Find("PRITAZA_SLAVE_Banner");
		if ( bannerObject != null )
		{
			BannerController banner = bannerObject.GetComponent<BannerController>();
			banner.DoShow(true);
		}
		
		_DailyBonus.SetActive(true);

		_CurDay = new GameObject[5];
		for (int i = 0; i < _CurDay.Length; ++i)
		{
			_CurDay[i] = _DailyBonus.transform.Find("day_bonus/day_"+(i+1)+"/on").gameObject;
			_CurDay[i].SetActive(false);
		}
		card = _DailyBonus.transform.Find("card/root").gameObject;
		card.SetActive(false);


		// Without daily data from Game, no day marker is lit and the multiplier text keeps
		// whatever the scene already holds.
		List<UIDailyBonus.DailyData> list = Game.GetInstance().dailyUserData;
		if (list !=null)
		{
			this.SetCurDay(list);
		}

		
		_Roll =  _DailyBonus.transform.Find("daily_wheel/roll").GetComponent<Roll>();
		
		_Roll.Init();


		GameObject Alice =  _DailyBonus.transform.Find("alice_happy").gameObject ;
		if (Alice!=null)
		{
			_Alice = Alice.GetComponent<Animator>();
			// Restarts the animation at normalized time 0 each time the screen opens.
			if (_Alice !=null)
				_Alice.Play(0,-1,0);

		}
		GameObject AliceEffect = _DailyBonus.transform.Find("alice_bg_ef").gameObject;
		if (AliceEffect!=null)
		{
			_AliceEffect =  AliceEffect.GetComponent<Animator>();
			if (_AliceEffect !=null)
			{
				// The background effect stays hidden until DoPlayAnimHappy shows it for a slot
				// whose effect entry is above 0.
				_AliceEffect.gameObject.SetActive(false);
			}
		}

		SoundManager.AddBGM(false);
		SoundManager.PlayAudioClip(SoundManager.GameVoiceType.WELCOME, Camera.main.transform.position, 1f);

		StartCoroutine(BeforStartDaily());
	}
	public void DoPlayAnimAliceGoRoll()
	{
		GameObject Alice =  _DailyBonus.transform.Find("alice_happy").gameObject ;
		if (Alice!=null)
		{
			if (_Alice !=null)
			{
				_Alice.SetBool("go",true);
			}
		}
	}
	public void DoPlayAnimHappy(int reward_index)
	{
		GameObject Alice =  _DailyBonus.transform.Find("alice_happy").gameObject ;
		if (Alice==null)
			return;
		if (_Alice !=null)
		{
			// reward_index must be 0 to 7, the length of every table used here. For example, slot
			// 4 sets happy to 1, shows the effect and plays the jackpot sound.
			int index = _AnimNextState[reward_index];
			_Alice.SetInteger("happy", index);
		}
		GameObject AliceEffect = _DailyBonus.transform.Find("alice_bg_ef").gameObject;
		if (AliceEffect==null)
			return;
		if (_AliceEffect !=null)
		{
			int indexEffect = _AnimEffectNextState[reward_index];
			if ( indexEffect > 0 )
			{
				_AliceEffect.gameObject.SetActive(true);
				_AliceEffect.Play(0,-1,0);
			}
		}

		SoundManager.PlayAudioClip(this._SFXReward[reward_index], Camera.main.transform.position, 1f);
		// The voice clip follows the sound effect half a second later, through PlayVoiceDelay.
		StartCoroutine(PlayVoiceDelay(reward_index));
	}

	 IEnumerator PlayVoiceDelay(int reward_index)
	{
		yield return new WaitForSeconds(0.5f);
		SoundManager.PlayAudioClip(this._VoiceReward[reward_index], Camera.main.transform.position, 1f);
	}

	IEnumerator BeforStartDaily()
	{
		UIAnimateScale ui = _DailyBonus.GetComponent<UIAnimateScale>();
		ui.moveState = UIAnimateScale.MoveState.FORWARD;
		// Waits one frame at a time until UIAnimateScale reports that the forward scale has
		// finished.
		while( !ui.isEnddForward)
			yield return new WaitForEndOfFrame();

		yield return 0;

	}
	
	public void Final()
	{
		SoundManager.AddBGM(false);
		_IsRollEvent = false;
		GameObject bannerObject = GameObject.Find("PRITAZA_SLAVE_Banner");
		if ( bannerObject != null )
		{
			BannerController banner = bannerObject.GetComponent<BannerController>();
			banner.DoShow(false);
		}
		// The panel is deactivated only after the backward scale ends, so the exit animation can
		// play first.
		StartCoroutine(FinalDelay());
	}
	IEnumerator FinalDelay()
	{
		UIAnimateScale ui = _DailyBonus.GetComponent<UIAnimateScale>();
		ui.moveState = UIAnimateScale.MoveState.BACKWARD;
		while( !ui.isEndBackward) 
			yield return new WaitForEndOfFrame();

		_DailyBonus.SetActive(false);
	}

	public void DailyBonusSelect()
	{
		var remote = GameNetwork.GetInstance().GetRemote();
		if (remote != null)
		{
			var packet = remote.GetPacket();
			if (packet != null)
			{
				
				// Only sends a pick request; nothing here spins or stops the wheel. With no remote
				// or no packet, the call does nothing.
				packet.SendDailyBonusSelect();
			}
		}
	}
	/// <summary>
	/// Passing -1 picks a random slot of the eight, 0 to 7 (Random.Range with ints excludes 8).
	/// </summary>
	public void DailyBonusSelectDebug(int index)
	{
		if (index == -1)
			index = UnityEngine.Random.Range(0, 8);
		
		this.DoDailyBonusReward(index);
	}

	public void DoDailyBonusReward(int select)
	{
		this.cur_select = select;
		// The wheel keeps rolling for 3.75 seconds before StopRoll lands it on the chosen slot.
		StartCoroutine(StopRoll(select));

	}
	public void DoDailyReward(int select)
	{
		card.SetActive(true);
		DailyObjectBehaviour dob = card.GetComponent<DailyObjectBehaviour>();
		dob.OpenCard();

	}
	
	IEnumerator DailyBonusReward(int reward)
	{
		yield return new WaitForSeconds(1f);
		UINoticeItem.AddCookie(reward);
	}
	public void ShowGetButton()
	{
		// The button is a new instance moved to z -1050 while keeping its prefab x and y.
		// OnGetReward destroys it.
		GameObject resGet = Instantiate(Resources.Load("DailyBonus/Object/button_get")) as GameObject;

		resGet.transform.position = new Vector3(resGet.transform.position.x, resGet.transform.position.y, -1050);

		_BGet = resGet.GetComponent<UIObjectButton>();
		_BGet.SetOneTimeActive(true);

		_BGet.SetCallBack(OnGetReward, null);
	}

	private void OnGetReward(object[] args)
	{
		Destroy(_BGet.gameObject);

		DailyObjectBehaviour dob = card.GetComponent<DailyObjectBehaviour>();
		dob.CloseCard();

		StartCoroutine(ChangeScene());
	}
	
	public void OnMessageBoxCallback(UIMessageBox box, int button)
	{
		box.Clear();
		// The message box path ends the same way as pressing the get button.
		OnGetReward(null);
	}
	
	IEnumerator ChangeScene()
	{
		GameObject b_daily  = GameObject.Find("ButtonDaily");
		if ( b_daily !=null) 
			Destroy(b_daily, 2);

		yield return new WaitForSeconds(0.5f);

		GameObject obj =Camera.main.gameObject;
		UILobby lobby = obj.GetComponent<UILobby>();
		lobby.ChangeSceneState(UILobby.SceneState.NONE);
	}
	/// <summary>
	/// The current day is the _Index of the first entry with _Select 0; with none, day stays 4, the
	/// last of five markers, which a later day lights too. The multiplier shows day + 1, e.g. index
	/// 2 shows "x 3".
	/// </summary>
	private void SetCurDay(List<UIDailyBonus.DailyData> list)
	{
		int day = 4;
		for (int i = 0; i < list.Count; ++i)
		{
			if (list[i]._Select == 0)
			{
				day = list[i]._Index;
				break;
			}
			
		}


		_CurDay[System.Math.Min(day, _CurDay.Length - 1)].SetActive(true);
		cur_day = day;

		GameObject cross = _DailyBonus.transform.Find("multi/cross").gameObject;
		cross.GetComponent<TMPro.TextMeshPro>().text = "x " + (day + 1);
		// The multiplier board is reset to 0 each time the current day is set.
		WheelMulti.UpdateMultiBoard(0);
	}

	IEnumerator StopRoll(int select)
	{
		yield return new WaitForSeconds(3.75f);

		_DailyBonus.transform.Find("daily_wheel/roll").GetComponent<Roll>().StopRoll(select);
	}

	private void Update()
	{
		if (!_IsRollEvent)
			return;
		_Roll.Update();
	}
}
