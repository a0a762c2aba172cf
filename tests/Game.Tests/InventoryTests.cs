/*
 * Tests the inventory, equipment, themes, buffs and treasure in two ways. The job tests log in to
 * the test server through ToLobby with an account built for the test, act through the lobby UI and
 * compare the client's User with the server account read under World.Server.Lock. The rule tests
 * use OfflineUser, which sets up an item table, a user and a Remote without any server, and then
 * call UI components or Remote handlers directly. ToLobby is shared with the daily tests.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class InventoryTests {
	const string Inv = "info_data/inventory/root";
	const string Themes = "info_data/inventory_theme/root";

	// To the lobby as a user whose account holds these items (the same id stacks), today's daily wheel
	// taken, and whatever set gives it.
	internal static void ToLobby(System.Action<GameServer.Account> set, params int[] items) {
		// The setup runs before login. It builds the account and stores it under its username,
		// which replaces any account already stored under that key.
		World.ToLobby(dailyWheel: true, setup: () => {
			// UserId is parsed from World.UserId after its first seven characters, and int.Parse
			// throws if those are not digits. DailyDate is set to today so the daily wheel counts
			// as taken.
			var a = new GameServer.Account { UserId = 700000 + int.Parse(World.UserId.Substring(7)), Username = "guest:" + World.UserId, FirstName = "Tester", DailyDate = System.DateTime.Today };
			// Repeated ids become a single stacked item, so (401, 401) gives one Item with
			// Quantity 2.
			foreach (var id in items.GroupBy(i => i))
				a.Inventory.Add(new GameServer.Item { Id = id.Key, Quantity = id.Count() });
			// set runs after the inventory is built, so it can also change equipment, chips or
			// dates.
			if (set != null)
				set(a);
			lock (World.Server.Lock)
				World.Server.Accounts[a.Username] = a;
		});
	}

	internal static void ToLobby(params int[] items) {
		ToLobby(null, items);
	}

	static void OpenInventory() {
		Host.Tap("info/right/stock");
		// Waits for the first item cell and then two more frames so the detail panel is ready for
		// taps.
		Assert.True(World.Until(() => GameObject.Find(Inv + "/_Content/0_0") != null));
		World.Frames(2);
	}

	static bool Active(string path) {
		GameObject obj = GameObject.Find(path);
		return obj != null && obj.activeInHierarchy;
	}

	// The buff icons that UIBuff shows, by buff id.
	static string Buffs() {
		Transform root = GameObject.Find("left_menu/node/count/buffs/root").transform;
		// Skips the "_Obj" template and joins the remaining icon names with commas. The result is
		// "" when no buff is shown.
		return string.Join(",", root.Cast<Transform>().Where(t => t.name != "_Obj").Select(t => t.name));
	}

	static int[] ServerInventory() {
		lock (World.Server.Lock)
			return World.Account.Inventory.Select(i => i.Id).ToArray();
	}

	// ---- Jobs ----

	[Fact]
	public void EquipAutoUseAndUnequip() {
		ToLobby(2001, 1001);
		OpenInventory();
		Host.Tap(Inv + "/_Content/0_0");
		Assert.Equal("หมวกอัศวิน", GameObject.Find(Inv + "/_DetailObject/name").GetComponent<Text>().text);
		Host.Call(Inv, "UIInventory.DoEquipItem");
		User user = Game.Instance.GetUser();
		// Equipping moves 2001 out of the inventory into slot 0 on both the client and the server,
		// leaving only 1001 in the server inventory.
		Assert.True(World.Until(() => user.Equipment[0].item_id == 2001 && user.Inventory.Count == 1));
		Assert.Equal(new[] { 1001 }, ServerInventory());
		Assert.Equal("item_2001", GameObject.Find("left_menu/node/equip/top").GetComponent<SpriteRenderer>().sprite.name);
		Assert.NotNull(GameObject.Find("gear/top/obj"));

		// Auto-use: the flag in PlayerPrefs, the warning only the first time.
		Host.Tap(Inv + "/_ContentMenu0/usable");
		Host.Tap(Inv + "/_Content/0_0");
		Assert.True(Active(Inv + "/_DetailObject/button_use_auto"));
		Host.Call(Inv, "UIInventory.DoUseItemAuto");
		// Auto-use is stored in PlayerPrefs under a key built from the item id. Unuse deletes the
		// key, and a second auto-use shows no warning.
		Assert.Equal(1, PlayerPrefs.GetInt("ItemAutouse1001"));
		Assert.True(Game.Instance.GetUIMessageBox().GetVisible());
		Host.Tap("msg_box/button1");
		Assert.True(Active(Inv + "/_DetailObject/button_unuse_auto"));
		Host.Call(Inv, "UIInventory.DoUnuseItemAuto");
		Assert.False(PlayerPrefs.HasKey("ItemAutouse1001"));
		Host.Call(Inv, "UIInventory.DoUseItemAuto");
		World.Frames(2);
		Assert.False(Game.Instance.GetUIMessageBox().GetVisible());

		// A tap on the worn hat takes it off.
		Host.Tap("gear/top");
		// Tapping the worn hat returns it to the inventory, and the server's slot 0 becomes null.
		Assert.True(World.Until(() => user.Equipment[0].item_id == 0 && user.Inventory.Count == 2));
		Assert.Equal(new[] { 1001, 2001 }, ServerInventory());
		lock (World.Server.Lock)
			Assert.Null(World.Account.Equip[0]);
	}

	[Fact]
	public void UnequipAllTakesOffTheLeftAndRightSlotsToo() {
		// Fills slots 0, 2, 3 and 5. Unequip all must return all four items, so the inventory
		// reaches five with the 1001 item.
		ToLobby(a => {
			a.Equip[0] = new GameServer.Item { Id = 2001 };
			a.Equip[2] = new GameServer.Item { Id = 2001 };
			a.Equip[3] = new GameServer.Item { Id = 2006 };
			a.Equip[5] = new GameServer.Item { Id = 2006 };
		}, 1001);
		OpenInventory();
		Host.Call(Inv, "UIInventory.DoUnEquipAll");
		User user = Game.Instance.GetUser();
		Assert.True(World.Until(() => user.Inventory.Count == 5, 5f));
		Assert.Equal(new[] { 1001, 2001, 2001, 2006, 2006 }, ServerInventory().OrderBy(id => id));
		lock (World.Server.Lock)
			Assert.All(World.Account.Equip, e => Assert.Null(e));
	}

	[Fact]
	public void ThemeFromThePanelIsKeptAndTheDefaultThemeUnequips() {
		ToLobby(5102);
		Host.Call("right_menu/node/theme", "ThemeButton.DoOpen");
		Assert.True(World.Until(() => GameObject.Find(Themes + "/right/content/5102") != null));
		Button use = GameObject.Find(Themes + "/use").GetComponent<Button>();
		// The use button stays disabled until a theme is ticked.
		Assert.False(use.interactable);
		Host.Tap(Themes + "/right/content/5102/Toggle");
		Assert.True(use.interactable);
		Host.Call(Themes, "UIInventoryTheme.DoUse");
		// Using theme 5102 stores theme_forest in PlayerPrefs and moves the item into server slot
		// 6.
		Assert.True(World.Until(() => PlayerPrefs.GetString("CurrentTheme") == "theme_forest"));
		lock (World.Server.Lock)
			Assert.Equal(5102, World.Account.Equip[6].Id);

		Assert.True(World.Until(() => GameObject.Find(Themes + "/right/content/5101") != null));
		Host.Tap(Themes + "/right/content/5101/Toggle");
		Host.Call(Themes, "UIInventoryTheme.DoUse");
		Assert.True(World.Until(() => PlayerPrefs.GetString("CurrentTheme") == "theme_default"));
		// Choosing the default theme, 5101, unequips 5102, which goes back to the server
		// inventory.
		Assert.Equal(new[] { 5102 }, ServerInventory());
	}

	[Fact]
	public void AnItemsBuffShowsAndEndsAndTheTreasureGivesItsChips() {
		ToLobby(1002, 1002);
		OpenInventory();
		Host.Tap(Inv + "/_ContentMenu0/usable");
		Host.Tap(Inv + "/_Content/0_0");
		Host.Call(Inv, "UIInventory.DoUseItem");
		User user = Game.Instance.GetUser();
		Assert.True(World.Until(() => user.UserBuff.Count == 1 && Buffs() == "2"));
		// One use gives buff 2 with about an hour remaining. A second use empties the stack
		// without adding a second buff.
		Assert.InRange(user.UserBuff[0].remain, 3590f, 3600f);
		Host.Tap(Inv + "/_Content/0_0");
		Host.Call(Inv, "UIInventory.DoUseItem");
		Assert.True(World.Until(() => user.Inventory.Count == 0));
		Assert.Single(user.UserBuff);
		lock (World.Server.Lock)
			World.Server.RemoveBuff(World.Account, 2);
		Assert.True(World.Until(() => user.UserBuff.Count == 0 && Buffs() == ""));

		// The treasure is ready from the login on.
		Assert.True(Game.Instance.treasureEnabled);
		Host.Call("camera", "UIInfo.OnTreasure");
		Assert.True(World.Until(() => Game.Instance.GetUIMessageBox().GetVisible()));
		Assert.Equal("คุณได้รับรางวัล 300 คุกกี้", GameObject.Find("msg_box/text").GetComponent<TMPro.TextMeshPro>().text);
		// The treasure adds 300 to the 5000 starting chips. It then restarts its timer above 590
		// seconds and turns itself off.
		Assert.True(World.Until(() => user.Data.chip == 5300 && Game.Instance.treasureBonusTime > 590f));
		Assert.False(Game.Instance.treasureEnabled);
	}

	// ---- Rules ----

	static User OfflineUser(params int[] items) {
		World.Fresh();
		Game.Instance.loader = new Pritaza.U5RemoteBundleLoader(null);
		// Sets up a small item table. Item 1001 is type 1 with auto-use, 2001 is type 2 for slot
		// 1, 401 is type 3, and 5101 and 5102 are slot-7 themes whose icons are the theme names.
		ItemsDB.CreateEntry("[{\"id\":1001,\"type\":1,\"auto\":true},{\"id\":2001,\"type\":2,\"slot\":1},{\"id\":401,\"type\":3},{\"id\":5101,\"type\":2,\"slot\":7,\"icon\":\"theme_default\"},{\"id\":5102,\"type\":2,\"slot\":7,\"icon\":\"theme_forest\"}]");
		User user = Game.Instance.NewUser(new User.UserData());
		user.SetUserInventory(items.Select(id => new User.InventoryData { item = new ItemData { item_id = id }, quantity = 1 }).ToList());
		// Fills all seven equipment slots with placeholder ids 1 to 7, so no slot starts empty.
		user.SetUserEquipment(Enumerable.Range(1, 7).Select(i => new ItemData { item_id = i }).ToList());
		GameNetwork.GetInstance().SetRemote(new Remote(), null, null);
		return user;
	}

	[Fact]
	public void ARowsSelectionIsItsInventorySlotAndItsTypeGivesTheButton() {
		OfflineUser(1001, 2001, 401);
		UIInventory inventory = ResManage.ui_inventory;
		inventory.UpdateData();
		// _SelectDataIndex is private, so it is read through reflection to check that a row's
		// selection is its inventory index.
		FieldInfo index = typeof(UIInventory).GetField("_SelectDataIndex", BindingFlags.Instance | BindingFlags.NonPublic);
		string[] buttons = { "button_use_auto", "button_equip", "button_disabled" };
		for (int slot = 0; slot < 3; slot++) {
			inventory.BCUpdateSelectDetail(new object[] { 0, slot });
			Assert.Equal(slot, index.GetValue(inventory));
			// Exactly one button should be active per row: auto-use for the type-1 auto item,
			// equip for the type-2 item and disabled for the type-3 item.
			Assert.Equal(new[] { buttons[slot] }, buttons.Where(b => inventory._DetailObject.transform.Find(b).gameObject.activeSelf));
		}
	}

	[Fact]
	public void UnequipOnATryOnClearsThePreviewSlotOfItsName() {
		User user = OfflineUser();
		for (int i = 0; i < 7; i++)
			user.FakeEquipment[i] = new ItemData { item_id = i + 1 };
		foreach (string name in new[] { "top", "frame", "hat" }) {
			var part = new GameObject(name).AddComponent<Unequip>();
			part._IsFake = true;
			// Each try-on piece is clicked with no event data. The three clicks leave only indices
			// 0 and 5 cleared, and the other fake ids are unchanged.
			part.OnPointerClick(null);
		}
		Assert.Equal(new[] { 0, 2, 3, 4, 5, 0, 7 }, FakeIds(user));
		// Unequip.All(true) clears every fake slot.
		Unequip.All(true);
		Assert.All(FakeIds(user), id => Assert.Equal(0, id));
	}

	static int[] FakeIds(User user) {
		return user.FakeEquipment.Select(e => e.item_id).ToArray();
	}

	[Fact]
	public void TheWornThemeIsKeptInPlayerPrefsAndAnEmptyThemeSlotIsTheDefault() {
		User user = OfflineUser();
		var remote = new Remote();
		// Slot 6 is the theme slot. Equipping 5102 there switches to theme_forest and writes it to
		// playerprefs.txt in persistentDataPath.
		remote.DoEquipmentUpdate(0, 6, new ItemData { item_id = 5102 });
		Assert.Equal("theme_forest", Game.Instance.UsingTheme);
		Assert.Contains("theme_forest", System.IO.File.ReadAllText(System.IO.Path.Combine(Application.persistentDataPath, "playerprefs.txt")));
		remote.DoEquipmentUpdate(0, 6, new ItemData());
		Assert.Equal("theme_default", Game.Instance.UsingTheme);

		// At login an empty theme slot is the default theme, whatever was kept.
		Game.Instance.ChangeTheme("theme_forest");
		remote.DoEquipmentData(Enumerable.Range(0, 7).Select(i => new ItemData()).ToList());
		Assert.Equal("theme_default", Game.Instance.UsingTheme);
		// Login data with an empty theme slot sets the default theme and fills that slot with
		// 5101.
		Assert.Equal(5101, user.Equipment[6].item_id);
	}
}
