/*
 * Drives the upload of data that the sending controller still holds, such as routes, events,
 * packages, error codes, counter images and route data. Start sums the pending queues into a
 * baseline and fires SynchronizationAttempt. That method sends, saves what stays unsent, sets
 * Status from whether the queues are empty, and retries through RetrySync. Whenever the controller
 * raises its status event, the handler recounts the queues and turns them into PercentageProgress
 * against the baseline. Dispose stops the retry chain and saves unsent data.
 */
using System;
using System.Threading.Tasks;
using VELLATIA.Adapters;
using VELLATIA.BL.Interfaces;
using VELLATIA.BL.Static;
using VELLATIA.LocalizedResources.Resources;
using VELLATIA.Models;
using VELLATIA.Models.CustomExceptions;

namespace VELLATIA.BL.Classes
{
    public class RemainingDataSynchronizer : IRemainingDataSynchronizer
    {
        #region private members

        private readonly IDataSendingController _dataSendingController;
        private readonly IDispatcherAdapter _dispatcherAdapter;
        /// <summary>
        /// Starts as Unsynchronized and is assigned only through Status, so subscribers hear of
        /// every change.
        /// </summary>
        private SynchronizationStatus _status = SynchronizationStatus.Unsynchronized;
        /// <summary>
        /// Guard against overlapping attempts. It is set at the start of an attempt and cleared in
        /// its finally block, and while it is set, Start and non-retry attempts return at once.
        /// </summary>
        private bool _synchronizing;
        /// <summary>
        /// Baseline taken by Start and used as the divisor for PercentageProgress.
        /// </summary>
        private int _startUpRemainingData;
        private int _remainingDataCount;
        /// <summary>
        /// Volatile because RetrySync reads it between awaits while Dispose or the new-route check
        /// in SynchronizationAttempt may clear it. Once it is false, a pending retry gives up
        /// within a second.
        /// </summary>
        private volatile bool _shouldKeepSynchronizing;
        #endregion

        #region public properties

        public SynchronizationStatus Status
        {
            get { return _status; }
            // Raises the event on every assignment, even when the value is unchanged.
            set { _status = value; RaiseSyncStatusChanged(); }
        }

        public int PercentageProgress { get; private set; }

        #endregion

        #region constructor
        public RemainingDataSynchronizer(IDataSendingController dataSendingController, IDispatcherAdapter dispatcherAdapter)
        {
            _dataSendingController = dataSendingController;
            _dispatcherAdapter = dispatcherAdapter;
            _synchronizing = false;
            PercentageProgress = 0;
            // Progress is recalculated from this controller event, not from calls made by this
            // class.
            _dataSendingController.SynchronizationStasusChanged += DataSendingControllerOnSynchronizationStasusChanged;
        }
        #endregion

        #region public methods
        public async Task Start(bool fromBackgroundTask = false)
        {
            // Runs only when no attempt is active and no new route is pending.
            // SynchronizationAttempt checks the same new-route condition again.
            if (!_synchronizing && !RouteManager.NewRouteStarted &&
                GlobalVariables.ShouldStartNewRoute != ShouldStartNewRouteStatus.Yes &&
                GlobalVariables.ShouldStartNewRoute != ShouldStartNewRouteStatus.No)
            {
                StaticClasses.Logger.Append(LogLevel.Data, "[RemainingDataSynchronizer:Start] Method entered.");
                Status = SynchronizationStatus.PreparingSynchronization;
                PercentageProgress = 0;
                //Count _startUpRemainingData
                var startUpRemainingData = _dataSendingController.RemainingRoutes.Count +
                                           _dataSendingController.RemainingEvents.Count +
                                           await _dataSendingController.RemainingPackages.GetCount() +
                                           _dataSendingController.RemainingErrorCodes.Count +
                                           _dataSendingController.RemainingCounterImages.Count +
                                           _dataSendingController.RemainingRoutesData.Count;

                _startUpRemainingData = startUpRemainingData;
                StaticClasses.Logger.Append(LogLevel.Data, "[RemainingDataSynchronizer:Start] Startup remaining data count :" + _startUpRemainingData);

                // Set before the attempt so that RetrySync keeps going. SynchronizationAttempt is
                // async void and not awaited, so Start returns once the counting is done.
                _shouldKeepSynchronizing = true;
                SynchronizationAttempt(fromBackgroundTask);
            }
        }
        #endregion

