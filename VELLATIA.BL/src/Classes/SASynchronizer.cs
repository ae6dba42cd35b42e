/*
 * Downloads stored frames from an adapter over Bluetooth and replays them through the
 * driving-analysis providers, splitting them into routes. Synchronize opens the connection and
 * reads the adapter's current frame id. It fetches the frames since the last synchronized one in
 * batches from GetRequestSeries, then builds a FullDataModel per frame, feeds the detectors and
 * providers, and closes a route at each gap over 15 minutes through AddNewSARoute. The last
 * synchronized frame id lives in Settings and advances per frame through NotifyNewFrame. Status
 * reports 0 to 50 while downloading and 50 to 100 while processing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using VELLATIA.BL.Interfaces;
using static VELLATIA.BL.Static.StaticClasses;
using VELLATIA.LocalizedResources.Resources;
using VELLATIA.Models;
using VELLATIA.Models.ApiModels;
using Resources = VELLATIA.BL.Static.Resources;

namespace VELLATIA.BL.Classes
{
    public class SASynchronizer : ISASynchronizer
    {
        private readonly IOBDManager _obdManager;
        private readonly IRouteManager _routeManger;
        private readonly IDriverAveragesProvider _driverAveragesProvider;
        private readonly IFuelConsumptionProvider _fuelConsumptionProvider;
        private readonly IEcoDrivingProvider _ecoDriving;
        private readonly IEngineBrakingDetector _engineBraking;
        private readonly IDataSendingController _dataSendingController;
        private readonly IEngineIdleDetector _engineIdle;
        private readonly IVehicleDataProvider _vehicleDataProvider;
        private readonly ISuddenAccelerationDetector _suddenAccelerationDetector;
        private readonly ISuddenBrakingDetector _suddenBreakingDetector;
        private readonly IBluetoothConnection _bluetoothConnection;


        /// <summary>
        /// Id of the last frame replayed; loaded in the constructor and written back under the same
        /// settings key that SetCurrentSAPackageNumber also writes, so whichever writes later wins.
        /// </summary>
        private long _saLastSynchronizedFrame;
        /// <summary>
        /// Both package counters are static, so every instance shares them; SACurrentPackage picks
        /// one by LiveDataMode.
        /// </summary>
        private static long _saCurrentPackage;
        private static long _saCurrentLiveModePackage;
        private int _status;
        /// <summary>
        /// Snapshot of the non-live counter taken at the start of Synchronize, restored by
        /// SetSyncFailed through the SACurrentPackage setter.
        /// </summary>
        private long _preSyncFrameId;

        public static long SACurrentPackage
        {
            get { return LiveDataMode ? _saCurrentLiveModePackage : _saCurrentPackage; }
            set
            {
                if (LiveDataMode)
                    _saCurrentLiveModePackage = value;
                else _saCurrentPackage = value;
            }
        }

        /// <summary>
        /// Always writes the non-live counter, whatever LiveDataMode is, and persists it
        /// immediately.
        /// </summary>
        public static void SetCurrentSAPackageNumber(long number)
        {
            _saCurrentPackage = number;
            Settings.Write(Resources.SettingsKeys.SALastSynchronizedFrame, number);
        }


        public static bool LiveDataMode { get; set; }
        public static bool NeedsUpdatePackageNumberToApi { get; set; }

        public event EventHandler StatusChanged;

        /// <summary>
        /// StatusChanged fires only when the value actually changes, so repeated identical progress
        /// values raise no event.
        /// </summary>
        public int Status
        {
            get { return _status; }
            private set
            {
                if (_status != value)
                {
                    _status = value;
                    StatusChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public SASynchronizer(IBluetoothConnection bluetoothConnection, IDriverAveragesProvider driverAveragesProvider,
            IOBDManager obdManager, IFuelConsumptionProvider fuelConsumptionProvider,
            IDataSendingController dataSendingController, IRouteManager routeManager, IEcoDrivingProvider ecoDriving,
            IEngineBrakingDetector engineBraking, IEngineIdleDetector engineIdle,
            IVehicleDataProvider vehicleDataProvider, ISuddenAccelerationDetector suddenAccelerationDetector,
            ISuddenBrakingDetector suddenBreakingDetector)
        {
            _bluetoothConnection = bluetoothConnection;
            _driverAveragesProvider = driverAveragesProvider;
            _fuelConsumptionProvider = fuelConsumptionProvider;
            _vehicleDataProvider = vehicleDataProvider;
            _suddenAccelerationDetector = suddenAccelerationDetector;
            _suddenBreakingDetector = suddenBreakingDetector;
            _engineIdle = engineIdle;
            _engineBraking = engineBraking;
            _dataSendingController = dataSendingController;
            _obdManager = obdManager;
            _routeManger = routeManager;
            _ecoDriving = ecoDriving;

            _saLastSynchronizedFrame = Settings.Read<long>(Resources.SettingsKeys.SALastSynchronizedFrame);

            NeedsUpdatePackageNumberToApi =
                Settings.Read<bool>(Resources.SettingsKeys.SANeedsCurrentFrameSync);
        }

        public void SaveStatus()
        {
            Settings.Write(Resources.SettingsKeys.SALastSynchronizedFrame, _saLastSynchronizedFrame);
            Settings.Write(Resources.SettingsKeys.SANeedsCurrentFrameSync, NeedsUpdatePackageNumberToApi);
        }

        public void NotifyNewFrame(SAInterpretedFrame newFrame)
        {
            _saLastSynchronizedFrame = newFrame.Id;
        }

        public void NotifySACurrentPackageRead(int package)
        {
            SACurrentPackage = package;
        }

        /// <summary>
        /// Splits the inclusive range from _saLastSynchronizedFrame to SACurrentPackage into
        /// requests of 100 ids each, plus one shorter request for any remainder. With last 5 and
        /// current 234 this gives 5–104, 105–204 and 205–234. The last synchronized id itself is
        /// requested again, and a range whose start exceeds its end yields an empty list.
        /// </summary>
        private List<OBDRequest> GetRequestSeries()
        {
            var retVal = new List<OBDRequest>();
            var requestCounter = 0;
            // -1 marks that no chunk is open; the check after the loop closes a partial chunk.
            long startPackageNumber = -1;
            for (var i = _saLastSynchronizedFrame; i <= SACurrentPackage; i++)
            {
                if (startPackageNumber == -1)
                    startPackageNumber = i;

                requestCounter++;

                if (requestCounter == 100)
                {
                    retVal.Add(Resources.SARequests.GetPackages(startPackageNumber, i));
                    requestCounter = 0;
                    startPackageNumber = -1;
                }
            }

            if (startPackageNumber != -1) retVal.Add(Resources.SARequests.GetPackages(startPackageNumber, SACurrentPackage));

            return retVal;
        }

        public async Task<bool> Synchronize()
        {
            try
            {
                _preSyncFrameId = _saCurrentPackage;

                // Clears distance-from-speed state so that no distance left from an earlier
                // session leaks into the replay.
                OBDManager.ResetDistanceFromSpeedComputing();
                Status = 0;

                // When the connection cannot be opened, control goes to the close-and-return-false
                // path below, without the failure dialog.
                if (await _bluetoothConnection.InitalizeConnectionAsync(AutomaticConnectionProvider.AcceptedDevice, 2500, 1))
                {
                    var response = await _obdManager.ImmediateRequest(Resources.SARequests.GetCurrentFrameId, 2000, 1, false);

                    if (response.Status != OBDInterpretedStatus.Correct)
                    {
                        return await SetSyncFailed();
                    }

                    NotifySACurrentPackageRead((int)response.Value);

                    // In live mode only the live counter is updated; no frames are fetched and
                    // SaveStatus is not called.
                    if (LiveDataMode)
                    {
                        Status = 100;
                        _bluetoothConnection.CloseConnection();
                        return true;
                    }

                    // With a negative last frame or a zero current package, nothing is downloaded,
                    // but the sync still completes and saves.
                    if (_saLastSynchronizedFrame >= 0 && SACurrentPackage > 0)
                    {
                        // At most one new frame is skipped without downloading; the same branch
                        // also moves the marker backwards if the adapter reports a lower id. For
                        // example, last 500 and current 10 gives 9 <= 500, so the marker becomes
                        // 10.
                        if (SACurrentPackage - 1 <= _saLastSynchronizedFrame)
                        {
                            _saLastSynchronizedFrame = SACurrentPackage;
                        }
                        else
                        {
                            // Used only as the denominator for the second half of the progress
                            // bar; with 200 frames, i = 100 gives Status 75.
                            var totalFrames = SACurrentPackage - _saLastSynchronizedFrame;

                            var series = GetRequestSeries();

                            var framesToSend = new List<SAInterpretedFrame>();

                            for (var j = 0; j < series.Count; j++)
                            {
                                // A single failed batch aborts the whole sync; the marker has not
                                // moved yet, so the next attempt starts from the same frame.
                                response = await _obdManager.ImmediateRequest(series[j], 2000, 7, false);

                                if (response.Status == OBDInterpretedStatus.Correct)
                                {
                                    foreach (SAInterpretedFrame item in (List<SAInterpretedFrame>)response.Value)
                                    {
                                        framesToSend.Add(item);
                                    }

                                    // Computed before j advances, so with 4 batches progress reads
                                    // 0, 12, 25 and 37, and the jump to 50 and above comes from
                                    // the processing loop.
                                    Status = (int)((j / (double)series.Count) * 50);
                                }
                                else
                                {
                                    return await SetSyncFailed();
                                }
                            }


                            Logger.Append("[SASynchronizer:Synchronize] extracted frame count is " + framesToSend.Count);

                            // Any route still in progress is ended before the replay starts
                            // creating its own routes.
                            await _routeManger.EndRoute(true, true);

                            _dataSendingController.Start();


                            _fuelConsumptionProvider.SetFuelType(_routeManger.GetSASynchronizationRouteVehicle().FuelTypeEnum);

                            var modelsToSend = new List<FullDataModel>();
                            // MaxValue means that no frame has been seen yet; subtracting it gives
                            // a negative span, so the first frame never triggers a route split.
                            var lastEndTime = DateTime.MaxValue;

                            var routeId = Guid.NewGuid();

                            var hadGpsFrame = false;
                            // Despite its name, this counts the frames with speed above zero, and
                            // AddNewSARoute compares that count against 10.
                            var hadNonZeroSpeed = 0;
                            int framesWithoutGpsFix = 0;

                            for (var i = 0; i < framesToSend.Count; i++)
                            {
                                var gpsData = new GpsData(framesToSend[i].AllData);

                                // A fix counts only with accuracy in (0, limit] and both
                                // coordinates non-zero.
                                if (gpsData.Accuracy <= Resources.Configuration.GpsAccuracyLimitInclusive && gpsData.Accuracy > 0 &&
                                    gpsData.Latitude != 0 && gpsData.Longitude != 0)
                                {
                                    if (!hadGpsFrame)
                                        hadGpsFrame = true;

                                    framesWithoutGpsFix = 0;
                                }
                                else
                                    framesWithoutGpsFix++;

                                // GPS data is marked old only after the first valid fix, once more
                                // than the configured number of consecutive frames lack one.
                                if (hadGpsFrame && framesWithoutGpsFix > Resources.Configuration.OBDPackagesBeforeGpsDataIsOld)
                                    gpsData.IsOld = true;

                                var apiData = new FullDataModel { ObdData = new ObdData() };

                                foreach (var element in framesToSend[i].OBDData)
                                {
                                    apiData.ObdData.SetPropertyValue(element);
                                    // Every OBD element fills the model and also updates the
                                    // driver averages, in frame order.
                                    _driverAveragesProvider.Update(element);
                                }

                                if (apiData.ObdData.Speed != null && apiData.ObdData.Speed > 0)
                                    hadNonZeroSpeed++;

                                _driverAveragesProvider.Update(gpsData);

                                apiData.DateTime = framesToSend[i].TimeStamp.ToUniversalTime();
                                apiData.GpsData = gpsData;

                                _engineIdle.Run(apiData.ObdData);
                                // The base engine load always comes from the first vehicle in the
                                // list.
                                await _engineBraking.Run(apiData.ObdData, _vehicleDataProvider.Vehicles[0].BaseEngineLoad);
                                _suddenBreakingDetector.Run(apiData.ObdData);
                                _suddenAccelerationDetector.Run(apiData.ObdData);
                                _ecoDriving.Update(apiData.ObdData);

                                apiData.EcoDrivingRoute = _ecoDriving.CurrentRouteScore.Value;
                                apiData.EcoDrivingDriver = _ecoDriving.OverallScore;


                                _fuelConsumptionProvider.Update(apiData.ObdData);
                                apiData.ObdData.FuelConsumptionData = _fuelConsumptionProvider.Data;
                                _routeManger.NewFuelConsumptionData(_fuelConsumptionProvider.Data);

                                // Across a gap of more than 15 minutes the distance is zeroed, so
                                // movement between the two recordings is not added to route
                                // totals.
                                if (lastEndTime != DateTime.MaxValue && apiData.DateTime.Subtract(lastEndTime).TotalMinutes > 15)
                                {
                                    Logger.Append($"[SASynchronizer:Synchronize] Decided to start new route due to difference between {lastEndTime} and {apiData.DateTime}");

                                    apiData.GpsData.LastTraveledMeters = 0;
                                }

                                _routeManger.IncrementSASynchronizedRouteData(gpsData.LastTraveledMeters, gpsData.Speed, framesToSend[i].TimeStamp);

                                // modelsToSend holds only the earlier frames here, because the
                                // current frame is added below. With frames at 10:00, 10:05 and
                                // 10:30, the first two become one route and the 10:30 frame opens
                                // the next one under a new id.
                                if (apiData.DateTime.Subtract(lastEndTime).TotalMinutes > 15)
                                {
                                    await AddNewSARoute(modelsToSend, routeId, hadGpsFrame, hadNonZeroSpeed);

                                    routeId = Guid.NewGuid();

                                    hadGpsFrame = false;
                                    hadNonZeroSpeed = 0;

                                    OBDManager.ResetDistanceFromSpeedComputing();
                                }

                                apiData.RouteId = routeId;

                                modelsToSend.Add(apiData);
                                lastEndTime = apiData.DateTime;

                                // Advances the in-memory marker per frame; it is persisted only by
                                // SaveStatus after the whole loop.
                                NotifyNewFrame(framesToSend[i]);

                                await Task.Run(() =>
                                {
                                    // Runs inside Task.Run, so StatusChanged may be raised off the
                                    // calling thread; i is read while the task is still awaited.
                                    Status = 50 + (int)(((double)i / totalFrames) * 50.0);
                                });
                            }


                            // Flushes the frames after the last split as the final route.
                            if (modelsToSend.Count > 0)
                                await AddNewSARoute(modelsToSend, routeId, hadGpsFrame, hadNonZeroSpeed);
                        }
                    }

                    Status = 100;
                    // Only a completed sync sets this flag; SaveStatus persists it.
                    NeedsUpdatePackageNumberToApi = true;
                    // Persists the marker and the flag only after every frame has been processed.
                    SaveStatus();
                    OBDManager.ResetDistanceFromSpeedComputing();
                    _bluetoothConnection.CloseConnection();
                    return true;
                }

                _bluetoothConnection.CloseConnection();

                return false;
            }
            catch (Exception ex)
            {
                // Any exception during the sync ends in the same failure path as a bad response.
                Logger.Append("[SASynchronizer:Synchronize] thrown", ex);

                return await SetSyncFailed();
            }
        }

        private async Task<bool> SetSyncFailed()
        {
            Debugger.Break();
            _bluetoothConnection.CloseConnection();

            // Puts the package counter back to the value from before the sync so that the next
            // attempt starts from it.
            SACurrentPackage = _preSyncFrameId;

            // Waits until the user closes the dialog; the result is always false.
            var result = await
                MessageBox.Show(AppResources.MessageBoxSmartAdapterSyncFailedTitle,
                    AppResources.MessageBoxSmartAdapterSyncFailedContent, "Ok", "");

            return false;
        }


        /// <summary>
        /// Sends a route only if more than 10 frames had non-zero speed; otherwise its frames are
        /// dropped. In both branches the list ends empty, and the averages and eco-driving state
        /// are reset, so the next route starts fresh.
        /// </summary>
        private async Task AddNewSARoute(List<FullDataModel> modelsToSend, Guid routeId, bool hadGpsFrame, int hadNonZeroSpeed)
        {
            if (hadNonZeroSpeed > 10)
            {
                Logger.Append(
                    $"[SASynchronizer:Synchronize] starting new route of {modelsToSend.Count} remaining packages, with id: {routeId}");

                // The route's start and end times come from the first and last queued models,
                // which are in time order.
                await
                    _routeManger.StartNewSASynchronizationRoute(routeId, modelsToSend[0].DateTime,
                        modelsToSend.Last().DateTime);

                // Sends models from the front one at a time and removes each after it is sent,
                // keeping the order and leaving the caller's list empty.
                while (modelsToSend.Count != 0)
                {
                    await _dataSendingController.AddNewFullDataModel(modelsToSend[0]);
                    modelsToSend.RemoveAt(0);
                }

                Logger.Append("[SASynchronizer:Synchronize] and ending that route");
                await _routeManger.EndRoute(true, true);
            }
            else
            {
                Logger.Append($"[SASynchronizer:Synchronize] route had {modelsToSend.Count} points, so not adding it");
                modelsToSend.Clear();
            }

            _driverAveragesProvider.StartForNewRoute();
            _ecoDriving.StartForNewRoute();
        }
    }
}
