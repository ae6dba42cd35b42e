/*
 * Backs a driver overview page: NavigatedTo builds a newest-first history of past routes,
 * downloads driver averages when a personal code is stored, loads OBD trouble codes and their
 * history from the error-codes handler, and sets the bool flags the view binds to for choosing
 * which message or list to show. The constructor only stores its dependencies, so the collections
 * stay empty and the downloading flag stays on until NavigatedTo has run. Later, the context
 * commands and SelectStatisticsContext replace DriverStatistics with overall, current-trip or
 * single-route figures, and each of them closes the statistics-mode dropdown. Closing or opening
 * that dropdown also raises PageAppBarVisibility with the opposite value.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using GalaSoft.MvvmLight.Command;
using System.Threading.Tasks;
using VELLATIA.BL.Classes;
using VELLATIA.BL.Interfaces;
using static VELLATIA.BL.Static.Resources;
using static VELLATIA.BL.Static.StaticClasses;
using VELLATIA.Models;
using VELLATIA.Models.ApiModels;
using VELLATIA.LocalizedResources.Resources;
using GalaSoft.MvvmLight;

namespace VELLATIA.VM
{
    public class OverviewViewModelObsolete : ViewModelBase
    {
        private readonly IDataSendingController _dataSendingController;
        private readonly IDriverAveragesProvider _driverAveragesProvider;
        private readonly IRouteManager _routeManager;
        private readonly IVehicleDataProvider _vehicleDataProvider;
        private readonly IErrorCodesHandler _errorCodesHandler;
        private ObservableCollection<DriverStatisticsModel> _driverStatistics;
        private bool _noErrorCodes;
        private bool _cannotReadErrorCodes;
        private bool _notYetReadErrorCodes;
        /// <summary>
        /// Backs ErrorsFoundVisibility.
        /// </summary>
        private bool _callToService;
        /// <summary>
        /// Starts true so the downloading indicator shows from construction until NavigatedTo
        /// finishes without throwing.
        /// </summary>
        private bool _downloadingStatsVisibility = true;
        private bool _couldNotLoadStatsVisibility;
        /// <summary>
        /// The overall context is the initial label, matching the context that NavigatedTo selects
        /// for a registered driver.
        /// </summary>
        private string _currentStatisticsContext = AppResources.DriverStatsPageStatisticsContextOverall;
        private bool _noStatsToDisplayVisibility;
        private bool _notRegisteredVisibility;
        private bool _statisticsModeDropdownVisibility;
        private bool _currentTripButtonVisibility;
        private bool _noTripsInHistoryVisibility;
        private VehicleModel _selectedVehicle;
        private bool _noErrorCodesHistory;

        private ObservableCollection<RouteDataModel> _routesHistory = new ObservableCollection<RouteDataModel>();
        private ObservableCollection<OBDTroubleCode> _troubleCodes = new ObservableCollection<OBDTroubleCode>();
        private ObservableCollection<OBDTroubleCode> _troubleCodesHistory = new ObservableCollection<OBDTroubleCode>();

        public OverviewViewModelObsolete(IErrorCodesHandler errorCodesHandler, IVehicleDataProvider vehicleDataProvider, IDataSendingController dataSendingController, IDriverAveragesProvider driverAveragesProvider, IRouteManager routeManager)
        {
            _errorCodesHandler = errorCodesHandler;
            _vehicleDataProvider = vehicleDataProvider;
            _dataSendingController = dataSendingController;
            _driverAveragesProvider = driverAveragesProvider;
            _routeManager = routeManager;
        }

        /// <summary>
        /// Back press closes an open statistics-mode dropdown first, so the page is left only when
        /// the dropdown is already closed.
        /// </summary>
        public void HandleBackKeyPressed()
        {
            if (StatisticsModeDropdownVisibility)
            {
                StatisticsModeDropdownVisibility = false;
                return;
            }

            Navigation.GoBack();
        }

        public void NavigatedFrom()
        {
        }

        public async Task NavigatedTo()
        {
            try
            {
                // When the page was opened from a tile, the back stack is cleared before anything
                // else is loaded.
                if (Navigation.NavigationParameter.Contains(NavigationParameters.FromTile))
                {
                    Logger.Append("[DriverStatsViewModel.NavigatedTo] from tile", LogLevel.Any);
                    Navigation.PopAllFromBackstack();
                }

                // Reads the static RouteManager, not the injected _routeManager used in the rest
                // of this method.
                CurrentTripButtonVisibility = RouteManager.NewRouteStarted;

                Logger.Append($"[DriverStatsViewModel.NavigatedTo] routes history data count: {_routeManager.RoutesHistoryData.Count}", LogLevel.Any);
                if (_routeManager.RoutesHistoryData.Count == 0)
                {
                    NoTripsInHistoryVisibility = true;
                }
                else
                {
                    NoTripsInHistoryVisibility = false;
                    var listRoutes = new List<RouteDataModel>();
                    // The backing field is replaced without notification, and the assignment to
                    // RoutesHistory below then sees a different instance and raises the change.
                    _routesHistory = new ObservableCollection<RouteDataModel>();

                    // RoutesHistoryData maps a vehicle id to that vehicle's routes (see Trips), so
                    // the routes of all vehicles are merged into one list here.
                    foreach (var pair in _routeManager.RoutesHistoryData)
                    {
                        foreach (var route in pair.Value)
                        {
                            var rt = new RouteDataModel(route);
                            // Converts each wrapped route's time to local time before sorting and
                            // display; a DateTime already of Local kind is returned unchanged by
                            // ToLocalTime.
                            rt.ApiModel.DateTime = rt.ApiModel.DateTime.ToLocalTime();
                            listRoutes.Add(rt);
                        }
                    }
                    // Newest first across all vehicles, e.g. routes at 09:00 and 14:30 on the same
                    // day are shown as 14:30 then 09:00.
                    listRoutes = listRoutes.OrderByDescending(p => p.ApiModel.DateTime).ToList();
                    RoutesHistory = new ObservableCollection<RouteDataModel>(listRoutes);
                }

                // A non-empty personal code is treated as a registered driver;
                // SelectOverallContextMethod makes the same check.
                if (Settings.Read<string>(SettingsKeys.PersonalCode) != string.Empty)
                {
                    // The download is awaited before SelectOverallContextMethod, which reads the
                    // static DriverAveragesProvider.OverallAverages to pick between the error,
                    // empty and filled states.
                    await _driverAveragesProvider.DownloadFromApi(false);
                    SelectOverallContextMethod();
                    NotRegisteredVisibility = false;
                }
                else
                {
                    Logger.Append("[DriverStatsViewModel.NavigatedTo] driver not logged in, removing statistics and routes history", LogLevel.Any);
                    NotRegisteredVisibility = true;
                    // An unregistered driver sees no route history, even when the list was just
                    // built above.
                    RoutesHistory = new ObservableCollection<RouteDataModel>();
                    DriverStatistics = new ObservableCollection<DriverStatisticsModel>();
                }
                // Reached on both branches; if anything above throws, the catch rethrows and the
                // downloading indicator stays visible.
                DownloadingStatsVisibility = false;


                TroubleCodes = new ObservableCollection<OBDTroubleCode>(_errorCodesHandler.NewTroubleCodes);
                // A null history becomes an empty collection, so the Count check for
                // NoErrorCodesHistoryVisibility below always has a collection to read.
                TroubleCodesHistory = _errorCodesHandler.TroubleCodeHistory != null ? new ObservableCollection<OBDTroubleCode>(_errorCodesHandler.TroubleCodeHistory) : new ObservableCollection<OBDTroubleCode>();


                // All four error-code flags are cleared first; their setters raise a change on
                // every assignment, so the view refreshes even when a value is unchanged.
                CannotReadErrorCodesVisibility = false;
                ErrorCodesNotYetReadVisibility = false;
                NoErrorCodesVisibility = false;
                ErrorsFoundVisibility = false;

                // Read with no codes shows the no-errors message; CannotRead shows the cannot-read
                // message; any other status shows not-yet-read. Read with one or more codes sets
                // none of these, which the check below turns into ErrorsFoundVisibility, so
                // exactly one of the four ends up true.
                if (_errorCodesHandler.TroubleCodeStatus == OBD2TroubleCodesStatus.Read)
                    NoErrorCodesVisibility = TroubleCodes.Count == 0;
                else if (_errorCodesHandler.TroubleCodeStatus == OBD2TroubleCodesStatus.CannotRead)
                    CannotReadErrorCodesVisibility = true;
                else
                    ErrorCodesNotYetReadVisibility = true;

                NoErrorCodesHistoryVisibility = TroubleCodesHistory.Count == 0;

                if (!CannotReadErrorCodesVisibility && !NoErrorCodesVisibility && !ErrorCodesNotYetReadVisibility)
                {
                    ErrorsFoundVisibility = true;
                }

                // Falls back to the first vehicle when there is no default; with no vehicles at
                // all SelectedVehicle stays null.
                SelectedVehicle = _vehicleDataProvider.GetDefaultVehicle();
                if (SelectedVehicle == null && Vehicles.Count != 0)
                    SelectedVehicle = Vehicles[0];
            }
            catch (Exception ex)
            {
                // Logs and rethrows, so the caller of NavigatedTo still gets the exception.
                Logger.Append("[OverviewViewModel:NavigatedTo] thrown", ex);
                throw;
            }
        }


        public ObservableCollection<DriverStatisticsModel> DriverStatistics
        {
            get { return _driverStatistics; }
            set
            {
                if (_driverStatistics != value)
                {
                    _driverStatistics = value;
                    RaisePropertyChanged(() => DriverStatistics);
                }
            }
        }

        public bool DownloadingStatsVisibility
        {
            get { return _downloadingStatsVisibility; }
            set
            {
                if (_downloadingStatsVisibility != value)
                {
                    _downloadingStatsVisibility = value;
                    RaisePropertyChanged(() => DownloadingStatsVisibility);
                }
            }
        }

        public bool CouldNotLoadStatsVisibility
        {
            get { return _couldNotLoadStatsVisibility; }
            set
            {
                if (_couldNotLoadStatsVisibility != value)
                {
                    _couldNotLoadStatsVisibility = value;
                    RaisePropertyChanged(() => CouldNotLoadStatsVisibility);
                }
            }
        }

        public bool NoStatsToDisplayVisibility
        {
            get { return _noStatsToDisplayVisibility; }
            set
            {
                if (_noStatsToDisplayVisibility != value)
                {
                    _noStatsToDisplayVisibility = value;
                    RaisePropertyChanged(() => NoStatsToDisplayVisibility);
                }
            }
        }

        public bool NotRegisteredVisibility
        {
            get { return _notRegisteredVisibility; }
            set
            {
                if (_notRegisteredVisibility != value)
                {
                    _notRegisteredVisibility = value;
                    RaisePropertyChanged(() => NotRegisteredVisibility);
                }
            }
        }

        public string CurrentStatisticsContext
        {
            get { return _currentStatisticsContext; }
            set
            {
                if (_currentStatisticsContext != value)
                {
                    _currentStatisticsContext = value;
                    RaisePropertyChanged(() => CurrentStatisticsContext);
                }
            }
        }

        /// <summary>
        /// Each read of these command properties builds a new RelayCommand instance.
        /// </summary>
        public RelayCommand StatisticsModeCommand => new RelayCommand(() => { StatisticsModeDropdownVisibility = true; });

        public RelayCommand ManageVehiclesCmd => new RelayCommand(() => { Navigation.Navigate(PageNames.SelectVehiclePage); });

        public RelayCommand SelectOverallContext => new RelayCommand(SelectOverallContextMethod);

        /// <summary>
        /// For a registered driver, null OverallAverages shows the could-not-load message and an
        /// empty dictionary shows the no-stats message, both with an empty statistics list;
        /// otherwise both messages are hidden and the list is built by GetDataForDriverStats called
        /// with null. Either way the label is reset to the overall context and the dropdown is
        /// closed.
        /// </summary>
        private void SelectOverallContextMethod()
        {
            if (Settings.Read<string>(SettingsKeys.PersonalCode) != string.Empty)
            {
                if (DriverAveragesProvider.OverallAverages == null || DriverAveragesProvider.OverallAverages.Count == 0)
                {
                    if (DriverAveragesProvider.OverallAverages == null)
                    {
                        CouldNotLoadStatsVisibility = true;
                        NoStatsToDisplayVisibility = false;
                    }
                    else
                    {
                        NoStatsToDisplayVisibility = true;
                        CouldNotLoadStatsVisibility = false;
                    }
                    DriverStatistics = new ObservableCollection<DriverStatisticsModel>();
                }
                else
                {
                    CouldNotLoadStatsVisibility = false;
                    NoStatsToDisplayVisibility = false;
                    DriverStatistics = UiHelpers.ViewDataDriverAverages.GetDataForDriverStats(null);
                }
            }
            else
            {
                // The statistics list is cleared and the not-registered message is shown; the
                // other two message flags are left as they were.
                DriverStatistics = new ObservableCollection<DriverStatisticsModel>();
                NotRegisteredVisibility = true;
            }
            CurrentStatisticsContext = AppResources.DriverStatsPageStatisticsContextOverall;
            StatisticsModeDropdownVisibility = false;
        }

        /// <summary>
        /// Builds statistics from the current route and hides all three message flags,
        /// NotRegisteredVisibility included.
        /// </summary>
        public RelayCommand SelectCurrentTripContext => new RelayCommand(() =>
        {
            DriverStatistics = UiHelpers.ViewDataDriverAverages.GetDataForDriverStats(_routeManager.CurrentRouteData);
            CurrentStatisticsContext = AppResources.DriverStatsPageStatisticsContextCurrentTrip;
            StatisticsModeDropdownVisibility = false;
            CouldNotLoadStatsVisibility = false;
            NoStatsToDisplayVisibility = false;
            NotRegisteredVisibility = false;
        });

        public ObservableCollection<RouteDataModel> RoutesHistory
        {
            get { return _routesHistory; }
            set
            {
                if (_routesHistory != value)
                {
                    _routesHistory = value;
                    RaisePropertyChanged(() => RoutesHistory);
                }
            }
        }

        /// <summary>
        /// A public delegate field rather than an event; it is invoked only from the
        /// StatisticsModeDropdownVisibility setter.
        /// </summary>
        public EventHandler<bool> PageAppBarVisibility;
        public bool StatisticsModeDropdownVisibility
        {
            get { return _statisticsModeDropdownVisibility; }
            set
            {
                if (_statisticsModeDropdownVisibility != value)
                {
                    _statisticsModeDropdownVisibility = value;
                    RaisePropertyChanged(() => StatisticsModeDropdownVisibility);

                    // Sends the inverse of the dropdown state, e.g. opening the dropdown (true)
                    // sends false.
                    PageAppBarVisibility?.Invoke(this, !value);
                }
            }
        }

        public bool CurrentTripButtonVisibility
        {
            get { return _currentTripButtonVisibility; }
            set
            {
                if (_currentTripButtonVisibility != value)
                {
                    _currentTripButtonVisibility = value;
                    RaisePropertyChanged(() => CurrentTripButtonVisibility);
                }
            }
        }

        public bool NoTripsInHistoryVisibility
        {
            get { return _noTripsInHistoryVisibility; }
            set
            {
                if (_noTripsInHistoryVisibility != value)
                {
                    _noTripsInHistoryVisibility = value;
                    RaisePropertyChanged(() => NoTripsInHistoryVisibility);
                }
            }
        }

        /// <summary>
        /// Shows one chosen route: the label comes from the route's ToString, so obj must not be
        /// null. NotRegisteredVisibility is left unchanged.
        /// </summary>
        public void SelectStatisticsContext(RouteDataModel obj)
        {
            CouldNotLoadStatsVisibility = false;
            CurrentStatisticsContext = obj.ToString();
            DriverStatistics = UiHelpers.ViewDataDriverAverages.GetDataForDriverStats(obj);
            StatisticsModeDropdownVisibility = false;
            NoStatsToDisplayVisibility = false;
        }

        /// <summary>
        /// No change notification is raised, so a binding on SelectedVehicle does not refresh when
        /// NavigatedTo sets it.
        /// </summary>
        public VehicleModel SelectedVehicle
        {
            get { return _selectedVehicle; }
            set { _selectedVehicle = value; }
        }

        /// <summary>
        /// Returns the provider's list itself rather than a copy.
        /// </summary>
        public List<VehicleModel> Vehicles => _vehicleDataProvider.Vehicles;

        /// <summary>
        /// Gives "n/a" when the averages are null or hold no traveled-distance entry; otherwise
        /// FormatDistance's text gets a "km" suffix, e.g. "12.5" becomes "12.5km".
        /// </summary>
        public string TraveledDistance => DriverAveragesProvider.OverallAverages != null && DriverAveragesProvider.OverallAverages.ContainsKey(AveragesNames.TraveledDistance) ? UiHelpers.ViewDataDriverAverages.FormatDistance(DriverAveragesProvider.OverallAverages[AveragesNames.TraveledDistance].Value) + "km" : "n/a";

        /// <summary>
        /// Same "n/a" rule; the value is cast to long before FormatDuration, which drops any
        /// fractional part.
        /// </summary>
        public string TraveledTime => DriverAveragesProvider.OverallAverages != null && DriverAveragesProvider.OverallAverages.ContainsKey(AveragesNames.TraveledTime) ? UiHelpers.ViewDataDriverAverages.FormatDuration((long)DriverAveragesProvider.OverallAverages[AveragesNames.TraveledTime].Value) : "n/a";

        /// <summary>
        /// Rebuilt on each read, with one entry for every vehicle and an empty list for a vehicle
        /// with no history. Add throws if Vehicles holds the same VehicleModel twice. These lists
        /// come straight from RoutesHistoryData, not from the local-time copies in RoutesHistory.
        /// </summary>
        public Dictionary<VehicleModel, List<RouteDataModel>> Trips
        {
            get
            {
                var trips = new Dictionary<VehicleModel, List<RouteDataModel>>();
                foreach (var vehicle in _vehicleDataProvider.Vehicles)
                {
                    trips.Add(vehicle, new List<RouteDataModel>());
                    if (_routeManager.RoutesHistoryData.ContainsKey(vehicle.Id))
                        trips[vehicle] = _routeManager.RoutesHistoryData[vehicle.Id];
                }
                return trips;
            }
        }

        public RelayCommand<Guid> GoToTripDetailsCommand => new RelayCommand<Guid>(guid =>
        { });

        /// <summary>
        /// Unlike the properties above, this and the next four setters raise a change even when the
        /// value is the same.
        /// </summary>
        public bool NoErrorCodesHistoryVisibility
        {
            get { return _noErrorCodesHistory; }
            set
            {
                _noErrorCodesHistory = value;
                RaisePropertyChanged(() => NoErrorCodesHistoryVisibility);
            }
        }

        public bool NoErrorCodesVisibility
        {
            get { return _noErrorCodes; }
            set
            {
                _noErrorCodes = value;
                RaisePropertyChanged(() => NoErrorCodesVisibility);
            }
        }

        public bool CannotReadErrorCodesVisibility
        {
            get { return _cannotReadErrorCodes; }
            set
            {
                _cannotReadErrorCodes = value;
                RaisePropertyChanged(() => CannotReadErrorCodesVisibility);
            }
        }

        public bool ErrorCodesNotYetReadVisibility
        {
            get { return _notYetReadErrorCodes; }
            set
            {
                _notYetReadErrorCodes = value;
                RaisePropertyChanged(() => ErrorCodesNotYetReadVisibility);
            }
        }

        public bool ErrorsFoundVisibility
        {
            get { return _callToService; }
            set
            {
                _callToService = value;
                RaisePropertyChanged(() => ErrorsFoundVisibility);
            }
        }

        /// <summary>
        /// Replaced as a whole in NavigatedTo; the setter raises only when a different collection
        /// instance is assigned.
        /// </summary>
        public ObservableCollection<OBDTroubleCode> TroubleCodes
        {
            get { return _troubleCodes; }
            set
            {
                if (_troubleCodes != value)
                {
                    _troubleCodes = value;
                    RaisePropertyChanged(() => TroubleCodes);
                }
            }
        }

        /// <summary>
        /// NavigatedTo assigns a new collection built from the handler's history, or an empty one
        /// when that history is null.
        /// </summary>
        public ObservableCollection<OBDTroubleCode> TroubleCodesHistory
        {
            get { return _troubleCodesHistory; }
            set
            {
                if (_troubleCodesHistory != value)
                {
                    _troubleCodesHistory = value;
                    RaisePropertyChanged(() => TroubleCodesHistory);
                }
            }
        }
    }
}