        #region private Methods

        /// <summary>
        /// Async void event handler. It recounts the same six queues that Start counts, so the
        /// result compares directly with the baseline.
        /// </summary>
        private async void DataSendingControllerOnSynchronizationStasusChanged(object sender, EventArgs EventArgs)
        {
            _remainingDataCount = _dataSendingController.RemainingRoutes.Count +
                                    _dataSendingController.RemainingEvents.Count +
                                    await _dataSendingController.RemainingPackages.GetCount() +
                                    _dataSendingController.RemainingErrorCodes.Count +
                                    _dataSendingController.RemainingCounterImages.Count +
                                    _dataSendingController.RemainingRoutesData.Count;
            // A zero baseline would divide by zero, so it reports full progress instead.
            if (_startUpRemainingData == 0)
                PercentageProgress = 100;
            else
            {
                // Integer math, with multiplication before division. For example, a baseline of 40
                // with 7 items left gives 700 / 40 = 17, so the progress is 83.
                PercentageProgress = 100 - _remainingDataCount * 100 / _startUpRemainingData;
                StaticClasses.Logger.Append(LogLevel.Data, "[RemainingDataSynchronizer:DataSendingControllerOnSynchronizationStasusChanged] Remaining data count :" + _remainingDataCount + ", percentage: " + PercentageProgress);
            }
            // Raised even though Status is unchanged, so listeners can read the new
            // PercentageProgress.
            RaiseSyncStatusChanged();
        }

        public void Dispose()
        {
            StaticClasses.Logger.Append(LogLevel.Data, "[RemainingDataSynchronizer:Dispose] Method called.");
            // Stops any retry loop at its next one-second check.
            _shouldKeepSynchronizing = false;
            // The returned task is not awaited here.
            _dataSendingController.SaveNonSentData();
        }

        /// <summary>
        /// Attempts started from a background task never retry. Others wait three one-second steps,
        /// checking the flag after each so that Dispose can cancel within a second.
        /// </summary>
        private async Task RetrySync(bool fromBackgroundTask)
        {
            if (_shouldKeepSynchronizing && !fromBackgroundTask)
            {
                StaticClasses.Logger.Append(LogLevel.Data, "[RemainingDataSynchronizer:RetrySync] next try in 3s");
                //If failed, wait 3 seconds and try again
                for (var i = 0; i < 3; i++)
                {
                    await Task.Delay(1000);
                    if (_shouldKeepSynchronizing == false)
                        return;
                }
               

                // isRetry is needed because this runs inside the outer attempt's try, before its
                // finally block clears _synchronizing. Without it, the new attempt would return at
                // once. It is not awaited, so the outer attempt then completes.
                SynchronizationAttempt(false, true);
            }
           
        }

