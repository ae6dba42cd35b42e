/*
 * Declares file operations on local storage: name and size, read and write streams (every form
 * returns a Task), a raw stream for recording, deletion, writing text, and copying into a folder
 * under a new name.
 */
using System.IO;
using System.Threading.Tasks;

namespace VELLATIA.Adapters
{
    /// <summary>
    /// A file of the app's local storage.
    /// </summary>
    public interface IStorageFileAdapter
    {
        string GetName();
        Task<ulong> GetSize();
        Task<Stream> OpenStreamForReadAsync();
        Task<Stream> OpenStreamForWriteAsync();
        Task<Stream> OpenStreamForRead();
        Task<Stream> OpenStreamForWrite();
        Task<IRandomAccessStreamWrapper> OpenAsync();
        Task DeleteAsync();
        Task WriteAsync(string text);
        Task CopyAsync(IStorageFolderAdapter destination, string newName);
    }
}
