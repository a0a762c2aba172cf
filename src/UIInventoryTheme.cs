/*
 * Lists the themes the user can pick, previews the chosen one and sends the use or unequip request
 * for it. UpdateData collects a default theme, the theme items in the inventory and the equipped
 * theme, and DrawData makes one toggle per theme, named by item ID. OnSelect reads that name to
 * update the preview and to enable the Use button only when the choice differs from the equipped
 * theme. Equipment slot 6 holds the theme; an empty slot means the default theme ID.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class UIInventoryTheme : IUI
{
	/// <summary>
	/// Fallback theme ID used when equipment slot 6 has an item_id of 0 or less.
	/// </summary>
	private const int DefaultThemeID = 5101;
	private const int ThemeEquipIndex = 6;
	private const int ThemeSlot = 7;

	private GameObject _InventoryTheme;
	private GameObject _Content;
	private GameObject _Template;
	private ThemePreview _Preview;
	private Button _UseButton;

	/// <summary>
	/// Theme items in display order; the default theme is always first.
	/// </summary>
	private List<ItemData> _Themes = new List<ItemData>();
	private List<GameObject> _ObjectItem = new List<GameObject>();
	private ItemEntry _CurSelect;

	public GameObject inventory_theme { get { return _InventoryTheme; } }

	public override bool OnCheckOpen() { return true; }
	public override void OnOpen()
	{
		UpdateData();
	}
	
	public override void OnClose()
	{
	}

	/// <summary>
	/// Looks up its objects by path; the template row is hidden and only cloned.
	/// </summary>
	public void init()
	{
		_InventoryTheme = GameObject.Find("info_data/inventory_theme");
		_InventoryTheme.SetActive(false);
		_Content = transform.Find("right/content").gameObject;
		_Template = _Content.transform.Find("item").gameObject;
		_Template.SetActive(false);

		_Preview = transform.Find("bg/preview").GetComponent<ThemePreview>();
		_UseButton = transform.Find("use").GetComponent<Button>();
	}

	/// <summary>
	/// Returns the equipped theme's entry, or the default theme's entry when the slot is empty, and
	/// null without a user.
	/// </summary>
	private ItemEntry GetCurrentTheme()
	{
		User user = Game.Instance.GetUser();
		if (user == null) return null;

		List<ItemData> user_equip = user.Equipment;
		int item_id = DefaultThemeID;
		if (user_equip[ThemeEquipIndex].item_id > 0)
			item_id = user_equip[ThemeEquipIndex].item_id;

		return ItemsDB.GetItem(item_id);
	}

	/// <summary>
	/// Ignores toggles switching off, and reads the theme ID back from the object name set in
	/// DrawData.
	/// </summary>
	public void OnSelect(GameObject obj)
	{
		bool isOn = obj.transform.Find("Toggle").GetComponent<Toggle>().isOn;
		if (!isOn) return;
		int theme_id = int.Parse(obj.name);
		
		ItemEntry entry = ItemsDB.GetItem(theme_id);
		if (entry == null) return;

		User user = Game.GetInstance().GetUser();
		if (user != null) {
			int item_id = DefaultThemeID;
			if (user.Equipment[ThemeEquipIndex].item_id > 0)
				item_id = user.Equipment[ThemeEquipIndex].item_id;
			// Use is enabled only for a theme other than the one equipped; for example, picking
			// 5101 while slot 6 is empty leaves it disabled.
			_UseButton.interactable = (entry.id != item_id);
		}

		_Preview.SetTheme(entry.id);
		_CurSelect = entry;
	}

	/// <summary>
	/// Rebuilds the theme list from scratch on each call.
	/// </summary>
	public void UpdateData()
	{
		User user = Game.Instance.GetUser();
		if (user == null) return;

		_Themes.Clear();
		_Themes.Add(new ItemData() {
			item_id = DefaultThemeID,
		});

		List<User.InventoryData> ivds = user.Inventory;
		for (int i = 0; i < ivds.Count; ++i) {
			User.InventoryData ivd = ivds[i];
			ItemEntry entry = ItemsDB.GetItem(ivd.item.item_id);
			if (entry == null) continue;
			// A theme is an inventory item whose entry has type 2 and slot 7.
			if (entry.type == 2
				&& entry.slot == ThemeSlot) {
				_Themes.Add(ivd.item);
			}
		}

		List<ItemData> equips = user.Equipment;
		// The equipped item is added at the end unless its ID is the default theme's.
		if (equips[ThemeEquipIndex].item_id != DefaultThemeID) {
			_Themes.Add(equips[ThemeEquipIndex]);
		}

		DrawData();
	}

	/// <summary>
	/// Replaces all theme rows, skipping IDs that have no ItemsDB entry.
	/// </summary>
	private void DrawData()
	{
		for (int i = 0; i < _ObjectItem.Count; ++i)
			Destroy(_ObjectItem[i]);
		_ObjectItem.Clear();

		ItemEntry select = GetCurrentTheme();

		for (int i = 0; i < _Themes.Count; ++i) {
			ItemData ivd = _Themes[i];
			
			ItemEntry entry = ItemsDB.GetItem(ivd.item_id);
			if (entry == null)
				continue;

			GameObject obj = Instantiate(_Template);
			obj.name = ivd.item_id.ToString();
			Toggle toggle = obj.transform.Find("Toggle").GetComponent<Toggle>();
			toggle.image.sprite = ItemsDB.GetThemeInvent(ivd.item_id, toggle.image);
			
			// Turns the equipped theme's toggle on and calls OnSelect directly so the preview and
			// Use button match it from the start.
			if (select.id == entry.id) {
				toggle.isOn = true;
				OnSelect(obj);
			}

			Text text = obj.transform.Find("Name").GetComponent<Text>();
			text.text = entry.name;

			Transform duration = obj.transform.Find("time");
			// Only themes with a positive duration show the countdown.
			bool active = ivd.duration > 0;
			duration.gameObject.SetActive(active);
			if (active) {
				AutoReduceTimeDigit countdown = duration.transform.Find("value").GetComponent<AutoReduceTimeDigit>();
				countdown.Set(ivd.duration);
			}

			obj.transform.SetParent(_Content.transform, false);
			obj.SetActive(true);

			_ObjectItem.Add(obj);
		}
	}

	/// <summary>
	/// Choosing the default theme sends an unequip for slot 6; any other theme uses the first
	/// inventory record with that item ID.
	/// </summary>
	public void DoUse()
	{
		User user = Game.Instance.GetUser();
		if (user == null) return;

		if (_CurSelect.id == DefaultThemeID) {
			Remote remote = GameNetwork.GetInstance().GetRemote();
			if (remote != null) 
				remote.GetPacket().SendUnequipItem(ThemeEquipIndex);
		} else {
			List<User.InventoryData> ivds = user.Inventory;
			for (int i = 0; i < ivds.Count; ++i) {
				if (ivds[i].item.item_id == _CurSelect.id) {
					Game.GetInstance().DoUseItem(i, 0);
					break;
				}
			}
		}

		// Disabled until the player picks a different theme.
		_UseButton.interactable = false;
	}
}
