/*
 * Drives a navigation menu. NavigatedTo reads the login state and the vehicle count to set which
 * entries are visible or enabled, and loads one stored setting into Email. Each command property
 * navigates to one page through StaticClasses.Navigation. The statistics and trips commands show a
 * message instead when no user is logged in. After that refusal, and after opening recordings, the
 * DeselectRow event is raised. Until NavigatedTo runs, the flags are false and Email is null.
 */
using System;
using VELLATIA.BL.Interfaces;
using VELLATIA.BL.Static;
using VELLATIA.LocalizedResources.Resources;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Resources = VELLATIA.BL.Static.Resources;

namespace VELLATIA.VM
{
    public class FullMenuViewModel : ViewModelBase
    {
        /// <summary>
        /// LoggedIn is read both in NavigatedTo and again inside the statistics and trips commands,
        /// so those commands use the login state at the moment they run, not the state from the
        /// last NavigatedTo.
        /// </summary>
        private readonly IUserAuthorizationProvider _userAuthorizationProvider;
        private readonly IVehicleDataProvider _vehicleDataProvider;
        private bool _signInVisible;
        private bool _vehicleMenagementEnabled;
        private bool _recordingsEnabled;
        private bool _overviewEnabled;
        private string _email;

        public FullMenuViewModel(IUserAuthorizationProvider userAuthorizationProvider, IVehicleDataProvider vehicleDataProvider)
        {
            _userAuthorizationProvider = userAuthorizationProvider;
            _vehicleDataProvider = vehicleDataProvider;
        }

        /// <summary>
        /// Every flag is recomputed on each call. SignInVisible is the opposite of the logged-in
        /// entries: LoggedIn false gives SignInVisible true and the other three false. Overview
        /// also needs at least one vehicle, so a logged-in user with an empty Vehicles list sees it
        /// disabled.
        /// </summary>
        public void NavigatedTo()
        {
            SignInVisible = !_userAuthorizationProvider.LoggedIn;
            VehicleMenagementEnabled = _userAuthorizationProvider.LoggedIn;
            RecordingsEnabled = _userAuthorizationProvider.LoggedIn;
            OverviewEnabled = _userAuthorizationProvider.LoggedIn && _vehicleDataProvider.Vehicles.Count > 0;

            // The settings key depends on the application model. MCM builds put the stored user
            // email into Email, and every other model puts the stored personal code into the same
            // property.
            if (ApplicationConfiguration.ApplicationModel == ApplicationModel.MCM)
            {
                Email = StaticClasses.Settings.Read<string>(Resources.SettingsKeys.UserEmail);
            }
            else
            {
                Email = StaticClasses.Settings.Read<string>(Resources.SettingsKeys.PersonalCode);
            }
        }

        public void BackKeyPressed(System.ComponentModel.CancelEventArgs e)
        {
            
        }

        public event EventHandler DeselectRow;

        /// <summary>
        /// These setters raise PropertyChanged on every assignment, even when the value is
        /// unchanged, so each NavigatedTo call notifies bindings for all five properties.
        /// </summary>
        public bool SignInVisible
        {
            get { return _signInVisible; }
            set
            {
                _signInVisible = value;
                RaisePropertyChanged(() => SignInVisible);
            }
        }
        public bool VehicleMenagementEnabled
        {
            get { return _vehicleMenagementEnabled; }
            set
            {
                _vehicleMenagementEnabled = value;
                RaisePropertyChanged(() => VehicleMenagementEnabled);
            }
        }
        public bool RecordingsEnabled
        {
            get { return _recordingsEnabled; }
            set
            {
                _recordingsEnabled = value;
                RaisePropertyChanged(() => RecordingsEnabled);
            }
        }
        public bool OverviewEnabled
        {
            get { return _overviewEnabled; }
            set
            {
                _overviewEnabled = value;
                RaisePropertyChanged(() => OverviewEnabled);
            }
        }
        public string Email
        {
            get { return _email; }
            set
            {
                _email = value;
                RaisePropertyChanged(() => Email);
            }
        }

        /// <summary>
        /// Each read of a command property creates a new RelayCommand with no CanExecute predicate,
        /// so the command itself never reports being disabled.
        /// </summary>
        public RelayCommand SignInCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    StaticClasses.Navigation.Navigate(Resources.PageNames.SignInPage);
                });
            }
        }
        public RelayCommand VehiclesManagementCommand
        {
            get { return new RelayCommand(() => 
            {
                StaticClasses.Navigation.Navigate(Resources.PageNames.SelectVehiclePage);
            }); }
        }
        public RelayCommand OptionsCommand
        {
            get { return new RelayCommand(() =>
            {
                StaticClasses.Navigation.Navigate(Resources.PageNames.SettingsPage);
            }); }
        }
        public RelayCommand AccountCommand
        {
            get { return new RelayCommand(() =>
            {
                StaticClasses.Navigation.Navigate(Resources.PageNames.AccountPage);
            }); }
        }
        public RelayCommand AboutCommand
        {
            get { return new RelayCommand(() =>
            {
                StaticClasses.Navigation.Navigate(Resources.PageNames.AboutPage);
            }); }
        }
        /// <summary>
        /// When LoggedIn is false, this command shows the localized message and raises DeselectRow
        /// instead of navigating, so a subscriber can clear the tapped row.
        /// </summary>
        public RelayCommand StatisticsCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    if (_userAuthorizationProvider.LoggedIn)
                    {
                        StaticClasses.Navigation.Navigate(Resources.PageNames.DriverStatsPage);
                    }
                    else
                    {
                        StaticClasses.MessageBox.Show(AppResources.DriverStatsPageStatisticsNotAvailable);
                        NotifyDeselectRow();
                    }
                });
            }
        }
        public RelayCommand TripsCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    if (_userAuthorizationProvider.LoggedIn)
                    {
                        StaticClasses.Navigation.Navigate(Resources.PageNames.TripsPage);
                    }
                    else
                    {
                        StaticClasses.MessageBox.Show(AppResources.MessageboxTripsNotAvaliableForUnregistered);
                        NotifyDeselectRow();
                    }
                }); 
            }
        }
        public RelayCommand EngineCodesCommand
        {
            get { return new RelayCommand(() =>
            {
                StaticClasses.Navigation.Navigate(Resources.PageNames.ErrorCodesPage);
            }); }
        }
        /// <summary>
        /// Unlike the other navigating commands, this one raises DeselectRow right after the
        /// navigation call as well.
        /// </summary>
        public RelayCommand RecordingsCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    StaticClasses.Navigation.Navigate(Resources.PageNames.RecordingManagerPage);
                    NotifyDeselectRow();
                });
            }
        }

        /// <summary>
        /// The null check skips the call when no handler is attached, because invoking a null
        /// delegate would throw a NullReferenceException. Handlers receive null for both sender and
        /// args.
        /// </summary>
        private void NotifyDeselectRow()
        {
            if (DeselectRow != null)
            {
                DeselectRow(null, null);
            }
        }
    }
}
