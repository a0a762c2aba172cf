// The prefabs' part of the scene table: what a Resources prefab holds that its scripts need set (arrays, plain templates); all else is blank.
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class Prefabs
{
	// The 10-baht offer's store product (its panel's buy and its Lobby button).
	public const string OfferProduct = "com.example.event_10bath";

	// After each Host.Reset (the Resources cache goes with it), before the scenes load.
	public static void Register()
	{
		Friend();
		Ranking();
		Settings();
		Tutorial();
		// The Lobby's page dots (named by their page): a tap picks that page.
		foreach (string dot in new[] { "Lobby/non_selected", "Lobby/selected" })
			((GameObject)Resources.Load(dot)).GetComponent<ControlLobbyDotChoose>();
		Top<UIQuickTutor>("Info/quick_tutor");
		Inbox();
		Top<UIInboxDetail>("Info/inbox_detail", "root");
		((GameObject)Resources.Load("AdminConsole")).GetComponent<AdminServerSelect>();
		// A shop or inventory row: selected by a tap, its quantity and sale badges hold their text first.
		foreach (string row in new[] { "Shop/item_shop", "Inventory/item_inventory" })
		{
			Transform t = ((GameObject)Resources.Load(row)).transform;
			t.GetComponent<ItemSelected>();
			t.Find("quantity/text");
			t.Find("sale/text");
		}
		Menus(Top<UIShop>("Info/shop", "root"), "_ContentMenu0", "_ContentMenu1");
		Menus(Top<UIInventory>("Info/inventory", "root"), "_ContentMenu0");
		Top<UIInventoryTheme>("Info/inventory_theme", "root");
		// The shop's tabs and the theme rows: toggles of one group each, that show their page or select their row.
		UIShop shop = ((GameObject)Resources.Load("Info/shop")).transform.Find("root").GetComponent<UIShop>();
		foreach (GameObject tab in new[] { shop._TabCookie, shop._TabGold, shop._TabBath })
			Wire(tab, shop.gameObject, shop.DoTabClick, tab);
		Transform theme = ((GameObject)Resources.Load("Info/inventory_theme")).transform.Find("root"), item = theme.Find("right/content/item");
		Wire(item.Find("Toggle").gameObject, item.parent.gameObject, theme.GetComponent<UIInventoryTheme>().OnSelect, item.gameObject);
		Top<UIDailyEvent>("Info/daily_event");
		Top<UIEvent>("Info/event", "root");
		// The event wheel's roll reports to its wheel, not to the daily wheel.
		((GameObject)Resources.Load("Event/event_wheel")).transform.Find("root/roll").GetComponent<Roll>()._IsDailyBonus = false;
		// The panels of the bundle "event" that OpenUI opens: the 10-baht offer (bought or not, its buy) and the daily cookie.
		Transform offer = ((GameObject)Resources.Load("event/event_10bath")).transform.Find("root");
		offer.GetComponent<Event10BathStatus>();
		Set(offer.GetComponent<UIEventPurchase>(), "_ProductID", OfferProduct);
		((GameObject)Resources.Load("event/daily_cookie")).GetComponent<UIDailyCookie>();
	}

	// A panel that shows and hides its top object.
	static T Top<T>(string path, string script = null) where T : IUI
	{
		GameObject top = (GameObject)Resources.Load(path);
		T ui = (script == null ? top.transform : top.transform.Find(script)).GetComponent<T>();
		Set(ui, "_ActiveObject", top);
		return ui;
	}

	// Info/setting: the tabs sound, info and redeem with their pages; on the sound page the rows master,
	// music, sound and voice (min, max, bar) and the switches of those four, vibrate and hint.
	static void Settings()
	{
		UISetting ui = Top<UISetting>("Info/setting", "root");
		Transform root = ui.transform, sound = root.Find("sound");
		string[] tabs = { "sound", "info", "redeem" }, rows = { "master", "music", "sound", "voice" };
		Set(ui, "_Tab", tabs.Select(n => root.Find("tab/" + n).gameObject).ToArray());
		Set(ui, "_TabContent", tabs.Select(n => root.Find(n).gameObject).ToArray());
		Setting setting = sound.GetComponent<Setting>();
		Set(ui, "_SettingObject", setting);
		Set(ui, "_InfoObject", root.Find("info").GetComponent<Info>());
		root.Find("redeem").GetComponent<Redeem>();
		Set(setting, "_BTMin", rows.Select(n => sound.Find(n + "/min").GetComponent<Button>()).ToArray());
		Set(setting, "_BTMax", rows.Select(n => sound.Find(n + "/max").GetComponent<Button>()).ToArray());
		Set(setting, "_Bar", rows.Select(n => sound.Find(n + "/bar").GetComponent<Slider>()).ToArray());
		Set(setting, "_SWButton", rows.Concat(new[] { "vibrate", "hint" }).Select(n => sound.Find(n + "/switch").GetComponent<Toggle>()).ToArray());
	}

	// Info/tutorial: a dot per page, named by its index.
	static void Tutorial()
	{
		Transform root = Top<UITutorial>("Info/tutorial", "root").transform;
		for (int i = 0; i < 10; i++)
			root.Find("dot/" + i).gameObject.AddComponent<ControlTutorialDotChoose>();
	}

	// Info/inbox: a plain placeholder row (the list fills the rows in view from its row template, whose
	// tick box selects the row).
	static void Inbox()
	{
		UIInbox inbox = Top<UIInbox>("Info/inbox", "root");
		Set(inbox, "_Empty", Plain("row", inbox.transform));
		GameObject select = inbox.transform.Find("_Object/root/select").gameObject;
		select.AddComponent<Toggle>();
		select.AddComponent<UIInboxSelect>();
	}

	// Info/friend: the two tabs' lists, a plain row holder, and the beginner pages (0 invites, 1 accepted with its three marks).
	static void Friend()
	{
		Transform root = ((GameObject)Resources.Load("Info/friend")).transform.Find("root");
		// Made before the script, which takes the children named after its fields.
		Plain("_Empty", root);
		UIBeginner beginner = root.Find("_Beginner").GetComponent<UIBeginner>();
		UIFriend friend = Top<UIFriend>("Info/friend", "root");
		Set(friend, "_Rect", new[] { List(root, "unplayed"), List(root, "played") });
		Transform b = beginner.transform;
		Set(beginner, "_Tab", new[] { b.Find("0").gameObject, b.Find("1").gameObject });
		Set(beginner, "_Dot", new[] { b.Find("dot/0").GetComponent<Toggle>(), b.Find("dot/1").GetComponent<Toggle>() });
		Set(beginner, "_AcceptCollect", new[] { "15", "30", "50" }.Select(n => b.Find("1/accept_" + n).GetComponent<Image>()).ToArray());
	}

	// Info/ranking: the server and friend tabs' lists and the three podium places.
	static void Ranking()
	{
		UIRanking ranking = Top<UIRanking>("Info/ranking", "root");
		Transform root = ranking.transform;
		Set(ranking, "_Rect", new[] { List(root, "server"), List(root, "friend") });
		Set(ranking, "_TopObject", Enumerable.Range(1, 3).Select(i => root.Find("top/" + i).gameObject).ToArray());
		Set(ranking, "_TopObjectAvatar", Enumerable.Range(1, 3).Select(i => root.Find("top/" + i + "/avatar").gameObject).ToArray());
	}

	// A panel's category menus: an entry per category of its _TypeString, named after it.
	static void Menus(IUI ui, params string[] menus)
	{
		var types = (string[][])ui.GetType().GetField("_TypeString", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(ui);
		for (int i = 0; i < menus.Length; i++)
			foreach (string type in types[i])
				ui.transform.Find(menus[i] + "/" + type).gameObject.AddComponent<ItemTypeSelected>();
	}

	// A toggle in the group on that object, wired to the handler with that argument.
	static void Wire(GameObject toggle, GameObject group, UnityEngine.Events.UnityAction<GameObject> handler, GameObject argument)
	{
		Toggle t = toggle.GetComponent<Toggle>();
		t.group = group.GetComponent<ToggleGroup>();
		Host.Wire(t.onValueChanged, handler, argument);
	}

	// A tab whose first child is a plain list: rows are found in it by name, so it makes none.
	static GameObject List(Transform root, string name)
	{
		Transform tab = root.Find(name);
		Plain("list", tab);
		return tab.gameObject;
	}

	static GameObject Plain(string name, Transform parent)
	{
		var go = new GameObject(name);
		go.transform.SetParent(parent, false);
		return go;
	}

	// The field as the prefab holds it; the blank child that stood in for it goes.
	internal static void Set(object script, string field, object value)
	{
		script.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(script, value);
		foreach (Transform child in ((Component)script).transform)
			if (child.name == field && child.gameObject != (value as GameObject ?? (value as Component)?.gameObject))
			{
				Object.DestroyImmediate(child.gameObject);
				break;
			}
	}
}
