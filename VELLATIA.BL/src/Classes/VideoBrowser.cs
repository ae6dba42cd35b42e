/*
 * Copies finished dashcam clips from a working folder into a saved-videos folder, and keeps a list
 * of their models in app settings that is read, changed and written back on each save, upload or
 * delete. Initalize must finish first, because every file operation goes through the two folder
 * fields it fills. Automatic saves share one id from GenerateSaveCurrentGuid. An on-demand save
 * gets its own id and is recorded in two steps: SaveDemand creates the file, then EndSavingDemand
 * adds the model. Uploads go through the API connector and playback through the media player
 * adapter.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Threading.Tasks;
using VELLATIA.Adapters;
using VELLATIA.BL.Interfaces;
using VELLATIA.BL.Static;
using static VELLATIA.BL.Static.Resources;
using VELLATIA.LocalizedResources.Resources;
using VELLATIA.Models;

namespace VELLATIA.BL.Classes
{
    public class VideoBrowser : IVideoBrowser
    {
        private IApplicationDataAdapter _applicationData;
        private IMediaPlayerLauncherAdapter _mediaPlayer;
        private ICommonApiConnector _apiConnector;
        private IGpsInterpreter _gpsInterpreter;
        private IStorageFolderAdapter _currentVideosFolder;
        private IStorageFolderAdapter _savedVideosFolder;
        private IRouteManager _routeManager;

        /// <summary>
        /// Both clips from one SaveCurrent call carry this id, so GenerateSaveCurrentGuid must run
        /// before it, or they reuse whatever id was set last.
        /// </summary>
        private Guid _saveCurrentId;
        /// <summary>
        /// Holds the model from the latest SaveDemand until EndSavingDemand records it; a second
        /// SaveDemand before that replaces it.
        /// </summary>
        private SavedVideoModel _saveDemandModel;

        public ObservableCollection<SavedVideoModel> SavedVideos => StaticClasses.Settings.Read<ObservableCollection<SavedVideoModel>>(SettingsKeys.SavedVideos);

        public VideoBrowser(IApplicationDataAdapter applicationData, IMediaPlayerLauncherAdapter mediaPlayer, ICommonApiConnector apiConnector, IGpsInterpreter gpsInterpreter, IRouteManager routeManager)
        {
            _routeManager = routeManager;
            _apiConnector = apiConnector;
            _mediaPlayer = mediaPlayer;
            _applicationData = applicationData;
            _gpsInterpreter = gpsInterpreter;
        }

        public async Task Initalize()
        {
            _currentVideosFolder = await _applicationData.CurrentLocalFolderGetFolderAsync("CurrentVideos");

            _savedVideosFolder = await _applicationData.CurrentLocalFolderGetFolderAsync("SavedVideos");
        }

        public Guid GenerateSaveCurrentGuid()
        {
            _saveCurrentId = Guid.NewGuid();
            return _saveCurrentId;
        }

        public async Task SaveCurrent(bool swap1current)
        {
            // When swap1current is true, buffer 1 is still being written, so buffer 2 holds the
            // finished older clip.
            string olderFile = swap1current ? CameraManager.Swap2FileName : CameraManager.Swap1FileName;
            string newerFile = swap1current ? CameraManager.Swap1FileName : CameraManager.Swap2FileName;

            // If the older clip is saved it gets index 1 and the newer gets 2. If the older clip
            // is empty and skipped, the newer one is stored alone with index -1, the same index
            // on-demand saves use.
            var saved = await SaveVideo(olderFile, 1);
            int index = saved ? 2 : -1;
            await SaveVideo(newerFile, index);
        }

        public SavedVideoModel GetCurrentSaveDemandModel()
        {
            return _saveDemandModel;
        }

        public async Task<IStorageFileAdapter> SaveDemand()
        {
            _saveDemandModel = new SavedVideoModel
            {
                Id = Guid.NewGuid(),
                Date = DateTime.Now,
                Index = -1,
                RouteId = _routeManager.CurrentRouteData.RouteId,
                Latitude = _gpsInterpreter.LastAccurateData.Latitude,
                Longitude = _gpsInterpreter.LastAccurateData.Longitude
            };
            // The file name comes from the model's ToString, which SendVideo and DeleteVideo use
            // again to find the file. The file is returned empty for the caller to write into.
            return await _savedVideosFolder.CreateFileAsync(_saveDemandModel.ToString());
        }

        public void PlayVideo(SavedVideoModel model)
        {
            try
            {
                _mediaPlayer.Launch(model);
            }
            catch (FileNotFoundException)
            {
                StaticClasses.MessageBox.Show(AppResources.MessageBoxVideoNotFound, AppResources.MessageBoxVideoNotFoundCaption);
            }
        }

        public void EndSavingDemand()
        {
            var models = StaticClasses.Settings.Read<ObservableCollection<SavedVideoModel>>(SettingsKeys.SavedVideos);
            // No duplicate check is made, so calling this twice after one SaveDemand adds the same
            // model twice.
            models.Add(_saveDemandModel);
            StaticClasses.Settings.Write(SettingsKeys.SavedVideos, models);
        }

        public async Task<bool> SendVideo(SavedVideoModel model)
        {
            try
            {
                var apiVideoModel = model.GetRouteVideoModel();
                var fileAdapt = await _savedVideosFolder.GetFileAsync(model.ToString());
                // Only FileNotFoundException is caught below; any failure from the connector
                // reaches the caller, and the settings list is then left unchanged.
                await _apiConnector.SendVideo(apiVideoModel, await fileAdapt.OpenStreamForReadAsync());

                var models = StaticClasses.Settings.Read<ObservableCollection<SavedVideoModel>>(SettingsKeys.SavedVideos);
                // The entry is removed, flagged and added again so that the written list holds the
                // uploaded flag; it moves to the end of the list.
                models.Remove(model);
                model.Uploaded = true;
                models.Add(model);
                StaticClasses.Settings.Write(SettingsKeys.SavedVideos, models);
                return true;
            }
            catch (FileNotFoundException)
            {
                StaticClasses.MessageBox.Show(AppResources.MessageBoxVideoNotFound, AppResources.MessageBoxVideoNotFoundCaption);
                StaticClasses.Logger.Append("failed sending video - video not found", LogLevel.Any);
                return false;
            }
        }

        public async Task<bool> DeleteVideo(SavedVideoModel model)
        {
            try
            {
                // If the video file is missing, the exception skips the thumbnail deletion as
                // well. The finally block still drops the model from the list, so the method
                // returns true in every case.
                await (await _savedVideosFolder.GetFileAsync(model.ToString())).DeleteAsync();
                await (await _savedVideosFolder.GetFileAsync(model.Id + ".jpg")).DeleteAsync();
            }
            catch (FileNotFoundException) { }
            finally
            {
                var models = StaticClasses.Settings.Read<ObservableCollection<SavedVideoModel>>(SettingsKeys.SavedVideos);
                models.Remove(model);
                StaticClasses.Settings.Write(SettingsKeys.SavedVideos, models);
            }
            return true;
        }

        private async Task<bool> SaveVideo(string filename, int index)
        {
            var videoFile = await _currentVideosFolder.GetFileAsync(filename);
            // A zero-length buffer holds no recording, and false tells SaveCurrent to change the
            // index of the next clip.
            if (await videoFile.GetSize() == 0)
                return false;

            var model = new SavedVideoModel
            {
                Id = _saveCurrentId,
                Date = DateTime.Now,
                Index = index,
                RouteId = _routeManager.CurrentRouteData.RouteId,
                Latitude = _gpsInterpreter.LastAccurateData.Latitude,
                Longitude = _gpsInterpreter.LastAccurateData.Longitude
            };
            model.Incognito = GlobalVariables.IncognitoMode;
            
            // Copying rather than moving leaves the working buffer in place.
            await videoFile.CopyAsync(_savedVideosFolder, model.ToString());

            var savedVideos = StaticClasses.Settings.Read<ObservableCollection<SavedVideoModel>>(SettingsKeys.SavedVideos);
            savedVideos.Add(model);
            StaticClasses.Settings.Write(SettingsKeys.SavedVideos, savedVideos);
            return true;
        }
    }
}
