// Replaces the LZF compression class the save code calls: same Compress/Decompress, done with zlib (System.IO.Compression).
using System;
using System.IO;
using System.IO.Compression;

public class CLZF2
{
	// Layout: uncompressed length (int32), then the zlib stream (which carries a checksum)
	public static byte[] Compress(byte[] inputBytes)
	{
		using (MemoryStream output = new MemoryStream())
		{
			output.Write(BitConverter.GetBytes(inputBytes.Length), 0, 4);
			using (ZLibStream zlib = new ZLibStream(output, CompressionLevel.Optimal, true))
			{
				zlib.Write(inputBytes, 0, inputBytes.Length);
			}
			return output.ToArray();
		}
	}

	/// <summary>Returns null on data it cannot read.</summary>
	public static byte[] Decompress(byte[] inputBytes)
	{
		if (inputBytes == null || inputBytes.Length < 4)
			return null;
		int length = BitConverter.ToInt32(inputBytes, 0);
		try
		{
			using (MemoryStream input = new MemoryStream(inputBytes, 4, inputBytes.Length - 4))
			using (ZLibStream zlib = new ZLibStream(input, CompressionMode.Decompress))
			using (MemoryStream output = new MemoryStream())
			{
				zlib.CopyTo(output);
				return output.Length == length ? output.ToArray() : null;
			}
		}
		catch (InvalidDataException)
		{
			return null;
		}
	}
}
