/*
 * Tests the shop in three ways. It buys items in a lobby against the in-process server, checks
 * that gold packs and the event offer are routed through billing, and filters tabs and categories
 * on a shop built from hand-made rows. Dialog waits for the message box, returns its text and
 * confirms it, so each purchase passes through a confirmation box and then a result box.
 * Server-side values are read under World.Server.Lock because the account is shared with the
 * server.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ShopTests {
	const string Shop = "info_data/shop/root";

	static string Text(string path) {
		return GameObject.Find(path).GetComponent<Text>().text;
	}

	// The box's text, then its first button.
	static string Dialog() {
		Assert.True(World.Until(() => Game.Instance.GetUIMessageBox().GetVisible()));
		// The box's text is a TextMeshPro component, not a UI Text.
		string text = GameObject.Find("msg_box/text").GetComponent<TMPro.TextMeshPro>().text;
		Host.Tap("msg_box/button1");
		return text;
	}

	static void OpenShop() {
		World.ToLobby();
		Host.Tap("info/right/shop");
		// Content rows are named tab_index; 0_0 is the first item on the first tab.
		Assert.True(World.Until(() => Game.shopData != null && GameObject.Find(Shop + "/_Content/0_0") != null));
		World.Frames(2);
	}

	// ---- Jobs ----

	[Fact]
	public void ShopListsTheServersItemsSellsOneAndRefusesTooFewChips() {
		OpenShop();
		Assert.Equal("คุกกี้เพิ่มโชค", Text(Shop + "/_Content/0_0/head/Text"));
		Assert.Equal("500", Text(Shop + "/_Content/0_0/price_str"));
		Host.Tap(Shop + "/_Content/0_0");
		Assert.Equal("คุกกี้เพิ่มโชค", Text(Shop + "/_DetailObject/name"));
		// The first box asks for confirmation and the second reports the result.
		Host.Call(Shop, "UIShop.BuyItem");
		Assert.Equal("คุณต้องการจะซื้อ ?", Dialog());
		Assert.Equal("คุณซื้อไอเทมเรียบร้อยแล้ว", Dialog());
		User user = Game.Instance.GetUser();
		// 500 chips are taken from the starting 5000.
		Assert.Equal(4500, user.Data.chip);
		Assert.Equal(1001, user.Inventory.Single().item.item_id);
		lock (World.Server.Lock)
			Assert.Equal(new[] { 4500, 1001 }, new[] { World.Account.Chip, World.Account.Inventory.Single().Id });

		// The gold frame costs 8000 cookies: refused, nothing changes.
		Host.Tap(Shop + "/_ContentMenu0/equipment");
		// 0_4 is read after switching to the equipment category.
		Host.Tap(Shop + "/_Content/0_4");
		Assert.Equal("กรอบทอง", Text(Shop + "/_DetailObject/name"));
		Host.Call(Shop, "UIShop.BuyItem");
		// The confirmation box is dismissed unread; the box after it is the refusal.
		Dialog();
		Assert.Equal("คุกกี้ของคุณไม่พอค่ะ", Dialog());
		Assert.Equal(4500, user.Data.chip);
		Assert.Single(user.Inventory);
		lock (World.Server.Lock)
			Assert.Equal(new[] { 4500, 1 }, new[] { World.Account.Chip, World.Account.Inventory.Count });
	}

	[Fact]
	public void GoldPacksAndTheEventOfferGoToBillingWhichLeavesThemUnpaid() {
		// The gold bar opens the shop on the gold packs; the offer's button opens its panel.
		World.ToLobby();
		Host.Tap("info/left/gold");
		// The gold bar opens the shop on the third tab, whose first row 2_0 is the first gold
		// pack.
		Assert.True(World.Until(() => Game.shopData != null && GameObject.Find(Shop + "/_Content/2_0") != null));
		Host.Tap(Shop + "/_Content/2_0");
		Host.Call(Shop, "UIShop.BuyItem");
		Dialog();
		Host.Tap("right_menu/node/event_10bath_button");
		Assert.Equal("-", Text("event_10bath/root/_TextPrice"));
		Host.Call("event_10bath/root", "UIEventPurchase.DoSendBuy");
		World.Frames(5);
		// No payment is recorded by default, and gold stays at the starting 50.
		Assert.Empty(RemoteIAPController.Paid);
		Assert.Equal(50, Game.Instance.GetUser().Data.gold);

		// Only a test's own call makes billing report paid, and that grants nothing.
		RemoteIAPController.TestSetPaid(true);
		Host.Call(Shop, "UIShop.BuyItem");
		Dialog();
		World.Frames(5);
		// After TestSetPaid, the purchase is recorded under the product id of ItemsGoldDB entry 0,
		// yet neither client nor server gold changes.
		Assert.Equal(new List<string> { ItemsGoldDB.db[0].product_id }, RemoteIAPController.Paid);
		Assert.Equal(50, Game.Instance.GetUser().Data.gold);
		lock (World.Server.Lock)
			Assert.Equal(50, World.Account.Gold);
	}

	// ---- Rules ----

	static Shop.ShopData Row(int id, int cookie, int gold, bool recommend = false, int limit = 0) {
		// A one-unit shop row; only the costs, the recommend flag and the buy limit vary.
		return new Shop.ShopData { _ItemID = id, _Quantity = 1, _Cookie = cookie, _Gold = gold, _Recommend = recommend, _Limit = limit };
	}

	static string[] Shown(UIShop shop) {
		// Names of the active content rows, leaving out the bg child.
		return shop._Content.transform.Cast<Transform>().Where(t => t.gameObject.activeSelf && t.name != "bg").Select(t => t.name).ToArray();
	}

	[Fact]
	public void FilterShowsTheTabsCategoryAndAUsedUpLimitDisablesBuy() {
		World.Fresh();
		Game.Instance.loader = new Pritaza.U5RemoteBundleLoader(null);
		// Item 1001 is type 1, the three slotted items are type 2 equipment, and 301 is type 3.
		ItemsDB.CreateEntry("[{\"id\":1001,\"type\":1},{\"id\":2001,\"type\":2,\"slot\":1},{\"id\":2006,\"type\":2,\"slot\":6},{\"id\":5102,\"type\":2,\"slot\":7},{\"id\":301,\"type\":3}]");
		User user = Game.Instance.NewUser(new User.UserData());
		// Seven empty equipment slots are set up.
		user.SetUserEquipment(Enumerable.Range(0, 7).Select(i => new ItemData()).ToList());
		// 2006 has already been bought once against its limit of one.
		user.BuyLimit = new List<User.BuyLimitData> { new User.BuyLimitData { item_id = 2006, quantity = 1 } };
		Game.shopData = new[] { new[] { Row(1001, 500, 0, recommend: true), Row(2001, 2000, 0), Row(2006, 800, 0, limit: 1), Row(301, 0, 10) }, new[] { Row(5102, 0, 20) } };
		UIShop shop = ResManage.ui_shop;
		shop.UpdateData();
		World.Frames(1);
		// The default category on the first tab lists only 1001; 2001 and 2006 are equipment, and
		// 301 goes to the third tab.
		Assert.Equal(new[] { "0_0" }, Shown(shop));
		shop.BCUpdateSelectType(new object[] { "equipment" });
		Assert.Equal(new[] { "0_1", "0_2" }, Shown(shop));
		shop.DoTabClick(shop._TabGold);
		// 5102, the slot-7 item of the second tab, shows under theme.
		shop.BCUpdateSelectType(new object[] { "theme" });
		Assert.Equal(new[] { "1_0" }, Shown(shop));
		// Ids 301-400 join the gold packs' tab whatever they cost in.
		shop.DoTabClick(shop._TabBath);
		shop.BCUpdateSelectType(new object[] { "cookie" });
		// 301 appears as row 2_0 on the third tab's cookie category, although its row is in the
		// first tab's data.
		Assert.Equal(new[] { "2_0" }, Shown(shop));

		Button buy = shop._DetailObject.transform.Find("button_buy").GetComponent<Button>();
		// Detail 0,1 selects 2001, which can be bought; 0,2 selects 2006, whose limit is used up
		// and reads 0/1.
		shop.BCUpdateSelectDetail(new object[] { 0, 1 });
		Assert.True(buy.interactable);
		shop.BCUpdateSelectDetail(new object[] { 0, 2 });
		Assert.False(buy.interactable);
		Assert.Equal("0/1", shop._Content.transform.Find("0_2/limit/Text").GetComponent<Text>().text);
	}
}
