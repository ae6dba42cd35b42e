/*
 * Maps folder requests onto Android app-private directories from Context.GetDir, each wrapped in a
 * StorageFolderAdapter.
 */
using System.Threading.Tasks;
using VELLATIA.Adapters.Android.Interfaces;

namespace VELLATIA.Adapters.Android
{
    public class ApplicationDataAdapter : IApplicationDataAdapter
    {
        public async Task<IStorageFolderAdapter> CurrentLocalFolderGetFolderAsync(string folderName)
        {
            // GetDir creates the directory when it is absent, so a name not yet used still yields
            // a folder.
            var localFolder = global::Android.App.Application.Context.GetDir(folderName, global::Android.Content.FileCreationMode.Private);
            return new StorageFolderAdapter(localFolder);
        }

        public async Task<IStorageFolderAdapter> CurrentLocalFolderCreateFolderAsync(string folderName, bool openIfExists)
        {
            // This is the same call as the getter, so both methods return the same directory.
            var localFolder = global::Android.App.Application.Context.GetDir(folderName, global::Android.Content.FileCreationMode.Private);
            return new StorageFolderAdapter(localFolder);
        }
    }
}
