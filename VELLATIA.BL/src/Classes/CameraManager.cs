/*
 * Keeps a camera recording in a loop, alternating between two swap files, and turns a "save"
 * request into a kept video. Every action is registered with a command queue, and PerformAction
 * routes each request through that queue. A dispatcher timer ticks once a second and counts
 * TimerCounter down from the video length. At zero it finishes any pending save and then swaps
 * files, so each swap file holds at most one period of footage. Application state events stop and
 * dispose the camera when the app leaves the foreground, and initialise and start it again on
 * return if it had been recording.
 */
using System;
using VELLATIA.Models;
using VELLATIA.Adapters;
using VELLATIA.BL.Static;
using System.Linq;
using System.Threading.Tasks;
using VELLATIA.BL.Interfaces;
using VELLATIA.Models.CustomExceptions;
using static VELLATIA.BL.Static.Resources;
using static VELLATIA.BL.Static.StaticClasses;
using System.ComponentModel;

namespace VELLATIA.BL.Classes
{
    /// <summary>
    /// Represents a class used to manage camera function: start, stop, save and another functions, especially the saving feature which are necessary in applications.
    /// Recording is swapped between two files; in case of "Save" action the current recording is kept.
    /// </summary>
    public class CameraManager : ICameraManager
    {
        /// <summary>
        /// Shared recording and saving state; its Recording and SavingState members are changed in
        /// place by the Perform methods rather than by replacing the instance.
        /// </summary>
        private volatile CameraManagerState _currentState = new CameraManagerState(CameraManagerSavingState.None, false, 0);
        /// <summary>
        /// Set when recording was interrupted by backgrounding or a failed swap, so the next
        /// BackToActive event re-initialises and restarts the camera.
        /// </summary>
        private bool _needToRunAfterBackground;

        private IDispacherTimerAdapter _timer;
        private IInstanceFactory _timerFactory;
        private ICameraService _camera;
        private IVideoBrowser _videoBrowser;
        private IApplicationDataAdapter _applicationData;
        private ICommandQueue<CameraManagerAction> _commandQueue;
        private IStorageFileAdapter _swap1file;
        private IStorageFileAdapter _swap2file;
        private IAppFlowProvider _appFlowProvider;
        /// <summary>
        /// Static, so each constructed instance overwrites the adapter used by every instance's
        /// CameraModeOn.
        /// </summary>
        private static IBatteryAdapter _batteryAdapter;

        private IRandomAccessStreamWrapper _swap1stream;
        private IRandomAccessStreamWrapper _swap2stream;

        //saving related props
        private IStorageFolderAdapter _currentVideosFolder;
        private IStorageFolderAdapter _savedVideosFolder;
        /// <summary>
        /// Number of one-second timer ticks between swaps, and the length of a save.
        /// </summary>
        private int _videoLength = Configuration.VideoLengthSeconds;
        //false means that next swap action will swap to swap2 stream
        private bool _isSwap1 = true;
        /// <summary>
        /// Incremented by every PerformSave; TimerAction compares it before and after its awaits to
        /// tell whether a new save began meanwhile.
        /// </summary>
        private int _saveGeneration;

        //timer related props
        public int TimerCounter { get; private set; }
        /// <summary>
        /// When set, forces camera mode on for the rest of the process, overriding the user setting
        /// and the battery check, though not the functionality switch.
        /// </summary>
        public static bool TurnedOnForThisSession;
        public event PropertyChangedEventHandler TimerUpdate;

        //this is set to true once PerformInitalization succeeded
        private volatile bool _isInitalized;
        /// <summary>
        /// Checks are ordered by priority: iPhone is always on, then the functionality switch, then
        /// the session override, then the user setting, and finally, for any other recording mode,
        /// recording only while not on battery.
        /// </summary>
        public bool CameraModeOn
        {
            get
            {
                if (GlobalVariables.CurrentPlatform == MobilePlatform.IPhone)
                    return true;
                if (ApplicationConfiguration.CameraFunctionality == FunctionalityState.Off)
                    return false;
                if (TurnedOnForThisSession)
                    return true;
                var recordingMode = Settings.Read<CameraRecordingMode>(SettingsKeys.CameraRecordingMode);
                if (recordingMode == CameraRecordingMode.Disabled)
                    return false;
                if (recordingMode == CameraRecordingMode.Enabled)
                    return true;
                return !_batteryAdapter.IsOnBattery;
            }
        }
        //our way of reading volatile CurrentState, to prevent modifications while we read it
        public CameraManagerState CurrentState
        {
            // Returns the shared instance itself, so callers see later in-place changes to it.
            get
            {
                lock (_currentState)
                {
                    return _currentState;
                }
            }
        }
        public ICommandQueue<CameraManagerAction> CommandQueueInstance => _commandQueue;
        public bool IsInitalized
        {
            get { return _isInitalized; }
            private set { _isInitalized = value; }
        }

