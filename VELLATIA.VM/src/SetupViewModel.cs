/*
 * Decides which screen follows the setup screen, and fills settings with default OBD device names
 * when the stored list is empty. The constructor seeds those names. NavigatedTo clears the back
 * stack and may step back for a new route. It then awaits the data load while LoadingVisibility is
 * true, and routes logged-in users to the start page and non-logged-in B2B builds to sign-in;
 * everyone else stays on setup. The three commands navigate straight to sign-in, registration or
 * the start page.
 */
using VELLATIA.BL.Static;
using static VELLATIA.BL.Static.Resources;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System;
using System.Collections.Generic;

using VELLATIA.BL.Interfaces;
using System.Threading.Tasks;

namespace VELLATIA.VM {
    public class SetupViewModel : ViewModelBase {

        private readonly IUserAuthorizationProvider _userAuthorizationProvider;
        private readonly IDataSendingController _dataSendingController;

        private bool _loadingVisibility;

        public SetupViewModel(IUserAuthorizationProvider userAuthorizationProvider, IDataSendingController dataSendingController) {
            this._userAuthorizationProvider = userAuthorizationProvider;
            this._dataSendingController = dataSendingController;

            // Defaults are added only when the stored list has no entries, so a non-empty list
            // saved earlier is never replaced here.
            List<string> names = StaticClasses.Settings.Read<List<string>>(SettingsKeys.OBDDevicesNames);

            if (names.Count == 0) {
                names.Add("obd");
                names.Add("kwok");
                names.Add("elm");
                names.Add("stn");
                names.Add("faylith");
                names.Add("stn");
                names.Add("moonovo");
                names.Add("mworkstation");
                names.Add("faylith");
                names.Add("v-link");
                names.Add("vlink");
                // Persisting the seeded list means later constructions read a non-empty list and
                // skip this branch.
                StaticClasses.Settings.Write(SettingsKeys.OBDDevicesNames, names);
            }
        }

        /// <summary>
        /// Reads the provider on each access and raises no change notification of its own.
        /// </summary>
        public bool UserLoggedIn {
            get { return this._userAuthorizationProvider.LoggedIn; }
        }

        public bool LoadingVisibility {
            get { return this._loadingVisibility; }
            // Notifies bindings so the loading indicator updates; NavigatedTo sets it true just
            // before awaiting LoadData and false right after.
            set { this._loadingVisibility = value; RaisePropertyChanged(() => this.LoadingVisibility); }
        }

        public async Task NavigatedTo() {
            StaticClasses.Logger.Append("[SetupViewModel:NavigatedTo] started", BL.Classes.LogLevel.Any);
            // Popping runs before the route check, so CanGoBack below is evaluated on the already
            // cleared stack.
            StaticClasses.Navigation.PopAllFromBackstack();

            if (BL.Classes.RouteManager.NewRouteStarted) {
                StaticClasses.Logger.Append("[SetupViewModel:NavigatedTo] new route started, checking if can go back", BL.Classes.LogLevel.Any);
                if (StaticClasses.Navigation.CanGoBack) {
                    StaticClasses.Navigation.GoBack();
                }
            }

            // If LoadData throws, the reset to false and all routing below are skipped, leaving
            // the indicator shown.
            this.LoadingVisibility = true;
            await _dataSendingController.LoadData();
            this.LoadingVisibility = false;

            // Branch order matters: a logged-in user goes to the start page even in a B2B build,
            // and sign-in is forced only for B2B users who are not logged in.
            if (this.UserLoggedIn) {
                StaticClasses.Logger.Append("[SetupViewModel:NavigatedTo] logged in, so will navigate to start page", BL.Classes.LogLevel.Any);
                GlobalVariables.ShouldPopFromBackstack = true;
                StaticClasses.Navigation.DisableAnimationForNextNavigation();
                StaticClasses.Navigation.Navigate(PageNames.StartPage);
            }
            else if (ApplicationConfiguration.ApplicationModel == ApplicationModel.B2B) {
                StaticClasses.Logger.Append("[SetupViewModel:NavigatedTo] b2b, so will navigate to sign in page", BL.Classes.LogLevel.Any);
                StaticClasses.Navigation.DisableAnimationForNextNavigation();
                StaticClasses.Navigation.Navigate(PageNames.SignInPage);
            }
            else {
                StaticClasses.Logger.Append("[SetupViewModel:NavigatedTo] else, so navigating to setup page", BL.Classes.LogLevel.Any);
                // No navigation happens here; the user stays on setup and only the page view is
                // recorded.
                StaticClasses.Insights.Navigation(PageNames.SetupPage);
            }
        }

        public RelayCommand SignIn {
            // Each read of the property builds a new RelayCommand with no CanExecute, so the
            // command is always enabled.
            get { return new RelayCommand(() => {
                StaticClasses.Navigation.Navigate(PageNames.SignInPage);
            }); }
        }

        public RelayCommand Register {
            get { return new RelayCommand(() => {
                StaticClasses.Navigation.Navigate(PageNames.RegisterPage);
            }); }
        }

        public RelayCommand JumpIn {
            get { return new RelayCommand(() => { StaticClasses.Navigation.Navigate(PageNames.StartPage); }); }
        }
    }
}
