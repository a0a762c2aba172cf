/*
 * Shows gain or loss notices for items, gold and cookies, one at a time. Each static Add queues an
 * entry and starts a single coroutine on Main if none is running. The coroutine instantiates the
 * notice prefab for the oldest entry, fills it in, waits three seconds and then removes the entry.
 * Each notice counts down its own time and destroys its prefab root. The running flag is cleared
 * when the queue empties, so the next Add starts a fresh coroutine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using UnityEngine.UI;

public class UINoticeItem : MonoBehaviour
{
	public enum Type
	{
		ITEM,
		GOLD,
		COOKIE
	};

	private static List<NoticeItemData> _NoticeItemList = new List<NoticeItemData>();

	private static bool _AlreadyNoticeItem = false;

	public GameObject _TextObject;
	public GameObject _IconObject;
	public GameObject _BG;

	private float _MaxTime;

	/// <summary>
	/// A zero quantity returns before _MaxTime is set, so _MaxTime stays 0 and Update destroys the
	/// blank notice on its first frame. A negative quantity uses the loss message and shows its
	/// absolute value.
	/// </summary>
	void AddItem(float time, int item_id, int quantity)
	{
		if(quantity == 0)
		{
			return;
		}

		_MaxTime = time;

		ItemEntry entry = ItemsDB.GetItem(item_id);

		Text item_text = _TextObject.GetComponent<Text>();
		if(quantity > 0)
		{
			item_text.text = string.Format("คุณได้รับ {0} จำนวน {1} ชิ้น", entry.name, quantity);
		}
		else
		{
			item_text.text = string.Format("คุณสูญเสีย {0} จำนวน {1} ชิ้น", entry.name, -quantity);
		}
		
		Image item_icon = _IconObject.GetComponent<Image>();
		item_icon.sprite = ItemsDB.GetIcon(item_id, item_icon);

		UpdateTipPosition();
	}

	void AddGold(float time, int gold)
	{
		if(gold == 0)
		{
			return;
		}

		_MaxTime = time;

		Text text = _TextObject.GetComponent<Text>();
		if(gold > 0)
		{
			text.text = string.Format("คุณได้รับ {0} โกลด์",  Helper.Number(gold));
		}
		else
		{
			text.text = string.Format("คุณสูญเสีย {0} โกลด์",  Helper.Number(-gold));
		}
		
		Image icon = _IconObject.GetComponent<Image>();
		icon.sprite = Resources.Load<Sprite>("Item/Icon/gold");

		UpdateTipPosition();
	}

	void AddCookie(float time, int cookie)
	{
		if(cookie == 0)
		{
			return;
		}

		_MaxTime = time;

		Text text = _TextObject.GetComponent<Text>();
		if(cookie > 0)
		{
			text.text = string.Format("คุณได้รับ {0} คุกกี้",  Helper.Number(cookie));
		}
		else
		{
			text.text = string.Format("คุณสูญเสีย {0} คุกกี้",  Helper.Number(-cookie));
		}
		
		Image icon = _IconObject.GetComponent<Image>();
		icon.sprite = Resources.Load<Sprite>("Item/Icon/cookie");

		UpdateTipPosition();
	}

	/// <summary>
	/// Moves the text right by half the icon width plus 10, and moves the icon left by half the
	/// text's preferred width. Example: a 40-wide icon and 200-wide text put the text at x 25 and
	/// the icon at x -100.
	/// </summary>
	protected void UpdateTipPosition()
	{
		RectTransform rt_icon = _IconObject.GetComponent<RectTransform>();
		RectTransform rt_text = _TextObject.GetComponent<RectTransform>();
		RectTransform rt_bg = _BG.GetComponent<RectTransform>();
		
		Text text = _TextObject.GetComponent<Text>();
		float text_auto_x_size = text.preferredWidth / 2.0f;
		
		float set_icon_x = (rt_icon.sizeDelta.x + 10.0f) / 2.0f;
		
		rt_text.anchoredPosition = new Vector2(set_icon_x, rt_text.anchoredPosition.y);
		rt_icon.anchoredPosition = new Vector2(-text_auto_x_size, rt_icon.anchoredPosition.y);
	}

	private class NoticeItemData
	{
		public Type type;
		public object obj;
	}

	/// <summary>
	/// The parent is the prefab's outer object, because this component sits on the child named
	/// root.
	/// </summary>
	protected void Update()
	{
		_MaxTime -= Time.deltaTime;
		if(_MaxTime < 0.0f)
		{
			Destroy(transform.parent.gameObject);
		}
	}

	public static void AddItem(ItemData item)
	{
		Add(Type.ITEM, item);
	}

	public static void AddGold(int gold)
	{
		Add(Type.GOLD, gold);
	}	

	public static void AddCookie(int cookie)
	{
		Add(Type.COOKIE, cookie);
	}

	public static void Add(Type type, object obj)
	{
		_NoticeItemList.Add(new NoticeItemData() { type = type, obj = obj});

		TryNoticeItem();		
	}
	
	static void TryNoticeItem()
	{
		if(_AlreadyNoticeItem)
		{
			return;
		}
		_AlreadyNoticeItem = true;
		
		Main main = Game.getMain();
		main.StartCoroutine(DoCroNoticeItem());
	}

	/// <summary>
	/// An entry stays at the head of the queue while it is shown and is removed only after the
	/// wait, so entries added in the meantime line up behind it. ITEM entries are read back as
	/// User.InventoryData, and GOLD and COOKIE entries as boxed ints.
	/// </summary>
	static IEnumerator DoCroNoticeItem()
	{
		while(true)
		{
			if(_NoticeItemList.Count <= 0)
			{
				_AlreadyNoticeItem = false;
				break;
			}
			
			NoticeItemData data = _NoticeItemList[0];

			float time = 3.0f;
			
			GameObject root = (GameObject)Instantiate(Resources.Load("NoticeItem/notice_item"));

			UINoticeItem notice = root.transform.Find("root").GetComponent<UINoticeItem>();
			if(notice != null)
			{
				if(data.type == UINoticeItem.Type.ITEM)
				{
					User.InventoryData inventory_data = data.obj as User.InventoryData;
					notice.AddItem(time, inventory_data.item.item_id, inventory_data.quantity);
				}
				else if(data.type == UINoticeItem.Type.GOLD)
				{
					int gold = (int)data.obj;
					notice.AddGold(time, gold);
				}
				else if(data.type == UINoticeItem.Type.COOKIE)
				{
					int cookie = (int)data.obj;
					notice.AddCookie(time, cookie);
				}
			}

			yield return new WaitForSeconds (time);

			_NoticeItemList.RemoveAt(0);
		}
	}
}
