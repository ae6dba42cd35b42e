/*
 * Runs a connection flow toward an OBD adapter without real Bluetooth. Run either tries one device
 * chosen through SelectDevice, or builds a fixed list of five candidates and tries them in turn,
 * with the last successful device first. An attempt succeeds only when the device's display name
 * contains "obd" in any case. Progress goes out through the PropertyChanged event. A volatile flag
 * set by Cancel is checked after each await, so a run stops between steps. On success the OBD
 * manager's adapter type is set and the device is saved as the last success in settings, where
 * UpdateOBDNames also merges downloaded device names.
 */
namespace VELLATIA.BL.Mocks
{
    using VELLATIA.Adapters;
    using VELLATIA.BL.Classes;
    using VELLATIA.BL.Interfaces;
    using VELLATIA.BL.Static;
    using static VELLATIA.BL.Static.Resources;
    using static VELLATIA.BL.Static.StaticClasses;
    using VELLATIA.LocalizedResources.Resources;
    using VELLATIA.Models;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    /// <summary>
    /// contains logic to automatically connect to Obd device
    /// </summary>
    public class MockAutomaticConnectionProvider : IAutomaticConnectionProvider
    {
        #region private fields

        private readonly ICommonApiConnector _apiConnector;
        private readonly IOBDTransmission _obdTransmission;
        private readonly IAppFlowProvider _appFlowProvider;
        private readonly IThreadAdapter _threadAdapter;
        /// <summary>
        /// Only used on success, when SuccessConnection sets the adapter type to OBD2Adapter.
        /// </summary>
        private IOBDManager _obdManager;
        /// <summary>
        /// Makes UpdateOBDNames run its download at most once per instance; it is preset to true on
        /// iPhone, so there the method returns at once.
        /// </summary>
        private bool _downloadedNames;
        /// <summary>
        /// Volatile because Cancel may be called while Run is suspended at an await, and Run must
        /// see the new value when it resumes; Run clears it again whenever it returns Canceled.
        /// </summary>
        private volatile bool _cancel;
        /// <summary>
        /// When non-null, Run uses single-device mode and SuccessConnection treats the connection
        /// as manual; it is cleared after a success or a failed attempt, but not when the attempt
        /// is canceled.
        /// </summary>
        private BluetoothDeviceInfo _selectedDevice;
        #endregion

        #region public properties
        /// <summary>
        /// Rebuilt on every discovery run; in the multi-device path the last successful device is
        /// removed from it after a failed first try.
        /// </summary>
        public List<BluetoothDeviceInfo> ProperNameDevices { get; set; }

        /// <summary>
        /// Static, so the accepted device is shared by every instance of the provider.
        /// </summary>
        public static BluetoothDeviceInfo AcceptedDevice { get; set; }
        #endregion

        #region public methods
        /// <summary>
        /// designated ctor
        /// </summary>
        /// <param name="obdManager"></param>
        /// <param name="apiConnector"></param>
        /// <param name="obdTransmission"></param>
        /// <param name="appFlowProvider"></param>
        /// <param name="instanceFactory"></param>
        public MockAutomaticConnectionProvider(IOBDManager obdManager, ICommonApiConnector apiConnector, IOBDTransmission obdTransmission, IAppFlowProvider appFlowProvider, IInstanceFactory instanceFactory)
        {
            _appFlowProvider = appFlowProvider;
            _obdTransmission = obdTransmission;
            _apiConnector = apiConnector;
            _threadAdapter = instanceFactory.GetThread();
            _obdManager = obdManager;
            // On iPhone the name download is marked as already done, so UpdateOBDNames becomes a
            // no-op for this instance.
            if (GlobalVariables.CurrentPlatform == MobilePlatform.IPhone)
            {
                //it has vw/audi names anyway and i dont want o bother
                _downloadedNames = true;
            }
        }

        /// <summary>
        /// simple wrapper for saving, also used to mark if we're in "manual" or not
        /// </summary>
        /// <param name="device"></param>
        public void SelectDevice(BluetoothDeviceInfo device)
        {
            _selectedDevice = device;
        }

        /// <summary>
        /// notifies about various state changes
        /// </summary>
        public event EventHandler<AutomaticConnectionState> PropertyChanged;

