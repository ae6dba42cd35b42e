/*
 * Shows the details of one recorded trip on a portrait Android screen by binding TextViews from
 * the RouteDetails layout to properties of the shared TripDetailsViewModel. OnCreate sets the
 * layout, InitializeBindings creates one MvvmLight binding per text field and stores it in
 * _bindings, and the activity then registers itself with the navigation service. Each view
 * property finds its control once with FindViewById and caches it in a matching field, so the
 * layout must be set before any of them is read. The nine average readings all come from the view
 * model's Statistics list and are picked by position, so the order of that list decides which row
 * shows which reading.
 */
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using VELLATIA.Adapters;
using static VELLATIA.Adapters.Android.NavigationService;
using VELLATIA.BL;
using VELLATIA.Models;
using VELLATIA.VM;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Helpers;

namespace VELLATIA.Android.Activities
{
    /// <summary>
    /// SingleTop makes Android deliver a new launch to the existing instance when it is already on
    /// top of the task, rather than stacking a second copy. Orientation is locked to portrait, and
    /// the window pans instead of resizing when the soft keyboard opens.
    /// </summary>
    [Activity(LaunchMode = LaunchMode.SingleTop, Name = nameof(RouteDetailsActivity),
          ScreenOrientation = ScreenOrientation.Portrait,
          Theme = "@style/CarDataAppReportsTheme",
          WindowSoftInputMode = SoftInput.AdjustPan)]
    public class RouteDetailsActivity : ActivityBaseEx
    {
        /// <summary>
        /// Holds every binding made in InitializeBindings so they stay referenced for as long as
        /// the activity. MvvmLight bindings that nothing references can be garbage collected and
        /// would then stop updating their views.
        /// </summary>
        List<GalaSoft.MvvmLight.Helpers.Binding> _bindings;

        /// <summary>
        /// Backing field for ButtonActionBarUp; it stays null until the property is first read, and
        /// the found view is reused after that.
        /// </summary>
        Button _buttonActionBarUp;
        TextView _pageTitle;

        /// <summary>
        /// Backing fields for the start and end date and time views, filled lazily by their
        /// properties below.
        /// </summary>
        TextView _routeStartDate;
        TextView _routeStartTime;
        TextView _routeEndDate;
        TextView _routeEndTime;

        /// <summary>
        /// Distance is shown as a separate value and unit, while driven time is a single view.
        /// </summary>
        TextView _distanceDrivenValue;
        TextView _distanceDrivenUnit;
        TextView _timeDriven;

        /// <summary>
        /// Fuel views cover the total consumed and the averages per distance and per time, each
        /// split into a value view and a unit view.
        /// </summary>
        TextView _fuelConsumedValue;
        TextView _fuelConsumedUnit;
        TextView _fuelAveragePerDistanceValue;
        TextView _fuelAveragePerDistanceUnit;
        TextView _fuelAveragePerTimeValue;
        TextView _fuelAveragePerTimeUnit;

        /// <summary>
        /// The value and unit pairs from here to the long-term fuel trim pair show entries of
        /// Vm.Statistics, read at positions 0 through 8.
        /// </summary>
        TextView _averageSpeedValue;
        TextView _averageSpeedUnit;

        TextView _averageRpmValue;
        TextView _averageRpmUnit;

        TextView _averageAcceleratorPedalPositionValue;
        TextView _averageAcceleratorPedalPositionUnit;

        TextView _averageThrottleValue;
        TextView _averageThrottleUnit;

        TextView _averageCoolantTemperatureValue;
        TextView _averageCoolantTemperatureUnit;

        TextView _averageAirflowValue;
        TextView _averageAirflowUnit;

        TextView _averageEngineLoadValue;
        TextView _averageEngineLoadUnit;

        TextView _averageShortTermFuelTrimValue;
        TextView _averageShortTermFuelTrimUnit;

        TextView _averageLongTermFuelTrimValue;
        TextView _averageLongTermFuelTrimUnit;

