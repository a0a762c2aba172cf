/*
 * Keeps a table of buffs built from a JSON array and answers lookups by id. CreateEntry decodes
 * the JSON into db, with a placeholder at index 0, and Init then indexes it into db_buff; every
 * getter reads db_buff, so one of these must run before any lookup. GetIcon returns a sprite at
 * once when the loader already has the texture. Otherwise it attaches a loading indicator to the
 * target, returns a loading sprite, and starts a coroutine that later sets the real or default
 * sprite and destroys the indicator.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Pritaza;
using UnityEngine.UI;

public class BuffsDB
{
	/// <summary>
	/// Index 0 is always the id 0 placeholder from BuildEntry, which GetBuff returns for unknown
	/// ids.
	/// </summary>
	public static List<BuffEntry> db = null;
	public static Dictionary<int, BuffEntry> db_buff = null;

	static BuffsDB ()
	{
	}
	
	public static void Init()
	{
		// ToDictionary throws on a duplicate id, so a JSON row with id 0 collides with the
		// placeholder and Init fails.
		db_buff = db.ToDictionary(v => v.id);
	}

	public static BuffEntry GetBuff(int id)
	{
		BuffEntry buff;
		if (db_buff.TryGetValue(id, out buff)) {
			return buff;
		}
		return db[0];
	}

	public static string GetName(int id)
	{
		BuffEntry buff;
		if (db_buff.TryGetValue(id, out buff)) {
			return buff.name;
		}

		// An unknown id 7 gives "BUFF#7".
		return String.Format("BUFF#{0}", id);
	}

	/// <summary>
	/// The loader calls the callback when loading finishes; the sprite spans the whole texture with
	/// a centred pivot. A null result falls back to the default icon, and the Unity null check
	/// skips a target destroyed in the meantime.
	/// </summary>
	private static IEnumerator LoadIcon(string asset_name, SpriteRenderer img, GameObject progress)
	{
		yield return Game.Instance.loader.Load ("buffs_icon", asset_name, typeof(Texture2D), delegate(UnityEngine.Object v) {
			if (progress != null) {
				GameObject.Destroy(progress);
			}
			if (img != null) {
				Sprite spr = null;
				if (v != null) {
					Texture2D tex = v as Texture2D;
					spr = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
				} else {
					spr = Resources.Load<Sprite>("Buff/Icon/default");
				}
				
				img.sprite = spr;
			}
		});
	}
	private static IEnumerator LoadIcon(string asset_name, Image img, GameObject progress)
	{
		yield return Game.Instance.loader.Load ("buffs_icon", asset_name, typeof(Texture2D), delegate(UnityEngine.Object v) {
			if (progress != null) {
				GameObject.Destroy(progress);
			}
			if (img != null) {
				Sprite spr = null;
				if (v != null) {
					Texture2D tex = v as Texture2D;
					spr = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
				} else {
					spr = Resources.Load<Sprite>("Buff/Icon/default");
				}
				
				img.sprite = spr;
			}
		});
	}

	public static Sprite GetIcon(int id, Image img)
	{
		BuffEntry buff;
		// The id > 0 test excludes the placeholder, so id 0 returns null just like an unknown id.
		if (db_buff.TryGetValue(id, out buff) && id > 0) {
			Texture2D t = Game.Instance.loader.Load<Texture2D>("buffs_icon", buff.icon);
			if (t != null) {
				return Sprite.Create(t, new Rect(0, 0, t.width, t.height), new Vector2(0.5f, 0.5f));
			} else {
				GameObject loading = GameObject.Instantiate(Resources.Load("Loading/loading_t2")) as GameObject;
				loading.transform.SetParent(img.transform, false);
				// A static class cannot run coroutines, so Game.getMain() hosts it; the real
				// sprite reaches img later, and the returned sprite is only shown until then.
				Game.getMain().StartCoroutine(LoadIcon(buff.icon, img, loading));
				return Resources.Load<Sprite>("Buff/Icon/loading");
			}
		}
		return null;
	}

	public static Sprite GetIcon(int id, SpriteRenderer img)
	{
		BuffEntry buff;
		if (db_buff.TryGetValue(id, out buff) && id > 0) {
			Texture2D t = Game.Instance.loader.Load<Texture2D>("buffs_icon", buff.icon);
			if (t != null) {
				return Sprite.Create(t, new Rect(0, 0, t.width, t.height), new Vector2(0.5f, 0.5f));
			} else {
				GameObject loading = GameObject.Instantiate(Resources.Load("Loading/loading_t1")) as GameObject;
				loading.transform.SetParent(img.transform, false);
				Vector3 p = loading.transform.localPosition;
				// Moves the indicator 0.1 along local z so it sits off the plane of the sprite it
				// covers.
				loading.transform.localPosition = new Vector3(p.x, p.y, p.z - 0.1f);
				Game.getMain().StartCoroutine(LoadIcon(buff.icon, img, loading));
				return Resources.Load<Sprite>("Buff/Icon/loading");
			}
		}
		return null;
	}

	public static void CreateEntry(string json_str)
	{
		db = BuildEntry(json_str);
		Init();
	}

	public static List<BuffEntry> BuildEntry(string json_str)
	{
		List<BuffEntry> lst = new List<BuffEntry>();
		// The decoded value must be a top-level array; anything else leaves json_list null and
		// Count throws.
		object json = Pritaza.MiniJSON.jsonDecode(json_str);
		ArrayList json_list = json as ArrayList;

		lst.Add(new BuffEntry() {
			id = 0,
			type = 0,
			name = "-",
			desc = "-",
			icon = "-"
		});

		for(int i = 0; i < json_list.Count; i++) {
			Hashtable row = json_list[i] as Hashtable;

			BuffEntry entry = new BuffEntry();
			// A missing key gives Convert.ToInt32(null), which is 0, so a row without an id
			// duplicates the placeholder's id.
			entry.id = Convert.ToInt32(row["id"]);
			entry.type = Convert.ToInt32(row["type"]);
			// Unlike the placeholder's "-", absent text fields stay null.
			if (row["name"] != null) {
				entry.name = row["name"].ToString();
			}
			if (row["desc"] != null) {
				entry.desc = row["desc"].ToString();
			}
			if (row["icon"] != null) {
				entry.icon = row["icon"].ToString();
			}

			lst.Add(entry);
		}

		return lst;
	}
}
