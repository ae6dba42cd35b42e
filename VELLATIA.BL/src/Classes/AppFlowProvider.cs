/*
 * Tracks the app's lifecycle state and starts or stops data collection to match it.
 * UpdateApplicationState stores the new state and tells the message box adapter, then acts per
 * state: it counts launches, saves unsent data and synchronizer status, keeps a closing timestamp
 * in Settings, and starts or stops collection unless the BluetoothInBackground setting is on.
 * StartDataCollection starts battery, GPS, sending (skipped in incognito mode) and, in OBD mode,
 * the attached device. It marks collection as running only when it reaches the end.
 * StopDataCollection clears both running flags and stops those parts. ApplicationStateChanged is
 * raised last.
 */
using System;
using System.Threading.Tasks;
using VELLATIA.Adapters;
using VELLATIA.BL.Interfaces;
using VELLATIA.BL.Static;
using static VELLATIA.BL.Static.Resources;
using static VELLATIA.BL.Static.StaticClasses;
using VELLATIA.Models;
using GalaSoft.MvvmLight.Ioc;

namespace VELLATIA.BL.Classes
{
    public class AppFlowProvider : IAppFlowProvider
    {
        /// <summary>
        /// Instance running flag. It makes StartDataCollection return early when collection is
        /// already on, and it decides whether closing writes a new timestamp.
        /// </summary>
        private volatile bool                _collectionRunning;
        private ApplicationState             _applicationState;
        private IGpsInterpreter              _gpsInterpreter;
        private IAttachedDeviceTransmission  _attachedDevice;
        private IDataSendingController       _dataSendingController;
        private IBatteryInterpreter          _batteryInterpreter;
        /// <summary>
        /// Holds the stamp read on the last Closing or Deactivated so BackToActive can write it
        /// back. Before any such state it holds default(DateTime).
        /// </summary>
        private DateTime                     lastClosingTimestamp;

        /// <summary>
        /// Static copy of _collectionRunning, set alongside it, so code without the instance can
        /// read it.
        /// </summary>
        public static bool CollectionRunning { get; private set; }

        #region Constructor

        public AppFlowProvider(IBatteryInterpreter batteryInterpreter, IGpsInterpreter gpsInterpreter,
                               IAttachedDeviceTransmission attachedDevice, IDataSendingController dataSendingController,
                               IDispatcherAdapter dispatcherAdapter)
        {
            _batteryInterpreter     = batteryInterpreter;
            _gpsInterpreter         = gpsInterpreter;
            _attachedDevice         = attachedDevice;
            _dataSendingController  = dataSendingController;
        }

        #endregion

        #region Variables and Properties

        public ApplicationState ApplicationState => _applicationState;

        /// <summary>
        /// Set to true on Deactivated. Nothing in this class resets it.
        /// </summary>
        public static bool WasDeactivated   = false;

        /// <summary>
        /// Set to true on Background. Nothing in this class resets it.
        /// </summary>
        public static bool WasInBackground  = false;

        #endregion
        #region Main methods