        /// <summary>
        /// runs main "state machine"
        /// is done this way because it's easier for me
        /// </summary>
        /// <returns></returns>
        public async Task<AutomaticConnectionAction> Run()
        {
            // Clears any earlier Cancel, so only a cancel made during this run stops it.
            _cancel = false;
            NotifyPropertyChanged(new AutomaticConnectionState() { Text = AppResources.AutomaticConnectionPageDiscoveringDevices });

            // An ongoing data transmission is stopped before any connection attempt begins.
            if (_obdTransmission.IsTransmissionRunning)
            {
                _appFlowProvider.StopDataCollection();
            }

            //select device mode
            if (_selectedDevice != null)
            {
                NotifyPropertyChanged(new AutomaticConnectionState() { State = AutomaticConnectionStatus.Connecting, Text = AppResources.AutomaticConnectionPageTryingDevice, CurrentDevice = 1, DevicesCount = 1 });
                Logger.Append("automatic connection run in select device mode for: " + _selectedDevice.DisplayName + "(" + _selectedDevice.HostName + ")");

                // The selected device gets 8000 as its timeout; discovered devices get 2000.
                var deviceResult = await PerformAdapterInitalizationMultiTry(_selectedDevice, 8000);

                if (_cancel)
                {
                    _cancel = false;
                    return AutomaticConnectionAction.Canceled;
                }

                if (deviceResult == AdapterInitalizationResult.Correct)
                {
                    // SuccessConnection sees _selectedDevice still set, so it records and uploads
                    // the name before clearing the field.
                    await SuccessConnection(_selectedDevice);
                    if (_cancel)
                    {
                        _cancel = false;
                        return AutomaticConnectionAction.Canceled;
                    }
                    return AutomaticConnectionAction.Success;
                }
                // Clearing the selection makes the next Run use discovery instead of retrying the
                // same device.
                _selectedDevice = null;
                //cannot fail or this will be infinite loop
                if (_cancel)
                {
                    _cancel = false;
                    return AutomaticConnectionAction.Canceled;
                }
                return AutomaticConnectionAction.Failure;
            }

            Logger.Append("bluetooth is ON, getting devices");
            NotifyPropertyChanged(new AutomaticConnectionState() { State = AutomaticConnectionStatus.Searching, Text = AppResources.AutomaticConnectionPageDiscoveringDevices });
            // Waits 1.5 s before producing the fixed list, so the Searching state is visible for a
            // moment.
            await Task.Delay(1500);

            ProperNameDevices = new List<BluetoothDeviceInfo>{new BluetoothDeviceInfo("Other1","Other1","Other1","Other1"),
                                                              new BluetoothDeviceInfo("Other2","Other2","Other2","Other2"),
                                                              new BluetoothDeviceInfo("OBDII", "OBDII", "OBDII", "OBDII"),
                                                              new BluetoothDeviceInfo("Other3", "Other3", "Other3", "Other3"),
                                                              new BluetoothDeviceInfo("Other4", "Other4", "Other4", "Other4")};
            Logger.Append("found devices count: " + ProperNameDevices.Count);

            if (_cancel)
            {
                _cancel = false;
                return AutomaticConnectionAction.Canceled;
            }

            // With exactly one candidate it is tried directly, with no lookup of the last
            // successful device.
            if (ProperNameDevices.Count == 1)
            {
                NotifyPropertyChanged(new AutomaticConnectionState() { State = AutomaticConnectionStatus.Connecting, Text = AppResources.AutomaticConnectionPageTryingDevice, CurrentDevice = 1, DevicesCount = 1 });
                await Task.Delay(1500);

                var result = await PerformAdapterInitalizationMultiTry(ProperNameDevices[0], 2000);

                if (_cancel)
                {
                    _cancel = false;
                    return AutomaticConnectionAction.Canceled;
                }
                if (result == AdapterInitalizationResult.Correct)
                {
                    return await SuccessConnection(ProperNameDevices[0]);
                }
                //cannot fail or this will be infinite loop
                return AutomaticConnectionAction.Failure;
            }

            // Worked case with the fixed list and no usable saved device: Other1 and Other2 fail,
            // then OBDII passes ("obdii" contains "obd"), so the last progress event shows device
            // 3 of 5 and SuccessConnection gets OBDII.
            if (ProperNameDevices.Count > 1)
            {
                // The count is taken before any removal, so the progress total stays at the
                // original number even after the last device is removed.
                var devicesNumber = ProperNameDevices.Count;
                var deviceInProgress = 1;
                NotifyPropertyChanged(new AutomaticConnectionState() { State = AutomaticConnectionStatus.Connecting, Text = AppResources.AutomaticConnectionPageTryingDevice, CurrentDevice = 1, DevicesCount = devicesNumber });
                await Task.Delay(1500);

                // The saved device is used only when both its display name and host name are
                // non-empty; the match itself compares display name and host address.
                var lastSuccessDevice = Settings.Read<BluetoothDeviceInfo>(SettingsKeys.LastSuccessDevice);
                Logger.Append("Last successfully connected device was " + lastSuccessDevice.DisplayName + " (" + lastSuccessDevice.HostName + ")");
                if (!(string.IsNullOrEmpty(lastSuccessDevice.DisplayName) || string.IsNullOrEmpty(lastSuccessDevice.HostName))) //if we dont know what or where
                {
                    BluetoothDeviceInfo lastSuccessOnlievDevice = ProperNameDevices.Find(item => item.DisplayName == lastSuccessDevice.DisplayName
                                                                                                 && item.HostAddress == lastSuccessDevice.HostAddress);

                    if (lastSuccessOnlievDevice != null)
                    {
                        Logger.Append("And it is present on paired devices list");
                        var result = await PerformAdapterInitalizationMultiTry(lastSuccessOnlievDevice, 2000);

                        if (_cancel)
                        {
                            _cancel = false;
                            return AutomaticConnectionAction.Canceled;
                        }
                        if (result == AdapterInitalizationResult.Correct)
                        {
                            return await SuccessConnection(lastSuccessOnlievDevice);
                        }
                        // The retried device was number 1, so the loop reports from 2, and
                        // removing it stops the loop from trying it twice.
                        deviceInProgress = 2;
                        ProperNameDevices.Remove(lastSuccessOnlievDevice);
                    }
                    else
                    {
                        Logger.Append("And it is NOT present on paired devices list");
                    }
                }

                // The list is only changed before this loop starts, never inside it, and the first
                // device that passes ends the run.
                foreach (var device in ProperNameDevices)
                {
                    NotifyPropertyChanged(new AutomaticConnectionState() { State = AutomaticConnectionStatus.Connecting, Text = AppResources.AutomaticConnectionPageTryingDevice, CurrentDevice = deviceInProgress, DevicesCount = devicesNumber });
                    var result = await PerformAdapterInitalizationMultiTry(device, 2000);

                    if (_cancel)
                    {
                        _cancel = false;
                        return AutomaticConnectionAction.Canceled;
                    }
                    if (result == AdapterInitalizationResult.Correct)
                    {
                        return await SuccessConnection(device);
                    }
                    deviceInProgress++;
                }
                //cannot fail or this will be infinite loop
                return AutomaticConnectionAction.Failure;
            }
            // Reached only when discovery yields no devices.
            return AutomaticConnectionAction.Failure;
        }

