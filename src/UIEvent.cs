/*
 * Lists the current events as clickable rows. OnOpen destroys the rows from the last opening, asks
 * the server for event data when a remote exists, and shows a status text through
 * UpdateData(null). UpdateData builds one row per event, with its name, optional start and end
 * dates, and up to three condition icons and three reward icons; for an empty list it shows a
 * different status text. Clicking a row closes this panel and opens an event wheel named after the
 * event id, reusing one if it already exists.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;

public class UIEvent : IUI
{
	public GameObject _ScrollRight;
	public GameObject _Content;
	public UnityEngine.UI.Text _EventStatusText;

	public class EventData
	{
		public string id;
		public string name;
		public string start;
		public string end;
		public List<User.InventoryData> cond;
		public List<User.InventoryData> reward;
	}

	/// <summary>
	/// Rows made by UpdateData, kept so that Reset can destroy them on the next open.
	/// </summary>
	private List<GameObject> _SubjectIns = new List<GameObject>();
	
	public void init()
	{
	}

	private void TryUpdateData()
	{
		Remote remote = GameNetwork.GetInstance().GetRemote();
		if (remote != null)
		{
			remote.GetPacket().SendRequestEventData();
		}
		// Called with null straight away so the status text shows; rows appear only through a
		// later UpdateData call that passes a list.
		UpdateData(null);
	}

	private void Reset()
	{
		for (int i = 0; i < _SubjectIns.Count; i++)
		{
			DestroyImmediate(_SubjectIns[i]);
		}
		_SubjectIns.Clear();
	}

	public override bool OnCheckOpen ()
	{
		return true;
	}
	public override void OnOpen ()
	{
		this.Reset();
		this.TryUpdateData();
	}
	public override void OnClose ()
	{
	}
	public void UpdateData(List<EventData> list)
	{
		// The status text is hidden first and shown again only for a null or empty list.
		_EventStatusText.gameObject.SetActive(false);
		if (list == null)
		{
			_EventStatusText.text = "กำลังโหลด";
			_EventStatusText.gameObject.SetActive(true);
			return;
		}
		if (list.Count > 0)
		{
			for (int i = 0; i < list.Count; i++)
			{
				EventData data = list[i];
				GameObject resObject = Instantiate(Resources.Load("Event/event_subject")) as GameObject;
				// Rows are named by their list position, for example "0" and "1".
				resObject.name = i.ToString();
				resObject.transform.SetParent(_Content.transform, false);

				resObject.transform.Find("name").GetComponent<Text>().text = data.name;

				Text startText = resObject.transform.Find("start").GetComponent<Text>();
				startText.text = "เริ่ม " + data.start;
				// An empty start or end date hides that label.
				startText.gameObject.SetActive(!string.IsNullOrEmpty(data.start));

				Text endText = resObject.transform.Find("end").GetComponent<Text>();
				endText.text = "ถึง " + data.end;
				endText.gameObject.SetActive(!string.IsNullOrEmpty(data.end));

				// Three fixed slots, req0 to req2. Conditions past the third are not shown, and
				// unused slots are hidden. A quantity of 1 leaves the count text empty, while 5
				// shows Helper.Number(5).
				for (int j = 0; j < 3; j++)
				{
					Transform require = resObject.transform.Find("req" + j);
					Sprite img = null;
					string quantity = string.Empty;
					if (j < data.cond.Count)
					{
						img = ItemsDB.GetIcon(data.cond[j].item.item_id, require.GetComponent<Image>());
						if (data.cond[j].quantity > 1)
							quantity = Helper.Number(data.cond[j].quantity);

						require.GetComponent<ItemObjectBehaviour>()._ItemID = data.cond[j].item.item_id;
						require.gameObject.SetActive(true);
					}
					else
					{
						require.gameObject.SetActive(false);
					}

					require.GetComponent<Image>().sprite = img;
					require.Find("quantity").GetComponent<Text>().text = quantity;
				}

				for (int j = 0; j < 3; j++)
				{
					Transform reward = resObject.transform.Find("re" + j);
					Sprite img = null;
					string quantity = string.Empty;
					if (j < data.reward.Count)
					{
						img = ItemsDB.GetIcon(data.reward[j].item.item_id, reward.GetComponent<Image>());
						if (data.reward[j].quantity > 1)
							quantity = Helper.Number(data.reward[j].quantity);

						reward.GetComponent<ItemObjectBehaviour>()._ItemID = data.reward[j].item.item_id;
						reward.gameObject.SetActive(true);
					}
					else
					{
						reward.gameObject.SetActive(false);
					}

					reward.GetComponent<Image>().sprite = img;
					reward.Find("quantity").GetComponent<Text>().text = quantity;
				}

				// data is declared inside the loop, so each listener is bound to its own event.
				resObject.GetComponent<Button>().onClick.AddListener(() => OnPointerClick(data));

				this._SubjectIns.Add(resObject);
			}
		}
		else
		{
			_EventStatusText.text = "ไม่มีกิจกรรมในขณะนี้";
			_EventStatusText.gameObject.SetActive(true);
		}
		StartCoroutine(UpdateScroll());
	}

	private void OnPointerClick(EventData d)
	{
		this.Close();

		// The wheel is found by the object name "event_" plus the id, so opening the same event
		// twice reuses the existing wheel.
		GameObject eventWheel = GameObject.Find("event_" + d.id);
		if (eventWheel == null)
		{
			eventWheel = Instantiate(Resources.Load("Event/event_wheel")) as GameObject;
			eventWheel.name = "event_" + d.id;
			eventWheel.GetComponent<UIEventWheel>().Setup(d.id);
		}
	}

	private IEnumerator UpdateScroll()
	{
		while (true)
		{
			yield return new WaitForEndOfFrame();
			// Sets the scrollbar to 1 every frame until the scale-in animation reports that it has
			// finished.
			_ScrollRight.GetComponent<Scrollbar>().value = 1;
			UIAnimateScale anim = GetComponent<UIAnimateScale>();
			if (anim.isEnddForward)
			{
				break;
			}
		}
	}
}
