/*
 * Appends to and reads files in the application's isolated storage, with every open serialized
 * through one static lock shared by all instances.
 */
using System.IO;
using System.IO.IsolatedStorage;

namespace VELLATIA.Adapters.Android
{
    public class IsolatedStorageFilestreamAdapter : IIsolatedStorageFilestreamAdapter
    {
        /// <summary>
        /// Static, so separate adapter instances still never open files at the same time.
        /// </summary>
        private static object _lock = new object();

        public void AppendToFile(string text, string filename, bool openIfExists)
        {
            // With openIfExists false, Create truncates an existing file, so the text replaces its
            // contents.
            var mode = openIfExists ? FileMode.Append : FileMode.Create;
            lock (_lock)
            {
                using (IsolatedStorageFile isoStore = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    using (IsolatedStorageFileStream fileStream = new IsolatedStorageFileStream(filename, mode, FileAccess.Write, FileShare.Write, isoStore))
                    {
                        using (StreamWriter writer = new StreamWriter(fileStream))
                        {
                            writer.Write(text);
                        }
                    }
                }
            }
        }

        public Stream GetReadFileStream(string filename)
        {
            // The lock covers only opening the file. The caller owns the returned stream and must
            // dispose it; with FileShare.None, other opens of that file fail until it is disposed.
            lock (_lock)
            {
                using (IsolatedStorageFile isoStore = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    return new IsolatedStorageFileStream(filename, FileMode.Open, FileAccess.Read, FileShare.None, isoStore);
                }
            }
        }
    }
}
