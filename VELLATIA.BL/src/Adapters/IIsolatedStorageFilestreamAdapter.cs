using System.IO;

namespace VELLATIA.Adapters
{
    /// <summary>
    /// Text files of the app's private storage, used by the log.
    /// </summary>
    public interface IIsolatedStorageFilestreamAdapter
    {
        void AppendToFile(string text, string filename, bool openIfExists);
        Stream GetReadFileStream(string filename);
    }
}
