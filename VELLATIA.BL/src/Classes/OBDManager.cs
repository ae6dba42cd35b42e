/*
 * Manages a live OBD connection and routes every reading it produces. The transmission and
 * interpreter are taken from the IoC container. Each reading the transmission raises is
 * interpreted and sorted by type: error codes, fuel type, SA frames, BeamNG GPS coordinates or a
 * plain value. Results go into the shared static ObdData and CurrentReadings, and a snapshot is
 * queued for sending. When a request queue finishes or a full SA frame arrives, a copy of ObdData
 * is run through the detectors, eco-driving and fuel consumption. Per-request fail counts decide
 * when a request is dropped, when the engine is judged off and when the connection is reported
 * lost; SetAdapterType, or StartTransmission calling it, must run before the transmission is used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VELLATIA.Adapters;
using VELLATIA.BL.Interfaces;
using VELLATIA.BL.Mocks;
using VELLATIA.BL.Static;
using static VELLATIA.BL.Static.Resources;
using static VELLATIA.BL.Static.StaticClasses;
using VELLATIA.LocalizedResources.Resources;
using VELLATIA.Models;
using VELLATIA.Models.ApiModels;
using GalaSoft.MvvmLight.Ioc;

namespace VELLATIA.BL.Classes
{
    /// <summary>
    /// Most of the reading state is static, so every instance and any static caller share the same
    /// ObdData, CurrentReadings, request lists and fail counts.
    /// </summary>
    public class OBDManager : IOBDManager, ITransmittableDevice
    {

        /// <summary>
        /// Selects the start path. StartTransmission polls OBDRequests for OBD2Adapter and sends
        /// the SARequests high-priority requests for any other type.
        /// </summary>
        public static OBDDeviceType DeviceType = OBDDeviceType.OBD2Adapter;
        /// <summary>
        /// Updated in place by the reading handler. Consumers receive a new ObdData built from it,
        /// not this instance: the sending controller and ComputeNewCycleData both do this.
        /// </summary>
        public static ObdData ObdData = new ObdData();
        public static OBDInterpretedResponse LastInterpretedReading = new OBDInterpretedResponse();
        /// <summary>
        /// Filled in the constructor with every OBDRequest reachable through
        /// OBDRequests.GetPropertyList.
        /// </summary>
        public static List<OBDRequest> UsedRequests = new List<OBDRequest>();
        /// <summary>
        /// Requests to poll repeatedly. The constructor builds them unfiltered and
        /// ReadAvaliableRequests replaces them. StartTransmission, RenewTransmission and
        /// RenewRequests load them into the transmission.
        /// </summary>
        public static List<OBDRequest> DesiredSpamRequests = new List<OBDRequest>();
        /// <summary>
        /// Only types present as keys here are tracked by ResolveRequestAvaliability. A count is
        /// raised on each failed reading and reset to zero by RenewRequests and by a
        /// connection-loss notification that has a subscriber.
        /// </summary>
        public static Dictionary<ObdDataType, int> DesiredSpamRequestsFailCounts = new Dictionary<ObdDataType, int>();

        /// <summary>
        /// Holds the last interpreted response per type, including each entry of SA frames.
        /// RequestAvaliability reads its Avaliable flag.
        /// </summary>
        public static volatile Dictionary<ObdDataType, OBDInterpretedResponse> CurrentReadings =
            new Dictionary<ObdDataType, OBDInterpretedResponse>();


        private readonly IFuelConsumptionProvider _fuelConsumptionProvider;


        private IOBDTransmission _obdTransmission;
        private IDataInterpreter _dataInterpreter;
        private DateTime _lastFullPackageTimestamp = new DateTime();
        private readonly IDataSendingController _dataSendingController;
        private readonly IDriverAveragesProvider _driverAveragesProvider;
        private readonly IAlertsProvider _alertsProvider;
        private readonly IVehicleDataProvider _vehicleDataProvider;
        private readonly IDispatcherAdapter _dispatcherAdapter;
        private readonly IEngineBrakingDetector _engineBrakingDetector;
        private readonly IEcoDrivingProvider _ecoDrivingProvider;
        private readonly ISuddenBrakingDetector _suddenBrakingDetector;
        private readonly ISuddenAccelerationDetector _suddenAccelerationDetector;
        private readonly IEngineIdleDetector _engineIdleDetector;
        private readonly IErrorCodesHandler _errorCodesHandler;

        /// <summary>
        /// Reads straight from the interpreter, which stays null until SetAdapterType has run.
        /// </summary>
        public SAInterpretedFrame CurrentSAFrame
        {
            get { return _dataInterpreter.CurrentFrame; }
        }

        /// <summary>
        /// Stores the collaborators and prepares the shared request lists before any transmission
        /// exists. Whether each PID is available is not known yet, so the desired list starts
        /// unfiltered.
        /// </summary>
        public OBDManager(IAlertsProvider alertsProvider,
            IFuelConsumptionProvider fuelConsumptionProvider, IDataSendingController dataSendingController,
            IDriverAveragesProvider driverAveragesProvider, IVehicleDataProvider vehicleDataProvider,
            IDispatcherAdapter dispatcherAdapter, IEngineBrakingDetector engineBrakingDetector,
            IEngineIdleDetector engineIdleDetector,
            IEcoDrivingProvider ecoDrivingProvider, ISuddenBrakingDetector suddenBreakingDetector,
            ISuddenAccelerationDetector suddenAccelerationDetector, IErrorCodesHandler errorCodesHandler)
        {
            _errorCodesHandler = errorCodesHandler;
            _engineBrakingDetector = engineBrakingDetector;
            _alertsProvider = alertsProvider;
            _fuelConsumptionProvider = fuelConsumptionProvider;
            _driverAveragesProvider = driverAveragesProvider;
            _vehicleDataProvider = vehicleDataProvider;
            _dispatcherAdapter = dispatcherAdapter;
            _ecoDrivingProvider = ecoDrivingProvider;
            _suddenBrakingDetector = suddenBreakingDetector;
            _suddenAccelerationDetector = suddenAccelerationDetector;
            _engineIdleDetector = engineIdleDetector;
            _dataSendingController = dataSendingController;

            DesiredSpamRequests = GetDesiredObdRequests();
            foreach (var request in DesiredSpamRequests)
            {
                // Indexer assignment, not Add, so a type that is already a key is reset to zero
                // instead of throwing.
                DesiredSpamRequestsFailCounts[request.OBDType] = 0;
            }

            foreach (var property in OBDRequests.GetPropertyList())
            {
                UsedRequests.Add((OBDRequest) property.GetValue(OBDRequests));
            }

            GlobalVariables.EngineTurnedOn = true;
        }


        public event EventHandler ObdDataRecieved;
        public event EventHandler FullPackageObdDataRecieved;
        public event EventHandler ObdRequestQueueFinished;
        public event EventHandler FuelTypeRecieved;
        public event EventHandler TransmissionLost;
        public event FuelConsumptionDataEventHandler NewOBDCycleData;

        /// <summary>
        /// Rebinds the manager to the transmission and interpreter that the container currently
        /// resolves. The type argument is only stored; the container registration decides which
        /// implementations are returned.
        /// </summary>
        public void SetAdapterType(OBDDeviceType type)
        {
            StaticClasses.Logger.Append(LogLevel.OBD, "[OBDManager:SetAdapterType] Setting adapter type to " + type);
            
            DeviceType = type;
            if (_obdTransmission != null)
            {
                // Handlers are detached before resolving again, because the container can hand
                // back the same instance. Subscribing again without this would make every reading
                // raise the handlers twice.
                _obdTransmission.RecievedDataChanged -= ObdTransmission_RecievedDataChanged;
                _obdTransmission.ObdTransmissionLost -= ObdTransmission_ObdTransmissionLost;
                _obdTransmission.RequestQueueFinished -= ObdTransmission_RequestQueueFinished;
            }

            _obdTransmission = SimpleIoc.Default.GetInstance<IOBDTransmission>();
            _dataInterpreter = SimpleIoc.Default.GetInstance<IDataInterpreter>();

            _obdTransmission.RecievedDataChanged += ObdTransmission_RecievedDataChanged;
            _obdTransmission.ObdTransmissionLost += ObdTransmission_ObdTransmissionLost;
            _obdTransmission.RequestQueueFinished += ObdTransmission_RequestQueueFinished;

            if (_obdTransmission == null)
            {
                System.Diagnostics.Debugger.Break();
            }
            Logger.Append(LogLevel.OBD, "[OBDManager:SetAdapterType] adapter on finish" + _obdTransmission);

        }


        /// <summary>
        /// Returns the distance covered since the previous call, treating speed as constant over
        /// the gap. If speed is in km/h, the result is in km. For example, 72 with 10 s elapsed
        /// gives 72/3600 = 0.02 per second, times 10 = 0.2. The first call after a reset only
        /// records the timestamp and returns 0. A null speed returns 0 and keeps the old base, so
        /// the next valid speed covers the whole gap.
        /// </summary>
        public static double
            GetLastTraveledDistanceFromSpeed(int? speed, DateTime timeStamp)
        {
            double result = 0;
            // default(DateTime) has Year 1, so this detects a base that was never set or was
            // cleared by ResetDistanceFromSpeedComputing.
            if (_distanceFromSpeedBase.Year == 1 || _distanceFromSpeedBase.Year == 0)
            {
                _distanceFromSpeedBase = timeStamp;
            }
            else if (speed != null)
            {
                TimeSpan ts = timeStamp.Subtract(_distanceFromSpeedBase);
                float s = speed.Value/3600f;
                result = ts.TotalSeconds*s;
                _distanceFromSpeedBase = timeStamp;
            }
            return result;
        }

        public static void ResetDistanceFromSpeedComputing()
        {
            _distanceFromSpeedBase = default(DateTime);
        }

        /// <summary>
        /// Handles one reading from the transmission. It is async void, so every failure must be
        /// caught here. sendObdData decides whether the finally block queues a snapshot of ObdData.
        /// </summary>
        private async void ObdTransmission_RecievedDataChanged(object sender, EventArgs e)
        {
            var sendObdData = false;
            try
            {
                // A Reconnect status restarts the link. The stop is awaited before the renewal, so
                // the transmission is not running when it is started again. Nothing is queued,
                // because sendObdData is still false.
                if (_obdTransmission.LastReading.Status == OBDResponseStatus.Reconnect)
                {
                    await StopTransmissionAsync();
                    // Transmission stopped due to error response.
                    await RenewTransmission();
                    return;
                }

                if (string.IsNullOrEmpty(_obdTransmission.LastReading.Response))
                {
                    // Transmission may be stoped due to manual transmission stop.
                    // In such case all of recieved responses from obd adapter buffer
                    // are passed with empty response value.
                    return;
                }

                // Set before interpretation, so every branch below queues a snapshot in the
                // finally block, including the early returns for error codes and fuel type. The
                // only exception is when an exception clears the flag.
                sendObdData = true;
                LastInterpretedReading = _dataInterpreter.Run(_obdTransmission.LastReading.Response,
                    _obdTransmission.LastReading.OriginalRequest);

                // Error codes go only to the error handler. They never reach ObdData,
                // CurrentReadings or the fail-count logic. GlobalVariables.Vehicle must be set
                // here.
                if (LastInterpretedReading.Type == ObdDataType.TroubleCodes || LastInterpretedReading.Type == ObdDataType.PendingErrorCode)
                {
                    await _errorCodesHandler.ErrorsRecieved(LastInterpretedReading, GlobalVariables.Vehicle.Id);
                    return;
                }


                // A null value falls back to FuelTypes.Unknown. The same type is pushed to alerts,
                // fuel consumption and the UI fields.
                if (LastInterpretedReading.Type == ObdDataType.FuelType || LastInterpretedReading.Type == ObdDataType.SAGetFuelType)
                {
                    FuelTypes type = FuelTypes.Unknown;
                    if (LastInterpretedReading.Value != null)
                        type = (FuelTypes) LastInterpretedReading.Value;
                    _alertsProvider.UpdateFuelType(type);
                    _fuelConsumptionProvider.SetFuelType(type);
                    UiHelpers.ViewDataCustomFields.UpdateFuelType(type);
                    
                    return;
                }

                // An SA frame carries many parameters at once. Each entry updates ObdData,
                // CurrentReadings and the driver averages. A full cycle computation then runs,
                // just as when an OBD2 request queue finishes.
                if (LastInterpretedReading.Type == ObdDataType.SAGetFrame)
                {
                    foreach (var response in (LastInterpretedReading.Value as SAInterpretedFrame)
                        .OBDData)
                    {
                        ObdData.SetPropertyValue(response.Type, (double) response.Value, response.Avaliable);
                        CurrentReadings[response.Type] = response;
                        _driverAveragesProvider.Update(response);
                    }
                    await NotifyFullPackageObdDataRecieved();
                    return;
                }

                // Frames are applied in list order, so for a repeated type the last frame's value
                // wins. The cycle is computed only when at least one frame arrived.
                if (LastInterpretedReading.Type == ObdDataType.SAGetFramesFromLast)
                {
                    var interpretedValue = LastInterpretedReading.Value as List<SAInterpretedFrame>;
                    foreach (var frame in interpretedValue)
                        foreach (var response in frame.OBDData)
                        {
                            ObdData.SetPropertyValue(response.Type, (double) response.Value, response.Avaliable);
                            CurrentReadings[response.Type] = response;
                            _driverAveragesProvider.Update(response);
                        }
                    if (interpretedValue.Count != 0)
                    {
                        await NotifyFullPackageObdDataRecieved();
                    }
                    return;
                }

                // These branches are taken only while the BeamNG GPS adapter is enabled. Otherwise
                // Lat and Lon fall through to the generic path below. Readings that did not
                // interpret correctly are dropped.
                if (LastInterpretedReading.Type == ObdDataType.Lat && BeamNGGpsAdapter.IsEnabled)
                {
                    // cannot pass raw value to ObdData class because LastReading.Value is in raw format
                    if (LastInterpretedReading.Status != OBDInterpretedStatus.Correct)
                        return;
                        
                    BeamNGGpsAdapter.UpdateLat((double)LastInterpretedReading.Value);
                    return;
                }

                if (LastInterpretedReading.Type == ObdDataType.Lon && BeamNGGpsAdapter.IsEnabled)
                {
                    // cannot pass raw value to ObdData class because LastReading.Value is in raw format
                    if (LastInterpretedReading.Status != OBDInterpretedStatus.Correct)
                        return;

                    BeamNGGpsAdapter.UpdateLon((double)LastInterpretedReading.Value);
                    return;
                }

                // Generic path. The value is stored first, and then the availability check runs,
                // which may remove the request or report a lost connection. Only after that are
                // CurrentReadings, the averages and the ObdDataRecieved event updated.
                ObdData.SetPropertyValue(LastInterpretedReading);
                
                await ResolveRequestAvaliability(_obdTransmission.LastReading, LastInterpretedReading);

                CurrentReadings[LastInterpretedReading.Type] = LastInterpretedReading;
                _driverAveragesProvider.Update(LastInterpretedReading);

                NotifyObdDataRecieved();
            }
            catch (Exception exception)
            {
                // A failed reading queues nothing, even if ObdData was already partly updated.
                sendObdData = false;
                Logger.Append("[OBDManager:RecievedDataChanged] failed because", exception);
                System.Diagnostics.Debugger.Break();
            }
            finally
            {
                // Runs after the early returns as well. Incognito mode suppresses all sending.
                if (sendObdData && !GlobalVariables.IncognitoMode)
                {
                    _dataSendingController.AddNewObdData(new ObdData(ObdData));
                }
            }
        }

        /// <summary>
        /// Called when the transmission finishes a pass over its request queue. On the first cycle
        /// _lastFullPackageTimestamp is still default, so no interval is logged. The cycle data is
        /// computed before subscribers of ObdRequestQueueFinished are told.
        /// </summary>
        private async void ObdTransmission_RequestQueueFinished(object sender, EventArgs e)
        {
            var currentCycleTimestamp = DateTime.Now;
            if (!_lastFullPackageTimestamp.Equals(default(DateTime)))
            {
                Logger.Append(LogLevel.OBD, "[OBDManager:RequestQueueFinished] time from last cycle: " +
                                            currentCycleTimestamp.Subtract(_lastFullPackageTimestamp)
                                                .TotalMilliseconds + "ms");
            }
            _lastFullPackageTimestamp = currentCycleTimestamp;
            await ComputeNewCycleData();
            Logger.Append(LogLevel.OBD,
                "[OBDManager:RequestQueueFinished] this cycle data: " + ObdData.ToString());
            Logger.Append(LogLevel.OBD,
                "Sudden acceleration: " + _suddenAccelerationDetector.SuddenAcceleration +
                "\r\nSudden braking: " + _suddenBrakingDetector.SuddenBreaking +
                "\r\nEngine idle: " + _engineIdleDetector.EngineIdle +
                "\r\nEngine braking: " + _engineBrakingDetector.EngineBraking);
            Logger.Append(LogLevel.OBD,
                "Sudden acceleration: " + _suddenAccelerationDetector.SuddenAcceleration +
                "\r\nSudden braking: " + _suddenBrakingDetector.SuddenBreaking +
                "\r\nEngine idle: " + _engineIdleDetector.EngineIdle +
                "\r\nEngine braking: " + _engineBrakingDetector.EngineBraking);
            NotifyObdRequestQueueFinished();
        }

        /// <summary>
        /// Every detector and provider gets the same copy, taken before the awaited engine-braking
        /// step. The fuel provider updates first, so the averages, ObdData.FuelConsumptionData and
        /// the NewOBDCycleData event all see the new fuel data. Alerts run last. Each call raises
        /// _fullRequestQueuesCounter, which RenewRequests uses.
        /// </summary>
        private async Task ComputeNewCycleData()
        {
            var data = new ObdData(ObdData);
            _fullRequestQueuesCounter++;
            _engineIdleDetector.Run(data);
            await _engineBrakingDetector.Run(data, GlobalVariables.Vehicle.BaseEngineLoad);
            _suddenAccelerationDetector.Run(data);
            _suddenBrakingDetector.Run(data);
            _ecoDrivingProvider.Update(data);
            _dataSendingController.AddNewEcoDrivingDriverValue(_ecoDrivingProvider.CurrentRouteScore.Value);
            _dataSendingController.AddNewEcoDrivingRouteValue(_ecoDrivingProvider.OverallScore);
            _fuelConsumptionProvider.Update(data);
            _driverAveragesProvider.Update(_fuelConsumptionProvider.Data);
            ObdData.FuelConsumptionData = _fuelConsumptionProvider.Data;
            NotifyNewOBDCycleData();
            _alertsProvider.Update();
            return;
        }

        /// <summary>
        /// The user-facing notification is marshalled through the dispatcher. A LostOBDConnection
        /// route event is then queued for sending.
        /// </summary>
        private async void ObdTransmission_ObdTransmissionLost(object sender, EventArgs e)
        {
            _dispatcherAdapter.Invoke(() => { NotifyObdConnectionLost(); });
            await _dataSendingController.AddNewEventRequest(
                new RouteEvent {Type = RouteEvents.LostOBDConnection.ToString()});
        }

        /// <summary>
        /// A type that was never read is not a key, so the indexer throws, and the catch turns
        /// that, like any other exception, into false.
        /// </summary>
        public static bool RequestAvaliability(ObdDataType type)
        {
            try
            {
                return CurrentReadings[type].Avaliable;
            }
            catch
            {
                return false;
            }
        }

        private void NotifyNewOBDCycleData()
        {
            if (NewOBDCycleData != null)
            {
                NewOBDCycleData.Invoke(this,
                    new NewOBDCycleDataEventArgs(_fuelConsumptionProvider.Data,
                        _ecoDrivingProvider.CurrentRouteScore));
            }
        }

        /// <summary>
        /// Starts from 11 fixed requests. When an availability list is given, a request is dropped
        /// if its PID is non-zero and not in the list; PID 0 requests are always kept. A null list
        /// keeps all 11, which is the case when GetAvaliableRequests failed.
        /// </summary>
        private List<OBDRequest> GetDesiredObdRequests(List<int> avaliability = null)
        {
            var list = new List<OBDRequest>
            {
                OBDRequests.CoolantTemp,
                OBDRequests.FuelLevel,
                OBDRequests.RPM,
                OBDRequests.AcceleratorD,
                OBDRequests.AdapterVoltageRead,
                OBDRequests.Speed,
                OBDRequests.FuelRate,
                OBDRequests.ShortFuelTrim,
                OBDRequests.LongFuelTrim,
                OBDRequests.AirFlow,
                OBDRequests.EngineLoad
            };

            if (avaliability != null)
            {
                for (var i = 0; i < list.Count; i++)
                {
                    if (list[i].PID != 0 && !avaliability.Contains(list[i].PID))
                    {
                        Logger.Append(list[i].OBDType + " is unavaliable", LogLevel.Any);
                        list.RemoveAt(i);
                        // RemoveAt shifts the next element into index i. Stepping back re-checks
                        // that slot, so no element is skipped.
                        i--;
                    }
                }
            }

            // GPS requests are added after filtering, so availability never removes them.
            if (BeamNGGpsAdapter.IsEnabled)
            {
                list.Add(OBDRequests.Lat);
                list.Add(OBDRequests.Lon);
            }

            return list;
        }

        private void NotifyObdDataRecieved()
        {
            if (ObdDataRecieved != null)
                ObdDataRecieved.Invoke(null, EventArgs.Empty);
        }

        private void NotifyFuelTypeRecieved()
        {
            if (FuelTypeRecieved != null)
                FuelTypeRecieved.Invoke(null, EventArgs.Empty);
        }

        /// <summary>
        /// The cycle is computed before the event fires, so subscribers see the updated fuel and
        /// eco-driving data.
        /// </summary>
        private async Task NotifyFullPackageObdDataRecieved()
        {
            await ComputeNewCycleData();

            if (FullPackageObdDataRecieved != null)
                FullPackageObdDataRecieved.Invoke(null, EventArgs.Empty);
        }

        private void NotifyObdRequestQueueFinished()
        {
            if (ObdRequestQueueFinished != null)
                ObdRequestQueueFinished.Invoke(null, EventArgs.Empty);
        }

        /// <summary>
        /// Counts and detectors are reset only when TransmissionLost has a subscriber. With no
        /// subscriber, the loss is only logged and the fail counts keep their values.
        /// </summary>
        private async Task NotifyObdConnectionLost()
        {
            if (TransmissionLost != null)
            {
                Logger.Append(LogLevel.OBD, "[OBDManager:NotifyObdConnectionLost] called");
                foreach (OBDRequest desiredSpamRequest in DesiredSpamRequests)
                {
                    DesiredSpamRequestsFailCounts[desiredSpamRequest.OBDType] = 0;
                }
                _engineBrakingDetector.Reset();
                _engineIdleDetector.Reset();
                _suddenAccelerationDetector.Reset();
                _suddenBrakingDetector.Reset();
                TransmissionLost.Invoke(null, EventArgs.Empty);
            }
            else
            {
                Logger.Append(LogLevel.OBD, "[OBDManager:NotifyObdConnectionLost] event was null");
            }
        }

        /// <summary>
        /// Acts only while the transmission is running and only for tracked types. RenewRequests is
        /// called on every tracked reading, success or not. A reading counts as a failure when
        /// either the raw response or its interpretation is not Correct.
        /// </summary>
        private async Task ResolveRequestAvaliability(OBDResponse response, OBDInterpretedResponse interpretedResponse)
        {
            if (_obdTransmission.IsTransmissionRunning)
            {
                var requestType = response.OriginalRequest.OBDType;


                if (DesiredSpamRequestsFailCounts.ContainsKey(requestType))
                {
                    RenewRequests();
                    if (response.Status != OBDResponseStatus.Correct || interpretedResponse.Status != OBDInterpretedStatus.Correct)
                    {
                        await RequestFailed(requestType);
                        await RequestFailCountCheck(requestType);
                    }
                }
            }
        }

        private int _fullRequestQueuesCounter;
        private bool _turnEngineOnMessageShowed;

        /// <summary>
        /// After more than 40 computed cycles, so on the 41st, the counter returns to 0. The full
        /// desired list is then reloaded, which puts back requests dropped after three failures,
        /// and every fail count is zeroed.
        /// </summary>
        private void RenewRequests()
        {
            if (_fullRequestQueuesCounter > 40)
            {
                _fullRequestQueuesCounter = 0;
                _obdTransmission.ClearSpamRequests();
                foreach (OBDRequest request in DesiredSpamRequests)
                {
                    _obdTransmission.AddSpamRequest(request);

                }
                foreach (var request in DesiredSpamRequests)
                {
                    DesiredSpamRequestsFailCounts[request.OBDType] = 0;
                }
            }
        }

        /// <summary>
        /// The caller has already checked that type is a key. The checks then pick one outcome. If
        /// no tracked request is still clean, the connection is lost. If only the voltage reading
        /// is still clean, the engine is judged off or the connection lost. Otherwise the engine is
        /// on.
        /// </summary>
        private async Task RequestFailed(ObdDataType type)
        {
            DesiredSpamRequestsFailCounts[type]++;

            if (CheckAllRequestsNoData())
            {
                await NotifyObdConnectionLost();
            }
            else if (CheckOnlyVoltageLeft())
            {
                // With no voltage value yet, nothing happens. With a value, below 13 means engine
                // off: 12.4 sets EngineTurnedOn false. A value of 13 or above means the connection
                // is reported lost: 13.8 does this.
                if (ObdData.AdapterVoltageRead != null)
                {
                    if (ObdData.AdapterVoltageRead.Value < 13)
                    {
                        GlobalVariables.EngineTurnedOn = false;
                        // The engine-off message is shown at most once per instance, because
                        // nothing here clears the flag.
                        if (_turnEngineOnMessageShowed)
                            return;
                        _turnEngineOnMessageShowed = true;
                        _dispatcherAdapter.Invoke(() => StaticClasses.MessageBox.Show(
                            AppResources.MessageBoxDetectedEngineTurnedOff, AppResources.MessageBoxEngineOffTitle));
                        GlobalVariables.EngineTurnedOn = false;
                    }
                    else
                    {
                        await NotifyObdConnectionLost();
                    }
                }
            }
            else
            {
                GlobalVariables.EngineTurnedOn = true;
            }
        }

        /// <summary>
        /// Detects if no requests have ever recieved proper data
        /// </summary>
        private bool CheckAllRequestsNoData()
        {
            foreach (var spamRequest in _obdTransmission.SpamRequestList)
            {
                if (DesiredSpamRequestsFailCounts.ContainsKey(((OBDRequest) spamRequest).OBDType) &&
                    DesiredSpamRequestsFailCounts[((OBDRequest) spamRequest).OBDType] == 0) return false;
            }
            return true;
        }

        /// <summary>
        /// Detects if engine is off
        /// </summary>
        private bool CheckOnlyVoltageLeft()
        {
            foreach (var request in _obdTransmission.SpamRequestList)
            {
                if (request.Interval > 3 && DesiredSpamRequestsFailCounts.ContainsKey(((OBDRequest) request).OBDType) &&
                    DesiredSpamRequestsFailCounts[((OBDRequest) request).OBDType] == 0 &&
                    ((OBDRequest) request).OBDType != ObdDataType.AdapterVoltageRead)
                    return false;
            }
            return DesiredSpamRequestsFailCounts[ObdDataType.AdapterVoltageRead] == 0;
        }

        /// <summary>
        /// Removal happens when the count equals exactly 3, so it triggers once per reset. The
        /// request stays out of polling until RenewRequests adds it back.
        /// </summary>
        private async Task RequestFailCountCheck(ObdDataType type)
        {
            if (DesiredSpamRequestsFailCounts[type] == 3)
            {
                bool last = false;
                // The count is taken before removal, because afterwards the list no longer shows
                // whether this was the last request.
                if (_obdTransmission.SpamRequestList.Count == 1)
                    last = true;
                _obdTransmission.RemoveSpamRequest(type);
                if (last == true)
                {
                    await NotifyObdConnectionLost();
                }
            }
        }

        /// <summary>
        /// Asks the vehicle which PIDs it supports, in three blocks, each with a 2500 ms timeout
        /// through the fast path. If the first block fails, it returns null, meaning no filtering.
        /// If the second block fails, it assumes 33–96. If the third block fails, it adds 65–96.
        /// Entries from the later blocks are offset: PID 5 in the second block becomes 37. Any
        /// exception also returns null.
        /// </summary>
        private async Task<List<int>> GetAvaliableRequests()
        {
            try
            {
                var list = new List<int>();

                OBDInterpretedResponse iresponse =
                    await ImmediateRequest(OBDRequests.PidAvaliability20, 2500, 0, true);

                if (iresponse.Status != OBDInterpretedStatus.Correct)
                    return null;

                list.AddRange(iresponse.Value as List<int>);

                iresponse =
                    await ImmediateRequest(OBDRequests.PidAvaliability40, 2500, 0, true);

                if (iresponse.Status != OBDInterpretedStatus.Correct)
                {
                    for (int i = 1; i <= 64; i++)
                    {
                        list.Add(i + 32); //64 PID's 
                    }
                }
                else
                {
                    foreach (int pid in iresponse.Value as List<int>)
                    {
                        list.Add(pid + 32); //+32 because of indexing range
                    }

                    iresponse =
                        await
                            ImmediateRequest(OBDRequests.PidAvaliability60, 2500, 0, true);

                    if (iresponse.Status != OBDInterpretedStatus.Correct)
                    {
                        for (int i = 1; i <= 32; i++)
                        {
                            list.Add(i + 64); //32 PID's 
                        }
                    }
                    else
                    {
                        foreach (int pid in iresponse.Value as List<int>)
                        {
                            list.Add(pid + 64); //+64 because of indexing range
                        }
                    }
                }

                return list;
            }
            catch (Exception ex)
            {
                Logger.Append("[OBDManager:GetAvaliableRequests] failed because", ex);
                return null;
            }
        }

        /// <summary>
        /// The new list takes effect only when StartTransmission, RenewTransmission or
        /// RenewRequests next loads it into the transmission.
        /// </summary>
        public async Task ReadAvaliableRequests()
        {
            var result = await GetAvaliableRequests();
            DesiredSpamRequests = GetDesiredObdRequests(result);
        }

        /// <summary>
        /// For OBD2 the transmission is created on demand and its spam list is rebuilt. Other
        /// device types need SetAdapterType to have run already. Error codes and fuel type are
        /// queued as high-priority requests first. On success, a vehicle model is ensured before
        /// the engine-braking detector reads it.
        /// </summary>
        public async Task<bool> StartTransmission()
        {
            if (DeviceType == OBDDeviceType.OBD2Adapter)
            {
                if (_obdTransmission == null)
                {
                    SetAdapterType(DeviceType);
                }

                // The list is cleared directly and refilled through AddSpamRequest, so requests
                // dropped after failures come back.
                _obdTransmission.SpamRequestList.Clear();
                foreach (OBDRequest request in DesiredSpamRequests)
                {
                    _obdTransmission.AddSpamRequest(request);
                }
            }

            if (DeviceType == OBDDeviceType.OBD2Adapter)
            {
                _obdTransmission.AddHighPriorityRequest(OBDRequests.TroubleCodes);
                _obdTransmission.AddHighPriorityRequest(OBDRequests.FuelType);
            }
            else
            {
                _obdTransmission.AddHighPriorityRequest(SARequests.GetErrorCodes);
                _obdTransmission.AddHighPriorityRequest(SARequests.GetFuelType);
            }
            bool success;
            success = await _obdTransmission.StartDataTransmission(AutomaticConnectionProvider.AcceptedDevice, 2);
            if (!success)
            {
                StaticClasses.Logger.Append(LogLevel.OBD, "[OBDManager:StartTransmission] failed to initiate data transmission");
                // The failure is reported through NotifyObdConnectionLost, which has an effect
                // only if TransmissionLost has a subscriber.
                await NotifyObdConnectionLost();
            }
            else
            {
                if (GlobalVariables.Vehicle == null)
                {
                    GlobalVariables.Vehicle = new VehicleModel();
                }
                _engineBrakingDetector.UpdateForCurrentVehicle();
            }

            return success;
        }

        /// <summary>
        /// Restarts after a Reconnect status without queuing the high-priority requests again. A
        /// failure goes through the transmission-lost handler, so a LostOBDConnection route event
        /// is also queued.
        /// </summary>
        private async Task<bool> RenewTransmission()
        {
            StaticClasses.Logger.Append(LogLevel.OBD, "[OBDManager:RenewTransmission] called");

            if (DeviceType == OBDDeviceType.OBD2Adapter)
            {
                if (_obdTransmission == null)
                {
                    SetAdapterType(DeviceType);
                }

                _obdTransmission.SpamRequestList.Clear();
                foreach (OBDRequest request in DesiredSpamRequests)
                {
                    _obdTransmission.AddSpamRequest(request);
                }
            }

            bool success;
            success = await _obdTransmission.StartDataTransmission(AutomaticConnectionProvider.AcceptedDevice, 2);
            if (!success)
            {
                StaticClasses.Logger.Append(LogLevel.OBD,
                    "[OBDManager:StartTransmission] failed to renew data transmission");
                ObdTransmission_ObdTransmissionLost(this, EventArgs.Empty);
            }
            else
            {
                if (GlobalVariables.Vehicle == null)
                {
                    GlobalVariables.Vehicle = new VehicleModel();
                }
                _engineBrakingDetector.UpdateForCurrentVehicle();
            }
            return success;
        }


        /// <summary>
        /// The base timestamp for GetLastTraveledDistanceFromSpeed. Default means no base is set
        /// yet.
        /// </summary>
        private static DateTime _distanceFromSpeedBase = default(DateTime);

        /// <summary>
        /// Detectors are reset before stopping. The task from StopDataTransmission is not awaited,
        /// so this returns before the stop completes.
        /// </summary>
        public void StopTransmission()
        {
            _engineBrakingDetector.Reset();
            _engineIdleDetector.Reset();
            _suddenAccelerationDetector.Reset();
            _suddenBrakingDetector.Reset();
            if (_obdTransmission != null)
            {
                _obdTransmission.StopDataTransmission();
            }
        }

        /// <summary>
        /// Same as StopTransmission but waits for the stop. The reconnect path needs this before
        /// renewing.
        /// </summary>
        public async Task StopTransmissionAsync()
        {
            _engineBrakingDetector.Reset();
            _engineIdleDetector.Reset();
            _suddenAccelerationDetector.Reset();
            _suddenBrakingDetector.Reset();
            if (_obdTransmission != null)
            {
                await _obdTransmission.StopDataTransmission();
            }
        }


        /// <summary>
        /// Replaces every request marked ReadsOnlyWhenSelected with those of the given types that
        /// carry the same flag; other types in the list are ignored. It does nothing before a
        /// transmission exists.
        /// </summary>
        public void UpdateVisibleParameterSet(List<ObdDataType> parameterList)
        {
            if (_obdTransmission == null)
            {
                return;
            }
            var lst = _obdTransmission.SpamRequestList.FindAll(p => ((OBDRequest) p).ReadsOnlyWhenSelected == true);
            foreach (var spamRequest in lst)
            {
                _obdTransmission.RemoveSpamRequest(((OBDRequest) spamRequest).OBDType);
            }

            foreach (var parameter in parameterList)
            {
                OBDRequest request = OBDRequests.GetByType(parameter);
                if (request.ReadsOnlyWhenSelected == true)
                {
                    _obdTransmission.AddSpamRequest(request);
                }
            }
        }

        /// <summary>
        /// The fast path ignores errLimit. Text responses are split on the first character of the
        /// end-of-message sign and blank pieces are removed. Only the last line is interpreted, so
        /// "A&lt;sign&gt;B&lt;sign&gt;" yields B. All-blank text gives an empty response for the
        /// request. Byte data is interpreted whole.
        /// </summary>
        public async Task<OBDInterpretedResponse> ImmediateRequest(OBDRequest request, int timeout = 2000,
            int errLimit = 3, bool fast = false)
        {
            OBDResponse response = null;
            if (fast)
                response = await _obdTransmission.ImmediateRequestFast(request, timeout);
            else
                response = await _obdTransmission.ImmediateRequest(request, timeout, errLimit);

            if (!request.IsByteData)
            {
                List<string> responseLines = response.Response.Split(Configuration.OBD2EndOfMessageSign.ToCharArray()[0]).ToList();
                responseLines.RemoveAll(line => line == "");
                if (responseLines.Count == 0)
                {
                    return OBDInterpretedResponse.GetEmpty(request);
                }

                Logger.Append("Passing " + responseLines.Last() + " to the interpreter", LogLevel.Any);

                return _dataInterpreter.Run(responseLines.Last(), request);
            }
            else
            {
                return _dataInterpreter.Run(response.Response, request);
            }
        }
    }
}
