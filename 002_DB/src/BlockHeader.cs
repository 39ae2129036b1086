/*
 * Fixed 16-byte header of a block's binary terrain data: four Int32 values read and written in the
 * same order, so Read and Write stay compatible only while that order matches. Of these, the block
 * loader uses only referenceCount.
 */
using UnityEngine;
using System.IO;

public struct BlockHeader
{
	public int terrainOffset;                    			//存储区块数据的偏移
	public int terrainCount;                            //存储区块数据的个数
	public int referenceOffset;                         //存储区块参考的信息偏移
	public int referenceCount;                          //存储区块参考的信息个数

	public void Read(BinaryReader reader)
	{
		terrainOffset = reader.ReadInt32();
		terrainCount = reader.ReadInt32();
		referenceOffset = reader.ReadInt32();
		referenceCount = reader.ReadInt32();
	}

	public void Write(BinaryWriter writer)
	{
		writer.Write(terrainOffset);
		writer.Write(terrainCount);
		writer.Write(referenceOffset);
		writer.Write(referenceCount);
	}
}
