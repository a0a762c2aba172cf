/*
 * Holds a fixed catalogue of gold packs defined in code. The static constructor indexes it by id,
 * so no Init call is needed before a lookup. GetItem and GetName fall back to the first pack and a
 * formatted label, and GetIcon loads a sprite from Resources by icon name.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using Pritaza;
using UnityEngine.UI;

public class ItemsGoldDB
{
	public static Dictionary<int, ItemGoldEntry> db_item;
	/// <summary>
	/// Each id equals its list index. The readonly keyword fixes only the reference, and db_item
	/// reflects the list as it stood when the class was first used.
	/// </summary>
	public static readonly List<ItemGoldEntry> db = new List<ItemGoldEntry>() {
		new ItemGoldEntry() {id = 0, name = "4 โกลด์", desc = "เงินจำนวน 4 โกลด์", icon="4g", price=33, product_id="com.selderio.slaveth.gold_4", lock_=false, gold = 4},
		new ItemGoldEntry() {id = 1, name = "19 โกลด์", desc = "เงินจำนวน 19 โกลด์", icon="19g", price=132, product_id="com.selderio.slaveth.gold_19", lock_=false, gold = 16},
		new ItemGoldEntry() {id = 2, name = "53 โกลด์", desc = "เงินจำนวน 53 โกลด์", icon="53g", price=330, product_id="com.selderio.slaveth.gold_53", lock_=false, gold = 40},
		new ItemGoldEntry() {id = 3, name = "111 โกลด์", desc = "เงินจำนวน 111 โกลด์", icon="111g", price=660, product_id="com.selderio.slaveth.gold_111", lock_=false, gold = 80},
		new ItemGoldEntry() {id = 4, name = "292 โกลด์", desc = "เงินจำนวน 292 โกลด์", icon="292g", price=1650, product_id="com.selderio.slaveth.gold_292", lock_=false, gold = 200},
		new ItemGoldEntry() {id = 5, name = "615 โกลด์", desc = "เงินจำนวน 615 โกลด์", icon="615g", price=3300, product_id="com.selderio.slaveth.gold_615", lock_=false, gold = 400},
	};

	static ItemsGoldDB ()
	{
		db_item = db.ToDictionary(v => v.id);
	}

	public static ItemGoldEntry GetItem(int id)
	{
		ItemGoldEntry item;
		if (db_item.TryGetValue(id, out item)) {
			return item;
		}
		// Unlike the other tables, db[0] here is a real pack (id 0), not a placeholder.
		return db[0];
	}

	public static string GetName(int id)
	{
		ItemGoldEntry item;
		if (db_item.TryGetValue(id, out item)) {
			return item.name;
		}
		
		// An unknown id 9 gives "ITEM Gold#9".
		return String.Format("ITEM Gold#{0}", id);
	}

	public static Sprite GetIcon(int id)
	{
		ItemGoldEntry item;
		if (db_item.TryGetValue(id, out item)) {
			// For id 2 the path is "ItemGold/Icon/53g"; Resources.Load returns null when no sprite
			// is found there.
			return Resources.Load<Sprite>("ItemGold/Icon/" + item.icon);
		}
		return null;
	}
}
