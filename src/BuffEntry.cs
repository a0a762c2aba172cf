/// <summary>
/// Describes one kind of buff: its ID, type, name, description and icon string.
/// </summary>
public class BuffEntry {
	public int id;
	public int type;
	public string name;
	public string desc;
	public string icon;
}
