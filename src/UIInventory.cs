/*
 * Builds the item inventory screen from the current user's inventory and lets the player inspect,
 * use, auto-use or equip an item. UpdateData turns each inventory record that has an ItemsDB entry
 * into an Item.ItemInfo in _ItemInfo[0]. DrawData then rebuilds one toggle element per row, named
 * "list_row" so later code can map a child back to its ItemInfo. A deferred FilterItem shows only
 * rows of the selected type and pads the grid with filler objects. UpdateSelectData fills the
 * detail panel and picks the single action button; the auto-use flag lives on the user's item and
 * is mirrored in PlayerPrefs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class UIInventory : IUI
{
	/// <summary>
	/// Order must match the slots filled in init: USE=0 through DISABLED=4, because DoShowButton
	/// casts the value straight to an index into _ButtonEquip.
	/// </summary>
	public enum ButtonType
	{
		USE,
		USEAUTO,
		UNUSEAUTO,
		EQUIP,
		DISABLED,
		MAX,
	}

	private GameObject[] _Tab;
	public GameObject _Gold;
	public GameObject _Cookie;
	public GameObject _Gear;
	public GameObject _DetailObject;
	public GameObject _TabItem;
	public ScrollRect _ScrollRect;
	public ScrollRect _ScrollRectMenu;
	public GameObject _Content;
	public GameObject _ContentMenu0;

	/// <summary>
	/// One list per tab; only tab 0 exists, and element names "i_j" index into it as [i][j].
	/// </summary>
	private List<Item.ItemInfo>[] _ItemInfo = new List<Item.ItemInfo>[1]; // 0=all
	private List<GameObject> _ObjectItem = new List<GameObject>();

	/// <summary>
	/// Position of the selection counted across all lists in order, or -1 when nothing is selected;
	/// it is what DoUseItem and DoEquipItem send to Game.
	/// </summary>
	private int _SelectDataIndex = -1;
	private Item.ItemInfo _SelectData;

	private int tab_selected;
	private int type_cat;
	private int[] type_selected = new int[1]; 

	/// <summary>
	/// Type filters per category; type_cat picks the row and type_selected[type_cat] picks the
	/// entry, starting at "equipment", which FilterItem matches as a prefix.
	/// </summary>
	private string[][] _TypeString = new string[][] {
		new string[] {
			"equipment",
			"equipment_top",
			"equipment_frame",
			"equipment_down",
			"usable",
			"etc",
			"toy",
		},
	};

	private Button[] _ButtonEquip = new Button[5];

	/// <summary>
	/// Tab index to switch to on the next OnOpen; -1 means none is pending.
	/// </summary>
	private int save_tab = -1;

	/// <summary>
	/// Filler objects added by FilterItem, tracked so the next filter pass can remove them first.
	/// </summary>
	private List<GameObject> _BG = new List<GameObject>();

	/// <summary>
	/// Must run before the screen is used, because _Tab, _ItemInfo[0] and the button array are only
	/// created here.
	/// </summary>
	public void init()
	{
		_Tab = new GameObject[1];
		_Tab[0] = _TabItem;

		// Removes any child already named "item_inventory" at once; FilterItem would fail on it,
		// because "item" cannot be parsed as a tab number.
		var c = _Content.transform.Find("item_inventory");
		if (c != null) Object.DestroyImmediate(c.gameObject);
		DoResetContent();

		_ItemInfo[0] = new List<Item.ItemInfo>();

		_ButtonEquip[0] = _DetailObject.transform.Find("button_use").GetComponent<Button>();
		_ButtonEquip[1] = _DetailObject.transform.Find("button_use_auto").GetComponent<Button>();
		_ButtonEquip[2] = _DetailObject.transform.Find("button_unuse_auto").GetComponent<Button>();
		_ButtonEquip[3] = _DetailObject.transform.Find("button_equip").GetComponent<Button>();
		_ButtonEquip[4] = _DetailObject.transform.Find("button_disabled").GetComponent<Button>();

		// Starts with an empty detail panel and only the disabled button showing.
		UpdateSelectData(null);

		UpdateTypeCat(0);
	}

	/// <summary>
	/// Hides every action button, then shows the one for the given type, so exactly one is visible.
	/// </summary>
	private void DoShowButton(ButtonType type)
	{
		for (int i = 0; i < _ButtonEquip.Length; ++i)
			_ButtonEquip[i].gameObject.SetActive(false);
		_ButtonEquip[(int)type].gameObject.SetActive(true);
	}

	/// <summary>
	/// Passing null clears the panel and the index; otherwise the panel shows the item's name,
	/// quantity and description.
	/// </summary>
	private void UpdateSelectData(Item.ItemInfo data)
	{
		_SelectData = data;

		if (data == null) {
			_SelectDataIndex = -1;
			_DetailObject.transform.Find("quantity_str").gameObject.SetActive(false);
			_DetailObject.transform.Find("quantity").GetComponent<Text>().text = string.Empty;
			_DetailObject.transform.Find("name").GetComponent<Text>().text = string.Empty;
			_DetailObject.transform.Find("desc").gameObject.SetActive(false);
			_DetailObject.transform.Find("desc_t").gameObject.SetActive(false);

			DoShowButton(ButtonType.DISABLED);
		} else {
			// idx counts rows across all lists in order, so with one list it equals the row's
			// position in _ItemInfo[0].
			int idx = 0;
			for (int i = 0; i < _ItemInfo.Length; ++i) {
				var tab = _ItemInfo[i];
				for (int j = 0; j < tab.Count; ++idx, ++j) {
					if (tab[j] == data) {
						_SelectDataIndex = idx;
						break;
					}
				}
			}

			// Items with a positive duration show the "desc_t" panel with a running countdown
			// instead of the plain "desc" panel.
			if (data._Item.duration > 0) {
				AutoReduceTimeDigit countdown = _DetailObject.transform.Find("desc_t/time").GetComponent<AutoReduceTimeDigit>();
				countdown.Set(data._Item.duration);
				_DetailObject.transform.Find("desc_t/desc").GetComponent<Text>().text = data._Desc;
			} else {
				_DetailObject.transform.Find("desc/desc").GetComponent<Text>().text = data._Desc;
			}
			_DetailObject.transform.Find("desc").gameObject.SetActive(data._Item.duration <= 0);
			_DetailObject.transform.Find("desc_t").gameObject.SetActive(data._Item.duration > 0);
			
			_DetailObject.transform.Find("quantity_str").gameObject.SetActive(true);
			_DetailObject.transform.Find("quantity").GetComponent<Text>().text = data._Quantity.Number();
			_DetailObject.transform.Find("name").GetComponent<Text>().text = data._Name;

			// Disabled stays visible unless the entry's type calls for another button.
			DoShowButton(ButtonType.DISABLED);

			// Type 1 with auto set shows UNUSEAUTO when the user's copy already has autouse on,
			// else USEAUTO; type 1 without auto shows USE; type 2 shows EQUIP.
			if (data._En != null) {
				// อุปกรณ์ใช้ 1/ใส่ 2
				if (data._En.type == 1) {
					if (data._En.auto) {
						if (IsItemStillUse(data._ID)) {
							DoShowButton(ButtonType.UNUSEAUTO);
						}  else {
							DoShowButton(ButtonType.USEAUTO);
						}
					} else {
						DoShowButton(ButtonType.USE);
					}
				} else if (data._En.type == 2) {
					DoShowButton(ButtonType.EQUIP);
				}
			}
		}
	}

	/// <summary>
	/// Returns false when there is no user or the user has no inventory record for that ID.
	/// </summary>
	private bool IsItemStillUse(int item_id)
	{
		User user = Game.Instance.GetUser();
		if (user == null) return false;

		User.InventoryData item = user.GetItemInventoryByID(item_id);
		if (item == null) return false;

		return item.item.autouse;
	}

	/// <summary>
	/// Sets the flag on the user's inventory record and keeps PlayerPrefs key
	/// "ItemAutouse&lt;id&gt;" in step: it holds 1 while on and is deleted when off.
	/// </summary>
	private void AutoUseItem(int item_id, bool autouse)
	{
		User user = Game.Instance.GetUser();
		if (user == null) return;
		
		User.InventoryData item = user.GetItemInventoryByID(item_id);
		item.item.autouse = autouse;

		string save_name = "ItemAutouse" + item.item.item_id;
		if (autouse) {
			PlayerPrefs.SetInt(save_name, 1);
		}  else {
			PlayerPrefs.DeleteKey(save_name);
		}
	}

	/// <summary>
	/// Uses deferred Destroy, so the old elements stay under _Content until the end of the frame.
	/// </summary>
	private void DoResetContent()
	{
		for (int i = 0; i < _ObjectItem.Count; ++i)
			GameObject.Destroy(_ObjectItem[i]);
		_ObjectItem.Clear();
	}

	/// <summary>
	/// Broadcasts "UpdateGear" with the user ID through the inventory object's hierarchy;
	/// DontRequireReceiver avoids errors when no child handles it.
	/// </summary>
	private static void TryUpdateGear()
	{
		if (ResManage.ui_inventory != null) {
			User user = Game.GetInstance().GetUser();
			if (user != null) {
				ResManage.ui_inventory.gameObject.BroadcastMessage("UpdateGear", user.Data.user_id, SendMessageOptions.DontRequireReceiver);
				Game.UpdateIconEquip();
			}
		}
	}

	private void UpdateMoney()
	{
		UpdateGold();
		UpdateCookie();
	}

	/// <summary>
	/// Shows the user's chip count and does nothing while the screen object is inactive.
	/// </summary>
	public void UpdateCookie()
	{
		Game game = Game.GetInstance();
		User user = game.GetUser();
		if (user != null) {
			if (gameObject.activeSelf) {
				_Cookie.GetComponent<Text>().text = user.Data.chip.Number();
			}
		}
	}
	public void UpdateGold()
	{
		Game game = Game.GetInstance();
		User user = game.GetUser();
		if (user != null) {
			if (gameObject.activeSelf) {
				_Gold.GetComponent<Text>().text = user.Data.gold.Number();
			}
		}
	}

	public override bool OnCheckOpen() { return true; }
	/// <summary>
	/// Refreshes gear, money and the item list, then applies a pending tab from ChangeSaveTab once
	/// and clears it.
	/// </summary>
	public override void OnOpen()
	{
		TryUpdateGear();
		UpdateMoney();
		UpdateData();

		if (save_tab != -1) {
			_Tab[save_tab].GetComponent<Toggle>().isOn = true;
			save_tab = -1;
		}
	}

	public override void OnClose()
	{
	}

	/// <summary>
	/// Rebuilds the row lists from scratch and redraws; inventory records with no ItemsDB entry get
	/// no row.
	/// </summary>
	public void UpdateData()
	{
		User user = Game.Instance.GetUser();
		if (user == null) return;

		List<User.InventoryData> inventory = user.Inventory;

		for (int i = 0; i < _ItemInfo.Length; ++i)
			_ItemInfo[i].Clear();
		
		if (inventory != null) {
			for (int i = 0; i < inventory.Count; i++) {
				
				User.InventoryData inventory_data = inventory[i];
				
				int item_id = inventory_data.item.item_id;
				
				Item.ItemInfo item_info = new Item.ItemInfo();
				ItemEntry entry = ItemsDB.GetItem(item_id);
				
				item_info._ID = item_id;
				if (entry != null) {
					item_info._En = entry;
					item_info._Name = entry.name;
					item_info._Desc = entry.desc;
					item_info._Quantity = inventory_data.quantity;
					item_info._Item = inventory_data.item;

					// Picks the header type: ID ranges take priority over entry.type; any other
					// item stays "etc".
					string type_str = "etc";
					// For example, ID 350 becomes "cookie" and ID 700 becomes "equipment_set"
					// whatever their type; "equipment_set" is later matched by the "equipment"
					// prefix filter.
					if(item_info._ID >= 301 && item_info._ID <= 400)
						type_str = "cookie";
					else if(item_info._ID >= 501 && item_info._ID <= 1000)
						type_str = "equipment_set";
					else if (entry.type == 1)
						type_str = "usable";
					else if (entry.type == 2) {
						// Type 2 items use their slot: 1 top, 2 down, 6 frame, 7 theme; any other
						// slot keeps "etc".
						if (entry.slot == 1)
							type_str = "equipment_top";
						else if (entry.slot == 2)
							type_str = "equipment_down";
						else if (entry.slot == 6)
							type_str = "equipment_frame";
						else if (entry.slot == 7)
							type_str = "theme";
					}
					item_info._TypeString = type_str;

					
					// Rows are stored in inventory order.
					_ItemInfo[0].Add(item_info);
				}
			}
		}
		
		DrawData();
	}

	/// <summary>
	/// Recreates one element per row and keeps the previous selection when an item with the same ID
	/// is drawn again.
	/// </summary>
	public void DrawData()
	{
		if (_ItemInfo.Length <= 0) return;

		DoResetContent();

		// The selection is cached and then cleared, so it only comes back if a matching ID is
		// found below.
		Item.ItemInfo cache = _SelectData;
		UpdateSelectData(null);

		for (int i = 0; i < _ItemInfo.Length; ++i) {
			List<Item.ItemInfo> target = _ItemInfo[i];
			Sprite bg_item = Resources.Load<Sprite>("Inventory/bg_item");
			for (int j = 0; j < target.Count; ++j) {
				Item.ItemInfo item = target[j];
				GameObject element = Instantiate(Resources.Load("Inventory/item_inventory")) as GameObject;

				element.transform.Find("head").GetComponent<Image>().sprite = Resources.Load<Sprite>("Shop/Head/" + item._TypeString);
				element.transform.Find("bg").GetComponent<Image>().sprite = bg_item;
				element.transform.Find("head/Text").GetComponent<Text>().text = item._Name;
				Transform quantity = element.transform.Find("quantity");
				// The quantity badge is shown only for quantities above 1.
				quantity.GetChild(0).GetComponent<Text>().text = item._Quantity > 1 ? item._Quantity.Number() : string.Empty;
				if (item._Quantity > 1) quantity.gameObject.SetActive(true);
				else quantity.gameObject.SetActive(false);

				Transform autouse = element.transform.Find("autouse");
				if (IsItemStillUse(item._ID)) {
					autouse.gameObject.SetActive(true);
				} else {
					autouse.gameObject.SetActive(false);
				}

				element.transform.Find("icon").GetComponent<Image>().sprite = ItemsDB.GetIcon(item._ID, element.transform.Find("icon").GetComponent<Image>());
				element.GetComponent<Toggle>().group = _Content.GetComponent<ToggleGroup>();
				// The "i_j" name is the key FilterItem and BCUpdateSelectDetail use to find the
				// row in _ItemInfo.
				element.name = i + "_" + j;
				element.transform.SetParent(_Content.transform, false);
				_ObjectItem.Add(element);

				if (cache != null && cache._ID == item._ID) {
					UpdateSelectData(item);
					element.GetComponent<Toggle>().isOn = true;
				}
			}
		}

		// Runs on the main game object's coroutine runner, and filtering is delayed so it happens
		// after the new elements are in place.
		Game.getMain().StartCoroutine(FilterDelay());
	}

	/// <summary>
	/// Waits until the end of the frame, when objects removed with Destroy in DoResetContent are
	/// gone, so FilterItem only parses current "i_j" children.
	/// </summary>
	private IEnumerator FilterDelay()
	{
		yield return new WaitForEndOfFrame();
		FilterItem(tab_selected, _TypeString[type_cat][type_selected[type_cat]]);
	}
	
	/// <summary>
	/// args are the list index and row index, matching the element's "i_j" name.
	/// </summary>
	public void BCUpdateSelectDetail(object[] args)
	{
		_SelectData = _ItemInfo[(int)args[0]][(int)args[1]];
		UpdateSelectData(_SelectData);
	}
	
	/// <summary>
	/// Remembers the type's position in the current category when it is listed; an unlisted string
	/// is still used for this filter pass.
	/// </summary>
	public void BCUpdateSelectType(object[] args)
	{
		string type = args[0].ToString();
		for (int i = 0; i < _TypeString[type_cat].Length; ++i)
			if (type.Equals(_TypeString[type_cat][i])) {
				type_selected[type_cat] = i;
				break;
			}
		FilterItem(tab_selected, type);
	}

	/// <summary>
	/// Finds the clicked tab's index, resets to category 0 and filters with that category's current
	/// type.
	/// </summary>
	public void DoTabClick(GameObject obj)
	{
		for (int i = 0; i < _Tab.Length; ++i) {
			Toggle toggle = _Tab[i].GetComponent<Toggle>();
			if (obj == _Tab[i]) {
				tab_selected = i;
				break;
			}
		}

		UpdateTypeCat(0);
		FilterItem(tab_selected, _TypeString[type_cat][type_selected[type_cat]]);
	}

	public void ChangeSaveTab(int index)
	{
		save_tab = index;
	}

	/// <summary>
	/// Only category 0 exists; it points the menu scroll view at _ContentMenu0 and shows that menu.
	/// </summary>
	private void UpdateTypeCat(int idx)
	{
		type_cat = idx;

		if (idx == 0) {
			_ScrollRectMenu.content = _ContentMenu0.GetComponent<RectTransform>();
		}

		_ContentMenu0.gameObject.SetActive(idx == 0);
	}

	/// <summary>
	/// Hiding an element also turns its toggle off, and it clears the detail panel if that
	/// element's item is the current selection.
	/// </summary>
	private void ClearSelectItem(GameObject obj, bool set, Item.ItemInfo item)
	{
		obj.SetActive(set);
		if (!set) {
			obj.GetComponent<Toggle>().isOn = false;
			if (_SelectData != null && _SelectData._ID == item._ID)
				UpdateSelectData(null);
		}
	}

	/// <summary>
	/// Shows elements whose tab and type match and hides the rest, then adds filler objects so
	/// short lists reach 10 cells.
	/// </summary>
	private void FilterItem(int tab, string type_string)
	{
		// DestroyImmediate removes the old fillers before the loop, because their name "bg" has no
		// "_" and would fail int.Parse.
		for(int i = 0; i < _BG.Count; ++i)
			DestroyImmediate(_BG[i]);
		_BG.Clear();

		int count = 0;
		print(tab + "/" + type_string);
		foreach(Transform obj in _Content.transform) {
			string[] parts = obj.gameObject.name.Split('_');
			int row_tab = int.Parse(parts[0]);
			int idx = int.Parse(parts[1]);
			Item.ItemInfo cur_item = _ItemInfo[row_tab][idx];
			if (row_tab == tab) {
				// "equipment" matches any type string starting with those 9 characters, such as
				// "equipment_top" or "equipment_set"; every other filter must match exactly.
				if (type_string.Equals("equipment")) {
					if (cur_item._TypeString != null
						&& cur_item._TypeString.Length >= 9
						&& cur_item._TypeString.Substring(0, 9).Equals(type_string)) {
						count++;
						ClearSelectItem(obj.gameObject, true, cur_item);
					} else {
						ClearSelectItem(obj.gameObject, false, cur_item);
					}
				} else {
					if (type_string.Equals(cur_item._TypeString)) {
						count++;
						ClearSelectItem(obj.gameObject, true, cur_item);
					} else {
						ClearSelectItem(obj.gameObject, false, cur_item);
					}
				}
			} else {
				ClearSelectItem(obj.gameObject, false, cur_item);
			}
		}
		// For example, 3 matches add 7 fillers, 11 matches add 1 to make the count even, and 12
		// add none.
		int size = 0;
		if (count < 10) size = 10 - count;
		else if (count % 2 != 0) size = 1;

		for (int i = 0; i < size; ++i) {
			GameObject obj = Instantiate(Resources.Load("Inventory/item_inventory_bg")) as GameObject;
			obj.name = "bg";
			obj.transform.SetParent(_Content.transform, false);
			_BG.Add(obj);
		}
	}

	/// <summary>
	/// Equip and use send the same request with the selection's flattened index.
	/// </summary>
	public void DoEquipItem()
	{
		if (_SelectData == null) return;
		Game.Instance.DoUseItem(_SelectDataIndex, 0);
	}

	public void DoUseItem()
	{
		if (_SelectData == null) return;
		Game.Instance.DoUseItem(_SelectDataIndex, 0);
	}

	/// <summary>
	/// Shows the auto-use notice only once; the "WarnAutoUse" PlayerPrefs key records that it was
	/// shown.
	/// </summary>
	private void TryWarnAutoUse()
	{
		if (!PlayerPrefs.HasKey("WarnAutoUse")) {
			PlayerPrefs.SetInt("WarnAutoUse", 1);
			Game.Instance.DoDialogMessage("ไอเทมจะถูกใช้อัตโนมัติ\nเมื่อเริ่มเกม");
		}
	}

	/// <summary>
	/// Redraws afterwards so the row's autouse marker and the action button reflect the new flag.
	/// </summary>
	public void DoUseItemAuto()
	{
		if (_SelectData == null) return;
		TryWarnAutoUse();
		AutoUseItem(_SelectData._ID, true);
		DrawData();
	}

	public void DoUnuseItemAuto()
	{
		if (_SelectData == null) return;
		AutoUseItem(_SelectData._ID, false);
		DrawData();
	}

	public void DoUnEquipAll()
	{
		Unequip.All(false);
	}

	public void Clear()
	{
		_Gear.GetComponent<Gear>().ClearData();
	}
}
