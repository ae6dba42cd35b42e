/*
 * Holds the state of the pre-drive start screen: sign-in details, vehicle choice, application mode
 * (GPS or an OBD adapter), OBD connection progress, background data synchronization and a retry
 * countdown. Events from the OBD manager, automatic connection provider, SA synchronizer,
 * remaining-data synchronizer and app flow provider are copied into bindable properties, many of
 * which raise change notifications through the dispatcher adapter. NavigatedTo runs on each
 * arrival at the page: it refreshes login and vehicle data, connects SignalR, then queues
 * Synchronize, which keeps retrying while no suitable connection exists. Choosing an OBD mode runs
 * StartOBDConnection, which allows one attempt at a time and ends in a success, failure or reset
 * state. RefreshStartButtonEnabled turns the car, mode and device checks into
 * StartDriveButtonEnabled, and StartDriveCmd checks GPS, decides whether a new route starts, and
 * navigates to the main page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VELLATIA.Models.ApiModels;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using VELLATIA.BL.Interfaces;
using VELLATIA.Models;
using VELLATIA.BL.Static;
using VELLATIA.BL.Static.Extensions;
using VELLATIA.BL.Classes;
using VELLATIA.Models.CustomExceptions;
using VELLATIA.BL.Validators;
using VELLATIA.LocalizedResources.Resources;
using VELLATIA.Adapters;

namespace VELLATIA.VM
{
    /// <summary>
    /// VM for main page
    /// </summary>
    public class StartViewModel : ViewModelBase
    {
        #region Local variables

        /// <summary>
        /// Every service is supplied through the constructor and never reassigned. The connection,
        /// synchronization and navigation code below all coordinate through these shared instances.
        /// </summary>
        private readonly IUserAuthorizationProvider _userAuthorizationProvider;
        private readonly IAutomaticConnectionProvider _automaticConnectionProvider;
        private readonly IVehicleDataProvider _vehicleDataProvider;
        private readonly IDriverAveragesProvider _driverAveragesProvider;
        private readonly IInternetConnectionTypeRecognizer _internetConnectionTypeRecognizer;
        private readonly IOBDAdapterManager _obdAdapter;
        private readonly IDataSendingController _dataSendingController;
        private readonly ICommandQueue<SynchronizationAction> _synchronizationCommandQueue;
        private readonly IOBDManager _obdManager;
        private readonly IDispatcherAdapter _dispatcherAdapter;
        private readonly IGpsInterpreter _gpsInterpreter;
        private readonly IBluetoothAdapter _bluetoothAdapter;
        private readonly IRouteManager _routeManager;
        private readonly IRemainingDataSynchronizer _remainingDataSynchronizer;
        private readonly IAppFlowProvider _appFlowProvider;
        private readonly IInstanceFactory _instanceFactory;

        private readonly ISASynchronizer _saSynchronizer;
        private readonly ISignalRAdapter _signalR;
        private readonly ISignalRConnectionEstablisher _signalRConnection;
        private readonly ISignalRLocationProvider _signalRLocation;

        /// <summary>
        /// Not readonly, because StopTimerCountdown throws the current timer away and takes a new
        /// one from the instance factory each time the countdown stops.
        /// </summary>
        private IDispacherTimerAdapter _retryTimer;
        /// <summary>
        /// Set to false by NavigatedTo once the default vehicle has been loaded. It is set back to
        /// true when the app flow provider reports the NewRoutePage or MainPage state, so the next
        /// visit reloads the default vehicle.
        /// </summary>
        public bool FirstNavigation = true;

        /// <summary>
        /// While false, ChooseObdMode and ChooseGpsModeCmd do nothing. NavigatedTo clears it for
        /// the moment it sets the dropdown to the last used mode, so that change does not trigger a
        /// new connection. It is volatile because connection code on background tasks reads it.
        /// </summary>
        private volatile bool _shouldSelectModeOnDropdownChange = true;

        /// <summary>
        /// True when the signed-in user has no vehicles in the research build. SelectedVehicleName
        /// and SelectedVehicleRegistration then show the add-vehicle prompt, and
        /// RefreshStartButtonEnabled leaves the car row unchecked.
        /// </summary>
        private bool _noVehiclesAdded;
        public bool NoVehiclesAdded {
            get {
                return _noVehiclesAdded;
            }
            set {
                _noVehiclesAdded = value;
                _dispatcherAdapter.Invoke(() =>
                    RaisePropertyChanged(() => NoVehiclesAdded));
            }
        }

        /// <summary>
        /// Lets the retry loop in ScheduleSynchronizationAttempt continue. NavigatedTo sets it to
        /// true and StartDriveCmd sets it to false, which ends a pending retry within about one
        /// second.
        /// </summary>
        private volatile bool _shouldTrySynchronizationAgain = true;

        /// <summary>
        /// Progress value copied from the remaining-data synchronizer each time it reports a status
        /// change.
        /// </summary>
        private int _syncStatusPercent = 0;
        public int SyncStatusPercent {
            get {
                return _syncStatusPercent;
            }
            set {
                _syncStatusPercent = value;
                _dispatcherAdapter.Invoke(() =>
                    RaisePropertyChanged(() => SyncStatusPercent));
            }
        }

        /// <summary>
        /// Starts as NoInternetConnection until the first Synchronize or remaining-data status
        /// arrives.
        /// </summary>
        private SynchronizationStatus _syncStatus = SynchronizationStatus.NoInternetConnection;
        public SynchronizationStatus SyncStatus {
            get { return _syncStatus; }
            set {
                _syncStatus = value;
                // Each known status is mapped to its localized text, and the SyncStatusText setter
                // raises its own notification. Any status without a case falls to default, which
                // keeps the previous text.
                switch (value) {
                    case SynchronizationStatus.PreparingSynchronization:
                        SyncStatusText = AppResources.SynchronizationStatusPreparing;
                        break;
                    case SynchronizationStatus.Synchronized:
                        SyncStatusText = AppResources.SynchronizationStatusSynchronized;
                        break;
                    case SynchronizationStatus.Synchronizing:
                        SyncStatusText = AppResources.SynchronizationStatusSynchronizing;
                        break;
                    case SynchronizationStatus.Unsynchronized:
                        SyncStatusText = AppResources.SynchronizationStatusUnsynchronized;
                        break;
                    case SynchronizationStatus.NoInternetConnection:
                        SyncStatusText = AppResources.SynchronizationStatusNoInternetConnection;
                        break;
                    case SynchronizationStatus.NoWiFiAvalible:
                        SyncStatusText = AppResources.SynchronizationStatusWaitingForWiFi;
                        break;
                    case SynchronizationStatus.UnexpectedError:
                        SyncStatusText = AppResources.SynchronizationStatusUnexpectedError;
                        break;
                    case SynchronizationStatus.CollectingData:
                        SyncStatusText = AppResources.SynchronizationStatusCollectingData;
                        break;
                    default:
                        break;
                }
                _dispatcherAdapter.Invoke(() =>
                    RaisePropertyChanged(() => SyncStatus));

            }
        }

        private string _syncStatusText;
        public string SyncStatusText {
            get {
                return _syncStatusText;
            }
            set {
                _syncStatusText = value;
                _dispatcherAdapter.Invoke(() =>
                    RaisePropertyChanged(() => SyncStatusText));
            }
        }

        private bool _carSelectionEnabled = true;
        public bool CarSelectionEnabled {
            get { return _carSelectionEnabled; }
            set {
                _carSelectionEnabled = value;
                _dispatcherAdapter.Invoke(() =>
                    RaisePropertyChanged(() => CarSelectionEnabled));
            }
        }

        private bool _saSynchronizationVisibility;
        public bool SaSynchronizationVisibility {
            get { return _saSynchronizationVisibility; }
            set {
                _saSynchronizationVisibility = value;
                RaisePropertyChanged(() => SaSynchronizationVisibility);
            }
        }

        private bool _mainPageLoadingOverlayVisibility;
        public bool MainPageLoadingOverlayVisibility
        {
            get { return _mainPageLoadingOverlayVisibility; }
            set
            {
                _mainPageLoadingOverlayVisibility = value;
                RaisePropertyChanged(() => MainPageLoadingOverlayVisibility);
            }
        }

        private bool _carRowCheckBoxVisibility;
        public bool CarRowCheckBoxVisibility {
            get { return _carRowCheckBoxVisibility; }
            set {
                _carRowCheckBoxVisibility = value;
                _dispatcherAdapter.Invoke(() =>
                    RaisePropertyChanged(() => CarRowCheckBoxVisibility));
            }
        }

        private bool _drivingModeRowCheckBoxVisibility;
        public bool DrivingModeRowCheckBoxVisibility {
            get { return _drivingModeRowCheckBoxVisibility; }
            set {
                _drivingModeRowCheckBoxVisibility = value;
                RaisePropertyChanged(() => DrivingModeRowCheckBoxVisibility);
            }
        }

        private bool _deviceRowCheckBoxVisibility;
        public bool DeviceRowCheckBoxVisibility {
            get { return _deviceRowCheckBoxVisibility; }
            set {
                _deviceRowCheckBoxVisibility = value;
                RaisePropertyChanged(() => DeviceRowCheckBoxVisibility);
            }
        }

        private string _email;
        public string Email {
            get {
                return _email;
            }
            set {
                _email = value;
                RaisePropertyChanged(() => Email);
            }
        }

        private string _saSynchronizationStatus;
        public string SaSynchronizationStatus {
            get {
                return _saSynchronizationStatus;
            }
            set {
                _saSynchronizationStatus = value;
                RaisePropertyChanged(() => SaSynchronizationStatus);
            }
        }

        private List<ApplicationMode> _avaliableModes;
        public List<ApplicationMode> AvaliableModes {
            get {
                return _avaliableModes;
            }
        }

        /// <summary>
        /// Stored in GlobalVariables.ApplicationMode, so every other reader of that global sees the
        /// same mode. The start button is re-evaluated before the notification is raised, because
        /// the mode row check depends on it.
        /// </summary>
        public ApplicationMode SelectedMode {
            get { return GlobalVariables.ApplicationMode; }
            set {
                GlobalVariables.ApplicationMode = value;
                RefreshStartButtonEnabled();
                RaisePropertyChanged(() => SelectedMode);
            }
        }

        private ApplicationMode _applicationModeDropdownSelection;
        public ApplicationMode ApplicationModeDropdownSelection {
            get {
                return _applicationModeDropdownSelection;
            }
            set {
                _applicationModeDropdownSelection = value;
                RaisePropertyChanged(() => ApplicationModeDropdownSelection);
            }
        }

        /// <summary>
        /// The getter reads GlobalVariables.Vehicle, and the setter hands the vehicle to the
        /// vehicle data provider. The name and registration notifications are raised too, because
        /// both values are derived from the same global vehicle.
        /// </summary>
        public VehicleModel SelectedVehicle {
            get
            {
                return GlobalVariables.Vehicle;
            }
            set {
                _vehicleDataProvider.SetVehicle(value);
                RaisePropertyChanged(() => SelectedVehicle);
                RaisePropertyChanged(() => SelectedVehicleName);
                RaisePropertyChanged(() => SelectedVehicleRegistration);
            }
        }

        /// <summary>
        /// Picks the first match in this order: the add-vehicle prompt when NoVehiclesAdded is
        /// true; the vehicle's ToString(false) when signed in with a vehicle set; otherwise the
        /// generic select prompt. For example, a signed-out user with a global vehicle still sees
        /// the select prompt. The setter is empty, so assigned values are ignored.
        /// </summary>
        public string SelectedVehicleName {
            get
            {
                var name = AppResources.SelectVehiclePageTitleLower;
                if (NoVehiclesAdded)
                {
                    name = AppResources.NewRoutePageAddVehicle;
                }
                else if(LoggedIn && GlobalVariables.Vehicle != null)
                {
                    name = GlobalVariables.Vehicle.ToString(false);
                }
                return name;
            }
            set {
            }
        }

        /// <summary>
        /// Uses the same precedence as SelectedVehicleName. A signed-in user whose vehicle has a
        /// null or empty RegistrationNumber gets the no-registration text instead of a blank.
        /// </summary>
        public string SelectedVehicleRegistration
        {
            get
            {
                var registration = AppResources.StartViewModelChooseTheCheYouWantToDrive;
                if (NoVehiclesAdded)
                {
                    registration = AppResources.NewRoutePageAddVehicleDescription;
                }
                else if(LoggedIn && GlobalVariables.Vehicle != null)
                {
                    registration = GlobalVariables.Vehicle.RegistrationNumber;
                    if (string.IsNullOrEmpty(registration))
                    {
                        registration = AppResources.StartViewModelNoRegistrationNumber;
                    }
                }
                return registration;
            }
            set {
            }
        }

        private string _selectedObdDeviceName;
        /// <summary>
        /// Name of the OBD device to which we are connected right now, or that we were connected to last time we connected to it
        /// </summary>
        public string SelectedObdDeviceName
        {
            get
            {
                return _selectedObdDeviceName;
            }
            set
            {
                _selectedObdDeviceName = value;
                _dispatcherAdapter.Invoke(() =>
                    RaisePropertyChanged(() => SelectedObdDeviceName));
            }
        }

        /// <summary>
        /// Writes the incognito flag to the global, swaps the start button caption between the
        /// incognito and normal texts, and re-evaluates whether the start button is enabled.
        /// </summary>
        public bool IncognitoModeEnabled {
            get
            {
                return GlobalVariables.IncognitoMode;
            }
            set
            {
                GlobalVariables.IncognitoMode = value;
                StartDriveButtonText = value ? AppResources.StartPageStartIncognitoDriveButtonText : AppResources.StartPageStartDriveButtonText;
                RefreshStartButtonEnabled();
                RaisePropertyChanged(() => IncognitoModeEnabled);
            }
        }

        private string _startDriveButtonText = AppResources.StartPageStartDriveButtonText;
        public string StartDriveButtonText
        {
            get { return _startDriveButtonText; }
            set
            {
                _startDriveButtonText = value;
                RaisePropertyChanged(() => StartDriveButtonText);
            }
        }

        /// <summary>
        /// The setter needs a non-null state, because it reads value.Text and value.DevicesText to
        /// build the combined status string.
        /// </summary>
        private AutomaticConnectionState _automaticConnectionStatus;
        public AutomaticConnectionState AutomaticConnectionStatus
        {
            get
            {
                return _automaticConnectionStatus;
            }
            set
            {
                _automaticConnectionStatus = value;
                // The text and device text are joined with one space. A Text of "SEARCHING" with a
                // null DevicesText gives "SEARCHING " with a trailing space, because concatenating
                // null adds nothing.
                AutomaticConnectionStatusString = value.Text + " " + value.DevicesText;
                _dispatcherAdapter.Invoke(() =>
                    RaisePropertyChanged(() => AutomaticConnectionStatus));
            }
        }

        private string _automaticConnectionStatusString;
        public string AutomaticConnectionStatusString
        {
            get
            {
                return _automaticConnectionStatusString;
            }
            set
            {
                _automaticConnectionStatusString = value;
                _dispatcherAdapter.Invoke(() =>
                    RaisePropertyChanged(() => AutomaticConnectionStatusString));
            }
        }

        /// <summary>
        /// Unlike most setters here, the field is written inside the dispatched action, so the
        /// stored value and its notifications change together. ConnectionStatusVisible is also
        /// raised because the view may depend on it together with this row.
        /// </summary>
        private bool _obdDeviceConnectionRowVisibility = false;
        public bool ObdDeviceConnectionRowVisibility
        {
            get
            {
                return _obdDeviceConnectionRowVisibility;
            }
            set
            {
                _dispatcherAdapter.Invoke(() =>
                {
                    this._obdDeviceConnectionRowVisibility = value;
                    RaisePropertyChanged(() => ObdDeviceConnectionRowVisibility);
                    RaisePropertyChanged(() => ConnectionStatusVisible);
                });
            }
        }

        private bool _closingOBDConnectionVisibility;
        public bool ClosingOBDConnectionVisibility
        {
            get
            {
                return _closingOBDConnectionVisibility;
            }
            set
            {
                _closingOBDConnectionVisibility = value;
                _dispatcherAdapter.Invoke(() =>
                    RaisePropertyChanged(() => ClosingOBDConnectionVisibility));
            }
        }

        private bool _loggedIn;
        public bool LoggedIn {
            get
            {
                return _loggedIn;
            }
            set {
                _loggedIn = value;
                RaisePropertyChanged(() => LoggedIn);
            }
        }

        private bool _incognitoRowVisibility;
        public bool IncognitoRowVisibility {
            get {
                return _incognitoRowVisibility;
            }
            set {
                _incognitoRowVisibility = value;
                RaisePropertyChanged(() => IncognitoRowVisibility);
            }
        }

        private bool _retryObdConnectionButtonEnabled = false;
        public bool RetryObdConnectionButtonEnabled
        {
            get
            {
                return _retryObdConnectionButtonEnabled;
            }
            set
            {
                _retryObdConnectionButtonEnabled = value;
                _dispatcherAdapter.Invoke(() =>
                    RaisePropertyChanged(() => RetryObdConnectionButtonEnabled));
            }
        }

        private bool _manualObdConnectionButtonEnabled = false;
        public bool ManualObdConnectionButtonEnabled
        {
            get
            {
                return _manualObdConnectionButtonEnabled;
            }
            set
            {
                _manualObdConnectionButtonEnabled = value;
                _dispatcherAdapter.Invoke(() =>
                    RaisePropertyChanged(() => ManualObdConnectionButtonEnabled));
            }
        }

        /// <summary>
        /// The field is written inside the dispatched action, so a read of the getter shows the new
        /// value only once that action has run.
        /// </summary>
        private bool _startDriveButtonEnabled;
        public bool StartDriveButtonEnabled
        {
            get
            {
                return _startDriveButtonEnabled;
            }
            set
            {
                _dispatcherAdapter.Invoke(() =>
                {
                    this._startDriveButtonEnabled = value;
                    RaisePropertyChanged(() => StartDriveButtonEnabled);
                });
            }
        }

        /// <summary>
        /// Set to true only by SetConnectionStatusConnecting. StartOBDConnectionTask and
        /// CancelOBDConnection both read it to tell whether a connection attempt is in progress.
        /// </summary>
        private bool _connectionRingVisibility;
        /// <summary>
        /// Has accent color
        /// </summary>
        public bool ConnectionRingVisibility
        {
            get
            {
                return _connectionRingVisibility;
            }
            set
            {
                _dispatcherAdapter.Invoke(() =>
                {
                    this._connectionRingVisibility = value;
                    RaisePropertyChanged(() => ConnectionRingVisibility);
                    RaisePropertyChanged(() => ConnectionStatusVisible);
                });
            }
        }

        /// <summary>
        /// Indicates, whether area where is information about OBD connection status is visible
        /// </summary>
        public bool ConnectionStatusVisible
        {
            // Computed, not stored. The setters of ConnectionRingVisibility and
            // ObdConnectionSucceededVisibility raise its notification, because it depends on both
            // of them.
            get
            {
                return ConnectionRingVisibility || ObdConnectionSucceededVisibility;
            }
        }

        private bool _obdSearchingDevices = false;
        public bool ObdSearchingDevices
        {
            get
            {
                return _obdSearchingDevices;
            }
            set
            {
                _obdSearchingDevices = value;
                _dispatcherAdapter.Invoke(() =>
                    RaisePropertyChanged(() => ObdSearchingDevices));
            }
        }

        private bool _obdConnectionFailedVisibility = false;
        public bool ObdConnectionFailedVisibility
        {
            get
            {
                return _obdConnectionFailedVisibility;
            }
            set
            {
                _obdConnectionFailedVisibility = value;
                _dispatcherAdapter.Invoke(() =>
                    RaisePropertyChanged(() => ObdConnectionFailedVisibility));
            }
        }

        private bool _obdConnectionSucceededVisibility = false;
        public bool ObdConnectionSucceededVisibility
        {
            get
            {
                return _obdConnectionSucceededVisibility;
            }
            set
            {
                _dispatcherAdapter.Invoke(() =>
                {
                    this._obdConnectionSucceededVisibility = value;
                    RaisePropertyChanged(() => ObdConnectionSucceededVisibility);
                    RaisePropertyChanged(() => ConnectionStatusVisible);
                });
            }
        }

        /// <summary>
        /// Holds the seconds left before an automatic retry. Setting it also updates
        /// TimerCountdownString, so the view can show it as text.
        /// </summary>
        private int _timerCountdown = 0;
        public int TimerCountdown
        {
            get
            {
                return _timerCountdown;
            }
            set
            {
                _timerCountdown = value;
                TimerCountdownString = value.ToString();
                _dispatcherAdapter.Invoke(() =>
                {
                    RaisePropertyChanged(() => TimerCountdown);
                });
            }
        }

        private String _timerCountdownString;
        public String TimerCountdownString
        {
            get
            {
                return _timerCountdownString;
            }
            set
            {
                _timerCountdownString = value;
                _dispatcherAdapter.Invoke(() =>
                {
                    RaisePropertyChanged(() => TimerCountdownString);
                });
            }
        }

        /// <summary>
        /// Prevents StartTimerCountdown from subscribing the Tick handler twice. _retryTimer_Tick
        /// also ignores ticks that arrive after StopTimerCountdown has cleared it.
        /// </summary>
        private volatile bool _timerRunning = false;

        #endregion


        #region Constructor

        /// <summary>
        /// The applicationUnits argument is accepted but not stored.
        /// </summary>
        public StartViewModel(
            ISignalRLocationProvider signalRLocation,
            ISignalRConnectionEstablisher signalRConnection,
            ISASynchronizer saSynchronizer,
            ISignalRAdapter signalRAdapter,
            IAppFlowProvider appFlowProvider,
            IApplicationUnitsConverter applicationUnits,
            IUserAuthorizationProvider userAuthorizationProvider,
            IRouteManager routeManager,
            IInstanceFactory instanceFactory,
            IRemainingDataSynchronizer remainingDataSynchronizer,
            IAutomaticConnectionProvider automaticConnection,
            IVehicleDataProvider vehicleDataProvider,
            IDriverAveragesProvider driverAveragesProvider,
            IInternetConnectionTypeRecognizer internetRecognizer,
            IOBDAdapterManager obdAdapter,
            IDataSendingController dataSendingController,
            ICommandQueue<SynchronizationAction> synchronizationCommandQueue,
            IOBDManager obdManager,
            IDispatcherAdapter dispatcherAdapter,
            IGpsInterpreter gpsInterpreter,
            IBluetoothAdapter bluetoothAdapter)
        {
            // The fields are assigned before the initial property writes at the end, because those
            // setters use _dispatcherAdapter, and SelectedMode goes through
            // RefreshStartButtonEnabled, which reads _userAuthorizationProvider.
            _signalRLocation = signalRLocation;
            _signalR = signalRAdapter;
            _signalRConnection = signalRConnection;
            _saSynchronizer = saSynchronizer;
            _instanceFactory = instanceFactory;
            _appFlowProvider = appFlowProvider;
            _routeManager = routeManager;
            _dataSendingController = dataSendingController;
            _obdAdapter = obdAdapter;
            _vehicleDataProvider = vehicleDataProvider;
            _automaticConnectionProvider = automaticConnection;
            _userAuthorizationProvider = userAuthorizationProvider;
            _driverAveragesProvider = driverAveragesProvider;
            _internetConnectionTypeRecognizer = internetRecognizer;
            _synchronizationCommandQueue = synchronizationCommandQueue;
            _obdManager = obdManager;
            _dispatcherAdapter = dispatcherAdapter;
            _gpsInterpreter = gpsInterpreter;
            _bluetoothAdapter = bluetoothAdapter;
            _remainingDataSynchronizer = remainingDataSynchronizer;

            // The first retry timer. StopTimerCountdown replaces it each time the countdown is
            // stopped.
            _retryTimer = instanceFactory.GetDispatcherTimer();

            // events: obdManagers transmission lost
            _obdManager.TransmissionLost += _obdDisconnectHandler_ObdConnectionLost;

            // Lets the app flow provider reset FirstNavigation when the app returns to the
            // new-route or main page.
            _appFlowProvider.ApplicationStateChanged += _appFlowProvider_ApplicationStateChanged;

            // Registers Synchronize as the queue's Synchronize action. NavigatedTo and SyncCommand
            // then only call the queue, so the queue runs the actual work.
            _synchronizationCommandQueue.DefineCommand(SynchronizationAction.Synchronize, async () =>
            { await Synchronize(); });

            _saSynchronizer.StatusChanged += _saSynchronizer_StatusChanged;

            _remainingDataSynchronizer.SynchronizationStasusChanged += _remainingDataSynchronizer_SynchronizationStasusChanged;

            _automaticConnectionProvider.VehicleTagRead += _automaticConnectionProvider_VehicleTagRead;
            _automaticConnectionProvider.PropertyChanged += _automaticConnectionProvider_PropertyChanged;

            // The initial state: no connection row, start button disabled, mode None and no device
            // name. Setting SelectedMode also runs RefreshStartButtonEnabled once.
            ObdDeviceConnectionRowVisibility = false;
            StartDriveButtonEnabled = false;
            SelectedMode = ApplicationMode.None;
            SelectedObdDeviceName = null;
        }

        /// <summary>
        /// Copies the synchronizer's status and progress into bindable properties. Both setters
        /// raise their notifications through the dispatcher.
        /// </summary>
        private void _remainingDataSynchronizer_SynchronizationStasusChanged(object sender, EventArgs e)
        {
            this.SyncStatus = _remainingDataSynchronizer.Status;
            this.SyncStatusPercent = _remainingDataSynchronizer.PercentageProgress;
        }

        /// <summary>
        /// Called when the automatic connection provider reads a tag from the adapter. The tag is
        /// then matched against vehicle labels.
        /// </summary>
        private void _automaticConnectionProvider_VehicleTagRead(object sender, EventArgs e)
        {
            SelectVehicleByTag(_automaticConnectionProvider.AdapterTag);
        }

        /// <summary>
        /// Writes the field directly and raises the notification through the dispatcher, instead of
        /// using the setter, which raises it directly. A Status of 40 is shown as "40%". Any
        /// exception is swallowed, so this handler never throws back into the synchronizer.
        /// </summary>
        private void _saSynchronizer_StatusChanged(object sender, EventArgs e)
        {
            try
            {
                _saSynchronizationStatus = _saSynchronizer.Status + "%";

                _dispatcherAdapter.Invoke(() =>
                {
                    RaisePropertyChanged(() => SaSynchronizationStatus);
                });
            }
            catch (Exception) { }
        }

        /// <summary>
        /// The state object from the provider becomes the displayed status, and its setter rebuilds
        /// the combined status string.
        /// </summary>
        private void _automaticConnectionProvider_PropertyChanged(object sender, AutomaticConnectionState e)
        {
            AutomaticConnectionStatus = e;
        }


        /// <summary>
        /// Only NewRoutePage and MainPage set FirstNavigation, so the next NavigatedTo reloads the
        /// default vehicle. Other states leave it as it is.
        /// </summary>
        private void _appFlowProvider_ApplicationStateChanged(object sender, ApplicationState e)
        {
            switch (e)
            {
                case ApplicationState.NewRoutePage:
                case ApplicationState.MainPage:
                    FirstNavigation = true;
                    break;
            }
        }

        #endregion


        #region Datasource

        /// <summary>
        /// Entry point each time the start page is shown. A request to connect to a device skips
        /// all other setup and starts a manual connection; otherwise the page state, SignalR and
        /// background synchronization are refreshed.
        /// </summary>
        public async Task NavigatedTo()
        {
            // This parameter leads to StartOBDConnection(false), a manual attempt. Such an attempt
            // keeps the WiFi host values already set and stores them on success.
            if (StaticClasses.Navigation.NavigationParameter == Resources.NavigationParameters.StartPageShouldConnectToDevice)
            {
                _dispatcherAdapter.Invoke(() =>
                {
                    StaticClasses.Navigation.PopFromBackstack();
                });
                await StartOBDConnection(false);
            }
            else
            {
                // One-shot flag: the backstack entry is popped once and the flag is cleared, so
                // later visits do not pop again.
                if (GlobalVariables.ShouldPopFromBackstack)
                {
                    StaticClasses.Navigation.PopFromBackstack();
                    GlobalVariables.ShouldPopFromBackstack = false;
                }

                if (_userAuthorizationProvider.LoggedIn)
                {
                    this.LoggedIn = true;
                    this.IncognitoRowVisibility = true;

                    // The research model shows the stored email and counts vehicles to set
                    // NoVehiclesAdded. Other models show the stored personal code and do not
                    // change NoVehiclesAdded.
                    if (ApplicationConfiguration.ApplicationModel == BL.Static.ApplicationModel.Research)
                    {
                        Email = StaticClasses.Settings.Read<string>(BL.Static.Resources.SettingsKeys.UserEmail);
                        NoVehiclesAdded = _vehicleDataProvider.Vehicles.Count == 0;
                    }
                    else
                    {
                        Email = StaticClasses.Settings.Read<string>(BL.Static.Resources.SettingsKeys.PersonalCode);
                    }
                }
                else
                {
                    this.LoggedIn = false;
                    this.IncognitoRowVisibility = false;
                    Email = AppResources.StartPageNotSigned;
                }

                // The default vehicle is reloaded on the first visit, when no vehicle is selected,
                // or while the BeamNG GPS mock is enabled. The mode-restore flag is also raised,
                // so the last used mode is read from settings just below.
                if (FirstNavigation || (SelectedVehicle == null) || BL.Mocks.BeamNGGpsAdapter.IsEnabled)
                {
                    GlobalVariables.ShouldSelectModeOnNewRoutePage = true;
                    _vehicleDataProvider.SetVehicle(_vehicleDataProvider.GetDefaultVehicle());
                    FirstNavigation = false;
                    SASynchronizer.NeedsUpdatePackageNumberToApi = true;
                }

                // Notifies the view about all three vehicle-derived properties, because the
                // vehicle may have been replaced through the provider above rather than through
                // the SelectedVehicle setter.
                RaisePropertyChanged(() => SelectedVehicle);
                RaisePropertyChanged(() => SelectedVehicleName);
                RaisePropertyChanged(() => SelectedVehicleRegistration);
                MainPageLoadingOverlayVisibility = false;

                RefreshStartButtonEnabled();

                // Restores the last application mode saved by StartDriveCmd into the dropdown
                // only. SelectedMode itself is not changed here.
                if (GlobalVariables.ShouldSelectModeOnNewRoutePage)
                {
                    ApplicationModeDropdownSelection = StaticClasses.Settings.Read<ApplicationMode>(Resources.SettingsKeys.LastAppliactionMode);
                    GlobalVariables.ShouldSelectModeOnNewRoutePage = false;
                }
                // we should display Last Used Application Mode - app came from background
                if (VELLATIA.BL.Static.StaticClasses.Navigation.NavigationParameter == VELLATIA.BL.Static.Resources.NavigationParameters.StartPageShouldDisplayLastUsedApplicationMode)
                {
                    // The dropdown is set while _shouldSelectModeOnDropdownChange is false, so a
                    // dropdown change reaching ChooseObdMode or ChooseGpsModeCmd does nothing, and
                    // no new connection starts for the mode already in use.
                    this._shouldSelectModeOnDropdownChange = false;
                    ApplicationModeDropdownSelection = GlobalVariables.ApplicationMode;
                    this._shouldSelectModeOnDropdownChange = true;
                    StaticClasses.Navigation.PopAllFromBackstack();
                }

                // before navigating to main page, SignalR connection must be established
                if (ApplicationConfiguration.SignalRFunctionality == FunctionalityState.On)
                {
                    await _signalRConnection.StartConnection();
                }
                // Re-enables synchronization retries, which StartDriveCmd switched off before
                // leaving the page.
                this._shouldTrySynchronizationAgain = true;
                // A synchronization is queued only when nothing is pending. The long-running task
                // is not awaited, so NavigatedTo can finish while synchronization and its retries
                // continue.
                if (_synchronizationCommandQueue.CommandQueueCount == 0)
                {
                    Task.Factory.StartNew(() => _synchronizationCommandQueue.Call(SynchronizationAction.Synchronize), TaskCreationOptions.LongRunning);
                }

                // One-shot request: the flag is cleared before the drive command runs, so
                // returning to the page later does not start a route again.
                if (GlobalVariables.ShouldStartNewRouteImmediately)
                {
                    GlobalVariables.ShouldStartNewRouteImmediately = false;
                    StartDriveCmd.Execute(null);
                }
            }
        }

        /// <summary>
        /// Runs when the OBD manager reports lost transmission. Car selection is re-enabled and the
        /// failure state starts the retry countdown.
        /// </summary>
        private void _obdDisconnectHandler_ObdConnectionLost(object sender, System.EventArgs e)
        {
            CarSelectionEnabled = true;
            SetConnectionStatusFailure(true);
        }
        #endregion

        #region Commands

        /// <summary>
        /// Navigate to Add Vehicle Page
        /// </summary>
        public RelayCommand AddVehicleCommand
        {
            // Like most navigation commands here, a new RelayCommand is created on every read. The
            // countdown is stopped first, so its last tick cannot run RetryObdConnectionCmd after
            // the user has left the page.
            get
            {
                return new RelayCommand(() =>
                {
                    StopTimerCountdown();
                    StaticClasses.Navigation.Navigate(Resources.PageNames.AddEditCarPage);
                }
                );
            }
        }

        /// <summary>
        /// Navigate to Connection Guide
        /// </summary>
        public RelayCommand GuideCommand
        {
            get
            {
                return new RelayCommand(async () =>
                {
                    StopTimerCountdown();
                    StaticClasses.Navigation.Navigate(Resources.PageNames.ConnectionGuidePage);
                }
               );
            }
        }

        /// <summary>
        /// Navigate to Select Vehicle Page
        /// </summary>
        public RelayCommand SelectVehicleCmd
        {
            get
            {
                return new RelayCommand(() =>
                {
                    StopTimerCountdown();
                    StaticClasses.Navigation.Navigate(Resources.PageNames.SelectVehiclePage);
                }
                );
            }
        }

        /// <summary>
        /// Navigate to Driving Stats Page
        /// </summary>
        public RelayCommand OverviewCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    StopTimerCountdown();
                    StaticClasses.Navigation.Navigate(Resources.PageNames.DriverStatsPage);
                }
                );
            }
        }

        /// <summary>
        /// Navigate to Settings Page
        /// </summary>
        public RelayCommand SettingsCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    StopTimerCountdown();
                    StaticClasses.Navigation.Navigate(Resources.PageNames.SettingsPage);
                }
                );
            }
        }

        /// <summary>
        /// Start synchronizing data to server
        /// </summary>
        public RelayCommand SyncCommand
        {
            // The queue call runs on a thread from the instance factory and is blocked on with
            // Wait there, so the command returns at once.
            get
            {
                return new RelayCommand(() =>
                {
                    // to prevent user from clicking many times get internet connection, bcz its slow
                    if (_synchronizationCommandQueue.CommandQueueCount == 0)
                    {
                        IThreadAdapter thread = _instanceFactory.GetThread();
                        thread.Initalize(() => { _synchronizationCommandQueue.Call(SynchronizationAction.Synchronize).Wait(); });
                        thread.Start();
                    }
                }
                );
            }
        }

        /// <summary>
        /// Navigate to Account Page
        /// </summary>
        public RelayCommand AccountCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    StaticClasses.Navigation.Navigate(Resources.PageNames.AccountPage);
                }
                );
            }
        }

        /// <summary>
        /// Navigate to Sign In Page
        /// </summary>
        public RelayCommand SignInCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    StaticClasses.Navigation.Navigate(Resources.PageNames.SignInPage);
                }
                );
            }
        }

        /// <summary>
        /// This command and the two below differ only in the mode passed to ChooseObdMode.
        /// </summary>
        public RelayCommand ChooseObdBT2ModeCmd
        {
            get
            {
                return new RelayCommand(async () =>
                {
                    await ChooseObdMode(ApplicationMode.OBD_BT2);
                }
                );
            }
        }

        public RelayCommand ChooseObdBT4ModeCmd
        {
            get
            {
                return new RelayCommand(async () =>
                {
                    await ChooseObdMode(ApplicationMode.OBD_BT4);
                }
                );
            }
        }

        public RelayCommand ChooseObdWiFiModeCmd
        {
            get
            {
                return new RelayCommand(async () =>
                {
                    await ChooseObdMode(ApplicationMode.OBD_WiFi);
                }
                );
            }
        }

        private volatile bool _automaticConnectionInProgress = false;

        /// <summary>
        /// Does nothing while _shouldSelectModeOnDropdownChange is false. Otherwise it applies the
        /// mode, shows the connection row and starts an automatic attempt; StartOBDConnection drops
        /// the call if an attempt is already running.
        /// </summary>
        public async Task ChooseObdMode(ApplicationMode mode)
        {
            if (this._shouldSelectModeOnDropdownChange)
            {
                // The adapter type is set before SelectedMode, so the adapter instance later
                // fetched by StartOBDConnectionTask matches the chosen mode.
                _obdAdapter.SetAdapterType(mode);
                SelectedMode = mode;
                ObdDeviceConnectionRowVisibility = true;
                CarSelectionEnabled = true;
                // Pairs with the Cancel call in CancelOBDConnection, so a connection started here
                // is not affected by an earlier cancellation.
                _automaticConnectionProvider.UnCancel();
                await StartOBDConnection(true);
            }
        }

        /// <summary>
        /// Cancels current OBD connection
        /// </summary>
        /// <param name="setGpsMode">True, if should switch dropdown to GPS mode</param>
        public async Task CancelOBDConnection(bool setGpsMode = false)
        {
            // check, if connection is in progress --> if is, we need to cancel it
            if (this.ConnectionRingVisibility)
            {
                // Cancels the provider's run and raises ClosingOBDConnectionVisibility.
                // StartOBDConnectionTask clears that flag when it finishes, and the loop below
                // waits for it.
                _automaticConnectionProvider.Cancel();
                // hide all connection messages
                this.ClosingOBDConnectionVisibility = true;
                _obdManager.SetAdapterType(OBDDeviceType.NoAdapter);
                this.ConnectionRingVisibility = false;
                this.ObdDeviceConnectionRowVisibility = false;
                this.ObdConnectionFailedVisibility = false;
                this.ObdConnectionSucceededVisibility = false;
                if (setGpsMode)
                {
                    // this will set application mode to GPS
                    this.ApplicationModeDropdownSelection = ApplicationMode.GPS;
                }
                else
                {
                    // this will set application mode to None
                    this.ApplicationModeDropdownSelection = ApplicationMode.None;
                }
                // Checks the flag every 50 ms, so the method returns only after the running
                // attempt has reached the end of StartOBDConnectionTask.
                while (this.ClosingOBDConnectionVisibility)
                {
                    await System.Threading.Tasks.Task.Delay(50);
                }
            }
        }

        public RelayCommand ChooseGpsModeCmd
        {
            get
            {
                return new RelayCommand(async () =>
                {
                    // Respects the same dropdown guard as ChooseObdMode. Any running OBD attempt
                    // is cancelled and awaited before GPS mode is applied.
                    if (this._shouldSelectModeOnDropdownChange)
                    {
                        StopTimerCountdown();
                        await CancelOBDConnection(true);
                        CarSelectionEnabled = true;
                        // Repeated here because CancelOBDConnection changes the adapter type only
                        // when an attempt was in progress; after an earlier success the adapter
                        // would otherwise stay selected.
                        _obdManager.SetAdapterType(OBDDeviceType.NoAdapter);

                        SelectedMode = ApplicationMode.GPS;
                        this.ConnectionRingVisibility = false;
                        this.ObdDeviceConnectionRowVisibility = false;
                        this.ObdConnectionFailedVisibility = false;
                        this.ObdConnectionSucceededVisibility = false;
                    }
                }
                );
            }
        }

        public RelayCommand StartDriveCmd
        {
            get
            {
                // The start button is disabled and the loading overlay shown first, so a second
                // tap cannot start another run while the checks below are awaited.
                return new RelayCommand(async () =>
                {
                    StopTimerCountdown();
                    StartDriveButtonEnabled = false;
                    MainPageLoadingOverlayVisibility = true;
                    // Ends the remaining-data synchronizer before leaving for the drive.
                    _remainingDataSynchronizer.Dispose();
                    // GPS is started here only to check that it works, then stopped right away. If
                    // GPS is unavailable the overlay is hidden and the start button re-checked.
                    bool gpsRunning = await _gpsInterpreter.Start();
                    if (gpsRunning == true)
                    {
                        _gpsInterpreter.Stop();
                        bool shouldStartNewRoute;
                        // A signed-in user resumes the unfinished route unless it has a vehicle id
                        // that is no longer in the vehicle list. In that case a new route is
                        // forced without asking the route manager.
                        if (_userAuthorizationProvider.LoggedIn == true)
                        {
                            // An empty vehicle id skips the lookup, so such a route goes to the
                            // route manager's decision instead.
                            if (this._routeManager.CurrentRouteData != null &&
                                this._routeManager.CurrentRouteData.ApiModel.VehicleId != Guid.Empty && // bcz on new app flow there is NO vehicle id
                                this._vehicleDataProvider.Vehicles.Find(p => p.Id == this._routeManager.CurrentRouteData.ApiModel.VehicleId) == null)
                            { // user removed vehicle that he used on unfinished route
                                GlobalVariables.ShouldStartNewRoute = ShouldStartNewRouteStatus.Yes;
                                StaticClasses.Logger.Append("[StartViewModel:StartDriveCmd] user deleted vehicle that was used in potentialy unifinished route", LogLevel.Any);
                            }
                            else
                            {
                                // The route manager decides whether the stored route is continued,
                                // and its answer is logged and turned into the global Yes or No
                                // status.
                                bool value = await this._routeManager.ShouldStartNewRoute(true);
                                StaticClasses.Logger.Append("[StartViewModel:StartDriveCmd] should start new route returned " + value.ToString(), LogLevel.Any);
                                if (value == true)
                                {
                                    GlobalVariables.ShouldStartNewRoute = ShouldStartNewRouteStatus.Yes;
                                }
                                else
                                {
                                    GlobalVariables.ShouldStartNewRoute = ShouldStartNewRouteStatus.No;
                                }
                            }
                        }
                        else // incognito mode
                        {
                            // Without a signed-in user every drive is a new route and incognito
                            // mode is forced on.
                            GlobalVariables.ShouldStartNewRoute = ShouldStartNewRouteStatus.Yes;
                            GlobalVariables.IncognitoMode = true;
                        }
                        bool result = true;
                        // SA synchronization happens only with the smart adapter. When it fails,
                        // navigation is blocked and the connection is shown as failed.
                        if (OBDManager.DeviceType == OBDDeviceType.SmartAdapter) // => we are online if we are connected to sensorcore obd
                        {
                            // While this flag is true, Synchronize skips its work and its later
                            // steps stop at their checks, so background synchronization does not
                            // run at the same time as the SA synchronization.
                            SaSynchronizationVisibility = true;
                            result = await _saSynchronizer.Synchronize();
                        }
                        if (result == true)
                        {
                            // The mode is saved for NavigatedTo to restore on a later visit, and
                            // the current vehicle becomes the default that GetDefaultVehicle can
                            // return.
                            StaticClasses.Settings.Write(Resources.SettingsKeys.LastAppliactionMode, SelectedMode);
                            if (GlobalVariables.Vehicle != null)
                                _vehicleDataProvider.SetVehicleAsDefault(GlobalVariables.Vehicle.Id);

                            // Stops any pending synchronization retry and marks the logs to be
                            // sent again on the next synchronization.
                            _shouldTrySynchronizationAgain = false;
                            _shouldSynchronizeLogs = true;
                            StaticClasses.Navigation.Navigate(Resources.PageNames.MainPage);
                        }
                        else
                        {
                            MainPageLoadingOverlayVisibility = false;
                            SetConnectionStatusFailure(true);
                        }
                        // Cleared on both outcomes, which lets Synchronize run again afterwards.
                        SaSynchronizationVisibility = false;
                    }
                    else
                    {
                        // GPS did not start, so the overlay is removed and the button state is
                        // recomputed instead of leaving it disabled.
                        MainPageLoadingOverlayVisibility = false;
                        RefreshStartButtonEnabled();
                    }
                }
                );
            }
        }

        public RelayCommand ManageVehiclesCmd
        {
            get
            {
                return new RelayCommand(() =>
                {
                    StopTimerCountdown();
                    StaticClasses.Navigation.Navigate(Resources.PageNames.SelectVehiclePage);
                }
                );
            }
        }

        /// <summary>
        /// The countdown is stopped before the new attempt, so the timer does not fire a second
        /// retry during it. The Tick handler also runs this command when the countdown reaches
        /// zero.
        /// </summary>
        public RelayCommand RetryObdConnectionCmd
        {
            get
            {
                return new RelayCommand(async () =>
                {
                    StopTimerCountdown();
                    await StartOBDConnection(true);
                }
                );
            }
        }

        public RelayCommand ManualObdConnectionCmd
        {
            get
            {
                return new RelayCommand(async () =>
                {
                    // on iOS, we are using WiFi
                    if (GlobalVariables.CurrentPlatform == MobilePlatform.IPhone)
                    {
                        // Each validator throws ValidationException when its value is invalid. The
                        // failure message and failure state, which starts the countdown, are shown
                        // and the command returns without navigating.
                        try
                        {
                            new IPAddressValidator(GlobalVariables.WiFiHostIP);
                        }
                        catch (ValidationException ex)
                        {
                            StaticClasses.MessageBox.Show(AppResources.MessageBoxInvalidIPAddress);
                            SetConnectionStatusFailure(true);
                            return;
                        }
                        try
                        {
                            new IPPortValidator(GlobalVariables.WiFiHostPort);
                        }
                        catch (ValidationException ex)
                        {
                            StaticClasses.MessageBox.Show(AppResources.MessageBoxInvalidIPPort);
                            SetConnectionStatusFailure(true);
                            return;
                        }
                    }
                    // Other platforms, and iPhone with a valid IP and port, go to the device list
                    // page.
                    StopTimerCountdown();
                    StaticClasses.Navigation.Navigate(Resources.PageNames.MultipleDevicesPage);
                }
                );
            }
        }
        #endregion

        #region Data sync

        /// <summary>
        /// Attempts to retry synchronization 10 seconds later,
        /// unless synchronization retries were cancelled meanwhile.
        /// </summary>
        private async Task ScheduleSynchronizationAttempt()
        {
            // Together with Synchronize this forms a retry loop: every no-connection outcome waits
            // here and then calls Synchronize again, repeating until a usable connection is found
            // or the flag is cleared.
            if (_shouldTrySynchronizationAgain == true)
            {
                StaticClasses.Logger.Append("Next sync tryout in 10s", LogLevel.Any);
                // Waits in one-second steps and checks the flag after each step. If StartDriveCmd
                // clears it 3.5 s in, the loop ends after its fourth delay.
                for (int i = 0; i < 10 && _shouldTrySynchronizationAgain == true; i++)
                {
                    await Task.Delay(1000);
                }
                if (_shouldTrySynchronizationAgain == false)
                {
                    StaticClasses.Logger.Append("cancelled sync tryout", LogLevel.Any);
                }
                else
                {
                    await Synchronize();
                }
            }
        }

        /// <summary>
        /// Stays true until the logger reports a successful upload. StartDriveCmd sets it back to
        /// true, so the logs are sent again on the next synchronization.
        /// </summary>
        private bool _shouldSynchronizeLogs = true;

        /// <summary>
        /// Runs only while signed in and while no SA synchronization is showing. No internet, or a
        /// mobile data connection while sync is limited to WiFi, sets the matching status and
        /// schedules a retry. Otherwise logs, OBD names, driver averages and vehicles are refreshed
        /// in turn before the remaining-data synchronizer starts.
        /// </summary>
        private async Task Synchronize()
        {
            if (SaSynchronizationVisibility == false && LoggedIn == true)
            {
                this.SyncStatus = SynchronizationStatus.PreparingSynchronization;
                await Task.Delay(10);
                _internetConnectionTypeRecognizer.RefreshConnectionTypeManually(false);
                // The connection type is refreshed just above, so these checks use the current
                // network state rather than an old value.
                if (_internetConnectionTypeRecognizer.ConnectionType == InternetConnectionType.NoneDetected)
                {
                    StaticClasses.Logger.Append("[StartViewModel:Synchronize] recognizer detected no connection to internet, so not syncing", LogLevel.Any);
                    this.SyncStatus = SynchronizationStatus.NoInternetConnection;
                    // The retry is awaited, so this call returns only after the retry chain has
                    // ended or been cancelled.
                    await ScheduleSynchronizationAttempt();
                    await Task.Delay(1);
                }
                else if (_internetConnectionTypeRecognizer.ConnectionType == InternetConnectionType.DataConnection &&
                    StaticClasses.Settings.Read<bool>(Resources.SettingsKeys.LimitToWifi) == true)
                {
                    StaticClasses.Logger.Append("[StartViewModel:Synchronize] recognizer detected data connection while limited to wifi, so not syncing", LogLevel.Any);
                    this.SyncStatus = SynchronizationStatus.NoWiFiAvalible;
                    await ScheduleSynchronizationAttempt();
                    await Task.Delay(1);
                }
                else if (this.SaSynchronizationVisibility == false)
                {

                    // The logs are uploaded only until one upload succeeds, and a failed upload
                    // leaves the flag set for the next run.
                    if (_shouldSynchronizeLogs)
                    {
                        bool status = await StaticClasses.Logger.Synchronize();
                        StaticClasses.Logger.Append("Sending logs file successful: " + status, LogLevel.Any);
                        _shouldSynchronizeLogs = !status;
                    }

                    // update OBD adapter names
                    if (this.SaSynchronizationVisibility == false && _userAuthorizationProvider.LoggedIn == true)
                    {
                        await _automaticConnectionProvider.UpdateOBDNames();
                        await _driverAveragesProvider.DownloadFromApi(false);

                        // necessary for setting NoVehiclesAdded property (start page bottom row)
                        RaisePropertyChanged(() => NoVehiclesAdded);

                        await _vehicleDataProvider.GetVehicleDataFromApi(false);
                        // Checked again after the awaited API calls, because StartDriveCmd may
                        // have started an SA synchronization in the meantime; the remaining-data
                        // synchronizer is then not started.
                        if (this.SaSynchronizationVisibility == false)
                        {

                            // An exception from starting the remaining-data synchronizer is logged
                            // and does not propagate out of Synchronize.
                            try
                            {
                                _remainingDataSynchronizer.Start(false);
                            }
                            catch (Exception ex)
                            {
                                StaticClasses.Logger.Append("[StartViewModel:Synchronize] caught ", ex);
                            }
                        }
                    }
                }
            }
        }
        #endregion

        #region High level OBD handlers

        /// <summary>
        /// Performs all necessary operations to establish connection to OBD adapter
        /// After this call is finished, we are connected to OBD adapter or to nothing
        /// 
        /// Implements mutex
        /// </summary>
        /// <param name="automatic">True, if this connection is initiated automatically</param>
        public async Task StartOBDConnection(bool automatic)
        {
            // A call made while an attempt is in progress returns at once and does not connect.
            // Because the flag is volatile, reads on other threads see its latest write.
            if (this._automaticConnectionInProgress == false)
            {
                this._automaticConnectionInProgress = true;
                // StartNew with an async lambda returns a Task<Task>. Awaiting it only waits until
                // the inner task reaches its first await, not until the connection finishes. The
                // in-progress flag is cleared only after StartOBDConnectionTask completes, also
                // when that task throws.
                await Task.Factory.StartNew(async () =>
                {
                    try
                    {
                        await StartOBDConnectionTask(automatic);
                    }
                    finally
                    {
                        this._automaticConnectionInProgress = false;
                    }
                });
            }
        }

        /// <summary>
        /// Performs all necessary operations to establish connection to OBD adapter
        /// After this call is finished, we are connected to OBD adapter or to nothing
        /// </summary>
        /// <param name="automatic">True, if this connection is initiated automatically</param>
        public async Task StartOBDConnectionTask(bool automatic)
        {
            // A second guard: an attempt that is already connecting shows the ring, so a new one
            // returns without doing anything.
            if (this.ConnectionRingVisibility == false)
            {
                SetConnectionStatusConnecting();
                // An automatic attempt clears the WiFi host values and the selected device before
                // running. A manual attempt keeps the values already set and saves them after a
                // success.
                if (automatic)
                {
                    GlobalVariables.WiFiHostIP = null;
                    GlobalVariables.WiFiHostPort = null;
                    this._automaticConnectionProvider.SelectDevice(null);
                }

                await Task.Delay(1);
                {
                    SelectedObdDeviceName = null;
                    if (GlobalVariables.CurrentPlatform == MobilePlatform.IPhone)
                    {
                        AutomaticConnectionStatus = new AutomaticConnectionState() { Text = AppResources.ListPickerItemSearchingDevices.ToUpper() };
                    }
                    StaticClasses.Logger.Append("will refresh status", LogLevel.Any);
                    try
                    {
                        ObdSearchingDevices = true;
                        // The adapter instance for the current adapter type refreshes its status
                        // with a limit of 6000. Every exception type below ends the same way: a
                        // message, the failure state with the countdown, clearing the closing flag
                        // and returning.
                        await _obdAdapter.GetInstance().RefreshStatus(6000);
                        StaticClasses.Logger.Append("did refresh status", LogLevel.Any);
                    }
                    catch (Models.CustomExceptions.TimeoutException ex)
                    {
                        // The logger entry and failure state match those of the other catch
                        // blocks; clearing ClosingOBDConnectionVisibility before returning lets a
                        // waiting CancelOBDConnection return.
                        StaticClasses.Logger.Append("[StartViewModel:StartOBDConnection] refresh status thrown", ex);
                        StaticClasses.MessageBox.Show("Unable to determine device state");
                        SetConnectionStatusFailure();
                        this.ClosingOBDConnectionVisibility = false;
                        return;
                    }
                    catch (System.TimeoutException ex)
                    {
                        StaticClasses.Logger.Append("[StartViewModel:StartOBDConnection] refresh status thrown", ex);
                        StaticClasses.MessageBox.Show("Unable to determine device state");
                        SetConnectionStatusFailure();
                        this.ClosingOBDConnectionVisibility = false;
                        return;
                    }
                    catch (NoBluetoothOrBrokenException ex)
                    {
                        StaticClasses.Logger.Append("[StartViewModel:StartOBDConnection] refresh status thrown", ex);
                        StaticClasses.MessageBox.Show("Your device has no proper module or it's broken.");
                        SetConnectionStatusFailure();
                        this.ClosingOBDConnectionVisibility = false;
                        return;
                    }
                    catch (Exception ex)
                    {
                        StaticClasses.MessageBox.Show("Your device has no proper module or it's broken.");
                        StaticClasses.Logger.Append("[StartViewModel:StartOBDConnection] refresh status thrown", ex);
                        SetConnectionStatusFailure();
                        this.ClosingOBDConnectionVisibility = false;
                        return;
                    }

                    // Searching ends once the status is known. The failure paths above reset it
                    // inside SetConnectionStatusFailure instead.
                    ObdSearchingDevices = false;

                    // The automatic connection run is timed so that very slow attempts can be
                    // reported.
                    var startTime = DateTime.Now;
                    StaticClasses.Logger.Append("[StartViewModel:StartOBDConnection] starting algorithm", LogLevel.Any);
                    AutomaticConnectionAction result = await this._automaticConnectionProvider.Run();
                    var endTime = DateTime.Now;
                    TimeSpan timeDifference = endTime.Subtract(startTime);
                    StaticClasses.Logger.Append("automatic connection returned: " + result + " and took: " + timeDifference, LogLevel.Any);
                    // For example, a run of 25.3 s while signed in is reported, and a 21 s run is
                    // not.
                    if(LoggedIn && timeDifference.TotalSeconds > 22) // 22 is approx value -> 1 second on user input (when 2 devices are available and user needs to choose one) and aprox 21 when no connection/proper devices are available
                    {
                        try
                        {
                            // The report is cut off after 5000 by TimeoutAfter, and any failure is
                            // ignored, so reporting never changes the result of the connection.
                            await StaticClasses.Logger.SendConnectionTimeTooLong(timeDifference).TimeoutAfter<bool>(5000);
                        } catch { }
                    }
                    // Success shows the connected device and can enable the start button. Failure,
                    // NoDevices and NoProperDevices show the failure state with the countdown.
                    // BluetoothOff resets the mode and row instead.
                    if (result == AutomaticConnectionAction.Success)
                    {
                        if (!automatic)
                        {
                            // save the WiFi settings for later
                            StaticClasses.Settings.Write(Resources.SettingsKeys.LastSuccessfulManualAdapterAddress, GlobalVariables.WiFiHostIP);
                            StaticClasses.Settings.Write(Resources.SettingsKeys.LastSuccessfulManualAdapterPort, GlobalVariables.WiFiHostPort);
                        }
                        SetConnectionStatusSuccess();
                    }
                    else if (result == AutomaticConnectionAction.Failure)
                    {
                        SetConnectionStatusFailure();
                    }
                    else if (result == AutomaticConnectionAction.BluetoothOff)
                    {
                        // The message depends on the mode and platform: WiFi mode asks the user to
                        // join the adapter's network, Android forces Bluetooth on, and any other
                        // platform shows the Bluetooth-disabled text.
                        if (GlobalVariables.ApplicationMode == ApplicationMode.OBD_WiFi)
                        {  // on iOS when we are set to WiFi mode
                            await StaticClasses.MessageBox.Show("Wifi on your iPhone is disabled or you are not connected to any WiFi network. Please connect to your OBDII adapter's network in order to proceed.");
                        }
                        else if (GlobalVariables.CurrentPlatform == MobilePlatform.Android)
                        {
                            _bluetoothAdapter.ForceBluetoothEnabled();
                        }
                        else
                        {
                            await StaticClasses.MessageBox.Show(AppResources.EnableBluetoothPageBluetoothDisabled);
                        }

                        // Resets the mode and connection row without the failure state, so no
                        // retry countdown starts while Bluetooth is off.
                        this.ConnectionRingVisibility = false;
                        this.ApplicationModeDropdownSelection = ApplicationMode.None;
                        this.ObdDeviceConnectionRowVisibility = false;
                    }
                    else if (result == AutomaticConnectionAction.NoDevices)
                    {
                        // iPhone users get the BT4 no-devices text. Other platforms are told about
                        // paired devices, in this branch and the next.
                        if (GlobalVariables.CurrentPlatform == MobilePlatform.IPhone)
                        {
                            await StaticClasses.MessageBox.Show(AppResources.EnableBluetoothPageNoDetectedDevicesBT4);
                        }
                        else
                        {
                            await StaticClasses.MessageBox.Show(AppResources.EnableBluetoothPageNoPairedDevices);
                        }
                        SetConnectionStatusFailure();
                    }
                    else if (result == AutomaticConnectionAction.NoProperDevices)
                    {

                        if (GlobalVariables.CurrentPlatform == MobilePlatform.IPhone)
                        {
                            await StaticClasses.MessageBox.Show(AppResources.EnableBluetoothPageNoDetectedDevicesBT4);
                        }
                        else
                        {
                            await StaticClasses.MessageBox.Show(AppResources.EnableBluetoothPageNoProperPairedDevices);
                        }
                        SetConnectionStatusFailure();
                    }
                    else if (result == AutomaticConnectionAction.WrongBluetooth && this.ApplicationModeDropdownSelection.IsOBD())
                    {
                        // WrongBluetooth leads to the failure state only while the dropdown holds
                        // an OBD mode; otherwise the result is just logged.
                        ConnectionRingVisibility = false;
                        SetConnectionStatusFailure();
                    }

                    // Must run on every path that reaches here, because CancelOBDConnection waits
                    // for this flag to turn false. The early returns above clear it themselves.
                    this.ClosingOBDConnectionVisibility = false;
                }
            }
        }

        /// <summary>
        /// Sets visibility of UI elements that indicate successfull connection to the OBD adapter
        /// </summary>
        private void SetConnectionStatusSuccess()
        {
            // All success changes are made inside one dispatched action.
            _dispatcherAdapter.Invoke(() =>
            {
                ConnectionRingVisibility = false;
                ObdConnectionFailedVisibility = false;
                RetryObdConnectionButtonEnabled = true;
                ManualObdConnectionButtonEnabled = true;
                ObdConnectionSucceededVisibility = true;
                SelectedObdDeviceName = this._automaticConnectionProvider.ConnectedDeviceName;
                // _currentTagRead is cleared when each attempt starts, so it is non-empty only if
                // an adapter tag selected a vehicle during this attempt. That vehicle stays locked
                // by keeping car selection disabled.
                if (string.IsNullOrEmpty(this._currentTagRead))
                {
                    CarSelectionEnabled = true;
                }
                // Runs after the device name is set, because in OBD modes the device row check
                // needs a non-null name.
                RefreshStartButtonEnabled();
            });
        }

        /// <summary>
        /// Sets visibility of UI elements that indicate failure in connection to the OBD adapter
        /// </summary>
        private void SetConnectionStatusFailure(bool startTimer = true)
        {
            // Clearing the device name means the start button stays disabled in OBD modes until a
            // new attempt succeeds. Exceptions from the dispatched action are logged here and not
            // propagated.
            try
            {
                _dispatcherAdapter.Invoke(() =>
                {
                    ObdSearchingDevices = false;
                    ConnectionRingVisibility = false;
                    ObdConnectionSucceededVisibility = false;
                    ObdConnectionFailedVisibility = true;
                    RetryObdConnectionButtonEnabled = true;
                    ManualObdConnectionButtonEnabled = true;
                    SelectedObdDeviceName = null;
                    CarSelectionEnabled = true;
                    RefreshStartButtonEnabled();
                    // The countdown starts at the end of the failure state, so a retry follows
                    // about 10 seconds later unless something stops it.
                    if (startTimer)
                    {
                        StartTimerCountdown();
                    }
                });
            }
            catch (Exception e)
            {
                StaticClasses.Logger.Append("[StartViewModel:SetConnectionStatusFailure] thrown", e);
            }

        }

        /// <summary>
        /// Sets visibility of UI elements, that indicate that we are currently connecting to the OBD adapter
        /// </summary>
        private void SetConnectionStatusConnecting()
        {
            // Puts the page into the connecting state: the ring is shown, the retry, manual and
            // car controls are disabled, and the start button is re-evaluated. In OBD modes the
            // null device name makes it disabled.
            _dispatcherAdapter.Invoke(() =>
            {
                // A tag read from an earlier attempt must not lock car selection after this one
                // succeeds.
                _currentTagRead = "";
                ConnectionRingVisibility = true;
                ObdConnectionFailedVisibility = false;
                RetryObdConnectionButtonEnabled = false;
                ManualObdConnectionButtonEnabled = false;
                ObdConnectionSucceededVisibility = false;
                SelectedObdDeviceName = null;
                CarSelectionEnabled = false;
                RefreshStartButtonEnabled();
            });
        }
        #endregion

        #region Functiional methods

        /// <summary>
        /// The start button needs three checks to pass: a vehicle is set (skipped when signed out),
        /// a mode is chosen, and either GPS mode or an OBD mode with a connected device name. For
        /// example, signed out in GPS mode it is enabled; signed in on OBD_BT4 with a vehicle but
        /// no device name it stays disabled.
        /// </summary>
        public void RefreshStartButtonEnabled()
        {
            if (this._userAuthorizationProvider.LoggedIn)
            {
                // if == null --> there are vehicles, but none of them are selected
                CarRowCheckBoxVisibility = (!NoVehiclesAdded && GlobalVariables.Vehicle != null);
            }
            else
            {
                CarRowCheckBoxVisibility = false;
            }

            // Only ApplicationMode.None leaves the mode row unchecked.
            DrivingModeRowCheckBoxVisibility = SelectedMode != ApplicationMode.None;

            // device is needed - so that user manually connects every time until we make him better process for default device
            DeviceRowCheckBoxVisibility = (SelectedMode == ApplicationMode.GPS ||
                                          (SelectedMode.IsOBD() && SelectedObdDeviceName != null));


            // Signed-out users skip the car check, because CarRowCheckBoxVisibility is always
            // false for them.
            StartDriveButtonEnabled = ((CarRowCheckBoxVisibility || this._userAuthorizationProvider.LoggedIn == false) &&
                                      DrivingModeRowCheckBoxVisibility &&
                                      DeviceRowCheckBoxVisibility);
        }

        /// <summary>
        /// Holds the adapter tag read during the current attempt. It is set by SelectVehicleByTag,
        /// cleared by SetConnectionStatusConnecting and read by SetConnectionStatusSuccess.
        /// </summary>
        private string _currentTagRead = ""; // see usage in SelectVehicleByTag

        /// <summary>
        /// Selects vehicle with specified label
        /// </summary>
        /// <param name="tag">label of the car to be selected</param>
        private void SelectVehicleByTag(string tag)
        {
            // The tag is stored even if no vehicle matches it, so SetConnectionStatusSuccess still
            // keeps car selection disabled for the rest of this attempt.
            this._currentTagRead = tag;

            List<VehicleModel> vehicles = _vehicleDataProvider.Vehicles;
            // An exact Label comparison, and Find returns the first match. Because of C# string
            // equality, a null tag matches the first vehicle whose Label is null.
            VehicleModel foundVehicle = vehicles.Find( (VehicleModel p) => { return p.Label == tag; });
            // Car selection is locked only when a vehicle matched and the global vehicle is set
            // afterwards. Every other case leaves it enabled.
            if (foundVehicle != null)
            {
                _vehicleDataProvider.SetVehicle(foundVehicle);
                if (GlobalVariables.Vehicle != null)
                {// may be null when we scanned car label that does not exist in user's cars
                    RaisePropertyChanged(() => SelectedVehicle);
                    RaisePropertyChanged(() => SelectedVehicleName);
                    RaisePropertyChanged(() => SelectedVehicleRegistration);
                    CarSelectionEnabled = false; // so that the user cannot change the car while tag is the scope
                }
                else
                {
                    CarSelectionEnabled = true;
                }
            }
            else
            {
                CarSelectionEnabled = true;
            }
        }

        #endregion

        #region Timer control

        private void StartTimerCountdown()
        {
            if (GlobalVariables.CurrentPlatform == MobilePlatform.WP8)
            {
                return; /* For Windows Phone, we start timer directly from _obdManager_TransmissionLost, because the event is handled later and the connection would fail */
            }
            // A second start while the countdown is running would add a second Tick handler, so it
            // returns instead.
            if (this._timerRunning)
            {
                return;
            }
            this._timerRunning = true;
            // A 1-second interval starting at 10 fires the retry on the tenth tick, about 10
            // seconds after the failure.
            _retryTimer.Interval = TimeSpan.FromSeconds(1);
            _retryTimer.Tick += _retryTimer_Tick;
            TimerCountdown = 10;
            _retryTimer.Start();
        }

        /// <summary>
        /// Public so other pages can stop a pending retry. It unsubscribes the handler and replaces
        /// the timer with a new one from the factory, so no handler or elapsed time carries over to
        /// the next countdown.
        /// </summary>
        public void StopTimerCountdown()
        {
            // NULL IF WE ARE CONNECTED TO THE DEVICE (this method is called from log and help page)
            if(_retryTimer != null)
            {
                // The handler is removed before stopping, so a tick already queued on the old
                // timer does not reach _retryTimer_Tick through it.
                _retryTimer.Tick -= _retryTimer_Tick;
                _retryTimer.Stop();
            }

            // The countdown text is cleared so the view stops showing a number. The TimerCountdown
            // value itself is left as it is.
            _retryTimer = null;
            _retryTimer = _instanceFactory.GetDispatcherTimer();
            this._timerRunning = false;
            TimerCountdownString = "";
        }

        private void _retryTimer_Tick(object sender, EventArgs e)
        {
            // A tick that arrives after StopTimerCountdown has run is ignored.
            if (!this._timerRunning)
            {
                return;
            }
            // The decrement goes through the setter, so the text and notification update on every
            // tick: 10, 9, and so on to 0.
            TimerCountdown--;
            if (TimerCountdown == 0)
            {
                // The timer is stopped before the retry runs. RetryObdConnectionCmd stops it again
                // and then awaits StartOBDConnection(true).
                StopTimerCountdown();
                RetryObdConnectionCmd.Execute(null);
            }
        }

        #endregion
    }
}
