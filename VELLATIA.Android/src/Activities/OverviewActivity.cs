/*
 * Shows a three-tab overview page for the selected vehicle: statistics, routes and fault codes.
 * OnCreate loads the layout, builds the tabs and binds view-model properties to views that are
 * looked up lazily and then cached in fields. OnNavigatedTo waits for the view model to load its
 * data and can then switch to the Errors tab. OnResume and each vehicle pick rebuild the three
 * list adapters from the view model's collections. A click on a route is passed back to the view
 * model. All of these reach one view model through App.Locator, and the bindings are kept in a
 * list for the activity's lifetime.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using VELLATIA.Adapters;
using static VELLATIA.Adapters.Android.NavigationService;
using VELLATIA.BL.Classes;
using VELLATIA.BL.Static;
using VELLATIA.LocalizedResources.Resources;
using VELLATIA.Models;
using VELLATIA.VM;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Helpers;
using GalaSoft.MvvmLight.Ioc;
using System.Collections.Generic;
using System.Linq;
using static VELLATIA.BL.Static.Resources;
using VELLATIA.Android.UILogic;
using static VELLATIA.BL.Static.StaticClasses;

namespace VELLATIA.Android.Activities
{
    /// <summary>
    /// No arguments are given to the attribute, so the activity is not marked as the main launcher
    /// and sets no label or theme here.
    /// </summary>
    [Activity()]
    public class OverviewActivity : ActivityBaseEx, AdapterView.IOnItemClickListener
    {
        /// <summary>
        /// Nothing is cached here. Every use goes through App.Locator.Overview, so bindings,
        /// commands and callbacks act on whatever instance the locator returns at that moment.
        /// </summary>
        public OverviewViewModel Vm { get { return App.Locator.Overview; } }

        private Button _buttonActionBarUp;
        /// <summary>
        /// Like every view property below, this looks up the view on first use and keeps it in the
        /// backing field. The lookup only succeeds after SetContentView. A null result is not
        /// cached, because ?? stores null back into the field, so the next access searches again.
        /// </summary>
        public Button ButtonActionBarUp { get { return _buttonActionBarUp ?? (_buttonActionBarUp = FindViewById<Button>(Resource.Id.button_actionbar_up)); } }
        private Button _buttonSelectCar;
        /// <summary>
        /// Its text is bound to the selected vehicle, and its click opens the vehicle dialog built
        /// in InitializeBindings.
        /// </summary>
        public Button ButtonSelectCar { get { return _buttonSelectCar ?? (_buttonSelectCar = FindViewById<Button>(Resource.Id.button_select_car)); } }


        private TabHost _tabHost;
        /// <summary>
        /// The tab specs added in InitializeTabHost point at the three content containers below by
        /// their view ids.
        /// </summary>
        public TabHost TabHost { get { return _tabHost ?? (_tabHost = FindViewById<TabHost>(Resource.Id.tabhost));}}

        private FrameLayout _statisticsFrameLayout;
        /// <summary>
        /// The three tab containers are used in this class only for their Id, which
        /// InitializeTabHost passes to SetContent.
        /// </summary>
        public FrameLayout StatisticsFrameLayout { get { return _statisticsFrameLayout ?? (_statisticsFrameLayout = FindViewById<FrameLayout>(Resource.Id.linearLayoutStatistics));}} 
        private FrameLayout _routesFrameLayout;
        public FrameLayout RoutesFrameLayout { get { return _routesFrameLayout ?? (_routesFrameLayout = FindViewById<FrameLayout>(Resource.Id.linearLayoutRoutes));}} 
        private ScrollView _errorsScrollView;
        public ScrollView ErrorsScrollView { get{return _errorsScrollView ?? (_errorsScrollView = FindViewById<ScrollView>(Resource.Id.linearLayoutErrors));}}

        private ScrollView _statisticsList;
        /// <summary>
        /// Although named as a list, this is a ScrollView. Its visibility is bound against
        /// TabStatisticsEmptyState, so only one of the two is shown.
        /// </summary>
        public ScrollView StatisticsList { get{return _statisticsList ?? (_statisticsList = FindViewById<ScrollView>(Resource.Id.list_frameLayoutStatistics));}}
        private LinearLayout _tabStatisticsEmptyState;
        public LinearLayout TabStatisticsEmptyState { get{return _tabStatisticsEmptyState ?? (_tabStatisticsEmptyState = FindViewById<LinearLayout>(Resource.Id.emptystate_linearLayoutStatistics));}}
        
        private TextView _distanceDrivenValue;
        /// <summary>
        /// Each statistic has a separate value view and unit view. The first four statistics fill
        /// these from their own view-model strings, and the rest take Value and Units from one item
        /// of Vm.Statistics.
        /// </summary>
        public TextView DistanceDrivenValue {get{return _distanceDrivenValue ?? (_distanceDrivenValue = FindViewById<TextView>(Resource.Id.textViewDistanceDrivenValue));}}
        private TextView _distanceDrivenUnit;
        public TextView DistanceDrivenUnit {get{return _distanceDrivenUnit ?? (_distanceDrivenUnit = FindViewById<TextView>(Resource.Id.textViewDistanceDrivenUnit));}}
        private TextView _timeDriven;
        public TextView TimeDriven {get{return _timeDriven ?? (_timeDriven = FindViewById<TextView>(Resource.Id.textViewDrivenTime));}}
        private TextView _fuelConsumedValue;
        public TextView FuelConsumedValue {get{return _fuelConsumedValue ?? (_fuelConsumedValue = FindViewById<TextView>(Resource.Id.textViewFuelConsumedValue));}}
        private TextView _fuelConsumedUnit;
        public TextView FuelConsumedUnit {get{return _fuelConsumedUnit ?? (_fuelConsumedUnit = FindViewById<TextView>(Resource.Id.textViewFuelConsumedUnit));}}
        private TextView _fuelAveragePerDistanceValue;
        public TextView FuelAveragePerDistanceValue {get{return _fuelAveragePerDistanceValue ?? (_fuelAveragePerDistanceValue = FindViewById<TextView>(Resource.Id.textViewFuelConsumedPerDistanceValue));}}
        private TextView _fuelAveragePerDistanceUnit;
        public TextView FuelAveragePerDistanceUnit {get{return _fuelAveragePerDistanceUnit ?? (_fuelAveragePerDistanceUnit = FindViewById<TextView>(Resource.Id.textViewFuelConsumedPerDistanceUnit));}}
        private TextView _fuelAveragePerTimeValue;
        public TextView FuelAveragePerTimeValue {get{return _fuelAveragePerTimeValue ?? (_fuelAveragePerTimeValue = FindViewById<TextView>(Resource.Id.textViewFuelConsumedPerTimeValue));}}
        private TextView _fuelAveragePerTimeUnit;
        public TextView FuelAveragePerTimeUnit {get{return _fuelAveragePerTimeUnit ?? (_fuelAveragePerTimeUnit = FindViewById<TextView>(Resource.Id.textViewFuelConsumedPerTimeUnit));}}
        private TextView _averageSpeedValue;
        public TextView AverageSpeedValue {get{return _averageSpeedValue ?? (_averageSpeedValue = FindViewById<TextView>(Resource.Id.textViewAverageSpeedValue));}}
        private TextView _averageSpeedUnit;
        public TextView AverageSpeedUnit {get{return _averageSpeedUnit ?? (_averageSpeedUnit = FindViewById<TextView>(Resource.Id.textViewAverageSpeedUnit));}}
        private TextView _averageRpmValue;
        public TextView AverageRpmValue {get{return _averageRpmValue ?? (_averageRpmValue = FindViewById<TextView>(Resource.Id.textViewAverageRpmValue));}}
        private TextView _averageRpmUnit;
        public TextView AverageRpmUnit {get{return _averageRpmUnit ?? (_averageRpmUnit = FindViewById<TextView>(Resource.Id.textViewAverageRpmUnit));}}
        private TextView _averageAcceleratorPedalPositionValue;
        public TextView AverageAcceleratorPedalPositionValue {get{return _averageAcceleratorPedalPositionValue ?? (_averageAcceleratorPedalPositionValue = FindViewById<TextView>(Resource.Id.textViewAverageAcceleratorPedalPositionValue));}}
        private TextView _averageAcceleratorPedalPositionUnit;
        public TextView AverageAcceleratorPedalPositionUnit {get{return _averageAcceleratorPedalPositionUnit ?? (_averageAcceleratorPedalPositionUnit = FindViewById<TextView>(Resource.Id.textViewAverageAcceleratorPedalPositionUnit));}}
        private TextView _averageThrottleValue;
        public TextView AverageThrottleValue {get{return _averageThrottleValue ?? (_averageThrottleValue = FindViewById<TextView>(Resource.Id.textViewAverageThrottleValue));}}
        private TextView _averageThrottleUnit;
        public TextView AverageThrottleUnit {get{return _averageThrottleUnit ?? (_averageThrottleUnit = FindViewById<TextView>(Resource.Id.textViewAverageThrottleUnit));}}
        private TextView _averageCoolantTemperatureValue;
        public TextView AverageCoolantTemperatureValue {get{return _averageCoolantTemperatureValue ?? (_averageCoolantTemperatureValue = FindViewById<TextView>(Resource.Id.textViewAverageCoolantTemperatureValue));}}
        private TextView _averageCoolantTemperatureUnit;
        public TextView AverageCoolantTemperatureUnit {get{return _averageCoolantTemperatureUnit ?? (_averageCoolantTemperatureUnit = FindViewById<TextView>(Resource.Id.textViewAverageCoolantTemperatureUnit));}}
        private TextView _averageAirflowValue;
        public TextView AverageAirflowValue {get{return _averageAirflowValue ?? (_averageAirflowValue = FindViewById<TextView>(Resource.Id.textViewAverageAirflowValue));}}
        private TextView _averageAirflowUnit;
        public TextView AverageAirflowUnit {get{return _averageAirflowUnit ?? (_averageAirflowUnit = FindViewById<TextView>(Resource.Id.textViewAverageAirflowUnit));}}
        private TextView _averageEngineLoadValue;
        public TextView AverageEngineLoadValue {get{return _averageEngineLoadValue ?? (_averageEngineLoadValue = FindViewById<TextView>(Resource.Id.textViewAverageEngineLoadValue));}}
        private TextView _averageEngineLoadUnit;
        public TextView AverageEngineLoadUnit {get{return _averageEngineLoadUnit ?? (_averageEngineLoadUnit = FindViewById<TextView>(Resource.Id.textViewAverageEngineLoadUnit));}}
        private TextView _averageShortTermFuelTrimValue;
        public TextView AverageShortTermFuelTrimValue {get{return _averageShortTermFuelTrimValue ?? (_averageShortTermFuelTrimValue = FindViewById<TextView>(Resource.Id.textViewAverageShortTermFuelTrimValue));}}
        private TextView _averageShortTermFuelTrimUnit;
        public TextView AverageShortTermFuelTrimUnit {get{return _averageShortTermFuelTrimUnit ?? (_averageShortTermFuelTrimUnit = FindViewById<TextView>(Resource.Id.textViewAverageShortTermFuelTrimUnit));}}
        private TextView _averageLongTermFuelTrimValue;
        public TextView AverageLongTermFuelTrimValue {get{return _averageLongTermFuelTrimValue ?? (_averageLongTermFuelTrimValue = FindViewById<TextView>(Resource.Id.textViewAverageLongTermFuelTrimValue));}}
        private TextView _averageLongTermFuelTrimUnit;
        public TextView AverageLongTermFuelTrimUnit {get{return _averageLongTermFuelTrimUnit ?? (_averageLongTermFuelTrimUnit = FindViewById<TextView>(Resource.Id.textViewAverageLongTermFuelTrimUnit));}}

        private ListView _routesList;
        /// <summary>
        /// The routes list gets its adapter and click listener in InitializeLists, not in OnCreate.
        /// </summary>
        public ListView RoutesList {get{return _routesList ?? (_routesList = FindViewById<ListView>(Resource.Id.list_frameLayoutRoutes));}}
        private LinearLayout _tabRoutesEmptyState;
        public LinearLayout TabRoutesEmptyState {get{return _tabRoutesEmptyState ?? (_tabRoutesEmptyState = FindViewById<LinearLayout>(Resource.Id.emptystate_frameLayoutRoutes));}}

        private ListView _errorsCurrentList;
        /// <summary>
        /// The current and remembered fault codes are shown in two separate lists. Each list has
        /// its own empty-state text, driven by its own flag.
        /// </summary>
        public ListView ErrorsCurrentList {get{return _errorsCurrentList ?? (_errorsCurrentList = FindViewById<ListView>(Resource.Id.listView_currentErrors));}}
        private ListView _errorsRememberedList;
        public ListView ErrorsRememberedList {get{return _errorsRememberedList ?? (_errorsRememberedList = FindViewById<ListView>(Resource.Id.listView_rememberedErrors));}}
        private TextView _errorsCurrentEmptyStateContentText;
        public TextView ErrorsCurrentEmptyStateContentText {get{return _errorsCurrentEmptyStateContentText ?? (_errorsCurrentEmptyStateContentText = FindViewById<TextView>(Resource.Id.emptystate_textViewErrors_currentHeader));}}
        private TextView _errorsRememberedEmptyStateContentText;
        public TextView ErrorsRememberedEmptyStateContentText {get{return _errorsRememberedEmptyStateContentText ?? (_errorsRememberedEmptyStateContentText = FindViewById<TextView>(Resource.Id.emptystate_textViewErrors_rememberedHeader));}}

        #region BINDINGS START
        //Holds the bindings between the Vm and 'this' (the view).
        private List<Binding> _bindings;

        /// <summary>
        /// The activity sets up the layout, tabs and bindings once per creation. List adapters are
        /// attached later, in OnResume.
        /// </summary>
        protected override void OnCreate(Bundle bundle)
        {
            // Android requires the base OnCreate to run before the activity uses its window or
            // content.
            base.OnCreate(bundle);

            //Clear the binding list.
            if (_bindings == null)
            {
                // The list keeps every Binding referenced for as long as the activity lives. MVVM
                // Light bindings that nothing references can be garbage collected, and then they
                // stop updating the views.
                _bindings = new List<Binding>();
            }
            else
            {
                // If OnCreate runs again on the same instance, the old bindings are dropped from
                // the list before the new ones are added, so no binding is kept twice.
                _bindings.Clear();
            }

            //Set the layout in the activity from the XML file.
            SetContentView(Resource.Layout.page_overview);

            // The tabs have to be set up before the bindings. Tab setup takes the ids of the
            // content frames that the bindings then show or hide.
            InitializeTabHost();
            InitializeBindings();

            // The activity registers itself with the navigation service so later navigation calls
            // can reach this instance.
            SimpleIoc.Default.GetInstance<INavigationService>().SetPageActivity(typeof(OverviewActivity), this);
        }

        /// <summary>
        /// This method is async void, so an exception thrown by NavigatedTo is not returned to a
        /// caller.
        /// </summary>
        protected override async void OnNavigatedTo()
        {
            // The view model loads the page data here. The method only continues after that task
            // completes.
            await Vm.NavigatedTo();

            // The navigation parameter is read only after the view model has finished NavigatedTo,
            // so the Errors tab is selected after the data for the page is loaded.
            if (StaticClasses.Navigation.NavigationParameter == NavigationParameters.DriverStatsPageShouldShowErrorCodes)
            {
                // "Errors" must match the tag given to the third tab spec in InitializeTabHost.
                TabHost.SetCurrentTabByTag("Errors");
            }
        }

        /// <summary>
        /// The empty-state views and their lists are bound to the same flag with inverted
        /// converters. Exactly one of each pair is visible at a time.
        /// </summary>
        private void InitializeBindings()
        {
            //Helper buttons.
            _bindings.Add(this.SetBinding(() => Vm.SelectedVehicle, () => ButtonSelectCar.Text, BindingMode.Default).ConvertSourceToTarget(model => model != null ? model.ToString() : string.Empty));

            #region Visibility bindings;

            //No trips to display empty state
            _bindings.Add(this.SetBinding(() => Vm.NoStatsToDisplayVisibility, () => StatisticsList.Visibility, BindingMode.Default).ConvertSourceToTarget(s => s ? ViewStates.Gone : ViewStates.Visible));
            // This converter is the inverse of the one above, so the statistics list and its empty
            // state never show together.
            _bindings.Add(this.SetBinding(() => Vm.NoStatsToDisplayVisibility, () => TabStatisticsEmptyState.Visibility, BindingMode.Default).ConvertSourceToTarget(s => s ? ViewStates.Visible : ViewStates.Gone));

            #endregion

            #region Statistics bindings

            //Distance driven
            _bindings.Add(this.SetBinding(() => Vm.DrivenDistance, () => DistanceDrivenValue.Text, BindingMode.Default));
            // BindingMode.Default is one-way in MVVM Light, so these text views only display the
            // view-model strings and never write edits back. No converter is used, because the
            // view model already supplies text.
            _bindings.Add(this.SetBinding(() => Vm.DrivenDistanceUnits, () => DistanceDrivenUnit.Text, BindingMode.Default));

            //Time driven
            _bindings.Add(this.SetBinding(() => Vm.DrivenTime, () => TimeDriven.Text, BindingMode.Default));

            //Fuel burnt
            _bindings.Add(this.SetBinding(() => Vm.FuelBurnt, () => FuelConsumedValue.Text, BindingMode.Default));
            _bindings.Add(this.SetBinding(() => Vm.FuelBurntUnits, () => FuelConsumedUnit.Text, BindingMode.Default));
            // The per-distance and per-time fuel figures come straight from their own view-model
            // strings, each with a separate unit string.
            _bindings.Add(this.SetBinding(() => Vm.FuelConsumptionPerKm, () => FuelAveragePerDistanceValue.Text, BindingMode.Default));
            _bindings.Add(this.SetBinding(() => Vm.FuelConsumptionPerKmUnits, () => FuelAveragePerDistanceUnit.Text, BindingMode.Default));
            _bindings.Add(this.SetBinding(() => Vm.FuelConsumptionPerH, () => FuelAveragePerTimeValue.Text, BindingMode.Default));
            _bindings.Add(this.SetBinding(() => Vm.FuelConsumptionPerHUnits, () => FuelAveragePerTimeUnit.Text, BindingMode.Default));

            //Average speed
            _bindings.Add(this.SetBinding(() => Vm.Statistics, () => AverageSpeedValue.Text, BindingMode.Default).ConvertSourceToTarget(models => models.Count > 0 ? models[0].Value : string.Empty));
            // Vm.Statistics is read by position. Index 0 is average speed, then RPM, pedal
            // position, throttle, coolant temperature, airflow, engine load, and short-term and
            // long-term fuel trim at indices 1 to 8. Each guard checks Count before indexing. With
            // three items, speed, RPM and pedal position get text, and indices 3 to 8 show empty
            // strings instead of throwing.
            _bindings.Add(this.SetBinding(() => Vm.Statistics, () => AverageSpeedUnit.Text, BindingMode.Default).ConvertSourceToTarget(models => models.Count > 0 ? models[0].Units : string.Empty));

            //Average RPM
            _bindings.Add(this.SetBinding(() => Vm.Statistics, () => AverageRpmValue.Text, BindingMode.Default).ConvertSourceToTarget(models => models.Count > 1 ? models[1].Value : string.Empty));
            // The value and unit of one statistic always read the same index, so they come from
            // the same item.
            _bindings.Add(this.SetBinding(() => Vm.Statistics, () => AverageRpmUnit.Text, BindingMode.Default).ConvertSourceToTarget(models => models.Count > 1 ? models[1].Units : string.Empty));

            //Average accelerator pedal position
            _bindings.Add(this.SetBinding(() => Vm.Statistics, () => AverageAcceleratorPedalPositionValue.Text, BindingMode.Default).ConvertSourceToTarget(models => models.Count > 2 ? models[2].Value : string.Empty));
            _bindings.Add(this.SetBinding(() => Vm.Statistics, () => AverageAcceleratorPedalPositionUnit.Text, BindingMode.Default).ConvertSourceToTarget(models => models.Count > 2 ? models[2].Units : string.Empty));

            //Average throttle
            _bindings.Add(this.SetBinding(() => Vm.Statistics, () => AverageThrottleValue.Text, BindingMode.Default).ConvertSourceToTarget(models => models.Count > 3 ? models[3].Value : string.Empty));
            _bindings.Add(this.SetBinding(() => Vm.Statistics, () => AverageThrottleUnit.Text, BindingMode.Default).ConvertSourceToTarget(models => models.Count > 3 ? models[3].Units : string.Empty));

            //Average coolant temperature
            _bindings.Add(this.SetBinding(() => Vm.Statistics, () => AverageCoolantTemperatureValue.Text, BindingMode.Default).ConvertSourceToTarget(models => models.Count > 4 ? models[4].Value : string.Empty));
            _bindings.Add(this.SetBinding(() => Vm.Statistics, () => AverageCoolantTemperatureUnit.Text, BindingMode.Default).ConvertSourceToTarget(models => models.Count > 4 ? models[4].Units : string.Empty));

            //Average airflow
            _bindings.Add(this.SetBinding(() => Vm.Statistics, () => AverageAirflowValue.Text, BindingMode.Default).ConvertSourceToTarget(models => models.Count > 5 ? models[5].Value : string.Empty));
            _bindings.Add(this.SetBinding(() => Vm.Statistics, () => AverageAirflowUnit.Text, BindingMode.Default).ConvertSourceToTarget(models => models.Count > 5 ? models[5].Units : string.Empty));

            //Average engine load
            _bindings.Add(this.SetBinding(() => Vm.Statistics, () => AverageEngineLoadValue.Text, BindingMode.Default).ConvertSourceToTarget(models => models.Count > 6 ? models[6].Value : string.Empty));
            _bindings.Add(this.SetBinding(() => Vm.Statistics, () => AverageEngineLoadUnit.Text, BindingMode.Default).ConvertSourceToTarget(models => models.Count > 6 ? models[6].Units : string.Empty));

            //Average short term fuel trim
            _bindings.Add(this.SetBinding(() => Vm.Statistics, () => AverageShortTermFuelTrimValue.Text, BindingMode.Default).ConvertSourceToTarget(models => models.Count > 7 ? models[7].Value : string.Empty));
            _bindings.Add(this.SetBinding(() => Vm.Statistics, () => AverageShortTermFuelTrimUnit.Text, BindingMode.Default).ConvertSourceToTarget(models => models.Count > 7 ? models[7].Units : string.Empty));

            //Average long term fuel trim
            _bindings.Add(this.SetBinding(() => Vm.Statistics, () => AverageLongTermFuelTrimValue.Text, BindingMode.Default).ConvertSourceToTarget(models => models.Count > 8 ? models[8].Value : string.Empty));
            // Index 8 is the last position read. Items past it are not shown anywhere on this
            // page.
            _bindings.Add(this.SetBinding(() => Vm.Statistics, () => AverageLongTermFuelTrimUnit.Text, BindingMode.Default).ConvertSourceToTarget(models => models.Count > 8 ? models[8].Units : string.Empty));

            #endregion

            #region Routes bindings
            // Unlike the statistics flag, TripsVisibility being true shows the list and hides the
            // empty state.
            _bindings.Add(this.SetBinding(() => Vm.TripsVisibility, () => RoutesList.Visibility, BindingMode.Default).ConvertSourceToTarget(b => b ? ViewStates.Visible : ViewStates.Gone));
            // This is the inverse of the converter above, so the routes list and its empty state
            // never show together.
            _bindings.Add(this.SetBinding(() => Vm.TripsVisibility, () => TabRoutesEmptyState.Visibility, BindingMode.Default).ConvertSourceToTarget(b => b ? ViewStates.Gone : ViewStates.Visible));
            #endregion

            #region Errors bindings
            // When NoErrorCodesVisibility is true, the empty-state text replaces the list of
            // current codes.
            _bindings.Add(this.SetBinding(() => Vm.NoErrorCodesVisibility, () => ErrorsCurrentEmptyStateContentText.Visibility, BindingMode.Default).ConvertSourceToTarget(b => b ? ViewStates.Visible : ViewStates.Gone));
            // Same pattern as the pair above: a true flag hides the current-codes list and shows
            // its text.
            _bindings.Add(this.SetBinding(() => Vm.NoErrorCodesVisibility, () => ErrorsCurrentList.Visibility, BindingMode.Default).ConvertSourceToTarget(b => b ? ViewStates.Gone : ViewStates.Visible));

            // The stored-code history has its own flag, so either section can be empty while the
            // other is not.
            _bindings.Add(this.SetBinding(() => Vm.NoErrorCodesHistoryVisibility, () => ErrorsRememberedEmptyStateContentText.Visibility, BindingMode.Default).ConvertSourceToTarget(b => b ? ViewStates.Visible : ViewStates.Gone));
            _bindings.Add(this.SetBinding(() => Vm.NoErrorCodesHistoryVisibility, () => ErrorsRememberedList.Visibility, BindingMode.Default).ConvertSourceToTarget(b => b ? ViewStates.Gone : ViewStates.Visible));
            #endregion

            //ActionBar buttons 
            ButtonActionBarUp.SetCommand("Click", Vm.StartRouteCommand);
            // The vehicle dialog is built when the button is clicked. It therefore lists whatever
            // Vm.Vehicles holds at that moment.
            ButtonSelectCar.SetCommand("Click", new RelayCommand(() =>
            {
                // The dialog object is built and its Action is invoked right away, inside the
                // click. Each vehicle becomes an item titled with manufacturer and model. When the
                // registration number is an empty string, the localized no-plate text is shown
                // instead.
                new DialogListAction(this,
                                      AppResources.StartPagePopupHeader,
                                      Vm.Vehicles.Select(car => new DialogListAction.TitleDescriptionImageListItem
                                      {
                                          Title = car.Manufacturer + " " + car.Model,
                                          Description = car.RegistrationNumber.Length == 0 ? AppResources.ManageVehiclesPageNoPlateNumbers : car.RegistrationNumber,
                                          Image = Resource.Drawable.iconcar
                                      }).ToList(), i =>
                                      {
                                          // The index i is taken from the projected dialog list,
                                          // which keeps the order of Vm.Vehicles. It therefore
                                          // points at the same vehicle only while Vm.Vehicles is
                                          // not changed while the dialog is open.
                                          Vm.SelectedVehicle = Vm.Vehicles[i];
                                          // After a pick, the adapters are rebuilt so the lists
                                          // show the collections of the newly selected vehicle.
                                          // NavigatedToErrorCodes on the view model also runs
                                          // again.
                                          InitializeLists();
                                      },
                                      ApplicationConfiguration.ApplicationModel == ApplicationModel.TalteRo ? AppResources.StartPagePopupCarManager : null, (sender, args) =>
                                      {
                                          // The extra button's handler leaves this page for the
                                          // vehicle selection page.
                                          Navigation.Navigate(PageNames.SelectVehiclePage);
                                      }).Action.Invoke();
            }));
        }

        /// <summary>
        /// Each tab gets a freshly inflated header, because one indicator view cannot be shared
        /// between tabs. The tags "Statistics", "Routes" and "Errors" are what SetCurrentTabByTag
        /// looks up.
        /// </summary>
        private void InitializeTabHost()
        {
            // TabHost.Setup has to run before AddTab.
            TabHost.Setup();

            // Inflating with a null parent gives a detached header view. The layout parameters of
            // its root element are not applied.
            var tabIndicator = LayoutInflater.From(this).Inflate(Resource.Layout.tab_header, null);
            // Tab titles come from Android string resources through Resources.GetString, while the
            // dialog text above uses AppResources.
            tabIndicator.FindViewById<TextView>(Resource.Id.tab_header_displayname).Text = Resources.GetString(Resource.String.statisticsTabTitle);
            // SetContent takes the id of a view inside the tab host, so the Statistics tab shows
            // StatisticsFrameLayout when selected.
            var spec = TabHost.NewTabSpec("Statistics").SetContent(StatisticsFrameLayout.Id).SetIndicator(tabIndicator);
            TabHost.AddTab(spec);

            TabHost.Setup();

            tabIndicator = LayoutInflater.From(this).Inflate(Resource.Layout.tab_header, null);
            tabIndicator.FindViewById<TextView>(Resource.Id.tab_header_displayname).Text = Resources.GetString(Resource.String.routesTabTitle);
            // The Routes tab shows the frame that holds RoutesList and its empty state.
            spec = TabHost.NewTabSpec("Routes").SetContent(RoutesFrameLayout.Id).SetIndicator(tabIndicator);
            TabHost.AddTab(spec);

            TabHost.Setup();

            tabIndicator = LayoutInflater.From(this).Inflate(Resource.Layout.tab_header, null);
            tabIndicator.FindViewById<TextView>(Resource.Id.tab_header_displayname).Text = Resources.GetString(Resource.String.errorsTabTitle);
            // The Errors tab shows the ScrollView that holds both fault-code lists. Its tag is the
            // one OnNavigatedTo selects by name.
            spec = TabHost.NewTabSpec("Errors").SetContent(ErrorsScrollView.Id).SetIndicator(tabIndicator);
            TabHost.AddTab(spec);
        }

        /// <summary>
        /// The adapters are rebuilt on every resume and vehicle pick, so the lists bind to the
        /// collections the view model holds at that time.
        /// </summary>
        protected override async void OnResume()
        {
            // The base call comes first, so the activity is resumed before the list adapters are
            // replaced.
            base.OnResume();

            // Resuming rebuilds the adapters, so returning to this page picks up any collections
            // the view model replaced while the page was hidden.
            InitializeLists();
        }

        /// <summary>
        /// This is called from OnResume and from the vehicle dialog. Each call creates three new
        /// adapters from the view model's current collections and then notifies the view model.
        /// </summary>
        private void InitializeLists()
        {
            // The adapter is built from SelectedVehicleTripsWP8, while OnItemClick indexes
            // SelectedVehicleTrips.
            RoutesList.Adapter = Vm.SelectedVehicleTripsWP8.GetAdapter(GetRoutesAdapter);
            // Only the routes list gets a click listener. The two fault-code lists react to no
            // item clicks.
            RoutesList.OnItemClickListener = this;
            // Each GetAdapter call pairs a view-model collection with one of the row builders
            // below. The builder is called for each visible position.
            ErrorsCurrentList.Adapter = Vm.SelectedVehicleTroubleCodes.GetAdapter(GetErrorsCurrentAdapter);
            ErrorsRememberedList.Adapter = Vm.SelectedVehicleTroubleCodesHistory.GetAdapter(GetErrorsRememberedAdapter);
            // This runs after the adapters are set, each time the lists are rebuilt.
            Vm.NavigatedToErrorCodes();
        }

        /// <summary>
        /// A new row is inflated on every call and convertView is never reused.
        /// </summary>
        private View GetRoutesAdapter(int position, SingleRouteDataListItem route, View convertView)
        {
            // The row comes from the activity's LayoutInflater with no parent. The incoming
            // convertView is overwritten, so its value is ignored.
            convertView = LayoutInflater.Inflate(Resource.Layout.itemview_overview_routes, null);
            convertView.FindViewById<TextView>(Resource.Id.route_title).Text = route.Title;
            // A route row holds only the title and subtitle texts the view model prepared, and
            // position is not used.
            convertView.FindViewById<TextView>(Resource.Id.route_subtitle).Text = route.SubTitle;
            return convertView;
        }

        /// <summary>
        /// The timestamp is shown as a short date and a short time separated by a space, both in
        /// the current culture.
        /// </summary>
        private View GetErrorsCurrentAdapter(int position, OBDTroubleCode code, View convertView)
        {
            convertView = LayoutInflater.Inflate(Resource.Layout.itemview_overview_errors, null);
            convertView.FindViewById<TextView>(Resource.Id.textView_errorCode).Text = code.Code;
            // Date and time are formatted separately with the current culture's short patterns and
            // joined by one space. The same format is used for history rows.
            convertView.FindViewById<TextView>(Resource.Id.textView_errorTimestamp).Text = code.Timestamp.ToShortDateString() + " " + code.Timestamp.ToShortTimeString();
            // The code and its description come from the trouble-code object unchanged.
            convertView.FindViewById<TextView>(Resource.Id.textView_errorDescription).Text = code.Description;
            return convertView;
        }

        /// <summary>
        /// The history rows use the same layout and fields as the current-code rows.
        /// </summary>
        private View GetErrorsRememberedAdapter(int position, OBDTroubleCode code, View convertView)
        {
            // This builder is identical to GetErrorsCurrentAdapter. A change to the row layout or
            // its fields must be made in both places.
            convertView = LayoutInflater.Inflate(Resource.Layout.itemview_overview_errors, null);
            convertView.FindViewById<TextView>(Resource.Id.textView_errorCode).Text = code.Code;
            convertView.FindViewById<TextView>(Resource.Id.textView_errorTimestamp).Text = code.Timestamp.ToShortDateString() + " " + code.Timestamp.ToShortTimeString();
            convertView.FindViewById<TextView>(Resource.Id.textView_errorDescription).Text = code.Description;
            return convertView;

        }

        #endregion BINDINGS END

        /// <summary>
        /// Route selected
        /// </summary>
        public void OnItemClick(AdapterView parent, View view, int position, long id)
        {
            // The position indexes SelectedVehicleTrips, while the list's adapter was built from
            // SelectedVehicleTripsWP8 in InitializeLists. A click maps to the right trip only
            // while both collections hold the same trips in the same order.
            Vm.TripSelected(Vm.SelectedVehicleTrips[position]);
        }
    }
}
