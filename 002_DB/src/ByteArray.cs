/*
 * Collects single bytes in a memory stream and returns them all as one array.
 */
using System.IO;

public class ByteArray
{
	private MemoryStream stream;
	private BinaryWriter writer;

	public ByteArray()
	{
		stream = new MemoryStream();
		writer = new BinaryWriter(stream);
	}

	public void writeByte(byte value)
	{
		writer.Write(value);
	}

	public byte[] GetAllBytes()
	{
		var remain = new byte[stream.Length];
		// Writing leaves the position at the end, so rewind before reading.
		stream.Position = 0;
		stream.Read(remain, 0, remain.Length);
		return remain;
	}
}
