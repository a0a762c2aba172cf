/*
 * Drives an event prize wheel that the server controls through "update", "wheel", "get" and
 * "refresh" requests carrying the event id. Start wires the buttons, shows the unspun state, asks
 * the server for current data and fills the how-to text from the event JSON. Server data comes
 * back through UpdateData, which redraws prizes, requirements and the countdown. A spin runs
 * SendWheel, then DoReward spins the Roll and stops it after a delay, and EndWheel stamps the won
 * slot. Update drives the Roll by hand and counts down the remaining time.
 */
using UnityEngine;
using System.Collections;

public class UIEventWheel : IUI
{
	public class WheelData
	{
		public string id;
		public System.Collections.Generic.List<User.InventoryData> item;
		public System.Collections.Generic.List<User.InventoryData> cond;
		/// <summary>
		/// One-based index of the slot already won this round; 0 or less means the wheel has not
		/// been spun.
		/// </summary>
		public int wheel;// 0, 1,...
		public int remain;//second
		public int refresh_cost;// gold
		public int wheel_cost; // gold
	}

	private UIEventWheel.WheelData		_WheelData;

	/// <summary>
	/// Gates Update: true from Start until OnClose, so the Roll and the countdown only run while
	/// the panel is live.
	/// </summary>
	private bool						_IsRollEvent;

	private GameObject[]				_CurDay;
	public  int							cur_day;
	public  int							cur_select;

	/// <summary>
	/// Set by Setup; it must be called before Start runs, because Start sends the "update" request
	/// and looks up the how-to text with this id.
	/// </summary>
	private string						_EventID = string.Empty;

	public GameObject					_Close;
	public GameObject					_Get;
	public GameObject					_Refresh;
	public GameObject					_Detail;
	public GameObject					_Time;
	public GameObject					_Already;
	public GameObject					_HowTo0;

	private Roll						_Roll;
	private UIObjectButton				bt_get;
	private UIObjectButton				bt_refresh;
	private UIObjectButton				bt_close;
	private UIObjectButton				bt_wheel;

	/// <summary>
	/// Seconds left, copied from WheelData.remain and counted down each frame in Update.
	/// </summary>
	float								_RemainTime;

	public override bool OnCheckOpen()
	{
		return true;
	}

	public override void OnOpen()
	{

	}

	public override void OnClose()
	{
		closeDestroy = true;
		_IsRollEvent = false;
	}

	void OnClose(object[] args)
	{
		Close();
	}

	void Start()
	{
		_IsRollEvent = true;

		// The wheel button is a component on the Roll object itself, so pressing the wheel calls
		// OnWheel.
		_Roll = this.gameObject.transform.Find("root/roll").GetComponent<Roll>();
		_Roll.Init();
		bt_wheel = _Roll.GetComponent<UIObjectButton>();
		bt_wheel.SetCallBack(OnWheel);
		bt_wheel.SetOneTimeActive(true);
		bt_wheel.DoReset();
		bt_close = _Close.GetComponent<UIObjectButton>();
		bt_close.SetCallBack(OnClose);
		bt_get = _Get.GetComponent<UIObjectButton>();
		bt_get.SetCallBack(OnGet);
		bt_get.SetOneTimeActive(true);
		bt_refresh = _Refresh.GetComponent<UIObjectButton>();
		bt_refresh.SetCallBack(OnRefresh);
		bt_refresh.SetOneTimeActive(true);
		UIObjectButton bt_detail = _Detail.GetComponent<UIObjectButton>();
		bt_detail.SetCallBack(OnDetail);
		_Already.GetComponent<FadeSprite>().Init();

		// Shows the unspun state until the server's reply reaches UpdateData.
		UpdateWheelData(null);
		Remote remote = GameNetwork.GetInstance().GetRemote();
		if (remote != null)
		{
			remote.GetPacket().SendEventWheel(_EventID, "update");
		}
		TextAsset theme = Game.Instance.loader.Load<TextAsset>("json", "event");
		if (theme != null)
		{
			string text = theme.text;
			object json = Pritaza.MiniJSON.jsonDecode(text);
			System.Collections.ArrayList events = json as System.Collections.ArrayList;
			// Uses the first entry whose "id" matches the event and that has an "event_detail".
			for (int i=0; i<events.Count; i++)
			{
				System.Collections.Hashtable entry = events[i] as System.Collections.Hashtable;
				if (entry[ "id" ] != null && entry[ "id" ].Equals( _EventID) && entry[ "event_detail" ] != null)
				{
					_HowTo0.GetComponent<TMPro.TextMeshPro>().text = entry[ "event_detail" ].ToString();
					break;
				}
			}
		}
		Open();
	}

	public void Setup(string id)
	{
		_EventID = id;
	}

