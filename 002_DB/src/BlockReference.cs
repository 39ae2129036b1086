/*
 * One 8-byte reference record of four Int16 values, x, y, xRef and yRef, read and written in that
 * order.
 */
using UnityEngine;
using System.IO;

public struct BlockReference
{
	public short x;
	public short y;
	public short xRef;
	public short yRef;

	public void Read(BinaryReader reader)
	{
		x	 		= reader.ReadInt16();
		y	 		= reader.ReadInt16();
		xRef 		= reader.ReadInt16();
		yRef 		= reader.ReadInt16();
	}
	
	public void Write(BinaryWriter writer)
	{
		writer.Write(x);
		writer.Write(y);
		writer.Write(xRef);
		writer.Write(yRef);
	}
}
