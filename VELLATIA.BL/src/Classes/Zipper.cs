/*
 * Wraps SharpZipLib to zip a stream or a string into a single-entry archive held in memory, and to
 * unzip an archive into one memory stream. Each result is rewound to position 0 so callers can
 * read it straight away.
 */
using VELLATIA.BL.Interfaces;
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Zip;
using System;
using System.IO;
using VELLATIA.BL.Static.Extensions;







namespace VELLATIA.BL.Classes
{
    public class Zipper : IZipper
    {
        public Stream Compress(Stream input, string filename)
        {
            var stream = new MemoryStream();

            var outStream = new ZipOutputStream(stream);
            // Level 3 on SharpZipLib's 0 to 9 scale trades some size for speed. The entry is
            // stamped with the local time of the call.
            outStream.SetLevel(3);
            var zipEntry = new ZipEntry(filename) { DateTime = DateTime.Now };
            outStream.PutNextEntry(zipEntry);

            StreamUtils.Copy(input, outStream, new byte[4096]);
            outStream.CloseEntry();
            // Clearing ownership before Finish lets Finish write the archive's closing records
            // without closing the MemoryStream, which is still needed for the return value.
            outStream.IsStreamOwner = false;
            outStream.Finish();

            stream.Position = 0;
            return stream;
        }

        public Stream Compress(string input, string filename)
        {
            var stream = new MemoryStream();

            var outStream = new ZipOutputStream(stream);
            outStream.SetLevel(3);
            var zipEntry = new ZipEntry(filename) { DateTime = DateTime.Now };
            byte[] inputBytes = input.GetBytes();
            outStream.PutNextEntry(zipEntry);
            outStream.Write(inputBytes, 0, inputBytes.Length);
            outStream.CloseEntry();
            outStream.IsStreamOwner = false;
            outStream.Finish();
            stream.Position = 0;
            return stream;
        }




        public Stream Decompress(Stream input)
        {
            var output = new MemoryStream();

            var zip = new ZipInputStream(input);
            ZipEntry fileEntry;

            // Every entry's bytes go into the same output in archive order, so two entries a and b
            // come back as a's data followed directly by b's.
            while ((fileEntry = zip.GetNextEntry()) != null)
            {
                var filename = fileEntry.Name;

                byte[] largeBuffer = new byte[4096];

                StreamUtils.Copy(zip, output, largeBuffer);
            }

            output.Position = 0;
            return output;
        }
    }
}
