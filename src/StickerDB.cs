/*
 * Keeps static in-memory tables of sticker and sticker-pack definitions parsed from JSON, and
 * turns ids into sprites or prefabs from the "stickers" and "sticker_packs" bundles through
 * Game.Instance.loader. CreateEntry must run before any lookup: it parses the rows into a list,
 * then Init builds the id dictionary that the getters read. When a bundle asset is not available
 * right away, a getter returns a loading placeholder from Resources, parents a spinner under the
 * renderer and starts a coroutine on Game.getMain(). That coroutine later swaps in the real asset
 * or a default one. Pack lookups resolve their sticker ids through StickerDB.GetSticker.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;
using Pritaza;


public class StickerDB {
    /// <summary>
    /// Id index built from db by Init and null until CreateEntry runs; ToDictionary throws if two
    /// rows share an id, including a JSON row with id 0, because BuildEntry always adds its own id
    /// 0 entry.
    /// </summary>
    public static Dictionary<int, StickerEntry> db_sticker = null;
    /// <summary>
    /// Entry list from BuildEntry; index 0 is always the id 0 placeholder that GetSticker falls
    /// back to.
    /// </summary>
    public static List<StickerEntry> db = null;
    public static void Init() {
        db_sticker = db.ToDictionary((v)=>v.id);
    }

    /// <summary>
    /// Never returns null once loaded: an unknown id yields db[0], the id 0 entry with icon
    /// "default".
    /// </summary>
    public static StickerEntry GetSticker(int id) {
        StickerEntry entry;
        if(db_sticker.TryGetValue(id, out entry)) {
            return entry;
        }
        return db[0];
    }

    /// <summary>
    /// Coroutine behind GetIcon. The loader callback first destroys the spinner, then sets the
    /// renderer's sprite to the whole texture with a centre pivot, or to Sticker/default_icon when
    /// the load returned null. Unity's null check also skips renderers destroyed in the meantime.
    /// </summary>
    static System.Collections.IEnumerator LoadIcon(string asset_name, SpriteRenderer img, GameObject progress) {
        yield return Game.Instance.loader.Load("stickers", asset_name, typeof(Texture2D), delegate(UnityEngine.Object v){
            if(progress != null) {
                GameObject.Destroy(progress);
            }
            if(img != null) {

                Sprite sp = null;
                if(v != null) {
                    Texture2D tex = v as Texture2D;
                    sp = Sprite.Create(tex, new Rect(0,0,tex.width, tex.height), new Vector2(0.5f, 0.5f));
                } else {
                    sp = Resources.Load<Sprite>("Sticker/default_icon");
                }
                img.sprite = sp;
            }
        });
    }

    /// <summary>
    /// The id &gt; 0 test excludes the id 0 placeholder, so it and unknown ids return null. The
    /// asset name is icon plus "_icon", so icon "cat" loads "cat_icon". When that asset is not
    /// loaded yet, the returned sprite is only a loading image, and the coroutine later overwrites
    /// ren.sprite.
    /// </summary>
    public static Sprite GetIcon(int id, SpriteRenderer ren) {
        StickerEntry entry;
        if(db_sticker.TryGetValue(id, out entry) && id > 0) {
            Texture2D tex = Game.Instance.loader.Load<Texture2D>("stickers", entry.icon + "_icon");
            if(tex != null) {
                return Sprite.Create(tex, new Rect(0,0,tex.width, tex.height), new Vector2(0.5f, 0.5f));
            } 

            GameObject go = GameObject.Instantiate(Resources.Load("Loading/loading_t1")) as GameObject;
            go.transform.SetParent(ren.transform, false);
            Vector3 v = go.transform.localPosition;
            // Moves the spinner 0.1 units toward negative local z so it sits off the renderer's
            // own plane.
            go.transform.localPosition = new Vector3(v.x,v.y,v.z - 0.1f);
            Game.getMain().StartCoroutine(LoadIcon(entry.icon + "_icon", ren, go));
            return Resources.Load<Sprite>("Sticker/loading_icon");
        }
        
        return null;
    }

    /// <summary>
    /// Coroutine behind GetObject. It substitutes Sticker/default_sticker when the bundle load
    /// fails, so the callback receives a prefab unless Resources also lacks it.
    /// </summary>
    static System.Collections.IEnumerator LoadObject(string asset_name, System.Action<GameObject> callback) {
        yield return Game.Instance.loader.Load("stickers", asset_name, typeof(GameObject), delegate(UnityEngine.Object v){
            if(v == null) {
                v = Resources.Load<GameObject>("Sticker/default_sticker");
            }
            if(callback != null) {
                callback(v as GameObject);
            }
        });
    }

    /// <summary>
    /// Calls the callback synchronously exactly once: with null for id 0 or an unknown id, or with
    /// the loaded prefab. If the prefab is not loaded, it calls back with Sticker/loading_sticker
    /// and LoadObject calls back a second time later, so callers must accept repeated calls.
    /// </summary>
    public static void GetObject(int id, System.Action<GameObject> callback) {
        GameObject obj = null;
        StickerEntry entry;

        if(db_sticker.TryGetValue(id, out entry) && id > 0) {
            // The synchronous lookup and the async fallback in LoadObject both use the "stickers"
            // bundle.
            obj = Game.Instance.loader.Load<GameObject>("stickers", entry.icon + "_sticker");
            if(obj == null) {
                Game.getMain().StartCoroutine(LoadObject(entry.icon + "_sticker", callback));
                obj = Resources.Load<GameObject>("Sticker/loading_sticker");
            }
        }

        if(callback != null) {
            callback(obj);
        }
    }

    /// <summary>
    /// Replaces db as a whole and rebuilds the index, so entries from an earlier call do not
    /// survive.
    /// </summary>
    public static void CreateEntry(string json_str) {
        db = BuildEntry(json_str);

        Init();
    }

    /// <summary>
    /// Expects a top-level JSON array of objects. "id" goes through Convert.ToInt32, so a number or
    /// a numeric string works, while "icon" and "name" are optional and stay null when absent. The
    /// placeholder is added first so it lands at index 0.
    /// </summary>
    public static List<StickerEntry> BuildEntry(string json_str) {
        List<StickerEntry> list = new List<StickerEntry>();
        var dec = Pritaza.MiniJSON.jsonDecode(json_str);

        var arr = dec as ArrayList;

        list.Add(new StickerEntry() {id = 0, icon = "default", name="ไม่รู้จัก"});

        for(int i = 0; i < arr.Count; ++i) {

            Hashtable one_row = arr[i] as Hashtable;
            StickerEntry entry = new StickerEntry();

            entry.id = Convert.ToInt32(one_row["id"]);
            if(one_row["icon"] != null) {
                entry.icon = one_row["icon"].ToString();
            }

            if(one_row["name"] != null) {
                entry.name = one_row["name"].ToString();
            }

            list.Add(entry);
        }
        return list;

    }

}
/// <summary>
/// The sticker array holds StickerDB ids in slot order, as GetByPackAndSlot reads it.
/// </summary>
public class PackEntry {
	public int id;
	public string icon;
	public int[] sticker;
}
/// <summary>
/// Sticker pack DB
/// </summary>
public static class StickerPackDB {
	/// <summary>
	/// Unlike StickerDB, no placeholder row is added, so unknown pack ids have no fallback.
	/// </summary>
	private static List<PackEntry> db_pack;
	private static Dictionary<int, PackEntry> db_sticker_pack = null;
    
    public static void Init() {
        db_sticker_pack = db_pack.ToDictionary((v)=>v.id);
    }
	
    /// <summary>
    /// Returns null for an unknown id; GetByPack relies on that to signal a missing pack.
    /// </summary>
    public static PackEntry GetPack(int id) {
		PackEntry pack;
        if(db_sticker_pack.TryGetValue(id, out pack)) {
            return pack;
        }
		return null;
	}
    
    /// <summary>
    /// Same flow as StickerDB.LoadIcon but against "sticker_packs", falling back to the default
    /// tab's normal image.
    /// </summary>
    static System.Collections.IEnumerator LoadPackIcon(string asset_name, SpriteRenderer img, GameObject progress) {
        yield return Game.Instance.loader.Load("sticker_packs", asset_name, typeof(Texture2D), delegate(UnityEngine.Object v){
            if(progress != null) {
                GameObject.Destroy(progress);
            }
            if(img != null) {
                Sprite sp = null;
                if(v != null) {
                    Texture2D tex = v as Texture2D;
                    sp = Sprite.Create(tex, new Rect(0,0,tex.width, tex.height), new Vector2(0.5f, 0.5f));
                } else {
                    sp = Resources.Load<Sprite>("Sticker/Tab/default/normal");
                }
                img.sprite = sp;
            }
        });
    }
    
	/// <summary>
	/// Id -2 is served straight from Resources without consulting the pack table. Other ids load
	/// icon plus "_normal" and follow the same spinner-and-coroutine path as StickerDB.GetIcon;
	/// unknown ids return null.
	/// </summary>
	public static Sprite GetPackIcon(int id, SpriteRenderer ren) {
        if(id == -2) {
            return Resources.Load<Sprite>("Sticker/Tab/recent/normal");
        }

		PackEntry pack;
		if(db_sticker_pack.TryGetValue(id, out pack)) {
		    Texture2D tex = Game.Instance.loader.Load<Texture2D>("sticker_packs", pack.icon + "_normal");
            if(tex != null) {
                return Sprite.Create(tex, new Rect(0,0,tex.width, tex.height), new Vector2(0.5f, 0.5f));
            } else {
                GameObject go = GameObject.Instantiate(Resources.Load("Loading/loading_t1")) as GameObject;
                go.transform.SetParent(ren.transform, false);
                Vector3 v = go.transform.localPosition;
                go.transform.localPosition = new Vector3(v.x,v.y,v.z - 0.1f);
                Game.getMain().StartCoroutine(LoadPackIcon(pack.icon + "_normal", ren, go));
                return Resources.Load<Sprite>("Sticker/Tab/loading/normal");
            }
        }
		return null;
	}
    
    /// <summary>
    /// Same as LoadPackIcon except its fallback is the default tab's selected image.
    /// </summary>
    static System.Collections.IEnumerator LoadPackIconLock(string asset_name, SpriteRenderer img, GameObject progress) {
        yield return Game.Instance.loader.Load("sticker_packs", asset_name, typeof(Texture2D), delegate(UnityEngine.Object v){
            if(progress != null) {
                GameObject.Destroy(progress);
            }
            if(img != null) {
                Sprite sp = null;
                if(v != null) {
                    Texture2D tex = v as Texture2D;
                    sp = Sprite.Create(tex, new Rect(0,0,tex.width, tex.height), new Vector2(0.5f, 0.5f));
                } else {
                    sp = Resources.Load<Sprite>("Sticker/Tab/default/selected");
                }
                img.sprite = sp;
            }
        });
    }
    
	/// <summary>
	/// Mirror of GetPackIcon using the "_selected" asset suffix and the selected placeholder and
	/// recent images.
	/// </summary>
	public static Sprite GetPackIconLock(int id, SpriteRenderer ren) {
        if(id == -2) {
            return Resources.Load<Sprite>("Sticker/Tab/recent/selected");
        }
		PackEntry pack;
		if(db_sticker_pack.TryGetValue(id, out pack)) {
		    Texture2D tex = Game.Instance.loader.Load<Texture2D>("sticker_packs", pack.icon + "_selected");
            if(tex != null) {
                return Sprite.Create(tex, new Rect(0,0,tex.width, tex.height), new Vector2(0.5f, 0.5f));
            } else {
                GameObject go = GameObject.Instantiate(Resources.Load("Loading/loading_t1")) as GameObject;
                go.transform.SetParent(ren.transform, false);
                Vector3 v = go.transform.localPosition;
                go.transform.localPosition = new Vector3(v.x,v.y,v.z - 0.1f);
                Game.getMain().StartCoroutine(LoadPackIconLock(pack.icon + "_selected", ren, go));
                return Resources.Load<Sprite>("Sticker/Tab/loading/selected");   
            }
		}
		return null;
	}
	
	/// <summary>
	/// Linear scan over every pack's stickers; the first pack in list order that contains the id
	/// wins, and -1 means no pack holds it.
	/// </summary>
	public static int GetPackIDByStickerID(int id){
		for (int i = 0; i < db_pack.Count; i++) {
			PackEntry pack = db_pack[i];
			for (int j = 0; j < pack.sticker.Length; j++) {
				if (pack.sticker[j] == id) {
					return pack.id;
				}
			}
    	}
		return -1;
	}
	
	/// <summary>
	/// Keeps slot order, and unknown sticker ids become the id 0 placeholder through GetSticker.
	/// The list length therefore always equals the pack's sticker count, and null means only that
	/// the pack is unknown.
	/// </summary>
	public static List<StickerEntry> GetByPack(int pack){
		PackEntry entry = GetPack(pack);
		if (entry == null) {
			return null;
		}
		
		List<StickerEntry> list = new List<StickerEntry>();
		for (int i = 0; i < entry.sticker.Length; ++i) {
            list.Add(StickerDB.GetSticker(entry.sticker[i]));
        }
		
		return list;
	}
     
	/// <summary>
	/// Rebuilds the whole pack list on each call. For stickers [5, 9, 12], slot 1 returns the entry
	/// for id 9, and slot 3 returns null.
	/// </summary>
	public static StickerEntry GetByPackAndSlot(int pack, int slot) {
		List<StickerEntry> list = GetByPack(pack);
		if (list == null || slot < 0 || slot >= list.Count) {
			return null;
		}
		return list[slot];
	}

    public static void CreateEntry(string json_str) {
        db_pack = BuildEntry(json_str);

        Init();
    }
	
	/// <summary>
	/// Same row format as StickerDB.BuildEntry plus an optional "sticker" array of ids.
	/// </summary>
	public static List<PackEntry> BuildEntry(string json_str) {
		List<PackEntry> list = new List<PackEntry>();
		var dec = Pritaza.MiniJSON.jsonDecode(json_str);

		var arr = dec as ArrayList;
		
		for(int i = 0; i < arr.Count; ++i) {

			Hashtable one_row = arr[i] as Hashtable;
			PackEntry entry = new PackEntry();
			
			entry.id = Convert.ToInt32(one_row["id"]);
			if(one_row["icon"] != null) {
				entry.icon = one_row["icon"].ToString();
			}
			
			// A missing "sticker" key still produces an empty array, so entry.sticker is never
			// null, which GetPackIDByStickerID and GetByPack rely on.
			List<int> sticker = new List<int>();
			if(one_row["sticker"] != null) {
				ArrayList sticker_json = one_row["sticker"] as ArrayList;
				for(int j = 0; j < sticker_json.Count; ++j) {
					sticker.Add(Convert.ToInt32(sticker_json[j]));
				}
			}
			
			entry.sticker = sticker.ToArray();
			list.Add(entry);
		}
		return list;
	}
}