        /// <summary>
        /// This starts related events and is recommended to use only after VideoBrowser is initalized
        /// </summary>
        /// <param name="camera"></param>
        /// <param name="applicationData"></param>
        /// <param name="videoBrowser"></param>
        public CameraManager(IAppFlowProvider appFlowProvider, IInstanceFactory timerFactory, ICameraService camera, IApplicationDataAdapter applicationData, IVideoBrowser videoBrowser, ICommandQueue<CameraManagerAction> commandQueue, IBatteryAdapter batteryAdapter)
        {
            _appFlowProvider = appFlowProvider;
            _batteryAdapter = batteryAdapter;
            _commandQueue = commandQueue;
            _camera = camera;
            _applicationData = applicationData;
            _videoBrowser = videoBrowser;
            _timerFactory = timerFactory;

            // Maps each action to its method, so PerformAction(action) runs the matching method
            // through the queue.
            _commandQueue.DefineCommand(CameraManagerAction.Initalization, () => PerformInitalization());
            _commandQueue.DefineCommand(CameraManagerAction.Start, () => PerformStart());
            _commandQueue.DefineCommand(CameraManagerAction.Stop, () => PerformStop());
            _commandQueue.DefineCommand(CameraManagerAction.Disposal, () => PerformDisposal());
            _commandQueue.DefineCommand(CameraManagerAction.Swap, () => PerformSwap());
            _commandQueue.DefineCommand(CameraManagerAction.Save, () => PerformSave());
            _commandQueue.DefineCommand(CameraManagerAction.FinishSaving, () => FinishSaving());
            _commandQueue.DefineCommand(CameraManagerAction.CameraReload, () => PerformCameraReload());

            _appFlowProvider.ApplicationStateChanged += _appFlowProvider_ApplicationStateChanged;
        }

        public async Task PerformAction(CameraManagerAction action)
        {
            await _commandQueue.Call(action);
        }

        private async void _appFlowProvider_ApplicationStateChanged(object sender, ApplicationState applicationState)
        {
            // Reads the provider's current state rather than the event argument. Stop and Disposal
            // are awaited in order, and the flag stays set until both finish.
            if (_appFlowProvider.ApplicationState == ApplicationState.Background || _appFlowProvider.ApplicationState == ApplicationState.Deactivated || _appFlowProvider.ApplicationState == ApplicationState.Closing)
            {
                _applicationStateUpdateInProgress = true;
                if (_currentState.Recording)
                    _needToRunAfterBackground = true;
                await PerformAction(CameraManagerAction.Stop);
                await PerformAction(CameraManagerAction.Disposal);
                _applicationStateUpdateInProgress = false;
            }
            else if (_appFlowProvider.ApplicationState == ApplicationState.BackToActive && _needToRunAfterBackground)
            {
                // A BackToActive event that arrives while the background stop/dispose is still
                // running polls every 20 ms, so the restart does not overlap the teardown.
                while (_applicationStateUpdateInProgress)
                {
                    await Task.Delay(20);
                }

                //doing nothing if initalization already in queue
                if (!_commandQueue.IsInQueue(CameraManagerAction.Initalization))
                    await PerformAction(CameraManagerAction.Initalization);
                //doing nothing if start already in queue
                if (!_commandQueue.IsInQueue(CameraManagerAction.Start))
                    await PerformAction(CameraManagerAction.Start);
                // Cleared only after both commands were queued and awaited.
                _needToRunAfterBackground = false;
            }
        }

