/*
 * Declares folder operations: listing files, optionally sorted by age with oldestFirst choosing
 * the direction, picking the oldest or newest file, and getting or creating a file by name, each
 * in an awaited and a blocking form. GetObject exposes the platform's own folder object as a plain
 * object.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VELLATIA.Adapters
{
    /// <summary>
    /// A folder of the app's local storage.
    /// </summary>
    public interface IStorageFolderAdapter
    {
        string Name { get; }
        object GetObject();
        Task<List<IStorageFileAdapter>> GetFilesAsync();
        Task<List<IStorageFileAdapter>> GetFilesAsyncSorted(bool oldestFirst);
        Task<IStorageFileAdapter> GetOldestFile();
        Task<IStorageFileAdapter> GetNewestFile();
        Task<IStorageFileAdapter> GetFileAsync(string filename);
        Task<IStorageFileAdapter> CreateFileAsync(string filename);
        Task<IStorageFileAdapter> CreateFileAsync(string filename, bool openIfExists);
        IStorageFileAdapter GetFile(string filename);
        IStorageFileAdapter CreateFile(string filename);
        IStorageFileAdapter CreateFile(string filename, bool openIfExists);
    }
}
