/*
 * Shows a scrollable panel of daily tasks. Five fixed row slots are filled from the user's
 * DailyEvents list at the scroll bar's offset, and each task is paired by list position with the
 * static EventInfoData table for its icon, texts and reward. init must run first: it finds the
 * panel, wires the scroll bar to DrawData, hooks up the close button and two tab buttons, selects
 * tab 0, draws, and then hides the panel. UpdateData resizes the scroll bar to the list count and
 * redraws. SelectTab moves the tab highlight and redraws. DrawData rewrites every slot on each
 * call and blanks any slot that has no task.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Reflection;
using TMPro;

public class UIDailyEvent : IUI
{
	private GameObject _DailyEvent;
	private UIObjectButton _BClose;

	private int _CurTab;

	/// <summary>
	/// Cached UI handles for the five visible rows, box/0 to box/4. DrawData fills each entry the
	/// first time it draws that slot, and the array length also sets how many rows the scroll bar
	/// is given.
	/// </summary>
	private EventDisplayData[] _Objects = new EventDisplayData[5];

	private ScrollBar _ScrollBar;

	public enum EventRewardType
	{
		COOKIE = 0,
		BP,
	};

	public GameObject daily_event
	{
		get { return _DailyEvent; }
	}
	public class EventInfo
	{
		public EventIcon _Icon;
		public string _Topic;
		public string _Desc;
		public EventRewardType _RewardType;
		public string _RewardVal;

	}
	public class EventDisplayData
	{
		public SpriteRenderer _Icon;
		public TextMeshPro _Topic;
		public TextMeshPro _Desc;
		public ClipMesh _Progress;
		public SpriteRenderer _RewardIcon;
		public TextMeshPro _RewardText;
		public SpriteRenderer _Status;
		public TextMeshPro _Collect;
	}

	public enum EventIcon
	{
		GAME = 0,
		SHARE,
		RANK,
		FRIEND,
	}

	public enum EventIndex
	{
		DAILY_EVENT_DAY_LOGIN = 0,
		DAILY_EVENT_SHARE,	

	}
	/// <summary>
	/// Static texts and reward for each task, matched to user.DailyEvents by position: entry 0
	/// describes the task at index 0 of that list.
	/// </summary>
	private static EventInfo[] EventInfoData = new EventInfo []{
		new EventInfo (){
			_Icon		= EventIcon.GAME,
			_Topic		= "เล่นเกมต่อเนื่อง",
			_Desc		= "เข้าเล่นเกมครั้งแรกของวัน",
			_RewardType = EventRewardType.BP,
			_RewardVal  = "30",
		},
		new EventInfo (){
			_Icon		= EventIcon.SHARE,
			_Topic		= "จอมอวด",
			_Desc		= "แชร์ความเคลื่อนไหวของตัวเอง",
			_RewardType = EventRewardType.BP,
			_RewardVal  = "2",
		},

	};
	private void OnClose(object[] args)
	{
		this.Close();
	}
	public override bool OnCheckOpen ()
	{
		return true;
	}
	public override void OnOpen ()
	{
		this.UpdateData();
	}
	public override void OnClose ()
	{
	}
	public void init()
	{
		_DailyEvent		= GameObject.Find("info_data/daily_event");

		_ScrollBar = _DailyEvent.transform.Find("scrollbar/value").GetComponent<ScrollBar>();
		// The scroll bar gets the row count and DrawData as its callback, so a scroll can repaint
		// the rows.
		_ScrollBar.SetUp(_Objects.Length, DrawData,true);

		_BClose		= _DailyEvent.transform.Find("close").GetComponent<UIObjectButton>();
		_BClose.SetCallBack(OnClose, null);

		Transform Tabs = _DailyEvent.transform.Find("tab");
		// Tabs are found by child name "0" and "1". The loop copies i into index so each tab is
		// registered with its own number, and the callback reads that number from args[0].
		for (int i = 0; i < 2; i++)
		{
			int index = i;
			UIObjectButton tab = Tabs.Find( index.ToString()).GetComponent<UIObjectButton>();
			tab.SetOneTimeActive(true);
			tab.SetCallBack((object[] args)=>{
				this.SelectTab((int)args[0]);
			} , index);
		}
		SelectTab(0);
		this.UpdateData();
		// The panel starts hidden; OnOpen refreshes it through UpdateData when it is shown.
		daily_event.SetActive(false);
	}
	public void SelectTab(int index)
	{
		Transform Tabs = _DailyEvent.transform.Find("tab");
		for (int i = 0; i < 2; i++)
		{
			// Every tab except the chosen one is reset and the chosen one gets its selected look,
			// so only one tab appears selected.
			if (index != i)
				Tabs.Find(i.ToString()).GetComponent<UIObjectButton>().DoReset();
			else
				Tabs.Find(i.ToString()).GetComponent<UIObjectButton>().DoVisualSelect();
		}
		this._CurTab = index;
		this.DrawData();
	}

	public void UpdateData()
	{
		Game game = Game.Instance;
		User user = game.GetUser();

		// With no user or no task list, the scroll bar is given zero rows.
		int max_row = 0;
		if (user!=null && user.DailyEvents != null)
		{
			max_row = user.DailyEvents.Count;
		}
		_ScrollBar.SetMaxRow(max_row);

		this.DrawData();
	}
	public void DrawData()
	{	
		Game game = Game.Instance;
		User user = game.GetUser();
		List<User.DailyEvent> list = null;
		if (user!=null && user.DailyEvents != null)
		{
			list = user.DailyEvents;
		}
		// getIndex is the first task shown, and slot i shows task index + i. For example, offset 2
		// puts task 2 in slot 0 and task 6 in slot 4.
		int index = (int)_ScrollBar.getIndex;

		for (int i = 0; i < _Objects.Length; i++)
		{
			Transform obj = _DailyEvent.transform.Find("box/"+i);
			if (_Objects[i]== null)
			{
				_Objects[i] = new EventDisplayData();
				_Objects[i]._Icon		= obj.Find("icon").GetComponent<SpriteRenderer>();
				_Objects[i]._Topic		= obj.Find("head").GetComponent<TextMeshPro>();
				_Objects[i]._Desc		= obj.Find("detail").GetComponent<TextMeshPro>();
				_Objects[i]._Progress	= obj.Find("bar").GetComponent<ClipMesh>();
				_Objects[i]._RewardIcon	=  obj.Find("reward").GetComponent<SpriteRenderer>();
				_Objects[i]._RewardText	= obj.Find("reward/head").GetComponent<TextMeshPro>();
				_Objects[i]._Status		= obj.Find("pass").GetComponent<SpriteRenderer>();
				_Objects[i]._Collect	= obj.Find("collect").GetComponent<TextMeshPro>();
			}
			

			// These defaults blank a slot: null sprites, empty texts and zero progress. Slots past
			// the end of the list keep them, and so does every slot on a tab other than 0.
			Sprite sprIcon = null;
			string _Topic = string.Empty;
			string _Desc = string.Empty;
			float _Progress = 0;
			Sprite _RewardIcon = null;
			string _RewardText = string.Empty;
			Sprite _Status = null;
			string _Collect = string.Empty;

			// Rows are filled only when _CurTab equals the value of EventRewardType.COOKIE, which
			// is 0. On the second tab all slots stay empty.
			if (list != null && this._CurTab == (int)EventRewardType.COOKIE)
			{
				int task_index = index +i ;

				if (task_index < list.Count)
				{
					User.DailyEvent eventData = list[task_index];
					EventInfo eventInfoData = EventInfoData[task_index];

					// The icon name defaults to playgame, which covers EventIcon.GAME and any
					// value not listed below.
					string icon = "playgame";
					if (eventInfoData._Icon == EventIcon.FRIEND)
						icon ="icon_friend";
					else if (eventInfoData._Icon == EventIcon.SHARE)
						icon ="icon_share";
					else if (eventInfoData._Icon == EventIcon.RANK)
						icon ="icon_rank";

					sprIcon = Resources.Load<Sprite>("DailyEvent/"+icon);
					
					_Topic = eventInfoData._Topic;
					_Desc  = eventInfoData._Desc;
					// Progress is the fraction done; for example, _Val 1 with _ValMax 2 gives
					// clipX 0.5.
					_Progress = ((float)eventData._Val / (float)eventData._ValMax);

					string iconR = string.Empty;
					if (eventInfoData._RewardType ==EventRewardType.BP)
						iconR = "heart_reward";
					else if (eventInfoData._RewardType == EventRewardType.COOKIE)
						iconR = "cookie_reward";


					_RewardIcon = Resources.Load<Sprite>("DailyEvent/"+iconR);
					_RewardText = eventInfoData._RewardVal;

					// The pass mark appears only when _Val equals _ValMax. _Collect shows the same
					// counts as text, for example "1/2".
					if (eventData._Val == eventData._ValMax)
					{
						_Status = Resources.Load<Sprite>("DailyEvent/pass");
					}
					_Collect = eventData._Val+"/"+eventData._ValMax;
				}
			}
			// Every field is written on each pass, so a slot reused after a scroll loses the
			// previous task's content.
			_Objects[i]._Icon.sprite			=  sprIcon;
			_Objects[i]._Topic.text				= _Topic;
			_Objects[i]._Desc.text				= _Desc;
			_Objects[i]._Progress.clipX			= _Progress;
			_Objects[i]._RewardIcon.sprite		= _RewardIcon;
			_Objects[i]._RewardText.text		= _RewardText;
			_Objects[i]._Status.sprite			= _Status ;
			_Objects[i]._Collect.text			= _Collect;

		}
	}
}
