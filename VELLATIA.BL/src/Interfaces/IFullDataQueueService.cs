/*
 * Declares a queue of FullDataModel packages where adding returns a bool and Peek and Dequeue
 * return lists rather than single items. The count and saving are async, and its list-based Peek
 * and Dequeue mirror IPackageFileQueue.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using VELLATIA.Models.ApiModels;

namespace VELLATIA.BL.Interfaces
{
    public interface IFullDataQueueService
    {
        Task<bool> SendUnexpectedErrorData();

        void EnqueueCurrentPackage();

        bool AddFullDataModelToQueue(FullDataModel model);

        Task<List<FullDataModel>> Peek();

        Task<List<FullDataModel>> Dequeue();

        Task<int> GetCount();

        Task SaveNonSentData(bool withLastPackage);

        Task EnforceEmergencyModeOrder();

        void Clear();
    }
}
