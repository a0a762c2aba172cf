/// <summary>
/// One item row, filled by ItemsDB.BuildEntry; ItemData pairs an item id with duration and
/// auto-use.
/// </summary>
public class ItemEntry {
	public int id;
	public int type;
	public int sub_type;
	public int slot;
	public string name;
	public string desc;
	public string icon;
	public bool auto;
}

public class ItemData {
	public int item_id;
	public double duration;
	public bool autouse;
}