        /// <summary>
        /// sets _cancel flag
        /// </summary>
        public void Cancel()
        {
            // Only sets the flag; Run notices it at its next check after an await, so an attempt
            // already in progress still completes.
            _cancel = true;
        }

        /// <summary>
        /// unsets _cancel flag
        /// </summary>
        public void UnCancel()
        {
            _cancel = false;
        }

        /// <summary>
        /// gets known devices names from api and saves them locally
        /// </summary>
        /// <returns></returns>
        public async Task UpdateOBDNames()
        {
            Logger.Append("[AutomaticConnectionProvider:UpdateOBDNames] called");
            if (_downloadedNames)
            {
                return;
            }
            // Set before the request, so a failed download is not retried by later calls on this
            // instance.
            _downloadedNames = true;
            NotifyPropertyChanged(new AutomaticConnectionState() { Text = AppResources.AutomaticConnectionPageDownloadingNames });
            var newOBDDevicesNames = new List<string>();
            try
            {
                // On an API exception the list stays empty, and the stored list is rewritten with
                // only its own entries, deduplicated.
                newOBDDevicesNames = await _apiConnector.GetOBDDeviceNames();
            }
            catch (Exception e)
            {
                Logger.Append("[AutomaticConnectionProvider:UpdateOBDNames] thrown", e);
            }
            var devices = Settings.Read<List<string>>(SettingsKeys.OBDDevicesNames);
            devices.AddRange(newOBDDevicesNames);
            // Merge example: stored [A, B] plus downloaded [B, C] gives [A, B, C]; Distinct keeps
            // first-seen order.
            devices = devices.Distinct().ToList();
            Settings.Write(SettingsKeys.OBDDevicesNames, devices);
            Logger.Append("[AutomaticConnectionProvider:UpdateOBDNames] success");
        }
        #endregion


