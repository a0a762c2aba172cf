/*
 * Shows the inbox stored in Game.Instance.inboxData as a scrolling list and handles reading,
 * ticking and deleting messages. DoUpdateData sorts that shared list in place, then creates one
 * light placeholder row per message, named by its inbox_id. UpdateDrawInboxSubject, which Update
 * calls whenever the scrollbar moves, fills only the rows near the scroll position with content
 * from the _Object template and strips content from rows that leave that window. Row ids flow back
 * in through the row names: SetSelect builds _DeleteID for OnDeleteSubject, and DoSelect marks a
 * message read and opens it. init must run before the list is built, because it hides both
 * templates.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

using Pritaza;


public class UIInbox : IUI
{
	/// <summary>
	/// Message record shared with Game.Instance.inboxData; read is 0 for unread and 1 for read,
	/// which drives sorting, status text and button sprite.
	/// </summary>
	public class Inbox
	{
		public int        inbox_id;
		public string     from_name;
		public string     icon;
		public string     type;
		public string     subject;
		public string     content;
		public string     created_t;
		public int        read;
		public bool       received;
	}
	
	/// <summary>
	/// Template whose "root" child is moved into a placeholder row when that row scrolls into view.
	/// </summary>
	[SerializeField]
	private GameObject _Object;
	/// <summary>
	/// Template cloned once per message as the row placeholder.
	/// </summary>
	[SerializeField]
	private GameObject _Empty;
	
	public GameObject _ScrollRight;
	
	public GameObject _Subject;
	public GameObject _AmountMail;
	public GameObject _Unread;
	
	public GameObject _Selected;
	public GameObject _Delete;
	
	public Sprite     _ButtonNew;
	public Sprite     _ButtonNormal;
	
	/// <summary>
	/// Ids of ticked rows; deletion sends this list as it stands.
	/// </summary>
	private List<int>           _DeleteID = new List<int>();

	/// <summary>
	/// Scrollbar value seen on the last redraw; Update compares against it to redraw only on
	/// change.
	/// </summary>
	private float               _BKScrollBarValue;
	/// <summary>
	/// Indexed in step with _InboxObjectList, since DoUpdateData fills both in the same loop;
	/// UpdateDrawInboxSubject relies on index j meaning the same message in both.
	/// </summary>
	private List<Inbox>         _VisabledListData = new List<Inbox>();
	/// <summary>
	/// Placeholders that currently hold a "root" child.
	/// </summary>
	private List<GameObject>    _VisabledListObject = new List<GameObject>();
	
	private List<GameObject>    _InboxObjectList = new List<GameObject>();
	/// <summary>
	/// Half-width of the filled window: rows from amount-7 up to amount+7 get content.
	/// </summary>
	private int                 _ItemCreateCount = 7;

	/// <summary>
	/// Mode 0 unticks and mode 1 ticks; any other mode only refreshes the delete button and
	/// counter.
	/// </summary>
	public void SetSelect(int id, int mode)
	{		
		if (mode == 0)
			_DeleteID.Remove(id);
		else if (mode == 1)
			_DeleteID.Add(id);
				
			
		if (_DeleteID.Count > 0)
			_Delete.GetComponent<Button>().interactable = true;
		else
			_Delete.GetComponent<Button>().interactable = false;

		_Selected.GetComponent<Text>().text = _DeleteID.Count.ToString();
	}
	
	/// <summary>
	/// Moves both templates under this panel while inactive, so they stay out of view.
	/// </summary>
	public void init()
	{
		_Object.SetActive(false);
		_Object.transform.SetParent(transform, false);

		_Empty.SetActive(false);
		_Empty.transform.SetParent(transform, false);
	}
	
	public override bool OnCheckOpen()
	{
		return true;
	}

	/// <summary>
	/// The request goes out only when no data is cached; the list is drawn at once from what is
	/// present, possibly empty.
	/// </summary>
	public override void OnOpen()
	{
		TryUpdateData();
		
		_DeleteID.Clear();
		DoUpdateData();
	}
	
	public override void OnClose()
	{
	}
	
	private void TryUpdateData()
	{	
		List<Inbox> inbox = Game.Instance.inboxData;
		if (inbox == null)
		{
			Remote remote = GameNetwork.GetInstance().GetRemote();
			if (remote != null)
				remote.GetPacket().SendRequestInbox(1);
		}
	}

	/// <summary>
	/// Matches by parsing each row's name, which DoUpdateData sets to the inbox_id.
	/// </summary>
	private GameObject GetSubjectByID(int id)
	{
		for (int i = _InboxObjectList.Count - 1; i >= 0; i-- )
		{
			int rowId = int.Parse(_InboxObjectList[i].name);
			if (rowId == id)
				return _InboxObjectList[i];
		}

		return null;
	}

	/// <summary>
	/// Returns false when the id has no data entry or no row; otherwise updates the notification
	/// counters (unread only when the message was unread), then drops the id from every local list.
	/// </summary>
	public bool RemoveSubject(int id)
	{
		Inbox inbox = GetInboxByID(id);
		if (inbox == null)
			return false;

		GameObject obj = GetSubjectByID(id);
		if (obj == null)
			return false;

		if (inbox != null && inbox.read == 0)
			InboxNotify.DoUpdateData(InboxNotify.unread - 1, InboxNotify.max);

		InboxNotify.DoUpdateData(InboxNotify.unread, InboxNotify.max - 1);

		_DeleteID.Remove(id);
		_InboxObjectList.Remove(obj);
		_VisabledListData.Remove(inbox);
		_VisabledListObject.Remove(obj);
		
		// Immediate destruction takes the row out of the layout in the same frame.
		DestroyImmediate(obj);
		return true;
	}

	/// <summary>
	/// Walks backwards because RemoveSubject takes each id out of _DeleteID during the loop.
	/// </summary>
	private void DoRemoveSelectData()
	{
		for (int i = _DeleteID.Count - 1; i >= 0; i--)
		{
			int id = _DeleteID[i];
			RemoveSubject(id);
		}

		_Delete.GetComponent<Button>().interactable = false;
		_Selected.GetComponent<Text>().text = "0";
	}
	
	public void DoUpdateData()
	{
		List<Inbox> inboxes = Game.Instance.inboxData;
		
		if (inboxes == null)
			inboxes = new List<Inbox>();
		
		// Unread (read 0) first, then newest created_t first by string order, which fits only
		// timestamps that sort as text. A null created_t sorts after the others of its read state.
		inboxes.Sort(delegate(Inbox a, Inbox b)
		{
			if (a.read != b.read)
			{
				if (a.read == 0 && b.read == 1)
					return -1;

				if (a.read == 1 && b.read == 0)
					return 1;
			}
			else
			{
				if (a.created_t == null || b.created_t == null)
					return (a.created_t == null ? 1 : 0) - (b.created_t == null ? 1 : 0);

				if (a.created_t.CompareTo(b.created_t) > 0)
					return -1;

				if (a.created_t.CompareTo(b.created_t) < 0)
					return 1;
			}

			return 0;
		});

		// Clears the selection before the rows are rebuilt, so no ticked id points at a row that
		// is about to be destroyed. The ticks are dropped first, so no message counts as deleted.
		_DeleteID.Clear();
		DoRemoveSelectData();

		UpdateHead();

		// Destroy is deferred to the end of the frame; the lists are cleared right after, so
		// nothing refers to the old rows.
		for (int j = 0; j < _InboxObjectList.Count; ++j)
			Destroy(_InboxObjectList[j]);

		_InboxObjectList.Clear();
		_VisabledListData.Clear();
		_VisabledListObject.Clear();
		
		for (int j = 0; j < inboxes.Count; ++j)
		{
			Inbox inbox = inboxes[j];
			
			// Only an empty placeholder is made here; its content is added later by
			// UpdateDrawInboxSubject.
			var subject = Instantiate(_Empty);
			subject.name = inbox.inbox_id.ToString();

			{
				subject.transform.SetParent(_Subject.transform, false);
				subject.SetActive(true);
			}

			_InboxObjectList.Add(subject);
			_VisabledListData.Add(inbox);
		}
		
		UpdateDrawInboxSubject();
		
		// A value of 1 puts the window at the first, newest unread message: amount becomes 0.
		Scrollbar scroll = _ScrollRight.GetComponent<Scrollbar>();
		scroll.value = 1.0f;			
		scroll.GraphicUpdateComplete();
	}

	/// <summary>
	/// Does nothing for rows without a "root", that is rows outside the filled window.
	/// </summary>
	private void UpdateSubjectStatus(Inbox inbox, GameObject subject)
	{
		if (inbox == null || subject == null)
			return;

		var root = subject.transform.Find("root");
		if (root == null)
			return;

		var font = root.Find("font");

		{
			string name = inbox.from_name;
			// Sender names longer than 12 characters are cut to 12.
			if (name.Length > 12) name = name.Substring(0, 12);

			font.transform.Find ("title").GetComponent<Text>().text = "<color=#FFFF29>" + name + "</color>  " + inbox.subject;
			font.transform.Find("name").GetComponent<Text>().text = string.Empty;
			font.transform.Find("status").GetComponent<Text>().text = ((inbox.read == 1) ? "อ่านแล้ว" : "<color=#00FF55>ยังไม่ได้อ่าน</color>");
		}

		{
			string date = string.Empty;

			// created_t is split on spaces into date and time; when the date part equals today's
			// date in yyyy-MM-dd form only the time is shown, otherwise only the date. Any other
			// number of parts leaves the field empty.
			if (inbox.created_t != null)
			{
				string[] times = inbox.created_t.Split(' ');
				if (times.Length == 2)
				{
					string datetime = DateTime.Now.Date.ToString("yyyy-MM-dd");
					
					if (times[0].CompareTo(datetime) == 0)
						date = times[1];
					else
						date = times[0];
				}
			}

			font.transform.Find("date_mail").GetComponent<Text>().text = date;
		}

		if (inbox.read == 1)
			root.GetComponent<InboxSelect>().SetSprite(_ButtonNormal);
		else
			root.GetComponent<InboxSelect>().SetSprite(_ButtonNew);
		
		subject.transform.Find("root/icon").GetComponent<Image>().sprite = Resources.Load<Sprite>("Inbox/icon_" + inbox.icon);
	}
	
	/// <summary>
	/// Linear scan of the shared data; the first matching id wins.
	/// </summary>
	private Inbox GetInboxByID(int id)
	{
		List<Inbox> inboxes = Game.Instance.inboxData;
		if (inboxes == null)
			return null;

		for (int j = 0; j < inboxes.Count; ++j)
		{
			Inbox inbox = inboxes[j];
			if (inbox.inbox_id == id)
				return inbox;
		}

		return null;
	}

	public void UpdateHead()
	{
		int count = 0;
		if (Game.Instance.inboxData != null)
			count = Game.Instance.inboxData.Count;

		_AmountMail.GetComponent<Text>().text = count + "/" + Game.Instance.inboxMax.ToString();
		_Unread.GetComponent<Text>().text = InboxNotify.unread.ToString();
	}
	
	/// <summary>
	/// obj must be a row whose name is the message id. The unread counter drops and the server is
	/// told only on the first open, since read is set to 1 afterwards.
	/// </summary>
	public void DoSelect(GameObject obj)
	{
		Inbox inbox = GetInboxByID(int.Parse(obj.name));
		if (inbox == null)
			return;

		GameObject subject = GetSubjectByID(inbox.inbox_id);
		if (subject == null)
			return;

		if (inbox.read == 0)
		{
			InboxNotify.DoUpdateData(InboxNotify.unread - 1, InboxNotify.max);
			
			Remote remote = GameNetwork.GetInstance().GetRemote();
			if (remote != null)
				remote.GetPacket().SendReadInbox(inbox.inbox_id);
		}

		inbox.read = 1;
		UpdateSubjectStatus(inbox, subject);
		UpdateHead();

		// content is JSON: for "result" an array of objects, for other types an object passed to
		// the detail panel (null if it is not an object).
		object o = Pritaza.MiniJSON.jsonDecode (inbox.content);

		if (inbox.type.Equals("result"))
		{
			List<Room.Result> results = new List<Room.Result>();

			ArrayList jsonArray = o as ArrayList;
			for (int i = 0; i < jsonArray.Count; ++i)
			{
				Hashtable result = jsonArray[i] as Hashtable;

				Room.Result r = new Room.Result();

				// Seats arrive 1-based and are stored 0-based: seat 1 becomes _Seat 0.
				r._Seat = Convert.ToInt32(result["seat"]) - 1;
				r._Chip = Convert.ToInt32(result["chip"]);
				r._ChipEx = Convert.ToInt32(result["chip_ex"]);
				r._ChipProtect = Convert.ToInt32(result["protect_chip"]);
				r._UserName = result["username"].ToString();
				r._Rank = new List<string>();
				r._Weight = new List<int>();

				ArrayList weights = result["weight"] as ArrayList;
				ArrayList ranks = result["rank"] as ArrayList;

				// weight sets the loop length, so rank must have at least as many entries.
				for (int j = 0; j < weights.Count; ++j)
				{
					r._Weight.Add(Convert.ToInt32(weights[j]));
					r._Rank.Add(ranks[j].ToString());
				}

				results.Add(r);
			}
			
			Game.getMain().StartCoroutine(UIResult.Result(results, 0.0f));
		}
		else
		{
			ResManage.ui_inbox_detail.SetDetail(o as Hashtable, inbox);
			ResManage.ui_inbox_detail.Open();
		}
	}

	/// <summary>
	/// Button 0 confirms; the request sends _DeleteID before DoRemoveSelectData empties it, so this
	/// order matters. The box is cleared whichever button is pressed.
	/// </summary>
	public void OnDeleteSubject()
	{
		Game.Instance.DoDialogMessage("คุณต้องการจะลบข้อความที่เลือก?", new string[] { "ตกลง", "ยกเลิก"},
		delegate (UIMessageBox box, int button)
		{
			if (button == 0)
			{
				Remote remote = GameNetwork.GetInstance().GetRemote();
				if (remote != null)
					remote.GetPacket().SendDeleteInbox(_DeleteID);
				
				DoRemoveSelectData();
				UpdateHead();
			}

			box.Clear();
		});
	}

	/// <summary>
	/// Exact float comparison, so any scrollbar movement triggers a redraw.
	/// </summary>
	void Update()
	{
		float value = _ScrollRight.GetComponent<Scrollbar>().value;

		if (_BKScrollBarValue != value)
		{
			_BKScrollBarValue = value;
			UpdateDrawInboxSubject();
		}
	}

	/// <summary>
	/// Window example with 100 messages: value 0.5 gives amount 50, start 43 and end 57, so rows 43
	/// to 56 get content; value 0 gives amount 100, start 93 and end 100.
	/// </summary>
	private void UpdateDrawInboxSubject()
	{
		float value = _ScrollRight.GetComponent<Scrollbar>().value;

		int amount = (int)((1.0f - value) * _VisabledListData.Count);

		int start = 0;
		int end = _VisabledListData.Count;

		if (amount - _ItemCreateCount > 0)
			start = amount - _ItemCreateCount;

		if (amount + _ItemCreateCount < _VisabledListData.Count)
			end = amount + _ItemCreateCount;

		List<GameObject> visiableList = new List<GameObject>();

		for (int j = start; j < end; ++j)
		{
			Inbox inbox = _VisabledListData[j];
			
			GameObject subject = _InboxObjectList[j];

			var root = subject.transform.Find("root");
			
			if (root == null)
			{
				// Clones the template, detaches its root and destroys the clone; the root has
				// already left it, so the root survives.
				GameObject obj = Instantiate(_Object);
				root = obj.transform.Find("root");
				root.SetParent(null);
				Destroy(obj);
				
				root.SetParent(subject.transform, false);
				
				RectTransform rectTransform = root.GetComponent<RectTransform>();
				rectTransform.anchoredPosition = new Vector2(0.0f, 0.0f);
				root.gameObject.SetActive(true);

				UpdateSubjectStatus(inbox, subject);
			}
			
			visiableList.Add(root.parent.gameObject);
		}
		
		// Removes still-visible rows from the old list, so only rows that left the window keep
		// entries.
		for (int j = 0; j < visiableList.Count; ++j)
		{
			for (int i = 0; i < _VisabledListObject.Count; ++i)
			{
				if (visiableList[j] == _VisabledListObject[i])
				{
					_VisabledListObject.RemoveAt(i);
					break;
				}
			}
		}
		
		// Rows that left the window lose their content but keep their placeholder.
		for (int i = _VisabledListObject.Count - 1; i >= 0; i--)
			DestroyImmediate(_VisabledListObject[i].transform.Find("root").gameObject);
		
		_VisabledListObject = visiableList;
	}
}
