/*
 * Buffers driving data in memory and on device storage, then uploads it to the API one item at a
 * time. The data covers route starts, events, OBD error codes, route summaries, has-GPS flags,
 * counter images and periodic GPS/OBD snapshots. GPS and OBD events from the injected interpreter
 * and OBD manager drive AddNewRoutePoint, which turns the shared _currentFullDataModel into
 * snapshots for the full-data queue service. Most Add…Request methods append to a Remaining* list,
 * call SendAllData and then persist that list. SendAllData drains the queues recursively in a
 * fixed priority order, with _sendingLock marking a running chain, while _savingNonSentData makes
 * producers drop new data during SaveNonSentData. LoadData fills the lists, Start enables queueing
 * of snapshots, and UpdateReferences supplies the OBD manager that smart-adapter points read.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using VELLATIA.Adapters;
using VELLATIA.BL.Interfaces;
using VELLATIA.BL.Static;
using VELLATIA.BL.Static.Extensions;
using static VELLATIA.BL.Static.Resources;
using static VELLATIA.BL.Static.StaticClasses;
using VELLATIA.Models;
using VELLATIA.Models.ApiModels;
using VELLATIA.Models.CustomExceptions;
using GalaSoft.MvvmLight.Ioc;
using TimeoutException = VELLATIA.Models.CustomExceptions.TimeoutException;

namespace VELLATIA.BL.Classes
{
    /// <summary>
    /// State is per instance, but the static _this lets CurrentFullDataModelAccesor reach only the
    /// most recently constructed controller, so with more than one instance the accessor reads the
    /// last one built.
    /// </summary>
    public class DataSendingController : IDataSendingController
    {

        /// <summary>
        /// Set by the constructor to the newest instance. CurrentFullDataModelAccesor dereferences
        /// it, so reading the accessor before any controller is constructed throws
        /// NullReferenceException.
        /// </summary>
        static DataSendingController _this;

        /// <summary>
        /// True while a SendAllData chain holds the send lock; SendAllData clears it again on each
        /// of its exit paths.
        /// </summary>
        public bool SendingData { get { return _sendingLock; } }

        /// <summary>
        /// Send lock for SendAllData. Only a call with firstCall true sets it, after the skip
        /// checks; nested calls never test it and run under the lock their first call took.
        /// Volatile keeps the latest value visible to other threads.
        /// </summary>
        volatile bool _sendingLock;
        /// <summary>
        /// False until Start is called. While false, AddNewRoutePoint still refreshes the live GPS
        /// data but queues nothing, and AddNewFullDataModel drops its model.
        /// </summary>
        bool _dataStoringAllowed;
        private readonly IFullDataQueueService _fullDataQueueService;
        private readonly IDataStorer _dataStorer;
        private readonly ICommonApiConnector _apiConnector;
        private readonly IInternetConnectionTypeRecognizer _intrenetConnectionTypeRecognizer;
        private readonly IDispatcherAdapter _dispatcherAdapter;
        private readonly IBlobAdapter _blobAdapter;
        private readonly IGpsInterpreter _gpsInterpreter;
        private readonly IAlertsProvider _alertsProvider;
        /// <summary>
        /// Assigned by UpdateReferences, not by the constructor. GetCurrentFullDataModel reads its
        /// CurrentSAFrame for smart-adapter devices, so that path needs UpdateReferences to have
        /// run first.
        /// </summary>
        private IOBDManager _obdManager;
        bool _previousAccurate;

        /// <summary>
        /// In-memory send queues, each drained from index 0 by SendAllData and written to device
        /// storage by the Save* calls. They stay null until LoadData, ClearAllData or a successful
        /// upload in SendUnexpectedErrorData assigns them.
        /// </summary>
        public List<Route> RemainingRoutes { get; private set; }
        public List<RouteEvent> RemainingEvents { get; private set; }
        public List<OBDErrorCode> RemainingErrorCodes { get; private set; }
        /// <summary>
        /// Filled by AddNewPhotoRequest and persisted, but SendAllData has no step for this list;
        /// apart from LoadData it is emptied only by ClearAllData or after its file is uploaded in
        /// SendUnexpectedErrorData.
        /// </summary>
        public List<CounterImage> RemainingCounterImages { get; private set; }
        public List<RouteDataModel> RemainingRoutesData { get; private set; }
        public List<Guid> RemainingRoutesToSetHasGpsData { get; private set; }
        /// <summary>
        /// Exposes the full-data queue service itself; SendAllData reads the package count through
        /// this property.
        /// </summary>
        public IFullDataQueueService RemainingPackages { get { return _fullDataQueueService; } }
        /// <summary>
        /// Raised through the dispatcher by RaiseSyncStatusChanged, after each item leaves a queue
        /// and whenever a SendAllData call reaches its normal end.
        /// </summary>
        public event EventHandler SynchronizationStasusChanged;
        public FullDataModel CurrentFullDataModel { get { return _currentFullDataModel; } }
        /// <summary>
        /// Returns the live model object held by _this, so readers see later field writes made by
        /// the producers.
        /// </summary>
        public static FullDataModel CurrentFullDataModelAccesor { get { return _this._currentFullDataModel; } }
        /// <summary>
        /// Live model that producers write into piece by piece: AddNewObdData, the eco-driving
        /// setters and AddNewRoutePoint for GpsData. GetCurrentFullDataModel builds a separate
        /// snapshot from it for the queue. LoadData replaces it with one whose GpsData is null.
        /// </summary>
        FullDataModel _currentFullDataModel = new FullDataModel();
        /// <summary>
        /// Snapshots taken while GlobalVariables.AddingPointsToRouteAllowed is false.
        /// AddNewRouteRequest gives those without a route id the new route's id and moves them to
        /// the queue; RouteEndByUserOccured discards them.
        /// </summary>
        List<FullDataModel> _awaitingFullDataModels = new List<FullDataModel>();
        /// <summary>
        /// Makes the GPS-triggered and OBD-triggered calls of AddNewRoutePoint run their checks,
        /// counter update and snapshot one at a time.
        /// </summary>
        object _newPointLock = new object();
        /// <summary>
        /// True while SaveNonSentData runs. The Add* methods other than AddNewFullDataModel, the
        /// has-GPS setters, AddNewRoutePoint and SendAllData check it and return early, so data
        /// arriving during a save is dropped rather than queued.
        /// </summary>
        volatile bool _savingNonSentData = false;
        /// <summary>
        /// Guards the body of GetCurrentFullDataModel. AddNewRoutePoint calls it while holding
        /// _newPointLock, so the two locks are always taken in that order.
        /// </summary>
        private object lockObject = new object();

        /// <summary>
        /// Stores the services and subscribes to alert and GPS events at once, before LoadData has
        /// filled the Remaining* lists. The OBD manager is not taken here but through
        /// UpdateReferences.
        /// </summary>
        public DataSendingController(IFullDataQueueService fullDataQueueService, ICommonApiConnector apiConnector,
            IInternetConnectionTypeRecognizer intrenetConnectionTypeRecognizer, IDataStorer dataStorer,
            IDispatcherAdapter dispatcherAdapter, IBlobAdapter blobAdapter,
            IGpsInterpreter gpsInterpreter, IAlertsProvider alertsProvider)
        {
            _alertsProvider = alertsProvider;
            _fullDataQueueService = fullDataQueueService;
            _apiConnector = apiConnector;
            _intrenetConnectionTypeRecognizer = intrenetConnectionTypeRecognizer;
            _dataStorer = dataStorer;
            _dispatcherAdapter = dispatcherAdapter;
            _gpsInterpreter = gpsInterpreter;
            _blobAdapter = blobAdapter;
            _alertsProvider.PropertyChanged += _alertsProvider_PropertyChanged;
            _gpsInterpreter.NewData += _gpsInterpreter_NewData;
            _this = this;
        }

        /// <summary>
        /// Restores the unsent lists from device storage. With no personal code stored, every list
        /// starts empty and storage is not read. Each list is read in its own try block. On a read
        /// failure the user is prompted: a result whose Button is 1 replaces that list with an
        /// empty one, and any other result rethrows. The outer catch logs and rethrows again, so
        /// LoadData ends with that exception.
        /// </summary>
        public async Task LoadData()
        {
            try
            {
                // Starts a fresh live model with empty OBD data and no GPS data; GpsData remains
                // null until AddNewRoutePoint stores the first accurate fix.
                _currentFullDataModel = new FullDataModel() { ObdData = new ObdData(), GpsData = null};

                // Only whether the personal code is present is logged, not its value.
                var personalData = Settings.Read<string>(SettingsKeys.PersonalCode);
                Logger.Append("[DataSendingController:Constructor] personal code read: " + (string.IsNullOrEmpty(personalData) ? "empty" : "present"), LogLevel.Any);

                if (string.IsNullOrEmpty(personalData))
                {
                    RemainingRoutes = new List<Route>();
                    RemainingRoutesData = new List<RouteDataModel>();
                    RemainingEvents = new List<RouteEvent>();
                    RemainingErrorCodes = new List<OBDErrorCode>();
                    RemainingRoutesData = new List<RouteDataModel>();
                    RemainingCounterImages = new List<CounterImage>();
                    RemainingRoutesToSetHasGpsData = new List<Guid>();
                    return;
                }

                Logger.Append("[DataSendingController:Constructor] Restoring data from isolated storage: ", LogLevel.Any);


                try
                {
                    RemainingRoutes = await _dataStorer.GetRoutesAsync();
                    Logger.Append("[DataSendingController:Constructor] Routes count: " + RemainingRoutes.Count, LogLevel.Any);
                }
                catch (Exception ex)
                {
                    Logger.Append("[DataSendingController:Constructor] thrown on GetRoutesAsync", ex);
                    // Awaiting the prompt suspends loading until the user answers; the same prompt
                    // pattern repeats for events, error codes, route data and the has-GPS list
                    // below.
                    var showResult = await MessageBox.Show("Data error",
                        "Error occured during reading unsent routes from internal storage. Proceeding to launch the application may result in data loss. Do you want to continue?",
                        "Yes", "No");
                    if (showResult.Button == 1)
                    {
                        RemainingRoutes = new List<Route>();
                    }
                    else
                    {
                        throw;
                    }
                }

                try
                {
                    RemainingEvents = await _dataStorer.GetRouteEventsAsync();
                    Logger.Append("[DataSendingController:Constructor] Events count: " + RemainingEvents.Count, LogLevel.Any);
                }
                catch (Exception ex)
                {
                    Logger.Append("[DataSendingController:Constructor] thrown on GetRouteEventsAsync", ex);
                    var showResult = await MessageBox.Show("Data error",
                        "Error occured during reading unsent events data from internal storage. Proceeding to launch the application may result in data loss. Do you want to continue?",
                        "Yes", "No");
                    if (showResult.Button == 1)
                    {
                        RemainingEvents = new List<RouteEvent>();
                    }
                    else
                    {
                        throw;
                    }
                }         

                try
                {
                    RemainingErrorCodes = await _dataStorer.GetErrorCodesAsync();
                    Logger.Append("[DataSendingController:Constructor] Error codes count: " + RemainingErrorCodes.Count, LogLevel.Any);
                }
                catch (Exception ex)
                {
                    Logger.Append("[DataSendingController:Constructor] thrown on GetErrorCodesAsync", ex);
                    var showResult = await MessageBox.Show("Data error",
                        "Error occured during reading unsent error codes from internal storage. Proceeding to launch the application may result in data loss. Do you want to continue?",
                        "Yes", "No");
                    if (showResult.Button == 1)
                    {
                        RemainingErrorCodes = new List<OBDErrorCode>();
                    }
                    else
                    {
                        throw;
                    }
                }

                try
                {
                    RemainingRoutesData = await _dataStorer.GetRoutesDataAsync();
                    Logger.Append("[DataSendingController:Constructor] Routes data count: " + RemainingRoutesData.Count, LogLevel.Any);
                }
                catch (Exception ex)
                {
                    Logger.Append("[DataSendingController:Constructor] thrown on GetRoutesDataAsync", ex);
                    var showResult = await MessageBox.Show("Data error",
                        "Error occured during reading unsent routes data from internal storage. Proceeding to launch the application may result in data loss. Do you want to continue?",
                        "Yes", "No");
                    if (showResult.Button == 1)
                    {
                        RemainingRoutesData = new List<RouteDataModel>();
                    }
                    else
                    {
                        throw;
                    }
                }

                try
                {
                    // Unlike the other lists, a failure here shows no prompt.
                    // RemainingCounterImages then keeps whatever value it had before, or an
                    // empty list on a first load.
                    RemainingCounterImages = await _dataStorer.GetCounterImagesAsync();
                    Logger.Append("[DataSendingController:Constructor] Routes counter images count: " + RemainingCounterImages.Count, LogLevel.Any);
                }
                catch (Exception ex)
                {
                    Logger.Append("[DataSendingController:Constructor] thrown on GetCounterImagesAsync", ex);
                    if (RemainingCounterImages == null)
                    {
                        RemainingCounterImages = new List<CounterImage>();
                    }
                }

                try
                {
                    RemainingRoutesToSetHasGpsData = await _dataStorer.GetRoutesToSetHasGpsData();
                    Logger.Append("[DataSendingController:Constructor] Routes to set has gps data count: " + RemainingRoutesToSetHasGpsData.Count, LogLevel.Any);
                }
                catch (Exception ex)
                {
                    Logger.Append("[DataSendingController:Constructor] thrown on GetRoutesToSetHasGpsData", ex);
                    var showResult = await MessageBox.Show("Data error",
                        "Error occured during reading routes gps avaliability data from internal storage. Proceeding to launch the application may result in data loss. Do you want to continue?",
                        "Yes", "No");
                    if (showResult.Button == 1)
                    {
                        RemainingRoutesToSetHasGpsData = new List<Guid>();
                    }
                    else
                    {
                        throw;
                    }
                }

                // The queued package count is only logged here; nothing later depends on it.
                try
                {
                    // Wait(3000) blocks the calling thread for up to three seconds instead of
                    // awaiting; on timeout the count is reported as timed out and loading finishes
                    // normally.
                    var task = _fullDataQueueService.GetCount();
                    if (task.Wait(3000))
                    {
                        Logger.Append("[DataSendingController:Constructor] Packages count: " + task.Result, LogLevel.Any);
                    }
                    else
                    {
                        Logger.Append("[DataSendingController:Constructor] Packages count reading timed out", LogLevel.Any);
                    }
                }
                catch (TimeoutException ex)
                {
                    Logger.Append("[DataSendingController:Constructor] timeout thrown on getting packages", ex);
                    Debugger.Break();
                }
                catch (Exception ex)
                {
                    Logger.Append("[DataSendingController:Constructor] thrown on getting packages", ex);
                    Debugger.Break();
                }
            }
            catch (Exception ex)
            {
                Logger.Append("[DataSendingController:Constructor] thrown", ex);
                throw;
            }
        }
   
        /// <summary>
        /// Called when the user ends a route. It asks the queue service to enqueue its current
        /// package and discards the snapshots still waiting for a route id.
        /// </summary>
        public void RouteEndByUserOccured()
        {
            _fullDataQueueService.EnqueueCurrentPackage();
            _awaitingFullDataModels.Clear();
        }

        /// <summary>
        /// Empties every in-memory list and the package queue, then deletes the stored files
        /// through ClearAllFiles. Memory is reset before the deletion is awaited, so if
        /// ClearAllFiles throws, memory is already empty.
        /// </summary>
        public async Task ClearAllData()
        {
            RemainingRoutes = new List<Route>();
            RemainingRoutesData = new List<RouteDataModel>();
            RemainingEvents = new List<RouteEvent>();
            RemainingErrorCodes = new List<OBDErrorCode>();
            RemainingRoutesData = new List<RouteDataModel>();
            RemainingCounterImages = new List<CounterImage>();
            RemainingRoutesToSetHasGpsData = new List<Guid>();
            _fullDataQueueService.Clear();
            await _dataStorer.ClearAllFiles();
        }

        /// <summary>
        /// Attaches to the OBD manager's two events. The log line accepts null, but the
        /// subscriptions need a non-null manager. Handlers attached to an earlier manager stay
        /// attached, and calling this twice with the same manager makes each handler run twice per
        /// event.
        /// </summary>
        public void UpdateReferences(IOBDManager obdManager)
        {
            Logger.Append("[DataSendingController:UpdateReferences] called with: " + (obdManager == null ? "null" : obdManager.ToString()), LogLevel.Any);
            _obdManager = obdManager;
            _obdManager.ObdRequestQueueFinished += ObdRequestQueueFinished;
            _obdManager.FullPackageObdDataRecieved += _obdManager_FullPackageObdDataRecieved;
        }

        /// <summary>
        /// Async void handler, so the raiser cannot observe exceptions thrown after its first
        /// await. For the three alert property names it records a route event only when the alert
        /// is now on. The change back to off records nothing, and other property names are ignored.
        /// </summary>
        async void _alertsProvider_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case PropertyChangedNames.NotificationTemperatureHigh:
                    {
                        if (_alertsProvider.TemperatureTooHigh)
                        {
                            await AddNewEventRequest(new RouteEvent { Type = RouteEvents.HighTemperature.ToString() });
                        }
                    }
                    break;
                case PropertyChangedNames.NotificationRPMHigh:
                    {
                        if (_alertsProvider.RpmTooHigh)
                        {
                            await AddNewEventRequest(new RouteEvent { Type = RouteEvents.HighRPM.ToString() });
                        }
                        break;
                    }
                case PropertyChangedNames.NotificationHighRPMStanding:
                    {
                        if (_alertsProvider.RpmStandingTooHigh)
                        {
                            await AddNewEventRequest(new RouteEvent { Type = RouteEvents.HighRPMVehicleStanding.ToString() });
                        }
                        break;
                    }
            }

        }

        //does not need obd data
        public async Task SetCurrentRouteHasGps()
        {
            // All five conditions must hold. HasGpsData is set to true below, so later GPS points
            // for the same route data fail this check and do not queue the id again.
            if (GlobalVariables.CurrentRouteData != null
                && RouteManager.NewRouteStarted && !Guid.Empty.Equals(GlobalVariables.CurrentRouteData.RouteId)
                && !GlobalVariables.CurrentRouteData.HasGpsData && GlobalVariables.AddingPointsToRouteAllowed)
            {
                if (GlobalVariables.CurrentRouteData == null)
                {
                    return;
                }
                if (Guid.Empty.Equals(GlobalVariables.CurrentRouteData.RouteId))
                {
                    Logger.Append(LogLevel.Data, "[DataSendingController.SetCurrentRouteHasGps] will not set as this is " + GlobalVariables.CurrentRouteData.RouteId);
                    return;
                }

                // Both the route data and its API model are marked before the saving and incognito
                // checks, so the local flag is set even when the id is never queued.
                GlobalVariables.CurrentRouteData.HasGpsData = true;
                GlobalVariables.CurrentRouteData.ApiModel.HasGpsData = true;

                if (_savingNonSentData)
                {
                    return;
                }

                if (GlobalVariables.IncognitoMode)
                {
                    return;
                }

                Logger.Append(LogLevel.Data, "[DataSendingController.SetCurrentRouteHasGps] adding routeId " + GlobalVariables.CurrentRouteData.RouteId);
                // The id is queued in memory, SendAllData tries to deliver it, and only then is
                // the list persisted. The stored file therefore holds what is still unsent after
                // the attempt.
                RemainingRoutesToSetHasGpsData.Add(GlobalVariables.CurrentRouteData.RouteId);
                Logger.Append(LogLevel.Data, "[DataSendingController.SetCurrentRouteHasGps] New request, we will try to send all data, count: " + RemainingRoutesToSetHasGpsData.Count);
                await SendAllData(true);
                Logger.Append(LogLevel.Data, "[DataSendingController.SetCurrentRouteHasGps] Trying to save request to iso-storage.");
                await _dataStorer.SaveRoutesToSetHasGpsData(RemainingRoutesToSetHasGpsData);
                Logger.Append(LogLevel.Data, "[DataSendingController.SetCurrentRouteHasGps] Savingrequest to iso-storage success.");
            }
        }

        /// <summary>
        /// Marks any route, and updates the current route data too when its id matches. There is no
        /// incognito check here: in incognito mode SendAllData returns at once, and the id is still
        /// saved. Guid.Empty is accepted, and SendAllData later drops it without calling the API.
        /// With send false the id exists only in memory until a later save.
        /// </summary>
        public async Task SetRouteHasGps(Guid routeId, bool send = true)
        {
            if (GlobalVariables.CurrentRouteData != null && GlobalVariables.CurrentRouteData.RouteId == routeId)
            {
                GlobalVariables.CurrentRouteData.HasGpsData = true;
                GlobalVariables.CurrentRouteData.ApiModel.HasGpsData = true;
            }


            if (_savingNonSentData)
            {
                return;
            }

            RemainingRoutesToSetHasGpsData.Add(routeId);

            if (!send)
            {
                return;
            }

            Logger.Append(LogLevel.Data, "[DataSendingController.SetCurrentRouteHasGps] New request, we will try to send all data, count: " + RemainingRoutesToSetHasGpsData.Count);
            await SendAllData(true);
            Logger.Append(LogLevel.Data, "[DataSendingController.SetCurrentRouteHasGps] Trying to save request to iso-storage.");
            await _dataStorer.SaveRoutesToSetHasGpsData(RemainingRoutesToSetHasGpsData);
            Logger.Append(LogLevel.Data, "[DataSendingController.SetCurrentRouteHasGps] Savingrequest to iso-storage success.");
        }

        /// <summary>
        /// Enables queueing of route points and full data models; nothing in this class sets it
        /// back to false.
        /// </summary>
        public void Start()
        {
            Logger.Append(LogLevel.Data, "[DataSendingController.Start] called");
            _dataStoringAllowed = true;
        }

        /// <summary>
        /// Async void GPS handler. Points whose IsNonDrawableBeamNG is true are ignored entirely.
        /// Otherwise a GPS-triggered point resets the OBD point counter, and the has-GPS check runs
        /// only after the point has been handled.
        /// </summary>
        async void _gpsInterpreter_NewData(object sender, EventArgs e)
        {
            if (_gpsInterpreter.CurrentData.IsNonDrawableBeamNG)
            {
                Logger.Append("[DataSendingController] Occured non drawable point", LogLevel.Any);
                return;
            }
            await AddNewRoutePoint(false);
            _previousAccurate = _gpsInterpreter.IsAccurate;
            await SetCurrentRouteHasGps();
        }


        /// <summary>
        /// Each handler filters on the device type, so OBD2Adapter points come only from this event
        /// and SmartAdapter points only from the full-package event below; for a given device only
        /// one of the two adds points.
        /// </summary>
        async void ObdRequestQueueFinished(object sender, EventArgs e)
        {
            if (OBDManager.DeviceType == OBDDeviceType.OBD2Adapter)
            {
                await AddNewRoutePoint(true);
            }
        }

        /// <summary>
        /// Counts OBD-triggered points since the last GPS-triggered one. AddNewRoutePoint compares
        /// it with Configuration.OBDPackagesBeforeGpsDataIsOld to mark the GPS position as stale.
        /// </summary>
        private int pointFromOBDCounter = 0;

        async void _obdManager_FullPackageObdDataRecieved(object sender, EventArgs e)
        {
            if (OBDManager.DeviceType == OBDDeviceType.SmartAdapter)
            {
                await AddNewRoutePoint(true);
            }
        }

        /// <summary>
        /// Builds one route point from the live model. Under _newPointLock it drops the point while
        /// saving, stores the last accurate fix as the live GPS data, then either buffers a
        /// snapshot or queues it. The send happens after the lock is released, because C# does not
        /// allow await inside a lock block.
        /// </summary>
        private async Task AddNewRoutePoint(bool fromOBD)
        {
            bool packageFull;
            lock (_newPointLock)
            {
                if (_savingNonSentData)
                {
                    return;
                }
                // A fix whose Accuracy equals the limit passes; only larger values are dropped.
                // LastAccurateData must be non-null here.
                if (_gpsInterpreter.LastAccurateData.Accuracy > Configuration.GpsAccuracyLimitInclusive)
                {
                    return;
                }
                _currentFullDataModel.GpsData = _gpsInterpreter.LastAccurateData;
                // The GPS data is refreshed before this check, so the live model stays current
                // even before Start.
                if (!_dataStoringAllowed)
                {
                    Logger.Append("[DataSendingController:AddNewGpsData] data storing not allowed, returning", LogLevel.Any);
                    return;
                }
                if (fromOBD)
                {
                    pointFromOBDCounter++;
                }
                else
                {
                    pointFromOBDCounter = 0;
                }
                // Worked example: with a limit of 3, three OBD points in a row give counter values
                // 1, 2 and 3 and are not marked. The fourth gives 4 > 3 and is marked as carrying
                // old GPS. The next GPS point resets the counter to 0.
                bool existsObdUpdated = pointFromOBDCounter > Configuration.OBDPackagesBeforeGpsDataIsOld;
                if (!GlobalVariables.AddingPointsToRouteAllowed)
                {
                    Logger.Append("[DataSendingController:AddNewRoutePoint] adding points to route not allowed, so queueing data model and returning", LogLevel.Any);
                    // getRouteId false leaves RouteId unset. AddNewRouteRequest later fills in
                    // entries whose RouteId is Guid.Empty.
                    _awaitingFullDataModels.Add(GetCurrentFullDataModel(false, existsObdUpdated, fromOBD));
                    return;
                }
                // getRouteId true reads GlobalVariables.CurrentRouteData.RouteId, so
                // CurrentRouteData must be non-null whenever adding points is allowed. The return
                // value reports whether the queue service's current package became full.
                packageFull = _fullDataQueueService.AddFullDataModelToQueue(GetCurrentFullDataModel(true, existsObdUpdated, fromOBD));
            }
            // Only a full package triggers an immediate send. Otherwise queued points wait for the
            // next SendAllData started elsewhere.
            if (packageFull)
            {
                Logger.Append(LogLevel.Data, "[DataSendingController.AddNewGpsData] The package is full, we will try to send all data.");
                await SendAllData(true);
                int count = await _fullDataQueueService.GetCount();
                Logger.Append(LogLevel.Data, "[DataSendingController.AddNewGpsData] package count after sending: " + count);
            }
        }

        /// <summary>
        /// Adds a model built elsewhere straight to the queue. Unlike AddNewRoutePoint it neither
        /// checks _savingNonSentData nor takes _newPointLock. It ignores the full-package result,
        /// so it never starts a send, and with no await it completes synchronously.
        /// </summary>
        public async Task AddNewFullDataModel(FullDataModel fullDataModel)
        {
            if (!_dataStoringAllowed)
            {
                Logger.Append("[DataSendingController:AddNewFullDataModel] data storing not allowed, returning", LogLevel.Any);
                return;
            }
            _fullDataQueueService.AddFullDataModelToQueue(fullDataModel);
        }

        /// <summary>
        /// Stamps the live model with the current UTC time, adjusts its LastTraveledMeters, then
        /// returns a new FullDataModel. Three distance cases are tried in order. An OBD-triggered
        /// point with accurate GPS gets 0. An OBD2 adapter whose route has no GPS data yet or whose
        /// GPS is stale, with a known speed, gets OBDManager.GetLastTraveledDistanceFromSpeed of
        /// that speed and this timestamp. A smart adapter whose frame lacks GPS, while GPS is
        /// inaccurate, takes the frame's value. Otherwise the existing value is kept.
        /// </summary>
        FullDataModel GetCurrentFullDataModel(bool getRouteId, bool oldGps, bool fromObd)
        {
            lock (lockObject)
            {
                _currentFullDataModel.DateTime = DateTime.UtcNow;

                if (fromObd && _gpsInterpreter.IsAccurate)
                {
                    _currentFullDataModel.GpsData.LastTraveledMeters = 0d;
                }
                else if (OBDManager.DeviceType == OBDDeviceType.OBD2Adapter && GlobalVariables.CurrentRouteData != null
                    && (!GlobalVariables.CurrentRouteData.HasGpsData || oldGps)
                    && _currentFullDataModel.ObdData != null && _currentFullDataModel.ObdData.Speed != null)
                {
                    // The latest accurate fix is read again before the distance is written, so the
                    // computed meters go onto the current GPS data.
                    _currentFullDataModel.GpsData = _gpsInterpreter.LastAccurateData;

                    var dateTime = _currentFullDataModel.DateTime;
                    _currentFullDataModel.GpsData.LastTraveledMeters = OBDManager.GetLastTraveledDistanceFromSpeed(_currentFullDataModel.ObdData.Speed, dateTime);
                }
                else if (OBDManager.DeviceType == OBDDeviceType.SmartAdapter && _obdManager.CurrentSAFrame != null && !_obdManager.CurrentSAFrame.HasGPSData && !_gpsInterpreter.IsAccurate)
                {
                    // This path dereferences _obdManager, so UpdateReferences must have run for
                    // smart-adapter devices.
                    _currentFullDataModel.GpsData.LastTraveledMeters = _obdManager.CurrentSAFrame.AllData[ObdDataType.SAGPSLastTraveledMeters];
                }
                // Reads CurrentRouteData when oldGps is true, only while a route is present.
                if (oldGps && GlobalVariables.CurrentRouteData != null && GlobalVariables.CurrentRouteData.HasGpsData)
                    _currentFullDataModel.GpsData.IsOld = true;

                // The snapshot gets its own GpsData object holding six fields read from the live
                // one, so later writes to the live GpsData object do not reach queued points. Any
                // other GpsData member keeps the value the GpsData constructor gives it.
                var fullDataModel = new FullDataModel()
                {
                    DateTime = _currentFullDataModel.DateTime,
                    GpsData = new GpsData()
                    {
                        LastTraveledMeters = _currentFullDataModel.GpsData.LastTraveledMeters,
                        Latitude = _currentFullDataModel.GpsData.Latitude,
                        Longitude = _currentFullDataModel.GpsData.Longitude,
                        Speed = _currentFullDataModel.GpsData.Speed,
                        Heading = _currentFullDataModel.GpsData.Heading,
                        IsOld = _currentFullDataModel.GpsData.IsOld
                    }
                };
                // With FakeDevice, the OBD and eco-driving members stay as the FullDataModel
                // constructor sets them. Otherwise a new ObdData is built from the live one.
                if (OBDManager.DeviceType != OBDDeviceType.FakeDevice)
                {
                    fullDataModel.ObdData = new ObdData(_currentFullDataModel.ObdData);
                    fullDataModel.EcoDrivingRoute = _currentFullDataModel.EcoDrivingRoute;
                    fullDataModel.EcoDrivingDriver = _currentFullDataModel.EcoDrivingDriver;
                }

                if (getRouteId)
                {
                    fullDataModel.RouteId = GlobalVariables.CurrentRouteData.RouteId;
                }
                return fullDataModel;
            }
        }

        /// <summary>
        /// Stores the latest eco-driving score on the live model; it reaches the queue only in the
        /// next snapshot. While a save is running the value is dropped.
        /// </summary>
        public void AddNewEcoDrivingRouteValue(double ecoDriving)
        {
            if (_savingNonSentData)
            {
                return;
            }
            _currentFullDataModel.EcoDrivingRoute = ecoDriving;
        }

        public void AddNewEcoDrivingDriverValue(double ecoDriving)
        {
            if (_savingNonSentData)
            {
                return;
            }
            _currentFullDataModel.EcoDrivingDriver = ecoDriving;
        }

        /// <summary>
        /// Stores the passed object itself as the live OBD data. Snapshots build a separate ObdData
        /// from it, but a caller that keeps changing the passed object changes what later snapshots
        /// read.
        /// </summary>
        public void AddNewObdData(ObdData obdData)
        {
            if (_savingNonSentData)
            {
                return;
            }
            _currentFullDataModel.ObdData = obdData;
        }

        /// <summary>
        /// Queues a route start; incognito mode and a running save drop it. Snapshots buffered
        /// before points were allowed go to the package queue first, unless the route comes from a
        /// smart adapter, in which case they stay buffered. With send false the route is kept only
        /// in memory. Otherwise SendAllData runs and the remaining routes are saved.
        /// </summary>
        public async Task AddNewRouteRequest(Route routeData, bool send = true)
        {
            if (_savingNonSentData)
            {
                return;
            }
            if (GlobalVariables.IncognitoMode)
            {
                return;
            }
            var modelCopy = new Route(routeData);

            // Snapshots that already carry a RouteId keep it; only those with Guid.Empty get
            // routeData.Id. The full-package results of these adds are ignored, so no send starts
            // from this loop.
            if (!modelCopy.IsFromSmartAdapter && _awaitingFullDataModels.Count != 0)
            {
                Logger.Append(
                    "[DataSendingController:AddNewGpsData] stored data models queue was not empty, so adding to the full data service queue", LogLevel.Any);
                for (int i = 0; i < _awaitingFullDataModels.Count; i++)
                {
                    if (_awaitingFullDataModels[i].RouteId == Guid.Empty)
                    {
                        _awaitingFullDataModels[i].RouteId = routeData.Id;
                    }
                    _fullDataQueueService.AddFullDataModelToQueue(_awaitingFullDataModels[i]);
                }
                _awaitingFullDataModels.Clear();
            }

            // The route joins RemainingRoutes after its buffered points are queued. SendAllData
            // sends packages only once RemainingRoutes is empty, so the route start reaches the
            // API before its points.
            RemainingRoutes.Add(modelCopy);
            if (!send)
            {
                return;
            }

            Logger.Append(LogLevel.Data, "[DataSendingController.AddNewRouteRequest] New route request, we will try to send all data, count: " + RemainingRoutes.Count);
            await SendAllData(true);
            Logger.Append(LogLevel.Data, "[DataSendingController.AddNewRouteRequest] Trying to save route request to iso-storage.");
            await _dataStorer.SaveRoutesAsync(RemainingRoutes);
            Logger.Append(LogLevel.Data, "[DataSendingController.AddNewRouteRequest] Saving route request to iso-storage success.");
        }

        /// <summary>
        /// Queues a new RouteDataModel built from the argument. There is no incognito check: in
        /// incognito mode SendAllData returns at once and the list is still saved. With send false
        /// it stays only in memory until a later save.
        /// </summary>
        public async Task AddNewRouteDataRequest(RouteDataModel singleRouteData, bool send = true)
        {
            if (_savingNonSentData)
            {
                return;
            }
            RemainingRoutesData.Add(new RouteDataModel(singleRouteData));
            if (!send)
            {
                return;
            }

            Logger.Append(LogLevel.Data, "[DataSendingController.AddNewRouteDataRequest] New route data request, we will try to send all data, count: " + RemainingRoutesData.Count);
            await SendAllData(true);
            Logger.Append(LogLevel.Data, "[DataSendingController.AddNewRouteDataRequest] Trying to save route data request to iso-storage.");
            await _dataStorer.SaveRoutesDataAsync(RemainingRoutesData);
        }

        /// <summary>
        /// Queues an event for the current route. It is dropped while saving, after an unhandled
        /// exception was flagged, in incognito mode, and until RouteManager.NewRouteStarted is
        /// true. The passed object is changed in place: date, route id, a new id and the live
        /// position are written onto it.
        /// </summary>
        public async Task AddNewEventRequest(RouteEvent routeEvent)
        {
            if (_savingNonSentData)
            {
                return;
            }
            if (GlobalVariables.UnhandledExceptionOccured)
            {
                Logger.Append("[DataSendingController:AddNewEventRequest] event " + routeEvent.Type + " will not be added due to unhandled exception occured", LogLevel.Any);
                return;
            }
            // An event raised with no current route is dropped here.
            if (GlobalVariables.IncognitoMode || GlobalVariables.CurrentRouteData == null || GlobalVariables.CurrentRouteData.RouteId.Equals(Guid.Empty))
            {
                Logger.Append("[DataSendingController:AddNewEventRequest] event " + routeEvent.Type + " will not be added due to incognito mode/routeId: " + (GlobalVariables.CurrentRouteData == null ? "none" : GlobalVariables.CurrentRouteData.RouteId.ToString()), LogLevel.Any);
                return;
            }
            if (!RouteManager.NewRouteStarted)
            {
                Logger.Append("[DataSendingController:AddNewEventRequest] event " + routeEvent.Type + " will not be added due to route start not checked yet", LogLevel.Any);
                return;
            }
            Logger.Append("[DataSendingController:AddNewEventRequest] event " + routeEvent.Type + " added", LogLevel.Any);
            // The try also covers reading _currentFullDataModel.GpsData, which is null between
            // LoadData and the first accurate fix. Any exception in this block is logged, and the
            // caller is not told.
            try
            {
                routeEvent.Date = DateTime.UtcNow;
                routeEvent.RouteId = GlobalVariables.CurrentRouteData.RouteId;
                routeEvent.Id = Guid.NewGuid();
                routeEvent.Latitude = _currentFullDataModel.GpsData.Latitude;
                routeEvent.Longitude = _currentFullDataModel.GpsData.Longitude;
                // Stability and traction events go to the front, so the next send delivers them
                // before older events; with several of them, the newest is first. After one is
                // sent, SendAllData also calls EnforceEmergencyModeOrder on the package queue.
                if (routeEvent.Type == RouteEvents.StabilitySystemEngaged.ToString() || routeEvent.Type == RouteEvents.TractionSystemEngaged.ToString())
                {
                    RemainingEvents.Insert(0, routeEvent);
                }
                else
                {
                    RemainingEvents.Add(routeEvent);
                }
                Logger.Append(LogLevel.Data, "[DataSendingController.AddNewEventRequest] New event request of type: " + routeEvent.Type + ", we will try to send all data, count: " + RemainingEvents.Count);
                await SendAllData(true);
                Logger.Append(LogLevel.Data, "[DataSendingController.AddNewEventRequest] Trying to save events to iso-storage.");
                await _dataStorer.SaveRouteEventsAsync(RemainingEvents);
            }
            catch (Exception ex)
            {
                Logger.Append("[DataSendingController:AddNewEventRequest] thrown an exception", ex);
            }
        }

        /// <summary>
        /// Queues an OBD error code stamped with the current UTC time and the current vehicle's id,
        /// so GlobalVariables.Vehicle must be non-null. The code carries no route id. It is dropped
        /// while saving or in incognito mode.
        /// </summary>
        public async Task AddNewErrorCodeRequest(string code, string description)
        {
            if (_savingNonSentData)
            {
                return;
            }
            if (GlobalVariables.IncognitoMode)
            {
                return;
            }
            var err = new OBDErrorCode() { Code = code, Description = description, Date = DateTime.UtcNow, VehicleId = GlobalVariables.Vehicle.Id };
            RemainingErrorCodes.Add(err);
            Logger.Append(LogLevel.Data, "[DataSendingController.AddNewErrorCodeRequest] New error code request, we will try to send all data, count: " + RemainingErrorCodes.Count);
            await SendAllData(true);
            Logger.Append(LogLevel.Data, "[DataSendingController.AddNewErrorCodeRequest] Trying to save error codes to iso-storage.");
            await _dataStorer.SaveErrorCodesAsync(RemainingErrorCodes);
            Logger.Append(LogLevel.Data, "[DataSendingController.AddNewErrorCodeRequest] Saving error codes to iso-storage success.");
        }

        /// <summary>
        /// The list is saved both before and after the send attempt, so the new image reaches
        /// storage before any network work. SendAllData has no step for this list.
        /// </summary>
        public async Task AddNewPhotoRequest(CounterImage counterImage)
        {
            if (_savingNonSentData)
            {
                return;
            }
            if (GlobalVariables.IncognitoMode)
            {
                return;
            }

            RemainingCounterImages.Add(counterImage);
            await _dataStorer.SaveCounterImagesAsync(RemainingCounterImages);
            Logger.Append(LogLevel.Data, "[DataSendingController.AddNewPhotoRequest] New photo request, we will try to send all data, count: " + RemainingCounterImages.Count);
            await SendAllData(true);
            Logger.Append(LogLevel.Data, "[DataSendingController.AddNewPhotoRequest] Trying to save photo to iso-storage.");
            await _dataStorer.SaveCounterImagesAsync(RemainingCounterImages);
            Logger.Append(LogLevel.Data, "[DataSendingController.AddNewPhotoRequest] Saving error photo to iso-storage success.");
        }

        /// <summary>
        /// Sends at most one item per call, from the first non-empty queue in this order: routes,
        /// smart-adapter package number, events, error codes, data packages, has-GPS route ids,
        /// route summaries. After a success it calls itself with firstCall false for the next item,
        /// so the chain recurses once per item. A failure logs, releases _sendingLock and returns
        /// true, leaving the item at the head of its queue. False comes only from a first call that
        /// finds the lock held. Nested calls pass no throwExceptions, so only this call's own item
        /// can rethrow.
        /// </summary>
        public async Task<bool> SendAllData(bool firstCall, bool throwExceptions = false)
        {
            Logger.Append(LogLevel.Data, "[DataSendingController:SendAllData] starting with first call: " + firstCall);
            try
            {
                // Saving or incognito mode skips everything and clears _sendingLock, even when
                // reached from a nested call.
                if (_savingNonSentData || GlobalVariables.IncognitoMode)
                {
                    _sendingLock = false;
                    Logger.Append(LogLevel.Data, "[DataSendingController:SendAllData] will not send, _savingNonSentData or incognito mode.");
                    return true;
                }
                // The Wi-Fi limit is tested only while the lock is free, which in practice means
                // on a first call; nested calls inside a running chain skip the test.
                if (Settings.Read<bool>(SettingsKeys.LimitToWifi) && !_sendingLock)
                {
                    _intrenetConnectionTypeRecognizer.RefreshConnectionTypeManually(false);
                    if (_intrenetConnectionTypeRecognizer.ConnectionType != InternetConnectionType.WiFi)
                    {
                        Logger.Append(LogLevel.Data, "[DataSendingController.SendAllData] Connection type is different from wi-fi and limit to wi-fi is on, returning");
                        _sendingLock = false;
                        return true;
                    }
                }

                if (firstCall)
                {
                    if (_sendingLock)
                    {
                        Logger.Append(LogLevel.Data, "[DataSendingController:SendAllData] will not send, _sendingLock.");
                        return false;
                    }
                    _sendingLock = true;
                }

                if (RemainingRoutes.Count != 0)
                {
                    Route firstRoute = RemainingRoutes.First();
                    try
                    {
                        Logger.Append(LogLevel.Data,
                            string.Format(
                                "[DataSendingController.SendAllData] Trying to send route start: \ndate time: {0}\nid: {1}\ndriverProfileId: {2}\nmobileDeviceId: {3}\nvehicleId: {4}\n",
                                firstRoute.DateTime, firstRoute.Id, firstRoute.DriverProfileId, firstRoute.MobileDeviceId,
                                firstRoute.VehicleId));
                        // A route with Guid.Empty is not sent: this throw is caught below like a
                        // failed send, and the route stays at the head of RemainingRoutes.
                        if (firstRoute.Id == Guid.Empty)
                        {
                            throw new Exception("Tried to send route with zero guid id");
                        }
                        // The head is removed only after the API call returns, so a failed send
                        // retries the same route on a later call.
                        await _apiConnector.RegisterNewRoute(new Route(firstRoute));
                        Logger.Append(LogLevel.Data,
                            "[DataSendingController.SendAllData] route start sending success");
                        RemainingRoutes.RemoveAt(0);
                        RaiseSyncStatusChanged();
                    }
                    catch (Exception ex)
                    {
                        Logger.Append(LogLevel.Data,
                            "[DataSendingController.SendAllData] Route sending failed, exception:", ex);
                        _sendingLock = false;
                        // DataSynchronizationThrowableException decides which exceptions may
                        // escape when throwExceptions is set. A rethrown exception also passes
                        // through the outer catch, which saves all lists before rethrowing.
                        if (throwExceptions && ex.DataSynchronizationThrowableException())
                        {
                            throw;
                        }
                        return true;
                    }
                    await SendAllData(false);
                }
                else if (SASynchronizer.NeedsUpdatePackageNumberToApi)
                {
                    try
                    {
                        Logger.Append(LogLevel.Data, "[DataSendingController.SendAllData] Trying to send current SA package number " + SASynchronizer.SACurrentPackage + " if its greater than 0");
                        if (SASynchronizer.SACurrentPackage > 0)
                        {
                            await _apiConnector.SetCurrentSAFrameId(SASynchronizer.SACurrentPackage);
                        }
                        SASynchronizer.NeedsUpdatePackageNumberToApi = false;
                    }
                    catch (Exception ex)
                    {
                        Logger.Append(LogLevel.Data, "[DataSendingController.SendAllData] Current SA package number sending failed with:", ex);
                        _sendingLock = false;
                        return true;
                    }
                    await SendAllData(false);
                }
                else if (RemainingEvents.Count != 0)
                {
                    RouteEvent evnt = RemainingEvents.First();
                    try
                    {
                        Logger.Append(LogLevel.Data, "[DataSendingController.SendAllData] Trying to send event: " + evnt.Id + ", of type: " + evnt.Type + ", date: " + evnt.Date);
                        await _apiConnector.SendEvent(new RouteEvent(evnt));
                        Logger.Append(LogLevel.Data,
                            "[DataSendingController.SendAllData] Event sending: " + evnt.Date + " success!");
                        RemainingEvents.RemoveAt(0);
                        RaiseSyncStatusChanged();
                        // The queue service's EnforceEmergencyModeOrder runs only after a
                        // stability or traction event has been accepted by the API.
                        if (evnt.Type == RouteEvents.StabilitySystemEngaged.ToString() || evnt.Type == RouteEvents.TractionSystemEngaged.ToString())
                        {
                            _fullDataQueueService.EnforceEmergencyModeOrder();
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Append(LogLevel.Data,
                            "[DataSendingController.SendAllData] Event sending failed, exception:", ex);
                        _sendingLock = false;
                        if (throwExceptions && ex.DataSynchronizationThrowableException())
                        {
                            throw;
                        }
                        return true;
                    }
                    await SendAllData(false);
                }
                else if (RemainingErrorCodes.Count != 0)
                {
                    OBDErrorCode err = RemainingErrorCodes.First();
                    try
                    {
                        Logger.Append(LogLevel.Data, "[DataSendingController.SendAllData] Trying to send error code: " + err.Code + ", date: " + err.Date);
                        await _apiConnector.AddErrorCode(new OBDErrorCode(err));
                        Logger.Append(LogLevel.Data,
                            "[DataSendingController.SendAllData] Error code sending: " + err.Date + " success!");
                        RemainingErrorCodes.RemoveAt(0);
                        RaiseSyncStatusChanged();
                    }
                    catch (Exception ex)
                    {
                        Logger.Append(LogLevel.Data,
                            "[DataSendingController.SendAllData] Error code sending failed, exception:", ex);
                        _sendingLock = false;
                        if (throwExceptions && ex.DataSynchronizationThrowableException())
                        {
                            throw;
                        }
                        return true;
                    }
                    await SendAllData(false);
                }
                else if (await RemainingPackages.GetCount() != 0)
                {
                    try
                    {
                        var list = await _fullDataQueueService.Peek();
                        if (list.Count != 0)
                        {
                            // A package whose first and last points have different route ids is
                            // still sent; only a warning is logged.
                            if (list.Last().RouteId != list.First().RouteId)
                            {
                                Logger.Append("[WARNING] Last route id: " + list.Last().RouteId + " First route id: " + list.First().RouteId, LogLevel.Any);
                            }
                            Logger.Append(LogLevel.Data, "[DataSendingController.SendAllData] Trying to send data package, routeId: " + list.Last().RouteId + ", date: " + list.First().DateTime);
                            await _apiConnector.SendNewFullDataModelPackage(list);
                            Logger.Append(LogLevel.Data,
                                "[DataSendingController.SendAllData] Data package sending: " + list.First().DateTime +
                                " success!");
                        }
                        // Dequeue removes the package that Peek returned, and the status event
                        // follows the removal.
                        await _fullDataQueueService.Dequeue();
                        RaiseSyncStatusChanged();
                    }
                    catch (Exception ex)
                    {
                        Logger.Append(LogLevel.Data,
                            "[DataSendingController.SendAllData] Data package sending failed, exception:", ex);
                        _sendingLock = false;
                        if (throwExceptions && ex.DataSynchronizationThrowableException())
                        {
                            throw;
                        }
                        return true;
                    }
                    await SendAllData(false);
                }
                else if (RemainingRoutesToSetHasGpsData.Count != 0)
                {
                    // Guid.Empty ids are removed from the list without calling the API.
                    Guid firstRouteId = RemainingRoutesToSetHasGpsData.First();
                    try
                    {
                        if (!firstRouteId.Equals(Guid.Empty))
                        {
                            Logger.Append(LogLevel.Data,
                                "[DataSendingController.SendAllData] Trying to send RouteToSetHasGpsData: " +
                                firstRouteId);
                            await _apiConnector.SetRouteHasGpsData(firstRouteId);
                            Logger.Append(LogLevel.Data,
                                "[DataSendingController.SendAllData] RouteToSetHasGpsData sending: " + firstRouteId +
                                " success!");
                        }
                        else
                        {
                            Logger.Append(LogLevel.Data,
                                "[DataSendingController.SendAllData] RouteToSetHasGpsData canceling to send: " +
                                firstRouteId + " !!!");
                        }
                        RemainingRoutesToSetHasGpsData.RemoveAt(0);
                        RaiseSyncStatusChanged();
                    }
                    catch (BadRequestException ex)
                    {
                        Logger.Append(LogLevel.Data,
                            "[DataSendingController.SendAllData] RouteToSetHasGpsData " + firstRouteId +
                            " sending failed, exception:", ex);
                        Insights.Exception(ex);
                        await SaveNonSentData();
                        // The same two fixed strings and Logger.LogBlobConnectionString are passed
                        // to SendFile in every upload in this class.
                        string logBlobSasToken = "unexpected-error-data";
                        string logBlobAccountName = "Data";
                        var success = await _blobAdapter.SendFile(logBlobAccountName,
                            FileNames.RoutesToSetHasGpsData,
                            logBlobSasToken, Logger.LogBlobConnectionString);
                        if (success)
                        {
                            Logger.Append(
                                "[IsoLogger.SendUnexpectedErrorData] Trying to clear the file.",
                                LogLevel.Any);
                            RemainingRoutesToSetHasGpsData = new List<Guid>();
                            await _dataStorer.SaveRoutesToSetHasGpsData(RemainingRoutesToSetHasGpsData);
                            Logger.Append(
                                "[IsoLogger.SendUnexpectedErrorData] Clear success.",
                                LogLevel.Any);
                        }
                        else
                        {
                            _sendingLock = false;
                            return true;
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Append(LogLevel.Data,
                            "[DataSendingController.SendAllData] RouteToSetHasGpsData sending failed, exception:", ex);
                        _sendingLock = false;
                        // For throwable exceptions an empty id at the head is dropped and the
                        // lists are saved. The exception is tested before throwExceptions, so this
                        // drop happens even when throwExceptions is false.
                        if (ex.DataSynchronizationThrowableException())
                        {
                            if (firstRouteId.Equals(Guid.Empty))
                            {
                                Logger.Append(LogLevel.Data, "[DataSendingController.SendAllData] tried to send zero guid as has gps data, so clearing it");
                                RemainingRoutesToSetHasGpsData.RemoveAt(0);
                                await SaveNonSentData();
                                Logger.Append(LogLevel.Data,
                                    "[DataSendingController.SendAllData] clearing success");
                            }
                            if (throwExceptions)
                            {
                                throw;
                            }
                        }
                        return true;
                    }
                    await SendAllData(false);
                }
                else if (RemainingRoutesData.Count != 0)
                {
                    RouteDataModel firstRouteData = RemainingRoutesData.First();
                    try
                    {
                        Logger.Append(LogLevel.Data,
                            "[DataSendingController.SendAllData] Trying to send routeData: " +
                            firstRouteData.RouteId);
                        await _apiConnector.SendRouteData(new RouteDataModel(firstRouteData));
                        Logger.Append(LogLevel.Data,
                            "[DataSendingController.SendAllData] RouteData sending: " + firstRouteData.RouteId +
                            " success!");
                        RemainingRoutesData.RemoveAt(0);
                        RaiseSyncStatusChanged();
                    }
                    catch (BadRequestException ex)
                    {
                        Logger.Append(LogLevel.Data,
                            "[DataSendingController.SendAllData] RouteData sending failed, exception:", ex);
                        Insights.Exception(ex);
                        Logger.Append(LogLevel.Data,
                            "[DataSendingController.SendAllData] RouteData:" + firstRouteData.RouteId + " " + firstRouteData.Distance + "km " + firstRouteData.Duration);
                        await SaveNonSentData();
                        string logBlobSasToken = "unexpected-error-data";
                        string logBlobAccountName = "Data";
                        var success = await _blobAdapter.SendFile(logBlobAccountName,
                            FileNames.RoutesData,
                            logBlobSasToken, Logger.LogBlobConnectionString);
                        if (success)
                        {
                            Logger.Append(
                                "[IsoLogger.SendUnexpectedErrorData] Trying to clear the file.",
                                LogLevel.Any);
                            RemainingRoutesData = new List<RouteDataModel>();
                            await _dataStorer.SaveRoutesDataAsync(RemainingRoutesData);
                            Logger.Append(
                                "[IsoLogger.SendUnexpectedErrorData] Clear success.",
                                LogLevel.Any);
                        }
                        else
                        {
                            _sendingLock = false;
                            return true;
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Append(LogLevel.Data,
                            "[DataSendingController.SendAllData] RouteData sending failed, exception:", ex);
                        _sendingLock = false;
                        if (throwExceptions && ex.DataSynchronizationThrowableException())
                        {
                            throw;
                        }
                        return true;
                    }
                    await SendAllData(false);
                }
                else if (firstCall)
                {
                    Logger.Append(LogLevel.Data,
                                "[DataSendingController.SendAllData] no data to send, trying once again");
                    await SendAllData(false);
                }
                else
                {
                    Logger.Append(LogLevel.Data,
                                "[DataSendingController.SendAllData] no data to send, and its a nested call, returning");
                    _sendingLock = false;
                    return true;
                }
            }
            catch (Exception ex)
            {
                Logger.Append(LogLevel.Data, "[DataSendingController:SendAllData] crashed with: ", ex);
                _sendingLock = false;
                await SaveNonSentData();
                if (throwExceptions && ex.DataSynchronizationThrowableException())
                {
                    Debugger.Break();
                    throw;
                }
                return true;
            }
            // Every level of a successful chain reaches this point as the recursion unwinds.
            // Example: one route and two events give four levels; the innermost finds nothing and
            // returns early, and the other three each raise the event here, after three raises for
            // the removals.
            _sendingLock = false;
            Logger.Append(LogLevel.Data, "[DataSendingController:SendAllData] finished");
            RaiseSyncStatusChanged();
            return true;

        }

        /// <summary>
        /// Writes the package queue and every list to device storage. Incognito mode returns true
        /// without saving, and a save already in progress returns false at once. A failure in the
        /// queue save is logged and the lists are still saved. A failure in any list save stops the
        /// remaining ones and returns false. The flag is cleared on both exits.
        /// </summary>
        public async Task<bool> SaveNonSentData()
        {
            if (GlobalVariables.IncognitoMode)
            {
                return true;
            }
            if (_savingNonSentData)
            {
                return false;
            }
            _savingNonSentData = true;
            Logger.Append(LogLevel.Data, "[DataSendingController.SaveNonSentData] Trying to save all data:");
            try
            {
                // The count is awaited only for this log line, but it sits inside the outer try,
                // so a failure here skips all saving and returns false.
                Logger.Append(LogLevel.Data, "[DataSendingController.SaveNonSentData] Packages count: " + await _fullDataQueueService.GetCount());
                try
                {
                    await _fullDataQueueService.SaveNonSentData(true);

                }
                catch (Exception ex)
                {
                    Logger.Append(LogLevel.Data, "[DataSendingController.SaveNonSentData] _fullDataQueueService.SaveNonSentData thrown an exception ",
                        ex);
                }
                // Lists can be null only if LoadData never assigned them.
                if (RemainingRoutes != null)
                {
                    Logger.Append(LogLevel.Data, "[DataSendingController.SaveNonSentData] Routes count: " + RemainingRoutes.Count);
                    await _dataStorer.SaveRoutesAsync(RemainingRoutes);
                }
                else Logger.Append(LogLevel.Data, "[DataSendingController.SaveNonSentData] RemainingRoutes was null");
                if (RemainingRoutesData != null)
                {
                    Logger.Append(LogLevel.Data, "[DataSendingController.SaveNonSentData] Routes data count: " + RemainingRoutesData.Count);
                    await _dataStorer.SaveRoutesDataAsync(RemainingRoutesData);
                }
                else Logger.Append(LogLevel.Data, "[DataSendingController.SaveNonSentData] RemainingRoutesData was null");
                if (RemainingEvents != null)
                {
                    Logger.Append(LogLevel.Data, "[DataSendingController.SaveNonSentData] Events count: " + RemainingEvents.Count);
                    await _dataStorer.SaveRouteEventsAsync(RemainingEvents);
                }
                else Logger.Append(LogLevel.Data, "[DataSendingController.SaveNonSentData] RemainingEvents was null");
                if (RemainingErrorCodes != null)
                {
                    Logger.Append(LogLevel.Data, "[DataSendingController.SaveNonSentData] Error codes count: " + RemainingErrorCodes.Count);
                    await _dataStorer.SaveErrorCodesAsync(RemainingErrorCodes);
                }
                else Logger.Append(LogLevel.Data, "[DataSendingController.SaveNonSentData] RemainingErrorCodes was null");
                if (RemainingCounterImages != null)
                {
                    Logger.Append(LogLevel.Data, "[DataSendingController.SaveNonSentData] Images count: " + RemainingCounterImages.Count);
                    await _dataStorer.SaveCounterImagesAsync(RemainingCounterImages);
                }
                else Logger.Append(LogLevel.Data, "[DataSendingController.SaveNonSentData] RemainingCounterImages was null");
                if (RemainingRoutesToSetHasGpsData != null)
                {
                    Logger.Append(LogLevel.Data, "[DataSendingController.SaveNonSentData] RouteToSetHasGpsData count: " + RemainingRoutesToSetHasGpsData.Count);
                    await _dataStorer.SaveRoutesToSetHasGpsData(RemainingRoutesToSetHasGpsData);
                }
                else Logger.Append(LogLevel.Data, "[DataSendingController.SaveNonSentData] RemainingRoutesToSetHasGpsData was null");
                Logger.Append(LogLevel.Data, "[DataSendingController.SaveNonSentData] Saving all data success!");
                _savingNonSentData = false;
                return true;
            }
            catch (Exception ex)
            {
                Logger.Append(LogLevel.Data, "[DataSendingController.SaveNonSentData] thrown an exception ", ex);
                _savingNonSentData = false;
                return false;
            }
        }

        /// <summary>
        /// Uploads each stored data file through the blob adapter, clearing the matching data after
        /// each successful upload. The queue service first handles its own part via
        /// SendUnexpectedErrorData. A failed upload leaves that file and list untouched and moves
        /// on to the next. The result is true however many uploads failed, and false only when an
        /// exception is thrown. Incognito mode returns true without uploading.
        /// </summary>
        public async Task<bool> SendUnexpectedErrorData()
        {
            if (GlobalVariables.IncognitoMode)
            {
                return true;
            }
            try
            {
                string logBlobSasToken = "unexpected-error-data";
                string logBlobAccountName = "Data";
                Logger.Append(
                    "[IsoLogger.SendUnexpectedErrorData] Trying to create blob account and client.",
                    LogLevel.Any);
                await _fullDataQueueService.SendUnexpectedErrorData();
                var success = await _blobAdapter.SendFile(logBlobAccountName, FileNames.DataPackages,
                    logBlobSasToken, Logger.LogBlobConnectionString);
                if (success)
                {
                    Logger.Append(
                        "[IsoLogger.SendUnexpectedErrorData] Trying to clear the file.",
                        LogLevel.Any);
                    // The package file is reset by saving an empty queue straight through
                    // _dataStorer, not through the queue service.
                    await _dataStorer.SaveDataPackagesAsync(new Queue<List<FullDataModel>>());


                    Logger.Append(
                        "[IsoLogger.SendUnexpectedErrorData] Clear success.",
                        LogLevel.Any);
                }
                // Each remaining file follows the same pattern: upload, then on success replace
                // the in-memory list with a new empty one and save it.
                success = await _blobAdapter.SendFile(logBlobAccountName, FileNames.Routes,
                    logBlobSasToken, Logger.LogBlobConnectionString);
                if (success)
                {
                    Logger.Append(
                        "[IsoLogger.SendUnexpectedErrorData] Trying to clear the file.",
                        LogLevel.Any);
                    RemainingRoutes = new List<Route>();
                    await _dataStorer.SaveRoutesAsync(RemainingRoutes);


                    Logger.Append(
                        "[IsoLogger.SendUnexpectedErrorData] Clear success.",
                        LogLevel.Any);
                }
                success = await _blobAdapter.SendFile(logBlobAccountName, FileNames.RoutesEvents,
                    logBlobSasToken, Logger.LogBlobConnectionString);
                if (success)
                {
                    Logger.Append(
                        "[IsoLogger.SendUnexpectedErrorData] Trying to clear the file.",
                        LogLevel.Any);
                    RemainingEvents = new List<RouteEvent>();
                    await _dataStorer.SaveRouteEventsAsync(RemainingEvents);


                    Logger.Append(
                        "[IsoLogger.SendUnexpectedErrorData] Clear success.",
                        LogLevel.Any);
                }
                success = await _blobAdapter.SendFile(logBlobAccountName, FileNames.ErrorCodes,
                    logBlobSasToken, Logger.LogBlobConnectionString);
                if (success)
                {
                    Logger.Append(
                        "[IsoLogger.SendUnexpectedErrorData] Trying to clear the file.",
                        LogLevel.Any);
                    RemainingErrorCodes = new List<OBDErrorCode>();
                    await _dataStorer.SaveErrorCodesAsync(RemainingErrorCodes);


                    Logger.Append(
                        "[IsoLogger.SendUnexpectedErrorData] Clear success.",
                        LogLevel.Any);
                }
                success = await _blobAdapter.SendFile(logBlobAccountName, FileNames.CounterImages,
                    logBlobSasToken, Logger.LogBlobConnectionString);
                if (success)
                {
                    Logger.Append(
                        "[IsoLogger.SendUnexpectedErrorData] Trying to clear the file.",
                        LogLevel.Any);
                    RemainingCounterImages = new List<CounterImage>();
                    await _dataStorer.SaveCounterImagesAsync(RemainingCounterImages);


                    Logger.Append(
                        "[IsoLogger.SendUnexpectedErrorData] Clear success.",
                        LogLevel.Any);
                }
                success = await _blobAdapter.SendFile(logBlobAccountName, FileNames.RoutesData,
                    logBlobSasToken, Logger.LogBlobConnectionString);
                if (success)
                {
                    Logger.Append(
                        "[IsoLogger.SendUnexpectedErrorData] Trying to clear the file.",
                        LogLevel.Any);
                    RemainingRoutesData = new List<RouteDataModel>();
                    await _dataStorer.SaveRoutesDataAsync(RemainingRoutesData);


                    Logger.Append(
                        "[IsoLogger.SendUnexpectedErrorData] Clear success.",
                        LogLevel.Any);
                }
                success = await _blobAdapter.SendFile(logBlobAccountName, FileNames.RoutesToSetHasGpsData,
                    logBlobSasToken, Logger.LogBlobConnectionString);
                if (success)
                {
                    Logger.Append(
                        "[IsoLogger.SendUnexpectedErrorData] Trying to clear the file.",
                        LogLevel.Any);
                    RemainingRoutesToSetHasGpsData = new List<Guid>();
                    await _dataStorer.SaveRoutesToSetHasGpsData(RemainingRoutesToSetHasGpsData);


                    Logger.Append(
                        "[IsoLogger.SendUnexpectedErrorData] Clear success.",
                        LogLevel.Any);
                }
                Logger.Append(
                        "[IsoLogger.SendUnexpectedErrorData] Method end: success.",
                        LogLevel.Any);
                return true;
            }
            catch (Exception ex)
            {
                Logger.Append("[IsoLogger.SendUnexpectedErrorData]", ex);
                return false;
            }
        }

        /// <summary>
        /// Marshals the status event to the dispatcher via _dispatcherAdapter.Invoke with a null
        /// sender; with no handler attached, nothing is dispatched.
        /// </summary>
        void RaiseSyncStatusChanged()
        {
            if (SynchronizationStasusChanged != null)
            {
                _dispatcherAdapter.Invoke(
                    new Action(
                        () =>
                        {
                            SynchronizationStasusChanged(null, EventArgs.Empty);
                        }));
            }
        }
    }
}
