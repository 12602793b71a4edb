// Stand-in for the QuickLZ compression library (static class QuickLZ, global namespace).
// Real lossless compression, handed on to Deflate: 4 bytes of original length (little-endian),
// then the Deflate stream. The level is accepted and not used. Not byte-compatible with QuickLZ.
using System;
using System.IO;
using System.IO.Compression;

public static class QuickLZ
{
    public static byte[] compress(byte[] source, int level)
    {
        using (MemoryStream output = new MemoryStream())
        {
            output.Write(BitConverter.GetBytes(source.Length), 0, 4);
            using (DeflateStream deflate = new DeflateStream(output, CompressionLevel.Optimal, true))
                deflate.Write(source, 0, source.Length);
            return output.ToArray();
        }
    }

    public static byte[] decompress(byte[] source)
    {
        int length = BitConverter.ToInt32(source, 0);
        byte[] result = new byte[length];
        using (DeflateStream deflate = new DeflateStream(new MemoryStream(source, 4, source.Length - 4), CompressionMode.Decompress))
        {
            int read = 0;
            while (read < length)
            {
                int n = deflate.Read(result, read, length - read);
                if (n == 0)
                    throw new InvalidDataException("QuickLZ: data ends early");
                read += n;
            }
        }
        return result;
    }
}
