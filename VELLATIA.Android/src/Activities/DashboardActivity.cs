/*
 * Runs the portrait dashboard screen: it finds its views on first use, binds them to the main,
 * full-menu and eco-driving view models from App.Locator, and lays out four tabs (Chart,
 * EcoDriving, Map, Camera). OnCreate sets the layout, builds the tabs, wires the bindings and
 * commands, and registers this activity with the navigation service. OnNavigatedTo starts
 * eco-driving updates, then hosts the camera and map controls in their tab containers. OnDestroy
 * releases the chart view and stops the updates. SetContentView has to run before any view
 * property is read, and the tabs have to exist before the bindings that show or hide tab views by
 * index.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.Widget;
using Android.Views;
using Android.Widget;
using VELLATIA.Android.UILogic.CustomComponents;
using VELLATIA.Adapters.Android;
using VELLATIA.Models;
using VELLATIA.VM;
using OxyPlot;
using OxyPlot.Xamarin.Android;
using System.Collections.Generic;
using VELLATIA.Adapters;
using VELLATIA.BL.Static;
using GalaSoft.MvvmLight.Helpers;

namespace VELLATIA.Android.Activities
{
    [Activity(ScreenOrientation = ScreenOrientation.Portrait)]
    public class DashboardActivity : Adapters.Android.NavigationService.ActivityBaseEx
    {
        // Binding
        List<GalaSoft.MvvmLight.Helpers.Binding> _bindings;

        /// <summary>
        /// Set only while Vm.CameraPreviewVisibility is true; the visibility binding creates it
        /// and, when the flag turns false, disposes it and sets it back to null, so null means no
        /// preview is running.
        /// </summary>
        private CameraService _cameraService;

        /// <summary>
        /// Read from App.Locator on every access rather than cached, as are Vm and EcoDrivingVm
        /// below.
        /// </summary>
        public FullMenuViewModel FullMenuVm => App.Locator.FullMenu;
        private TextView _email = null;
        public TextView Email
        {
            // Each view property follows this pattern: the first read calls FindViewById and
            // caches the result. A null result is not cached, so a read made before SetContentView
            // simply tries again on the next access.
            get { return _email ?? (_email = FindViewById<TextView>(Resource.Id.email)); }
        }
        private TextView _userNotSignedHelperText = null;
        public TextView UserNotSignedHelperText
        {
            get { return _userNotSignedHelperText ?? (_userNotSignedHelperText = FindViewById<TextView>(Resource.Id.user_not_signed_helper_text)); }
        }

        private LinearLayout _signIn = null;
        public LinearLayout SignIn
        {
            get { return _signIn ?? (_signIn = FindViewById<LinearLayout>(Resource.Id.signIn)); }
        }

        private LinearLayout _carManager = null;
        public LinearLayout CarManager
        {
            get { return _carManager ?? (_carManager = FindViewById<LinearLayout>(Resource.Id.carManager)); }
        }

        private LinearLayout _recordings = null;
        public LinearLayout Recordings
        {
            get { return _recordings ?? (_recordings = FindViewById<LinearLayout>(Resource.Id.recordings)); }
        }

        private LinearLayout _overview = null;
        public LinearLayout Overview
        {
            get { return _overview ?? (_overview = FindViewById<LinearLayout>(Resource.Id.overview)); }
        }

        private LinearLayout _settings = null;
        public LinearLayout Settings
        {
            get { return _settings ?? (_settings = FindViewById<LinearLayout>(Resource.Id.settings)); }
        }

        public MainViewModel Vm => App.Locator.Main;
        public EcoDrivingControlViewModel EcoDrivingVm => App.Locator.EcoDrivingControl;

        private TextView _largeFieldTextView = null;
        public TextView LargeFieldTextView
        {
            get { return _largeFieldTextView ?? (_largeFieldTextView = FindViewById<TextView>(Resource.Id.centralFieldTextView)); }
        }

        private TextView _largeFieldUnitTextView = null;
        public TextView LargeFieldUnitTextView
        {
            get { return _largeFieldUnitTextView ?? (_largeFieldUnitTextView = FindViewById<TextView>(Resource.Id.centralFieldUnityTextView)); }
        }

        private TextView _smallField1TextView = null;
        public TextView SmallField1TextView
        {
            get { return _smallField1TextView ?? (_smallField1TextView = FindViewById<TextView>(Resource.Id.field1TextView)); }
        }

        private TextView _smallField1UnitTextView = null;
        public TextView SmallField1UnitTextView
        {
            get { return _smallField1UnitTextView ?? (_smallField1UnitTextView = FindViewById<TextView>(Resource.Id.field1UnityTextView)); }
        }

        private TextView _smallField2TextView = null;
        public TextView SmallField2TextView
        {
            get { return _smallField2TextView ?? (_smallField2TextView = FindViewById<TextView>(Resource.Id.field2TextView)); }
        }

        private TextView _smallField2UnitTextView = null;
        public TextView SmallField2UnitTextView
        {
            get { return _smallField2UnitTextView ?? (_smallField2UnitTextView = FindViewById<TextView>(Resource.Id.field2UnityTextView)); }
        }

        private TextView _largeFieldHeaderTextView = null;
        public TextView LargeFieldHeaderTextView
        {
            get { return _largeFieldHeaderTextView ?? (_largeFieldHeaderTextView = FindViewById<TextView>(Resource.Id.centralFieldHeaderTextView)); }
        }

        private TextView _largeFieldKindTextView = null;
        public TextView LargeFieldKindTextView
        {
            get { return _largeFieldKindTextView ?? (_largeFieldKindTextView = FindViewById<TextView>(Resource.Id.centralFieldKindTextView)); }
        }

        private TextView _smallField1HeaderTextView = null;
        public TextView SmallField1HeaderTextView
        {
            get { return _smallField1HeaderTextView ?? (_smallField1HeaderTextView = FindViewById<TextView>(Resource.Id.field1HeaderTextView)); }
        }

        private TextView _smallField1KindTextView = null;
        public TextView SmallField1KindTextView
        {
            get { return _smallField1KindTextView ?? (_smallField1KindTextView = FindViewById<TextView>(Resource.Id.field1KindTextView)); }
        }

        private TextView _smallField2HeaderTextView = null;
        public TextView SmallField2HeaderTextView
        {
            get { return _smallField2HeaderTextView ?? (_smallField2HeaderTextView = FindViewById<TextView>(Resource.Id.field2HeaderTextView)); }
        }

        private TextView _smallField2KindTextView = null;
        public TextView SmallField2KindTextView
        {
            get { return _smallField2KindTextView ?? (_smallField2KindTextView = FindViewById<TextView>(Resource.Id.field2KindTextView)); }
        }


        private TabHost _tabHost = null;
        public TabHost TabHost
        {
            get { return _tabHost ?? (_tabHost = FindViewById<TabHost>(Resource.Id.tabHost)); }
        }

        private FrameLayout _ecoDrivingLinearLayout = null;
        public FrameLayout EcoDrivingLinearLayout
        {
            get { return _ecoDrivingLinearLayout ?? (_ecoDrivingLinearLayout = FindViewById<FrameLayout>(Resource.Id.TabEcoDrivingNormalState)); }
        }

        private LinearLayout _cameraLinearLayout = null;
        public LinearLayout CameraLinearLayout
        {
            get { return _cameraLinearLayout ?? (_cameraLinearLayout = FindViewById<LinearLayout>(Resource.Id.TabCameraNormalState)); }
        }

        private LinearLayout _chartLinearLayout = null;
        public LinearLayout ChartLinearLayout
        {
            get { return _chartLinearLayout ?? (_chartLinearLayout = FindViewById<LinearLayout>(Resource.Id.TabChartNormalState)); }
        }

        private FrameLayout _tabMapNormalState = null;
        /// <summary>
        /// The backing field has a different name from the property; the frame it returns is the
        /// Map tab's content and receives the map control in OnNavigatedTo.
        /// </summary>
        public FrameLayout WebViewFrameLayout
        {
            get { return _tabMapNormalState ?? (_tabMapNormalState = FindViewById<FrameLayout>(Resource.Id.TabWebViewNormalState)); }
        }

        private PlotView _plotView = null;
        public PlotView PlotView
        {
            get { return _plotView ?? (_plotView = FindViewById<PlotView>(Resource.Id.chartPlotView)); }
        }

        private TextureView _cameraTextureView = null;
        public TextureView CameraTextureView
        {
            // Handed to CameraService when the camera preview becomes visible, so it must be found
            // in the layout by then.
            get { return _cameraTextureView ?? (_cameraTextureView = FindViewById<TextureView>(Resource.Id.cameraTextureView)); }
        }

        private LinearLayout _largeFieldLinearLayout = null;
        public LinearLayout LargeFieldLinearLayout
        {
            get { return _largeFieldLinearLayout ?? (_largeFieldLinearLayout = FindViewById<LinearLayout>(Resource.Id.quickViewLargeField)); }
        }

        private LinearLayout _smallField1LinearLayout = null;
        public LinearLayout SmallField1LinearLayout
        {
            get { return _smallField1LinearLayout ?? (_smallField1LinearLayout = FindViewById<LinearLayout>(Resource.Id.quickViewSmallField1)); }
        }

        private LinearLayout _smallField2LinearLayout = null;
        public LinearLayout SmallField2LinearLayout
        {
            get { return _smallField2LinearLayout ?? (_smallField2LinearLayout = FindViewById<LinearLayout>(Resource.Id.quickViewSmallField2)); }
        }

        private Button _quickCallButton = null;
        public Button QuickCallButton
        {
            get { return _quickCallButton ?? (_quickCallButton = FindViewById<Button>(Resource.Id.chartQuickCallButton)); }
        }

        private TextView _chartHeaderTextView = null;
        public TextView ChartHeaderTextView
        {
            get { return _chartHeaderTextView ?? (_chartHeaderTextView = FindViewById<TextView>(Resource.Id.chartHeaderTextView)); }
        }

        private TextView _chartValueTextView = null;
        public TextView ChartValueTextView
        {
            get { return _chartValueTextView ?? (_chartValueTextView = FindViewById<TextView>(Resource.Id.chartValueTextView)); }
        }

        private TextView _chartUnitTextView = null;
        public TextView ChartUnitTextView
        {
            get { return _chartUnitTextView ?? (_chartUnitTextView = FindViewById<TextView>(Resource.Id.chartUnitTextView)); }
        }

        // Action Bar
        private Button _actionBarHamburgerButton = null;
        public Button ActionBarHamburgerButton
        {
            get { return _actionBarHamburgerButton ?? (_actionBarHamburgerButton = FindViewById<Button>(Resource.Id.actionBarHamburgerButton)); }
        }



        private EcoDrivingControl _ecoDrivingControl = null;
        public EcoDrivingControl EcoDrivingControl
        {
            // Fed from EcoDrivingVm.CurrentData on the UI thread by the binding in
            // InitializeBindings.
            get { return _ecoDrivingControl ?? (_ecoDrivingControl = FindViewById<EcoDrivingControl>(Resource.Id.ecoDrivingControl1)); }
        }


        DrawerLayout _drawerLayout = null;
        public DrawerLayout DrawerLayout
        {
            get { return _drawerLayout ?? (_drawerLayout = FindViewById<DrawerLayout>(Resource.Id.dashboard_activity_drawer_layout)); }
        }

        private RelativeLayout _navigationDrawer = null;
        public RelativeLayout NavigationDrawer
        {
            get { return _navigationDrawer ?? (_navigationDrawer = FindViewById<RelativeLayout>(Resource.Id.dashboard_activity_navigation_view)); }
        }

        private FrameLayout _actionLoader = null;
        public FrameLayout ActionLoader
        {
            // Shown or hidden by the Vm.ShuttingDownVisibility binding.
            get { return _actionLoader ?? (_actionLoader = FindViewById<FrameLayout>(Resource.Id.loaderFrameLayout)); }
        }

        /// <summary>
        /// Triggered once, when activity is starting.
        /// Initialize bindings and controls.
        /// </summary>
        /// <param name="bundle"></param>
        protected async override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            // The list is created on first use, or emptied if it already holds bindings, so the
            // set registered below does not pile up next to an earlier one.
            if (_bindings == null)
            {
                _bindings = new List<GalaSoft.MvvmLight.Helpers.Binding>();
            }
            else if (_bindings.Count > 0)
            {
                _bindings.Clear();
            }

            // The order matters: the view properties look up views in this layout. The tabs are
            // built before the bindings because the visibility bindings call
            // GetChildTabViewAt(1..3), which needs all four tabs to exist already.
            SetContentView(Resource.Layout.activity_dashboard);
            InitializeTabHost();
            InitializeBindings();

            // Registers this instance under its own type so the navigation service can reach the
            // live dashboard activity.
            GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.GetInstance<INavigationService>().SetPageActivity(typeof(DashboardActivity), this);
        }

        /// <summary>
        /// Triggered each time user enters activity.
        /// </summary>
        protected async override void OnNavigatedTo()
        {
            // Paired with StopUpdates in OnDestroy; while running, the updates drive the
            // CurrentData binding.
            EcoDrivingVm.StartUpdates();
            // The camera control is registered once, like the map control below, and hosted in the
            // camera tab before the view model initialises the camera through it.
            if (!GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.GetInstance<IControlInjector>().IsRegistered<ICameraControlAdapter>())
            {
                App.Locator.CameraControl.RegisterCameraControlInstance(new CameraControl(this));
            }
            // The adapter from the locator is cast to CameraControl and added as a view. This
            // works because the instance registered above is a CameraControl.
            CameraLinearLayout.AddView((CameraControl)App.Locator.CameraControl.TakeOffMapControlInstance(false));
            // Awaited, so the main view model finishes its navigation work before the full-menu
            // view model's NavigatedTo runs.
            await Vm.NavigatedTo();
            FullMenuVm.NavigatedTo();

            

            // The map control is created and registered only when none is registered yet. Its
            // initialisation is awaited before it is taken and added, so on the first visit the
            // added view has already been initialised.
            if (!Vm.IsMapControlInstanceRegistered())
            {
                var mapControlSkobbler = new MapControlSkobbler(this);
                Vm.RegisterMapControlInstance(mapControlSkobbler);
                await mapControlSkobbler.InitializeMapControllSkobbler();
            }

            // The instance from the view model is cast back to MapControlSkobbler so it can be
            // added to the Map tab's frame.
            var mapControl = (MapControlSkobbler)Vm.TakeOffMapControlInstance(false);

            WebViewFrameLayout.AddView(mapControl);
        }

        /// <summary>
        /// Wires the full-menu buttons, the value and label bindings, the eco-driving control, the
        /// tab visibility and the camera lifecycle, and adds every binding to _bindings.
        /// </summary>
        private void InitializeBindings()
        {
            // Buttons in full menu
            SignIn.SetCommand("Click", FullMenuVm.SignInCommand);
            CarManager.SetCommand("Click", FullMenuVm.VehiclesManagementCommand);
            Recordings.SetCommand("Click", FullMenuVm.RecordingsCommand);
            Overview.SetCommand("Click", FullMenuVm.StatisticsCommand);
            Settings.SetCommand("Click", FullMenuVm.OptionsCommand);
            // The car manager entry is hidden in the Stand_Alone application model and shown
            // otherwise; the recordings entry is hidden in every case, whatever RecordingsEnabled
            // says.
            CarManager.Visibility = ApplicationConfiguration.ApplicationModel == ApplicationModel.Stand_Alone ? ViewStates.Gone : ViewStates.Visible;
            Recordings.Visibility = ViewStates.Gone;

            _bindings.Add(this.SetBinding(() => FullMenuVm.Email, () => Email.Text));
            // SignInVisible drives three views: when it is true, Email is hidden and the helper
            // text and SignIn button are shown; when it is false, only Email is shown.
            _bindings.Add(this.SetBinding(() => FullMenuVm.SignInVisible, () => Email.Visibility).ConvertSourceToTarget(b => b ? ViewStates.Gone : ViewStates.Visible));
            _bindings.Add(this.SetBinding(() => FullMenuVm.SignInVisible, () => UserNotSignedHelperText.Visibility).ConvertSourceToTarget(b => b ? ViewStates.Visible : ViewStates.Gone));
            _bindings.Add(this.SetBinding(() => FullMenuVm.SignInVisible, () => SignIn.Visibility).ConvertSourceToTarget(b => b ? ViewStates.Visible : ViewStates.Gone));
            // These enable flags are one-way, from the view model to the views; the entries stay
            // visible and only their Enabled state follows.
            _bindings.Add(this.SetBinding(() => FullMenuVm.VehicleMenagementEnabled, () => CarManager.Enabled));
            _bindings.Add(this.SetBinding(() => FullMenuVm.OverviewEnabled, () => Overview.Enabled));
            _bindings.Add(this.SetBinding(() => FullMenuVm.RecordingsEnabled, () => Recordings.Enabled));

            // The listener calls FullMenuVm.NavigatedTo each time the drawer opens, so the menu
            // state is refreshed on every opening.
            DrawerLayout.SetDrawerListener(new NavigationDrawerListener(FullMenuVm));

            // Bind a model to the view
            PlotView.Model = Vm.ChartPlotModel;

            // The values flow one-way into the three quick-view text fields; the units, header and
            // kind labels come from the stat bindings below.
            _bindings.Add(this.SetBinding(() => Vm.LargeFieldValue, () => LargeFieldTextView.Text));
            _bindings.Add(this.SetBinding(() => Vm.SmallField1Value, () => SmallField1TextView.Text));
            _bindings.Add(this.SetBinding(() => Vm.SmallField2Value, () => SmallField2TextView.Text));

            // Each time LargeFieldStat is replaced, the action reads the new stat and refreshes
            // all three of its labels together. The two small fields below follow the same scheme.
            _bindings.Add(this.SetBinding(() => Vm.LargeFieldStat).WhenSourceChanges(() =>
            {
                LargeFieldUnitTextView.Text = Vm.LargeFieldStat.Units;
                LargeFieldHeaderTextView.Text = Vm.LargeFieldStat.Header;
                LargeFieldKindTextView.Text = Vm.LargeFieldStat.KindString;
            }));

            _bindings.Add(this.SetBinding(() => Vm.SmallField1Stat).WhenSourceChanges(() =>
            {
                SmallField1UnitTextView.Text = Vm.SmallField1Stat.Units;
                SmallField1HeaderTextView.Text = Vm.SmallField1Stat.Header;
                SmallField1KindTextView.Text = Vm.SmallField1Stat.KindString;
            }));

            _bindings.Add(this.SetBinding(() => Vm.SmallField2Stat).WhenSourceChanges(() =>
            {
                SmallField2UnitTextView.Text = Vm.SmallField2Stat.Units;
                SmallField2HeaderTextView.Text = Vm.SmallField2Stat.Header;
                SmallField2KindTextView.Text = Vm.SmallField2Stat.KindString;
            }));

            // Header and units come from the status's Model, and the displayed value comes from
            // its StringValue.
            _bindings.Add(this.SetBinding(() => Vm.ChartStatus).WhenSourceChanges(() =>
            {
                ChartHeaderTextView.Text = Vm.ChartStatus.Model.Header;
                ChartValueTextView.Text = Vm.ChartStatus.StringValue;
                ChartUnitTextView.Text = Vm.ChartStatus.Model.Units;
            }));

            // The action posts its work with RunOnUiThread, so the custom control is only changed
            // on the UI thread, whichever thread raised the CurrentData change.
            _bindings.Add(this.SetBinding(() => EcoDrivingVm.CurrentData).WhenSourceChanges(() =>
            {
                RunOnUiThread(() =>
                {
                    EcoDrivingControl.RpmValue = EcoDrivingVm.CurrentData.RPM;
                    EcoDrivingControl.RpmAverageValue = EcoDrivingVm.CurrentData.AverageRPM;
                    EcoDrivingControl.RpmOptimumValue = EcoDrivingVm.CurrentData.OptimumRPM;
                    // The control gets the RPM both as a number and as its ToString text.
                    EcoDrivingControl.StringedRpmValue = EcoDrivingVm.CurrentData.RPM.ToString();

                    EcoDrivingControl.IdleEnabled = EcoDrivingVm.CurrentData.IsEngineIdle;
                    EcoDrivingControl.EngineBreakingEnabled = EcoDrivingVm.CurrentData.IsEngineBraking;
                    EcoDrivingControl.SuddenAcceletrationEnabled = EcoDrivingVm.CurrentData.IsSuddenAccelerating;
                    EcoDrivingControl.SuddenBreakingEnabled = EcoDrivingVm.CurrentData.IsSuddenBraking;

                    // Only one timer is updated per change, and engine braking wins: if both flags
                    // are true, only EngineBreakingTimerValue is set. If neither is true, neither
                    // timer is touched and each keeps its last value. The (int) casts drop any
                    // fractional part.
                    if (EcoDrivingVm.CurrentData.IsEngineBraking)
                    {
                        EcoDrivingControl.EngineBreakingTimerValue = (int)EcoDrivingVm.CurrentData.EngineBrakingTimer;
                    }
                    else if (EcoDrivingVm.CurrentData.IsEngineIdle)
                    {
                        EcoDrivingControl.IdleTimerValue = (int)EcoDrivingVm.CurrentData.EngineIdleTimer;
                    }
                });
            }));

            // TabHost Button Visibility
            _bindings.Add(this.SetBinding(() => Vm.EcoDrivingVisibility).WhenSourceChanges(() =>
            {
                // Tab indexes follow the AddTab order in InitializeTabHost: 0 Chart, 1 EcoDriving,
                // 2 Map, 3 Camera. Reordering the tabs there breaks these three bindings.
                TabHost.TabWidget.GetChildTabViewAt(1).Visibility = Vm.EcoDrivingVisibility ? ViewStates.Visible : ViewStates.Gone;
            }));

            _bindings.Add(this.SetBinding(() => Vm.MapVisibility).WhenSourceChanges(() =>
            {
                TabHost.TabWidget.GetChildTabViewAt(2).Visibility = Vm.MapVisibility ? ViewStates.Visible : ViewStates.Gone;
                // Map is the tab selected in InitializeTabHost. When the map is hidden, the
                // selection moves to Chart so a tab whose button is gone is not left selected.
                if (!Vm.MapVisibility)
                {
                    TabHost.SetCurrentTabByTag("Chart");
                }
            }));

            // The camera service is built on the first true value and awaited for disposal on a
            // false value. The null checks make repeated notifications of the same value do
            // nothing.
            _bindings.Add(this.SetBinding(() => Vm.CameraPreviewVisibility).WhenSourceChanges(async () =>
            {
                TabHost.TabWidget.GetChildTabViewAt(3).Visibility = Vm.CameraPreviewVisibility ? ViewStates.Visible : ViewStates.Gone;


                if (Vm.CameraPreviewVisibility)
                {
                    if (_cameraService == null)
                    {
                        _cameraService = new CameraService(CameraTextureView);
                    }
                }
                else
                {
                    if (_cameraService != null)
                    {
                        await _cameraService.Dispose();
                        _cameraService = null;
                    }
                }
            }));


            // The loader overlay is visible exactly while ShuttingDownVisibility is true.
            _bindings.Add(this.SetBinding(() => Vm.ShuttingDownVisibility, () => ActionLoader.Visibility).ConvertSourceToTarget(b => b ? ViewStates.Visible : ViewStates.Gone));

            // Bind button commands
            LargeFieldLinearLayout.SetCommand("Click", Vm.SelectionLargeField);
            SmallField1LinearLayout.SetCommand("Click", Vm.SelectionSmallField1);
            SmallField2LinearLayout.SetCommand("Click", Vm.SelectionSmallField2);
            QuickCallButton.SetCommand("Click", Vm.NavigateToContactsPageCommand);

            // A single button toggles the navigation drawer: it closes the drawer if it is open
            // and opens it otherwise.
            ActionBarHamburgerButton.SetCommand("Click", new GalaSoft.MvvmLight.Command.RelayCommand(() =>
            {
                if (DrawerLayout.IsDrawerOpen(NavigationDrawer))
                {
                    DrawerLayout.CloseDrawer(NavigationDrawer);
                }
                else
                {
                    DrawerLayout.OpenDrawer(NavigationDrawer);
                }
            }));

            // Clicking the chart runs the view model's chart selection command.
            PlotView.SetCommand("Click", Vm.SelectionChart);
        }

        /// <summary>
        /// Setup is required before AddTab on a TabHost taken from a layout. Each tab inflates the
        /// shared tabhost_widget layout, sets its own icon as the background, and uses an existing
        /// layout view, found by its Id, as its content.
        /// </summary>
        private void InitializeTabHost()
        {
            // Initiate tabHost
            TabHost.Setup();
            var chartTab = LayoutInflater.From(this).Inflate(Resource.Layout.tabhost_widget, null);

            var chartTabWidget = (ImageView)chartTab.FindViewById(Resource.Id.tabIcon);
            chartTabWidget.Background = Resources.GetDrawable(Resource.Drawable.tab_maincharacterview);

            TabHost.AddTab(TabHost.NewTabSpec("Chart")
                .SetContent(ChartLinearLayout.Id)
                .SetIndicator(chartTab));

            var ecoTab = LayoutInflater.From(this).Inflate(Resource.Layout.tabhost_widget, null);
            var ecoTabWidget = (ImageView)ecoTab.FindViewById(Resource.Id.tabIcon);
            ecoTabWidget.Background = Resources.GetDrawable(Resource.Drawable.eco_driving);

            TabHost.AddTab(TabHost.NewTabSpec("EcoDriving")
                .SetContent(EcoDrivingLinearLayout.Id)
                .SetIndicator(ecoTab));

            var mapTab = LayoutInflater.From(this).Inflate(Resource.Layout.tabhost_widget, null);

            var mapTabWidget = (ImageView)mapTab.FindViewById(Resource.Id.tabIcon);
            mapTabWidget.Background = Resources.GetDrawable(Resource.Drawable.tab_map_webview);

            TabHost.AddTab(TabHost.NewTabSpec("Map")
                .SetContent(WebViewFrameLayout.Id)
                .SetIndicator(mapTab));

            var cameraTab = LayoutInflater.From(this).Inflate(Resource.Layout.tabhost_widget, null);

            var cameraTabWidget = (ImageView)cameraTab.FindViewById(Resource.Id.tabIcon);
            cameraTabWidget.Background = Resources.GetDrawable(Resource.Drawable.tab_camera);

            TabHost.AddTab(TabHost.NewTabSpec("Camera")
                .SetContent(CameraLinearLayout.Id)
                .SetIndicator(cameraTab));

            // Map is the tab selected at start-up; the MapVisibility binding switches to Chart if
            // the map is hidden.
            TabHost.SetCurrentTabByTag("Map");
        }

        /// <summary>
        /// Deriving from Activity gives the Java.Lang.Object base that a Xamarin class needs to
        /// implement the Java IDrawerListener interface. Of the four callbacks, only OnDrawerOpened
        /// does anything.
        /// </summary>
        private class NavigationDrawerListener : Activity, DrawerLayout.IDrawerListener
        {
            private readonly FullMenuViewModel _fullMenuViewModel;

            public NavigationDrawerListener(FullMenuViewModel fullMenuViewModel)
            {
                _fullMenuViewModel = fullMenuViewModel;
            }

            public void OnDrawerOpened(View drawerView)
            {
                _fullMenuViewModel.NavigatedTo();
            }

            public void OnDrawerClosed(View drawerView)
            {

            }

            public void OnDrawerSlide(View drawerView, float slideOffset)
            {

            }

            public void OnDrawerStateChanged(int newState)
            {

            }
        }

        /// <summary>
        /// Leaving the screen depends on the view model: if AskForRouteEnding returns false, the
        /// back press is swallowed and the activity stays.
        /// </summary>
        public async override void OnBackPressed()
        {
            if (await Vm.AskForRouteEnding())
            {
                base.OnBackPressed();
            }
        }

        /// <summary>
        /// Runs whenever the window gains focus, so MainPageLoaded can be called more than once,
        /// for example after a dialog over this screen closes.
        /// </summary>
        public override void OnWindowFocusChanged(bool hasFocus)
        {
            base.OnWindowFocusChanged(hasFocus);

            if (hasFocus)
            {
                Vm.MainPageLoaded();
            }
        }


        /// <summary>
        /// The model is detached from the plot view before the view is disposed, and the
        /// eco-driving updates started in OnNavigatedTo are stopped before the base teardown runs.
        /// </summary>
        protected override void OnDestroy()
        {
            PlotView.Model = null;
            PlotView.Dispose();

            EcoDrivingVm.StopUpdates();

            base.OnDestroy();
        }
    }
}