        /// <summary>
        /// Gets ViewModel from Locator
        /// </summary>
        public static TripDetailsViewModel Vm => App.Locator.TripDetails;


        /// <summary>
        /// Gets reference to native ButtonActionBarUp
        /// </summary>
        public Button ButtonActionBarUp => _buttonActionBarUp ?? (_buttonActionBarUp = FindViewById<Button>(Resource.Id.buttonActionBarUp));

        /// <summary>
        /// Gets reference to native PageTitle
        /// </summary>
        public TextView PageTitle => _pageTitle ?? (_pageTitle = FindViewById<TextView>(Resource.Id.pageTitle));

        /// <summary>
        /// Gets reference to native RouteStartDate
        /// </summary>
        public TextView RouteStartDate => _routeStartDate ?? (_routeStartDate = FindViewById<TextView>(Resource.Id.routeStartDate));

        /// <summary>
        /// Gets reference to native RouteStartTime
        /// </summary>
        public TextView RouteStartTime => _routeStartTime ?? (_routeStartTime = FindViewById<TextView>(Resource.Id.routeStartTime));

        /// <summary>
        /// Gets reference to native RouteEndDate
        /// </summary>
        public TextView RouteEndDate => _routeEndDate ?? (_routeEndDate = FindViewById<TextView>(Resource.Id.routeEndDate));

        /// <summary>
        /// Gets reference to native RouteEndTime
        /// </summary>
        public TextView RouteEndTime => _routeEndTime ?? (_routeEndTime = FindViewById<TextView>(Resource.Id.routeEndTime));

        /// <summary>
        /// Same lazy pattern as the documented properties above: FindViewById runs only while the
        /// field is null, so a lookup that finds nothing is tried again on the next read instead of
        /// being cached.
        /// </summary>
        public TextView DistanceDrivenValue => _distanceDrivenValue ?? (_distanceDrivenValue = FindViewById<TextView>(Resource.Id.distanceDrivenValue));
        public TextView DistanceDrivenUnit => _distanceDrivenUnit ?? (_distanceDrivenUnit = FindViewById<TextView>(Resource.Id.distanceDrivenUnit));
        public TextView TimeDriven => _timeDriven ?? (_timeDriven = FindViewById<TextView>(Resource.Id.timeDriven));

        /// <summary>
        /// Each fuel value and its unit come from different view model properties, so they update
        /// independently.
        /// </summary>
        public TextView FuelConsumedValue => _fuelConsumedValue ?? (_fuelConsumedValue = FindViewById<TextView>(Resource.Id.fuelConsumedValue));
        public TextView FuelConsumedUnit => _fuelConsumedUnit ?? (_fuelConsumedUnit = FindViewById<TextView>(Resource.Id.fuelConsumedUnit));
        public TextView FuelAveragePerDistanceValue => _fuelAveragePerDistanceValue ?? (_fuelAveragePerDistanceValue = FindViewById<TextView>(Resource.Id.fuelAveragePerDistanceValue));
        public TextView FuelAveragePerDistanceUnit => _fuelAveragePerDistanceUnit ?? (_fuelAveragePerDistanceUnit = FindViewById<TextView>(Resource.Id.fuelAveragePerDistanceUnit));
        public TextView FuelAveragePerTimeValue => _fuelAveragePerTimeValue ?? (_fuelAveragePerTimeValue = FindViewById<TextView>(Resource.Id.fuelAveragePerTimeValue));
        public TextView FuelAveragePerTimeUnit => _fuelAveragePerTimeUnit ?? (_fuelAveragePerTimeUnit = FindViewById<TextView>(Resource.Id.fuelAveragePerTimeUnit));

        /// <summary>
        /// The index of the Statistics entry each pair shows is set in InitializeBindings, not
        /// here.
        /// </summary>
        public TextView AverageSpeedValue => _averageSpeedValue ?? (_averageSpeedValue = FindViewById<TextView>(Resource.Id.averageSpeedValue));
        public TextView AverageSpeedUnit => _averageSpeedUnit ?? (_averageSpeedUnit = FindViewById<TextView>(Resource.Id.averageSpeedUnit));