        private volatile bool _applicationStateUpdateInProgress;
        /// <summary>
        /// Runs only when camera mode is on and a previous run has not succeeded. IsInitalized is
        /// set last, so if any folder, file, browser or camera step throws, the flag stays false
        /// and the next Initalization retries every step.
        /// </summary>
        private async Task PerformInitalization()
        {
            if (CameraModeOn && !IsInitalized)
            {
                Logger.Append("[CameraManager:PerformInitalization] started");

                _currentVideosFolder = await _applicationData.CurrentLocalFolderCreateFolderAsync("CurrentVideos", true);
                _savedVideosFolder = await _applicationData.CurrentLocalFolderCreateFolderAsync("SavedVideos", true);

                _swap1file = await _currentVideosFolder.CreateFileAsync(Swap1FileName);
                _swap2file = await _currentVideosFolder.CreateFileAsync(Swap2FileName);

                await _videoBrowser.Initalize();
                await _camera.Initalize();
                IsInitalized = true;

                Logger.Append("[CameraManager:PerformInitalization] succeeded");
            }
        }

        /// <summary>
        /// Restarts the camera hardware only when no save is in progress; during a save it does
        /// nothing, yet still logs success. Recording resumes afterwards only if it was active, and
        /// only if no Stop or further reload is waiting in the queue.
        /// </summary>
        private async Task PerformCameraReload()
        {
            if (CameraModeOn)
            {
                Logger.Append("[CameraManager:PerformCameraReload] started");
                var wasRecording = _currentState.Recording;
                if (_currentState.SavingState == CameraManagerSavingState.None)
                {
                    await PerformStop();
                    await _camera.Dispose();
                    await _camera.Initalize();
                    if (wasRecording && !_commandQueue.IsInQueue(CameraManagerAction.Stop) && !_commandQueue.IsInQueue(CameraManagerAction.CameraReload))
                        await PerformStart();
                }
                Logger.Append("[CameraManager:PerformCameraReload] succeeded");
            }
        }

        /// <summary>
        /// Every start records into swap1 and resets _isSwap1, so the swap cycle restarts from the
        /// first file.
        /// </summary>
        public async Task PerformStart()
        {
            if (!CameraModeOn || _currentState.Recording)
                return;

            if (_currentState.SavingState != CameraManagerSavingState.None)
            {
                Logger.Append("Cannot start camcorder while save-demand recording");
                throw new Exception("Cannot start camcorder while save-demand recording");
            }

            try
            {
                Logger.Append("[CameraManager:StartCamcorder] started");
                _isSwap1 = true;
                _swap1stream = await _swap1file.OpenAsync();

                await _camera.StartRecording(_swap1stream);
                InitalizeTimer();
                _currentState.Recording = true;
                Logger.Append("[CameraManager:StartCamcorder] succeeded");
            }
            catch (NullReferenceException)
            {
                Logger.Append("Null reference exception, make sure you initalize camera manager before using it");
                throw new Exception("Null reference exception, make sure you initalize camera manager before using it");
            }
        }
        
        public async Task PerformStop()
        {
            // Returns early only when neither recording nor saving. A pending save is finished
            // first; FinishSaving itself calls PerformStart, and that restarted recording is then
            // stopped below.
            if (!_currentState.Recording && _currentState.SavingState == CameraManagerSavingState.None)
                return;

            if (_currentState.SavingState != CameraManagerSavingState.None)
            {
                await FinishSaving();
            }

            try
            {
                Logger.Append("[CameraManager:StopCamcorder] started");
                // Throws if no timer was ever created; the catch below converts that into the
                // initialisation hint.
                _timer.Stop();
                await _camera.StopRecording();
                await DisposeStreams();

                _currentState.Recording = false;
                Logger.Append("[CameraManager:StopCamcorder] succeeded");
            }
            catch (NullReferenceException)
            {
                Logger.Append("Null reference exception, make sure you initalize camera manager before using it");
                throw new Exception("Null reference exception, make sure you initalize camera manager before using it");
            }
        }

        /// <summary>
        /// Leaves SavingState untouched. The timer is unhooked as well as stopped, so a late tick
        /// cannot call TimerAction on the disposed camera.
        /// </summary>
        public async Task PerformDisposal()
        {
            IsInitalized = false;
            await DisposeStreams();
            await _camera.Dispose();
            //preventing recursive stop
            _currentState.Recording = false;

            if (_timer != null)
            {
                _timer.Tick -= TimerTick;
                _timer.Stop();
            }

            IsInitalized = false;
        }

