/// <summary>
/// Sticker row with id, icon and name; StickerData holds only an id.
/// </summary>
public class StickerEntry {
	public int id;
	public string icon;
	public string name;
}

public class StickerData {
	public int id;
}