	/// <summary>
	/// A wheel value above 0 restores the won slot: select = wheel - 1, so wheel 3 turns the Roll
	/// to slot 2 and shows the stamp. Otherwise the Roll turns to slot 0 with the stamp hidden, and
	/// the Get and Refresh buttons swap visual states.
	/// </summary>
	private		void	UpdateWheelData(WheelData data)
	{
		_WheelData = data;

		int select = 0;
		if (_WheelData != null && _WheelData.wheel > 0)
		{
			select = _WheelData.wheel - 1;
			_Already.SetActive(true);
			_Already.GetComponent<FadeSprite>().DoFadeIn();
			bt_get.DoReset();
			bt_refresh.DoVisualSelect();
		}
		else
		{
			_Already.SetActive(false);
			bt_get.DoVisualSelect();
			bt_refresh.DoReset();
		}

		_Roll.SetRot(select);
		_Already.transform.rotation = Quaternion.Euler(Vector3.zero);
		_Roll.DoReset();
	}

	private		void	StartWheel()
	{
		_Already.SetActive(false);
		bt_get.DoVisualSelect();
		bt_refresh.DoVisualSelect();
	}

	private		void	EndWheel(int select)
	{
		bt_get.DoReset();

		// Each slot spans 45 degrees about z, so select 3 turns the stamp to -135 degrees.
		_Already.transform.localRotation = Quaternion.Euler(-new Vector3(0f, 0f, select * 45));
		_Already.SetActive(true);
		_Already.GetComponent<FadeSprite>().DoFadeIn();

		_Roll = this.gameObject.transform.Find("root/roll").GetComponent<Roll>();
		_Roll.DoReset();
	}

	/// <summary>
	/// Waits out the shrink half of the animation in UpdateData (0.5 s) before swapping the icon,
	/// so the change happens while the slot is scaled to zero. The quantity label shows only for
	/// amounts above 1.
	/// </summary>
	private		IEnumerator		ItemChange(float time, int item_id, Transform t, Transform q, int quantity)
	{
		yield return new WaitForSeconds(time);
		t.GetComponent<UIObjectButton>().UpdateIconSprite(item_id);
		t.GetComponent<ItemObjectBehaviour>()._ItemID = item_id;
		q.gameObject.SetActive(quantity > 1);
		q.GetComponent<TMPro.TextMeshPro>().text = "x" + Helper.VeryVeryShortNumber(quantity);
	}

	public		void	UpdateData(WheelData data)
	{
		// Captured before UpdateWheelData replaces _WheelData, so the old and new prize lists can
		// be compared.
		WheelData last = _WheelData;
		UpdateWheelData(data);

		/* update item */
		bool is_change = false;
		// Compares list references, not contents, so any newly delivered list animates. The first
		// data after opening (last is null) does not animate.
		if (last != null && last.item != data.item)
		{
			is_change = true;
		}
		_RemainTime = data.remain;
		for (int i=0; i<data.item.Count; i++)
		{
			User.InventoryData inv = data.item[i];
			// Expects a child named by index under root/wheel for every prize in data.item.
			Transform t = this.transform.Find("root/wheel/" + i);
			Transform q = t.Find("text");
			float time = 0f;
			if (is_change)
			{
				time = 0.5f;
				iTween.ScaleTo(t.gameObject, iTween.Hash("scale", Vector3.zero, "easetype", "EaseInBack", "time", time));
				iTween.ScaleTo(t.gameObject, iTween.Hash("scale", Vector3.one, "easetype", "EaseOutBack", "time", time, "delay", time));
			}
			StartCoroutine(ItemChange(time, inv.item.item_id, t, q, inv.quantity));
		}
		/* update cond */
		// There are always three requirement slots. Slots beyond cond.Count get item -1 and are
		// hidden.
		for (int i=0; i<3; i++)
		{
			Transform t = this.transform.Find("cond/" + i);
			int quantity = 0;
			int item_id = -1;
			if (i < data.cond.Count)
			{
				quantity = data.cond[i].quantity;
				item_id = data.cond[i].item.item_id;
			}
			t.GetComponent<ItemObjectBehaviour>()._ItemID = item_id;
			t.GetComponent<UIObjectButton>().UpdateIconSprite(item_id);
			t.GetComponent<UIObjectButton>().Hide(i < data.cond.Count);

			Transform q = t.Find("text");
			q.gameObject.SetActive(quantity > 1);
			q.GetComponent<TMPro.TextMeshPro>().text = "x" + Helper.VeryShortNumber(quantity);
		}
		/* cond item */
		UpdateItem();
	}

	/// <summary>
	/// Shows how many of each required item the user owns. A requirement the user has none of keeps
	/// item_id -1 and its slot is hidden. DoReward also calls this after a spin.
	/// </summary>
	public	void	UpdateItem()
	{
		User user = Game.Instance.GetUser();
		if (user == null || _WheelData == null)
		{
			return;
		}
		for (int i=0; i<3; i++)
		{
			Transform t = this.transform.Find("use/" + i);
			int quantity = 0;
			int item_id = -1;
			if (i < _WheelData.cond.Count && user != null)
			{
				User.InventoryData inv = user.GetItemInventoryByID(_WheelData.cond[i].item.item_id);
				if (inv != null)
				{
					quantity = inv.quantity;
					item_id = inv.item.item_id;
				}
			}
			t.GetComponent<ItemObjectBehaviour>()._ItemID = item_id;
			t.GetComponent<UIObjectButton>().UpdateIconSprite(item_id);
			t.GetComponent<UIObjectButton>().Hide(item_id != -1);

			Transform q = t.Find("text");
			q.gameObject.SetActive(quantity > 1);
			q.GetComponent<TMPro.TextMeshPro>().text = "x" + Helper.VeryShortNumber(quantity);
		}
	}

