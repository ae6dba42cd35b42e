/*
 * Runs the main driving screen during a route. The constructor subscribes to GPS, OBD, fuel
 * consumption, alert, camera and route events, and each event refreshes three text fields and a
 * chart, each backed by its own CustomFieldHelper. Selection commands store a slot index in
 * GlobalVariables.CustomFieldToUpdate before opening a picker page, and
 * UpdateCustomFieldSelections reads that index when the screen returns and sends the visible
 * parameter set to the OBD manager. The map control lives in a control injector and is driven
 * through script calls that _scriptLock blocks until the web page reports it has loaded. EndRoute
 * stops route processing on a background task, clears the chart and map registration, and
 * navigates back.
 */
namespace VELLATIA.VM
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Threading.Tasks;
    using BL.Classes;
    using BL.Interfaces;
    using BL.Mocks;
    using BL.Static;
    using static BL.Static.Resources;
    using static BL.Static.StaticClasses;
    using static BL.Static.StaticClasses.UiHelpers;
    using GalaSoft.MvvmLight;
    using GalaSoft.MvvmLight.Command;
    using GalaSoft.MvvmLight.Ioc;
    using GalaSoft.MvvmLight.Messaging;
    using Adapters;
    using Models;
    using OxyPlot;
    using Resources = LocalizedResources.Resources.AppResources;

    public class MainViewModel : ViewModelBase
    {
        private double _distance;
        private double _traveledMeters;
        private bool _mapDebug;
        private bool _initalizingChartVisibility;
        /// <summary>
        /// Set when the OBD transmission is lost and cleared again in NavigatedTo and EndRoute.
        /// WebBrowserControlLoadCompleted reads it when deciding whether to return early.
        /// </summary>
        private bool _lostConnection = false;
        private bool _recordButtonEnabled;
        private bool _cameraInitalizingScreen;
        private bool _firstRun = true;
        /// <summary>
        /// True at construction and again after EndRoute, so the next NavigatedTo refreshes all
        /// four slots. NavigatedTo clears it afterwards, so later visits refresh only the slot
        /// chosen on the picker page.
        /// </summary>
        private bool _needToUpdateAllCustomFields = true;
        /// <summary>
        /// Each slot has its own helper instance, so every slot keeps its own selected type and
        /// value state. The helpers are fed the same readings but give results independently.
        /// </summary>
        private CustomFieldHelper _largeField;
        private CustomFieldHelper _smallField1;
        private CustomFieldHelper _smallField2;
        private CustomFieldHelper _chart;
        private bool _shuttingDownVisibility;
        private double lat = 51.587835;
        private double lon = 17.82506;
        /// <summary>
        /// Tracks whether centering is currently enabled in the map script. CenterButtonTapped
        /// compares against it so that enableCentering and disableCentering are sent only when the
        /// state actually changes.
        /// </summary>
        private bool _centering = true;
        /// <summary>
        /// While true, InvokeScript and SkobblerNewGpsData do nothing, so no script reaches a page
        /// that has not loaded or a control that has been unregistered. It starts true and is
        /// cleared only in WebBrowserPageLoadCompleted. Navigation to or from the map page,
        /// connection loss and route end set it again. It is volatile because GPS and OBD event
        /// handlers read it while other code paths write it.
        /// </summary>
        private volatile bool _scriptLock = true;
        private CameraViewModel _cameraVm;
        private readonly IThreadAdapter _threadAdapter;
        private readonly IOBDManager _obdManager;
        private readonly IFuelConsumptionProvider _fuelConsumptionProvider;
        private readonly IGpsInterpreter _gpsInterpreter;
        private readonly IRouteManager _routeManager;
        private readonly IAppFlowProvider _appFlowProvider;
        private readonly IAlertsProvider _alertsProvider;
        private readonly ICameraManager _cameraManager;
        private readonly IDeviceDataProvider _deviceDataProvider;
        private readonly IOxyPlotChart _oxyPlotChart;
        private readonly ISkobblerHtmlGenerator _skobblerHtmlGenerator;
        private readonly IControlInjector _controlInjector;
        private readonly IEcoDrivingProvider _ecoDrivingProvider;
        private readonly IDispatcherAdapter _dispatcher;
        private readonly ISignalRConnectionEstablisher _signalRConnection;
        private readonly IDataSendingController _dataSendingController;
        private readonly IAttachedDeviceDisconnectHandler _disconnectHandler;
        private EcoDrivingControlViewModel _ecoDrivingVm;
        /// <summary>
        /// Public delegate field raised by _alertsProvider_PropertyChanged with the alert kind and
        /// whether that alert should be visible. It is checked for null before each use.
        /// </summary>
        public EventHandler<Tuple<MessageType, bool>> UpdateAlertsVisibilityMessage;
        /// <summary>
        /// Raised through RaiseShouldHideOverlays when the OBD connection is lost and during route
        /// end on iPhone.
        /// </summary>
        public EventHandler<EventArgs> ShouldHideOverlaysIOS;

        public MainViewModel(
            IApplicationUnitsConverter units,
            IAlertsProvider alertsProvider,
            IInstanceFactory instanceFactory,
            IOBDManager obdManager,
            IFuelConsumptionProvider fuelConsumptionProvider,
            IGpsInterpreter gpsInterpreter,
            IRouteManager routeManager,
            IAppFlowProvider appFlowProvider,
            ICameraManager cameraManager,
            ICameraService cameraService,
            IDeviceDataProvider deviceDataProvider,
            IOxyPlotChart oxyPlotChart,
            ISkobblerHtmlGenerator skobblerHtmlGenerator,
            IControlInjector controlInjector,
            IEcoDrivingProvider ecoDrivingProvider,
            IDispatcherAdapter dispatcher,
            ISignalRConnectionEstablisher signalRConnection,
            IDataSendingController dataSendingController,
            IAttachedDeviceDisconnectHandler disconnectHandler,
            CameraViewModel cameraVm,
            EcoDrivingControlViewModel ecoDrivingVm)
        {
            this._disconnectHandler = disconnectHandler;
            this._ecoDrivingVm = ecoDrivingVm;
            this._dataSendingController = dataSendingController;
            this._cameraVm = cameraVm;
            this._controlInjector = controlInjector;
            this._deviceDataProvider = deviceDataProvider;
            this._alertsProvider = alertsProvider;
            this._appFlowProvider = appFlowProvider;
            this._cameraManager = cameraManager;
            this._routeManager = routeManager;
            this._gpsInterpreter = gpsInterpreter;
            this._obdManager = obdManager;
            // The thread adapter is taken from the factory instead of being injected. The field
            // setters below use it to raise their change notifications on the UI thread.
            this._threadAdapter = instanceFactory.GetThread();
            this._fuelConsumptionProvider = fuelConsumptionProvider;
            this._oxyPlotChart = oxyPlotChart;
            this._skobblerHtmlGenerator = skobblerHtmlGenerator;
            this._ecoDrivingProvider = ecoDrivingProvider;
            this._dispatcher = dispatcher;
            this._signalRConnection = signalRConnection;
            // These handlers are attached once, for the whole life of the view model. Several of
            // them run work that ends in property setters, and those setters marshal their
            // notifications to the UI thread.
            this._gpsInterpreter.NewData += this.GpsInterpreter_NewData;
            this._gpsInterpreter.SignalLost += this._gpsInterpreter_SignalLost;
            this._obdManager.ObdDataRecieved += this.ObdManager_ObdDataRecieved;
            this._obdManager.ObdRequestQueueFinished += this._obdManager_ObdRequestQueueFinished;
            this._obdManager.FullPackageObdDataRecieved += this._obdManager_FullPackageObdDataRecieved;
            this._obdManager.FuelTypeRecieved += this._obdManager_FuelTypeRecieved;
            this._obdManager.TransmissionLost += this._obdManager_ObdConnectionLost;
            this._fuelConsumptionProvider.NewReading += this.FuelConsumptionProvider_NewReading;
            this._alertsProvider.PropertyChanged += this._alertsProvider_PropertyChanged;
            this._cameraVm.AlterCameraInitalizingVisibility += this._cameraVm_AlterCameraInitalizingVisibility;
            this._routeManager.ForceRouteEnd += this._routeManager_ForceRouteEnd;
            // The four helpers share the same converter and providers. The last argument is true
            // only for the large field and false for the two small fields and the chart.
            this._largeField = new CustomFieldHelper(
                units,
                fuelConsumptionProvider,
                this._routeManager,
                this._ecoDrivingProvider,
                true);
            this._smallField1 = new CustomFieldHelper(
                units,
                fuelConsumptionProvider,
                this._routeManager,
                this._ecoDrivingProvider,
                false);
            this._smallField2 = new CustomFieldHelper(
                units,
                fuelConsumptionProvider,
                this._routeManager,
                this._ecoDrivingProvider,
                false);
            this._chart = new CustomFieldHelper(
                units,
                fuelConsumptionProvider,
                this._routeManager,
                this._ecoDrivingProvider,
                false);
            // Passing true fills all four slots from their stored selections and sends the first
            // visible-parameter list to the OBD manager before any page is shown.
            this.UpdateCustomFieldSelections(this._needToUpdateAllCustomFields);
        }

        private async void _routeManager_ForceRouteEnd(
            object sender,
            EventArgs e)
        {
            // The request is marshaled onto the dispatcher because EndRoute changes bound
            // properties and navigates. ForceEndRoute starts EndRoute without the handler waiting
            // for it.
            this._dispatcher.Invoke(
                () =>
                {
                    this.ForceEndRoute();
                });
        }

        /// <summary>
        /// Returns true only when the user confirms and EndRoute has finished. Cancel returns false
        /// and leaves the route running untouched.
        /// </summary>
        public async Task<bool> AskForRouteEnding()
        {
            if (await StaticClasses.MessageBox.ShowOkCancel(
                Resources.MessageBoxDoYouWantToExitAndEndTheTrip,
                string.Empty))
            {
                await this.EndRoute();
                return true;
            }
            return false;
        }

        public async Task EndRoute()
        {
            // Adding route points is turned off and the speed-based distance accumulator is reset
            // before anything else, so no new points are appended while the route is being torn
            // down.
            GlobalVariables.AddingPointsToRouteAllowed = false;
            OBDManager.ResetDistanceFromSpeedComputing();
            StaticClasses.Logger.Append("[MainViewModel:EndRoute] user agreed to end the route", LogLevel.Any);
            if (this._routeManager.CurrentRouteData != null)
            {
                StaticClasses.Logger.Append("[MainViewModel:EndRoute] current route duration is: "
                    + this._routeManager.CurrentRouteData.Duration + " \nstarting timestamp: "
                    + this._routeManager.CurrentRouteData.ApiModel.DateTime + " \ncurrent time: " + DateTime.UtcNow, LogLevel.Any);
            }
            else
            {
                StaticClasses.Logger.Append("[MainViewModel:EndRoute] route data was null", LogLevel.Any);
            }
            // The shutting-down overlay stays up while the background stop work runs, and it is
            // cleared again before or after navigation depending on platform.
            this.ShuttingDownVisibility = true;
            // StopRouteProcessing runs on a thread-pool task so that stopping the transmission,
            // ending the route and stopping the camera do not block the UI thread. The await makes
            // sure the chart clear and status save below happen only after that work has finished.
            await Task.Run(
                async () =>
                {
                    await this.StopRouteProcessing();
                });
            this._oxyPlotChart.Clear();
            this._ecoDrivingVm.StopUpdates();
            this._routeManager.SaveStatus();
            // Scripts are locked again before the map control is unregistered on the following
            // lines, so any late GPS event becomes a no-op instead of calling into a missing
            // control.
            this._scriptLock = true;
            this._dataSendingController.RouteEndByUserOccured();
            this._controlInjector.UnRegister<IMapControlSkobblerAdapter>();
            // Makes the next NavigatedTo rebuild every slot instead of only a picked one.
            this._needToUpdateAllCustomFields = true;
            CameraManager.TurnedOnForThisSession = false;
            // On iPhone the SignalR connection is stopped, the shutdown overlay is dropped, and
            // the overlays are hidden. A 650 ms pause then comes before navigation continues.
            if (GlobalVariables.CurrentPlatform == MobilePlatform.IPhone)
            {
                await this._signalRConnection.StopConnection();

                this.ShuttingDownVisibility = false;
                this.RaiseShouldHideOverlays();
                await Task.Delay(650);
            }

            // When the back stack is not ready yet, the code waits one second and then calls
            // GoBack anyway, without checking CanGoBack again.
            if (!StaticClasses.Navigation.CanGoBack)
            {
                await Task.Delay(1000);
            }
            StaticClasses.Navigation.GoBack();

            // Resets the overlays so that the next visit starts with the chart and eco-driving
            // initializing screens shown and with no lost-connection flag.
            this.ShuttingDownVisibility = false;
            this._ecoDrivingVm.InitalizingEcoDrivingVisibility = true;
            this.InitalizingChartVisibility = true;
            this._lostConnection = false;
        }

        public async Task NavigatedTo()
        {
            // When the attached device disconnected while the app was in the background, the whole
            // start-up sequence is skipped and no state is reset.
            if (this._disconnectHandler.DisconnectedWhileBackground)
            {
                StaticClasses.Logger.Append("[MainViewModel:NavigatedTo] not executing, cause DisconnectedWhileBackground", LogLevel.Any);
                return;
            }

            StaticClasses.Logger.Append("[MainViewModel:NavigatedTo] executing:", LogLevel.Any);
            this._lostConnection = false;
            this.InitalizingChartVisibility = true;
            this.ShuttingDownVisibility = false;

            StaticClasses.Logger.Append("- camera initalization", LogLevel.Any);
            // Start-up order is camera first, then data collection, then field selection. Field
            // selection comes last, so the OBD manager receives the visible-parameter list after
            // collection has started.
            await this._cameraVm.InitalizeCamera();
            StaticClasses.Logger.Append("- data collection start", LogLevel.Any);
            await this._appFlowProvider.StartDataCollection();
            StaticClasses.Logger.Append("- custom fields update", LogLevel.Any);
            // On a first visit or after a route end this refreshes all slots. Otherwise it
            // refreshes only the slot stored in CustomFieldToUpdate by a selection command, and
            // nothing when that value is -1.
            this.UpdateCustomFieldSelections(this._needToUpdateAllCustomFields);
            this._needToUpdateAllCustomFields = false;
            this._firstRun = false;
            StaticClasses.Logger.Append("- map visibility value refresh", LogLevel.Any);
            // The map visibility setting may have been changed on another page, so bindings are
            // told to re-read it on every arrival.
            this.RaisePropertyChanged(() => this.MapVisibility);
        }

        public void MainPageLoaded()
        {
            StaticClasses.Logger.Append("[MainViewModel:PageLoaded]", LogLevel.Any);
        }

        /// <summary>
        /// Each read of this property, and of the commands below, builds a new RelayCommand with no
        /// CanExecute condition, so the command is always executable.
        /// </summary>
        public RelayCommand RecordCommand
        {
            get
            {
                return
                    new RelayCommand(
                        () =>
                        {
                            this._cameraVm.Record();
                        });
            }
        }

        /// <summary>
        /// The slot index is stored globally before navigating. When the field picker page returns,
        /// UpdateCustomFieldSelections(false) refreshes only this slot and resends the OBD request
        /// list.
        /// </summary>
        public RelayCommand SelectionLargeField
        {
            get
            {
                return
                    new RelayCommand(
                        () =>
                        {
                            GlobalVariables.CustomFieldToUpdate = (int)CustomFieldsPickerStates.LargeCustomField;
                            StaticClasses.Navigation.Navigate(PageNames.FieldPickerPage);
                        });
            }
        }

        public RelayCommand SelectionSmallField1
        {
            get
            {
                return
                    new RelayCommand(
                        () =>
                        {
                            GlobalVariables.CustomFieldToUpdate = (int)CustomFieldsPickerStates.SmallCustomField1;
                            StaticClasses.Navigation.Navigate(PageNames.FieldPickerPage);
                        });
            }
        }

        public RelayCommand SelectionSmallField2
        {
            get
            {
                return
                    new RelayCommand(
                        () =>
                        {
                            GlobalVariables.CustomFieldToUpdate = (int)CustomFieldsPickerStates.SmallCustomField2;
                            StaticClasses.Navigation.Navigate(PageNames.FieldPickerPage);
                        });
            }
        }

        /// <summary>
        /// The chart slot goes to the chart picker page rather than the field picker page, but it
        /// relies on the same global index mechanism.
        /// </summary>
        public RelayCommand SelectionChart
        {
            get
            {
                return
                    new RelayCommand(
                        () =>
                        {
                            GlobalVariables.CustomFieldToUpdate = (int)CustomFieldsPickerStates.Chart;
                            StaticClasses.Navigation.Navigate(PageNames.ChartPickerPage);
                        });
            }
        }

        /// <summary>
        /// Setting -1 marks that no slot was picked. On return UpdateCustomFieldSelections changes
        /// no slot and does not resend the OBD parameter list. The driver stats and full menu
        /// commands do the same.
        /// </summary>
        public RelayCommand NavigateToContactsPageCommand
        {
            get
            {
                return
                    new RelayCommand(
                        () =>
                        {
                            GlobalVariables.CustomFieldToUpdate = -1;
                            StaticClasses.Navigation.Navigate(PageNames.CallPage);
                        });
            }
        }

        public RelayCommand NavigateToDriverStatsPageCommand
        {
            get
            {
                return
                    new RelayCommand(
                        () =>
                        {
                            GlobalVariables.CustomFieldToUpdate = -1;
                            StaticClasses.Navigation.Navigate(PageNames.DriverStatsPage);
                        });
            }
        }

        public RelayCommand FullMenuCmd
        {
            get
            {
                return new RelayCommand(
                    () =>
                    {
                        GlobalVariables.CustomFieldToUpdate = -1;
                        StaticClasses.Navigation.Navigate(PageNames.FullMenuPage);
                    });
            }
        }

        /// <summary>
        /// The transmission is resolved from SimpleIoc each time the command runs. The tag read
        /// request is queued at high priority, ahead of routine polling.
        /// </summary>
        public RelayCommand Read
        {
            get
            {
                return new RelayCommand(
                    () =>
                    {
                        SimpleIoc.Default.GetInstance<IOBDTransmission>().
                            AddHighPriorityRequest(OBDRequests.AdapterTagRead);
                    });
            }
        }

        public RelayCommand Write
        {
            get
            {
                return new RelayCommand(
                    () =>
                    {
                        // Builds the adapter tag write request by appending the current Label text
                        // to the command prefix. The request is matched against the expected
                        // answer and queued at high priority.
                        SimpleIoc.Default.GetInstance<IOBDTransmission>().
                            AddHighPriorityRequest(
                            new OBDRequest
                            {
                                Message = "AT @3 " + this.Label,
                                ExpectedAnswer = "@3",
                                OBDType = ObdDataType.AdapterTagWrite
                            });
                    });
            }
        }

        /// <summary>
        /// When the OBD request queue finishes and the current route has no GPS data, or the latest
        /// GPS sample is old, the altitude and distance-to fields are refreshed from current state
        /// so they do not stay stale. Any exception is logged and not rethrown.
        /// </summary>
        private void _obdManager_ObdRequestQueueFinished(object sender, EventArgs e)
        {
            try
            {
                if (GlobalVariables.CurrentRouteData != null)
                {
                    if (!GlobalVariables.CurrentRouteData.HasGpsData || this._dataSendingController.CurrentFullDataModel.GpsData.IsOld)
                    {
                        UpdateCustomFieldValues(CustomFieldType.GpsAltitude);
                        UpdateCustomFieldValues(CustomFieldType.GpsDistanceTo);
                    }
                }
            }
            catch (Exception ex)
            {
                StaticClasses.Logger.Append("[MainViewModel:ObdRequestQueueFinished] could not update cause of", ex);
            }
        }

        private void _cameraVm_AlterCameraInitalizingVisibility(
            object sender,
            bool e)
        {
            this.CameraInitalizingScreen = e;
        }

        private void ObdManager_ObdDataRecieved(object sender, EventArgs e)
        {
            // Every single interpreted reading is offered to all four helpers through the OBD
            // overload of UpdateCustomFieldValues.
            this.UpdateCustomFieldValues(OBDManager.LastInterpretedReading);
        }

        private void _obdManager_FuelTypeRecieved(object sender, EventArgs e)
        {
            // A fuel type change rebuilds all four selections, as on first start, so that values
            // depending on fuel are recalculated and the OBD request list is resent.
            this.UpdateCustomFieldSelections(true);
        }

        /// <summary>
        /// After a full OBD package, each slot whose type maps to an OBD data type and has a
        /// current reading gets that reading pushed. If two slots show the same type, that reading
        /// is pushed twice. Each push goes through all four helpers.
        /// </summary>
        private void _obdManager_FullPackageObdDataRecieved(object sender, EventArgs e)
        {
            if (ViewDataConverter.CustomFieldTypeCanConvertToObdDataType(this._largeFieldStat.Type))
            {
                var largeType = ViewDataConverter.CustomFieldTypeToObdDataType(this._largeFieldStat.Type);
                if (OBDManager.CurrentReadings.ContainsKey(largeType))
                {
                    this.UpdateCustomFieldValues(OBDManager.CurrentReadings[largeType]);
                }
            }

            if (ViewDataConverter.CustomFieldTypeCanConvertToObdDataType(this._smallField1Stat.Type))
            {
                var small1Type = ViewDataConverter.CustomFieldTypeToObdDataType(this._smallField1Stat.Type);
                if (OBDManager.CurrentReadings.ContainsKey(small1Type))
                {
                    this.UpdateCustomFieldValues(OBDManager.CurrentReadings[small1Type]);
                }
            }

            if (ViewDataConverter.CustomFieldTypeCanConvertToObdDataType(this._smallField2Stat.Type))
            {
                var small2Type = ViewDataConverter.CustomFieldTypeToObdDataType(this._smallField2Stat.Type);
                if (OBDManager.CurrentReadings.ContainsKey(small2Type))
                {
                    this.UpdateCustomFieldValues(OBDManager.CurrentReadings[small2Type]);
                }
            }

            if (ViewDataConverter.CustomFieldTypeCanConvertToObdDataType(this._chartStatus.Model.Type))
            {
                var chartType = ViewDataConverter.CustomFieldTypeToObdDataType(this._chartStatus.Model.Type);
                if (OBDManager.CurrentReadings.ContainsKey(chartType))
                {
                    this.UpdateCustomFieldValues(OBDManager.CurrentReadings[chartType]);
                }
            }

            // The same GPS fallback used after the request queue finishes is applied once the
            // package has been processed.
            if (GlobalVariables.CurrentRouteData != null)
            {
                if (!GlobalVariables.CurrentRouteData.HasGpsData || this._dataSendingController.CurrentFullDataModel.GpsData.IsOld)
                {
                    this.UpdateCustomFieldValues(CustomFieldType.GpsAltitude);
                    this.UpdateCustomFieldValues(CustomFieldType.GpsDistanceTo);
                }
            }
        }

        private void _obdManager_ObdConnectionLost(object sender, EventArgs e)
        {
            // Scripts are locked and the map control is unregistered, so later GetMapInstance
            // calls return null. The flag then makes WebBrowserControlLoadCompleted treat the lost
            // connection as a possible reason to return early.
            this._scriptLock = true;
            this._lostConnection = true;
            this.RaiseShouldHideOverlays();
            this._controlInjector.UnRegister<IMapControlSkobblerAdapter>();
        }

        private void FuelConsumptionProvider_NewReading(object sender, EventArgs e)
        {
            // Fuel burnt is the only field type refreshed when the consumption provider reports a
            // new reading.
            this.UpdateCustomFieldValues(CustomFieldType.FuelBurnt);
            this.UpdateCustomFieldValues(CustomFieldType.FuelBurnt);
            this.UpdateCustomFieldValues(CustomFieldType.FuelBurnt);
        }

        private async void GpsInterpreter_NewData(object sender, EventArgs e)
        {
            try
            {
                // With the BeamNG adapter enabled, samples flagged as non-drawable are dropped
                // before they reach the map or any field.
                if (BeamNGGpsAdapter.IsEnabled && this._gpsInterpreter.LastAccurateData.IsNonDrawableBeamNG)
                {
                    return;
                }

                // GpsData is updated before the map is moved, then the distance, trip time,
                // altitude and distance-to fields are refreshed.
                this.GpsData = this._gpsInterpreter.LastAccurateData;
                this.SkobblerNewGpsData(sender, e);
                this.UpdateCustomFieldValues(CustomFieldType.TraveledDistance);
                this.UpdateCustomFieldValues(CustomFieldType.TripTime);
                this.UpdateCustomFieldValues(CustomFieldType.GpsAltitude);
                this.UpdateCustomFieldValues(CustomFieldType.GpsDistanceTo);
                // Speed is taken from GPS only in GPS mode. In the OBD modes the speed field is
                // fed by OBD readings.
                if (GlobalVariables.ApplicationMode == ApplicationMode.GPS)
                {
                    this.UpdateCustomFieldValues(CustomFieldType.Speed);
                }
            }
            catch (Exception ex)
            {
                Debugger.Break();
                StaticClasses.Logger.Append("[MainViewModel:GpsInterpreter_NewData] thrown", ex);
                throw ex;
            }
        }

        private void _alertsProvider_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // When nothing subscribes to the alert message, property changes from the alerts
            // provider are ignored.
            if (this.UpdateAlertsVisibilityMessage == null)
            {
                return;
            }

            // Each known notification property maps to one message type, and its visibility is
            // read from the matching provider flag. For example, NotificationRPMHigh sends (Rpm,
            // RpmTooHigh).
            if (e.PropertyName == PropertyChangedNames.NotificationRPMHigh)
            {
                this.UpdateAlertsVisibilityMessage(
                    this,
                    new Tuple<MessageType, bool>(MessageType.Rpm, this._alertsProvider.RpmTooHigh));
                return;
            }

            if (e.PropertyName == PropertyChangedNames.NotificationFuelConsumptionHigh)
            {
                this.UpdateAlertsVisibilityMessage(
                    this,
                    new Tuple<MessageType, bool>(MessageType.FuelConsumption, this._alertsProvider.FuelConsumptionTooHigh));
                return;
            }

            if (e.PropertyName == PropertyChangedNames.NotificationTemperatureHigh)
            {
                this.UpdateAlertsVisibilityMessage(
                    this,
                    new Tuple<MessageType, bool>(MessageType.Temperature, this._alertsProvider.TemperatureTooHigh));
                return;
            }

            // Sudden braking has no flag to read, so it is always sent as visible.
            if (e.PropertyName == PropertyChangedNames.SuddenBreakingChanged)
            {
                this.UpdateAlertsVisibilityMessage(
                    this,
                    new Tuple<MessageType, bool>(MessageType.SuddenBraking, true));
            }
        }

        private void RaiseShouldHideOverlays()
        {
            if (this.ShouldHideOverlaysIOS != null)
            {
                this.ShouldHideOverlaysIOS(
                    this,
                    EventArgs.Empty);
            }
        }

        /// <summary>
        /// Recomputed from the camera functionality configuration on every read. No change
        /// notification is raised for it.
        /// </summary>
        public bool RecordButtonVisibility
        {
            get
            {
                return ApplicationConfiguration.CameraFunctionality
                    == FunctionalityState.On;
            }
        }

        public bool InitalizingChartVisibility
        {
            get
            {
                return this._initalizingChartVisibility;
            }

            set
            {
                this._initalizingChartVisibility = value;
                StaticClasses.Logger.Append("[MainViewModel:InitalizingChartVisibility] set to " + value, LogLevel.Any);
                // The notification goes through the dispatcher, because this setter is called from
                // ChartStatus, which can run on a non-UI thread.
                this._dispatcher.Invoke(
                    () =>
                    {
                        this.RaisePropertyChanged(() => this.InitalizingChartVisibility);
                    });
            }
        }

        public bool RecordButtonEnabled
        {
            get
            {
                return this._recordButtonEnabled;
            }

            set
            {
                this._recordButtonEnabled = value;
                this.RaisePropertyChanged(() => this.RecordButtonEnabled);
            }
        }

        public bool CameraInitalizingScreen
        {
            get
            {
                return this._cameraInitalizingScreen;
            }

            set
            {
                this._cameraInitalizingScreen = value;
                this.RaisePropertyChanged(() => this.CameraInitalizingScreen);
            }
        }

        /// <summary>
        /// Passes through the chart's plot model. It is re-notified after each AddChartData call so
        /// that bound plot views redraw.
        /// </summary>
        public PlotModel ChartPlotModel
        {
            get
            {
                return this._oxyPlotChart.PlotModel;
            }
        }

        public bool ShuttingDownVisibility
        {
            get
            {
                return this._shuttingDownVisibility;
            }

            set
            {
                this._shuttingDownVisibility = value;
                this.RaisePropertyChanged(() => this.ShuttingDownVisibility);
            }
        }

        private string _label;

        public string Label
        {
            get
            {
                return this._label;
            }

            set
            {
                this._label = value;
                this.RaisePropertyChanged(() => this.Label);
            }
        }

        public string Manufacturer
        {
            get
            {
                // With no vehicle set, both Manufacturer and Model return an empty string.
                if (GlobalVariables.Vehicle != null)
                {
                    return GlobalVariables.Vehicle.Manufacturer;
                }

                return string.Empty;
            }
        }

        public string Model
        {
            get
            {
                if (GlobalVariables.Vehicle != null)
                {
                    return GlobalVariables.Vehicle.Model;
                }

                return string.Empty;
            }
        }

        public bool EcoDrivingVisibility
        {
            get { return GlobalVariables.ApplicationMode.IsOBD(); }
        }

        public bool CameraPreviewVisibility
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// The inverse of the stored DisableMap setting, read from settings on every access. It
        /// controls whether SkobblerNewGpsData asks the map to center and whether lost-signal
        /// handling runs at all.
        /// </summary>
        public bool MapVisibility
        {
            get
            {
                return
                    !StaticClasses.Settings.Read<bool>(
                        SettingsKeys.DisableMap);
            }
        }

        /// <summary>
        /// Rebuilt on each read from the four current models in a fixed order: large field, small
        /// field 1, small field 2, chart.
        /// </summary>
        private List<CustomFieldDataModel> _fieldList
        {
            get
            {
                var ret = new List<CustomFieldDataModel>();
                ret.Add(this._largeFieldStat);
                ret.Add(this._smallField1Stat);
                ret.Add(this._smallField2Stat);
                ret.Add(this._chartStatus.Model);
                return ret;
            }
        }

        private ChartData _chartStatus;

        public ChartData ChartStatus
        {
             get
             {
                 return this._chartStatus;
             }

             set
             {
                 this._chartStatus = value;
                 // The notification is marshaled to the UI thread through the thread adapter. The
                 // backing field has already been updated before the UI reads it.
                 this._threadAdapter.RunInUIThread(
                     () =>
                     {
                         this.RaisePropertyChanged(() => this.ChartStatus);
                     });

                 // The initializing chart overlay is cleared on the first chart value that carries
                 // a non-null StringValue. Later values leave the overlay alone.
                 if (this.InitalizingChartVisibility && this._chartStatus.StringValue != null)
                 {
                     this.InitalizingChartVisibility = false;
                 }
             }
        }

        private CustomFieldDataModel _largeFieldStat;

        public CustomFieldDataModel LargeFieldStat
        {
            get
            {
                return this._largeFieldStat;
            }

            // Unlike the value setters, the model setters below always notify, even when the same
            // model is assigned again.
            set
            {
                this._largeFieldStat = value;
                this._threadAdapter.RunInUIThread(
                    () =>
                    {
                        this.RaisePropertyChanged(() => this.LargeFieldStat);
                    });
            }
        }

        private CustomFieldDataModel _smallField1Stat;

        public CustomFieldDataModel SmallField1Stat
        {
            get
            {
                return this._smallField1Stat;
            }

            set
            {
                this._smallField1Stat = value;
                this._threadAdapter.RunInUIThread(
                    () =>
                    {
                        this.RaisePropertyChanged(() => this.SmallField1Stat);
                    });
            }
        }

        private CustomFieldDataModel _smallField2Stat;

        public CustomFieldDataModel SmallField2Stat
        {
            get
            {
                return this._smallField2Stat;
            }

            set
            {
                this._smallField2Stat = value;
                this._threadAdapter.RunInUIThread(
                    () =>
                    {
                        this.RaisePropertyChanged(() => this.SmallField2Stat);
                    });
            }
        }

        private string _largeFieldValue;

        public string LargeFieldValue
        {
            get
            {
                return this._largeFieldValue;
            }

            set
            {
                // The change notification is raised only when the text differs, so a repeated
                // reading with the same text, such as "12.3" twice, raises one notification and
                // not two.
                if (this._largeFieldValue != value)
                {
                    this._largeFieldValue = value;
                    this._threadAdapter.RunInUIThread(
                    () =>
                    {
                        this.RaisePropertyChanged(() => this.LargeFieldValue);
                    });
                }
            }
        }

        private string _smallField1Value;

        public string SmallField1Value
        {
            get
            {
                return this._smallField1Value;
            }

            set
            {
                if (this._smallField1Value != value)
                {
                    this._smallField1Value = value;
                    this._threadAdapter.RunInUIThread(
                    () =>
                    {
                        this.RaisePropertyChanged(() => this.SmallField1Value);
                    });
                }
            }
        }

        private string _smallField2Value;
        public string SmallField2Value
        {
            get
            {
                return this._smallField2Value;
            }

            set
            {
                if (this._smallField2Value != value)
                {
                    this._smallField2Value = value;
                    this._threadAdapter.RunInUIThread(
                    () =>
                    {
                        this.RaisePropertyChanged(() => this.SmallField2Value);
                    });
                }
            }
        }

        /// <summary>
        /// With initial set, all four slots are refreshed. Otherwise only the slot whose index
        /// equals GlobalVariables.CustomFieldToUpdate is refreshed. Each helper first reloads its
        /// type and value from the stored selections. A null result from RefreshValue leaves that
        /// slot's text and model unchanged.
        /// </summary>
        private void UpdateCustomFieldSelections(bool initial)
        {
            if (GlobalVariables.CustomFieldToUpdate == (int)CustomFieldsPickerStates.LargeCustomField || initial)
            {
                this._largeField.RefreshType(
                    ViewDataCustomFields.GetCurrentFieldType(
                        (int)CustomFieldsPickerStates.LargeCustomField),
                    ViewDataCustomFields.GetCurrentFieldValue(
                        (int)CustomFieldsPickerStates.LargeCustomField));
                var result = this._largeField.RefreshValue();
                if (result != null)
                {
                    this.LargeFieldValue = result.Item1;
                    this.LargeFieldStat = result.Item2;
                }
            }

            if (GlobalVariables.CustomFieldToUpdate == (int)CustomFieldsPickerStates.SmallCustomField1 || initial)
            {
                this._smallField1.RefreshType(
                    ViewDataCustomFields.GetCurrentFieldType(
                        (int)CustomFieldsPickerStates.SmallCustomField1),
                    ViewDataCustomFields.GetCurrentFieldValue(
                        (int)CustomFieldsPickerStates.SmallCustomField1));
                var result = this._smallField1.RefreshValue();
                if (result != null)
                {
                    this.SmallField1Value = result.Item1;
                    this.SmallField1Stat = result.Item2;
                }
            }

            if (GlobalVariables.CustomFieldToUpdate == (int)CustomFieldsPickerStates.SmallCustomField2 || initial)
            {
                this._smallField2.RefreshType(
                    ViewDataCustomFields.GetCurrentFieldType(
                        (int)CustomFieldsPickerStates.SmallCustomField2),
                    ViewDataCustomFields.GetCurrentFieldValue(
                        (int)CustomFieldsPickerStates.SmallCustomField2));
                var result = this._smallField2.RefreshValue();
                if (result != null)
                {
                    this.SmallField2Value = result.Item1;
                    this.SmallField2Stat = result.Item2;
                }
            }

            if (GlobalVariables.CustomFieldToUpdate == (int)CustomFieldsPickerStates.Chart || initial)
            {
                // The chart slot is refreshed through RefreshChartValue, and the result is added
                // to the plot before bindings are told the plot model changed.
                this.ChartStatus = this._chart.RefreshChartValue();
                this._oxyPlotChart.AddChartData(this.ChartStatus);
                this.RaisePropertyChanged(() => this.ChartPlotModel);
            }

            // The OBD request list is rebuilt from all four slots whenever any slot may have
            // changed. Types with no OBD counterpart convert to Unknown and are skipped, and
            // duplicates are kept. For example, if one slot shows a type without an OBD mapping,
            // the list has three entries.
            if (initial || GlobalVariables.CustomFieldToUpdate != -1)
            {
                var requestList = new List<ObdDataType>();
                foreach (var field in this._fieldList)
                {
                    var conv = ViewDataConverter.CustomFieldTypeToObdDataType(field.Type);
                    if (conv != ObdDataType.Unknown)
                    {
                        requestList.Add(conv);
                    }
                }
                this._obdManager.UpdateVisibleParameterSet(requestList);
            }
        }

        /// <summary>
        /// This OBD reading overload updates only the text of the three fields, not their models.
        /// The chart still receives new data and redraws when its helper returns a result.
        /// </summary>
        private void UpdateCustomFieldValues(OBDInterpretedResponse newData)
        {
            var ret = this._largeField.RefreshValue(newData);
            if (ret != null)
            {
                this.LargeFieldValue = ret.Item1;
            }

            ret = this._smallField1.RefreshValue(newData);
            if (ret != null)
            {
                this.SmallField1Value = ret.Item1;
            }

            ret = this._smallField2.RefreshValue(newData);
            if (ret != null)
            {
                this.SmallField2Value = ret.Item1;
            }

            var ret2 = this._chart.RefreshChart(newData);
            if (ret2 != null)
            {
                this.ChartStatus = ret2;
                this._oxyPlotChart.AddChartData(ret2);
                this.RaisePropertyChanged(() => this.ChartPlotModel);
            }
        }

        /// <summary>
        /// This field-type overload updates both text and model for each field whose helper returns
        /// a result, and the chart is handled the same way as for OBD readings.
        /// </summary>
        private void UpdateCustomFieldValues(CustomFieldType newDataType)
        {
            var ret = this._largeField.RefreshValue(newDataType, false);
            if (ret != null)
            {
                this.LargeFieldValue = ret.Item1;
                this.LargeFieldStat = ret.Item2;
            }

            ret = this._smallField1.RefreshValue(newDataType, false);
            if (ret != null)
            {
                this.SmallField1Value = ret.Item1;
                this.SmallField1Stat = ret.Item2;
            }

            ret = this._smallField2.RefreshValue(newDataType, false);
            if (ret != null)
            {
                this.SmallField2Value = ret.Item1;
                this.SmallField2Stat = ret.Item2;
            }

            var ret2 = this._chart.RefreshChart(newDataType);
            if (ret2 != null)
            {
                this.ChartStatus = ret2;
                this._oxyPlotChart.AddChartData(ret2);
                this.RaisePropertyChanged(() => this.ChartPlotModel);
            }
        }

        private GpsData _gpsData;
        public GpsData GpsData
        {
            get
            {
                return this._gpsData;
            }

            set
            {
                // The notification is raised only when the value differs by GpsData's !=
                // comparison, and it is marshaled to the UI thread.
                if (this._gpsData != value)
                {
                    this._gpsData = value;
                    this._threadAdapter.RunInUIThread(
                        () =>
                        {
                            this.RaisePropertyChanged(() => this.GpsData);
                        });
                }
            }
        }

        private void SkobblerNewGpsData(
            object sender,
            EventArgs e)
        {
            try
            {
                // Nothing is sent while scripts are locked. The centering argument is "1" when the
                // map is enabled in settings and "0" otherwise.
                if (!this._scriptLock)
                {
                    var centering = "0";
                    if (this.MapVisibility)
                    {
                        centering = "1";
                    }

                    // With a third-party OBD device or the BeamNG adapter, the last accurate
                    // sample is used and the script call runs on the dispatcher. Otherwise the
                    // current sample is used and the call runs on the calling thread.
                    if (OBDManager.DeviceType == OBDDeviceType.ThirdParty
                        || BeamNGGpsAdapter.IsEnabled)
                    {
                        this._dispatcher.Invoke(
                            () =>
                            {
                                this.InvokeScript(
                                    "setCenter",
                                    new[]
                                    {
                                        this._gpsInterpreter.LastAccurateData.GetLatitudeJS(),
                                        this._gpsInterpreter.LastAccurateData.GetLongitudeJS(),
                                        centering
                                    });

                                // Once a position has been sent, any no-signal overlay on the map
                                // is hidden again.
                                var mapInstance = this.GetMapInstance();
                                if (mapInstance != null
                                    && mapInstance.NoSignalOverlayVisible)
                                {
                                    mapInstance.NoSignalOverlayVisible = false;
                                }
                            });
                    }
                    else
                    {
                        this.InvokeScript(
                            "setCenter",
                            new[]
                            {
                                this._gpsInterpreter.CurrentData.GetLatitudeJS(),
                                this._gpsInterpreter.CurrentData.GetLongitudeJS(),
                                centering
                            });
                        var mapInstance = this.GetMapInstance();
                        if (mapInstance != null
                            && mapInstance.NoSignalOverlayVisible)
                        {
                            mapInstance.NoSignalOverlayVisible = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Debugger.Break();
                StaticClasses.Logger.Append("[MainViewModel:SkobblerNewGpsData] thrown:", ex);
                throw ex;
            }
        }

        private void _gpsInterpreter_SignalLost(
            object sender,
            EventArgs e)
        {
            // Runs only when the map is enabled. The overlay stays hidden only when accuracy is
            // below 85, the position is not (0, 0), and the speed is below the configured
            // threshold. Speed comes from GPS in GPS mode and from OBD data in OBD modes, and with
            // no OBD speed the overlay is shown. Example: accuracy 40, a non-zero latitude, GPS
            // mode and a low speed give showOverlay false.
            if (this.MapVisibility)
            {
                var showOverlay = true;
                if (this._gpsInterpreter.CurrentData.Accuracy < 85)
                {
                    if (this._gpsInterpreter.CurrentData.Latitude != 0 || this._gpsInterpreter.CurrentData.Longitude != 0)
                    {
                        if (GlobalVariables.ApplicationMode == ApplicationMode.GPS)
                        {
                            if (this._gpsInterpreter.CurrentData.Speed < Configuration.SpeedBelowNotShowingNoGpsOverlay)
                            {
                                showOverlay = false;
                            }
                        }
                        else if (GlobalVariables.ApplicationMode.IsOBD())
                        {
                            if (OBDManager.ObdData.Speed.HasValue)
                            {
                                if (OBDManager.ObdData.Speed.Value
                                    < Configuration.SpeedBelowNotShowingNoGpsOverlay)
                                {
                                    showOverlay = false;
                                }
                            }
                        }
                    }
                }

                StaticClasses.Logger.Append("[MainViewModel:_gpsInterpreter_SignalLost] showOverlay is " + showOverlay, LogLevel.Any);
                this._dispatcher.Invoke(
                    () =>
                    {
                        if (showOverlay)
                        {
                            var mapInstance =
                                this.GetMapInstance();
                            if (mapInstance != null
                                && !mapInstance.NoSignalOverlayVisible)
                            {
                                mapInstance.
                                    NoSignalOverlayVisible = true;
                            }
                        }
                        else
                        {
                            // When the overlay is suppressed, the last position is still treated
                            // as usable. The map is recentred on it and, in GPS mode, the speed
                            // field is refreshed.
                            this.SkobblerNewGpsData(null, EventArgs.Empty);

                            if (GlobalVariables.ApplicationMode == ApplicationMode.GPS)
                            {
                                this.UpdateCustomFieldValues(CustomFieldType.Speed);
                            }
                        }
                    });
            }
        }

        public void NavigatingBackFromMap()
        {
            // Locks scripts until the page that hosts the map next reports that it has loaded.
            this._scriptLock = true;
        }

        public async Task NotificationFromScriptOccured(
            string message)
        {
            // Both checks use Contains, so one message can trigger both actions. A drag start
            // turns off centering through CenterButtonTapped(false), a body load unlocks scripts,
            // and every message is logged.
            if (message.Contains("leaflet_dragstart"))
            {
                this.CenterButtonTapped(false);
            }

            if (message.Contains("body_loaded"))
            {
                await this.WebBrowserPageLoadCompleted();
            }

            StaticClasses.Logger.Append(message, LogLevel.Any);
        }

        public async Task WebBrowserPageLoadCompleted()
        {
            // Only the first load after a lock does anything. The lock must be cleared before the
            // platform script call, because InvokeScript returns early while it is locked. Passing
            // true makes platform script failures get logged and not rethrown.
            if (this._scriptLock)
            {
                this._scriptLock = false;
                if (GlobalVariables.CurrentPlatform == MobilePlatform.IPhone)
                {
                    this.InvokeScript("setiOS", new string[] { }, true);
                }
                else if (GlobalVariables.CurrentPlatform == MobilePlatform.Android)
                {
                    this.InvokeScript("setAndroid", new string[] { }, true);
                }

                await this.NotifyMapSizeChange();
            }
        }

        public async Task WebBrowserControlLoadCompleted()
        {
            try
            {
                // Returns without action only when no map is registered, no new route has started
                // and the connection was lost, all at the same time.
                if (this.GetMapInstance() == null
                    && !RouteManager.NewRouteStarted
                    && this._lostConnection)
                {
                    return;
                }

                // When the control has no HTML yet, the page is generated and loaded. It later
                // reports "body_loaded" through NotificationFromScriptOccured, which unlocks
                // scripts. If the HTML is already present, scripts are unlocked right away.
                if (!this.GetMapInstance().HasHtmlLoaded)
                {
                    var html = await this._skobblerHtmlGenerator.Run();

                    StaticClasses.Logger.Append("[MainViewModel:WebBrowserControlLoadCompleted] html were not loaded upon entery", LogLevel.Any);
                    this.GetMapInstance().NavigateToHtml(html);
                    StaticClasses.Logger.Append("[MainViewModel:WebBrowserControlLoadCompleted] html did load", LogLevel.Any);
                }
                else
                {
                    StaticClasses.Logger.Append("[MainViewModel:WebBrowserControlLoadCompleted] html were loaded upon entery", LogLevel.Any);
                    await this.WebBrowserPageLoadCompleted();
                }
            }
            catch (Exception ex)
            {
                StaticClasses.Logger.Append("[MainViewModel:WebBrowserControlLoadCompleted] thrown ", ex);
                StaticClasses.Logger.Append("[MainViewModel:WebBrowserControlLoadCompleted] html were not loaded", LogLevel.Any);
                Debugger.Break();
                throw;
            }
        }

        public async Task NotifyMapSizeChange()
        {
            // A large map gets an unlocked zoom level. A small map gets a locked zoom level and
            // has centering forced back on. Nothing happens while scripts are locked or when no
            // map is registered.
            if (!this._scriptLock && this.GetMapInstance() != null)
            {
                if (this.GetMapInstance().IsLarge)
                {
                    this.GetMapInstance().InvokeScript("setUnlockedZoomLevel", new string[] { });
                }
                else
                {
                    this.GetMapInstance().InvokeScript("setLockedZoomLevel", new string[] { });
                    this.CenterButtonTapped(true);
                }
            }
        }

        public void CenterButtonTapped(bool enabled)
        {
            // With enabled false on a large map, centering is switched off in the script if it was
            // on, and the center button is shown. In every other case centering is switched on if
            // it was off, and the button is hidden.
            if (!enabled && this.GetMapInstance().IsLarge)
            {
                if (this._centering)
                {
                    this.InvokeScript("disableCentering", new string[] { });
                }

                this.GetMapInstance().CenterButtonVisible = true;
            }
            else
            {
                if (!this._centering)
                {
                    this.InvokeScript("enableCentering", new string[] { });
                }

                this.GetMapInstance().CenterButtonVisible = false;
            }

            // A small map always keeps centering on. Example: a drag on a small map calls this
            // with false, takes the else branch, and leaves _centering true.
            this._centering = enabled || !this.GetMapInstance().IsLarge;
        }

        public void SmallMapTapped()
        {
            // Scripts are locked before the map page opens, and the map page's own load completion
            // unlocks them again.
            this._scriptLock = true;
            StaticClasses.Navigation.Navigate(PageNames.MapPage);
        }

        public IMapControlSkobblerAdapter TakeOffMapControlInstance(bool fromMapPage)
        {
            var instance =
                (IMapControlSkobblerAdapter)this._controlInjector.
                    TakeOffInstance<IMapControlSkobblerAdapter>();
            // The caller's flag sets IsLarge on the control, and IsLarge then decides the zoom and
            // centering rules in NotifyMapSizeChange and CenterButtonTapped.
            instance.IsLarge = fromMapPage;
            return instance;
        }

        public IMapControlSkobblerAdapter AccessCurrentMapInstance()
        {
            return
                (IMapControlSkobblerAdapter)this._controlInjector.
                    GetInstance<IMapControlSkobblerAdapter>();
        }

        public void RegisterMapControlInstance(IMapControlSkobblerAdapter instance)
        {
            this._controlInjector.Register<IMapControlSkobblerAdapter>(instance);
        }

        public bool IsMapControlInstanceRegistered()
        {
            return this._controlInjector.IsRegistered<IMapControlSkobblerAdapter>();
        }

        private void InvokeScript(
            string name,
            string[] parameters,
            bool passExceptions = false)
        {
            // Calls made while scripts are locked are dropped without any error. A failing call is
            // logged, then rethrown unless passExceptions is true.
            if (this._scriptLock)
            {
                return;
            }

            try
            {
                this.GetMapInstance().InvokeScript(name, parameters);
            }
            catch (Exception ex)
            {
                StaticClasses.Logger.Append(">> Failed invoking script: " + name, LogLevel.Any);
                if (!passExceptions)
                {
                    throw ex;
                }

                return;
            }
        }

        private IMapControlSkobblerAdapter GetMapInstance()
        {
            // If the injector throws because no map is registered, that failure is logged and
            // turned into a null result.
            try
            {
                return
                    (IMapControlSkobblerAdapter)this._controlInjector.
                        GetInstance<IMapControlSkobblerAdapter>();
            }
            catch (Exception)
            {
                StaticClasses.Logger.Append("Tried to get instance of map while none registered", LogLevel.Any);
                return null;
            }
        }

        private async Task StopRouteProcessing()
        {
            // The OBD transmission is stopped before the route is ended. The disconnected
            // timestamp is then reset to DateTime.MinValue, and data collection and the camera are
            // stopped last.
            await this._obdManager.StopTransmissionAsync();
            await this._routeManager.EndRoute(
                true,
                true);
            StaticClasses.Settings.Write(
                SettingsKeys.ApplicationDisconnectedTimestamp,
                DateTime.MinValue);
            this._appFlowProvider.StopDataCollection();
            this._cameraManager.PerformAction(CameraManagerAction.Stop);
        }

        /// <summary>
        /// Lets the dispatcher callback start EndRoute, because the dispatcher lambda cannot await
        /// it.
        /// </summary>
        private async void ForceEndRoute()
        {
            await this.EndRoute();
        }
    }
}
