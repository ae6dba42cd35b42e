/*
 * Declares a source of the vehicles trie and its asynchronous loading.
 */
using VELLATIA.Models;
using System.Threading.Tasks;

namespace VELLATIA.BL.Interfaces
{
    public interface IAvailableTrieListProvider
    {
        INestedTrie Vehicles { get; }
        Task LoadVehiclesTrieAsync();
    }
}
