/*
 * Connects a camera manager and a camera control adapter to bindable state: record button
 * availability, a countdown value, a progress arc angle and an initializing flag. Shutter presses,
 * taps and RecordCommand lead to Record. On WP8, Record either starts a camera that is already on
 * or, after an optional low-memory prompt, initializes and starts it, then navigates to the video
 * preview page. The manager's command queue events then move the record button and storyboards
 * between normal and recording as Start, Initalization and Stop commands begin and finish. Most
 * methods call ControlInstance() without a null check, so they expect an adapter to be registered
 * with the injector first.
 */
namespace VELLATIA.VM
{
    #region

    using System;
    using System.ComponentModel;
    using System.Threading.Tasks;
    using BL.Static;
    using VELLATIA.Adapters;
    using VELLATIA.Models;
    using VELLATIA.BL.Classes;
    using VELLATIA.BL.Interfaces;
    using static VELLATIA.BL.Static.StaticClasses;
    using GalaSoft.MvvmLight;
    using GalaSoft.MvvmLight.Command;
    using GalaSoft.MvvmLight.Ioc;
    using LocalizedResources.Resources;

    #endregion

    public class CameraViewModel : ViewModelBase
    {
        /// <summary>
        /// Countdown value bound to the view. It is reset to VideoLengthSeconds when a Start
        /// command succeeds and is then copied from the manager's TimerCounter on each timer update
        /// while saving.
        /// </summary>
        private int _timer;

        #region Internal handlers

        /// <summary>
        /// Raised by Record with true before the camera is started and with false after navigation
        /// to the video preview page.
        /// </summary>
        public EventHandler<bool> AlterCameraInitalizingVisibility;

        public EventHandler ShowCameraPivotPage;

        #endregion

        #region Private fields

        private ICameraManager _cameraManager;

        private ICameraService _cameraService;

        private IDeviceDataProvider _deviceDataProvider;

        private IControlInjector _controlInjector;

        private bool _isLarge;

        private bool _recordButtonEnabled;

        private bool _savingMessageVisibility;

        private IDispatcherAdapter _dispatcher;

        /// <summary>
        /// Starts as true so the view shows the initializing state until InitalizeCamera, Record, a
        /// successful Start or TakeOffMapControlInstance clears it.
        /// </summary>
        private bool _cameraInitalizing = true;

        private int _arcAngle;

        #endregion

        #region Initalization

        /// <summary>
        /// Subscribes to the command queue's start and finish events, the manager's timer updates
        /// and the service's shutter press, so state changes come from the manager rather than from
        /// this class polling.
        /// </summary>
        public CameraViewModel(IControlInjector controlInjector, IDispatcherAdapter dispatcher,
            IDeviceDataProvider deviceDataProvider, ICameraManager cameraManager, ICameraService cameraService)
        {
            this._dispatcher = dispatcher;
            this._controlInjector = controlInjector;
            this._deviceDataProvider = deviceDataProvider;
            this._cameraManager = cameraManager;
            this._cameraService = cameraService;

            this._cameraManager.CommandQueueInstance.CommandStarted += CommandQueueInstance_CommandStarted;
            this._cameraManager.CommandQueueInstance.CommandFinished += CommandQueueInstance_CommandFinished;
            this._cameraManager.TimerUpdate += _camera_TimerUpdate;

            cameraService.ShutterPressed += cameraService_ShutterPressed;
        }

        public int Width { get; private set; }

        public int Height { get; private set; }

        #endregion

        #region Properties

        public bool IsLarge
        {
            get { return this._isLarge; }

            set
            {
                this._isLarge = value;
                RaisePropertyChanged(() => IsLarge);
            }
        }

        public bool SavingMessageVisibility
        {
            get { return this._savingMessageVisibility; }

            set
            {
                this._savingMessageVisibility = value;
                RaisePropertyChanged(() => SavingMessageVisibility);
            }
        }

        public int Timer
        {
            get { return this._timer; }

            set
            {
                this._timer = value;

                RaisePropertyChanged(() => Timer);
            }
        }

