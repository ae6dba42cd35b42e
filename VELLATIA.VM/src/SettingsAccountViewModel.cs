/*
 * Backs an account and app settings screen. Most toggles (Wi-Fi limit, map, notifications while
 * driving, Bluetooth in background) read and write StaticClasses.Settings directly on each get and
 * set, with no backing field. NavigatedTo is expected to run whenever the page appears: it loads
 * the low-memory flag, login state, the stored camera index and the email or personal code, and
 * copies GlobalVariables.Units into Units only on the first visit. NavigatedFrom then passes the
 * chosen units to the units converter. Camera mode changes go through SetCameraMode, which may ask
 * for confirmation on low-memory devices and revert the choice.
 */
using VELLATIA.Adapters;
using VELLATIA.BL.Classes;
using VELLATIA.BL.Interfaces;
using VELLATIA.BL.Static;
using static VELLATIA.BL.Static.Resources;
using VELLATIA.LocalizedResources.Resources;
using VELLATIA.Models;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VELLATIA.VM
{
    public class SettingsAccountViewModel : ViewModelBase
    {
        #region Private Fields

        private readonly IUserAuthorizationProvider _userAuthorizationProvider;
        private readonly IDriverAveragesProvider _driverAveragesProvider;
        private readonly IVehicleDataProvider _vehicleDataProvider;
        private readonly IInstanceApiConnector _apiConnector;
        private readonly IDeviceDataProvider _deviceDataProvider;
        private string _emailAddress;
        private readonly IApplicationUnitsConverter _units;
        private bool _connectedState;
        private readonly ISignalRConnectionEstablisher _signalRConnection;
        /// <summary>
        /// Order matters: the SelectedCameraRecordingMode setter maps index 0, 1 and 2 to Disabled,
        /// OnExternalPower and Enabled.
        /// </summary>
        private List<string> _cameraRecordingPossibilities = new List<string>
        {
            AppResources.DriverStatsPageCameraDisabled,
            AppResources.DriverStatsPageCameraOnlyOnExternal,
            AppResources.DriverStatsPageCameraEnabled
        };
        /// <summary>
        /// These labels are the same resource strings that UnitsStringed returns for Metric and
        /// Imperial.
        /// </summary>
        List<string> _unitsPossibilities = new List<string>
        {
            AppResources.SettingsPageUnitsSettingMetric,
            AppResources.SettingsPageUnitsSettingImperial
        };

        /// <summary>
        /// Holds a list index into CameraRecordingPossibilities, not the enum value itself.
        /// </summary>
        private int _selectedCameraRecordingMode;
        bool _didRefresh;
        /// <summary>
        /// Keeps later visits from overwriting a pending Units choice with the running units, so
        /// RestartAppVisibility survives navigating away and back.
        /// </summary>
        private bool _firstRun = true;
        private bool _lowMemoryDeviceVisibility;
        private ApplicationUnits _currentUnits;
        private bool _restartAppVisibility;

        #endregion

        #region Constructor

        public SettingsAccountViewModel(ISignalRConnectionEstablisher signalRConnection, IApplicationUnitsConverter units, IUserAuthorizationProvider userAuthorizationProvider, IDriverAveragesProvider driverAveragesProvider, IInstanceApiConnector apiConnector, IVehicleDataProvider vehicleDataProvider, IDeviceDataProvider deviceDataProvider)
        {
            _signalRConnection = signalRConnection;
            _units = units;
            _deviceDataProvider = deviceDataProvider;
            _apiConnector = apiConnector;
            _vehicleDataProvider = vehicleDataProvider;
            _userAuthorizationProvider = userAuthorizationProvider;
            _driverAveragesProvider = driverAveragesProvider;
        }

        public async Task NavigatedTo()
        {
            // Uses the same memory threshold that SetCameraMode checks before it warns.
            LowMemoryDeviceVisibility = _deviceDataProvider.DeviceTotalMemory < Configuration.CameraRecommendedMemory;
            ConnectedState = _userAuthorizationProvider.LoggedIn;
            // Reads as an int the key that SetCameraMode writes as a CameraRecordingMode, so the
            // stored enum values must line up with the list indices. Assigning through the
            // property runs SetCameraMode again. That causes no prompt: a stored 0 maps back to
            // Disabled, and a nonzero stored mode means current is not Disabled.
            SelectedCameraRecordingMode = StaticClasses.Settings.Read<int>(SettingsKeys.CameraRecordingMode);
            if (ApplicationConfiguration.ApplicationModel == ApplicationModel.B2C)
            {
                EmailAddress = StaticClasses.Settings.Read<string>(SettingsKeys.UserEmail);
            }
            else
            {
                EmailAddress = StaticClasses.Settings.Read<string>(SettingsKeys.PersonalCode);
            }
            // Only the first call seeds Units from the running units; see _firstRun.
            if (_firstRun)
            {
                _firstRun = false;
                Units = GlobalVariables.Units;
            }
            RaisePropertyChanged(() => EmailAddress);
            // ManageCarsVisibility is computed and has no setter of its own, so bindings are
            // refreshed here.
            RaisePropertyChanged(() => ManageCarsVisibility);
        }

        public void NavigatedFrom()
        {
            // GlobalVariables.Units holds the units in use now, and Units holds the user's choice.
            // When they differ, every platform except WP8 is told the change applies after
            // restart.
            if (GlobalVariables.CurrentPlatform != MobilePlatform.WP8 && GlobalVariables.Units != Units)
            {
                StaticClasses.MessageBox.Show(AppResources.MessageBoxChangesAfterAppRestart, AppResources.MessageBoxChangesAfterAppRestartCaption);
            }
            // Runs even when the units are unchanged.
            _units.SetUnits(Units);
        }

        #endregion


        public List<string> CameraRecordingPossibilities
        {
            get { return _cameraRecordingPossibilities; }
        }

        public int SelectedCameraRecordingMode
        {
            get
            {
                return _selectedCameraRecordingMode;
            }
            set
            {
                _selectedCameraRecordingMode = value;
                RaisePropertyChanged(() => SelectedCameraRecordingMode);
                // Any index other than 1 or 2 falls through to Disabled. For example, index 2
                // gives Enabled and index 0 gives Disabled.
                CameraRecordingMode mode = CameraRecordingMode.Disabled;
                if (_selectedCameraRecordingMode == 1)
                {
                    mode = CameraRecordingMode.OnExternalPower;
                }
                if (_selectedCameraRecordingMode == 2)
                {
                    mode = CameraRecordingMode.Enabled;
                }
                SetCameraMode(mode);

            }
        }

        /// <summary>
        /// This is async void, so the setter returns before any prompt is answered. Disabled is
        /// written at once. Moving from a stored Disabled to another mode on a device below the
        /// memory threshold shows a yes/no prompt first. Switching between OnExternalPower and
        /// Enabled never prompts, because current is not Disabled.
        /// </summary>
        private async void SetCameraMode(CameraRecordingMode newMode)
        {
            // Read before any write in this call, so it reflects the previously stored mode.
            var current = StaticClasses.Settings.Read<CameraRecordingMode>(SettingsKeys.CameraRecordingMode);
            if (newMode == CameraRecordingMode.Disabled)
            {
                StaticClasses.Settings.Write(SettingsKeys.CameraRecordingMode, CameraRecordingMode.Disabled);
            }
            else if (current == CameraRecordingMode.Disabled && _deviceDataProvider.DeviceTotalMemory < Configuration.CameraRecommendedMemory)
            {
                var result = await StaticClasses.MessageBox.Show(AppResources.LowMemoryDeviceMessageBoxTitle, AppResources.LowMemoryDeviceMessageBoxContent, AppResources.Yes, AppResources.No);
                // Button 2 is the second, negative choice.
                if (result.Button == 2)
                {
                    // Going through the property refreshes the picker and writes Disabled through
                    // a nested SetCameraMode call. The return then stops the rejected mode from
                    // being stored.
                    SelectedCameraRecordingMode = 0;
                    return;
                }
            }
            if (newMode == CameraRecordingMode.OnExternalPower)
            {
                StaticClasses.Settings.Write(SettingsKeys.CameraRecordingMode, CameraRecordingMode.OnExternalPower);
            }
            else if (newMode == CameraRecordingMode.Enabled)
            {
                StaticClasses.Settings.Write(SettingsKeys.CameraRecordingMode, CameraRecordingMode.Enabled);
            }
        }

        public bool LowMemoryDeviceVisibility
        {
            get { return _lowMemoryDeviceVisibility; }
            set
            {
                _lowMemoryDeviceVisibility = value;
                RaisePropertyChanged(() => LowMemoryDeviceVisibility);
            }
        }

        public bool VideoSettingVisibility
        {
            get { return ApplicationConfiguration.CameraFunctionality == FunctionalityState.On; }
        }


        /// <summary>
        /// Reads the setting on every get, so the value stays current even if it is changed
        /// elsewhere.
        /// </summary>
        public bool LimitToWifiOnly
        {
            get
            {
                return StaticClasses.Settings.Read<bool>(SettingsKeys.LimitToWifi);
            }
            set
            {
                StaticClasses.Settings.Write(SettingsKeys.LimitToWifi, value);
                // The status text derives from this property and is refreshed along with it.
                RaisePropertyChanged(() => LimitToWifiStatusText);
                RaisePropertyChanged(() => LimitToWifiOnly);
                // Called only after the new value has been written.
                _signalRConnection.NotifyWifiLimitSettingChanged();
            }
        }

        public bool DisableMap
        {
            get
            {
                return StaticClasses.Settings.Read<bool>(SettingsKeys.DisableMap);
            }
            set
            {
                StaticClasses.Settings.Write(SettingsKeys.DisableMap, value);
                // Only the status text is announced. DisableMap itself raises no change
                // notification.
                RaisePropertyChanged(() => DisableMapStatusText);
            }
        }

        /// <summary>
        /// Re-reads DisableMap, which in turn reads settings.
        /// </summary>
        public string DisableMapStatusText
        {
            get
            {
                if (DisableMap == false)
                {
                    return AppResources.Off;
                }
                return AppResources.On;
            }
        }

        public string LimitToWifiStatusText
        {
            get
            {
                if (LimitToWifiOnly == false)
                {
                    return AppResources.Off;
                }
                return AppResources.On;
            }
        }

        public bool NotificationsWhileDriving
        {
            get
            {
                return StaticClasses.Settings.Read<bool>(SettingsKeys.NotificationsWhileDriving);
            }
            set
            {
                StaticClasses.Settings.Write(SettingsKeys.NotificationsWhileDriving, value);
            }
        }

        public ApplicationUnits Units
        {
            get
            {
                return _currentUnits;
            }
            set
            {
                // Compared before assigning. With Metric running, choosing Imperial shows the
                // restart notice, and choosing Metric again hides it.
                RestartAppVisibility = GlobalVariables.Units != value;
                _currentUnits = value;
                RaisePropertyChanged(() => Units);
                RaisePropertyChanged(() => UnitsStringed);
            }
        }

        public bool RestartAppVisibility
        {
            get { return _restartAppVisibility; }
            set
            {
                _restartAppVisibility = value;
                RaisePropertyChanged(() => RestartAppVisibility);
            }
        }

        public String UnitsStringed
        {
            get
            {
                if (_currentUnits == ApplicationUnits.Imperial)
                {
                    return AppResources.SettingsPageUnitsSettingImperial;
                }
                if (_currentUnits == ApplicationUnits.Metric)
                {
                    return AppResources.SettingsPageUnitsSettingMetric;
                }
                // Returned for any enum value other than Imperial or Metric.
                return "";
            }
        }

        public List<string> UnitsPossibilities
        {
            get { return _unitsPossibilities; }
            set
            {
                _unitsPossibilities = value;
                RaisePropertyChanged(() => UnitsPossibilities);
            }
        }

        public bool BluetoothInBackground
        {
            get
            {
                return StaticClasses.Settings.Read<bool>(SettingsKeys.BluetoothInBackground);
            }
            set
            {
                StaticClasses.Settings.Write(SettingsKeys.BluetoothInBackground, value);
            }
        }

        public string EmailAddress
        {
            get { return _emailAddress; }
            set
            {
                _emailAddress = value;
                RaisePropertyChanged(() => EmailAddress);
            }
        }

        public bool ConnectedState
        {
            get { return _connectedState; }
            set
            {
                _connectedState = value;
                RaisePropertyChanged(() => ConnectedState);
            }
        }

        public bool ManageCarsVisibility
        {
            get
            {
                return ApplicationConfiguration.ApplicationModel == ApplicationModel.B2C;
            }
        }

        /// <summary>
        /// Each get builds a new RelayCommand instance.
        /// </summary>
        public RelayCommand DisconnectAccountCommand
        {
            get
            {
                return new RelayCommand(() => Disconnect());
            }
        }

        /// <summary>
        /// Sign-out is refused while a route is in progress. Otherwise it asks for confirmation,
        /// and Button 1 (the positive choice) logs out. Afterwards B2C returns to the previous
        /// page, while every other model goes to the sign-in page.
        /// </summary>
        public async void Disconnect()
        {
            if (RouteManager.NewRouteStarted)
            {
                // The message is awaited so the method returns only after it is dismissed.
                await StaticClasses.MessageBox.Show(AppResources.MessageBoxCannotDisconnectAccountInRoute, AppResources.MessageBoxCannotDisconnectAccountCaption);
                return;
            }
            var result = await StaticClasses.MessageBox.Show(AppResources.MessageBoxSignOutTitle, AppResources.MessageBoxSignOutContentText, AppResources.MessageBoxSignOutButtonPositiveText, AppResources.MessageBoxSignOutButtonNegativeText);
            if (result.Button == 1)
            {
                await _userAuthorizationProvider.LogOut();
                if (ApplicationConfiguration.ApplicationModel == ApplicationModel.B2C)
                {
                    StaticClasses.Navigation.GoBack();
                }
                else
                {
                    StaticClasses.Navigation.Navigate(PageNames.SignInPage);
                }
            }

        }


        public RelayCommand ConnectCommand
        {
            get
            {
                return new RelayCommand(() =>
                        StaticClasses.Navigation.Navigate(PageNames.SignInPage));
            }
        }

        public RelayCommand ManageCarsCommand
        {
            get
            {
                return new RelayCommand(() =>
                        StaticClasses.Navigation.Navigate(PageNames.SelectVehiclePage, NavigationParameters.SelectVehiclePageSelectionDisabled));
            }
        }

        public RelayCommand AboutCommand
        {
            get
            {
                return new RelayCommand(() =>
                    StaticClasses.Navigation.Navigate(PageNames.AboutPage));
            }
        }

        public RelayCommand LimitToWiFiCommand
        {
            get
            {
                // Turning the limit off needs no confirmation. Turning it on requires the positive
                // button (Button 1) of the Wi-Fi prompt; any other answer leaves the setting off.
                return new RelayCommand(async () =>
                {
                    if (LimitToWifiOnly == true)
                    {
                        LimitToWifiOnly = false;
                        return;
                    }
                    var result = await StaticClasses.MessageBox.Show(AppResources.MessageBoxUseWifiTitle, AppResources.MessageBoxUseWifiContentText,
                        AppResources.MessageBoxUseWifitButtonPositiveText, AppResources.MessageBoxUseWifiButtonNegativeText);
                    if (result.Button == 1)
                    {
                        LimitToWifiOnly = true;
                    }
                });
            }
        }

        public bool IsB2C
        {
            get
            {
                return ApplicationConfiguration.ApplicationModel == ApplicationModel.B2C;
            }
        }

        public string ApplicationName
        {
            get
            {
                // B2B yields the app name followed by " for Business"; every other model gets the
                // app name, " for " and the platform string.
                if (ApplicationConfiguration.ApplicationModel == ApplicationModel.B2B)
                {
                    return GlobalVariables.GetApplicationName() + " for Business";
                }
                return GlobalVariables.GetApplicationName() + " for " + GlobalVariables.GetPlatformString();
            }
        }

        public string ApplicationVersion
        {
            get
            {
                return _deviceDataProvider.GetApplicationVersion();
            }
        }

        public RelayCommand GoBackCommand
        {
            get
            {
                return new RelayCommand(() =>
                    StaticClasses.Navigation.GoBack());
            }
        }
    }
}
