/*
 * Builds the item table from JSON and serves names, type labels, icons, theme images and equipment
 * objects by id. CreateEntry replaces db through BuildEntry, whose index 0 is a placeholder, and
 * Init then rebuilds db_item and the three label tables, so it must run before any getter. The
 * asset getters share one pattern: they try the loader's synchronous Load, and when it returns
 * null they hand back a loading asset at once. A coroutine on Game.getMain() then fetches the
 * asset and applies it, or a default, to the target or callback. Theme images come from
 * "items_theme" under the item's icon name plus "_invent", "_shop" or "_preview".
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Pritaza;
using UnityEngine.UI;

public class ItemsDB
{
	/// <summary>
	/// Index 0 is the id 0 placeholder that GetItem returns for unknown ids.
	/// </summary>
	public static List<ItemEntry> db = null;
	public static Dictionary<int, ItemEntry> db_item;

	/// <summary>
	/// Keyed by boxed int codes; lookups with an int field box to an equal key, and a missing key
	/// reads back as null.
	/// </summary>
	static Hashtable _TypeString = new Hashtable();
	static Hashtable _SubTypeString = new Hashtable();
	static Hashtable _SlotString = new Hashtable();

	static ItemsDB ()
	{
	}
	
	public static void Init()
	{
		// Throws if two rows share an id, including a JSON row with id 0 against the placeholder.
		db_item = db.ToDictionary(v => v.id);

		// The labels are cleared first, since Hashtable.Add throws on an existing key and Init runs
		// again with each CreateEntry.
		_TypeString.Clear();
		_SubTypeString.Clear();
		_SlotString.Clear();
		// Type codes 1 to 3 have labels; any other code has none, and GetTypeString then returns
		// "???".
		_TypeString.Add(1, "ใช้งาน");
		_TypeString.Add(2, "สวมใส่");
		_TypeString.Add(3, "ทั่วไป");
		
		_SubTypeString.Add(1, "ตัวเอง");
		_SubTypeString.Add(2, "เป้าหมาย");
		_SubTypeString.Add(3, "ส่วนตัว");

		// Slot codes run from 1 to 7; GetEquipment turns a slot code into a User.UserEquipmentSlot
		// value by subtracting 1.
		_SlotString.Add(1, "หมวก");
		_SlotString.Add(2, "ป้ายชื่อ");
		_SlotString.Add(3, "ส่วนซ้าย");
		_SlotString.Add(4, "ส่วนขวา");
		_SlotString.Add(5, "ตรงกลาง");
		_SlotString.Add(6, "กรอบ");
		_SlotString.Add(7, "ธีม");
	}

	public static ItemEntry GetItem(int id)
	{
		ItemEntry item;
		if (db_item.TryGetValue(id, out item)) {
			return item;
		}
		return db[0];
	}

	public static string GetName(int id)
	{
		ItemEntry item;
		if (db_item.TryGetValue(id, out item)) {
			return item.name;
		}
		
		// An unknown id 12 gives "ITEM#12".
		return String.Format("ITEM#{0}", id);
	}

	/// <summary>
	/// Joins the labels with "/", dropping any sub-type or slot segment that has no label. For
	/// example, type 2, sub_type 0 and slot 3 give _TypeString[2] + "/" + _SlotString[3]. An
	/// unknown id, or a type without a label such as the placeholder's 0, gives "???".
	/// </summary>
	public static string GetTypeString(int id)
	{
		ItemEntry item;
		if (db_item.TryGetValue(id, out item) && _TypeString[item.type] != null) {
			string name = _TypeString[item.type].ToString();
			if (_SubTypeString[item.sub_type] != null) {
				name += "/" + _SubTypeString[item.sub_type].ToString();
			}
			if (_SlotString[item.slot] != null) {
				name += "/" + _SlotString[item.slot].ToString();
			}

			return name;
		} else {
			return "???";
		}
	}

	/// <summary>
	/// The callback destroys the indicator and, if the target still exists, sets a whole-texture,
	/// centre-pivot sprite; a null result falls back to the default item icon.
	/// </summary>
	private static IEnumerator LoadIcon(string asset_name, SpriteRenderer img, GameObject progress)
	{
		yield return Game.Instance.loader.Load ("items_icon", asset_name, typeof(Texture2D), delegate(UnityEngine.Object v) {
			if (progress != null) {
				GameObject.Destroy(progress);
			}
			if (img != null) {
				Sprite spr = null;
				if (v != null) {
					Texture2D tex = v as Texture2D;
					spr = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
				} else {
					spr = Resources.Load<Sprite>("Item/Icon/default");
				}
				
				img.sprite = spr;
			}
		});
	}

	private static IEnumerator LoadIcon(string asset_name, Image img, GameObject progress)
	{
		yield return Game.Instance.loader.Load ("items_icon", asset_name, typeof(Texture2D), delegate(UnityEngine.Object v) {
			if (progress != null) {
				GameObject.Destroy(progress);
			}
			if (img != null) {
				Sprite spr = null;
				if (v != null) {
					Texture2D tex = v as Texture2D;
					spr = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
				} else {
					spr = Resources.Load<Sprite>("Item/Icon/default");
				}
				
				img.sprite = spr;
			}
		});
	}

	public static Sprite GetIcon(int id, Image img)
	{
		ItemEntry item;
		// The id > 0 test keeps the placeholder from loading its "-" icon name; id 0 returns null.
		if (db_item.TryGetValue(id, out item) && id > 0) {
			Texture2D t = Game.Instance.loader.Load<Texture2D>("items_icon", item.icon);
			if (t != null) {
				return Sprite.Create(t, new Rect(0, 0, t.width, t.height), new Vector2(0.5f, 0.5f));
			} else {
				GameObject loading = GameObject.Instantiate(Resources.Load("Loading/loading_t2")) as GameObject;
				loading.transform.SetParent(img.transform, false);
				// The returned loading sprite is shown only until the coroutine sets the real or
				// default sprite on img.
				Game.getMain().StartCoroutine(LoadIcon(item.icon, img, loading));
				return Resources.Load<Sprite>("Item/Icon/loading");
			}
		}
		return null;
	}

	public static Sprite GetIcon(int id, SpriteRenderer img)
	{
		ItemEntry item;
		if (db_item.TryGetValue(id, out item) && id > 0) {
			Texture2D t = Game.Instance.loader.Load<Texture2D>("items_icon", item.icon);
			if (t != null) {
				return Sprite.Create(t, new Rect(0, 0, t.width, t.height), new Vector2(0.5f, 0.5f));
			} else {
				GameObject loading = GameObject.Instantiate(Resources.Load("Loading/loading_t1")) as GameObject;
				loading.transform.SetParent(img.transform, false);
				Vector3 p = loading.transform.localPosition;
				// Moves the indicator 0.1 along local z, off the plane of the sprite it covers.
				loading.transform.localPosition = new Vector3(p.x, p.y, p.z - 0.1f);
				Game.getMain().StartCoroutine(LoadIcon(item.icon, img, loading));
				return Resources.Load<Sprite>("Item/Icon/loading");
			}
		}
		return null;
	}

	/// <summary>
	/// Works like LoadIcon, but reads from "items_theme" and falls back to the inventory theme
	/// default.
	/// </summary>
	private static IEnumerator LoadThemeInvent(string asset_name, Image img, GameObject progress)
	{
		yield return Game.Instance.loader.Load ("items_theme", asset_name, typeof(Texture2D), delegate(UnityEngine.Object v) {
			if (progress != null) {
				GameObject.Destroy(progress);
			}
			if (img != null) {
				Sprite spr = null;
				if (v != null) {
					Texture2D tex = v as Texture2D;
					spr = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
				} else {
					spr = Resources.Load<Sprite>("Item/Themes/default_invent");
				}
				
				img.sprite = spr;
			}
		});
	}

	public static Sprite GetThemeInvent(int id, Image img)
	{
		ItemEntry item;
		if (db_item.TryGetValue(id, out item) && id > 0) {
			// An item with icon "abc" loads "abc_invent".
			Texture2D t = Game.Instance.loader.Load<Texture2D>("items_theme", item.icon + "_invent");
			if (t != null) {
				return Sprite.Create(t, new Rect(0, 0, t.width, t.height), new Vector2(0.5f, 0.5f));
			} else {
				GameObject loading = GameObject.Instantiate(Resources.Load("Loading/loading_t1")) as GameObject;
				loading.transform.SetParent(img.transform, false);
				Vector3 p = loading.transform.localPosition;
				// These offsets also apply under a UI Image target, as in the other theme getters.
				loading.transform.localPosition = new Vector3(p.x, p.y, p.z - 0.1f);
				Game.getMain().StartCoroutine(LoadThemeInvent(item.icon + "_invent", img, loading));
				return Resources.Load<Sprite>("Item/Themes/loading_invent");
			}
		}
		return null;
	}

	private static IEnumerator LoadThemeShopPreview(string asset_name, Image img, GameObject progress)
	{
		yield return Game.Instance.loader.Load ("items_theme", asset_name, typeof(Texture2D), delegate(UnityEngine.Object v) {
			if (progress != null) {
				GameObject.Destroy(progress);
			}
			if (img != null) {
				Sprite spr = null;
				if (v != null) {
					Texture2D tex = v as Texture2D;
					spr = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
				} else {
					spr = Resources.Load<Sprite>("Item/Themes/default_shop");
				}
				
				img.sprite = spr;
			}
		});
	}

	/// <summary>
	/// Works the same way as GetThemeInvent, but uses the "_shop" suffix and the shop loading and
	/// default sprites.
	/// </summary>
	public static Sprite GetThemeShopPreview(int id, Image img)
	{
		ItemEntry item;
		if (db_item.TryGetValue(id, out item) && id > 0) {
			Texture2D t = Game.Instance.loader.Load<Texture2D>("items_theme", item.icon + "_shop");
			if (t != null) {
				return Sprite.Create(t, new Rect(0, 0, t.width, t.height), new Vector2(0.5f, 0.5f));
			} else {
				GameObject loading = GameObject.Instantiate(Resources.Load("Loading/loading_t1")) as GameObject;
				loading.transform.SetParent(img.transform, false);
				Vector3 p = loading.transform.localPosition;
				loading.transform.localPosition = new Vector3(p.x, p.y, p.z - 0.1f);
				Game.getMain().StartCoroutine(LoadThemeShopPreview(item.icon + "_shop", img, loading));
				return Resources.Load<Sprite>("Item/Themes/loading_shop");
			}
		}
		return null;
	}

	private static IEnumerator LoadThemePreview(string asset_name, Image img, GameObject progress)
	{
		yield return Game.Instance.loader.Load ("items_theme", asset_name, typeof(Texture2D), delegate(UnityEngine.Object v) {
			if (progress != null) {
				GameObject.Destroy(progress);
			}
			if (img != null) {
				Sprite spr = null;
				if (v != null) {
					Texture2D tex = v as Texture2D;
					spr = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
				} else {
					spr = Resources.Load<Sprite>("Item/Themes/default_preview");
				}
				
				img.sprite = spr;
			}
		});
	}

	/// <summary>
	/// Works the same way as GetThemeInvent, but uses the "_preview" suffix and the preview loading
	/// and default sprites.
	/// </summary>
	public static Sprite GetThemePreview(int id, Image img)
	{
		ItemEntry item;
		if (db_item.TryGetValue(id, out item) && id > 0) {
			Texture2D t = Game.Instance.loader.Load<Texture2D>("items_theme", item.icon + "_preview");
			if (t != null) {
				return Sprite.Create(t, new Rect(0, 0, t.width, t.height), new Vector2(0.5f, 0.5f));
			} else {
				GameObject loading = GameObject.Instantiate(Resources.Load("Loading/loading_t1")) as GameObject;
				loading.transform.SetParent(img.transform, false);
				Vector3 p = loading.transform.localPosition;
				loading.transform.localPosition = new Vector3(p.x, p.y, p.z - 0.1f);
				Game.getMain().StartCoroutine(LoadThemePreview(item.icon + "_preview", img, loading));
				return Resources.Load<Sprite>("Item/Themes/loading_preview");
			}
		}
		return null;
	}

	/// <summary>
	/// When loading fails, only the TOP, FRAME and DOWN slots get a default object; other slots
	/// pass null. A result that is not a GameObject also reaches the callback as null.
	/// </summary>
	private static IEnumerator LoadEquipment(string asset_name, User.UserEquipmentSlot slot, Action<GameObject> callback)
	{
		yield return Game.Instance.loader.Load ("items_equipment", asset_name, typeof(GameObject), delegate(UnityEngine.Object v) {
			if (v == null) {
				if (slot == User.UserEquipmentSlot.EQUIPMENT_SLOT_TOP) {
					v = Resources.Load("Item/Equipment/default_top");
				} else if (slot == User.UserEquipmentSlot.EQUIPMENT_SLOT_FRAME) {
					v = Resources.Load("Item/Equipment/default_frame");
				} else if (slot == User.UserEquipmentSlot.EQUIPMENT_SLOT_DOWN) {
					v = Resources.Load("Item/Equipment/default_down");
				}
			}

			if (callback != null) {
				callback (v as GameObject);
			}
		});
	}

	/// <summary>
	/// The callback can run twice: once right away with the loaded object, a slot loading object or
	/// null, and once more from the coroutine when the synchronous load missed. Callers must handle
	/// the second call replacing the first.
	/// </summary>
	public static void GetEquipment(int id, Action<GameObject> callback)
	{
		GameObject go = null;
		ItemEntry item;
		if (db_item.TryGetValue(id, out item) && id > 0) {
			go = Game.Instance.loader.Load<GameObject>("items_equipment", item.icon);
			if (go == null) {
				// The cast applies before the subtraction, so slot code 1 becomes enum value 0.
				User.UserEquipmentSlot slot = (User.UserEquipmentSlot)item.slot-1;
				if (slot == User.UserEquipmentSlot.EQUIPMENT_SLOT_TOP) {
					go = Resources.Load("Item/Equipment/loading_top") as GameObject;
				} else if (slot == User.UserEquipmentSlot.EQUIPMENT_SLOT_FRAME) {
					go = Resources.Load("Item/Equipment/loading_frame") as GameObject;
				} else if (slot == User.UserEquipmentSlot.EQUIPMENT_SLOT_DOWN) {
					go = Resources.Load("Item/Equipment/loading_down") as GameObject;
				}

				Game.getMain().StartCoroutine(LoadEquipment(item.icon, slot, callback));
			}
		}
		// Runs even when go is null, such as for id 0 or an unknown id.
		if (callback != null) {
			callback(go);
		}
	}

	/// <summary>
	/// Only FRAME and DOWN have a "Gear/" default; every other slot returns null.
	/// </summary>
	public static GameObject GetDefaultGear(User.UserEquipmentSlot slot)
	{
		if (slot == User.UserEquipmentSlot.EQUIPMENT_SLOT_FRAME) {
			return Resources.Load("Gear/default_frame") as GameObject;
		} else if (slot == User.UserEquipmentSlot.EQUIPMENT_SLOT_DOWN) {
			return Resources.Load("Gear/default_down") as GameObject;
		}

		return null;
	}

	public static void CreateEntry(string json_str)
	{
		// Init must follow so db_item and the labels match the new list.
		db = BuildEntry(json_str);
		Init();
	}

	public static List<ItemEntry> BuildEntry(string json_str)
	{
		List<ItemEntry> lst = new List<ItemEntry>();
		// A top-level array is required; otherwise json_list is null and the loop throws.
		object json = Pritaza.MiniJSON.jsonDecode(json_str);
		ArrayList json_list = json as ArrayList;

		// The placeholder's auto keeps the default false.
		lst.Add(new ItemEntry() {
			id = 0,
			type = 0,
			sub_type = 0,
			slot = 0,
			name = "-",
			desc = "-",
			icon = "-"
		});

		for(int i = 0; i < json_list.Count; i++) {
			Hashtable row = json_list[i] as Hashtable;

			ItemEntry entry = new ItemEntry();
			// Missing numeric keys become 0 through Convert.ToInt32(null), so a row without a slot
			// maps to no slot label.
			entry.id = Convert.ToInt32(row["id"]);
			entry.type = Convert.ToInt32(row["type"]);
			entry.sub_type = Convert.ToInt32(row["sub_type"]);
			entry.slot = Convert.ToInt32(row["slot"]);
			if (row["name"] != null) {
				entry.name = row["name"].ToString();
			}
			if (row["desc"] != null) {
				entry.desc = row["desc"].ToString();
			}
			if (row["icon"] != null) {
				entry.icon = row["icon"].ToString();
			}
			// Without an "auto" key, the flag stays false.
			if (row["auto"] != null) {
				entry.auto = Convert.ToBoolean(row["auto"]);
			}

			lst.Add(entry);
		}

		return lst;
	}
}
