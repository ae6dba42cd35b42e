/*
 * Wraps a Java.IO.File directory and hands out StorageFileAdapter instances built from its entries
 * or from names joined to its absolute path. The listing methods wrap every entry ListFiles
 * returns, and some order the entries by last-modified time. The async methods contain no await
 * and return completed tasks. GetFile requires the file to exist. CreateFile creates the file when
 * it is missing, and its two-argument form either keeps or empties an existing file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Java.IO;

namespace VELLATIA.Adapters.Android
{
    public class StorageFolderAdapter : IStorageFolderAdapter
    {
        private File _myDir;

        public StorageFolderAdapter(File myDir)
        {
            _myDir = myDir;
        }

        public async Task<List<IStorageFileAdapter>> GetFilesAsyncSorted(bool oldestFirst)
        {
            var fileInfos = new List<File>(_myDir.ListFiles());
            // OrderBy is stable, so files with equal times keep their ListFiles order. For
            // modified times 10, 30 and 20 the order is 10, 20, 30, and with oldestFirst false
            // Reverse gives 30, 20, 10.
            List<File> sorted = fileInfos.OrderBy(file => file.LastModified()).ToList();
            if (!oldestFirst) { sorted.Reverse(); }
           
            List<IStorageFileAdapter> returned = new List<IStorageFileAdapter>();

            foreach (File info in sorted)
            {
                returned.Add(new StorageFileAdapter(info));
            }

            return returned;
        }

        public async Task<IStorageFileAdapter> GetOldestFile()
        {
            var all = new List<File>(_myDir.ListFiles());
            // First throws InvalidOperationException when the directory has no entries.
            var oldest = all.OrderBy(file => file.LastModified()).First();
            return new StorageFileAdapter(oldest);
        }

        public async Task<IStorageFileAdapter> GetNewestFile()
        {
            var all = new List<File>(_myDir.ListFiles());
            // The last item of the ascending order is the most recently modified; an empty
            // directory throws InvalidOperationException.
            var newest = all.OrderBy(file => file.LastModified()).Last();
            return new StorageFileAdapter(newest);
        }

        public async Task<List<IStorageFileAdapter>> GetFilesAsync()
        {
            var files = _myDir.ListFiles();
            List<IStorageFileAdapter> returned = new List<IStorageFileAdapter>();

            // Entries are wrapped in ListFiles order, with no sorting.
            foreach(File file in files)
            {
                returned.Add(new StorageFileAdapter(file));
            }
            return returned;
        }

        public string Name
        {
            get
            {
                return _myDir.Name;
            }
        }

        public object GetObject()
        {
            return _myDir;
        }

        public async Task<IStorageFileAdapter> GetFileAsync(string filename)
        {
            return GetFile(filename);
        }

        public async Task<IStorageFileAdapter> CreateFileAsync(string filename)
        {
            return CreateFile(filename);
        }

        public async Task<IStorageFileAdapter> CreateFileAsync(string filename, bool openIfExists)
        {
            return CreateFile(filename,openIfExists);
        }

        public IStorageFileAdapter GetFile(string filename)
        {
            File file = new Java.IO.File(_myDir.AbsolutePath + File.Separator +filename);
            // Only Java.IO is imported among the IO namespaces, so this throws
            // Java.IO.FileNotFoundException rather than the System.IO type.
            if (!file.Exists())
                throw new FileNotFoundException("File named: " + filename + " in directory: " + _myDir.Name + " not found.");
            return new StorageFileAdapter(file);
        }

        public IStorageFileAdapter CreateFile(string filename)
        {
            File file = new Java.IO.File(_myDir.AbsolutePath + File.Separator + filename);
            // CreateNewFile leaves an existing file untouched, so an existing file keeps its
            // content here.
            file.CreateNewFile();
            return new StorageFileAdapter(file);
        }

        public IStorageFileAdapter CreateFile(string filename, bool openIfExists)
        {
            // With openIfExists true, existing content is kept and the file is created only when
            // missing.
            if (openIfExists)
            {
                File file = new Java.IO.File(_myDir.AbsolutePath + File.Separator + filename);
                if (!file.Exists())
                    file.CreateNewFile();
                return new StorageFileAdapter(file);
            }
            else
            {
                File file = new Java.IO.File(_myDir.AbsolutePath + File.Separator + filename);
                // Opening and closing a FileOutputStream truncates an existing file to zero
                // length; a missing file is created empty.
                if (file.Exists())

                    new FileOutputStream(file).Close();
                else file.CreateNewFile();
                return new StorageFileAdapter(file);
            }
        }
    }
}
