/*
 * Backs the saved-recordings page. NavigatedTo loads the saved video list from settings, and
 * PlayVideo, SendVideos and DeleteVideos pass videos to the video browser one at a time. Sending
 * and deleting show progress in SendingVideosText as "n/total" and raise a busy flag for the
 * duration. A failure on one video is logged and the loop carries on with the rest. Uploading is
 * limited to logged-in users outside incognito mode.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using VELLATIA.BL.Interfaces;
using VELLATIA.BL.Static;
using static VELLATIA.BL.Static.Resources;
using VELLATIA.Models;
using VELLATIA.Models.ApiModels;
using VELLATIA.LocalizedResources.Resources;
using GalaSoft.MvvmLight;

namespace VELLATIA.VM
{
    public class RecordingManagerViewModel : ViewModelBase
    {
        private IVideoBrowser _videoBrowser;
        private IUserAuthorizationProvider _userAuthorization;

        private bool _sendingVideoVisibility;
        private bool _deletingVideoVisibility;
        private string _sendingVideosText;
        private ObservableCollection<SavedVideoModel> _videoList;

        public RecordingManagerViewModel(IVideoBrowser videoBrowser, IUserAuthorizationProvider userAuthorization)
        {
            _userAuthorization = userAuthorization;
            _videoBrowser = videoBrowser;
        }

        public void PlayVideo(SavedVideoModel obj)
        {
            _videoBrowser.PlayVideo(obj);
        }

        public async void SendVideos(List<SavedVideoModel> obj)
        {
            // Either condition blocks the whole batch: the user is told sending is for registered
            // users and nothing is uploaded.
            if (GlobalVariables.IncognitoMode || !_userAuthorization.LoggedIn)
            {
                await StaticClasses.MessageBox.Show(AppResources.RecordingManagerPageSendingForRegisteredUsers);
                return;
            }
            // This removes already-uploaded entries from the caller's own list, so obj.Count
            // afterwards is the number left to send and the caller sees the shorter list.
            obj.RemoveAll(p => p.Uploaded);
            int i = 0;
            int exceptions = 0;
            SendingVideoVisibility = true;
            foreach (SavedVideoModel video in obj)
            {
                try
                {
                    // The counter advances before the incognito check, so skipped videos still
                    // count toward progress; with three videos the text runs 1/3, 2/3, 3/3.
                    SendingVideosText = (++i) + "/" + obj.Count;

                    // Incognito recordings are never uploaded; the user is told which one was
                    // skipped, and it is not counted as a failure.
                    if (video.Incognito)
                    {
                        await StaticClasses.MessageBox.Show(AppResources.RecordingManagerIncognitoVideoPart1 + " " + video.Name + " " + AppResources.RecordingManagerIncognitoVideoPart2);
                        continue;
                    }

                    await _videoBrowser.SendVideo(video);
                }
                catch (Exception ex)
                {
                    // A failure from SendVideo or from the message box is logged and counted, and
                    // the loop moves on to the next video.
                    StaticClasses.Logger.Append("[RecordingManagerViewModel:SendVideos] failed", ex);
                    exceptions++;
                }
            }
            // The summary gives the failures out of the remaining count: one failure among four
            // videos puts 1 and 4 between the localized parts.
            if (exceptions > 0)
            {
                await StaticClasses.MessageBox.Show(AppResources.RecordingManagerVideoSendingFailedPart1 + " " + exceptions + " " + AppResources.RecordingManagerVideoSendingFailedPart2 + " " + obj.Count + " " + AppResources.RecordingManagerVideoSendingFailedPart3);
            }

            // The busy flag is cleared only after the summary message has been awaited.
            SendingVideoVisibility = false;
        }

        /// <summary>
        /// Unlike SendVideos, this has no login or incognito check and no failure summary; errors
        /// are only logged.
        /// </summary>
        public async void DeleteVideos(List<SavedVideoModel> obj)
        {
            int i = 0;
            DeletingVideoVisibility = true;
            foreach (SavedVideoModel video in obj)
            {
                try
                {
                    // Deletion progress reuses SendingVideosText, so one text property shows
                    // progress for both operations.
                    SendingVideosText = (++i) + "/" + obj.Count;
                    await _videoBrowser.DeleteVideo(video);
                }
                catch (Exception ex)
                {
                    StaticClasses.Logger.Append("[RecordingManagerViewModel:DeleteVideos] caught, ", ex);
                }
            }
            DeletingVideoVisibility = false;
        }

        public async void NavigatedTo()
        {
            // VideoList is replaced on every navigation with whatever settings hold under the
            // saved-videos key.
            VideoList = StaticClasses.Settings.Read<ObservableCollection<SavedVideoModel>>(SettingsKeys.SavedVideos);
        }

        void NavigatedFrom(bool isBackNavigation)
        {

        }

        public bool SendingVideoVisibility
        {
            get
            {
                return _sendingVideoVisibility;
            }
            set
            {
                // The notification is raised on every assignment, including repeated true or false
                // values.
                _sendingVideoVisibility = value;
                RaisePropertyChanged(() => SendingVideoVisibility);
            }
        }

        public bool DeletingVideoVisibility
        {
            get
            {
                return _deletingVideoVisibility;
            }
            set
            {
                _deletingVideoVisibility = value;
                RaisePropertyChanged(() => DeletingVideoVisibility);
            }
        }

        public string SendingVideosText
        {
            get
            {
                return _sendingVideosText;
            }
            set
            {
                // The text is set once per video inside the send and delete loops, so each step
                // notifies the view.
                _sendingVideosText = value;
                RaisePropertyChanged(() => SendingVideosText);
            }
        }

        public ObservableCollection<SavedVideoModel> VideoList
        {
            get
            {
                return _videoList;
            }
            set
            {
                _videoList = value;
                RaisePropertyChanged(() => VideoList);
            }
        }

        /// <summary>
        /// Each read builds a new dictionary of three fixed vehicles, and only the Opel entry holds
        /// videos, two not-uploaded samples; nothing is read from settings or the video browser.
        /// </summary>
        public Dictionary<VehicleModel, List<SavedVideoModel>> VideoList2
        {
            get
            {
                Dictionary<VehicleModel, List<SavedVideoModel>> videos = new Dictionary<VehicleModel, List<SavedVideoModel>>();
                videos.Add(new VehicleModel { Manufacturer = "Ford", Model = "K" }, new List<SavedVideoModel>());
                videos.Add(new VehicleModel { Manufacturer = "Opel", Model = "Corsa" }, new List<SavedVideoModel>
                {
                    new SavedVideoModel{Date = new DateTime(2015,3,11,11,23,11), Uploaded = false},
                    new SavedVideoModel{Date = new DateTime(2015,4,21,21,23,8), Uploaded = false}
                });
                videos.Add(new VehicleModel { Manufacturer = "Mercedes", Model = "CLK" }, new List<SavedVideoModel>());
                return videos;
            }
            set
            {
                // The assigned value is discarded; the setter only raises a change notification
                // for VideoList.
                RaisePropertyChanged(() => VideoList);
            }
        }
    }
}
