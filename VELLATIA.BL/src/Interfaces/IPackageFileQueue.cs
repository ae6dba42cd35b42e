/*
 * Declares a queue that takes whole lists of FullDataModel and returns lists from Peek and
 * Dequeue; every member except SaveStatus is async.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using VELLATIA.Models.ApiModels;

namespace VELLATIA.BL.Interfaces
{
    public interface IPackageFileQueue
    {
        void SaveStatus();

        Task Enqueue(List<FullDataModel> data);

        Task<List<FullDataModel>> Peek();

        Task<List<FullDataModel>> Dequeue();

        Task<int> Count();

        Task Clear();

        Task<string> GetOldestFileName();
    }
}