        /// <summary>
        /// Only one save may run at a time; a second request while SavingState is set throws
        /// CameraAlreadySavingException.
        /// </summary>
        public async Task PerformSave()
        {
            if (CameraModeOn)
            {
                if (_currentState.SavingState != CameraManagerSavingState.None)
                {
                    Logger.Append("Second saving process began while other saving process were performed");
                    throw new CameraAlreadySavingException("Second saving process began while other saving process were performed", null);
                }
                Logger.Append("[CameraManager:PerformSave] started");
                _saveGeneration++;
                // While recording, the current swap recording keeps going and is marked Saving.
                // The timer restarts so the recording runs one more full period before
                // FinishSaving keeps it.
                if (_currentState.Recording)
                {
                    if (_timer != null)
                        _timer.Stop();
                    _currentState.SavingState = CameraManagerSavingState.Saving;
                    await SaveThumbnailNow(_videoBrowser.GenerateSaveCurrentGuid());
                    InitalizeTimer();
                }
                else
                {
                    // When not recording, a dedicated file from the video browser is recorded for
                    // one full period as a demand save.
                    var saveFileAdapter = await _videoBrowser.SaveDemand();

                    var rs = await saveFileAdapter.OpenAsync();
                    _currentState.SavingState = CameraManagerSavingState.DemandSaving;
                    await _camera.StartRecording(rs);

                    await SaveThumbnailNow(_videoBrowser.GetCurrentSaveDemandModel().Id);

                    InitalizeTimer();
                }
                Logger.Append("[CameraManager:PerformSave] succeeded");
            }
        }

        /// <summary>
        /// Writes a 100 by 100 thumbnail named after the video's Guid with a .jpg extension into
        /// SavedVideos; the using block closes the stream once the camera has written it.
        /// </summary>
        private async Task SaveThumbnailNow(Guid videoId)
        {
            var thumbnailFile = await _savedVideosFolder.CreateFileAsync(videoId + ".jpg");
            using (var s = await thumbnailFile.OpenStreamForWriteAsync())
            {
                await _camera.GetThumbnail(100, 100, s);
            }
        }

        /// <summary>
        /// Called from TimerAction or PerformStop. For a running save it stops the camera, hands
        /// the swap that was being recorded to SaveCurrent, and restarts normal recording. For a
        /// demand save it stops the timer and camera, closes the demand entry, and restarts
        /// recording.
        /// </summary>
        private async Task FinishSaving()
        {
            if (_currentState.SavingState == CameraManagerSavingState.Saving)
            {
                Logger.Append("[CameraManager:StopCurrentSaving] started");
                //stopping current cam to finish saving
                await _camera.StopRecording();
                await DisposeStreams();

                await _videoBrowser.SaveCurrent(_isSwap1);
                _currentState.SavingState = CameraManagerSavingState.None;

                await PerformStart();
                Logger.Append("[CameraManager:StopCurrentSaving] succeeded");
            }
            else if (_currentState.SavingState == CameraManagerSavingState.DemandSaving)
            {
                Logger.Append("[CameraManager:StopDemandSaving] started");
                //step 1: stop saving
                _timer.Stop();
                await _camera.StopRecording();

                //step 2a: create video entry
                _videoBrowser.EndSavingDemand();

                //step 2: prepare to start again
                _currentState.SavingState = CameraManagerSavingState.None;

                await PerformStart();
                Logger.Append("[CameraManager:StopDemandSaving] succeeded");
            }
        }