        public async void SynchronizationAttempt(bool fromBackgroundTask, bool isRetry = false)
        {
            StaticClasses.Logger.Append(LogLevel.Data, "[RemainingDataSynchronizer:SynchronizationAttempt] Start, fromBackgroundTask: " + fromBackgroundTask);

            if (_synchronizing && !isRetry)
            {
                StaticClasses.Logger.Append(LogLevel.Data, "[RemainingDataSynchronizer:SynchronizationAttempt] returning");
                return;
            }

            // A pending new route also ends the retry chain by clearing the keep-going flag.
            if (RouteManager.NewRouteStarted ||
                GlobalVariables.ShouldStartNewRoute == ShouldStartNewRouteStatus.Yes ||
                GlobalVariables.ShouldStartNewRoute == ShouldStartNewRouteStatus.No)
            {
                _shouldKeepSynchronizing = false;
                return;
            }

            StaticClasses.Logger.Append(LogLevel.Data, "[RemainingDataSynchronizer:SynchronizationAttempt] No lock, so trying to synchronize");
            _synchronizing = true;
            Status = SynchronizationStatus.Synchronizing;
            PercentageProgress = 0;
            try
            {
                // If the first send reports false, the loop polls every second until the
                // controller stops sending.
                if (!await _dataSendingController.SendAllData(true, !fromBackgroundTask))
                {
                    while (_dataSendingController.SendingData)
                        await Task.Delay(1000);
                }

                // Sent again in both cases, so data queued during the first pass or the wait goes
                // out too.
                await _dataSendingController.SendAllData(true, !fromBackgroundTask);
                await _dataSendingController.SaveNonSentData();
                // Also requires RemainingRoutesToSetHasGpsData to be empty, a queue that the
                // progress counts do not include.
                if (_dataSendingController.RemainingRoutes.Count == 0 &&
                    _dataSendingController.RemainingEvents.Count == 0 &&
                    _dataSendingController.RemainingRoutesData.Count == 0 &&
                    await _dataSendingController.RemainingPackages.GetCount() == 0 &&
                    _dataSendingController.RemainingErrorCodes.Count == 0 &&
                    _dataSendingController.RemainingCounterImages.Count == 0 &&
                    _dataSendingController.RemainingRoutesToSetHasGpsData.Count==0)
                {
                    Status = SynchronizationStatus.Synchronized;
                    StaticClasses.Logger.Append(LogLevel.Data, "[RemainingDataSynchronizer:SynchronizationAttempt] Status: synchronized");
                }
                else
                {
                    Status = SynchronizationStatus.Unsynchronized;
                    StaticClasses.Logger.Append(LogLevel.Data, "[RemainingDataSynchronizer:SynchronizationAttempt] Status: unsynchronized");
                    await RetrySync(fromBackgroundTask);
                }
            }
            catch (NoInternetConnectionException ex)
            {
                // WiFi-only mode is told apart only by this exact message text. Any other message
                // counts as having no connection.
                if (ex.Message ==
                    "Application is limited to WiFi only, but there is no WiFi connection avalible now.")
                {
                    Status = SynchronizationStatus.NoWiFiAvalible;
                    StaticClasses.Logger.Append(LogLevel.Data, "[RemainingDataSynchronizer:SynchronizationAttempt] Status: NoWiFiAvalible");
                }
                else
                {
                    Status = SynchronizationStatus.NoInternetConnection;
                    StaticClasses.Logger.Append(LogLevel.Data, "[RemainingDataSynchronizer:SynchronizationAttempt] Status: NoInternetConnection");
                }

                await RetrySync(fromBackgroundTask);
            }
            catch (VELLATIA.Models.CustomExceptions.TimeoutException)
            {
                StaticClasses.Logger.Append(LogLevel.Data, "[RemainingDataSynchronizer:SynchronizationAttempt] TimeoutException ocurred.");
                await RetrySync(fromBackgroundTask);
            }
            catch (Exception ex)
            {
                // Unexpected errors never retry. In the foreground they notify subscribers, save
                // and report the error data, then show a message box on the dispatcher.
                Status = SynchronizationStatus.UnexpectedError;
                StaticClasses.Logger.Append(LogLevel.Data, "[RemainingDataSynchronizer:SynchronizationAttempt] Status: UnexpectedError");
                if (!fromBackgroundTask)
                {
                    RaiseUnexpectedErrorWhileSync();
                    await _dataSendingController.SaveNonSentData();
                    await _dataSendingController.SendUnexpectedErrorData();
                    _dispatcherAdapter.Invoke(() => StaticClasses.MessageBox.Show(AppResources.MessageBoxUnexpectedSyncError, AppResources.MessageBoxUnexpectedSyncErrorCaption));

                }
            }
            finally
            {
                // Clears the guard on every path. A retry started inside the try has already set
                // it again by this point, so this clears that one as well.
                _synchronizing = false;
            }

        }

        /// <summary>
        /// Subscribers receive a null sender, and the invocation goes through the dispatcher
        /// adapter.
        /// </summary>
        private void RaiseSyncStatusChanged()
        {
            if (SynchronizationStasusChanged != null)
            {
                _dispatcherAdapter.Invoke(() => SynchronizationStasusChanged.Invoke(null, EventArgs.Empty));
            }
        }

        /// <summary>
        /// Marked async but contains no await, so it runs synchronously.
        /// </summary>
        private async void RaiseUnexpectedErrorWhileSync()
        {
            if (UnexpectedErrorWhileSynchronizingOccurred != null)
            {
                _dispatcherAdapter.Invoke(() => UnexpectedErrorWhileSynchronizingOccurred.Invoke(null, EventArgs.Empty));
            }
        }
        #endregion

        #region public event

        public event EventHandler SynchronizationStasusChanged;

        public event EventHandler UnexpectedErrorWhileSynchronizingOccurred;

        #endregion
    }
}
