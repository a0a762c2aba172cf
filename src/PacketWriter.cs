using System.IO;
using System.Text;

/// <summary>
/// Builds one payload in the format PacketReader reads: little-endian integers cut to the field's
/// width, strings as a 16-bit byte length and UTF-8 (null is written as "").
/// </summary>
public class PacketWriter
{
	MemoryStream _Data = new MemoryStream();

	void Write(int value, int size)
	{
		for (int i = 0; i < size; i++)
			_Data.WriteByte((byte)(value >> (8 * i)));
	}

	public void WriteUInt8(int value)
	{
		Write(value, 1);
	}

	public void WriteUInt16(int value)
	{
		Write(value, 2);
	}

	public void WriteUInt32(int value)
	{
		Write(value, 4);
	}

	public void WriteString(string value)
	{
		byte[] bytes = Encoding.UTF8.GetBytes(value ?? string.Empty);
		Write(bytes.Length, 2);
		_Data.Write(bytes, 0, bytes.Length);
	}

	public byte[] ToArray()
	{
		return _Data.ToArray();
	}
}
