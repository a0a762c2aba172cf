/*
 * Runs the daily bonus screen: Init shows the banner, activates the background, marks today's day
 * and waits for the background's forward scale before starting ControlDaily. Picking a card either
 * sends a packet or, offline, picks a random card on day 0. DoDailyOpenCard reveals the amount
 * from _DailyData and announces it after 1 s. The get button keeps the card and returns the lobby
 * to state NONE, and Final plays the background backward and hides it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIDailyBonus :  MonoBehaviour 
{
	/// <summary>
	/// One row per day and one column per card; the row count also bounds the day chosen in
	/// UpdateSelect and the rows drawn there and in the debug GUI.
	/// </summary>
	private List<int[]> _DailyData = new List<int[]> 
	{
		new int[] { 200, 400, 600, 800, 1000, 1200, 1400, 1600 }, 
		new int[] { 1200, 1400, 1600, 1800, 2000, 2200, 2400, 2600 }, 
		new int[] { 2200, 2400, 2600, 2800, 3000, 3200, 3400, 3600 }, 
		new int[] { 3200, 3400, 3600, 3800, 4000, 4200, 4400, 4600 }, 
		new int[] { 4500, 5000, 5500, 6000, 6500, 7000, 7500, 8000 }, 
	} ;

	private GameObject _DailyEffect ;
	private GameObject _BGObject ;
	private GameObject selected ;
	
	private UIObjectButton _BGet ;

	void Awake()
    {
	}

	public void Init()
	{
		GameObject bannerObject = GameObject.Find("PRITAZA_SLAVE_Banner");
		if ( bannerObject != null) 
		{
			BannerController con = bannerObject.GetComponent<BannerController> () ;
			con.DoShow(true);
		}

		_DailyEffect = GameObject.Find("daily_effect");
		_BGObject = _DailyEffect.transform.Find("bg").gameObject;
        _BGObject.SetActive(true);

		UpdateSelect();

		StartCoroutine(BeforStartDaily());
	}

	/// <summary>
	/// Polls every frame until the background's forward scale ends, so ControlDaily starts only
	/// after the background is fully shown.
	/// </summary>
	private IEnumerator BeforStartDaily()
    {
        UIAnimateScale ui = _BGObject.GetComponent<UIAnimateScale>();
        ui.moveState = UIAnimateScale.MoveState.FORWARD;
        while (!ui.isEnddForward)
        {
            yield return new WaitForEndOfFrame();
        }
        ControlDaily con = GameObject.Find("daily_effect/root/node").GetComponent<ControlDaily>();
        con.Init();
		yield return 0;
	}

	public void Final()
    {
		GameObject bannerObject = GameObject.Find("PRITAZA_SLAVE_Banner");
		if ( bannerObject != null) 
		{
			BannerController banner = bannerObject.GetComponent<BannerController> () ;
			banner.DoShow(false);
		}

        ControlDaily con = GameObject.Find("daily_effect/root/node").GetComponent<ControlDaily>();
        con.Final();
        StartCoroutine(FinalDelay());
	}

	/// <summary>
	/// Waits for the backward scale to finish before deactivating the background.
	/// </summary>
	IEnumerator FinalDelay()
    {
        UIAnimateScale ui = _BGObject.GetComponent<UIAnimateScale>();
        ui.moveState = UIAnimateScale.MoveState.BACKWARD;
        while (!ui.isEndBackward)
        {
            yield return new WaitForEndOfFrame();
        }
        _BGObject.SetActive(false);
	}

	void UpdateSelect()
    {
		// The day shown is the one after the last day with a nonzero _Select, clamped to the last
		// entry and to the reward rows; with none selected (or no entries) it becomes day 0.
		int selected_index = -1 ;
		
		Game game = Game.GetInstance () ;
		List<DailyData> d = game.dailyUserData ;
		if(d != null)
		{
			// The last nonzero entry wins. For example, with 3 entries and picks at 0 and 1 the
			// index becomes 1, then 2; with picks at all 3 it becomes 3 and is clamped to 2.
			for(int i=0; i<d.Count; i++)
			{
				if(d[i]._Select != 0)
					selected_index = i ;
			}
			selected_index ++ ;
			if(selected_index >= d.Count)
				selected_index = d.Count - 1 ;
			selected_index = System.Math.Max(0, System.Math.Min(selected_index, _DailyData.Count - 1)) ;
		}
		else
		{
			// New User
			selected_index = 0 ;
		}

		GameObject obj = GameObject.Find("daily_effect/bg/selected" + selected_index) ;
		// A fresh marker from Resources is parented under the chosen day's slot and centred there.
		selected = Instantiate(Resources.Load("DailyBonus/selected")) as GameObject;
		selected.transform.parent = obj.transform ;
		selected.transform.localPosition = Vector3.zero;

		// update
		string p = "actived" ;
		// p only changes at or after the selected day, so with day index 2 the sprites are
		// day1_actived, day2_actived, day3_active, day4_unactive and day5_unactive.
		for(int i=0; i<_DailyData.Count; i++)
		{
			GameObject g = GameObject.Find("daily_effect/bg/selected" + i + "/reward") ;
			if(i == selected_index)
				p = "active" ;
			else if(i > selected_index)
				p = "unactive" ;
			g.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("DailyBonus/Reward/day" + (i + 1) + "_" + p) ;
		}
	}

	void OnGUI () 
	{
		if (Game.debug) 
		{
			GUIEx.InBound();
			GUI.depth = -1;
			
			Game game = Game.GetInstance () ;
			List<DailyData> d = game.dailyUserData ;
			
			GUIEx.Box(new Rect(5f, 200f, 400f, 180f), "รางวัล") ;
			for (int i=0; i<_DailyData.Count; i++)
			{
				string str = "Day " + (i + 1) + ":" ;
				int[] cost = _DailyData[i] ;
				for(int j=0; j<cost.Length; j++)
				{
					int c = cost[j] ;
					// Rows past the end of dailyUserData show no pick; _Select is 1-based, 0 meaning
					// not picked.
					if(d != null && i < d.Count && d[i]._Select != 0 && d[i]._Select - 1 == j)
					{
						str += " [" + c + "]" ;
					}
					else
					{
						str += " " + c ;
					}
				}
				GUIEx.Label(new Rect(10f, 235 + i * 30, 400, 30), str);
			}
			GUIEx.OutBound();
		}
	}

	public void DailyBonusSelect()
	{
		// select
		Remote remote = GameNetwork.GetInstance().GetRemote();
		if (remote != null)
		{
			Packet packet = remote.GetPacket() ;
			if(packet != null)
				packet.SendDailyBonusSelect() ;
		}
		else
		{
			// offline
			int n = UnityEngine.Random.Range(0, _DailyData[0].Length) ;
			DoDailyBonusReward(0, n) ;
		}
		return ;
	}

	public void DoDailyBonusReward(int index, int select)
	{
		ControlDaily con = GameObject.Find("daily_effect/root/node").GetComponent<ControlDaily>();
		con.SetIndex(index, select);
	}

	public void DoDailyOpenCard(int index, int select)
	{
		ControlDaily con = GameObject.Find("daily_effect/root/node").GetComponent<ControlDaily>();
		// The same index and select pick both the revealed amount and the announced amount.
		con.OpenCard(_DailyData[index][select]);
		StartCoroutine(DailyBonusReward(_DailyData[index][select])) ;
	}

	IEnumerator DailyBonusReward(int reward)
	{
		// The announcement is queued 1 s after the card opens, then an announce attempt is made.
		yield return new WaitForSeconds (1f) ;
		
		Game.announceList.Add (new Game.AnnounceData () {
			_Message = string.Format("คุณได้รับรางวัล {0} คุกกี้", reward),
			_Channel = Game.AnnounceChannel.SYSTEM,
		});
		Game.DoTryAnounce (false);
	}

	public void ShowGetButton()
    {
        // The button is created at a fixed world position and set to one-time activation.
        GameObject g = Instantiate(Resources.Load("DailyBonus/Object/button_get"), new Vector3(0f, -1.65f, -50f), Quaternion.identity) as GameObject;
        _BGet = g.GetComponent<UIObjectButton>() ;
		_BGet.SetOneTimeActive(true);
		_BGet.SetCallBack(OnGetReward);
	}

	void OnGetReward(object[] args)
	{
		Destroy(_BGet.gameObject);

		ControlDaily con = GameObject.Find("daily_effect/root/node").GetComponent<ControlDaily>();
        con.KeepCard();

		StartCoroutine(ChangeScene()) ;
	}
	
	/// <summary>
	/// A message box reply clears the box and then follows the same path as the get button.
	/// </summary>
	public void OnMessageBoxCallback(UIMessageBox box, int button)
	{
		box.Clear();
		OnGetReward(null);
	}

	/// <summary>
	/// The marker and the ButtonDaily object are destroyed after 2 s, but the lobby state changes
	/// after 0.5 s, so they can still exist briefly after the state change.
	/// </summary>
	private IEnumerator ChangeScene()
	{
		if(selected != null)
			Destroy(selected, 2f) ;

		GameObject b_daily = GameObject.Find("ButtonDaily");
		if(b_daily != null)
				Destroy(b_daily, 2f) ;
		
		yield return new WaitForSeconds (0.5f);

		GameObject mc = Camera.main.gameObject;
		UILobby lobby = mc.GetComponent<UILobby>();
		lobby.ChangeSceneState(UILobby.SceneState.NONE);
	}

	/// <summary>
	/// _Select is 1-based with 0 meaning no card picked; _Index is not read in this file.
	/// </summary>
	public class DailyData
	{
		public int _Index ;
		public int _Select ;
	}
}
