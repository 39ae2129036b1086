// Stand-in for the LZMA SDK's SevenZip.Compression.LZMA.Decoder: hands the raw LZMA stream on to
// the LZMA decoder of the SharpCompress package (the same SDK API), which does the decoding.
using System.IO;

namespace SevenZip.Compression.LZMA
{
	public class Decoder
	{
		readonly SharpCompress.Compressors.LZMA.Decoder decoder = new SharpCompress.Compressors.LZMA.Decoder();

		/// <summary>The 5-byte LZMA properties: lc/lp/pb byte and the dictionary size.</summary>
		public void SetDecoderProperties(byte[] properties)
		{
			decoder.SetDecoderProperties(properties);
		}

		/// <summary>Decodes outSize bytes from inStream into outStream.</summary>
		public void Code(Stream inStream, Stream outStream, long inSize, long outSize, SharpCompress.Compressors.LZMA.ICodeProgress progress)
		{
			decoder.Code(inStream, outStream, inSize, outSize, progress);
		}
	}
}
