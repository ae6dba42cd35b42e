/*
 * Keeps a first-in, first-out queue of data packages on disk. Each package is written as JSON to
 * its own file, named by the package Guid, in a local "Packages" folder, and the order of those
 * Guids is kept in settings as a list. Enqueue writes the file before adding its Guid, while Peek
 * and Dequeue read the file for the Guid at the head, and Dequeue also deletes it. Every change to
 * the in-memory queue is followed by SaveStatus so settings stay in step. Count lazily caches the
 * number of files, and when that differs from the queue length it rebuilds the queue from the
 * files themselves.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using VELLATIA.Adapters;
using Newtonsoft.Json;
using VELLATIA.BL.Interfaces;
using VELLATIA.BL.Static;
using static VELLATIA.BL.Static.Resources;
using VELLATIA.Models.ApiModels;
namespace VELLATIA.BL.Classes
{
    public class PackageFileQueue: IPackageFileQueue
    {
        /// <summary>
        /// Guids in send order; each is expected to name one file in _dataFolder.
        /// </summary>
        private Queue<Guid> _fileQueue;
        /// <summary>
        /// Null means the folder has not been counted yet; Count fills it, and Enqueue, Dequeue and
        /// VersionUpgrade then adjust it by one per change.
        /// </summary>
        private int? _count;
        readonly IStorageFolderAdapter _dataFolder;
        
        public PackageFileQueue(IApplicationDataAdapter applicationDataAdapter)
        {
            // Blocks on Result so the folder exists before any other member runs.
            _dataFolder = applicationDataAdapter.CurrentLocalFolderCreateFolderAsync("Packages", true).Result;
   
            try
            {
                // Settings normally hold a List of Guids, which the Queue constructor copies in
                // order.
                _fileQueue = new Queue<Guid>(StaticClasses.Settings.Read<List<Guid>>(SettingsKeys.PackageFileQueueList));
            }
            catch (InvalidCastException)
            {
                // If the stored value cannot be read as a list, it is read as a queue and written
                // straight back as a list, so the next start takes the normal path.
                _fileQueue = StaticClasses.Settings.Read<Queue<Guid>>(SettingsKeys.PackageFileQueueList);
                StaticClasses.Settings.Write(SettingsKeys.PackageFileQueueList, _fileQueue.ToList());
            }
        }
        public void SaveStatus()
        {
            StaticClasses.Settings.Write(SettingsKeys.PackageFileQueueList, _fileQueue.ToList());
        }

        /// <summary>
        /// The cached count and queue are reset and saved before any file is deleted, and every
        /// file in the folder is removed, including ones whose Guid was never queued.
        /// </summary>
        public async Task Clear()
        {
            StaticClasses.Logger.Append(LogLevel.Data, "[PackageFileQueue:Clear] files:");

            _fileQueue.Clear();
            _count = null;
            SaveStatus();
            
            var filelist = await _dataFolder.GetFilesAsync();
            foreach (var file in filelist)
            {
                StaticClasses.Logger.Append(">" + file.GetName(), LogLevel.Any);
                await file.DeleteAsync();
            }
        }
        /// <summary>
        /// Only the first call after construction or Clear touches the disk; later calls return the
        /// cached value. A mismatch, such as 3 files against 2 queued Guids, triggers
        /// VersionUpgrade, which may lower _count.
        /// </summary>
        public async Task<int> Count()
        {
            if (_count == null)
            {
                StaticClasses.Logger.Append(LogLevel.Data, "[PackageFileQueue:Count] file names:");
                var filelist = await _dataFolder.GetFilesAsync();

                _count = filelist.Count;
                if (_count != _fileQueue.Count)
                {
                    await VersionUpgrade();
                }
                foreach(var item in filelist)
                    StaticClasses.Logger.Append(">"+ item.GetName(), LogLevel.Any);
            }
            StaticClasses.Logger.Append(LogLevel.Data, "[PackageFileQueue:Count] returning value: "+_count.Value);
            return _count.Value;
        }

        /// <summary>
        /// The Count call inside the log message also ensures _count is filled before it is
        /// incremented, because null plus one would stay null.
        /// </summary>
        public async Task Enqueue(List<FullDataModel> data)
        {
            if(data.Count == 0)
                return;
            var file = new SerializableFullDataPackage(data);
            StaticClasses.Logger.Append(LogLevel.Data, "[PackageFileQueue:Enqueue] file: " + file.ID + " count: " + data.Count + " for route: " + data.First().RouteId + ". This is file: " + (await Count()));
            await SaveToFile(file);
            _fileQueue.Enqueue(file.ID);
            SaveStatus();
            _count = _count + 1;
        }

        /// <summary>
        /// Queue.Peek throws InvalidOperationException on an empty queue. The Guid is dropped only
        /// after its file has been read and deleted, but it is dropped even when the read failed
        /// and an empty list is returned.
        /// </summary>
        public async Task<List<FullDataModel>> Dequeue()
        {
            var nextFileID = _fileQueue.Peek();
            var file = await PeekFromFile(true, nextFileID);
            StaticClasses.Logger.Append(LogLevel.Data, "[PackageFileQueue:Dequeue] file: " + file.ID);
            _count = _count - 1;
            _fileQueue.Dequeue();
            SaveStatus();
            return file.Data;
        }

        /// <summary>
        /// Unlike Dequeue, this leaves both the file and the queue unchanged.
        /// </summary>
        public async Task<List<FullDataModel>> Peek()
        {
            var nextFileID = _fileQueue.Peek();
            var file = await PeekFromFile(false, nextFileID);
            StaticClasses.Logger.Append(LogLevel.Data, "[PackageFileQueue:Peek] file: " + file.ID);
            return file.Data;
        }

        /// <summary>
        /// Failures are logged and rethrown, so Enqueue never queues the Guid of a file that was
        /// not written.
        /// </summary>
        private async Task SaveToFile(SerializableFullDataPackage data)
        {
            try
            {
                var file = _dataFolder.CreateFile(data.ID.ToString(), false);
                var content = JsonConvert.SerializeObject(data);
                using (var stream = await file.OpenStreamForWrite())
                using (var fouts = new StreamWriter(stream))
                {
                    // Truncates any existing content so a shorter write leaves no trailing bytes
                    // from an earlier file.
                    stream.SetLength(0);
                    fouts.Write(content);
                    fouts.Flush();
                }
                var fin = await file.OpenStreamForRead();
                using (var readback = new StreamReader(fin))
                {
                    readback.ReadToEnd();
                }
            }
            catch (Exception e)
            {
                StaticClasses.Logger.Append(LogLevel.Data, "[PackageFileQueue:SaveToFile] thrown:", e);
                throw;
            }
        }

        public async Task<string> GetOldestFileName()
        {
            String oldestFile;
            // Uses the file-based count, not the queue length, to decide whether there is an
            // oldest file.
            if (await Count() == 0)
                oldestFile = "";
            else
                oldestFile = _fileQueue.Peek().ToString();
            return oldestFile;
        }

        /// <summary>
        /// Any failure, such as a missing file or invalid JSON, is logged and turned into an empty
        /// package, so callers never see an exception from here.
        /// </summary>
        private async Task<SerializableFullDataPackage> PeekFromFile(bool remove, Guid id)
        {
            try
            {
                var file = await _dataFolder.GetFileAsync(id.ToString());
                //  read from file 
                string filec;
                using (var fin = new StreamReader(await file.OpenStreamForRead()))
                {
                    filec = fin.ReadToEnd();
                }
                // The file is deleted only after its text is fully read, so the content survives
                // the deletion.
                if (remove)
                {
                    await file.DeleteAsync();
                }

                if (string.IsNullOrEmpty(filec))
                {
                    StaticClasses.Logger.Append(LogLevel.Data, "[PackageFileQueue:PeekFromFile] string content of the file is empty");
                    return new SerializableFullDataPackage(new List<FullDataModel>());
                }
                return JsonConvert.DeserializeObject<SerializableFullDataPackage>(filec);
            }
            catch (Exception e)
            {
                StaticClasses.Logger.Append(LogLevel.Data, "[PackageFileQueue:PeekFromFile] thrown:", e);
                StaticClasses.Logger.Append(LogLevel.Data, "[PackageFileQueue:PeekFromFile] so removing this file from queue");
                return new SerializableFullDataPackage(new List<FullDataModel>());
            }
        }

        // checks the existing old structures, convert them to packages
        private async Task VersionUpgrade()
        {
            StaticClasses.Logger.Append("[PackageFileQueue:VersionUpgrade] launched", LogLevel.Any);
            var fileCollection = await _dataFolder.GetFilesAsyncSorted(true);
            _fileQueue.Clear();
            // Example: 5 files with 1 empty gives removedFiles 1, a queue of 4, and _count going
            // from 5 to 4.
            int removedFiles = 0;    // because of the dekay between removal of the file and the async count we have to take this into account
            StaticClasses.Logger.Append("[PackageFileQueue:VersionUpgrade] got " + fileCollection.Count + " files", LogLevel.Any);
            foreach (var file in fileCollection)
            {
                string filec;
                using (var fin = new StreamReader(await file.OpenStreamForRead()))
                {
                    filec = fin.ReadToEnd();
                }
                if (!string.IsNullOrEmpty(filec))
                {
                    var package = JsonConvert.DeserializeObject<SerializableFullDataPackage>(filec);
                    StaticClasses.Logger.Append("[PackageFileQueue:VersionUpgrade] adding file ID: " + package.ID, LogLevel.Any);
                    _fileQueue.Enqueue(package.ID);
                }
                else
                {
                    StaticClasses.Logger.Append(LogLevel.Data, "[PackageFileQueue:VersionUpgrade] WARNING: empty file");
                    await file.DeleteAsync();
                    _count--;
                    removedFiles++;
                }
            }
            SaveStatus();
            // Consistency check: files minus removed files must equal the queue length, and so
            // must _count. In the example above, 5 minus 1 equals 4 and 4 equals 4, so it passes.
            if (!(fileCollection.Count - removedFiles == _fileQueue.Count && _count == _fileQueue.Count))
            {
                Debugger.Break();
                StaticClasses.Logger.Append("[PackageFileQueue:VersionUpgrade] failed, files: " + fileCollection.Count + " removedFiles: " + removedFiles + " filequeue: " + _fileQueue.Count + " count: " + _count, LogLevel.Any);

            }
            StaticClasses.Logger.Append("[PackageFileQueue:VersionUpgrade] end", LogLevel.Any);
        }
    }
}
