using System.Threading.Tasks;

namespace VELLATIA.Adapters
{
    /// <summary>
    /// Folders of the app's local storage.
    /// </summary>
    public interface IApplicationDataAdapter
    {
        Task<IStorageFolderAdapter> CurrentLocalFolderGetFolderAsync(string folderName);
        Task<IStorageFolderAdapter> CurrentLocalFolderCreateFolderAsync(string folderName, bool openIfExists);
    }
}