        public TextView AverageRpmValue => _averageRpmValue ?? (_averageRpmValue = FindViewById<TextView>(Resource.Id.averageRpmValue));
        public TextView AverageRpmUnit => _averageRpmUnit ?? (_averageRpmUnit = FindViewById<TextView>(Resource.Id.averageRpmUnit));

        public TextView AverageAcceleratorPedalPositionValue => _averageAcceleratorPedalPositionValue ?? (_averageAcceleratorPedalPositionValue = FindViewById<TextView>(Resource.Id.averageAcceleratorPedalPositionValue));
        public TextView AverageAcceleratorPedalPositionUnit => _averageAcceleratorPedalPositionUnit ?? (_averageAcceleratorPedalPositionUnit = FindViewById<TextView>(Resource.Id.averageAcceleratorPedalPositionUnit));

        public TextView AverageThrottleValue => _averageThrottleValue ?? (_averageThrottleValue = FindViewById<TextView>(Resource.Id.averageThrottleValue));
        public TextView AverageThrottleUnit => _averageThrottleUnit ?? (_averageThrottleUnit = FindViewById<TextView>(Resource.Id.averageThrottleUnit));

        public TextView AverageCoolantTemperatureValue => _averageCoolantTemperatureValue ?? (_averageCoolantTemperatureValue = FindViewById<TextView>(Resource.Id.averageCoolantTemperatureValue));
        public TextView AverageCoolantTemperatureUnit => _averageCoolantTemperatureUnit ?? (_averageCoolantTemperatureUnit = FindViewById<TextView>(Resource.Id.averageCoolantTemperatureUnit));

        public TextView AverageAirflowValue => _averageAirflowValue ?? (_averageAirflowValue = FindViewById<TextView>(Resource.Id.averageAirflowValue));
        public TextView AverageAirflowUnit => _averageAirflowUnit ?? (_averageAirflowUnit = FindViewById<TextView>(Resource.Id.averageAirflowUnit));

        public TextView AverageEngineLoadValue => _averageEngineLoadValue ?? (_averageEngineLoadValue = FindViewById<TextView>(Resource.Id.averageEngineLoadValue));
        public TextView AverageEngineLoadUnit => _averageEngineLoadUnit ?? (_averageEngineLoadUnit = FindViewById<TextView>(Resource.Id.averageEngineLoadUnit));

        public TextView AverageShortTermFuelTrimValue => _averageShortTermFuelTrimValue ?? (_averageShortTermFuelTrimValue = FindViewById<TextView>(Resource.Id.averageShortTermFuelTrimValue));
        public TextView AverageShortTermFuelTrimUnit => _averageShortTermFuelTrimUnit ?? (_averageShortTermFuelTrimUnit = FindViewById<TextView>(Resource.Id.averageShortTermFuelTrimUnit));

        public TextView AverageLongTermFuelTrimValue => _averageLongTermFuelTrimValue ?? (_averageLongTermFuelTrimValue = FindViewById<TextView>(Resource.Id.averageLongTermFuelTrimValue));
        public TextView AverageLongTermFuelTrimUnit => _averageLongTermFuelTrimUnit ?? (_averageLongTermFuelTrimUnit = FindViewById<TextView>(Resource.Id.averageLongTermFuelTrimUnit));

        /// <summary>
        /// Runs in a fixed order: base setup, then the binding list, the layout, the bindings, and
        /// finally registration with the navigation service.
        /// </summary>
        protected override void OnCreate(Bundle bundle)
        {
            // The base activity is set up before anything else in this method.
            base.OnCreate(bundle);

            // INITIALIZE BINDINGS COLLECTION
            if (_bindings == null)
            {
                // On first creation, start an empty list to own the bindings made below.
                _bindings = new List<Binding>();
            }
            else
            {
                // If the list already exists on this instance, dropping the old bindings keeps a
                // repeated OnCreate from leaving two sets updating the same views.
                _bindings.Clear();
            }

            // SET VIEW
            SetContentView(Resource.Layout.RouteDetails);
            
            // SETUP BINDINGS
            InitializeBindings();

            // SAVE CURRENT ACTIVITY REF IN THE NAVIGATION SERVICE
            SimpleIoc.Default.GetInstance<INavigationService>().SetPageActivity(typeof(RouteDetailsActivity), this);
        }

