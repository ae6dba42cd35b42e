/*
 * Declares saved-video handling: an observable SavedVideoModel collection, async initialization,
 * on-demand saving that returns an IStorageFileAdapter, and play, send and delete for a model.
 * Send and delete return bool; GenerateSaveCurrentGuid hands out Guids.
 */
using VELLATIA.Adapters;
using VELLATIA.Models;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace VELLATIA.BL.Interfaces
{
    public interface IVideoBrowser
    {
        ObservableCollection<SavedVideoModel> SavedVideos { get; }

        Task<IStorageFileAdapter> SaveDemand();

        void EndSavingDemand();

        Task Initalize();

        Task SaveCurrent(bool swap1current);

        void PlayVideo(SavedVideoModel model);

        Task<bool> SendVideo(SavedVideoModel model);

        Task<bool> DeleteVideo(SavedVideoModel model);

        SavedVideoModel GetCurrentSaveDemandModel();

        Guid GenerateSaveCurrentGuid();
    }
}
