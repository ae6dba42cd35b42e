/*
 * Wraps one Java.IO.File for the storage abstraction, giving its name, size, deletion and streams
 * opened by absolute path. The async members here contain no await, so they do their work
 * synchronously and return completed tasks.
 */
using System.IO;
using System.Threading.Tasks;

namespace VELLATIA.Adapters.Android
{
    public class StorageFileAdapter : IStorageFileAdapter
    {
        private readonly Java.IO.File _file;

        public StorageFileAdapter(Java.IO.File file)
        {
            _file = file;
        }
        public string GetName()
        {
            return _file.Name;
        }

        public async Task<ulong> GetSize()
        {
            // Length is the size in bytes as a Java long, cast to ulong.
            return (ulong)_file.Length();
        }

        public Task<Stream> OpenStreamForReadAsync()
        {
            throw new System.NotImplementedException();
        }

        public Task<IRandomAccessStreamWrapper> OpenAsync()
        {
            throw new System.NotImplementedException();
        }

        public Task<Stream> OpenStreamForWriteAsync()
        {
            throw new System.NotImplementedException();
        }

        public async Task DeleteAsync()
        {
            _file.Delete();
        }

        public Task WriteAsync(string text)
        {
            throw new System.NotImplementedException();
        }

        public async Task<Stream> OpenStreamForRead()
        {
           // Returns the file stream underlying a StreamReader opened on the path; the caller owns
           // the stream and must dispose it.
           return new StreamReader(_file.AbsolutePath).BaseStream;
        }

        public async Task<Stream> OpenStreamForWrite()
        {
            // StreamWriter on a path creates the file or truncates existing content, so the
            // returned stream starts writing at offset zero.
            return new StreamWriter(_file.AbsolutePath).BaseStream;
        }

        public Task CopyAsync(IStorageFolderAdapter destination, string newName)
        {
            throw new System.NotImplementedException();
        }
    }
}
