/*
 * Builds and runs an in-game shop screen with three sell tabs (cookie, gold, bath), a category
 * menu, an item grid and a detail panel. UpdateData turns the server shop tables and the gold IAP
 * catalogue into three ShopInfo lists, DrawData builds one grid cell per entry, and FilterItem
 * then shows only the cells that match the current tab and category. Each cell is named
 * "list_position", and that name is how filtering and selection find their ShopInfo again.
 * Selecting an entry fills the detail panel, lets equipment be tried on, and BuyItem sends the
 * purchase either through IAP or as a shop packet.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIShop: IUI
{
    public GameObject _Gold;
    public GameObject _Cookie;
    public GameObject _Gear;
    public GameObject _DetailObject;

    public GameObject _TabCookie;
    public GameObject _TabGold;
    public GameObject _TabBath;

    public ScrollRect _ScrollRect;
    public ScrollRect _ScrollRectMenu;

    public GameObject _Content;

    public GameObject _ContentMenu0;
    public GameObject _ContentMenu1;


    /// <summary>
    /// Index into _Tab and _ShopInfo of the visible sell tab: 0 cookie, 1 gold, 2 bath.
    /// </summary>
    private int tab_selected = 0;
    /// <summary>
    /// Tab to switch to the next time OnOpen runs; -1 means no pending request.
    /// </summary>
    private int save_tab = -1;

    /// <summary>
    /// Which category menu is in use: 0 is the item menu of _TypeString, 1 the bath menu, which has
    /// recommend, gold and cookie.
    /// </summary>
    private int type_cat = 0;
    /// <summary>
    /// Index into _TypeString[type_cat] to select on the next OnOpen; -1 means none pending.
    /// </summary>
    private int save_type = -1;

    private GameObject[] _Tab;

    private RemoteIAPController _IAP = null;

    /// <summary>
    /// One list per sell tab, indexed like _SellTypeString, so a cell named "i_j" maps to
    /// _ShopInfo[i][j].
    /// </summary>
    private List<Shop.ShopInfo>[] _ShopInfo = new List<Shop.ShopInfo>[3];

    private Shop.ShopInfo _SelectData = null;

    private List<GameObject> _ObjectItem = new List<GameObject>();

    /// <summary>
    /// Used for both sprite paths ("Shop/" and "Shop/bg_") and as the tab order of _ShopInfo.
    /// </summary>
    private string[] _SellTypeString = new string[] { "cookie", "gold", "bath" };

    /// <summary>
    /// Category keys, one array per type_cat; they match the menu toggle names, and FilterItem
    /// compares them with each entry's _TypeString.
    /// </summary>
    private string[][] _TypeString = new string[][] {
        new string[] { 
            "recommend", 
            "equipment", 

            "equipment_top", 
            "equipment_frame", 
            "equipment_down", 
            "equipment_set", 

            "usable", 
            "etc", 
            "theme",
            "toy"
        },
        new string[] { 
            "recommend", 
            "gold", 
            "cookie"
        }
    };


    /// <summary>
    /// Remembers the selected category index separately for each menu, so switching tabs brings
    /// back that menu's last filter.
    /// </summary>
    private int[] type_selected = new int[2];

    private Button _ButtonBuy = null;

    private List<GameObject> _BG = new List<GameObject>();

    /// <summary>
    /// Must run before the other methods, since it builds _Tab, the three lists and the buy button
    /// reference that they use.
    /// </summary>
    public void init(){
        _Tab = new GameObject[3];
        _Tab[0] = _TabCookie;
        _Tab[1] = _TabGold;
        _Tab[2] = _TabBath;

        // The prefab copy placed under _Content is removed at once; left in place, its name
        // "item_shop" would fail the "i_j" parsing in FilterItem.
        Transform copy = _Content.transform.Find("item_shop");
        if(copy != null){
            DestroyImmediate(copy.gameObject);
        }
        DoResetContent();

        for(int i = 0; i < 3; i++){
            _ShopInfo[i] = new List<Shop.ShopInfo>();
        }

        _ButtonBuy = _DetailObject.transform.Find("button_buy").GetComponent<Button>();

        UpdateSelectData(null);
        UpdateTypeCat(0);

    }


    /// <summary>
    /// Stores the selection and fills the detail panel from it; null empties the panel and disables
    /// buying. UpdateLeftUI is called at the end so the theme or equipment preview follows the
    /// selection.
    /// </summary>
    private void UpdateSelectData(Shop.ShopInfo data){

        _SelectData = data;

        if(data == null){
            _DetailObject.transform.Find("price_icon").GetComponent<Image>().enabled = false;
            _DetailObject.transform.Find("price").GetComponent<Text>().text = string.Empty;
            _DetailObject.transform.Find("name").GetComponent<Text>().text = string.Empty;
            _DetailObject.transform.Find("desc").gameObject.SetActive(false);
            _DetailObject.transform.Find("desc_t").gameObject.SetActive(false);
            _ButtonBuy.interactable = false;
        }
        else{
            // Timed entries use the desc_t block, which also shows the duration; others use the
            // plain desc block. The two SetActive calls below make sure exactly one block is
            // visible.
            if(data._Time > 0f){

                _DetailObject.transform.Find("desc_t/time").GetComponent<Text>().text = Helper.NumberBigTime((long)data._Time);
                _DetailObject.transform.Find("desc_t/desc").GetComponent<Text>().text = data._Desc;

            }
            else{
                _DetailObject.transform.Find("desc/desc").GetComponent<Text>().text = data._Desc;
            }

            _DetailObject.transform.Find("desc").gameObject.SetActive(data._Time <= 0f);
            _DetailObject.transform.Find("desc_t").gameObject.SetActive(data._Time > 0f);

            _DetailObject.transform.Find("price").GetComponent<Text>().text = data._PriceStr;
            _DetailObject.transform.Find("name").GetComponent<Text>().text = data._Name;
            _DetailObject.transform.Find("price_icon").GetComponent<Image>().enabled = true;
            _DetailObject.transform.Find("price_icon").GetComponent<Image>().sprite = data._SellType;
            // An entry that has hit its buy limit stays selectable but cannot be bought again.
            _ButtonBuy.interactable = !data._AlreadyBuy;
        }

        UpdateLeftUI(data);

    }

    /// <summary>
    /// Destroy is deferred until later in the frame, so the old cells stay under _Content briefly;
    /// FilterDelay waits for the end of the frame before it scans the children.
    /// </summary>
    private void DoResetContent(){

        for(int i = 0; i < _ObjectItem.Count; i++){
            Destroy(_ObjectItem[i]);
        }
        _ObjectItem.Clear();

    }

    /// <summary>
    /// Adds one ShopInfo per gold catalogue entry to the bath list. It returns without adding
    /// anything when the IAP remote object is not in the scene.
    /// </summary>
    private void UpdateIAPData(){

        GameObject remote = GameObject.Find("PRITAZA_SLAVE_IAPRemote");
        if(remote == null){
            return;
        }
        _IAP = remote.GetComponent<RemoteIAPController>();

        List<ItemGoldEntry> db = ItemsGoldDB.db;

        Dictionary<int, bool> buy_data = null;

        User user = Game.Instance.GetUser();
        if(user != null){
            buy_data = user.BuyFirstx2;
        }

        for(int i = 0; i < db.Count; i++){

            ItemGoldEntry data = db[i];

            // These initial texts stay in place unless the IAP controller is ready and returns
            // product details for the id.
            string price = "กำลังโหลด";
            string title = "กำลังโหลด";
            string desc = "กำลังโหลด";

            if(_IAP != null && _IAP.IsReady()){

                Pritaza.ProductDetails product = Pritaza.RemoteIap_v3.instance.GetProductDetails(data.product_id);
                if(product != null){
                    price = product.price;
                    title = product.title;
                    desc = product.description;
                }
            }

            Shop.ShopInfo info_data = new Shop.ShopInfo();
            info_data._ID = data.id;
            info_data._Name = title;
            info_data._Desc = desc;
            info_data._SellType = Resources.Load<Sprite>("Shop/bath");
            info_data._Price = data.price;
            // A _Tab of -1 and _IsShopGold true make BuyItem use IAP for this entry, never the
            // shop packet.
            info_data._Tab = -1;
            info_data._Index = data.id;
            info_data._IsShopGold = true;
            info_data._PriceStr = price;

            Sprite lock_sprite = null;
            if(data.lock_){
                lock_sprite = Resources.Load<Sprite>("Shop/key");
            }

            info_data._Lock = lock_sprite;
            info_data._LvReq = data.level_req;
            info_data._TypeString = "gold";

            if(buy_data != null){
                // The first-purchase bonus badge shows while the user's BuyFirstx2 record has no
                // key for this entry's gold amount; with no user the flag keeps its default.
                info_data._Firstx2 = !buy_data.ContainsKey(data.gold);
            }

            _ShopInfo[2].Add(info_data);

        }
    }

    /// <summary>
    /// Sends "UpdateGear" to every component under the open shop with the user id, so preview gear
    /// can redraw; it does nothing when there is no shop instance or no user.
    /// </summary>
    private static void TryUpdateGear() {
		if (ResManage.ui_shop != null) {
			User user = Game.GetInstance().GetUser();
			if (user != null) {
				ResManage.ui_shop.gameObject.BroadcastMessage("UpdateGear", user.Data.user_id, SendMessageOptions.DontRequireReceiver);
				Game.UpdateIconEquip();
			}
		}
	}

    private void UpdateMoney(){

        UpdateGold();
        UpdateCookie();
    }

    public void UpdateCookie(){

        Game game = Game.GetInstance();
        User user = game.GetUser();
        // The label only changes while the shop is active; OnOpen calls UpdateMoney, so values
        // that change while it is closed are shown on the next open.
        if(user != null && gameObject.activeSelf){
            _Cookie.GetComponent<Text>().text = Helper.Number(user.Data.chip);
        }
    }

    public void UpdateGold(){

        Game game = Game.GetInstance();
        User user = game.GetUser();
        if(user != null && gameObject.activeSelf){
            _Gold.GetComponent<Text>().text = Helper.Number(user.Data.gold);
        }
    }	


	public override bool OnCheckOpen () {
		return true;
	}

    /// <summary>
    /// Refreshes gear and money, then applies any tab or category that was requested through
    /// ChangeSaveTab and ChangeSaveType, and clears each request so it is used only once.
    /// </summary>
    public override void OnOpen(){
        TryUpdateGear();
        UpdateMoney();

        if(save_tab != -1){
            _Tab[save_tab].GetComponent<Toggle>().isOn = true;
            save_tab = -1;
        }

        if(save_type != -1){
            // The menu is picked from tab_selected, and save_type is then read as an index into
            // that menu's array, so it must be valid for that menu.
            if(tab_selected == 2){
                UpdateTypeCat(1);
            }
            else{
                UpdateTypeCat(0);
            }

            Transform t = _ScrollRectMenu.content.Find(_TypeString[type_cat][save_type]);

            t.GetComponent<Toggle>().isOn = true;

            // Applies the filter directly as well as ticking the toggle, so the grid matches the
            // menu without depending on the toggle's own handlers.
            BCUpdateSelectType(new object[]{ t.name });

            save_type = -1;
        }

    }

    /// <summary>
    /// Closing the shop removes every tried-on item through Unequip.All.
    /// </summary>
    public override void OnClose(){
        DoUnEquipAll();
    }

    /// <summary>
    /// Rebuilds all three lists from Game.shopData and the gold catalogue, then redraws. Without
    /// shop data it returns and leaves the old lists and grid as they are.
    /// </summary>
    public void UpdateData(){

        Shop.ShopData[][] shop_data = Game.shopData;

        if(shop_data == null){
            return;
        }

        for(int i = 0; i < _ShopInfo.Length; i++){
            _ShopInfo[i].Clear();
        }

        UpdateIAPData();

        if(shop_data != null){

            User user = Game.Instance.GetUser();
            List<User.BuyLimitData> limit = null;
            if(user != null){
                limit = user.BuyLimit;
            }


            // i is the server table index and j the position inside it; both are saved as _Tab and
            // _Index because SendShopBuy identifies the purchase by them.
            for(int i = 0; i < shop_data.Length; i++){

                Shop.ShopData[] shop_data_at = shop_data[i];

                for(int j = 0; j < shop_data_at.Length; j++){
                    Shop.ShopData data = shop_data_at[j];

                    int item_id = data._ItemID;

                    Shop.ShopInfo info_data = new Shop.ShopInfo();

                    ItemEntry en = ItemsDB.GetItem(item_id);

                    info_data._ID = item_id;
                    // Entries whose item id is not found in ItemsDB are skipped entirely and never
                    // appear in the shop.
                    if(en != null){

                        // An item entry supplied with the shop data replaces the database entry,
                        // and the category rules below read type and slot from that replacement.
                        if(data._ItemEntry != null){
                            en = data._ItemEntry;
                        }

                        info_data._En = en;

                        info_data._Name = en.name;
                        info_data._Desc = en.desc;

                        Sprite lock_sprite = null;
                        if(data._Lock){
                            lock_sprite = Resources.Load<Sprite>("Shop/key");
                        }

                        info_data._Lock = lock_sprite;

                        info_data._IsRecommend = data._Recommend;
                        info_data._IsNew = data._New;

                        info_data._AlreadyBuy = false;

                        info_data._LimitMax = data._Limit;
                        info_data._LimitRemain = data._Limit;


                        // Remaining stock is the shop limit minus the user's recorded quantity for
                        // the same id, e.g. limit 5 with 5 bought gives 0, which marks the entry
                        // as bought. An id with no record keeps the full limit.
                        if(data._Limit > 0 && limit != null){
                            for(int k = 0; k < limit.Count; k++){
                                User.BuyLimitData limit_data = limit[k];

                                if(limit_data.item_id == info_data._ID){

                                    info_data._LimitRemain = data._Limit - limit_data.quantity;

                                    if(info_data._LimitRemain <= 0){
                                        info_data._AlreadyBuy = true;
                                    }

                                    break;
                                }
                            }

                        }

                        // Cookie price wins when both prices are set; when neither is set,
                        // _SellTypeInt and the price fields keep the values ShopInfo starts with.
                        if(data._Cookie != 0){

                            info_data._SellTypeInt = (int)Shop.SellType.COOKIE;
                            UpdateCheckPrice(info_data, data._Cookie, data._Fake);

                        }
                        else if(data._Gold != 0){

                            info_data._SellTypeInt = (int)Shop.SellType.GOLD;
                            UpdateCheckPrice(info_data, data._Gold, data._Fake);


                        }

                        info_data._SellType = Resources.Load<Sprite>("Shop/" + _SellTypeString[info_data._SellTypeInt]);


                        info_data._Quantity = data._Quantity;

                        info_data._Time = data._Time;

                        info_data._Tab = i;
                        info_data._Index = j;
                        info_data._LvReq = data._LvReq;

                        // Category rules in order: ids 301–400 are "cookie", 501–1000
                        // "equipment_set", type 1 "usable", type 2 by slot (1 top, 2 down, 6
                        // frame, 7 theme); anything else stays "etc".
                        string type_string = "etc";

                        if(info_data._ID >= 301 && info_data._ID <= 400){
                            type_string = "cookie";
                        }
                        else if(info_data._ID >= 501 && info_data._ID <= 1000){
                            type_string = "equipment_set";
                        }
                        else if(en.type == 1){
                            type_string = "usable";
                        }
                        else if(en.type == 2){

                            if(en.slot == 1){
                                type_string = "equipment_top";
                            }
                            else if(en.slot == 2){
                                type_string = "equipment_down";
                            }
                            else if(en.slot == 6){
                                type_string = "equipment_frame";
                            }
                            else if(en.slot == 7){
                                type_string = "theme";
                            }
                        }

                        info_data._TypeString = type_string;

                        // Ids 301–400 always go to the bath list whatever currency they cost;
                        // everything else goes to the list of its sell type.
                        if(info_data._ID >= 301 && info_data._ID <= 400){
                            _ShopInfo[2].Add(info_data);
                        }
                        else{
                            _ShopInfo[info_data._SellTypeInt].Add(info_data);
                        }

                    }

                }

            }

        }

        DrawData();

    }

    /// <summary>
    /// Builds a new cell for every entry in all three lists, remembers the previous selection by id
    /// and restores it when that id is still present, then schedules the filter for the end of the
    /// frame.
    /// </summary>
    private void DrawData(){

        if(_ShopInfo.Length <= 0){
            return;
        }


        DoResetContent();

        // The detail panel is cleared first, so a selection that no longer exists leaves the panel
        // empty.
        Shop.ShopInfo old_select = _SelectData;
        UpdateSelectData(null);

        for(int i = 0; i < _ShopInfo.Length; i++){

            List<Shop.ShopInfo> data_arr = _ShopInfo[i];
            string sell_type = _SellTypeString[i];

            Sprite bg = Resources.Load<Sprite>("Shop/bg_" + sell_type);

            for(int j = 0; j < data_arr.Count; j++){

                Shop.ShopInfo data = data_arr[j];

                GameObject item = Instantiate(Resources.Load("Shop/item_shop")) as GameObject;

                item.transform.Find("head").GetComponent<Image>().sprite = Resources.Load<Sprite>("Shop/Head/" + data._TypeString);
                item.transform.Find("bg").GetComponent<Image>().sprite = bg;
                item.transform.Find("head/Text").GetComponent<Text>().text = data._Name;

                Transform quantity_tf = item.transform.Find("quantity");
                // Quantities of 1 or less show no badge; the text and the badge visibility use the
                // same test.
                quantity_tf.GetChild(0).GetComponent<Text>().text = data._Quantity > 1 ? Helper.Number(data._Quantity) : string.Empty;

                if(data._Quantity > 1){
                    quantity_tf.gameObject.SetActive(true);
                }
                else{
                    quantity_tf.gameObject.SetActive(false);
                }

                if(data._IsShopGold){
                    item.transform.Find("icon").GetComponent<Image>().sprite = ItemsGoldDB.GetIcon(data._ID);
                }
                else{
                    item.transform.Find("icon").GetComponent<Image>().sprite = ItemsDB.GetIcon(data._ID, item.transform.Find("icon").GetComponent<Image>());
                }

                Transform hl = item.transform.Find("hl");
                hl.gameObject.SetActive(true);

                // Only one highlight badge is turned on, with priority sale, then new, then
                // limited stock, then first-purchase bonus; with none of them the whole highlight
                // is hidden.
                if(data._SaleStr != null){
                    hl.Find("sale").gameObject.SetActive(true);
                }
                else if(data._IsNew){
                    hl.Find("new").gameObject.SetActive(true);
                }
                else if(data._LimitMax > 0){
                    hl.Find("special").gameObject.SetActive(true);
                }
                else if(data._Firstx2){
                    hl.Find("firstx2").gameObject.SetActive(true);
                }
                else{
                    hl.gameObject.SetActive(false);
                }

                item.transform.Find("limit").gameObject.SetActive(data._LimitMax > 0);
                if(data._LimitMax > 0){
                    item.transform.Find("limit/Text").GetComponent<Text>().text = data._LimitRemain + "/" + data._LimitMax;
                }

                item.transform.Find("price").gameObject.SetActive(true);
                item.transform.Find("price/icon").GetComponent<Image>().sprite = data._SellType;
                item.transform.Find("price_str").GetComponent<Text>().text = data._PriceStr;

                if(data._SaleStr == null){
                    item.transform.Find("price_str").GetComponent<Text>().color = new Color(1, 1, 1);
                    item.transform.Find("strike_str").GetComponent<Text>().text = string.Empty;
                    item.transform.Find("strike_str").gameObject.SetActive(false);
                    item.transform.Find("sale").GetChild(0).GetComponent<Text>().text = string.Empty;
                    item.transform.Find("sale").gameObject.SetActive(false);
                }
                else{
                    item.transform.Find("price_str").GetComponent<Text>().color = new Color(159f / 255f, 212f / 255f, 0);
                    item.transform.Find("strike_str").gameObject.SetActive(true);
                    item.transform.Find("strike_str").GetComponent<Text>().text = data._SaleStr;

                    // Discount percent from the sale price and the struck-out original, e.g. price
                    // 80 with original 100 gives (1 - 0.8) × 100 = 20, floored before it is
                    // formatted into the label.
                    float percent = (1f - ((float)data._Price / data._Sale)) * 100f;

                    item.transform.Find("sale").GetChild(0).GetComponent<Text>().text = string.Format("ลด {0}%", Mathf.Floor(percent).ToString());

                    item.transform.Find("sale").gameObject.SetActive(true);

                }

                item.transform.Find("already_buy").gameObject.SetActive(data._AlreadyBuy);

                if(_SelectData != null && _SelectData._ID == data._ID){
                    _ButtonBuy.interactable = !data._AlreadyBuy;
                }

                item.GetComponent<Toggle>().group = _Content.GetComponent<ToggleGroup>();
                // The "list_position" name is the only link FilterItem has from a cell back to its
                // ShopInfo.
                item.name = i + "_" + j;
                item.transform.SetParent(_Content.transform, false);

                _ObjectItem.Add(item);

                if(old_select != null && old_select._ID == data._ID){

                    UpdateSelectData(data);
                    item.GetComponent<Toggle>().isOn = true;

                }

            }

        }


        // The coroutine runs on the main game object, not on this one.
        Game.getMain().StartCoroutine(FilterDelay());

    }

    /// <summary>
    /// Waiting until the end of the frame lets the cells queued by DoResetContent be destroyed
    /// first, so FilterItem only parses cells from the latest DrawData.
    /// </summary>
    IEnumerator FilterDelay(){

        yield return new WaitForEndOfFrame();

        FilterItem(tab_selected, _TypeString[type_cat][type_selected[type_cat]]);

    }

    /// <summary>
    /// Expects args[0] as the list index and args[1] as the position, the same pair encoded in a
    /// cell's name.
    /// </summary>
    public void BCUpdateSelectDetail(object[] args){
        UpdateSelectData(_ShopInfo[(int)args[0]][(int)args[1]]);
        DoTryGear();
    }

    /// <summary>
    /// Records the chosen category in type_selected for the current menu, then filters; a name not
    /// found in the menu still filters but leaves the stored index unchanged.
    /// </summary>
    public void BCUpdateSelectType(object[] args){

        string type = args[0].ToString();

        for(int i = 0; i < _TypeString[type_cat].Length; i++){
            if(type.Equals(_TypeString[type_cat][i])){
                type_selected[type_cat] = i;
                break;
            }
        }

        FilterItem(tab_selected, type);

    }

    private void SelectThemePreview(int item_id){
        Transform theme = transform.Find("bg_left/top_theme");
        Image theme_image = theme.GetComponent<Image>();
        theme_image.sprite = ItemsDB.GetThemeShopPreview(item_id, theme_image);
    }

    /// <summary>
    /// Opens a full-screen preview of the selected entry's id, placed 20 units below this object's
    /// z; without a selection nothing happens.
    /// </summary>
    public void DoThemeFullScreen(){

        if(_SelectData == null){
            return;
        }

        GameObject obj = Instantiate(Resources.Load("Theme/theme_preview")) as GameObject;
        obj.name = "theme_preview";

        Transform preview = obj.transform.Find("root");
        preview.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0f, 0f, transform.position.z - 20f);

        UIThemePreview theme = preview.GetComponent<UIThemePreview>();

        theme.Setup(_SelectData._ID);

    }

    /// <summary>
    /// Finds which tab object was clicked, switches to the menu for that tab (bath uses menu 1),
    /// and filters using that menu's remembered category.
    /// </summary>
    public void DoTabClick(GameObject obj){

        for(int i = 0; i < _Tab.Length; i++){
            Toggle en = _Tab[i].GetComponent<Toggle>();

            if(obj == _Tab[i]){
                tab_selected = i;
                break;
            }
        }

        if(tab_selected == 2){
            UpdateTypeCat(1);
        }
        else{
            UpdateTypeCat(0);
        }

        FilterItem(tab_selected, _TypeString[type_cat][type_selected[type_cat]]);
    }

    public void ChangeSaveTab(int tab){
        save_tab = tab;
    }

    public void ChangeSaveType(int type){
        save_type = type;
    }

    /// <summary>
    /// Points the menu scroll view at the content for the chosen menu and shows only that content;
    /// any other index hides both.
    /// </summary>
    private void UpdateTypeCat(int idx){

        type_cat = idx;

        if(idx == 0){
            _ScrollRectMenu.content = _ContentMenu0.GetComponent<RectTransform>();
        }
        else if(idx == 1){
            _ScrollRectMenu.content = _ContentMenu1.GetComponent<RectTransform>();
        }

        _ContentMenu0.gameObject.SetActive(idx == 0);
        _ContentMenu1.gameObject.SetActive(idx == 1);

    }

    /// <summary>
    /// Shows or hides a cell; hiding also unticks it and, when it is the selected entry, clears the
    /// detail panel so nothing hidden can be bought.
    /// </summary>
    private void ClearSelectItem(GameObject obj, bool set, Shop.ShopInfo item){
        obj.SetActive(set);
        if(!set){
            obj.GetComponent<Toggle>().isOn = false;

            if(_SelectData != null && _SelectData._ID == item._ID){
                UpdateSelectData(null);
            }

        }
    }

    /// <summary>
    /// A theme entry shows the theme preview and full-screen button and hides the equipment
    /// controls; any other entry, or no entry, does the opposite.
    /// </summary>
    private void UpdateLeftUI(Shop.ShopInfo data){

        bool is_theme = false;

        if(data != null){
            is_theme = data._TypeString.Equals("theme");
            if(is_theme){
                SelectThemePreview(data._ID);
            }
        }

        Transform equip_icon = transform.Find("equip_icon");
        equip_icon.gameObject.SetActive(!is_theme);

        Transform unequip_all = transform.Find("unequip_all");
        unequip_all.gameObject.SetActive(!is_theme);

        Transform top_equip = transform.Find("bg_left/top_equip");
        top_equip.gameObject.SetActive(!is_theme);

        Transform top_theme = transform.Find("bg_left/top_theme");
        top_theme.gameObject.SetActive(is_theme);

        Transform button_full = transform.Find("button_full");
        button_full.gameObject.SetActive(is_theme);

    }

    /// <summary>
    /// Shows the cells that belong to the given tab and category, hides the rest, then adds empty
    /// background cells so the grid keeps its shape.
    /// </summary>
    private void FilterItem(int sell_type, string type_string){

        // Old filler cells are destroyed at once, because they are named "bg" and would fail the
        // name parsing in the loop below.
        for(int j = 0; j < _BG.Count; j++){
            DestroyImmediate(_BG[j]);
        }
        _BG.Clear();

        int counter = 0;
        print(sell_type + "/" + type_string);
        foreach(Transform t in _Content.transform){
            
            string[] str_data = t.gameObject.name.Split('_');

            int tab = int.Parse(str_data[0]);
            int index = int.Parse(str_data[1]);

            Shop.ShopInfo data = _ShopInfo[tab][index];

            if(tab == sell_type){

                // "recommend" matches by the recommend flag, "equipment" matches any category
                // starting with those nine letters (top, down, frame, set), and other keys must
                // match the category exactly.
                if(type_string.Equals("recommend")){
                    if(data._IsRecommend){
                        counter++;
                        ClearSelectItem(t.gameObject, true, data);
                    }
                    else{
                        ClearSelectItem(t.gameObject, false, data);
                    }

                }
                else if(type_string.Equals("equipment")){
                    if(data._TypeString != null && data._TypeString.Length >= 9 && data._TypeString.Substring(0, 9).Equals(type_string)){
                        counter++;
                        ClearSelectItem(t.gameObject, true, data);
                    }
                    else{
                        ClearSelectItem(t.gameObject, false, data);
                    }
                }
                else{

                    if(type_string.Equals(data._TypeString)){
                        counter++;
                        ClearSelectItem(t.gameObject, true, data);
                    }
                    else{
                       ClearSelectItem(t.gameObject, false, data);
                    }

                }

            }
            else{
                ClearSelectItem(t.gameObject, false, data);
            }

        }

        // Filler count: fewer than ten shown cells are padded to ten, e.g. 3 shown adds 7; ten or
        // more add one only when the count is odd, e.g. 11 adds 1 and 12 adds none.
        int add_bg = 0;
        if(counter < 10){
            add_bg = 10 - counter;
        }
        else if(counter % 2 != 0){
            add_bg = 1;
        }
            
        for(int i = 0; i < add_bg; i++){
            GameObject item = Instantiate(Resources.Load("Shop/item_shop_bg")) as GameObject;
            item.name = "bg";
            item.transform.SetParent(_Content.transform, false);
            _BG.Add(item);
        }
            
    }


    /// <summary>
    /// Asks for confirmation first; only the first dialog button buys. The box is cleared whichever
    /// button was pressed.
    /// </summary>
    public void BuyItem(){

        if(_SelectData == null){
            return;
        }

        Remote remote = GameNetwork.GetInstance().GetRemote();
        if(remote != null){

            Game game = Game.GetInstance();

            game.DoDialogMessage("คุณต้องการจะซื้อ ?", new string[]{ "ใช่", "ไม่ใช่" }, delegate(UIMessageBox box, int button) {

                if(button == 0){
                    // Gold catalogue entries go through IAP after a login check, with a waiting
                    // state shown until the purchase finishes; when IAP is turned off a message is
                    // shown, and when the controller is not ready nothing happens.
                    if(_SelectData._IsShopGold){


                        if(Game.IAP_ENABLED){

                            if(_IAP != null && _IAP.IsReady()){

                                string error = Game.getLoginController().IAPError();
                                if(error != null){
                                    Game.GetInstance().DoDialogMessage(error);
                                }
                                else{

                                    Game.EnabledWaitingState(true);

                                    ItemGoldEntry item = ItemsGoldDB.GetItem(_SelectData._ID);

                                    _IAP.PurchaseAndTracker(item.product_id);
                                }

                            }
                        }
                        else{
                            Game.GetInstance().DoDialogMessage("ยังไม่เปิดให้บริการค่ะ");
                        }

                    }
                    else{
                        // Ordinary entries send the server table index and position recorded in
                        // UpdateData.
                        GameNetwork.GetInstance().GetRemote().GetPacket().SendShopBuy(_SelectData._Tab, _SelectData._Index);
                    }

                }

                box.Clear();
            });
        }


    }

    /// <summary>
    /// Equipment entries (type 2) are put into the user's fake equipment list at slot - 1,
    /// replacing what was there, and the gear preview is then refreshed; other entries do nothing.
    /// </summary>
    private void DoTryGear(){
        if(_SelectData == null){
            return;
        }

        ItemEntry item = _SelectData._En;

        if(item == null || item.type != 2){
            return;
        }

        User user = Game.Instance.GetUser();

        ItemData fake_data = new ItemData();
        fake_data.item_id = item.id;

		List<ItemData> fake_equip = user.FakeEquipment;

        fake_equip[item.slot - 1] = fake_data;

        TryUpdateGear();
    }

    public void DoUnEquipAll(){

        Unequip.All(true);
    }

    /// <summary>
    /// Sets the real price and, when the fake value is positive, a struck-out original; a null
    /// _SaleStr is how DrawData tells that an entry has no sale.
    /// </summary>
    private void UpdateCheckPrice(Shop.ShopInfo info_data, int price, int fake){

        info_data._Price = price;
        info_data._PriceStr = Helper.Number(price);

        info_data._Sale = fake;
        info_data._SaleStr = null;

        if(info_data._Sale > 0){
            info_data._SaleStr = Helper.Number(info_data._Sale);
        }

    }

    public void Clear(){

        _Gear.GetComponent<Gear>().ClearData();

    }

}