        public int ArcAngle
        {
            get { return this._arcAngle; }

            set
            {
                this._arcAngle = value;
                RaisePropertyChanged(() => ArcAngle);
            }
        }

        public bool RecordButtonEnabled
        {
            get { return this._recordButtonEnabled; }

            set
            {   
                this._recordButtonEnabled = value;
                // Copies the value into the MainViewModel resolved from the default SimpleIoc
                // container, so both view models show the same record button state.
                SimpleIoc.Default.GetInstance<MainViewModel>().RecordButtonEnabled = value;
                RaisePropertyChanged(() => RecordButtonEnabled);
            }
        }

        public bool CameraInitalizing
        {
            get { return this._cameraInitalizing; }

            set
            {
                this._cameraInitalizing = value;
                RaisePropertyChanged(() => CameraInitalizing);
            }
        }

        #endregion

        #region Triggers 
        /// <summary>
        /// Because it is async void, the caller cannot await camera initialization or observe its
        /// exceptions.
        /// </summary>
        private async void OnLoaded()
        {
            await InitalizeCamera();
        }

        /// <summary>
        /// Ignores the shutter unless recording is allowed and camera mode is on. It then records
        /// only when the current page name contains "main", compared in lower case.
        /// </summary>
        private void cameraService_ShutterPressed(object sender, EventArgs e)
        {
            if (!RecordButtonEnabled || !_cameraManager.CameraModeOn)
            {
                return;
            }
            //This checks to see whether we are located at the correct page
            if (Navigation.GetCurrentPage().ToLower().Contains("main"))
            {
                Record();
            }
        }

        /// <summary>
        /// With camera mode off, it only enables the record button and returns, leaving
        /// CameraInitalizing unchanged. With the mode on and the manager not yet initialized, it
        /// awaits Initalization and then Start. A Start that succeeds raises CommandFinished, which
        /// disables the button, but the SavingState check below then sets the final value.
        /// </summary>
        public async Task InitalizeCamera()
        {
            bool initalized = false;

            if (this._cameraManager.CameraModeOn)
            {
                if (!this._cameraManager.IsInitalized)
                {
                    await this._cameraManager.PerformAction(CameraManagerAction.Initalization);

                    await this._cameraManager.PerformAction(CameraManagerAction.Start);

                    initalized = true;
                }
            }
            else
            {
                this.RecordButtonEnabled = true;
                return;
            }

            // The record button is enabled only when nothing is being saved.
            if (this._cameraManager.CurrentState.SavingState == CameraManagerSavingState.None)
            {
                this.RecordButtonEnabled = true;
            }
            else
            {
                this.RecordButtonEnabled = false;
            }

            // Refreshes the brush only when this call did the initialization itself; an already
            // initialized camera keeps its current brush.
            if (initalized)
            {
                ControlInstance().UpdateBrush();
            }

            // Restores the recording storyboard when a save was already in progress when the view
            // loaded.
            if (this._cameraManager.CurrentState.SavingState != CameraManagerSavingState.None)
            {
                this.ControlInstance().PlayCameraStoryboard(CameraStoryboardAction.Recording);
            }

            this.CameraInitalizing = false;
        }

        public async void ResetCamera()
        {
        }

        /// <summary>
        /// Each read creates a new RelayCommand that wraps Record.
        /// </summary>
        public RelayCommand RecordCommand
        {
            get { return new RelayCommand(() => Record()); }
        }

