/*
 * Shows one inbox message in a detail panel. The inbox list calls SetDetail with the decoded
 * content before Open, and OnOpen renders the stored snapshot. The body text is built from the
 * message plus lines for attached items and money. The claim button and delete both act back on
 * the shared Inbox record and the list panel.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

using Pritaza;


public class UIInboxDetail : IUI
{
	/// <summary>
	/// Snapshot for display; received here means the claim button is enabled, the reverse of the
	/// JSON flag.
	/// </summary>
	public class InboxDetail
	{
		public int        inbox_id;
		public string     from_name;
		public string     icon;
		public string     type;
		public string     subject;
		public string     content;
		public string     created_t;
		public bool       received;
		public string     url;
		public UIInbox.Inbox inbox;
	}

	public GameObject _ScrollRight;
	public GameObject _Date;
	public GameObject _Subject;
	public GameObject _From;
	public GameObject _Content;
	public GameObject _GetItem;
	public GameObject _Event;
	public GameObject _Icon;

	private InboxDetail _Detail;

	public void init()
	{
	}

	public override bool OnCheckOpen()
	{
		return true;
	}

	public override void OnOpen()
	{
		UpdateData();
		StartCoroutine(UpdateScroll());
	}

	public override void OnClose()
	{
		_Detail = null;
	}

	/// <summary>
	/// With null json the content and url stay empty and nothing is claimable.
	/// </summary>
	public void SetDetail(Hashtable json, UIInbox.Inbox inbox)
	{
		string content = string.Empty;
		string url = string.Empty;
		bool received = false;
		
		if (json != null)
		{
			if (json ["msg"] != null)
			{
				content = json ["msg"] as string;
				content += "\n";
			}
			
			if (json ["url"] != null)
			{
				url = json ["url"] as string;
			}
			
			if (json ["received"] != null)
			{
				// JSON received false becomes true, which means it can still be claimed.
				received = ! (bool) json ["received"];
			}
			
			if (json ["item"] != null)
			{
				List<User.InventoryData> item_list = new List<User.InventoryData>();
				
				// "item" may be one object or an array; a failed Hashtable cast falls through to
				// the array branch.
				Hashtable item = json ["item"] as Hashtable;

				if (item != null)
				{
					int item_id  = Convert.ToInt32(item["item_id"]);
					int quantity = Convert.ToInt32(item["quantity"]);
					
					item_list.Add(new User.InventoryData() { item = new ItemData() { item_id = item_id}, quantity  = quantity } );
				}
				else
				{
					ArrayList items = json ["item"] as ArrayList;
				
					for (int i = 0; i < items.Count; ++i)
					{
						item = items[i] as Hashtable;

						int item_id  = Convert.ToInt32(item["item_id"]);
						int quantity = Convert.ToInt32(item["quantity"]);

						item_list.Add(new User.InventoryData() { item = new ItemData() { item_id = item_id}, quantity  = quantity } );
					}
				}

				if (item_list.Count > 0)
				{
					content += "ไอเทมที่แนบมา" + "\n";
					
					for (int i = 0; i < item_list.Count; ++i)
					{
						ItemEntry entry = ItemsDB.GetItem(item_list[i].item.item_id);
						
						content += string.Format("{0} จำนวน {1} ชิ้น\n",
							entry.name, Helper.Number(item_list[i].quantity));
					}
				}
			}
			
			// The money header is written once if either gold or chip is present.
			if (json ["gold"] != null || json ["chip"] != null)
			{
				content += "เงินที่แนบมา" + "\n";

				if (json ["gold"] != null)
				{
					int gold = Convert.ToInt32(json ["gold"]);
					
					content += string.Format("ได้รับ {0} โกลด์\n", Helper.Number(gold));
				}
				
				if (json ["chip"] != null)
				{
					int chip = Convert.ToInt32(json ["chip"]);
					
					content += string.Format("ได้รับ {0} คุกกี้\n", Helper.Number(chip));
				}
			}
		}

		InboxDetail detail = new InboxDetail();
		detail.inbox_id = inbox.inbox_id;
		detail.from_name = inbox.from_name;
		detail.icon = inbox.icon;
		detail.type = inbox.type;
		detail.subject = inbox.subject;
		detail.content = content;
		detail.created_t = inbox.created_t;

		// Once GetItem has set inbox.received, reopening keeps the button disabled whatever the
		// JSON says.
		if (!inbox.received)
			detail.received = received;

		detail.url = url;
		detail.inbox = inbox;

		_Detail = detail;
	}
	
	private void UpdateData()
	{
		if (_Detail == null)
			return;

		_Icon.GetComponent<Image>().sprite = Resources.Load<Sprite>("Inbox/icon_" + _Detail.icon);
		_Date.GetComponent<Text>().text = _Detail.created_t;
		_Subject.GetComponent<Text>().text = _Detail.subject;
		_From.GetComponent<Text>().text = _Detail.from_name;
		_Content.GetComponent<Text>().text = _Detail.content;

		Button btnReceive = _GetItem.GetComponent<Button>();
		btnReceive.interactable = _Detail.received;

		Button eventLink = _Event.GetComponent<Button>();
		// An empty url hides the link button.
		eventLink.gameObject.SetActive(!_Detail.url.Equals(string.Empty));
	}
	
	/// <summary>
	/// Marks the shared Inbox received and disables the button only when a remote exists; otherwise
	/// nothing changes.
	/// </summary>
	public void GetItem()
	{
		if (_Detail == null || _Detail.inbox == null)
			return;
		
		Remote remote = GameNetwork.GetInstance().GetRemote();
		if (remote != null)
		{
			remote.GetPacket().SendGetInboxItem(_Detail.inbox_id);

			_Detail.inbox.received = true;
			Button btnReceive = _GetItem.GetComponent<Button>();
			btnReceive.interactable = false;
		}
	}

	public void OpenURL()
	{
		if (_Detail == null || _Detail.url.Equals(string.Empty))
			return;
		
		Application.OpenURL(_Detail.url);
	}

	/// <summary>
	/// Pins the scrollbar to 1 at each end of frame until UIAnimateScale reports isEnddForward.
	/// </summary>
	private IEnumerator UpdateScroll()
	{
		while (true)
		{
			yield return new WaitForEndOfFrame();
				
			_ScrollRight.GetComponent<Scrollbar>().value = 1.0f;
			UIAnimateScale anim = GetComponent<UIAnimateScale>();
			
			if (anim.isEnddForward)
				break;
		}
	}
	
	/// <summary>
	/// Sends a one-id list, then removes the row and refreshes the list header before closing;
	/// _Detail is read inside the callback before Close.
	/// </summary>
	public void OnDeleteSubject()
	{
		if (_Detail == null)
			return;

		Game.Instance.DoDialogMessage("คุณต้องการจะลบข้อความที่เลือก?", new string[] { "ตกลง", "ยกเลิก"},
		delegate (UIMessageBox box, int button)
		{
			if (button == 0)
			{
				Remote remote = GameNetwork.GetInstance().GetRemote();
				if (remote != null)
					remote.GetPacket().SendDeleteInbox(new List<int>() { _Detail.inbox_id});

				ResManage.ui_inbox.RemoveSubject(_Detail.inbox_id);
				ResManage.ui_inbox.UpdateHead();
				Close();
			}

			box.Clear();
		});
	}
}