        public async Task UpdateApplicationState(ApplicationState state)
        {
            _applicationState   = state;
            Logger.Append($"[AppFlowProvider:{nameof(UpdateApplicationState)}] " +
                                $"APPLICATION STATE: {state}");

            // The adapter is resolved from the container on every call and notified before any
            // state-specific work runs.
            SimpleIoc.Default.GetInstance<IMessageBoxAdapter>().NotifyApplicationStateChanged(state);
            
            switch (state)
            {
                // app loaded
                case ApplicationState.Launched:
                    // Example: a stored counter of 4 logs "APPLICATION RUN: 5" and writes 5 back.
                    var appRuns = Settings.Read<int>(SettingsKeys.AppRunCounter) + 1;
                    Logger.Append($"APPLICATION RUN: {appRuns}");
                    Settings.Write(SettingsKeys.AppRunCounter, appRuns);
                    break;

                // app closed or deactivated -> save non-sent data and status
                case ApplicationState.Closing:
                case ApplicationState.Deactivated:
                    // Unsent data is saved and awaited before the synchronizer status is saved.
                    await _dataSendingController.SaveNonSentData();

                    SimpleIoc.Default.GetInstance<ISASynchronizer>().SaveStatus();

                    // Keeps the earlier stamp in memory before it may be overwritten, so the
                    // foreground transition can write it back. If collection was not running,
                    // the stored stamp stays as it was.
                    lastClosingTimestamp = Settings.Read<DateTime>(SettingsKeys.ApplicationClosingTimestamp);
                    // set closing timestamp
                    if (_collectionRunning)
                    {
                        Logger.Append($"[AppFlowProvider:{nameof(UpdateApplicationState)}] " +
                                      $"app closing timestamp set to: {DateTime.Now}");
                        // Only written while collection runs, so a close with collection stopped
                        // leaves the previous stamp in Settings.
                        Settings.Write(SettingsKeys.ApplicationClosingTimestamp, DateTime.Now);
                    }

                    // app deactivated -> deactivate data collection
                    if (state == ApplicationState.Deactivated)
                    {
                        WasDeactivated  = true;
                        if (!Settings.Read<bool>(SettingsKeys.BluetoothInBackground))
                            StopDataCollection();
                    }
                    break;

                // was put from background -> restart data collection
                case ApplicationState.BackToActive:
                    // Example: Settings holds T1. Deactivating while collecting reads T1 into the
                    // field and writes Now (T2). Returning writes T1 back, so T2 stays stored only
                    // if the app never comes back.
                    Settings.Write(SettingsKeys.ApplicationClosingTimestamp, lastClosingTimestamp);
                    // The returned task is not awaited, so the state event fires without waiting
                    // for collection to start.
                    if (!Settings.Read<bool>(SettingsKeys.BluetoothInBackground))
                        StartDataCollection();
                    break;

                // put to background -> deactivate data collection
                case ApplicationState.Background:
                    // Unlike Closing and Deactivated, this state saves status but does not save
                    // unsent data.
                    SimpleIoc.Default.GetInstance<ISASynchronizer>().SaveStatus();
                    WasInBackground = true;
                    if (!Settings.Read<bool>(SettingsKeys.BluetoothInBackground))
                        StopDataCollection();
                    break;
            }

            this.NotifyApplicationStateChanged();
        }

        public async Task StartDataCollection()
        {
            Logger.Append($"[AppFlowProvider:{nameof(StartDataCollection)}] called");
            // This guard only sees the flag, and the flag is set at the end of a successful start.
            if (_collectionRunning)
                return;
            
            try
            {
                _batteryInterpreter.StartCollecting();

                await _gpsInterpreter.Start();
                Logger.Append($"[AppFlowProvider:{nameof(StartDataCollection)}] gps launched");

                if (!GlobalVariables.IncognitoMode)
                    _dataSendingController.Start();

                if (GlobalVariables.ApplicationMode.IsOBD())
                {
                    // On failure the method returns before setting the flags. Battery, GPS and
                    // sending stay started, and a later call runs the whole sequence again.
                    var succeeded   = await _attachedDevice.Start();
                    if (!succeeded)
                    {
                        Logger.Append($"[AppFlowProvider:{nameof(StartDataCollection)}] so not continuing");
                        return;
                    }
                    Logger.Append($"[AppFlowProvider:{nameof(StartDataCollection)}] obd launched");
                }

                _collectionRunning      = true;
                AppFlowProvider.CollectionRunning   = true;
             }
             catch (Exception ex)
             {
                Logger.Append($"[AppFlowProvider:{nameof(StartDataCollection)}] thrown an exception", ex);
             }
        }

        public void StopDataCollection()
        {
            Logger.Append($"[AppFlowProvider:{nameof(StopDataCollection)}] called");

            // Flags are cleared before the parts are stopped, so they stay false even if a stop
            // call throws.
            _collectionRunning = false;
            AppFlowProvider.CollectionRunning   = false;
            try
            {
                _gpsInterpreter.Stop();
                _batteryInterpreter.StopCollecting();

                if (GlobalVariables.ApplicationMode.IsOBD())
                    _attachedDevice.Stop();
            }
            catch (Exception ex)
            {
                Logger.Append($"[AppFlowProvider:{nameof(StartDataCollection)}] thrown an exception", ex);
            }
        }
        #endregion

        #region Events

        public event EventHandler<ApplicationState> ApplicationStateChanged;

        private void NotifyApplicationStateChanged()
        {
            // The sender passed is null, so handlers read the state from the event argument.
            this.ApplicationStateChanged?.Invoke(null, this.ApplicationState);
        }

        #endregion
    }
}