        /// <summary>
        /// Every platform other than WP8 only shows a not-available message. On WP8 the view
        /// shrinks to the small screen and the pivot page is shown before any camera work starts.
        /// </summary>
        public async void Record()
        {
            if (GlobalVariables.CurrentPlatform == MobilePlatform.WP8)
            {
                ControlInstance().PlayCameraStoryboard(CameraStoryboardAction.TransferToSmallScreen);

                _dispatcher.Invoke(ShowPivotPage);

                // The camera is already on for this session, so only a Start is queued.
                if (this._cameraManager.CameraModeOn)
                {
                    this.AlterCameraInitalizingVisibility.Invoke(this, true);

                    CameraInitalizing = true;

                    await _cameraManager.PerformAction(CameraManagerAction.Start);
                }
                else
                {
                    // Warns only when the device's total memory is below the configured
                    // recommendation.
                    if (this._deviceDataProvider.DeviceTotalMemory < Resources.Configuration.CameraRecommendedMemory)
                    {
                        Logger.Append("[CameraManager:PerformInitalization] low memory device, displaying warning");

                        var result =
                            await
                                MessageBox.Show(AppResources.LowMemoryDeviceMessageBoxTitle,
                                    AppResources.LowMemoryDeviceMessageBoxContent,
                                    AppResources.Yes, AppResources.No);
                        // A result button of 2 declines: the camera is marked off for this
                        // session, the initializing flag is cleared, and the method returns
                        // without navigating.
                        if (result.Button == 2)
                        {
                            CameraManager.TurnedOnForThisSession = false;
                            CameraInitalizing = false;
                            return;
                        }
                    }

                    this.AlterCameraInitalizingVisibility.Invoke(this, true);

                    CameraManager.TurnedOnForThisSession = true;

                    if (this.ShowCameraPivotPage != null)
                    {
                        this.ShowCameraPivotPage.Invoke(this, EventArgs.Empty);
                    }

                    // The brush is refreshed between Initalization and Start so the control has a
                    // source before recording begins.
                    await _cameraManager.PerformAction(CameraManagerAction.Initalization);

                    ControlInstance().UpdateBrush();

                    await _cameraManager.PerformAction(CameraManagerAction.Start);
                }

                GlobalVariables.CustomFieldToUpdate = -1;
                // Both camera paths reach this point, so navigation follows the awaited Start.
                Navigation.Navigate(Resources.PageNames.VideoPreviewPage);

                this.AlterCameraInitalizingVisibility.Invoke(this, false);

                this.CameraInitalizing = false;
            }
                
            else
            {
                await
                                MessageBox.Show(AppResources.FunctionalityNotAvaliable);
            }
            
        }

        #endregion

        #region Timer

        /// <summary>
        /// Only changes values while a save is in progress. The arc is 360 minus the elapsed share
        /// of a full turn, and the cast truncates. For example, with a 30-second length, a Timer of
        /// 15 gives 15/30*360 = 180, so the arc is 180. A Timer of 30 gives an arc of 0, and a
        /// Timer of 0 gives 360.
        /// </summary>
        private void _camera_TimerUpdate(object sender, PropertyChangedEventArgs e)
        {
            if (this._cameraManager.CurrentState.SavingState != CameraManagerSavingState.None)
            {
                this.Timer = this._cameraManager.TimerCounter;

                this.ArcAngle = 360 -
                                (int)
                                    (((double) this.Timer/Resources.Configuration.VideoLengthSeconds)*
                                     360.0);
            }
        }

        #endregion

        /// <summary>
        /// When a Stop command begins, the arc is cleared and the UpdateTimer storyboard plays
        /// before the stop finishes.
        /// </summary>
        private void CommandQueueInstance_CommandStarted(object sender, CameraManagerAction command, bool success)
        {
            if (command == CameraManagerAction.Stop)
            {
                this.ArcAngle = 0;

                this.ControlInstance().PlayCameraStoryboard(CameraStoryboardAction.UpdateTimer);
            }
        }

        /// <summary>
        /// A failed Start changes nothing here. A successful Start disables recording, plays the
        /// recording storyboard and resets Timer to the full length with an arc of 0, which matches
        /// the timer formula at full time. Initalization enables the button whether or not it
        /// succeeded. A finished Stop returns to the normal storyboard and re-enables the button.
        /// </summary>
        private void CommandQueueInstance_CommandFinished(object sender, CameraManagerAction command, bool success)
        {
            if (command == CameraManagerAction.Start)
            {
                if (success)
                {
                    this.RecordButtonEnabled = false;
                    this.ControlInstance().PlayCameraStoryboard(CameraStoryboardAction.Recording);
                    this.Timer = Resources.Configuration.VideoLengthSeconds;
                    this.ArcAngle = 0;
                    this.CameraInitalizing = false;
                }
            }

            if (command == CameraManagerAction.Initalization)
            {
                this.RecordButtonEnabled = true;
            }

            if (command == CameraManagerAction.Stop)
            {
                this.ControlInstance().PlayCameraStoryboard(CameraStoryboardAction.Normal);
                this.RecordButtonEnabled = true;
            }
        }