        /// <summary>
        /// decides if we try too add device name to api database
        /// and performs the actual connection
        /// </summary>
        /// <param name="device"></param>
        /// <returns></returns>
        async Task<AutomaticConnectionAction> SuccessConnection(BluetoothDeviceInfo device)
        {
            // A non-null selection means the device came from SelectDevice, so its name is added
            // to the local known-names list and sent to the API if it is new.
            if (_selectedDevice != null)
            {
                //local list
                var names = Settings.Read<List<string>>(SettingsKeys.OBDDevicesNames);
                if (!names.Contains(device.DisplayName))
                {
                    //local & api
                    names.Add(device.DisplayName);
                    Settings.Write(SettingsKeys.OBDDevicesNames, names);
                    try
                    {
                        // Upload failures are swallowed on purpose; the name is already written to
                        // local settings before this call.
                        await _apiConnector.AddOBDDeviceName(device.DisplayName);
                    }
                    catch (Exception)
                    {
                        //doesnt matter if it wont upload
                    }
                }
                _selectedDevice = null;
            }


            // The manager is set to the OBD2 adapter type before the device is published and saved
            // as the last success.
            _obdManager.SetAdapterType(OBDDeviceType.OBD2Adapter);
#pragma warning disable 612
            AcceptedDevice = device;
#pragma warning restore 612
            // Saved so the next discovery run in the multi-device path tries this device first.
            Settings.Write(SettingsKeys.LastSuccessDevice, device);

            // The success event carries the device's display name as its text.
            NotifyPropertyChanged(new AutomaticConnectionState() { State = AutomaticConnectionStatus.Success, Text = device.DisplayName });
            return AutomaticConnectionAction.Success;
        }

        /// <summary>
        /// performs additional checks
        /// (currently only voltage check, but mox doesnt supports it yet so currently mock is always succesfull)
        /// </summary>
        /// <returns></returns>
        private bool PerformVoltageCheckOnConnectedAdapter()
        {
#pragma warning disable 162 //disable unrechable code inspection, it maybe will be used once someday
            var result = new OBDInterpretedResponse() { Status = OBDInterpretedStatus.Correct ,Type = ObdDataType.AdapterVoltageRead};
            if (result.Type == ObdDataType.AdapterVoltageRead && result.Status == OBDInterpretedStatus.Correct)
            {
                return true;
            }
            Logger.Append("[AutomaticConnectionProvider:PerformVoltageCheckOnConnectedAdapter] voltage check failed");
#pragma warning restore 162
            return false;
        }

        /// <summary>
        /// performs _connection and decides based on result
        /// </summary>
        /// <param name="device"></param>
        /// <param name="timeout"></param>
        /// <returns></returns>
        private async Task<AdapterInitalizationResult> PerformAdapterInitalizationMultiTry(BluetoothDeviceInfo device, int timeout)
        {
            // Makes a single attempt and only adds a log line when the result is
            // CanConnectionProblem; the result is returned unchanged.
            var result = await PerformAdapterInitalization(device, timeout);
            if (result == AdapterInitalizationResult.CanConnectionProblem)
            {
                Logger.Append("showing can problems messagebox");
            }

            return result;
        }

        /// <summary>
        /// performs _connection with Bluetooth device
        /// </summary>
        /// <param name="device"></param>
        /// <param name="timeout"></param>
        /// <returns></returns>
        private async Task<AdapterInitalizationResult> PerformAdapterInitalization(BluetoothDeviceInfo device, int timeout)
        {
            try
            {
                Logger.Append("initalising connection with: " + device.DisplayName + ", " + device.ServiceName + ", " + device.HostName + ", " + device.HostAddress, LogLevel.Any);

                // Each attempt takes at least 700 ms, so trying all five fixed devices costs about
                // 3.5 s plus the 1.5 s pauses.
                await Task.Delay(700);
                // Case-insensitive substring test: "OBDII" passes, while "Other1" through "Other4"
                // fail.
                if (device.DisplayName.ToLower().Contains("obd"))
                {
                    return AdapterInitalizationResult.Correct;
                }
                return AdapterInitalizationResult.Failed;
            }
            catch (Exception e)
            {
                //as i dont want to update api, i dont want to catch it, i want it to crash, so it can be catched and newrelicced, connection shouldnt throw
                Logger.Append("[AutomaticConnectionProvider:PerformAdapterInitalization] exception", e);
                // The exception is logged and then rethrown, so it leaves Run and reaches its
                // caller instead of being turned into a Failed result.
                throw;
            }
        }

        private enum AdapterInitalizationResult
        {
            Correct,
            Failed,
            CanConnectionProblem
        }

        /// <summary>
        /// general purpose notify method
        /// </summary>
        /// <param name="currentStatus"></param>
        private void NotifyPropertyChanged(AutomaticConnectionState currentStatus)
        {
            // With no subscribers, the state is dropped and nothing is raised.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, currentStatus);
            }
        }

        /// <summary>
        /// pretty sure i've never used it
        /// </summary>
        public string ConnectedDeviceName
        {
            // A fixed value, independent of which device actually connected.
            get { return "OBD2"; }
        }
        /// <summary>
        /// pretty sure i've never used it
        /// </summary>
        public string AdapterTag
        {
            get { return ""; }
        }
        /// <summary>
        /// pretty sure i've never used it
        /// </summary>
        public event EventHandler VehicleTagRead;
    }
}