        /// <summary>
        /// Runs when the navigation service brings this page forward. It awaits the view model's
        /// own NavigatedTo, so any loading happens there, and the bindings carry the results to the
        /// views.
        /// </summary>
        protected override async void OnNavigatedTo()
        {
            // The shared view model is reached through the static Vm property, so every instance
            // of this activity reads the same locator entry.
            await Vm.NavigatedTo();
        }

        /// <summary>
        /// Binds each text view to one view model property and wires the back button's Click to
        /// Vm.GoBackCmd. It must run after SetContentView, because every view property used here
        /// finds its control through FindViewById on the current layout.
        /// </summary>
        void InitializeBindings()
        {
            // The date row and the page title both show the trip's starting date, so one source
            // feeds two bindings.
            _bindings.Add(this.SetBinding(() => Vm.TripStartingDate, () => RouteStartDate.Text));
            _bindings.Add(this.SetBinding(() => Vm.TripStartingDate, () => PageTitle.Text));
            _bindings.Add(this.SetBinding(() => Vm.TripStartingTime, () => RouteStartTime.Text));

            // The end date and end time are separate properties, like the start pair above.
            _bindings.Add(this.SetBinding(() => Vm.TripEndingDate, () => RouteEndDate.Text));
            _bindings.Add(this.SetBinding(() => Vm.TripEndingTime, () => RouteEndTime.Text));

            // Distance, time and fuel readings are bound directly, with no converter.
            _bindings.Add(this.SetBinding(() => Vm.DrivenDistance, () => DistanceDrivenValue.Text));
            _bindings.Add(this.SetBinding(() => Vm.DrivenDistanceUnits, () => DistanceDrivenUnit.Text));
            _bindings.Add(this.SetBinding(() => Vm.DrivenTime, () => TimeDriven.Text));

            _bindings.Add(this.SetBinding(() => Vm.FuelBurnt, () => FuelConsumedValue.Text));
            _bindings.Add(this.SetBinding(() => Vm.FuelBurntUnits, () => FuelConsumedUnit.Text));
            _bindings.Add(this.SetBinding(() => Vm.FuelConsumptionPerKm, () => FuelAveragePerDistanceValue.Text));
            _bindings.Add(this.SetBinding(() => Vm.FuelConsumptionPerKmUnits, () => FuelAveragePerDistanceUnit.Text));
            _bindings.Add(this.SetBinding(() => Vm.FuelConsumptionPerH, () => FuelAveragePerTimeValue.Text));
            _bindings.Add(this.SetBinding(() => Vm.FuelConsumptionPerHUnits, () => FuelAveragePerTimeUnit.Text));

            // Statistics entries are mapped by position: 0 fills speed, 1 rpm, 2 pedal position, 3
            // throttle, 4 coolant, 5 airflow, 6 engine load, 7 short-term trim and 8 long-term
            // trim. Each converter checks Count first, so with three entries the speed, rpm and
            // pedal rows fill and the six later rows show empty strings.
            _bindings.Add(this.SetBinding(() => Vm.Statistics, () => AverageSpeedValue.Text).ConvertSourceToTarget(models => models.Count > 0 ? models[0].Value : string.Empty));
            _bindings.Add(this.SetBinding(() => Vm.Statistics, () => AverageSpeedUnit.Text).ConvertSourceToTarget(models => models.Count > 0 ? models[0].Units : string.Empty));

            // Index 1 needs at least two entries; below that both rpm views are blank.
            _bindings.Add(this.SetBinding(() => Vm.Statistics, () => AverageRpmValue.Text).ConvertSourceToTarget(models => models.Count > 1 ? models[1].Value : string.Empty));
            _bindings.Add(this.SetBinding(() => Vm.Statistics, () => AverageRpmUnit.Text).ConvertSourceToTarget(models => models.Count > 1 ? models[1].Units : string.Empty));

            // Index 2 fills the pedal position pair only when Count is at least three.
            _bindings.Add(this.SetBinding(() => Vm.Statistics, () => AverageAcceleratorPedalPositionValue.Text).ConvertSourceToTarget(models => models.Count > 2 ? models[2].Value : string.Empty));
            _bindings.Add(this.SetBinding(() => Vm.Statistics, () => AverageAcceleratorPedalPositionUnit.Text).ConvertSourceToTarget(models => models.Count > 2 ? models[2].Units : string.Empty));

            // Index 3 fills the throttle pair only when Count is at least four.
            _bindings.Add(this.SetBinding(() => Vm.Statistics, () => AverageThrottleValue.Text).ConvertSourceToTarget(models => models.Count > 3 ? models[3].Value : string.Empty));
            _bindings.Add(this.SetBinding(() => Vm.Statistics, () => AverageThrottleUnit.Text).ConvertSourceToTarget(models => models.Count > 3 ? models[3].Units : string.Empty));

            // Index 4 fills the coolant temperature pair only when Count is at least five.
            _bindings.Add(this.SetBinding(() => Vm.Statistics, () => AverageCoolantTemperatureValue.Text).ConvertSourceToTarget(models => models.Count > 4 ? models[4].Value : string.Empty));
            _bindings.Add(this.SetBinding(() => Vm.Statistics, () => AverageCoolantTemperatureUnit.Text).ConvertSourceToTarget(models => models.Count > 4 ? models[4].Units : string.Empty));

            // Index 5 fills the airflow pair only when Count is at least six.
            _bindings.Add(this.SetBinding(() => Vm.Statistics, () => AverageAirflowValue.Text).ConvertSourceToTarget(models => models.Count > 5 ? models[5].Value : string.Empty));
            _bindings.Add(this.SetBinding(() => Vm.Statistics, () => AverageAirflowUnit.Text).ConvertSourceToTarget(models => models.Count > 5 ? models[5].Units : string.Empty));

            // Index 6 fills the engine load pair only when Count is at least seven.
            _bindings.Add(this.SetBinding(() => Vm.Statistics, () => AverageEngineLoadValue.Text).ConvertSourceToTarget(models => models.Count > 6 ? models[6].Value : string.Empty));
            _bindings.Add(this.SetBinding(() => Vm.Statistics, () => AverageEngineLoadUnit.Text).ConvertSourceToTarget(models => models.Count > 6 ? models[6].Units : string.Empty));

            // Index 7 fills the short-term fuel trim pair only when Count is at least eight.
            _bindings.Add(this.SetBinding(() => Vm.Statistics, () => AverageShortTermFuelTrimValue.Text).ConvertSourceToTarget(models => models.Count > 7 ? models[7].Value : string.Empty));
            _bindings.Add(this.SetBinding(() => Vm.Statistics, () => AverageShortTermFuelTrimUnit.Text).ConvertSourceToTarget(models => models.Count > 7 ? models[7].Units : string.Empty));

            _bindings.Add(this.SetBinding(() => Vm.Statistics, () => AverageLongTermFuelTrimValue.Text).ConvertSourceToTarget(models => models.Count > 8 ? models[8].Value : string.Empty));
            // Index 8 is the last position read, so any Statistics entries beyond the ninth are
            // not shown on this screen.
            _bindings.Add(this.SetBinding(() => Vm.Statistics, () => AverageLongTermFuelTrimUnit.Text).ConvertSourceToTarget(models => models.Count > 8 ? models[8].Units : string.Empty));

            // COMMANDS CALLBACKS
            ButtonActionBarUp.SetCommand("Click", Vm.GoBackCmd);
        }
    }
}
