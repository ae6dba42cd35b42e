/*
 * Groups incoming FullDataModel records into packages and hands each finished package to an
 * IPackageFileQueue, which holds it until it is read or sent. Each accepted model is stamped with
 * a running number. That number is read from settings at construction and written back by
 * SaveNonSentData and Clear, so numbering continues across restarts. A package is closed when it
 * reaches 50 models, when a model with a different RouteId arrives, or when EnqueueCurrentPackage
 * or SaveNonSentData(true) flushes it. Closed packages are read through Peek, Dequeue and
 * GetCount, or uploaded to blob storage by SendUnexpectedErrorData.
 */
using VELLATIA.Adapters;
using VELLATIA.BL.Static;
using static VELLATIA.BL.Static.Resources;
using VELLATIA.Models;
using VELLATIA.Models.ApiModels;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace VELLATIA.BL.Classes
{
    public class FullDataQueueService : Interfaces.IFullDataQueueService
    {
        private IDataStorer _dataStorer;
        private IBlobAdapter _blobAdapter;
        private Interfaces.IPackageFileQueue _packageFileQueue;
        private List<FullDataModel> _currentPackage;
        /// <summary>
        /// Last number handed out to a model; the next accepted model gets this value plus one.
        /// </summary>
        private volatile int _packageNumber;
        /// <summary>
        /// Package size cap; AddFullDataModelToQueue closes the package as soon as Count reaches
        /// this value.
        /// </summary>
        private int _numberOfFullDataModelsInPackage = 50;
        private Object _lock = new Object();

        public FullDataQueueService(IDataStorer dataStorer, Interfaces.IPackageFileQueue packageFileQueue, Adapters.IBlobAdapter blobAdapter)
        {
            _dataStorer = dataStorer;
            _packageFileQueue = packageFileQueue;
            _blobAdapter = blobAdapter;
            _currentPackage = new List<FullDataModel>();
            // Resumes numbering from the value saved by SaveNonSentData or Clear; e.g. a stored
            // 120 means the first model added gets Number 121.
            _packageNumber = StaticClasses.Settings.Read<int>(SettingsKeys.CurrentFullDataModelNumber);
        }

        public void EnqueueCurrentPackage() 
        {
            StaticClasses.Logger.Append("[FullDataQueueService:EnqueueCurrentPackage] called");

            // An empty package is never queued, so two calls in a row queue at most one package.
            if (_currentPackage.Count != 0)
            {
                _packageFileQueue.Enqueue(_currentPackage);
                // Replaced with a new list rather than cleared, so the list just handed to Enqueue
                // is left as it was.
                _currentPackage = new List<FullDataModel>();
            }
        }

        /// <summary>
        /// Uploads queued package files one at a time and removes each from the queue after a
        /// successful upload. The loop exits only by returning false: either GetOldestFileName
        /// yields null or empty, or one upload fails, which leaves that file and the rest queued.
        /// </summary>
        public async Task<bool> SendUnexpectedErrorData()
        {
            string blobName = "unexpected-error-data";

            while (true)
            {
                string fileToSend = await _packageFileQueue.GetOldestFileName();

                StaticClasses.Logger.Append("[FullDataQueueService.SendUnexpectedErrorData] file to send: " + fileToSend);

                if (string.IsNullOrEmpty(fileToSend))
                    return false;

                bool success;

                // trying to send first file in queue
                success = await _blobAdapter.SendFile("Packages", fileToSend, blobName, StaticClasses.Logger.LogBlobConnectionString);

                // if sent - remove from queue
                if (success) 
                {
                    StaticClasses.Logger.Append("[FullDataQueueService.SendUnexpectedErrorData] Trying to clear the file.");
                    // Removing the sent entry lets the next GetOldestFileName call move on to the
                    // following file.
                    await _packageFileQueue.Dequeue();
                    StaticClasses.Logger.Append("[FullDataQueueService.SendUnexpectedErrorData] Clear success.");
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Add FullDataModel to Queue
        /// </summary>
        /// <param name="model"></param>
        /// <returns>indicator if data is ready to be sent</returns>
        public bool AddFullDataModelToQueue(FullDataModel model)
        {
            // The lock keeps the number increment, the route check and the package swap together,
            // so concurrent callers of this method cannot get the same Number or add into a
            // package that is being queued.
            lock(_lock)
            {
                // if route id null don't add to queue
                if(Guid.Empty.Equals(model.RouteId))
                {
                    StaticClasses.Logger.Append("[FullDataServiceQueue:AddFullDataModelToQueue] not adding new point due to null route id");
                    // Rejected before numbering, so a model with an empty RouteId does not use up
                    // a Number.
                    return false;
                }

                // Numbers keep counting across packages and route changes; they are not reset per
                // package.
                _packageNumber++;
                model.Number = _packageNumber;

                if (_currentPackage.Count > 0)
                {
                    // if route id in last and current packages differs
                    if(model.RouteId != _currentPackage.Last().RouteId)
                    {
                        StaticClasses.Logger.Append("[FullDataQueueService:AddFullDataModelToQueue] enqueue cause of different route id's in last and current package");

                        // A route change closes the current package early. E.g. with three route-A
                        // models pending, a route-B model queues those three as a package of their
                        // own and starts a new one with itself. This early close still returns
                        // false.
                        _packageFileQueue.Enqueue(_currentPackage);
                        _currentPackage = new List<FullDataModel>();
                    }
                }
                
                _currentPackage.Add(model);

                // Only this path returns true, telling the caller a full package is waiting.
                if (_currentPackage.Count >= _numberOfFullDataModelsInPackage) // pack is ready to be sent
                {
                    _packageFileQueue.Enqueue(_currentPackage);
                    _currentPackage = new List<FullDataModel>();

                    return true;
                }

                return false;
            }
            
        }

        /// <summary>
        /// Peek, Dequeue and GetCount pass straight through to the package file queue, so they see
        /// only closed packages, not _currentPackage.
        /// </summary>
        public async Task<List<FullDataModel>> Peek()
        {
            return await _packageFileQueue.Peek();
        }

        public async Task<List<FullDataModel>> Dequeue()
        {
            return await _packageFileQueue.Dequeue();
        }

        public async Task<int> GetCount()
        {
            return await _packageFileQueue.Count();
        }

        /// <summary>
        /// With withLastPackage the partial package is queued first; otherwise it stays only in
        /// memory. Then the queue status and the last used Number are saved so the constructor can
        /// resume from them.
        /// </summary>
        public async Task SaveNonSentData(bool withLastPackage)
        {
            if (withLastPackage)
            {
                if (_currentPackage.Count != 0)
                {
                    _packageFileQueue.Enqueue(_currentPackage);
                    _currentPackage = new List<FullDataModel>();
                }
            }
            
            _packageFileQueue.SaveStatus();
            
            // currentFullDataModelNumber is changed when model is created so be aware del this code!!!
            StaticClasses.Settings.Write(SettingsKeys.CurrentFullDataModelNumber, _packageNumber);
        }

        public async Task EnforceEmergencyModeOrder()
        {
        }

        /// <summary>
        /// Clears queue and current full data model number
        /// </summary>
        public void Clear()
        {
            // Drops the queued packages and the open one, and stores 0 so the next model, now or
            // after a restart, is numbered 1.
            _packageFileQueue.Clear();
            _currentPackage = new List<FullDataModel>();
            _packageNumber = 0;
            StaticClasses.Settings.Write(SettingsKeys.CurrentFullDataModelNumber, _packageNumber);

        }
    }
}