	void OnWheel(object[] args)
	{
		// A repeat spin in the same round costs wheel_cost gold and needs confirmation (button 0).
		// Cancel resets the one-time wheel button so it can be pressed again. The first spin skips
		// the dialog.
		if (_WheelData != null && _WheelData.wheel > 0)
		{
			Game.Instance.DoDialogMessage(  "หมุนรอบนี้ ต้องเสีย " + _WheelData.wheel_cost + " โกลด์\n" +
											"คุณต้องการจะหมุนใช่ไหม?",
											new string[]{ "ตกลง", "ยกเลิก" },
											(UIMessageBox box, int button)=>
			{
				if (button == 0)
				{
					SendWheel();
				}
				else
				{
					bt_wheel.DoReset();
				}
				box.Clear();
			});
		}
		else
		{
			SendWheel();
		}
	}

	void OnGet(object[] args)
	{
		Remote remote = GameNetwork.GetInstance().GetRemote();
		if (remote != null)
		{
			Packet packet = remote.GetPacket();
			if (packet != null)
			{
				packet.SendEventWheel(_EventID, "get");
			}
		}
	}

	void OnRefresh(object[] args)
	{
		if (_WheelData != null)
		{
			// Refresh always asks first and shows refresh_cost. The button is reset whichever
			// choice is made, because it is one-time-active.
			Game.Instance.DoDialogMessage(  "เปลี่ยนกระดานทันที ต้องเสีย " + _WheelData.refresh_cost + " โกลด์\n" +
											"คุณต้องการจะเปลี่ยนใช่ไหม?",
											new string[]{ "ตกลง", "ยกเลิก" },
											(UIMessageBox box, int button)=>
			{
				if (button == 0)
				{
					Remote remote = GameNetwork.GetInstance().GetRemote();
					if (remote != null)
					{
						Packet packet = remote.GetPacket();
						if (packet != null)
						{
							packet.SendEventWheel(_EventID, "refresh");
						}
					}
				}
				bt_refresh.DoReset();
				box.Clear();
			});
		}
	}

	void OnDetail(object[] args)
	{
		GameObject detail = Instantiate(Resources.Load("Event/event_detail")) as GameObject;
		detail.transform.Find("root").GetComponent<UIEventDetail>().Setup(_EventID);
		detail.name = "event_detail";
		// Placed 20 units nearer on z so the detail view draws in front of this panel.
		detail.transform.position = new Vector3(0f, 0f, this.transform.position.z - 20f);
	}

	public void SendWheel()
	{
		StartWheel();

		Remote remote = GameNetwork.GetInstance().GetRemote();
		if (remote != null)
		{
			Packet packet = remote.GetPacket();
			if (packet != null)
			{
				packet.SendEventWheel(_EventID, "wheel");
			}
		}
		else
		{
			// With no remote, the outcome is picked locally instead.
			SendWheelDebug(-1);
		}
	}

	public void SendWheelDebug(int index)
	{
		if (index == -1)
		{
			// Random.Range with ints excludes the upper bound, so this yields 0 to 6; a 0 goes to
			// DoReward's branch that spins nothing.
			index = Random.Range(0, 7);
		}
		DoReward(index, 0);
	}

	/// <summary>
	/// select is one-based. A positive value records the win and the next spin's cost, starts the
	/// Roll and schedules StopRoll on the zero-based slot. A value of 0 or less only redraws from
	/// the current data.
	/// </summary>
	public void DoReward(int select, int cost)
	{
		if (select > 0)
		{
			if (_WheelData != null)
			{
				_WheelData.wheel = select;
				_WheelData.wheel_cost = cost;
			}
			cur_select = select - 1;
			_Roll.DoMouseUpAsButton(null);
			StartCoroutine(StopRoll(cur_select));
			UpdateItem();
		}
		else
		{
			UpdateWheelData(_WheelData);
		}
	}

	public void DoRewardShow(int select)
	{
		EndWheel(select);
		print("Get Reward " + select);
	}

	IEnumerator StopRoll(int select)
	{
		// Lets the Roll spin for 2.5 s before it is told where to stop.
		yield return new WaitForSeconds(2.5f);
		this.gameObject.transform.Find("root/roll").GetComponent<Roll>().StopRoll(select);
	}

	void Update()
	{
		if (_IsRollEvent)
		{
			_Roll.Update();
			if (_RemainTime > 0f)
			{
				// Clamped at 0 and shown rounded up, so 0.3 s left reads as 1 second. The text
				// stops updating once the time reaches 0.
				_RemainTime -= Time.deltaTime;
				if (_RemainTime < 0f)
				{
					_RemainTime = 0f;
				}
				_Time.GetComponent<TMPro.TextMeshPro>().text = Helper.DrawDigitTime(Mathf.Ceil(_RemainTime));
			}
		}
	}
}	
