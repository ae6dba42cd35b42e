/*
 * Runs the portrait "new route" screen, where the user picks a vehicle and a driving mode, follows
 * the OBD connection state and sync progress, and starts a drive. Each view is looked up on first
 * use and cached, and the screen is driven by three view models taken from the app locator: the
 * full menu for the side drawer, and the start and vehicle-selection models for the route rows.
 * OnCreate clears the binding list, inflates the layout, wires bindings and commands in
 * InitializeBindings, and then registers the activity with the navigation service. OnNavigatedTo
 * refreshes the start, vehicle-selection and menu view models, in that order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.Content.PM;
using System.Linq.Expressions;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Helpers;
using Android.Views;
using Android.Support.V4.Widget;
using Android.Widget;
using VELLATIA.Android.UILogic;
using VELLATIA.Models.ApiModels;
using GalaSoft.MvvmLight.Ioc;
using System.ComponentModel;
using VELLATIA.Models;
using VELLATIA.BL.Classes;
using GalaSoft.MvvmLight.Messaging;
using VELLATIA.BL.Static;
using static VELLATIA.BL.Classes.ApplicationModeExtensions;
using VELLATIA.LocalizedResources.Resources;
using VELLATIA.Adapters;
using VELLATIA.VM;
using static VELLATIA.BL.Static.Resources;
using static VELLATIA.BL.Static.StaticClasses;
using static VELLATIA.VM.StartViewModel;


namespace VELLATIA.Android.Activities
{
    /// <summary>
    /// The attribute locks the activity to portrait, so the layout never has to handle rotation.
    /// </summary>
    [Activity(ScreenOrientation = ScreenOrientation.Portrait)]
    public class NewRouteActivity : VELLATIA.Adapters.Android.NavigationService.ActivityBaseEx
    {
        /// <summary>
        /// Keeps a reference to every MVVM Light binding made in InitializeBindings so they stay
        /// alive and keep updating for as long as the activity does.
        /// </summary>
        private List<Binding> _bindings;
        /// <summary>
        /// Backing fields for the lazy view properties below; each stays null until its property is
        /// first read after the layout is set.
        /// </summary>
        private global::Android.Widget.TextView _email;
        private global::Android.Widget.TextView _userNotSignedHelperText;
        private LinearLayout _signIn;
        private LinearLayout _carManager;
        private LinearLayout _recordings;
        private LinearLayout _overview;
        private LinearLayout _settings;
        private DrawerLayout _drawerLayout;
        private RelativeLayout _navigationDrawer;
        private Button _buttonActionBarHamburger;
        private global::Android.Widget.TextView _disabledFeaturesHelperText;
        private LinearLayout _newRouteListItemCar;
        private global::Android.Widget.TextView _newRouteListItemCarTitle;
        private global::Android.Widget.TextView _newRouteListItemCarName;
        private global::Android.Widget.TextView _newRouteListItemCarDescription;
        private LinearLayout _newRouteListItemDrivingMode;
        private global::Android.Widget.TextView _newRouteListItemDrivingModeTitle;
        private global::Android.Widget.TextView _newRouteListItemDrivingModeName;
        private global::Android.Widget.TextView _newRouteListItemDrivingModeDescription;
        private CheckBox _checkboxCar;
        private CheckBox _checkboxDrivingMode;
        private LinearLayout _newRoutePageListItemIncognito;
        private CheckBox _checkBoxIncognitoRoute;
        private Button _buttonStartRoute;
        private RelativeLayout _stateConnecting;
        private global::Android.Widget.TextView _connectingContentText;
        private LinearLayout _stateError;
        private LinearLayout _errorStateListitemSelectRetry;
        private LinearLayout _errorStateListitemSelectDevice;
        private LinearLayout _stateConnected;
        private global::Android.Widget.TextView _deviceName;
        private global::Android.Widget.TextView _retryTimer;
        private FrameLayout _actionLoader;
        private global::Android.Widget.TextView _syncStatusState;
        private global::Android.Widget.TextView _syncStatusPercentage;
        private LinearLayout _newRouteListItemAddCar;
        private LinearLayout _drivingMode;
        private global::Android.Widget.TextView _stateErrorConnectionGuideLink;
        /// <summary>
        /// Read from the app locator on every access instead of being cached, so the activity
        /// always uses the locator's current instance.
        /// </summary>
        public FullMenuViewModel FullMenuVm => App.Locator.FullMenu;
        /// <summary>
        /// The lazy pattern used by every view property here: the first read calls FindViewById and
        /// stores the result, and later reads return the stored view. If the view isn't found, for
        /// example before SetContentView, null is returned and nothing is cached, so the lookup
        /// runs again on the next read.
        /// </summary>
        public global::Android.Widget.TextView Email => _email ?? (_email = FindViewById<global::Android.Widget.TextView>(Resource.Id.EmailText));
        public global::Android.Widget.TextView UserNotSignedHelperText => _userNotSignedHelperText ?? (_userNotSignedHelperText = FindViewById<global::Android.Widget.TextView>(Resource.Id.UserNotSignedHelperText));
        public LinearLayout SignIn => _signIn ?? (_signIn = FindViewById<LinearLayout>(Resource.Id.ListItemSignIn));
        public LinearLayout CarManager => _carManager ?? (_carManager = FindViewById<LinearLayout>(Resource.Id.ListItemCarManager));
        public LinearLayout Recordings => _recordings ?? (_recordings = FindViewById<LinearLayout>(Resource.Id.ListItemRecordings));
        public LinearLayout Overview => _overview ?? (_overview = FindViewById<LinearLayout>(Resource.Id.ListItemOverview));
        public LinearLayout Settings => _settings ?? (_settings = FindViewById<LinearLayout>(Resource.Id.ListItemSettings));
        public StartViewModel StartVm => App.Locator.Start;
        public SelectVehicleViewModel SelectVehicleVm => App.Locator.SelectVehicle;
        public DrawerLayout DrawerLayout => _drawerLayout ?? (_drawerLayout = FindViewById<DrawerLayout>(Resource.Id.drawer_layout));
        public RelativeLayout NavigationDrawer => _navigationDrawer ?? (_navigationDrawer = FindViewById<RelativeLayout>(Resource.Id.NavigationDrawer));
        public Button ButtonActionBarHamburger => _buttonActionBarHamburger ?? (_buttonActionBarHamburger = FindViewById<Button>(Resource.Id.ButtonActionBarHamburger));
        public global::Android.Widget.TextView DisabledFeaturesHelperText => _disabledFeaturesHelperText ?? (_disabledFeaturesHelperText = FindViewById<global::Android.Widget.TextView>(Resource.Id.DisabledFeaturesHelperText));
        /// <summary>
        /// The new route rows use view ids with the DrivePage prefix, so the property names and the
        /// layout ids differ.
        /// </summary>
        public LinearLayout NewRouteListItemCar => _newRouteListItemCar ?? (_newRouteListItemCar = FindViewById<LinearLayout>(Resource.Id.DrivePageListItemCar));
        public global::Android.Widget.TextView NewRouteListItemCarName => _newRouteListItemCarName ?? (_newRouteListItemCarName = FindViewById<global::Android.Widget.TextView>(Resource.Id.DrivePageListItemCarName));
        public global::Android.Widget.TextView NewRouteListItemCarTitle => _newRouteListItemCarTitle ?? (_newRouteListItemCarTitle = FindViewById<global::Android.Widget.TextView>(Resource.Id.DrivePageListItemCarTitle));
        public global::Android.Widget.TextView NewRouteListItemCarDescription => _newRouteListItemCarDescription ?? (_newRouteListItemCarDescription = FindViewById<global::Android.Widget.TextView>(Resource.Id.DrivePageListItemCarDescription));
        /// <summary>
        /// Resolves the same view id as the DrivingMode property, so both properties refer to one
        /// row: the visibility binding made through DrivingMode and the click command set through
        /// this property act on the same view.
        /// </summary>
        public LinearLayout NewRouteListItemDrivingMode => _newRouteListItemDrivingMode ?? (_newRouteListItemDrivingMode = FindViewById<LinearLayout>(Resource.Id.DrivePageListItemDrivingMode));
        public global::Android.Widget.TextView NewRouteListItemDrivingModeName => _newRouteListItemDrivingModeName ?? (_newRouteListItemDrivingModeName = FindViewById<global::Android.Widget.TextView>(Resource.Id.DrivePageListItemDrivingModeName));
        public global::Android.Widget.TextView NewRouteListItemDrivingModeTitle => _newRouteListItemDrivingModeTitle ?? (_newRouteListItemDrivingModeTitle = FindViewById<global::Android.Widget.TextView>(Resource.Id.DrivePageListItemDrivingModeTitle));
        public global::Android.Widget.TextView NewRouteListItemDrivingModeDescription => _newRouteListItemDrivingModeDescription ?? (_newRouteListItemDrivingModeDescription = FindViewById<global::Android.Widget.TextView>(Resource.Id.DrivePageListItemDrivingModeDescription));
        public CheckBox CheckboxCar => _checkboxCar ?? (_checkboxCar = FindViewById<CheckBox>(Resource.Id.CheckboxCar));
        public CheckBox CheckboxDrivingMode => _checkboxDrivingMode ?? (_checkboxDrivingMode = FindViewById<CheckBox>(Resource.Id.CheckboxDrivingMode));
        public LinearLayout NewRoutePageListItemIncognito => _newRoutePageListItemIncognito ?? (_newRoutePageListItemIncognito = FindViewById<LinearLayout>(Resource.Id.DrivePageListItemIncognito));
        public CheckBox CheckBoxIncognitoRoute => _checkBoxIncognitoRoute ?? (_checkBoxIncognitoRoute = FindViewById<CheckBox>(Resource.Id.CheckboxIncognitoRoute));
        public Button ButtonStartRoute => _buttonStartRoute ?? (_buttonStartRoute = FindViewById<Button>(Resource.Id.ButtonStartDrive));
        public RelativeLayout StateConnecting => _stateConnecting ?? (_stateConnecting = FindViewById<RelativeLayout>(Resource.Id.DrivePageStateConnecting));
        public global::Android.Widget.TextView ConnectingContentText => _connectingContentText ?? (_connectingContentText = FindViewById<global::Android.Widget.TextView>(Resource.Id.DrivePageConnectingContentText));
        public LinearLayout StateError => _stateError ?? (_stateError = FindViewById<LinearLayout>(Resource.Id.DrivePageStateError));
        public LinearLayout ErrorStateListitemSelectRetry => _errorStateListitemSelectRetry ?? (_errorStateListitemSelectRetry = FindViewById<LinearLayout>(Resource.Id.DrivePageErrorStateListitemSelectRetry));
        public LinearLayout ErrorStateListitemSelectDevice => _errorStateListitemSelectDevice ?? (_errorStateListitemSelectDevice = FindViewById<LinearLayout>(Resource.Id.DrivePageErrorStateListitemSelectDevice));
        public LinearLayout StateConnected => _stateConnected ?? (_stateConnected = FindViewById<LinearLayout>(Resource.Id.DrivePageStateConnected));
        public global::Android.Widget.TextView DeviceName => _deviceName ?? (_deviceName = FindViewById<global::Android.Widget.TextView>(Resource.Id.DrivePageStateConnectedDeviceName));
        public global::Android.Widget.TextView RetryTimer => _retryTimer ?? (_retryTimer = FindViewById<global::Android.Widget.TextView>(Resource.Id.DrivePageStateErrorRetryInSeconds));
        public FrameLayout ActionLoader => _actionLoader ?? (_actionLoader = FindViewById<FrameLayout>(Resource.Id.ActionLoader));
        /// <summary>
        /// Uses a block-bodied getter but follows the same find-once-and-cache pattern as the
        /// properties above.
        /// </summary>
        public global::Android.Widget.TextView SyncStatusState { get => _syncStatusState ?? (_syncStatusState = FindViewById<global::Android.Widget.TextView>(Resource.Id.DrivePageSyncStatusState)); }
        public global::Android.Widget.TextView SyncStatusPercentage { get => _syncStatusPercentage ?? (_syncStatusPercentage = FindViewById<global::Android.Widget.TextView>(Resource.Id.DrivePageSyncStatusPercentage)); }
        public LinearLayout NewRouteListItemAddCar => _newRouteListItemAddCar ?? (_newRouteListItemAddCar = FindViewById<LinearLayout>(Resource.Id.DrivePageListItemAddCar));
        public LinearLayout DrivingMode => _drivingMode ?? (_drivingMode = FindViewById<LinearLayout>(Resource.Id.DrivePageListItemDrivingMode));
        public global::Android.Widget.TextView StateErrorConnectionGuideLink => _stateErrorConnectionGuideLink ?? (_stateErrorConnectionGuideLink = FindViewById<global::Android.Widget.TextView>(Resource.Id.DrivePageStateErrorConnectionGuide));

        /// <summary>
        /// Steps run in a fixed order: the view properties need the inflated layout, and the
        /// navigation service is given the activity only after its bindings and commands exist.
        /// </summary>
        protected override void OnCreate(global::Android.OS.Bundle bundle)
        {
            base.OnCreate(bundle);
            // The list is created only once and cleared before new bindings are added, so a second
            // OnCreate on the same instance does not keep the old bindings.
            if (_bindings == null)
            {
                _bindings = new List<Binding>();
            }
            _bindings.Clear();
            // Must come before InitializeBindings, because every lazy view property looks up its
            // id in this layout and would otherwise return null.
            SetContentView(Resource.Layout.NewRouteLayout);
            InitializeBindings();
            // Registers this instance under its runtime type so the navigation service can reach
            // this page.
            SimpleIoc.Default.GetInstance<INavigationService>().SetPageActivity(this.GetType(), this);
        }

        /// <summary>
        /// Each time the page is shown, the start view model is awaited first, then the
        /// vehicle-selection view model, and only then the menu view model is refreshed, without
        /// awaiting it.
        /// </summary>
        protected override async void OnNavigatedTo()
        {
            await StartVm.NavigatedTo();
            await SelectVehicleVm.NavigatedTo();
            FullMenuVm.NavigatedTo();
        }

        #region Bindings

        /// <summary>
        /// Wires the drawer menu, the drawer toggle and every route row to the view models. It is
        /// called once per OnCreate, after SetContentView.
        /// </summary>
        private void InitializeBindings()
        {
            // SetCommand runs the given command from the view's Click event, so each drawer item
            // calls a FullMenu command.
            SignIn.SetCommand(nameof(SignIn.Click), FullMenuVm.SignInCommand);
            CarManager.SetCommand(nameof(CarManager.Click), FullMenuVm.VehiclesManagementCommand);
            Recordings.SetCommand(nameof(Recordings.Click), FullMenuVm.RecordingsCommand);
            Overview.SetCommand(nameof(Overview.Click), FullMenuVm.StatisticsCommand);
            Settings.SetCommand(nameof(Settings.Click), FullMenuVm.OptionsCommand);
            // The car manager item is removed from the drawer when the application model is
            // OnlineEngineerTool and shown in any other model.
            CarManager.Visibility = ApplicationConfiguration.ApplicationModel == ApplicationModel.OnlineEngineerTool ?
                ViewStates.Gone : ViewStates.Visible;
            // The recordings item is always hidden here, even though its Enabled state is still
            // bound below.
            Recordings.Visibility = ViewStates.Gone;

            // Uses the default binding mode, so the email text follows FullMenuVm.Email.
            _bindings.Add(
                this.SetBinding(() => FullMenuVm.Email, () => Email.Text));
            // SignInVisible drives three views in opposite ways: when true the email is hidden
            // while the not-signed helper text and the sign-in item are shown, and when false it
            // is the other way round.
            _bindings.Add(
                this.SetBinding(() => FullMenuVm.SignInVisible, () => Email.Visibility,BindingMode.OneWay)
                .ConvertSourceToTarget(b => b ? ViewStates.Gone : ViewStates.Visible));
            _bindings.Add(
                this.SetBinding(() => FullMenuVm.SignInVisible, () => UserNotSignedHelperText.Visibility, BindingMode.OneWay)
                .ConvertSourceToTarget(b => b ? ViewStates.Visible : ViewStates.Gone));
            _bindings.Add(
                this.SetBinding(() => FullMenuVm.SignInVisible, () => SignIn.Visibility, BindingMode.OneWay)
                .ConvertSourceToTarget(b => b ? ViewStates.Visible : ViewStates.Gone));
            // These flags only enable or disable the drawer items; whether an item is visible is
            // set elsewhere.
            _bindings.Add(
                this.SetBinding(() => FullMenuVm.VehicleMenagementEnabled, () => CarManager.Enabled,BindingMode.OneWay));
            _bindings.Add(
                this.SetBinding(() => FullMenuVm.OverviewEnabled, () => Overview.Enabled,BindingMode.OneWay));
            _bindings.Add(
                this.SetBinding(() => FullMenuVm.RecordingsEnabled, () => Recordings.Enabled, BindingMode.OneWay));

            // The listener gets both view models, so opening the drawer refreshes the menu and
            // asks the start view model to cancel the OBD connection.
            DrawerLayout.SetDrawerListener(new NavigationDrawerListener(FullMenuVm, StartVm));

            // The hamburger button toggles the drawer: it closes it if it is open and opens it
            // otherwise.
            ButtonActionBarHamburger.SetCommand("Click", new RelayCommand(() =>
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

            // The disabled-features hint is shown only while the user is not logged in.
            _bindings.Add(
                this.SetBinding(() => StartVm.LoggedIn, () => DisabledFeaturesHelperText.Visibility,BindingMode.OneWay)
                .ConvertSourceToTarget(b => b ? ViewStates.Gone : ViewStates.Visible));
            // Whenever the dropdown selection changes, GPS runs the GPS command and any OBD mode
            // awaits ChooseObdMode. SelectedMode is copied from the dropdown only after that, so
            // the mode bindings below update once an OBD choice has finished.
            _bindings.Add(
                this.SetBinding(() => StartVm.ApplicationModeDropdownSelection).WhenSourceChanges(async () =>
                {
                    if (StartVm.ApplicationModeDropdownSelection == ApplicationMode.GPS)
                    {
                        StartVm.ChooseGpsModeCmd.Execute(null);
                    }
                    else if (StartVm.ApplicationModeDropdownSelection.IsOBD())
                    {
                        await StartVm.ChooseObdMode(StartVm.ApplicationModeDropdownSelection);
                    }
                    StartVm.SelectedMode = StartVm.ApplicationModeDropdownSelection;
                }));

            //set visibilites for list Items in newRoute
            _bindings.Add(
                this.SetBinding(() => StartVm.NoVehiclesAdded, () => NewRouteListItemAddCar.Visibility)
                .ConvertSourceToTarget(s => s ? ViewStates.Visible : ViewStates.Gone));
            // NoVehiclesAdded switches between the add-car row and the car and driving-mode rows:
            // with no vehicles only the add-car row is visible, otherwise only the other two are.
            _bindings.Add(
                this.SetBinding(() => StartVm.NoVehiclesAdded, () => NewRouteListItemCar.Visibility)
                .ConvertSourceToTarget(s => s ? ViewStates.Gone : ViewStates.Visible));
            // DrivingMode resolves to the same view as NewRouteListItemDrivingMode, so this
            // binding sets the visibility of the clickable driving-mode row.
            _bindings.Add(
                this.SetBinding(() => StartVm.NoVehiclesAdded, () => DrivingMode.Visibility)
                .ConvertSourceToTarget(s => s ? ViewStates.Gone : ViewStates.Visible));
            // The incognito row is shown only when logged in and at least one vehicle exists. This
            // is recomputed only when NoVehiclesAdded changes, using the LoggedIn value at that
            // moment, so a later LoggedIn change alone does not update it.
            _bindings.Add(
                this.SetBinding(() => StartVm.NoVehiclesAdded).WhenSourceChanges(() =>
                {
                    // Hide the list item when not logged in or when no cars are added
                    NewRoutePageListItemIncognito.Visibility = StartVm.LoggedIn && !StartVm.NoVehiclesAdded ? ViewStates.Visible : ViewStates.Gone;
                }
                ));
            //set vehicle data in newRoute
            _bindings.Add(
                    this.SetBinding(() => StartVm.LoggedIn, () => NewRouteListItemCar.Enabled, BindingMode.OneWay)
                    );
            // The car row shows the selected vehicle name here and its registration in the
            // description below.
            _bindings.Add(
                    this.SetBinding(() => StartVm.SelectedVehicleName, () => NewRouteListItemCarName.Text, BindingMode.OneWay)
                    );
            _bindings.Add(
                this.SetBinding(() => StartVm.SelectedVehicleRegistration, () => NewRouteListItemCarDescription.Text, BindingMode.OneWay));
            // The "car" title acts as a placeholder: it is visible only while the selected vehicle
            // name is null or empty, and hidden once a name is set.
            _bindings.Add(
                    this.SetBinding(() => StartVm.SelectedVehicleName, () => NewRouteListItemCarTitle.Visibility, BindingMode.OneWay)
                    .ConvertSourceToTarget(s => string.IsNullOrEmpty(s) ? ViewStates.Visible : ViewStates.Gone)
                );
            // The converter ignores its argument and reads StartVm.SelectedVehicleName again, so
            // the box is checked unless the name equals the localized SelectVehiclePageTitleLower
            // text.
            _bindings.Add(
                  this.SetBinding(() => StartVm.SelectedVehicleName, () => CheckboxCar.Checked, BindingMode.OneWay)
                    .ConvertSourceToTarget(s => StartVm.SelectedVehicleName != AppResources.SelectVehiclePageTitleLower)
                );
            //set driving mode name in newRoute
            _bindings.Add(
                this.SetBinding(() => StartVm.SelectedMode, () => NewRouteListItemDrivingModeName.Text, BindingMode.OneWay)
                .ConvertSourceToTarget(mode => mode == ApplicationMode.None ? string.Empty : mode.IsOBD() ? "OBDII" : mode.IsOBD() ? string.Empty : "GPS")
            );
            // The mode name is hidden for None, which matches the empty text set just above. That
            // text maps any OBD mode to "OBDII" and any other mode except None to "GPS", so
            // selecting GPS shows "GPS" and makes this view visible.
            _bindings.Add(
                this.SetBinding(() => StartVm.SelectedMode, () => NewRouteListItemDrivingModeName.Visibility, BindingMode.OneWay)
                .ConvertSourceToTarget(mode => mode == ApplicationMode.None ? ViewStates.Gone : ViewStates.Visible));
            // The mode title is the placeholder counterpart of the name: it is visible only while
            // SelectedMode is None.
            _bindings.Add(
                this.SetBinding(() => StartVm.SelectedMode, () => NewRouteListItemDrivingModeTitle.Visibility, BindingMode.OneWay)
                .ConvertSourceToTarget(mode => mode == ApplicationMode.None ? ViewStates.Visible : ViewStates.Gone));
            _bindings.Add(
                this.SetBinding(() => StartVm.SelectedMode, () => NewRouteListItemDrivingModeTitle.Visibility, BindingMode.OneWay)
                .ConvertSourceToTarget(mode => mode == ApplicationMode.None ? ViewStates.Visible : ViewStates.Gone));
            // The driving-mode checkbox is ticked straight from the boolean
            // StartVm.DrivingModeRowCheckBoxVisibility; no converter is used.
            _bindings.Add(
                this.SetBinding(() => StartVm.DrivingModeRowCheckBoxVisibility, () => CheckboxDrivingMode.Checked, BindingMode.OneWay));
            //set  ring and  text in newRoute
            _bindings.Add(
                this.SetBinding(() => StartVm.ConnectionRingVisibility, () => StateConnecting.Visibility, BindingMode.OneWay)
                .ConvertSourceToTarget(s => s ? ViewStates.Visible : ViewStates.Gone));
            // A null connection status gives empty text, so the connecting panel never shows a
            // stale message.
            _bindings.Add(
                this.SetBinding(() => StartVm.AutomaticConnectionStatus, () => ConnectingContentText.Text, BindingMode.OneWay)
                .ConvertSourceToTarget(state => state?.Text ?? string.Empty));

            // The error panel and the connected panel each follow their own view model flag, so
            // which one shows depends only on StartVm.
            _bindings.Add(
                this.SetBinding(() => StartVm.ObdConnectionFailedVisibility, () => StateError.Visibility, BindingMode.OneWay)
                .ConvertSourceToTarget(s => s ? ViewStates.Visible : ViewStates.Gone));

            _bindings.Add(
                this.SetBinding(() => StartVm.ObdConnectionSucceededVisibility, () => StateConnected.Visibility, BindingMode.OneWay)
                .ConvertSourceToTarget(s => s ? ViewStates.Visible : ViewStates.Gone));
            _bindings.Add(
                this.SetBinding(() => StartVm.SelectedObdDeviceName, () => DeviceName.Text, BindingMode.OneWay));
            // The countdown text is shown exactly as StartVm.TimerCountdownString formats it.
            _bindings.Add(
                this.SetBinding(() => StartVm.TimerCountdownString, () => RetryTimer.Text, BindingMode.OneWay));

            // The action loader overlay is shown while StartVm reports that the OBD connection is
            // being closed.
            _bindings.Add(
                this.SetBinding(() => StartVm.ClosingOBDConnectionVisibility, () => ActionLoader.Visibility, BindingMode.OneWay)
                .ConvertSourceToTarget(s => s ? ViewStates.Visible : ViewStates.Gone));

            _bindings.Add(
                this.SetBinding(() => StartVm.SyncStatusText, () => SyncStatusState.Text, BindingMode.OneWay));
            // The percentage is shown only while syncing, for example 42 becomes "42%", and is
            // empty in any other state. The converter reads SyncStatus only when the percent
            // changes, so a status change on its own does not re-run it.
            _bindings.Add(
                this.SetBinding(() => StartVm.SyncStatusPercent, () => SyncStatusPercentage.Text, BindingMode.OneWay)
                .ConvertSourceToTarget(i => StartVm.SyncStatus == SynchronizationStatus.Synchronizing ? $"{i}%" : string.Empty));

            // Two-way, so ticking the checkbox writes IncognitoModeEnabled back, and toggling the
            // property from the incognito row click below ticks or unticks the box.
            _bindings.Add(
                this.SetBinding(() => StartVm.IncognitoModeEnabled, () => CheckBoxIncognitoRoute.Checked, BindingMode.TwoWay));
            _bindings.Add(
                this.SetBinding(() => StartVm.StartDriveButtonText, () => ButtonStartRoute.Text, BindingMode.OneWay));
            // The start button's enabled state follows the view model, so StartDriveCmd can only
            // be tapped while StartVm allows it.
            _bindings.Add(
                this.SetBinding(() => StartVm.StartDriveButtonEnabled, () => ButtonStartRoute.Enabled, BindingMode.OneWay));
         
            // A tap on the car row either offers the car manager when SelectVehicleVm reports no
            // cars, or opens a list dialog of the vehicles.
            NewRouteListItemCar.SetCommand("Click", new RelayCommand(async () =>
            {
                if (SelectVehicleVm.NoCarsVisibility)
                {
                    // Only a result whose Button equals 1 navigates to the vehicle selection page;
                    // any other result just closes the popup.
                    var res = await VELLATIA.BL.Static.StaticClasses.MessageBox.Show(AppResources.StartPagePopupHeader, AppResources.StartPagePopupContent,AppResources.StartPagePopupCarManager,AppResources.StartPagePopupCancel);

                    if (res.Button == 1)
                    {
                        Navigation.Navigate(PageNames.SelectVehiclePage);
                    }
                }
                else
                {
                    // Dialog items are built from SelectVehicleVm.Vehicles in order, so the index
                    // i passed back to itemCallback points at the same entry in that list. The
                    // title is "Manufacturer Model", and an empty registration is shown as the
                    // localized no-plate text.
                    new DialogListAction(this, AppResources.StartPagePopupHeader,
                        SelectVehicleVm.Vehicles.Select(car => new DialogListAction.TitleDescriptionImageListItem
                        {
                            Title = $"{car.Manufacturer} {car.Model}",
                            Description = car.RegistrationNumber.Length==0? AppResources.ManageVehiclesPageNoPlateNumbers: car.RegistrationNumber,
                            Image = Resource.Drawable.car
                        }).ToList(),
                        itemCallback: i =>
                        {
                            // Selecting vehicle i disables car selection, stores the vehicle
                            // globally and in both view models, and sets the display name in the
                            // same "Manufacturer Model" form the dialog used.
                            SelectVehicleVm.CarSelectionEnabled = false;
                            GlobalVariables.Vehicle = SelectVehicleVm.Vehicles[i];
                            SelectVehicleVm.SelectedVehicle = SelectVehicleVm.Vehicles[i];
                            StartVm.SelectedVehicle = SelectVehicleVm.Vehicles[i];
                            StartVm.SelectedVehicleName = $"{SelectVehicleVm.Vehicles[i].Manufacturer} {SelectVehicleVm.Vehicles[i].Model}";
                            // The registration text is written straight to the view with the same
                            // empty-plate rule as the dialog items, so it is correct right away.
                            NewRouteListItemCarDescription.Text = SelectVehicleVm.Vehicles[i].RegistrationNumber.Length == 0 ? AppResources.ManageVehiclesPageNoPlateNumbers : SelectVehicleVm.Vehicles[i].RegistrationNumber;
                            // Refreshes the start view model for the new vehicle; the returned
                            // task is not awaited, so the callback returns before the refresh
                            // completes.
                            StartVm.NavigatedTo();
                        }, footerName: ApplicationConfiguration.ApplicationModel == ApplicationModel.OnlineEngineerTool ? AppResources.StartPagePopupCarManager : null,
                        footerCallback: (sender, args) => {
                            Navigation.Navigate(PageNames.SelectVehiclePage);
                        }).Action();
                    }
                    
            }));


            // Opens a two-item dialog titled with the mode title's current text: index 0 runs the
            // OBD BT2 mode command and any other index runs the GPS mode command.
            NewRouteListItemDrivingMode.SetCommand(nameof(NewRouteListItemDrivingMode.Click), new RelayCommand(() =>
            {
                new DialogListAction(this, NewRouteListItemDrivingModeTitle.Text,
                    new List<DialogListAction.TitleDescriptionImageListItem> {
                        new DialogListAction.TitleDescriptionImageListItem {
                            Title = "OBDII",
                            Description = AppResources.StartPagePopupObdModeDescription,
                            Image = Resource.Drawable.usbConnection
                        },
                        new DialogListAction.TitleDescriptionImageListItem {
                            Title = "GPS",
                            Description = AppResources.StartPagePopupGpsModeDescription,
                            Image = Resource.Drawable.locationIcon
                        }
                    },
                    itemCallback: i => { if (i==0) StartVm.ChooseObdBT2ModeCmd.Execute(null); else StartVm.ChooseGpsModeCmd.Execute(null); }
                ).Action();
            }));

            // Retry in the error state runs StartVm.RetryObdConnectionCmd.
            ErrorStateListitemSelectRetry.SetCommand(nameof(ErrorStateListitemSelectRetry.Click), StartVm.RetryObdConnectionCmd);

            // A tap on the incognito row flips the view model flag, and the two-way binding above
            // then updates the checkbox.
            NewRoutePageListItemIncognito.SetCommand("Click", new RelayCommand(
                () => { StartVm.IncognitoModeEnabled = !StartVm.IncognitoModeEnabled; }));

            // The select-device item in the error state and a tap on the connected panel both run
            // the manual OBD connection command.
            ErrorStateListitemSelectDevice.SetCommand("Click", StartVm.ManualObdConnectionCmd);
            StateConnected.SetCommand("Click", StartVm.ManualObdConnectionCmd);
            // The start button and the add-car row run StartVm commands directly; the add-car row
            // is the one visible when no vehicles exist.
            ButtonStartRoute.SetCommand("Click", StartVm.StartDriveCmd);
            NewRouteListItemAddCar.SetCommand("Click", StartVm.AddVehicleCommand);
            StateErrorConnectionGuideLink.SetCommand("Click", StartVm.GuideCommand);
            //not used in this version
            CheckboxCar.Visibility = ViewStates.Gone;
        }
        #endregion


        #region NavigationDrawerListener
        /// <summary>
        /// Drawer callback that holds the two view models passed in; only the opened callback does
        /// any work.
        /// </summary>
        private class NavigationDrawerListener : Activity, DrawerLayout.IDrawerListener
        {
            private readonly FullMenuViewModel _fullMenuViewModel;
            private readonly StartViewModel _startViewModel;

            public NavigationDrawerListener(FullMenuViewModel fullMenuViewModel,
                 StartViewModel startViewModel)
            {
                _fullMenuViewModel = fullMenuViewModel;
                _startViewModel = startViewModel;
            }

            /// <summary>
            /// Opening the drawer refreshes the menu view model first and then awaits
            /// CancelOBDConnection(false) on the start view model.
            /// </summary>
            public async void OnDrawerOpened(View drawerView)
            {
                _fullMenuViewModel.NavigatedTo();
                await _startViewModel.CancelOBDConnection(false);
            }


            /// <summary>
            /// The closed, slide and state-changed callbacks are empty; they exist to satisfy
            /// DrawerLayout.IDrawerListener.
            /// </summary>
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
        #endregion
    }
}
