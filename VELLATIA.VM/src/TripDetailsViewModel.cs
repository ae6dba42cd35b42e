/*
 * Shows the details of the trip in GlobalVariables.SelectedTrip. NavigatedTo hands that trip to
 * SelectStatisticsContext, which builds the list of per-sensor statistic rows and fills the
 * summary strings for distance, time, fuel and consumption. NavigatedTo then refreshes three of
 * the date bindings. The date and time properties are computed on every read from the trip's start
 * DateTime and Duration, so SelectedTrip must be set whenever they are bound. Formatting is
 * delegated to three injected services, and Android takes a different path from other platforms.
 */
using VELLATIA.BL.Interfaces;
using VELLATIA.BL.Static;
using static VELLATIA.BL.Static.Resources;
using VELLATIA.LocalizedResources.Resources;
using VELLATIA.Models;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace VELLATIA.VM
{
    public class TripDetailsViewModel : ViewModelBase, IOverviewViewModel
    {
        /// <summary>
        /// The averages formatter turns a route's Averages list into statistic rows and formatted
        /// values, looked up by name. The value formatter formats raw dates, distances, durations
        /// and fuel amounts. The units converter supplies the strings assigned to the Units
        /// properties.
        /// </summary>
        private readonly IViewDataDriverAverages _averagesFormatter;
        private readonly IValueFormatter _valueFormatter;
        private readonly IApplicationUnitsConverter _units;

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
        /// The collection starts empty, so a binding never sees null before the first
        /// SelectStatisticsContext call.
        /// </summary>
        private ObservableCollection<DriverStatisticsModel> _tripStatistics = new ObservableCollection<DriverStatisticsModel>();

        /// <summary>
        /// Each visibility setter returns early when the value is unchanged, so assigning the same
        /// value again raises no PropertyChanged.
        /// </summary>
        private bool _downloadingStatsVisibility;
        private bool _noStatsToDisplayVisibility;
        private bool _couldNotLoadStatsVisibility;
        private bool _notRegisteredVisibility;



        public TripDetailsViewModel(IViewDataDriverAverages averagesFormatter, IValueFormatter valueFormatter, IApplicationUnitsConverter units)
        {
            _averagesFormatter = averagesFormatter;
            _valueFormatter = valueFormatter;
            _units = units;
        }

        /// <summary>
        /// The method is declared async but awaits nothing, so it completes synchronously. The
        /// explicit raises are needed because the date properties have no setters and would not
        /// refresh for a newly selected trip otherwise.
        /// </summary>
        public async Task NavigatedTo()
        {
            SelectStatisticsContext(GlobalVariables.SelectedTrip);

            RaisePropertyChanged(() => TripStartingDate);
            RaisePropertyChanged(() => TripStartingDateTime);
            RaisePropertyChanged(() => TripEndingDateTime);
        }

        public RelayCommand GoBackCmd
        {
            get
            {
                return new RelayCommand(() =>
                {
                    StaticClasses.Navigation.GoBack();
                });
            }
        }

        /// <summary>
        /// Nothing is cached here: each get reads the start time from whatever
        /// GlobalVariables.SelectedTrip holds at that moment. A null SelectedTrip or ApiModel
        /// throws on access.
        /// </summary>
        public string TripStartingDate
        {
            get { return _valueFormatter.TimeFullDate(GlobalVariables.SelectedTrip.ApiModel.DateTime); }
        }
        public string TripStartingTime
        {
            get { return _valueFormatter.Time(GlobalVariables.SelectedTrip.ApiModel.DateTime); }
        }
        public string TripStartingDateTime
        {
            get { return _valueFormatter.TimeFullDateTime(GlobalVariables.SelectedTrip.ApiModel.DateTime); }
        }
        /// <summary>
        /// The end moment is the start plus Duration. For example, a trip starting at 23:50 with a
        /// 25-minute Duration ends at 00:15, so its ending date is the day after its starting date.
        /// </summary>
        public string TripEndingDate
        {
            get
            {
                var endingDateTime = GlobalVariables.SelectedTrip.ApiModel.DateTime.Add(GlobalVariables.SelectedTrip.Duration);
                return _valueFormatter.TimeFullDate(endingDateTime);
            }
        }
        public string TripEndingTime
        {
            get
            {
                var endingDateTime = GlobalVariables.SelectedTrip.ApiModel.DateTime.Add(GlobalVariables.SelectedTrip.Duration);
                return _valueFormatter.Time(endingDateTime);
            }
        }
        public string TripEndingDateTime
        {
            get
            {
                var endingDateTime = GlobalVariables.SelectedTrip.ApiModel.DateTime.Add(GlobalVariables.SelectedTrip.Duration);
                return _valueFormatter.TimeFullDateTime(endingDateTime);
            }
        }
        /// <summary>
        /// These summary strings are plain settable properties that notify on every assignment.
        /// SelectStatisticsContext fills them; it sets the Units ones only on non-Android
        /// platforms.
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



        /// <summary>
        /// Statistics is replaced as a whole rather than edited in place. The reference check skips
        /// notification when the same instance is assigned again.
        /// </summary>
        public ObservableCollection<DriverStatisticsModel> Statistics
        {
            get { return _tripStatistics; }
            set
            {
                if (_tripStatistics == value) return;
                _tripStatistics = value;
                RaisePropertyChanged(() => Statistics);
            }
        }
        public bool DownloadingStatsVisibility
        {
            get { return _downloadingStatsVisibility; }
            set
            {
                if (_downloadingStatsVisibility == value) return;
                _downloadingStatsVisibility = value;
                RaisePropertyChanged(() => DownloadingStatsVisibility);
            }
        }
        public bool NoStatsToDisplayVisibility
        {
            get { return _noStatsToDisplayVisibility; }
            set
            {
                if (_noStatsToDisplayVisibility == value) return;
                _noStatsToDisplayVisibility = value;
                RaisePropertyChanged(() => NoStatsToDisplayVisibility);
            }
        }
        public bool CouldNotLoadStatsVisibility
        {
            get { return _couldNotLoadStatsVisibility; }
            set
            {
                if (_couldNotLoadStatsVisibility == value) return;
                _couldNotLoadStatsVisibility = value;
                RaisePropertyChanged(() => CouldNotLoadStatsVisibility);
            }
        }
        public bool NotRegisteredVisibility
        {
            get { return _notRegisteredVisibility; }
            set
            {
                if (_notRegisteredVisibility == value) return;
                _notRegisteredVisibility = value;
                RaisePropertyChanged(() => NotRegisteredVisibility);
            }
        }

        /// <summary>
        /// Expects a non-null route, since the first step reads route.Averages. When Averages is
        /// null, only NoStatsToDisplayVisibility is set, and Statistics and every summary string
        /// keep their earlier values.
        /// </summary>
        public void SelectStatisticsContext(RouteDataModel route)
        {
            if (route.Averages != null)
            {
                // An empty, non-null Averages list clears Statistics and sets
                // NoStatsToDisplayVisibility, yet the summary fields below are still
                // filled.
                if (route.Averages.Count > 0)
                {
                    NoStatsToDisplayVisibility = false;
                    // The nine rows are added in a fixed order, speed first and long fuel trim
                    // last, so the list keeps this order. Each row comes from looking up its name
                    // in the same Averages list.
                    var inflatedStatistics = new ObservableCollection<DriverStatisticsModel>();
                    inflatedStatistics.Add(_averagesFormatter.GetForType(AveragesNames.Speed, route.Averages));
                    inflatedStatistics.Add(_averagesFormatter.GetForType(AveragesNames.RPM, route.Averages));
                    inflatedStatistics.Add(_averagesFormatter.GetForType(AveragesNames.AcceleratorPedal, route.Averages));
                    inflatedStatistics.Add(_averagesFormatter.GetForType(AveragesNames.ThrottlePosition, route.Averages));
                    inflatedStatistics.Add(_averagesFormatter.GetForType(AveragesNames.CoolantTemperature, route.Averages));
                    inflatedStatistics.Add(_averagesFormatter.GetForType(AveragesNames.Airflow, route.Averages));
                    inflatedStatistics.Add(_averagesFormatter.GetForType(AveragesNames.EngineLoad, route.Averages));
                    inflatedStatistics.Add(_averagesFormatter.GetForType(AveragesNames.ShortFuelTrim, route.Averages));
                    inflatedStatistics.Add(_averagesFormatter.GetForType(AveragesNames.LongFuelTrim, route.Averages));

                    // Assigning a fresh collection, instead of clearing and refilling the old one,
                    // makes the setter raise a single PropertyChanged for the whole list.
                    Statistics = inflatedStatistics;
                }
                else
                {
                    Statistics = new ObservableCollection<DriverStatisticsModel>();
                    NoStatsToDisplayVisibility = true;
                }
                // On Android, distance, time and fuel come from the route's own fields through the
                // value formatter. The consumption strings are requested with units included, so
                // the Units properties are not touched here. Other platforms read every value by
                // name from Averages and set the unit strings separately.
                if (GlobalVariables.CurrentPlatform == MobilePlatform.Android)
                {
                    DrivenDistance = _valueFormatter.Distance(route.Distance);
                    DrivenTime = _valueFormatter.TimeDHM(route.Duration);
                    FuelBurnt = _valueFormatter.FuelBurnt(route.FuelBurnt);
                    FuelConsumptionPerKm = _averagesFormatter.GetValueForTypeWithUnits(AveragesNames.FuelConsumptionPer100km, route.Averages);
                    FuelConsumptionPerH = _averagesFormatter.GetValueForTypeWithUnits(AveragesNames.FuelConsumptionPerHour, route.Averages);
                }
                else
                {
                    DrivenDistance = _averagesFormatter.GetValueForType(AveragesNames.TraveledDistance, route.Averages);
                    DrivenTime = _averagesFormatter.GetValueForType(AveragesNames.TraveledTime, route.Averages);
                    FuelBurnt = _averagesFormatter.GetValueForType(AveragesNames.FuelBurnt, route.Averages);
                    FuelConsumptionPerKm = _averagesFormatter.GetValueForType(AveragesNames.FuelConsumptionPer100km, route.Averages);
                    FuelConsumptionPerH = _averagesFormatter.GetValueForType(AveragesNames.FuelConsumptionPerHour, route.Averages);

                    // The unit strings come from the converter, not from the route, so they are
                    // the same for every trip shown.
                    DrivenDistanceUnits = _units.GetDistance();
                    FuelBurntUnits = _units.GetVolume();
                    FuelConsumptionPerKmUnits = _units.GetFuelConsumptionPerDistance();
                    FuelConsumptionPerHUnits = _units.GetFuelConsumptionPerTime();
                }
            }
            else NoStatsToDisplayVisibility = true;
        }
    }
}
