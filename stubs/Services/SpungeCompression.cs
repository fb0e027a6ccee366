// Stands in for the publisher's compression library: handed on to the framework's Deflate.
using System.IO;
using System.IO.Compression;

public static class SpungeCompression
{
    // Compresses the rest of input onto output at its current position; output stays open.
    public static void Compress(Stream input, Stream output)
    {
        using (DeflateStream deflate = new DeflateStream(output, CompressionLevel.Optimal, true))
        {
            input.CopyTo(deflate);
        }
    }

    // Gives back what Compress took, in a stream positioned at its start.
    public static MemoryStream Decompress(byte[] data)
    {
        MemoryStream output = new MemoryStream();
        using (DeflateStream deflate = new DeflateStream(new MemoryStream(data), CompressionMode.Decompress))
        {
            deflate.CopyTo(output);
        }
        output.Position = 0;
        return output;
    }
}
