/// <summary>
/// One gold pack, defined in code in ItemsGoldDB's fixed list.
/// </summary>
public class ItemGoldEntry {
	public int id;
	public string name;
	public string desc;
	public string icon;
	public int price;
	public string product_id;
	public bool lock_;
	public int level_req;
	public int gold;
}
