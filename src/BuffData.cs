/// <summary>
/// Holds one active buff: its ID and its remaining amount as a float.
/// </summary>
public class BuffData {
	public int buff_id;
	public float remain;
}