        /// <summary>
        /// A tap on the small preview opens the video preview page; taps on the large view are
        /// ignored.
        /// </summary>
        public void CameraScreenTapped()
        {
            if (!this.IsLarge)
            {

                Navigation.Navigate(Resources.PageNames.VideoPreviewPage);
            }
        }

        /// <summary>
        /// A double tap starts recording only in the large view.
        /// </summary>
        public void CameraGridDoubleTapped()
        {
            if (this.IsLarge)
            {
                this.Record();
            }
        }

        /// <summary>
        /// Skips the refresh until the manager reports that it is initialized.
        /// </summary>
        public void NotifyBrushRefreshNeeded()
        {
            if (this._cameraManager.IsInitalized == true)
            {
                this.ControlInstance().UpdateBrush();
            }
        }

        public void NotifyOritentationUpdated()
        {
            this.ControlInstance().UpdateOrientation();
        }

        public void RegisterCameraControlInstance(ICameraControlAdapter instance)
        {
            this._controlInjector.Register(instance);
        }

        /// <summary>
        /// The brush on the current instance is cleared before the adapter is taken off the
        /// injector. The adapter and this view model then share IsLarge = fromCameraPage, which
        /// picks the full-screen or small-screen transition and, through UpdateSize, the
        /// dimensions. While saving, Recording and then TransferToSmallScreen are played in that
        /// order on ControlInstance(). The adapter that was taken off is returned to the caller.
        /// </summary>
        public ICameraControlAdapter TakeOffMapControlInstance(bool fromCameraPage)
        {
            this.ControlInstance().ClearBrush();

            ICameraControlAdapter instance = (ICameraControlAdapter)this._controlInjector.TakeOffInstance<ICameraControlAdapter>();

            instance.IsLarge = this.IsLarge = fromCameraPage;

            if (instance.IsLarge)
            {
                instance.PlayCameraStoryboard(CameraStoryboardAction.TransferToFullScreen);
            }
            else
            {
                instance.PlayCameraStoryboard(CameraStoryboardAction.TransferToSmallScreen);
            }

            UpdateSize();

            if (this._cameraManager.CurrentState.SavingState != CameraManagerSavingState.None)
            {
                ControlInstance().PlayCameraStoryboard(CameraStoryboardAction.Recording);
            }

            this.CameraInitalizing = false;

            if (this._cameraManager.CurrentState.SavingState != CameraManagerSavingState.None)
            {
                ControlInstance().PlayCameraStoryboard(CameraStoryboardAction.TransferToSmallScreen);
            }

            return instance;
        }

        private ICameraControlAdapter ControlInstance()
        {
            return (ICameraControlAdapter)_controlInjector.GetInstance<ICameraControlAdapter>();
        }

        /// <summary>
        /// The large view is 800x480 and the small view is 220x456; both platform branches give the
        /// same values. The chosen size is stored in Width and Height and then pushed to the
        /// control.
        /// </summary>
        private void UpdateSize()
        {
            int width = 0;
            int height = 0;

            if (this.ControlInstance().IsLarge == true)
            {
                if (GlobalVariables.CurrentPlatform == MobilePlatform.WP8)
                {
                    width = 800;
                    height = 480;
                }
                else
                {
                    width = 800;
                    height = 480;
                }
            }
            else
            {
                if (GlobalVariables.CurrentPlatform == MobilePlatform.WP8)
                {
                    width = 220;
                    height = 456;
                }
                else
                {
                    width = 220;
                    height = 456;
                }
            }

            this.Width = width;
            this.Height = height;

            this.ControlInstance().SetSize(width, height);
        }

        /// <summary>
        /// Record calls this through the dispatcher adapter, so the event is raised via the
        /// dispatcher.
        /// </summary>
        private void ShowPivotPage()
        {
            this.ShowCameraPivotPage.Invoke(this, EventArgs.Empty);
        }
    }
}
