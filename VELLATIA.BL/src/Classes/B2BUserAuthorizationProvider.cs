/*
 * Signs a B2B driver in with a personal code and out again, and keeps the session in persisted
 * settings and a few global fields. LogIn clears the stored code and sends the entered one to the
 * instance API. It then stores the returned driver, person, company and mobile ids, downloads
 * vehicle data, driver averages and the current frame id, and only then stores the code. LoggedIn
 * and IsUserLoggedIn both treat a non-empty stored code as signed in. LogIn and
 * RequestPasswordReset return an empty string on success, turn caught exceptions into localized
 * message text and repeat themselves on cancellation. LogOut resets the stored keys, clears
 * pending data and drops in-memory route and vehicle state.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using VELLATIA.BL.Interfaces;
using VELLATIA.BL.Static;
using static VELLATIA.BL.Static.Resources;
using VELLATIA.LocalizedResources.Resources;
using VELLATIA.Models;
using VELLATIA.Models.ApiModels;
using VELLATIA.Models.CustomExceptions;
using TimeoutException = VELLATIA.Models.CustomExceptions.TimeoutException;

namespace VELLATIA.BL.Classes
{
    /// <summary>
    /// Only the personal-code LogIn, RequestPasswordReset and LogOut do work here; the email and
    /// password overloads of LogIn and Register throw.
    /// </summary>
    public class B2BUserAuthorizationProvider : IUserAuthorizationProvider
    {
        private readonly IVehicleDataProvider _vehicleDataProvider;
        private readonly IDriverAveragesProvider _driverAveragesProvider;
        private readonly IInstanceApiConnector _apiConnector;
        private readonly IRouteManager _routeManager;
        private readonly IDataSendingController _dataSendingController;
        private readonly ICommonApiConnector _commonApiConnector;
        /// <summary>
        /// Raised only from NotifyPropertyChanged, always with a null sender and the status name as
        /// the property name.
        /// </summary>
        public event PropertyChangedEventHandler LoginStatusChanged;

        public B2BUserAuthorizationProvider(IVehicleDataProvider vehicleDataProvider, IDriverAveragesProvider driverAveragesProvider, IInstanceApiConnector apiConnector, ICommonApiConnector commonApiConnector, IRouteManager routeManager, IDataSendingController dataSendingController)
        {
            _commonApiConnector = commonApiConnector;
            _dataSendingController = dataSendingController;
            _routeManager = routeManager;
            _vehicleDataProvider = vehicleDataProvider;
            _driverAveragesProvider = driverAveragesProvider;
            _apiConnector = apiConnector;

            // Restores the in-memory driver id saved by an earlier successful LogIn, so a session
            // kept in settings is usable before any new sign-in.
            GlobalVariables.DriverId = StaticClasses.Settings.Read<Guid>(SettingsKeys.DriverId);

            // Called again at the end of a successful LogIn, after the new ids have been stored.
            StaticClasses.Insights.SetIdentity();
        }

        public bool LoggedIn
        {
            get
            {
                // LogIn writes an empty code before it contacts the API, so this stays false while
                // an attempt runs and after one fails.
                return (StaticClasses.Settings.Read<string>(SettingsKeys.PersonalCode) != String.Empty);
            }
        }

        /// <summary>
        /// Every exception thrown inside the try block is turned into a message, so callers check
        /// the returned string: empty means signed in, anything else is text to show. Only the
        /// logger call and the repeated call on cancellation run outside the try.
        /// </summary>
        public async Task<string> LogIn(string personalCode)
        {
            StaticClasses.Logger.Append("[UserAuthorizationProvider:LogIn] by personal code called", LogLevel.Any);
            var canceled = false;
            var messageText = String.Empty;

            try
            {
                // Clearing the code first keeps the app signed out for the whole attempt. The
                // entered code stays readable under its own candidate key in the meantime.
                StaticClasses.Settings.Write(SettingsKeys.PersonalCode, string.Empty);
                StaticClasses.Settings.Write(SettingsKeys.PersonalCodeCandidate, personalCode);

                IdsBatch ids = await _apiConnector.SetPersonalCode(personalCode);

                // The four ids are persisted before the downloads. If a later step fails, they
                // remain stored while the code stays empty, and the next attempt overwrites them.
                StaticClasses.Settings.Write(SettingsKeys.DriverId, ids.Ids["driver"]);
                StaticClasses.Settings.Write(SettingsKeys.PersonId, ids.Ids["person"]);
                StaticClasses.Settings.Write(SettingsKeys.CompanyId, ids.Ids["company"]);
                StaticClasses.Settings.Write(SettingsKeys.DeviceId, ids.Ids["mobile"]);

                // The two downloads are awaited one after the other, so the averages request
                // starts only after vehicle data has arrived.
                await _vehicleDataProvider.GetVehicleDataFromApi(true);
                await _driverAveragesProvider.DownloadFromApi(true);

                // The in-memory driver id is updated only after a successful download, so it
                // matches the stored DriverId from this point on; the frame id request is
                // addressed by it.
                GlobalVariables.DriverId = ids.Ids["driver"];

                Int64 frameId = await _commonApiConnector.GetCurrentSAFrameId();

                // The code is stored only after the ids, vehicle data, averages and frame id have
                // loaded; any exception before this line leaves the user signed out.
                StaticClasses.Settings.Write(SettingsKeys.PersonalCode, personalCode);

                // Runs only after the code is stored, so the package number is set only for a
                // completed sign-in.
                SASynchronizer.SetCurrentSAPackageNumber(frameId);
                StaticClasses.Insights.SetIdentity();
                return String.Empty;
            }
            catch (TimeoutException)
            {
                messageText = AppResources.MessageBoxServerDoesNotReponse;
            }
            catch (NoInternetConnectionException)
            {
                messageText = AppResources.MessageBoxNoInternetConnectionPleaseEnsure;
            }
            catch (WrongCredentialsException)
            {
                messageText = AppResources.MessageBoxInvalidLoginCredentialsB2B;
            }
            catch (TaskCanceledException)
            {
                // The repeat happens after the catch blocks. The whole sequence, including
                // clearing the stored code, runs again with the same code and returns that
                // attempt's result.
                canceled = true;
            }
            catch (Exception e)
            {
                messageText = AppResources.MessageBoxLoggingInFailedUnpredictedException;
            }

            // For example, an attempt whose request is cancelled returns whatever the next call
            // with the same code returns, either an empty string or a message.
            if (canceled)
                return await LogIn(personalCode);

            else
                return messageText;
        }

        // B2B drivers sign in with a personal code and are registered by their company.
        public Task<string> LogIn(string email, string password) { throw new NotSupportedException(); }
        public Task<string> Register(RegisterUserModel model) { throw new NotSupportedException(); }
        public Task<string> Register(string email, string password, string retypedPassword) { throw new NotSupportedException(); }

        /// <summary>
        /// Uses the same pattern as LogIn: an empty string on success, a localized message for a
        /// caught exception, and a repeat of the request with the same email after a
        /// TaskCanceledException.
        /// </summary>
        public async Task<string> RequestPasswordReset(string email)
        {
            var canceled = false;
            var messageText = String.Empty;

            try
            {
                await _apiConnector.RequestPasswordReset(new PasswordResetModel() { Email = email });
                return "";
            }
            catch (TimeoutException)
            {
                messageText = AppResources.MessageBoxServerDoesNotReponse;
            }
            catch (NoInternetConnectionException)
            {
                messageText = AppResources.MessageBoxNoInternetConnectionPleaseEnsure;
            }
            catch (WrongCredentialsException)
            {
                //for security reasons we shouldn't give user information about email address
                messageText = AppResources.MessageBoxEmailNotValid;
            }
            catch (TaskCanceledException)
            {
                canceled = true;
            }
            catch (Exception e)
            {
                messageText = AppResources.MessageBoxLoggingInFailedUnpredictedException;
            }

            // Only cancellation triggers a new request; every other failure returns its message at
            // once.
            if (canceled)
                return await RequestPasswordReset(email);

            else
                return messageText;
        }

        /// <summary>
        /// Static form of LoggedIn with the same test, for callers that have no provider instance.
        /// </summary>
        public static bool IsUserLoggedIn()
        {
            return StaticClasses.Settings.Read<string>(SettingsKeys.PersonalCode) != string.Empty;
        }

        private void NotifyPropertyChanged(string newStatusName)
        {
            // The null check skips raising the event when there are no subscribers.
            if (LoginStatusChanged != null)
                LoginStatusChanged(null, new PropertyChangedEventArgs(newStatusName));
        }
        
        /// <summary>
        /// Clears stored state first, then pending data, then in-memory state. It returns true
        /// whenever it finishes. Nothing here catches exceptions, so a failure in ClearAllData
        /// reaches the caller and the in-memory steps after it do not run.
        /// </summary>
        public async Task<bool> LogOut()
        {
            // The personal code and the ids go first, so LoggedIn reads false even if a later step
            // fails.
            StaticClasses.Settings.Reset(SettingsKeys.PersonalCode);
            StaticClasses.Settings.Reset(SettingsKeys.PersonalCodeCandidate);
            StaticClasses.Settings.Reset(SettingsKeys.DriverId);
            StaticClasses.Settings.Reset(SettingsKeys.DeviceId);
            StaticClasses.Settings.Reset(SettingsKeys.PersonId);
            StaticClasses.Settings.Reset(SettingsKeys.CompanyId);
            StaticClasses.Settings.Reset(SettingsKeys.RouteHistoryData);
            StaticClasses.Settings.Reset(SettingsKeys.CurrentRouteData);
            StaticClasses.Settings.Reset(SettingsKeys.UserEmail);
            StaticClasses.Settings.Reset(SettingsKeys.CompanyVehicles);
            StaticClasses.Settings.Reset(SettingsKeys.RouteHistoryData);
            StaticClasses.Settings.Reset(SettingsKeys.CurrentRouteData);
            StaticClasses.Settings.Reset(SettingsKeys.NeverAskIncognito);
            StaticClasses.Settings.Reset(SettingsKeys.NeverAskGps);
            StaticClasses.Settings.Reset(SettingsKeys.LimitToWifi);
            StaticClasses.Settings.Reset(SettingsKeys.BluetoothInBackground);
            // The OBD and GPS modes each keep their own large and two small custom field type and
            // value settings, and all twelve are reset.
            StaticClasses.Settings.Reset(SettingsKeys.CustomFieldLargeTypeObdMode);
            StaticClasses.Settings.Reset(SettingsKeys.CustomFieldLargeValueObdMode);
            StaticClasses.Settings.Reset(SettingsKeys.CustomFieldSmall1TypeObdMode);
            StaticClasses.Settings.Reset(SettingsKeys.CustomFieldSmall1ValueObdMode);
            StaticClasses.Settings.Reset(SettingsKeys.CustomFieldSmall2TypeObdMode);
            StaticClasses.Settings.Reset(SettingsKeys.CustomFieldSmall2ValueObdMode);
            StaticClasses.Settings.Reset(SettingsKeys.CustomFieldLargeTypeGpsMode);
            StaticClasses.Settings.Reset(SettingsKeys.CustomFieldLargeValueGpsMode);
            StaticClasses.Settings.Reset(SettingsKeys.CustomFieldSmall1TypeGpsMode);
            StaticClasses.Settings.Reset(SettingsKeys.CustomFieldSmall1ValueGpsMode);
            StaticClasses.Settings.Reset(SettingsKeys.CustomFieldSmall2TypeGpsMode);
            StaticClasses.Settings.Reset(SettingsKeys.CustomFieldSmall2ValueGpsMode);
            StaticClasses.Settings.Reset(SettingsKeys.DriverAverages);
            StaticClasses.Settings.Reset(SettingsKeys.OverallEcoDrivingScore);
            StaticClasses.Settings.Reset(SettingsKeys.AppRunCounter);

            // Awaited before the in-memory reset, so that reset starts only after the pending data
            // is cleared.
            await _dataSendingController.ClearAllData();

            _driverAveragesProvider.StartForNewRoute();
            _routeManager.RoutesHistoryData.Clear();
            // These globals would otherwise keep the signed-out driver's vehicle and current route
            // until the app restarts.
            GlobalVariables.Vehicle = null;
            GlobalVariables.CurrentRouteData = null;
            // The last application mode is written as None here instead of being reset like the
            // other keys.
            StaticClasses.Settings.Write(SettingsKeys.LastAppliactionMode, ApplicationMode.None);
            GlobalVariables.ShouldSelectModeOnNewRoutePage = true;

            return true;
        }
    }
}