        /// <summary>
        /// Both streams are closed before the next file is opened, so only one swap stream is open
        /// at a time.
        /// </summary>
        private async Task PerformSwap()
        {
            if (CameraModeOn && _currentState.Recording)
            {
                var needRecordInvoke = false;
                Logger.Append("[CameraManager:PerformSwap] started");
                await _camera.StopRecording();
                await DisposeStreams();

                try
                {

                    // _isSwap1 true means the camera was recording into swap1, so swap2 is opened.
                    // Example: true opens swap2 and flips the flag to false; the next swap opens
                    // swap1 and flips it back to true.
                    if (_isSwap1)
                    {
                        _swap2stream = await _swap2file.OpenAsync();
                        await _camera.StartRecording(_swap2stream);
                    }
                    else
                    {
                        _swap1stream = await _swap1file.OpenAsync();
                        await _camera.StartRecording(_swap1stream);
                    }
                }
                catch (ObjectDisposedException)
                {
                    // Swallowed if a reload, disposal or stop is already queued, since that
                    // command will tear down the camera anyway. In that case the flag below is
                    // still flipped.
                    if (_commandQueue.IsInQueue(CameraManagerAction.CameraReload) || _commandQueue.IsInQueue(CameraManagerAction.Disposal) || _commandQueue.IsInQueue(CameraManagerAction.Stop))
                        Logger.Append("[CameraManager:PerformSwap] Disposed exception prevented: disposal on command stack");
                    else if (AppFlowProvider.WasInBackground || _appFlowProvider.ApplicationState == ApplicationState.Background)
                    {
                        Logger.Append("[CameraManager:PerformSwap] Disposed exception prevented: application in background");
                        needRecordInvoke = true;
                    }
                    else
                    {
                        throw;
                    }
                }
                catch (ArgumentException)
                {
                    // Handled exactly like ObjectDisposedException above.
                    if (_commandQueue.IsInQueue(CameraManagerAction.CameraReload) || _commandQueue.IsInQueue(CameraManagerAction.Disposal) || _commandQueue.IsInQueue(CameraManagerAction.Stop))
                        Logger.Append("[CameraManager:PerformSwap] Disposed exception prevented: disposal on command stack");
                    else if (AppFlowProvider.WasInBackground || _appFlowProvider.ApplicationState == ApplicationState.Background)
                    {
                        Logger.Append("[CameraManager:PerformSwap] Disposed exception prevented: application in background");
                        needRecordInvoke = true;
                    }
                    else
                    {
                        throw;
                    }
                }
                if (needRecordInvoke)
                {
                    await PerformStop();
                    needRecordInvoke = false;
                    _needToRunAfterBackground = true;
                }
                else
                {
                    _isSwap1 = !_isSwap1;
                }
                Logger.Append("[CameraManager:PerformSwap] succeeded");
            }
        }

        public static string Swap1FileName = "swap1.mp4";
        public static string Swap2FileName = "swap2.mp4";

        /// <summary>
        /// Raises TimerUpdate with null arguments on every tick. Example with a length of 30: the
        /// counter runs 29 down to 0, and on the 30th tick it is reset to 30 before TimerAction is
        /// awaited.
        /// </summary>
        private async void TimerTick(object sender, EventArgs e)
        {
            TimerCounter--;
            if (TimerUpdate != null)
                TimerUpdate(this, null);
            if (TimerCounter == 0)
            {
                TimerCounter = _videoLength;
                await TimerAction();
            }
        }

        private async Task TimerAction()
        {
            // Captured before the awaits, so a PerformSave that runs during FinishSaving or Swap
            // changes the generation and the final reset below is skipped.
            var saveGeneration = _saveGeneration;
            if (_currentState.SavingState != CameraManagerSavingState.None)
                await PerformAction(CameraManagerAction.FinishSaving);
            // The state is read after FinishSaving has run, so a swap that has just finished
            // saving also swaps here, starting from swap1.
            if (_currentState.SavingState != CameraManagerSavingState.DemandSaving)
                await PerformAction(CameraManagerAction.Swap);
            // Cleared after both steps, unless a new save began meanwhile, so that a timer tick
            // never leaves a stale saving state set, even when FinishSaving found nothing to finish.
            if (_saveGeneration == saveGeneration)
                _currentState.SavingState = CameraManagerSavingState.None;
        }

        /// <summary>
        /// Flushes before disposing and nulls each reference, so repeated calls are harmless and
        /// both streams are closed whichever one is active.
        /// </summary>
        private async Task DisposeStreams()
        {
            if (_swap1stream != null)
            {
                await _swap1stream.Flush();
                _swap1stream.Dispose();
                _swap1stream = null;
            }
            if (_swap2stream != null)
            {
                await _swap2stream.Flush();
                _swap2stream.Dispose();
                _swap2stream = null;
            }
        }

        /// <summary>
        /// The old timer's handler is removed and the timer stopped before a new one is taken from
        /// the factory, so two timers never both drive TimerTick. The counter restarts a full
        /// period.
        /// </summary>
        private void InitalizeTimer()
        {
            if (_timer != null)
            {
                _timer.Tick -= TimerTick;
                _timer.Stop();
            }
            TimerCounter = _videoLength;
            _timer = _timerFactory.GetDispatcherTimer();
            _timer.Tick += TimerTick;
            _timer.Interval = TimeSpan.FromSeconds(1);
            _timer.Start();
        }
    }
}
