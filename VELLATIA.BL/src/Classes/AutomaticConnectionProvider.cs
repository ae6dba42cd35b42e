/*
 * Finds and initialises an OBD adapter over a paired Bluetooth device or a configured Wi-Fi host,
 * then records the device that answered. Run is the entry point: it either tries a device chosen
 * through SelectDevice or builds a candidate list for the platform, then tries the last successful
 * device, then devices with the smart-adapter display name, then the rest. Each attempt goes
 * through PerformAdapterInitalizationMultiTry into PerformAdapterInitalization, which opens the
 * link and swaps the IoC-registered interpreter and transmission by device name. It then runs
 * either a validation request or the AT Z, voltage, protocol and RPM sequence. The volatile
 * _cancel flag, set by Cancel, is polled between awaited steps, and progress is reported through
 * PropertyChanged, including percentages relayed from the synchronizer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VELLATIA.BL.Interfaces;
using VELLATIA.BL.Static;
using static VELLATIA.BL.Static.StaticClasses;
using VELLATIA.Models;
using static VELLATIA.BL.Static.Resources;
using VELLATIA.LocalizedResources.Resources;
using GalaSoft.MvvmLight.Ioc;
using VELLATIA.Adapters;

namespace VELLATIA.BL.Classes
{
    /// <summary>
    /// Run, SuccessConnection and PerformAdapterInitalization all read and write the instance
    /// fields _selectedDevice, _deviceType and _cancel, so the outcome of one call depends on what
    /// earlier calls left in them.
    /// </summary>
    public class AutomaticConnectionProvider : IAutomaticConnectionProvider
    {
        private readonly ISASynchronizer _saSynchronizer;

        private readonly IBluetoothConnection _btConnection;
        private readonly IOBDManager _obdManager;
        private readonly ICommonApiConnector _apiConnector;
        private readonly IOBDAdapterManager _obdAdapter;
        private readonly IOBDTransmission _obdTransmission;
        private readonly IAppFlowProvider _appFlowProvider;
        private readonly IDeviceDataProvider _deviceDataProvider;
        private readonly IDispatcherAdapter _dispatcherAdapter;
        /// <summary>
        /// Reset to OBD2Adapter at the start of every initialisation attempt and set to
        /// SmartAdapter only when smart validation succeeds; SuccessConnection reads it to decide
        /// whether to store the device name.
        /// </summary>
        private OBDDeviceType _deviceType;
        /// <summary>
        /// Guards UpdateOBDNames so the server name list is fetched at most once per instance; it
        /// is preset to true on iPhone, which makes UpdateOBDNames do nothing there.
        /// </summary>
        private bool _downloadedNames;
        /// <summary>
        /// Volatile because Cancel can be called while Run is suspended at an await, and each check
        /// point must read the latest value rather than a cached one.
        /// </summary>
        private volatile bool _cancel;
        /// <summary>
        /// When non-null, Run tries only this device with the long timeout instead of scanning; it
        /// is cleared after a failed attempt and inside SuccessConnection.
        /// </summary>
        private BluetoothDeviceInfo _selectedDevice;

        /// <summary>
        /// Filled either from SADataInterpreter.VehicleTag after smart validation or from the
        /// AdapterTagRead response on the classic path; nothing here resets it between runs.
        /// </summary>
        public string AdapterTag { get; private set; }

        /// <summary>
        /// Rebuilt by Run on each scan; Run removes devices from it as groups are tried, so after a
        /// failed multi-device run it no longer holds the last successful device or the smart-named
        /// devices.
        /// </summary>
        public List<BluetoothDeviceInfo> ProperNameDevices { get; set; }

        /// <summary>
        /// Static, so the accepted device is shared by every instance; SuccessConnection sets it
        /// and ConnectedDeviceName reads its display name outside Wi-Fi mode.
        /// </summary>
        public static BluetoothDeviceInfo AcceptedDevice { get; set; }

        /// <summary>
        /// Carries a full AutomaticConnectionState (text, status, device index and count) instead
        /// of a property name.
        /// </summary>
        public event EventHandler<AutomaticConnectionState> PropertyChanged;
        /// <summary>
        /// Raised after a successful smart validation in every application model, but after a
        /// classic adapter tag read only in the B2B model.
        /// </summary>
        public event EventHandler VehicleTagRead;

        /// <summary>
        /// All collaborators are injected; nothing is connected or scanned until Run is called.
        /// </summary>
        public AutomaticConnectionProvider(IDispatcherAdapter dispatcher, IBluetoothConnection btConnection,
            IOBDManager obdManager,
            ICommonApiConnector apiConnector,
            IOBDAdapterManager obdAdapter,
            IOBDTransmission obdTransmission,
            IAppFlowProvider appFlowProvider,
            IDeviceDataProvider deviceDataProvider,
            ISASynchronizer saSynchronizer)
        {
            _dispatcherAdapter = dispatcher;
            _appFlowProvider = appFlowProvider;
            _obdTransmission = obdTransmission;
            _obdAdapter = obdAdapter;
            _btConnection = btConnection;
            _apiConnector = apiConnector;
            _obdManager = obdManager;
            _deviceDataProvider = deviceDataProvider;
            _saSynchronizer = saSynchronizer;

            // From construction on, synchronizer progress is forwarded as PropertyChanged text
            // through _saSynchronizer_StatusChanged.
            _saSynchronizer.StatusChanged += _saSynchronizer_StatusChanged;

            if (GlobalVariables.CurrentPlatform == MobilePlatform.IPhone)
            {
                _downloadedNames = true;
            }
        }

        /// <summary>
        /// Takes effect on the next Run only; passing null sends Run back to list scanning.
        /// </summary>
        public void SelectDevice(BluetoothDeviceInfo device)
        {
            _selectedDevice = device;
        }

        /// <summary>
        /// because on Android and WP we first have to prescan available devices list in order to find given adapter
        /// we're executing find device action before initalising i.e. checking if the adapter responds with OBD readings
        /// different result is expected when the adapter is not paired the first time the connection view is shown
        /// </summary>
        private async Task HandlePerPlatformConnection()
        {
            // On iPhone the paired list is used unfiltered, or, when a Wi-Fi host IP is
            // configured, replaced by one entry built from that IP and port. On other platforms
            // GetPairedOBDDevicesListAsync narrows the paired devices down to OBD candidates.
            if (GlobalVariables.CurrentPlatform == MobilePlatform.IPhone)
            {
                // on iOS we just show a list of BT-paired devices so user can choose and later the adapter is being
                // tested for valid AT Z response, no additional settings scanning like for Android and WP

                ProperNameDevices = new List<BluetoothDeviceInfo>();

                if (String.IsNullOrEmpty(GlobalVariables.WiFiHostIP))
                {
                    foreach (var p in _obdAdapter.GetInstance().PairedDevices)
                        ProperNameDevices.Add(p);
                }
                else
                    ProperNameDevices = new List<BluetoothDeviceInfo>
                    {
                        new BluetoothDeviceInfo(GlobalVariables.WiFiHostIP, GlobalVariables.WiFiHostPort)
                    };
            }
            else
                ProperNameDevices = await _btConnection.GetPairedOBDDevicesListAsync(_obdAdapter.GetInstance().PairedDevices);
        }

        /// <summary>
        /// Returns an action for the caller to act on; whenever a check point sees _cancel set, the
        /// flag is cleared, the Bluetooth connection closed and Canceled returned.
        /// </summary>
        public async Task<AutomaticConnectionAction> Run()
        {
            var actionResult = AutomaticConnectionAction.Canceled;

            // A cancel requested before Run starts consumes the flag here, so the following Run
            // proceeds normally.
            if (_cancel)
            {
                _cancel = false;

                _btConnection.CloseConnection();
                return AutomaticConnectionAction.Canceled;
            }

            _cancel = false;

            // Initial status uses the enum default, before any device count is known.
            NotifyPropertyChanged(new AutomaticConnectionState()
            {
                Text = AppResources.AutomaticConnectionPageTryingDevice,
                State = default(AutomaticConnectionStatus)
            });

            // Returns BluetoothOff before any device list is built or any adapter is touched.
            if (!_obdAdapter.GetInstance().IsBluetoothOn)
            {
                return AutomaticConnectionAction.BluetoothOff;
            }

            // Any running transmission is stopped through the app flow before adapters are probed.
            if (_obdTransmission.IsTransmissionRunning)
            {
                _appFlowProvider.StopDataCollection();
            }

            //if a device has been selected from list then try to initalize it
            if (_selectedDevice != null)
            {
                // The selected-device mode always reports progress as device 1 of 1.
                NotifyPropertyChanged(new AutomaticConnectionState()
                {
                    Text = AppResources.AutomaticConnectionPageTryingDevice,
                    State = AutomaticConnectionStatus.Connecting,
                    CurrentDevice = 1,
                    DevicesCount = 1
                });

                Logger.Append("automatic connection run in select device mode for: " + _selectedDevice.DisplayName + "(" + _selectedDevice.HostName + ")");

                // A user-chosen device gets the long initialisation timeout; scanned devices use
                // the normal one.
                AdapterInitalizationResult deviceResult =
                    await PerformAdapterInitalizationMultiTry(_selectedDevice, Configuration.AutomaticConnectionInitalizationTimeoutLong);
                if (_cancel)
                {
                    _cancel = false;

                    _btConnection.CloseConnection();
                    return AutomaticConnectionAction.Canceled;
                }

                // The action returned by SuccessConnection is not used here; Success is returned
                // unless a cancel arrives during it.
                if (deviceResult == AdapterInitalizationResult.Correct)
                {
                    await SuccessConnection(_selectedDevice);

                    if (_cancel)
                    {
                        _cancel = false;

                        _btConnection.CloseConnection();
                        return AutomaticConnectionAction.Canceled;
                    }

                    return AutomaticConnectionAction.Success;
                }
                else
                {
                    // Clearing the selection makes the next Run fall back to scanning the paired
                    // list.
                    _selectedDevice = null;
                }

                // Failure is returned only if no cancel arrived while the failed attempt was
                // finishing.
                if (_cancel)
                {
                    _cancel = false;

                    _btConnection.CloseConnection();
                    return AutomaticConnectionAction.Canceled;
                }

                return AutomaticConnectionAction.Failure;
            }

            // The list is rebuilt here, so devices removed by an earlier Run are included again.
            Logger.Append("bluetooth is ON, getting devices");

            //bt on, no paired devices
            if (_obdAdapter.GetInstance().PairedDevices.Count == 0)
            {
                // An empty list is assigned so consumers do not see candidates left over from a
                // previous run.
                ProperNameDevices = new List<BluetoothDeviceInfo>();
                return AutomaticConnectionAction.NoDevices;
            }
            else
            {
                //per platform initalization of device list
                await HandlePerPlatformConnection();

                // NoProperDevices means devices are paired but none survived the platform list
                // building.
                if (ProperNameDevices.Count == 0)
                {
                    return AutomaticConnectionAction.NoProperDevices;
                }

                Logger.Append("found devices count: " + ProperNameDevices.Count);

                if (_cancel)
                {
                    _cancel = false;

                    _btConnection.CloseConnection();
                    return AutomaticConnectionAction.Canceled;
                }

                //a single device on the list is tried directly
                if (ProperNameDevices.Count == 1)
                {
                    // A single candidate is tried directly, without the last-device and smart-name
                    // ordering used for several.
                    NotifyPropertyChanged(new AutomaticConnectionState()
                    {
                        Text = AppResources.AutomaticConnectionPageTryingDevice,
                        State = AutomaticConnectionStatus.Connecting,
                        CurrentDevice = 1,
                        DevicesCount = 1
                    });

                    AdapterInitalizationResult pairedDeviceResult =
                        await PerformAdapterInitalizationMultiTry(ProperNameDevices[0], Configuration.AutomaticConnectionInitalizationTimeout);

                    if (_cancel)
                    {
                        _cancel = false;

                        _btConnection.CloseConnection();
                        return AutomaticConnectionAction.Canceled;
                    }

                    if (pairedDeviceResult == AdapterInitalizationResult.Correct)
                    {
                        return await SuccessConnection(ProperNameDevices[0]);
                    }
                    else
                    {
                        return AutomaticConnectionAction.Failure;
                    }
                }
                else if (ProperNameDevices.Count > 1)
                {
                    // try_ is the 1-based index reported as CurrentDevice, and count is fixed
                    // before any removal so progress stays relative to the original total. With 4
                    // devices where the last successful one fails, try_ becomes 2 and the
                    // remaining 3 are reported as 2, 3 and 4 of 4.
                    var try_ = 1;
                    var count = ProperNameDevices.Count;

                    NotifyPropertyChanged(new AutomaticConnectionState()
                    {
                        Text = AppResources.AutomaticConnectionPageTryingDevice,
                        State = AutomaticConnectionStatus.Connecting,
                        CurrentDevice = 1,
                        DevicesCount = count
                    });

                    //last sucessfull device trying order
                    var deviceToTry = Settings.Read<BluetoothDeviceInfo>(SettingsKeys.LastSuccessDevice);
                    // The stored device is the one written by SuccessConnection on the last
                    // successful connection.
                    Logger.Append("Last successfully connected device was " + deviceToTry.DisplayName + " (" + deviceToTry.HostName + ")");

                    // Matching uses IsSameAs rather than reference equality, because the stored
                    // device and the list entries are separate objects.
                    var lastDevice = ProperNameDevices.Find(p => p.IsSameAs(deviceToTry));

                    if (lastDevice != null)
                    {
                        Logger.Append("And it is present on paired devices list");

                        AdapterInitalizationResult lastPairedDeviceResult =
                         await PerformAdapterInitalizationMultiTry(lastDevice, Configuration.AutomaticConnectionInitalizationTimeout);

                        if (_cancel)
                        {
                            _cancel = false;

                            _btConnection.CloseConnection();
                            return AutomaticConnectionAction.Canceled;
                        }

                        if (lastPairedDeviceResult == AdapterInitalizationResult.Correct)
                        {
                            return await SuccessConnection(lastDevice);
                        }
                        else
                        {
                            // The failed last device is removed so neither of the later groups
                            // tries it again, and counting continues from 2.
                            try_ = 2;

                            ProperNameDevices.Remove(lastDevice);
                        }
                    }
                    else
                    {
                        Logger.Append("And it is NOT present on paired devices list");
                    }

                    // Devices whose display name equals the smart adapter name are tried before
                    // all remaining devices.
                    if (ProperNameDevices.Any(p => p.DisplayName == OBDConsts.EcuSmartAdapterDisplayName))
                    {
                        Logger.Append("Smart adapter name compatible present on paired devices list");

                        // FindAll returns a separate list, so the loop does not walk
                        // ProperNameDevices while it is later modified.
                        var smarts = ProperNameDevices.FindAll(p => p.DisplayName == OBDConsts.EcuSmartAdapterDisplayName);

                        foreach (var deviceToSmartTry in smarts)
                        {
                            NotifyPropertyChanged(new AutomaticConnectionState()
                            {
                                Text = AppResources.AutomaticConnectionPageTryingDevice,
                                State = AutomaticConnectionStatus.Connecting,
                                CurrentDevice = try_,
                                DevicesCount = count
                            });

                            AdapterInitalizationResult pairedDeviceResult =
                                await PerformAdapterInitalizationMultiTry(deviceToSmartTry, Configuration.AutomaticConnectionInitalizationTimeout);

                            if (_cancel)
                            {
                                _cancel = false;

                                _btConnection.CloseConnection();

                                return AutomaticConnectionAction.Canceled;
                            }

                            if (pairedDeviceResult == AdapterInitalizationResult.Correct)
                            {
                                return await SuccessConnection(deviceToSmartTry);
                            }

                            try_++;
                        }

                        // Smart-named devices are removed after their group fails, so the final
                        // loop tries only the other devices.
                        ProperNameDevices.RemoveAll(p => p.DisplayName == OBDConsts.EcuSmartAdapterDisplayName);
                    }

                    // An exception thrown while testing the remaining devices ends this loop and
                    // falls through to Failure. Exceptions raised in the last-device or smart-name
                    // attempts above are outside this block and leave Run.
                    try
                    {
                        foreach (var deviceToTest in ProperNameDevices)
                        {
                            var state = new AutomaticConnectionState()
                            {
                                Text = AppResources.AutomaticConnectionPageTryingDevice,
                                State = AutomaticConnectionStatus.Connecting,
                                CurrentDevice = try_,
                                DevicesCount = count
                            };

                            NotifyPropertyChanged(state);

                            AdapterInitalizationResult pairedDeviceResult =
                                await PerformAdapterInitalizationMultiTry(deviceToTest, Configuration.AutomaticConnectionInitalizationTimeout);

                            if (_cancel)
                            {
                                _cancel = false;

                                _btConnection.CloseConnection();
                                return AutomaticConnectionAction.Canceled;
                            }

                            if (pairedDeviceResult == AdapterInitalizationResult.Correct)
                            {
                                return await SuccessConnection(deviceToTest);
                            }

                            try_++;
                        }
                    }
                    catch { }
                }
            }

            // Reached when every candidate failed, or when the list had no devices left after the
            // earlier groups.
            return AutomaticConnectionAction.Failure;
        }

        public void Cancel()
        {
            _cancel = true;
        }

        public void UnCancel()
        {
            _cancel = false;
        }

        /// <summary>
        /// Downloads device names, lowercases them and merges them into the stored name list
        /// without duplicates. For stored ["obdii"] and downloaded ["OBDII", "Vlink"], the stored
        /// list becomes ["obdii", "vlink"].
        /// </summary>
        public async Task UpdateOBDNames()
        {
            Logger.Append("[AutomaticConnectionProvider:UpdateOBDNames] called");
            if (!_downloadedNames)
            {
                // The flag is set before the download, so a failed download is not retried by
                // later calls on this instance.
                _downloadedNames = true;

                var state = new AutomaticConnectionState()
                {
                    Text = AppResources.AutomaticConnectionPageDownloadingNames
                };

                NotifyPropertyChanged(state);

                List<string> newNames = new List<string>();

                try
                {
                    var allNames = await _apiConnector.GetOBDDeviceNames();

                    foreach (var name in allNames)
                        newNames.Add(name.ToLower());
                }
                catch (Exception e)
                {
                    // On failure newNames stays empty, and the stored list is still read and
                    // written back unchanged.
                    Logger.Append("[AutomaticConnectionProvider:UpdateOBDNames] thrown", e);
                }

                var currentNames = Settings.Read<List<string>>(SettingsKeys.OBDDevicesNames);
                currentNames.AddRange(newNames);

                var merged = currentNames.Distinct().ToList();

                Settings.Write(SettingsKeys.OBDDevicesNames, merged);

                Logger.Append("[AutomaticConnectionProvider:UpdateOBDNames] success");
            }
        }

        /// <summary>
        /// Finalises an accepted device. Only for a user-selected classic adapter, a name not yet
        /// stored is added in lowercase locally and sent to the API. An API failure is ignored
        /// because the local list is already written. It then records the device as accepted and
        /// last successful, reads the available requests and reports success.
        /// </summary>
        private async Task<AutomaticConnectionAction> SuccessConnection(BluetoothDeviceInfo device)
        {
            if (_selectedDevice != null)
            {
                if (_deviceType == OBDDeviceType.OBD2Adapter)
                {
                    var storedNames = Settings.Read<List<string>>(SettingsKeys.OBDDevicesNames);

                    // Comparing lowercased names matches the lowercased entries written by
                    // UpdateOBDNames.
                    if (!storedNames.Contains(device.DisplayName.ToLower()))
                    {
                        storedNames.Add(device.DisplayName.ToLower());
                        Settings.Write(SettingsKeys.OBDDevicesNames, storedNames);

                        try
                        {
                            await _apiConnector.AddOBDDeviceName(device.DisplayName);
                        }
                        catch (Exception) { }
                    }
                }

                // The selection is cleared so the next Run scans again instead of retrying this
                // device.
                _selectedDevice = null;
            }

            AcceptedDevice = device;
            // Stored so that the next multi-device Run tries this device first.
            Settings.Write(SettingsKeys.LastSuccessDevice, device);

            // Requests the available OBD requests from the manager before success is reported.
            await _obdManager.ReadAvaliableRequests();

            NotifyPropertyChanged(new AutomaticConnectionState()
            {
                Text = device.DisplayName,
                State = AutomaticConnectionStatus.Success
            });

            return AutomaticConnectionAction.Success;
        }

        public string ConnectedDeviceName
        {
            get
            {
                // In Wi-Fi mode the connected name is the network SSID rather than an adapter
                // name.
                if (GlobalVariables.ApplicationMode == ApplicationMode.OBD_WiFi)
                {
                    return _deviceDataProvider.GetWiFiSSID();
                }
                else
                {
                    return AcceptedDevice.DisplayName;
                }
            }
        }

        /// <summary>
        /// Sends the adapter voltage request and accepts it only when the response is a
        /// voltage-read type with Correct status; on any other answer it closes the connection
        /// itself and returns false.
        /// </summary>
        private async Task<bool> PerformVoltageCheckOnConnectedAdapter()
        {
            var voltageResponse = await _obdManager.ImmediateRequest(OBDRequests.AdapterVoltageRead, 2000, 3);

            if (voltageResponse.Type == ObdDataType.AdapterVoltageRead && voltageResponse.Status == OBDInterpretedStatus.Correct)
            {
                return true;
            }
            else
            {
                Logger.Append("[AutomaticConnectionProvider:PerformVoltageCheckOnConnectedAdapter] voltage check failed");
                _btConnection.CloseConnection();
                return false;
            }
        }

        /// <summary>
        /// Only inspects a response already received; unlike the voltage and protocol checks it
        /// leaves the connection open, so the caller can retry after an "unable to connect" answer.
        /// </summary>
        private bool PerformRPMCheckOnConnectedAdapter(OBDInterpretedResponse rpmResponse)
        {
            if (rpmResponse.Type == ObdDataType.RPM && rpmResponse.Status == OBDInterpretedStatus.Correct)
            {
                return true;
            }
            else
            {
                Logger.Append("[AutomaticConnectionProvider:PerformRPMCheckOnConnectedAdapter] rpm check failed");
                return false;
            }
        }

        /// <summary>
        /// Asks for the current protocol and stores the raw answer in CurrentProtocol whenever the
        /// response type matches, even if the method later fails. Correct with a true value means
        /// the protocol is set. Correct with false, or CorrectButErroneous, leads to a
        /// SetProtocolAuto request. Any other outcome closes the connection and returns false.
        /// </summary>
        private async Task<bool> SetConnectedAdapterProtocol()
        {
            var protocolResponse = await _obdManager.ImmediateRequest(OBDRequests.GetProtocol, 2000, 3);

            Logger.Append("getProtocol answer type: " + protocolResponse.Type);
            // Value is cast to bool below, so a Protocol response is expected to carry a bool
            // value.
            Logger.Append("getProtocol answer value: " + protocolResponse.Value);

            if (protocolResponse.Type == ObdDataType.GetProtocol)
            {
                GlobalVariables.CurrentProtocol = protocolResponse.OriginalResponse;

                // Because && short-circuits, the bool cast is evaluated only for a Correct status.
                if (protocolResponse.Status == OBDInterpretedStatus.Correct && (bool)protocolResponse.Value)
                {
                    return true;
                }
                else if (protocolResponse.Status == OBDInterpretedStatus.Correct || protocolResponse.Status == OBDInterpretedStatus.CorrectButErroneous)
                {
                    // Reached for a Correct response with a false value or a CorrectButErroneous
                    // status; the adapter is asked to pick the protocol automatically.
                    var setProtocolResponse = await _obdManager.ImmediateRequest(OBDRequests.SetProtocolAuto, 2000, 3);

                    if (setProtocolResponse.Type == ObdDataType.SetProtocolAuto && setProtocolResponse.Status == OBDInterpretedStatus.Correct)
                    {
                        return true;
                    }
                }
            }

            // Every path that did not return true ends here with the connection closed.
            Logger.Append("[AutomaticConnectionProvider:SetConnectedAdapterProtocol] setting protocol failed");
            _btConnection.CloseConnection();
            return false;
        }

        /// <summary>
        /// CanConnectionProblem is returned when the AT Z answer contains "err", or after the
        /// retried RPM check fails with "unable to connect"; it leads to a message for the user
        /// instead of a plain failure.
        /// </summary>
        private enum AdapterInitalizationResult { Correct, Failed, CanConnectionProblem };

        /// <summary>
        /// Makes a single call to PerformAdapterInitalization; repeated connection attempts come
        /// only from the tries count passed to InitalizeConnectionAsync. On CanConnectionProblem it
        /// shows a message naming the device through the dispatcher adapter and still returns the
        /// result, so Run treats it as a failure.
        /// </summary>
        private async Task<AdapterInitalizationResult> PerformAdapterInitalizationMultiTry(BluetoothDeviceInfo device, int timeout)
        {
            var result = await PerformAdapterInitalization(device, timeout);

            if (result == AdapterInitalizationResult.CanConnectionProblem)
            {
                Logger.Append("showing can problems messagebox");

                _dispatcherAdapter.Invoke(() =>
                {
                    MessageBox.Show("",
                                    AppResources.EnableBluetoothPageCanProblemsPart1 + " " + device.DisplayName + " " + AppResources.EnableBluetoothPageCanProblemsPart2);
                });
            }

            return result;
        }

        /// <summary>
        /// Runs the whole probe for one device and returns Correct only when the chosen sequence
        /// completes without a cancel. Cancel checks return Failed without closing the link, and
        /// Run then closes it. Exceptions close the connection and are rethrown to the caller.
        /// </summary>
        private async Task<AdapterInitalizationResult> PerformAdapterInitalization(BluetoothDeviceInfo device, int timeout)
        {
            // Resetting first means a type left from an earlier smart attempt cannot carry over
            // into this device.
            _deviceType = OBDDeviceType.OBD2Adapter;

            try
            {
                Logger.Append("initalising connection with: " + device.DisplayName + ", " + device.ServiceName + ", " + device.HostName + ", " + device.HostAddress);

                int tries = Configuration.AutomaticConnectionInitalizationTries;
                // The configured tries count is passed to the Bluetooth layer, which decides how
                // many times to open the link within the timeout.
                var success = await _btConnection.InitalizeConnectionAsync(device, timeout, tries);

                if (success)
                {
                    //check here whether it is the new executor obd reader - just check whether the answer is SA + validation message, then obviously calling ATRV will fail
                    if (device.DisplayName == OBDConsts.EcuSmartAdapterDisplayName)
                    {
                        //connecting as SMART
                        SetAdapterType(OBDDeviceType.SmartAdapter);

                        // SetAdapterType has already switched the IoC registrations and the
                        // manager to the smart type, so the validation request below goes through
                        // the smart interpreter and transmission.
                        if (_cancel)
                        {
                            return AdapterInitalizationResult.Failed;
                        }

                        Logger.Append("connecting succeded, sending validation message");
                        //perform validation
                        var validationResponse = await _obdManager.ImmediateRequest(SARequests.Validate, 2000, 2);

                        // A validation status other than Correct falls out of the branches to the
                        // shared "connecting failed" path.
                        if (validationResponse.Status == OBDInterpretedStatus.Correct)
                        {
                            if (_cancel)
                            {
                                return AdapterInitalizationResult.Failed;
                            }

                            // The tag is taken from the static SADataInterpreter.VehicleTag after
                            // validation, and the event is raised regardless of application model.
                            AdapterTag = SADataInterpreter.VehicleTag;

                            if (VehicleTagRead != null)
                            {
                                VehicleTagRead(this, EventArgs.Empty);
                            }

                            // Unlike the classic path, the smart path closes the Bluetooth
                            // connection before reporting Correct.
                            _btConnection.CloseConnection();

                            // Marking the type as SmartAdapter makes SuccessConnection skip
                            // storing and uploading the device name.
                            _deviceType = OBDDeviceType.SmartAdapter;

                            return AdapterInitalizationResult.Correct;
                        }
                    }
                    else
                    {
                        //connecting as CLASSIC
                        SetAdapterType(OBDDeviceType.OBD2Adapter);

                        // The classic path registers the OBD interpreter and transmission before
                        // AT Z, so its answer is interpreted as an OBD reply.
                        Logger.Append("connecting succeded, sending AT Z");

                        if (_cancel)
                        {
                            return AdapterInitalizationResult.Failed;
                        }

                        //perform atz - note that it might end up with polish response since the XDC has not been disconnected to
                        var response = await _obdManager.ImmediateRequest(OBDRequests.SoftReset,
                            Configuration.AutomaticConnectionSoftResetTimeout,
                            Configuration.AutomaticConnectionSoftResetErrLimitFirst);

                        // Only a Correct AT Z status continues to the voltage check; any other
                        // status goes to the "err" test in the else branch.
                        if (response.Status == OBDInterpretedStatus.Correct)
                        {
                            Logger.Append("answer contained obd-like identifier");

                            if (_cancel)
                            {
                                return AdapterInitalizationResult.Failed;
                            }

                            //perform atrv
                            var voltageCheck = await PerformVoltageCheckOnConnectedAdapter();

                            // A failed voltage check has already closed the connection and ends at
                            // the shared failure path.
                            if (voltageCheck)
                            {
                                Logger.Append("device passed AT RV check");

                                //set protocol
                                if (_cancel)
                                {
                                    return AdapterInitalizationResult.Failed;
                                }

                                // The protocol step may store CurrentProtocol and send
                                // SetProtocolAuto; on failure it has already closed the
                                // connection.
                                var protocolCheck = await SetConnectedAdapterProtocol();

                                if (protocolCheck)
                                {
                                    Logger.Append("checking (and setting) protocol succeded");

                                    //wait 400 ms
                                    if (_cancel)
                                    {
                                        return AdapterInitalizationResult.Failed;
                                    }

                                    // A fixed 400 ms pause separates protocol setup from the first
                                    // RPM request, with cancel checks on both sides so a cancel
                                    // during the wait is seen.
                                    await Task.Delay(400);

                                    if (_cancel)
                                    {
                                        return AdapterInitalizationResult.Failed;
                                    }

                                    //ask for rpms
                                    var rpmResponse = await _obdManager.ImmediateRequest(OBDRequests.RPM,
                                        Configuration.AutomaticConnectionRPMTimeout, 3);

                                    // A correct RPM answer proves the adapter actually talks to
                                    // the vehicle, not only to the phone.
                                    if (PerformRPMCheckOnConnectedAdapter(rpmResponse))
                                    {
                                        Logger.Append("device passed RPM check");

                                        if (_cancel)
                                        {
                                            return AdapterInitalizationResult.Failed;
                                        }

                                        // The tag read does not affect the result; Correct is
                                        // returned whether or not a tag came back.
                                        await CheckoutAdapterTag();

                                        if (_cancel)
                                        {
                                            return AdapterInitalizationResult.Failed;
                                        }

                                        return AdapterInitalizationResult.Correct;
                                    }
                                    else
                                    {
                                        //at this point, if the answer for id request is unable to connect:
                                        //there are 2 options - classic obd device connected in 'parallel' xdc tpms wasn't released - and there's a hope!
                                        //second: user chose unfamliar bluetooth device, as f.e. my keyboard ;) so nothing worked
                                        //if other check would be negative aswell then "CanProblem dialog"

                                        if (rpmResponse.OriginalResponse.ToLower().Contains("unable to connect"))
                                        {
                                            // Only an RPM answer containing "unable to connect"
                                            // gets one retry; any other RPM failure goes straight
                                            // to the shared failure path.
                                            Logger.Append("adapter responded Unable To Connect for RPM request, retrying the check once");

                                            if (_cancel)
                                            {
                                                return AdapterInitalizationResult.Failed;
                                            }

                                            Logger.Append("first, atz request:");

                                            // The second AT Z uses the ErrLimitNext setting
                                            // instead of ErrLimitFirst.
                                            var response2 = await _obdManager.ImmediateRequest(OBDRequests.SoftReset,
                                                Configuration.AutomaticConnectionSoftResetTimeout,
                                                Configuration.AutomaticConnectionSoftResetErrLimitNext);

                                            if (response2.Status == OBDInterpretedStatus.Correct)
                                            {
                                                if (_cancel)
                                                {
                                                    return AdapterInitalizationResult.Failed;
                                                }

                                                Logger.Append("as first 01 0C failed, setting protocol explicitly");
                                                // The protocol is set explicitly before the second
                                                // RPM request, whatever the earlier GetProtocol
                                                // answer was.
                                                var setProtocolResponse = await _obdManager.ImmediateRequest(OBDRequests.SetProtocolAuto, 2000, 3);

                                                if (setProtocolResponse.Status == OBDInterpretedStatus.Correct)
                                                {
                                                    // The retry uses the RPM retry timeout instead of
                                                    // the first RPM timeout.
                                                    var retryRpmResponse = await _obdManager.ImmediateRequest(OBDRequests.RPM,
                                                        Configuration.AutomaticConnectionRPMRetryTimeout, 3);

                                                    if (PerformRPMCheckOnConnectedAdapter(retryRpmResponse))
                                                    {
                                                        Logger.Append("device passed RPM check");

                                                        if (_cancel)
                                                        {
                                                            return AdapterInitalizationResult.Failed;
                                                        }

                                                        await CheckoutAdapterTag();

                                                        if (_cancel)
                                                        {
                                                            return AdapterInitalizationResult.Failed;
                                                        }

                                                        return AdapterInitalizationResult.Correct;
                                                    }
                                                    else
                                                    {
                                                        if (rpmResponse.OriginalResponse.ToLower().Contains("unable to connect"))
                                                        {
                                                            return AdapterInitalizationResult.CanConnectionProblem;
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    Logger.Append("failed to explicitly set adapter protocol");
                                                    // Returns without reaching the shared failure path,
                                                    // so the connection is not closed here.
                                                    return AdapterInitalizationResult.Failed;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // The raw response is lowercased before the substring test, so "ERR"
                            // and "ERROR" both match.
                            if (response.OriginalResponse.ToLower().Contains("err"))
                            {
                                Logger.Append("adapter responded ERR for AT Z request");

                                return AdapterInitalizationResult.CanConnectionProblem;
                            }

                            // Logs the status and raw answer of a rejected AT Z that did not
                            // contain "err".
                            Logger.Append("connecting failed due to AT Z response status: " + response.Status + ", original response: " + response.OriginalResponse);
                        }
                    }
                }

                // Reached by every path that neither returned nor threw, including a failed
                // connect or validation and failed classic checks; the connection is closed before
                // Failed is returned.
                Logger.Append("connecting failed");
                _btConnection.CloseConnection();

                return AdapterInitalizationResult.Failed;
            }
            catch (Exception e)
            {
                // The connection is closed before the exception is rethrown, so the caller gets
                // the error with no link left open.
                Logger.Append("[AutomaticConnectionProvider:PerformAdapterInitalization] exception", e);
                _btConnection.CloseConnection();
                throw;
            }
        }

        /// <summary>
        /// Accepts the tag only when the response is marked available and Correct, and casts its
        /// value to string; otherwise AdapterTag keeps its previous value.
        /// </summary>
        private async Task CheckoutAdapterTag()
        {
            var adapterTagResponse = await _obdManager.ImmediateRequest(OBDRequests.AdapterTagRead,
                    2000, 3);

            if (adapterTagResponse.Avaliable && adapterTagResponse.Status == OBDInterpretedStatus.Correct)
            {
                AdapterTag = (string)adapterTagResponse.Value;

                Logger.Append("VEHICLE ADAPTER TAG: |" + AdapterTag + "|");

                if (ApplicationConfiguration.ApplicationModel == ApplicationModel.B2B)
                {
                    if (VehicleTagRead != null)
                    {
                        VehicleTagRead(this, EventArgs.Empty);
                    }
                }
            }
        }

        #region Helpers

        /// <summary>
        /// Raises the event on whichever thread calls it; unlike the CAN problem message, no
        /// dispatcher is involved.
        /// </summary>
        private void NotifyPropertyChanged(AutomaticConnectionState currentStatus)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, currentStatus);
            }
        }

        /// <summary>
        /// Forwards synchronizer progress as text built from the Status value followed by " % ",
        /// with no status or device fields set.
        /// </summary>
        private void _saSynchronizer_StatusChanged(object sender, EventArgs e)
        {
            var state = new AutomaticConnectionState()
            {
                Text = AppResources.ConnectionStatusSynchronizing + " " + _saSynchronizer.Status + " % "
            };

            NotifyPropertyChanged(state);
        }

        /// <summary>
        /// used to do dynamic binding between commonObdManager and SharedResources.IOBDTransmission
        /// 
        /// classes that perform transimssion: OBDManager, OBDTransmission
        /// interfaces: IOBDTransmission, IOBDManager (which inherits from IOBDTransmission)
        /// </summary>
        private void SetAdapterType(OBDDeviceType type)
        {
            // Unregistering first lets the Register calls below replace any existing mapping, so
            // later resolutions of IDataInterpreter and IOBDTransmission from SimpleIoc.Default
            // get a matching pair.
            if (SimpleIoc.Default.IsRegistered<IDataInterpreter>())
            {
                SimpleIoc.Default.Unregister<IDataInterpreter>();
            }

            if (SimpleIoc.Default.IsRegistered<IOBDTransmission>())
            {
                SimpleIoc.Default.Unregister<IOBDTransmission>();
            }

            // OBD2Adapter maps to the OBD interpreter and transmission; any other type maps to the
            // SA pair.
            if (type == OBDDeviceType.OBD2Adapter)
            {
                SimpleIoc.Default.Register<IDataInterpreter, OBDDataInterpreter>();
                SimpleIoc.Default.Register<IOBDTransmission, OBDTransmission>();
            }
            else
            {
                SimpleIoc.Default.Register<IDataInterpreter, SADataInterpreter>();
                SimpleIoc.Default.Register<IOBDTransmission, SATransmission>();
            }

            // The manager is told the type as well, so its requests match the newly registered
            // interpreter and transmission.
            _obdManager.SetAdapterType(type);
        }
        #endregion
    }
}
