/*
 * Holds the state of a vehicle overview screen: the chosen vehicle, its averaged statistics, its
 * trip list and its trouble codes, plus many boolean flags that views bind to for showing or
 * hiding panels. Setting SelectedVehicle drives most of it, because its setter calls
 * SelectVehicleContext, which hides the picker and rebuilds statistics, trips and error-code state
 * from that vehicle, the route manager and the error codes handler. NavigatedTo decides which
 * vehicle to select when the page opens. NavigatedToOverview downloads driver averages only when a
 * personal code is stored, and NavigatedToErrorCodes sets the error tab's flags from the handler's
 * read status. Computed flags such as StatisticsVisibility and TripsVisibility have no setter, so
 * the setters of the flags they read must keep re-announcing them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using VELLATIA.BL.Classes;
using VELLATIA.BL.Interfaces;
using VELLATIA.BL.Static;
using static VELLATIA.BL.Static.Resources;
using static VELLATIA.BL.Static.StaticClasses;
using VELLATIA.LocalizedResources.Resources;
using VELLATIA.Models;
using VELLATIA.Models.ApiModels;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using CommonServiceLocator;

namespace VELLATIA.VM
{
   /// <summary>
   /// View model bound to the overview views; change notification comes from the MvvmLight
   /// ViewModelBase through RaisePropertyChanged.
   /// </summary>
   public class OverviewViewModel : ViewModelBase, IOverviewViewModel
   {

       /// <summary>
       /// Collaborators supplied through the constructor; each is readonly and assigned once there.
       /// </summary>
       private readonly IDriverAveragesProvider _driverAveragesProvider;
       private readonly IRouteManager _routeManager;
       private readonly IVehicleDataProvider _vehicleDataProvider;
       private readonly IErrorCodesHandler _errorCodesHandler;
       private readonly IUserAuthorizationProvider _userAuthorizationProvider;
       private readonly IViewDataDriverAverages _averagesFormatter;
       private readonly IApplicationUnitsConverter _units;


       private ObservableCollection<DriverStatisticsModel> _driverStatistics;

       /// <summary>
       /// Only stores the services and loads nothing, so the selection and trip lists stay unset
       /// until NavigatedTo runs or SelectedVehicle is assigned.
       /// </summary>
       public OverviewViewModel(IUserAuthorizationProvider userAuthorizationProvider, IViewDataDriverAverages averagesFormatter, IApplicationUnitsConverter units, IErrorCodesHandler errorCodesHandler,  IVehicleDataProvider vehicleDataProvider, IDataSendingController dataSendingController, IDriverAveragesProvider driverAveragesProvider, IRouteManager routeManager)
       {
           _userAuthorizationProvider = userAuthorizationProvider;
           _units = units;
           _averagesFormatter = averagesFormatter;
           _errorCodesHandler = errorCodesHandler;
           _vehicleDataProvider = vehicleDataProvider;
           _driverAveragesProvider = driverAveragesProvider;
           _routeManager = routeManager;
       }

       /// <summary>
       /// The first back press only closes an open vehicle picker and consumes the press;
       /// navigation back happens only when the picker is already hidden.
       /// </summary>
       public void HandleBackKeyPressed()
       {
           if (VehiclePickerVisibility)
           {
               VehiclePickerVisibility = false;
               return;
           }
           Navigation.GoBack();
       }

       /// <summary>
       /// Chooses the vehicle to show on page entry in this order: the vehicle of a newly started
       /// route, then a kept selection that the provider still lists, then the provider's default
       /// vehicle, then the first listed vehicle. With no default and an empty list SelectedVehicle
       /// ends up null, and SelectVehicleContext then returns early. The method contains no await,
       /// so it finishes before returning its task.
       /// </summary>
       public async Task NavigatedTo()
       {
           try
           {
               // A newly started route overrides any earlier choice, but only when a global
               // vehicle is set.
               if (RouteManager.NewRouteStarted && GlobalVariables.Vehicle != null)
                   SelectedVehicle = GlobalVariables.Vehicle;
               else if (SelectedVehicle == null)
               {
                   // Each assignment goes through the property setter, so every fallback step also
                   // rebuilds the vehicle context; a null result only raises the change.
                   SelectedVehicle = _vehicleDataProvider.GetDefaultVehicle();
                   if (SelectedVehicle == null)
                       if (_vehicleDataProvider.Vehicles.Count != 0)
                           SelectedVehicle = _vehicleDataProvider.Vehicles[0];
               }
               else
               {
                   // A kept selection is reused only if the provider's list still contains it;
                   // calling SelectVehicleContext directly refreshes statistics, trips and codes
                   // without raising a SelectedVehicle change.
                   if (_vehicleDataProvider.Vehicles.Contains(SelectedVehicle))
                   {
                       SelectVehicleContext(SelectedVehicle);
                   }
                   else
                   {
                       // The kept vehicle is no longer listed, so fall back the same way as on a
                       // first visit.
                       SelectedVehicle = _vehicleDataProvider.GetDefaultVehicle();
                       if (SelectedVehicle == null)
                           if (_vehicleDataProvider.Vehicles.Count != 0)
                               SelectedVehicle = _vehicleDataProvider.Vehicles[0];
                   }
               }
           }
           catch (Exception e)
           {
               // The failure is logged and then rethrown, so callers still observe it.
               Logger.Append("[OverviewViewModel:NavigatedTo] thrown", e);
               throw;
           }
       }



       /// <summary>
       /// Returns the provider's list as the provider gives it; this property raises no change
       /// notification of its own.
       /// </summary>
       public List<VehicleModel> Vehicles
       {
           get { return _vehicleDataProvider.Vehicles; }
       }

       //selected vehicle model changed - update all UI by current vehicle
       private VehicleModel _selectedVehicle;

       /// <summary>
       /// Every assignment, even of the same vehicle, raises the change and then rebuilds all
       /// vehicle-specific state through SelectVehicleContext. Assigning null raises the change but
       /// leaves the previous statistics, trips and codes in place.
       /// </summary>
       public VehicleModel SelectedVehicle
       {
           get { return _selectedVehicle; }
           set
           {
               _selectedVehicle = value;
               RaisePropertyChanged(() => SelectedVehicle);
               SelectVehicleContext(value);
           }
       }

       private bool _vehiclePickerVisibility;
       /// <summary>
       /// Opened by SelectVehicleCommand; closed by the back key or by any vehicle context rebuild.
       /// </summary>
       public bool VehiclePickerVisibility
       {
           get { return _vehiclePickerVisibility; }
           set
           {
               _vehiclePickerVisibility = value;
               RaisePropertyChanged(() => VehiclePickerVisibility);
           }
       }

       /// <summary>
       /// A new command instance is built on each read; it only opens the picker, and the choice
       /// itself arrives through SelectedVehicle.
       /// </summary>
       public RelayCommand SelectVehicleCommand
       {
           get
           {
               return new RelayCommand(() =>
                   {
                       VehiclePickerVisibility = true;
                   }
                   );
           }
       }

       /// <summary>
       /// Starting a route from here simply navigates back to the previous page.
       /// </summary>
       public RelayCommand StartRouteCommand
       {
           get
           {
               return new RelayCommand(()=> 
                   { Navigation.GoBack();}
                   );
           }
       }

       //overview data updating -------------------------------------------

       public async Task NavigatedToOverview()
       {
           // A non-empty stored personal code counts as a registered driver: averages are
           // downloaded from the API with false as its argument, and the not-registered panel is
           // hidden. Otherwise the panel is shown and the routes history is replaced with an empty
           // collection.
           if ((Settings.Read<string>(SettingsKeys.PersonalCode)) != string.Empty)
           {
               await _driverAveragesProvider.DownloadFromApi(false);
               NotRegisteredVisibility = false;
           }
           else
           {
               Logger.Append(
                   "[DriverStatsViewModel.NavigatedTo] driver not logged in, removing statistics and routes history",
                   LogLevel.WrongBehavior);

               NotRegisteredVisibility = true;
               RoutesHistory = new ObservableCollection<RouteDataModel>();
           }

           // After either branch the loading state stays for one more second; clearing the flag
           // then makes its setter pass true to PageAppBarVisibility handlers.
           await Task.Delay(1000);
           DownloadingStatsVisibility = false;
       }

       //overview page data

       private ObservableCollection<DriverStatisticsModel> _selectedVehicleStatistics = new ObservableCollection<DriverStatisticsModel>();

       /// <summary>
       /// Replaced as a whole rather than edited in place, so bindings update through this one
       /// change; assigning the instance already held raises nothing.
       /// </summary>
       public ObservableCollection<DriverStatisticsModel> Statistics
       {
           get { return _selectedVehicleStatistics; }
           set
           {
               if (_selectedVehicleStatistics != value)
               {
                   _selectedVehicleStatistics = value;
                   RaisePropertyChanged(() => Statistics);
               }
           }
       }

       /// <summary>
       /// Starts true so the loading state shows until NavigatedToOverview clears it.
       /// </summary>
       private bool _downloadingStatsVisibility = true;

       public bool DownloadingStatsVisibility
       {
           get { return _downloadingStatsVisibility; }
           set
           {
               if (_downloadingStatsVisibility != value)
               {
                   _downloadingStatsVisibility = value;
                   RaisePropertyChanged(() => DownloadingStatsVisibility);
                   // Handlers receive the negated value: false while downloading, true once it
                   // ends; a null field means no handler and nothing is called. The call happens
                   // only on an actual change.
                   if (PageAppBarVisibility != null)
                       PageAppBarVisibility(this, !value);
               }
           }
       }


       private bool _couldNotLoadStatsVisibility;

       /// <summary>
       /// Read by StatisticsVisibility, so its setter re-announces that property as well.
       /// </summary>
       public bool CouldNotLoadStatsVisibility
       {
           get { return _couldNotLoadStatsVisibility; }
           set
           {
               if (_couldNotLoadStatsVisibility != value)
               {
                   _couldNotLoadStatsVisibility = value;
                   RaisePropertyChanged(() => CouldNotLoadStatsVisibility);
                   RaisePropertyChanged(() => StatisticsVisibility);
               }
           }
       }

       private bool _noStatsToDisplayVisibility;
       /// <summary>
       /// Raises its change on every assignment, even with an unchanged value;
       /// SelectVehicleContextStatistics sets it from HasStatistics.
       /// </summary>
       public bool NoStatsToDisplayVisibility
       {
           get { return _noStatsToDisplayVisibility; }
           set
           {
               _noStatsToDisplayVisibility = value;
               RaisePropertyChanged(() => NoStatsToDisplayVisibility);
               RaisePropertyChanged(() => StatisticsVisibility);
           }
       }

       /// <summary>
       /// Invoked from DownloadingStatsVisibility with the negated downloading flag.
       /// </summary>
       public EventHandler<bool> PageAppBarVisibility;

       /// <summary>
       /// Initial value is the localized label for the overall statistics context.
       /// </summary>
       private string _currentStatisticsContext = AppResources.DriverStatsPageStatisticsContextOverall;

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

       private bool _notRegisteredVisibility;
       /// <summary>
       /// Both the statistics and trips panels depend on it, so its setter re-announces
       /// StatisticsVisibility and TripsVisibility.
       /// </summary>
       public bool NotRegisteredVisibility
       {
           get { return _notRegisteredVisibility; }
           set
           {
               if (_notRegisteredVisibility != value)
               {
                   _notRegisteredVisibility = value;
                   RaisePropertyChanged(() => NotRegisteredVisibility);
                   RaisePropertyChanged(() => StatisticsVisibility);
                   RaisePropertyChanged(() => TripsVisibility);
               }
           }
       }

       public bool StatisticsVisibility
       {
           // Statistics show only for a registered driver whose vehicle has statistics and whose
           // load did not fail. Example: all three flags false gives true; any one of them true
           // gives false.
           get { return !NotRegisteredVisibility && !NoStatsToDisplayVisibility && !CouldNotLoadStatsVisibility; }
       }


       /// <summary>
       /// The guard and the three helpers read SelectedVehicle rather than the vehicle argument,
       /// and callers pass the current selection. Order: hide the picker, then rebuild statistics,
       /// trips and error codes.
       /// </summary>
       public void SelectVehicleContext(VehicleModel vehicle)
       {
           //set the driver averages data
           if (SelectedVehicle == null) return;
           VehiclePickerVisibility = false;
           SelectVehicleContextStatistics(vehicle);
           SelectVehicleContextTrips(vehicle);
           SelectVehicleContextErrors(vehicle);
       }

       public void SelectVehicleContextStatistics(VehicleModel vehicle)
       {
           // Built separately and assigned once, so the view sees one collection swap instead of
           // nine separate additions.
           var tempCollection = new ObservableCollection<DriverStatisticsModel>();
           // Nine averages are added in a fixed order, which is the order they are listed: speed,
           // RPM, accelerator pedal, throttle position, coolant temperature, airflow, engine load,
           // short and long fuel trim.
           if (SelectedVehicle.HasStatistics)
           {

               NoStatsToDisplayVisibility = false;

               tempCollection.Add(_averagesFormatter.GetForType(AveragesNames.Speed, SelectedVehicle.VehicleStatistics));
               tempCollection.Add(_averagesFormatter.GetForType(AveragesNames.RPM, SelectedVehicle.VehicleStatistics));
               tempCollection.Add(_averagesFormatter.GetForType(AveragesNames.AcceleratorPedal,
                   SelectedVehicle.VehicleStatistics));
               tempCollection.Add(_averagesFormatter.GetForType(AveragesNames.ThrottlePosition,
                   SelectedVehicle.VehicleStatistics));
               tempCollection.Add(_averagesFormatter.GetForType(AveragesNames.CoolantTemperature,
                   SelectedVehicle.VehicleStatistics));
               tempCollection.Add(_averagesFormatter.GetForType(AveragesNames.Airflow,
                   SelectedVehicle.VehicleStatistics));
               tempCollection.Add(_averagesFormatter.GetForType(AveragesNames.EngineLoad,
                   SelectedVehicle.VehicleStatistics));
               tempCollection.Add(_averagesFormatter.GetForType(AveragesNames.ShortFuelTrim,
                   SelectedVehicle.VehicleStatistics));
               tempCollection.Add(_averagesFormatter.GetForType(AveragesNames.LongFuelTrim,
                   SelectedVehicle.VehicleStatistics));

           }
           else
               NoStatsToDisplayVisibility = true;

           // Without statistics this assigns an empty collection; the no-stats flag has already
           // been set.
           Statistics = tempCollection;

           // The summary texts below are filled whether or not HasStatistics is true. On WP8 each
           // value is formatted together with its units, so the separate units properties are left
           // untouched; other platforms get bare values plus unit labels from the converter.
           if (GlobalVariables.CurrentPlatform == MobilePlatform.WP8)
           {
               DrivenDistance = _averagesFormatter.GetValueForTypeWithUnits(AveragesNames.TraveledDistance,
                       SelectedVehicle.VehicleStatistics);
               DrivenTime = _averagesFormatter.GetValueForTypeWithUnits(AveragesNames.TraveledTime,
                   SelectedVehicle.VehicleStatistics);
               FuelBurnt = _averagesFormatter.GetValueForTypeWithUnits(AveragesNames.FuelBurnt,
                   SelectedVehicle.VehicleStatistics);
               FuelConsumptionPerKm =
                   _averagesFormatter.GetValueForTypeWithUnits(AveragesNames.FuelConsumptionPer100km,
                       SelectedVehicle.VehicleStatistics);
               FuelConsumptionPerH = _averagesFormatter.GetValueForTypeWithUnits(
                   AveragesNames.FuelConsumptionPerHour, SelectedVehicle.VehicleStatistics);

           }
           else
           {
               DrivenDistance = _averagesFormatter.GetValueForType(AveragesNames.TraveledDistance,
                   SelectedVehicle.VehicleStatistics);
               DrivenTime = _averagesFormatter.GetValueForType(AveragesNames.TraveledTime,
                   SelectedVehicle.VehicleStatistics);
               FuelBurnt = _averagesFormatter.GetValueForType(AveragesNames.FuelBurnt,
                   SelectedVehicle.VehicleStatistics);
               FuelConsumptionPerKm = _averagesFormatter.GetValueForType(AveragesNames.FuelConsumptionPer100km,
                           SelectedVehicle.VehicleStatistics);
               FuelConsumptionPerH = _averagesFormatter.GetValueForType(AveragesNames.FuelConsumptionPerHour,
                   SelectedVehicle.VehicleStatistics);

               // Unit labels come from the units converter, not from the vehicle's statistics.
               DrivenDistanceUnits = _units.GetDistance();
               FuelBurntUnits = _units.GetVolume();
               FuelConsumptionPerKmUnits = _units.GetFuelConsumptionPerDistance();
               FuelConsumptionPerHUnits = _units.GetFuelConsumptionPerTime();
           }
       }

       public void SelectVehicleContextTrips(VehicleModel vehicle)
       {
           // History is keyed by vehicle Id; a vehicle with no entry gets both trip lists emptied
           // and no more-trips hint.
           if (_routeManager.RoutesHistoryData.ContainsKey(SelectedVehicle.Id))
           {
               var currentVehicleTrips = _routeManager.RoutesHistoryData[SelectedVehicle.Id];
               // Five or more stored trips shows the more-trips-online hint; for example 5 trips
               // gives true and 4 gives false.
               MoreTripsOnlineVisibility = currentVehicleTrips.Count >= 5;
               // Two lists are built from the same history in the same order: wrapped list items
               // for WP8 views and the plain route models for other views.
               var tempTripsList = new ObservableCollection<SingleRouteDataListItem>();
               foreach (var trip in currentVehicleTrips)
               {
                   tempTripsList.Add(new SingleRouteDataListItem(trip));
               }
               SelectedVehicleTripsWP8 = tempTripsList;

               SelectedVehicleTrips = new ObservableCollection<RouteDataModel>(currentVehicleTrips);
           }
           else
           {
               MoreTripsOnlineVisibility = false;
               SelectedVehicleTripsWP8 = new ObservableCollection<SingleRouteDataListItem>();
               SelectedVehicleTrips = new ObservableCollection<RouteDataModel>();
           }
           // Checked after either branch, so it also covers an existing history entry that holds
           // an empty list.
           NoSelectedVehicleTripsVisibility = (SelectedVehicleTrips.Count == 0);
       }

       public void SelectVehicleContextErrors(VehicleModel vehicle)
       {
           // Both code collections are rebuilt on each read, so raising their change makes
           // bindings fetch the new vehicle's codes.
           RaisePropertyChanged(() => SelectedVehicleTroubleCodes);
           RaisePropertyChanged(() => SelectedVehicleTroubleCodesHistory);
           // The no-codes panel needs both the new codes and the code history to be empty.
           NoVehicleErrorCodesVisibility = (SelectedVehicle.NewTroubleCodes.Count == 0 &&
                                            SelectedVehicle.TroubleCodeHistory.Count == 0);


           // Read-status messages apply only when the selected vehicle is the one in
           // GlobalVariables.Vehicle, compared by Id; for any other vehicle, or with no global
           // vehicle, both flags are false.
           if ((GlobalVariables.Vehicle != null))
           {
               VehicleErrorCodesNotYetReadVisibility = (GlobalVariables.Vehicle.Id == 
                                                        SelectedVehicle.Id &&
                                                        _errorCodesHandler.TroubleCodeStatus ==
                                                        OBD2TroubleCodesStatus.NotReadYet);
               CannotReadVehicleErrorCodesVisibility = (GlobalVariables.Vehicle.Id ==
                                                        SelectedVehicle.Id &&
                                                        _errorCodesHandler.TroubleCodeStatus ==
                                                        OBD2TroubleCodesStatus.CannotRead);
           }
           else
           {
               VehicleErrorCodesNotYetReadVisibility = false;
               CannotReadVehicleErrorCodesVisibility = false;
           }
       }

       #region TripsPageProperties

       private ObservableCollection<RouteDataModel> _routesHistory = new ObservableCollection<RouteDataModel>();
       /// <summary>
       /// Replaced with an empty collection when the driver is not registered; assigning the
       /// instance already held raises nothing.
       /// </summary>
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
       /// Backing strings for the summary texts; the units fields are assigned only on non-WP8
       /// platforms, in SelectVehicleContextStatistics.
       /// </summary>
       private string _drivenDistance;
       private string _drivenDistanceUnits;
       private string _drivenTime;
       private string _fuelBurnt;
       private string _fuelBurntUnits;
       private string _fuelConsumptionPerKm;
       private string _fuelConsumptionPerKmUnits;
       private string _fuelConsumptionPerH;
       private string _fuelConsumptionPerHUnits;

       /// <summary>
       /// These summary setters raise their change on every assignment, with no equality check.
       /// </summary>
       public string DrivenDistance
       {
           get { return _drivenDistance; }
           set
           {
               _drivenDistance = value;
               RaisePropertyChanged(() => DrivenDistance);
           }
       }

       public string DrivenDistanceUnits
       {
           get { return _drivenDistanceUnits; }
           set
           {
               _drivenDistanceUnits = value;
               RaisePropertyChanged(() => DrivenDistanceUnits);
           }
       }

       public string DrivenTime
       {
           get { return _drivenTime; }
           set
           {
               _drivenTime = value;
               RaisePropertyChanged(() => DrivenTime);
           }
       }

       public string FuelBurnt
       {
           get { return _fuelBurnt; }
           set
           {
               _fuelBurnt = value;
               RaisePropertyChanged(() => FuelBurnt);
           }
       }

       public string FuelBurntUnits
       {
           get { return _fuelBurntUnits; }
           set
           {
               _fuelBurntUnits = value;
               RaisePropertyChanged(() => FuelBurntUnits);
           }
       }

       public string FuelConsumptionPerKm
       {
           get { return _fuelConsumptionPerKm; }
           set
           {
               _fuelConsumptionPerKm = value;
               RaisePropertyChanged(() => FuelConsumptionPerKm);
           }
       }

       public string FuelConsumptionPerKmUnits
       {
           get { return _fuelConsumptionPerKmUnits; }
           set
           {
               _fuelConsumptionPerKmUnits = value;
               RaisePropertyChanged(() => FuelConsumptionPerKmUnits);
           }
       }

       public string FuelConsumptionPerH
       {
           get { return _fuelConsumptionPerH; }
           set
           {
               _fuelConsumptionPerH = value;
               RaisePropertyChanged(() => FuelConsumptionPerH);
           }
       }

       public string FuelConsumptionPerHUnits
       {
           get { return _fuelConsumptionPerHUnits; }
           set
           {
               _fuelConsumptionPerHUnits = value;
               RaisePropertyChanged(() => FuelConsumptionPerHUnits);
           }
       }

       #endregion

       /// <summary>
       /// Rebuilds the error tab flags: all four are reset first, then at most one status flag is
       /// set from the handler's status, and ErrorsFoundVisibility covers whatever is left.
       /// </summary>
       public void NavigatedToErrorCodes()
       {
           CannotReadErrorCodesVisibility = false;
           ErrorCodesNotYetReadVisibility = false;
           NoErrorCodesVisibility = false;
           ErrorsFoundVisibility = false;
           // Any status other than Read or CannotRead is treated as not yet read.
           if (_errorCodesHandler.TroubleCodeStatus == OBD2TroubleCodesStatus.Read)
               NoErrorCodesVisibility = (SelectedVehicleTroubleCodes.Count == 0);
           else if (_errorCodesHandler.TroubleCodeStatus == OBD2TroubleCodesStatus.CannotRead)
               CannotReadErrorCodesVisibility = true;
           else
               ErrorCodesNotYetReadVisibility = true;

           // The history check does not depend on the read status.
           NoErrorCodesHistoryVisibility = (SelectedVehicleTroubleCodesHistory.Count == 0);

           // Example: status Read with 3 current codes leaves all three flags false, so
           // errors-found is set; Read with 0 codes sets NoErrorCodesVisibility instead and
           // errors-found stays false.
           if(!(CannotReadErrorCodesVisibility|| NoErrorCodesVisibility || ErrorCodesNotYetReadVisibility))
           ErrorsFoundVisibility = true;
       }
        
        private bool _noErrorCodesHistory;
        public bool NoErrorCodesHistoryVisibility { get { return _noErrorCodesHistory; } set { _noErrorCodesHistory = value; RaisePropertyChanged(() => NoErrorCodesHistoryVisibility);} }
       
       private bool _noErrorCodes;

       public bool NoErrorCodesVisibility
       {
           get { return _noErrorCodes; }
           set
           {
               _noErrorCodes = value;
               RaisePropertyChanged(() => NoErrorCodesVisibility);
           }
       }

       private bool _cannotReadErrorCodes;

       public bool CannotReadErrorCodesVisibility
       {
           get { return _cannotReadErrorCodes; }
           set
           {
               _cannotReadErrorCodes = value;
               RaisePropertyChanged(() => CannotReadErrorCodesVisibility);
           }
       }

       private bool _notYetReadErrorCodes;

       public bool ErrorCodesNotYetReadVisibility
       {
           get { return _notYetReadErrorCodes; }
           set
           {
               _notYetReadErrorCodes = value;
               RaisePropertyChanged(() => ErrorCodesNotYetReadVisibility);
           }
       }

       private bool _callToService;
       public bool ErrorsFoundVisibility { get { return _callToService; } set { _callToService = value; RaisePropertyChanged(() => ErrorsFoundVisibility); } }

       /// <summary>
       /// Each read returns a new collection holding the selected vehicle's new codes. With no
       /// selection a logged-in user triggers NavigatedTo, which can set SelectedVehicle and
       /// rebuild the whole vehicle context as a side effect; if there is still no vehicle, or the
       /// user is not logged in, the handler's current new codes are used.
       /// </summary>
       public ObservableCollection<OBDTroubleCode> SelectedVehicleTroubleCodes
        {
            get
            {
                if (SelectedVehicle == null)
                {
                    if (_userAuthorizationProvider.LoggedIn)
                    {
                        NavigatedTo();
                        if (SelectedVehicle == null)
                        {
                            return new ObservableCollection<OBDTroubleCode>(_errorCodesHandler.NewTroubleCodes);
                        }
                    }
                    else
                    {
                        return new ObservableCollection<OBDTroubleCode>(_errorCodesHandler.NewTroubleCodes);
                    }
                }
                return new ObservableCollection<OBDTroubleCode>(SelectedVehicle.NewTroubleCodes);
            }
        }

        /// <summary>
        /// Same selection fallback as SelectedVehicleTroubleCodes, but over the code history
        /// instead of the new codes.
        /// </summary>
        public ObservableCollection<OBDTroubleCode> SelectedVehicleTroubleCodesHistory
        {
            get
            {
                if (SelectedVehicle == null)
                {
                    if (_userAuthorizationProvider.LoggedIn)
                    {
                        NavigatedTo();
                        if (SelectedVehicle == null)
                        {
                            return new ObservableCollection<OBDTroubleCode>(_errorCodesHandler.TroubleCodeHistory);
                        }
                    }
                    else
                    {
                        return new ObservableCollection<OBDTroubleCode>(_errorCodesHandler.TroubleCodeHistory);
                    }
                }
                return new ObservableCollection<OBDTroubleCode>(
                                 SelectedVehicle.TroubleCodeHistory);
            }
        }

       /// <summary>
       /// Passes the code's description and the code itself to MessageBox.Show.
       /// </summary>
       public void TappedOnErrorCode(OBDTroubleCode code)
       {
           MessageBox.Show(code.Description, code.Code);
       }

       private bool _noVehicleErrorCodes;


       /// <summary>
       /// Set in SelectVehicleContextErrors; true only when the selected vehicle has neither new
       /// nor historic codes.
       /// </summary>
       public bool NoVehicleErrorCodesVisibility
       {
           get { return _noVehicleErrorCodes; }
           set
           {
               _noVehicleErrorCodes = value;
               RaisePropertyChanged(() => NoVehicleErrorCodesVisibility);
           }
       }

       private bool _cannotReadVehicleErrorCodes;

       /// <summary>
       /// True only for the vehicle in GlobalVariables.Vehicle while the handler reports
       /// CannotRead.
       /// </summary>
       public bool CannotReadVehicleErrorCodesVisibility
       {
           get { return _cannotReadVehicleErrorCodes; }
           set
           {
               _cannotReadVehicleErrorCodes = value;
               RaisePropertyChanged(() => CannotReadVehicleErrorCodesVisibility);
           }
       }

       private bool _notYetReadVehicleErrorCodes;

       /// <summary>
       /// True only for the vehicle in GlobalVariables.Vehicle while the handler reports
       /// NotReadYet.
       /// </summary>
       public bool VehicleErrorCodesNotYetReadVisibility
       {
           get { return _notYetReadVehicleErrorCodes; }
           set
           {
               _notYetReadVehicleErrorCodes = value;
               RaisePropertyChanged(() => VehicleErrorCodesNotYetReadVisibility);
           }
       }



       //driver trips

       public void NavigatedToTrips()
       {
       }

       public void TripSelected(RouteDataModel trip)
       {
           // The trip details page gets the chosen trip through GlobalVariables.SelectedTrip, so
           // it must be set before navigating.
           GlobalVariables.SelectedTrip = trip;
           Navigation.Navigate(PageNames.TripDetailsPage);
       }


       private ObservableCollection<RouteDataModel> _selectedVehicleTrips;
       
       /// <summary>
       /// Replaced wholesale by SelectVehicleContextTrips; its Count feeds
       /// NoSelectedVehicleTripsVisibility.
       /// </summary>
       public ObservableCollection<RouteDataModel> SelectedVehicleTrips
       {
           get { return _selectedVehicleTrips; }
           set { _selectedVehicleTrips = value; RaisePropertyChanged(() => SelectedVehicleTrips); }
       }

       private ObservableCollection<SingleRouteDataListItem> _selectedVehicleTripsWP8;

       public ObservableCollection<SingleRouteDataListItem> SelectedVehicleTripsWP8
       {
           get { return _selectedVehicleTripsWP8; }
           set { _selectedVehicleTripsWP8 = value; RaisePropertyChanged(() => SelectedVehicleTripsWP8); }
       }

       private bool _noSelectedVehicleTripsVisibility;
       /// <summary>
       /// Its setter re-announces TripsVisibility, which reads this flag.
       /// </summary>
       public bool NoSelectedVehicleTripsVisibility
       {
           get { return _noSelectedVehicleTripsVisibility; }
           set
           {
               _noSelectedVehicleTripsVisibility = value;
               RaisePropertyChanged(() => NoSelectedVehicleTripsVisibility);
               RaisePropertyChanged(() => TripsVisibility);
           }
       }


       private bool _moreTripsOnlineVisibility;

       /// <summary>
       /// Set in SelectVehicleContextTrips from the number of stored trips.
       /// </summary>
       public bool MoreTripsOnlineVisibility
       {
           get { return _moreTripsOnlineVisibility; }
           set
           {
               _moreTripsOnlineVisibility = value;
               RaisePropertyChanged(() => MoreTripsOnlineVisibility);
               RaisePropertyChanged(() => TripsVisibility);
           }
       }


       public bool TripsVisibility
       {
           // Trips show only for a registered driver whose selected vehicle has at least one trip;
           // for example, 3 trips and registered gives true, while 0 trips gives false.
           get { return (!NoSelectedVehicleTripsVisibility && !NotRegisteredVisibility); }
       }

   }
}
