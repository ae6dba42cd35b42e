/*
 * Declares compression of a string or a stream under a file name into a Stream, and decompression
 * back to a Stream.
 */
using System.IO;

namespace VELLATIA.BL.Interfaces
{
    public interface IZipper
    {
        Stream Compress(string input, string filename);
        Stream Compress(Stream input, string filename);
        Stream Decompress(Stream input);
    }
}
