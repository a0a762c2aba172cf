/*
 * Shows one event's title, text, up to three condition items and its reward items. Setup must run
 * before Start, because Start opens the panel and OnOpen requests the details using the stored id.
 * UpdateData(null) changes no field, so the panel keeps its prefab content until a Data object
 * arrives. On close, the panel marks its parent object for destruction.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;

public class UIEventDetail : IUI
{
	public GameObject _ScrollContent;
	public GameObject _ScrollItems;
	public GameObject _Content;
	public GameObject _Items;
	public Text _Title;
	public Text _Detail;
	/// <summary>
	/// The event id sent with the detail request; it stays empty until Setup sets it.
	/// </summary>
	private string _ID = string.Empty;

	public class Data
	{
		public string title;
		public string detail;
		public List<User.InventoryData> cond;
		public List<User.InventoryData> reward;
	}

	public void Setup(string id)
	{
		this._ID = id;
	}
	
	protected void Start()
	{
		this.Open();
	}

	private void TryUpdateData()
	{
		Remote remote = GameNetwork.GetInstance().GetRemote();
		if (remote != null)
		{
			remote.GetPacket().SendRequestEventDetailData(this._ID);
		}
		UpdateData(null);
	}

	public override bool OnCheckOpen ()
	{
		return true;
	}
	public override void OnOpen ()
	{
		this.TryUpdateData();
		StartCoroutine(UpdateScroll());
	}
	public override void OnClose ()
	{
		closeDestroy = true;
		// Closing marks the parent object, not only this one, as the object to destroy.
		destroyObject = transform.parent.gameObject;
	}
	public void UpdateData(Data data)
	{
		if ( data != null)
		{
			_Title.text = data.title;
			_Detail.text = data.detail;

			// Three fixed condition slots, cond/0 to cond/2. A slot past the end of the list hides
			// its icon and count and gets item id -1.
			for (int i = 0; i < 3; i++)
			{
				Transform require = _Content.transform.Find("cond/" + i);
				Transform img = require.Find("icon");
				Transform quantity = require.Find("quantity");

				Sprite sprite = null;
				int amount = 0;
				int itemId = -1;
				if (i < data.cond.Count)
				{
					sprite = ItemsDB.GetIcon(data.cond[i].item.item_id, img.GetComponent<Image>());
					amount = data.cond[i].quantity;
					itemId = data.cond[i].item.item_id;
				}

				img.GetComponent<Image>().sprite = sprite;
				img.GetComponent<ItemObjectBehaviour>()._ItemID = itemId;
				quantity.GetComponent<Text>().text = "x" + Helper.VeryShortNumber(amount);
				img.gameObject.SetActive(i < data.cond.Count);
				// The count shows only when it is above 1. For example, amount 3 shows "x" plus
				// Helper.VeryShortNumber(3), while amount 1 shows no count.
				quantity.gameObject.SetActive(i < data.cond.Count && amount > 1);
			}

			// Creates one new item_icon per reward, named by item id and set to local position
			// zero and unit scale under _Items. Instances from earlier calls are not removed here.
			for (int i = 0; i < data.reward.Count; i++)
			{
				GameObject reward = Instantiate(Resources.Load("Event/item_icon")) as GameObject;
				reward.name = data.reward[i].item.item_id.ToString();
				reward.transform.SetParent(_Items.transform);
				reward.transform.localPosition = Vector3.zero;
				reward.transform.localScale = Vector3.one;

				Transform img = reward.transform.Find("icon");
				Transform quantity = reward.transform.Find("quantity");

				Sprite sprite = null;
				int amount = 0;
				int itemId = -1;
				if (i < data.reward.Count)
				{
					sprite = ItemsDB.GetIcon(data.reward[i].item.item_id, img.GetComponent<Image>());
					amount = data.reward[i].quantity;
					itemId = data.reward[i].item.item_id;
				}

				img.GetComponent<Image>().sprite = sprite;
				img.GetComponent<ItemObjectBehaviour>()._ItemID = itemId;
				quantity.GetComponent<Text>().text = "x" + Helper.VeryShortNumber(amount);
				img.gameObject.SetActive(i < data.reward.Count);
				quantity.gameObject.SetActive(i < data.reward.Count && amount > 1);
			}
		}
		StartCoroutine(UpdateScroll());
	}

	private IEnumerator UpdateScroll()
	{
		while (true)
		{
			yield return new WaitForEndOfFrame();
			// Keeps the scrollbar at 1 each frame until the scale-in animation ends.
			_ScrollContent.GetComponent<Scrollbar>().value = 1;
			UIAnimateScale anim = GetComponent<UIAnimateScale>();
			if (anim.isEnddForward)
			{
				break;
			}
		}
	}
}
