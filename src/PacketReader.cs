using System.IO;
using System.Text;

/// <summary>
/// Reads one received payload: little-endian integers, strings as a 16-bit byte length and UTF-8.
/// A read past the end throws and leaves the position where it was.
/// </summary>
public class PacketReader
{
	byte[] _Data;
	int _Pos;

	public PacketReader(byte[] data)
	{
		_Data = data;
	}

	// Returns the position of the next n bytes and moves past them.
	int Take(int n)
	{
		if (_Pos + n > _Data.Length)
			throw new EndOfStreamException("Read of " + n + " bytes at " + _Pos + " passes the end (" + _Data.Length + ")");
		int pos = _Pos;
		_Pos += n;
		return pos;
	}

	public int ReadUInt8()
	{
		return _Data[Take(1)];
	}

	public int ReadInt8()
	{
		return (sbyte)_Data[Take(1)];
	}

	public int ReadUInt16()
	{
		int p = Take(2);
		return _Data[p] | (_Data[p + 1] << 8);
	}

	public int ReadInt16()
	{
		return (short)ReadUInt16();
	}

	/// <summary>
	/// Returned as int: values of 2^31 and above come out negative.
	/// </summary>
	public int ReadUInt32()
	{
		int p = Take(4);
		return _Data[p] | (_Data[p + 1] << 8) | (_Data[p + 2] << 16) | (_Data[p + 3] << 24);
	}

	public int ReadInt32()
	{
		return ReadUInt32();
	}

	public long ReadUInt64()
	{
		int p = Take(8);
		long value = 0;
		for (int i = 7; i >= 0; i--)
			value = (value << 8) | _Data[p + i];
		return value;
	}

	public string ReadString()
	{
		// The length is looked at first, so a string cut short moves nothing either.
		int len = _Pos + 2 <= _Data.Length ? _Data[_Pos] | (_Data[_Pos + 1] << 8) : 0;
		int p = Take(2 + len);
		return Encoding.UTF8.GetString(_Data, p + 2, len);
	}

	public void VerifyReadEnd()
	{
		if (_Pos != _Data.Length)
			throw new InvalidDataException("Payload has " + (_Data.Length - _Pos) + " unread bytes");
	}
}
